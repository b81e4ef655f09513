/*
 * Represents one selectable upgrade file type in a list, pairing its enum value with a localized
 * description, a selection flag and a chosen file path. IsSelected and FilePath raise change
 * notifications when set. FileType does not, so changing it after binding leaves UpgradeType and
 * FileDesc stale in the view.
 */
using jalnoRo.Common.EnumFiles;
using System.Text;
using zalbeNia.Common;

namespace zalbeNia.ViewModel.Dtos
{
    public class FileTypeSelectDto:NotifyPropertyBase
    {
        #region 字段&属性
        public EUpgradeFileType FileType { get;set; }
        private bool _isSelected;
        private string _filePath;
        #endregion
        #region 绑定属性
        public int UpgradeType => (int)FileType;
        /// <summary>
        /// The key uses the numeric enum value, so a FileType of 2 looks up "ENUM_MageFileType_2".
        /// </summary>
        public string FileDesc =>ResourceHelper.GetString( $"ENUM_MageFileType_{UpgradeType}");
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        #endregion

        public FileTypeSelectDto() { }
    }
}
