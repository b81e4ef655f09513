/*
 * Upload dialog model for a system or OLED firmware file. It holds the chosen path and a title
 * picked from the file type. DoOledUpgrade passes the path to the OLED upgrade call and returns
 * its error code together with the id and progress of the task it starts.
 */
using System;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using zalbeNia.Common;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 上传文件升级（系统 / OLED固件）
    /// </summary>
    public class UploadFileVm : ViewModelBase
    {
        private string _title;
        private string _filePath;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 选择的文件
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        public EUploadFileType FileType { get; private set; }

        public UploadFileVm(EUploadFileType fileType)
        {
            FileType = fileType;
            FilePath = string.Empty;
            // Every file type other than OledFile gets the system-upgrade title.
            Title = ResourceHelper.GetString(fileType == EUploadFileType.OledFile ? "Key_OLED" : "Key_系统升级");
        }

        /// <summary>
        /// 上传OLED固件并下发升级，返回升级任务
        /// </summary>
        public EErrorCode DoOledUpgrade(out long taskId, out int progress)
        {
            // The out values are set to 0 first, so the empty-path return still hands callers a
            // defined task id and progress.
            taskId = 0;
            progress = 0;
            // A null or empty path returns CzErr_InputIsNull without any request.
            if (string.IsNullOrEmpty(FilePath))
            {
                return EErrorCode.CzErr_InputIsNull;
            }
            try
            {
                return MainHttpMethod.Instance.DoOledUpgrade(FilePath, out taskId, out progress);
            }
            catch (Exception ex)
            {
                LogHelper.Error("<DoOledUpgrade>", ex);
                return EErrorCode.Exception;
            }
        }
    }
}
