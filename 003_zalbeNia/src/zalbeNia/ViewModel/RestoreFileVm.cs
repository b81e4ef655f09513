/*
 * Loads the list of server-side system backups and starts a restore from either a selected backup
 * or a local file. GetBackupFileData fetches and caches the response. RefreshListData turns that
 * cache into the bound size labels and list rows. RestoreFile sends the chosen paths. Each network
 * call blocks the calling thread on Wait until the request completes.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    public class RestoreFileVm : ViewModelBase
    {
        private string _mainTitle;
        public string Title
        {
            get { return _mainTitle; }
            set
            {
                _mainTitle = value;
                OnPropertyChanged("Title");
            }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; RestoreFile overwrites it on every call
        /// from the current selection.
        /// </summary>
        public string ServerPath { get; set; }

        private bool _localUpload;
        public bool LocalUpload
        {
            get { return _localUpload; }
            set
            {
                _localUpload = value;
                OnPropertyChanged("LocalUpload");
            }
        }

        private bool _initQuery;
        public bool InitQuery
        {
            get { return _initQuery; }
            set
            {
                _initQuery = value;
                OnPropertyChanged("InitQuery");
            }
        }

        private string _freezeSize;
        public string FreezeSize
        {
            get { return _freezeSize; }
            set
            {
                _freezeSize = value;
                OnPropertyChanged("FreezeSize");
            }
        }

        private string _totalSize;
        public string TotalSize
        {
            get { return _totalSize; }
            set
            {
                _totalSize = value;
                OnPropertyChanged("TotalSize");
            }
        }

        private ObservableCollection<BackupFileDto> _fileList;
        public ObservableCollection<BackupFileDto> BackupFileList
        {
            get { return _fileList; }
            set
            {
                _fileList = value;
                OnPropertyChanged("BackupFileList");
            }
        }

        private BackupFileDto _selectFile;
        public BackupFileDto SelectFile
        {
            get { return _selectFile; }
            set
            {
                _selectFile = value;
                OnPropertyChanged("SelectFile");
            }
        }

        /// <summary>
        /// Holds the last successful backup-list response. It starts as an empty instance and is
        /// replaced only when GetBackupFileData gets a Success code.
        /// </summary>
        private JalnoRoGetSystemBackupListResponseData _backupData;

        public RestoreFileVm()
        {
            Title = ResourceHelper.GetString("Key_系统还原");
            BackupFileList = new ObservableCollection<BackupFileDto>();
            _backupData = new JalnoRoGetSystemBackupListResponseData();

            InitQuery = true;
            FreezeSize = "0 mb";
            TotalSize = "0 mb";
        }
        
        /// <summary>
        /// On any code other than Success the previous cached data is kept, so a failed fetch
        /// followed by RefreshListData shows the old list again. The raw server code is returned
        /// cast to EErrorCode.
        /// </summary>
        public EErrorCode GetBackupFileData()
        {
            Task<JalnoRoGetSystenBackupListResult> task = MainHttpMethod.Instance.GetSystemBackupList();
            task.Wait();
            JalnoRoGetSystenBackupListResult res = task.Result;

            var code = res.ErrorCode;
            if (code == (int)EErrorCode.Success)
            {
                _backupData = res.ReturnData;
            }

            return (EErrorCode)code;
        }

        public void RefreshListData()
        {
            // If the cache or its FileList is null, the size labels and list keep their previous
            // values.
            if (_backupData == null
                || _backupData.FileList == null)
                return;

            // Sizes arrive in bytes and are divided by 1024.0 twice in floating point; for
            // example, 5242880 becomes "5.00 mb".
            FreezeSize = string.Format("{0:F2} mb", _backupData.FreezeSize / 1024.0 / 1024); //mb
            TotalSize = string.Format("{0:F2} mb", _backupData.TotalSize / 1024.0 / 1024); //mb

            // The list is rebuilt from scratch so rows from an earlier fetch do not remain.
            BackupFileList.Clear();
            foreach (var fileInfo in _backupData.FileList)
            {
                BackupFileList.Add(new BackupFileDto(fileInfo));
            }
        }

        public EErrorCode RestoreFile()
        {
            // With no selection the server path is cleared rather than left over from an earlier
            // call.
            if (SelectFile != null)
            {
                ServerPath = SelectFile.FilePath;
            }
            else
            {
                ServerPath = string.Empty;
            }

            // A local path is sent only when LocalUpload is set; otherwise any text left in
            // FilePath is discarded.
            if (!LocalUpload)
            {
                FilePath = string.Empty;
            }

            // With neither source chosen, the method returns NoBackupFile without contacting the
            // server. When both are set, both paths go to DoSystemRestore.
            if (string.IsNullOrEmpty(FilePath) && string.IsNullOrEmpty(ServerPath))
            {
                return EErrorCode.NoBackupFile;
            }

            Task<EErrorCode> task = MainHttpMethod.Instance.DoSystemRestore(FilePath, ServerPath);
            task.Wait();
            return task.Result;
        }

    }
}
