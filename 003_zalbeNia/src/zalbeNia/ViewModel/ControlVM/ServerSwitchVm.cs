/*
 * Shows the main and backup remote server addresses with their latest measured speeds and
 * availability, and lets the user choose which one to use. The constructor calls GetSpeed, which
 * reads prjConfig.json from the working directory for both URLs, compares them with
 * MainHttpMethod's current URL to preselect a server, and reads availability and speed samples
 * from MagerScreenManage. Switch then copies the URL of whichever of IsMain or IsBackup is set
 * into SelectUrl. IsMain and IsBackup always hold opposite values.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    using jalnoRo.Common;
    using jalnoRo.ScreenModel;
    using jalnoRo.ScreenModel.Models;
    using System;
    using System.IO;
    using System.Text;

    public class ServerSwitchVm : ViewModelBase
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        private string _mainDownSpeed;
        public string MainDownSpeed
        {
            get { return _mainDownSpeed; }
            set { _mainDownSpeed = value; OnPropertyChanged("MainDownSpeed"); }
        }

        private string _mainUpSpeed;
        public string MainUpSpeed
        {
            get { return _mainUpSpeed; }
            set { _mainUpSpeed = value; OnPropertyChanged("MainUpSpeed"); }
        }

        private string _backDownSpeed;
        public string BackDownSpeed
        {
            get { return _backDownSpeed; }
            set { _backDownSpeed = value; OnPropertyChanged("BackDownSpeed"); }
        }

        private string _backUpSpeed;
        public string BackUpSpeed
        {
            get { return _backUpSpeed; }
            set { _backUpSpeed = value; OnPropertyChanged("BackUpSpeed"); }
        }

        private int _isMainUpSlow;
        public int IsMainUpSlow
        {
            get { return _isMainUpSlow; }
            set { _isMainUpSlow = value; OnPropertyChanged("IsMainUpSlow"); }
        }

        private int _isMainDownSlow;
        public int IsMainDownSlow
        {
            get { return _isMainDownSlow; }
            set { _isMainDownSlow = value; OnPropertyChanged("IsMainDownSlow"); }
        }

        private int _isBackUpSlow;
        public int IsBackUpSlow
        {
            get { return _isBackUpSlow; }
            set { _isBackUpSlow = value; OnPropertyChanged("IsBackUpSlow"); }
        }

        private int _isBackDownSlow;
        public int IsBackDownSlow
        {
            get { return _isBackDownSlow; }
            set { _isBackDownSlow = value; OnPropertyChanged("IsBackDownSlow"); }
        }

        private bool _isMainEnable;
        public bool IsMainEnable
        {
            get { return _isMainEnable; }
            set { _isMainEnable = value; OnPropertyChanged("IsMainEnable"); }
        }

        private bool _isBackEnable;
        public bool IsBackEnable
        {
            get { return _isBackEnable; }
            set { _isBackEnable = value; OnPropertyChanged("IsBackEnable"); }
        }

        /// <summary>
        /// Setting either IsMain or IsBackup writes the other as its negation and raises change
        /// notifications for both, so a pair of radio buttons stays consistent.
        /// </summary>
        private bool _isMain;
        public bool IsMain
        {
            get { return _isMain; }
            set { _isMain = value; _isBackup = !_isMain; OnPropertyChanged("IsMain"); OnPropertyChanged("IsBackup"); }
        }

        private bool _isBackup;
        public bool IsBackup
        {
            get { return _isBackup; }
            set { _isBackup = value; _isMain = !_isBackup; OnPropertyChanged("IsBackup"); OnPropertyChanged("IsMain"); }
        }

        /// <summary>
        /// Set by GetSpeed to the URL currently in use and by Switch to the chosen one.
        /// </summary>
        public string SelectUrl { get; set; }

        public ServerSwitchVm()
        {
            Title = zalbeNia.Common.ResourceHelper.GetString("Key_服务器切换");
            MainDownSpeed = "-";
            MainUpSpeed = "";
            BackDownSpeed = "-";
            BackUpSpeed = "";
            IsMainUpSlow = 1;
            IsMainDownSlow = 1;
            IsBackUpSlow = 1;
            IsBackDownSlow = 1;
            // Speeds are read once at construction, and later changes in MagerScreenManage appear
            // only if GetSpeed is called again.
            GetSpeed();
        }

        /// <summary>
        /// Uses the URLs cached by GetSpeed, so if GetSpeed failed before reading the config they
        /// are null.
        /// </summary>
        public void Switch()
        {
            SelectUrl = IsMain ? mainUrl : backUrl;
        }

        string mainUrl;
        string backUrl;
        /// <summary>
        /// Any exception, such as a missing or unreadable config file, is logged and the properties
        /// keep whatever values were set before the failure.
        /// </summary>
        public void GetSpeed()
        {
            try
            {
                var prjConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                var config = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfig);
                SelectUrl = MainHttpMethod.Instance.RemoteAstBaseUrl;
                mainUrl = config.RemoteAstBaseUrl;
                backUrl = config.RemoteAstBackupUrl;
                // The main server counts as selected only when the configured base URL exactly
                // equals the one in use, otherwise the backup is selected.
                IsMain = config.RemoteAstBaseUrl == MainHttpMethod.Instance.RemoteAstBaseUrl;
                IsMainEnable = MagerScreenManage.Instance.IsMainAvailable;
                IsBackEnable = MagerScreenManage.Instance.IsBackAvailable;

                var speed = new System.Collections.Generic.List<int>();
                int tmp = -1;
                var unit = "ms";
                foreach (var item in MagerScreenManage.Instance.MainAstDownSpeed)
                {
                    speed.Add(item);
                }
                if(speed.Count > 0)
                {
                    // Only the most recent sample is shown, and -1 marks that no sample exists
                    // yet.
                    tmp = speed[speed.Count - 1];
                }
                if (IsMainEnable)
                {
                    // An enabled server without any sample is reported as 2000, which falls into
                    // the slowest class.
                    if (tmp < 0)
                    {
                        tmp = 2000;
                    }
                    // Samples above 200 give class 3, above 50 give 2, otherwise 1, so 120 gives
                    // class 2 and text "120ms".
                    IsMainDownSlow = tmp > 200 ? 3 : (tmp > 50 ? 2 : 1);
                    MainDownSpeed = $"{tmp}{unit}";
                }
                else
                {
                    // An unavailable server is always shown as slowest with a dash, whatever its
                    // samples.
                    IsMainDownSlow = 3;
                    MainDownSpeed = "-";
                }

                // The counter and list are reset so the backup figure cannot reuse a main sample.
                tmp = -1;
                speed.Clear();
                foreach (var item in MagerScreenManage.Instance.BackAstDownSpeed)
                {
                    speed.Add(item);
                }
                if (speed.Count > 0)
                {
                    tmp = speed[speed.Count - 1];
                }
                if (IsBackEnable)
                {
                    if (tmp < 0)
                    {
                        tmp = 2000;
                    }
                    IsBackDownSlow = tmp > 200 ? 3 : (tmp > 50 ? 2 : 1);
                    BackDownSpeed = $"{tmp}{unit}";
                }
                else
                {
                    IsBackDownSlow = 3;
                    BackDownSpeed = "-";
                }
            }
            catch( Exception ex)
            {
                LogHelper.Error("<GetSpeed>", ex);
            }
        }
    }
}
