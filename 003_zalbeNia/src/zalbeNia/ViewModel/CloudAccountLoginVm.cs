/*
 * View model for an account login screen: it shows the saved account name and the cloud host read
 * from two JSON config files in the working directory, then logs in through the shared
 * MainHttpMethod singleton. AccountLogin blocks on the async login call and copies the result into
 * that singleton's user record, or logs that user out on any failure. ChangeAddr writes a new host
 * into prjConfig.json and the singleton. SetIngore turns off update prompts and saves today's date
 * to userConfig.json. The methods return EErrorCode values and do not throw on I/O or network
 * errors, but the constructor does not catch file or parse errors.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System;
using System.IO;
using System.Threading.Tasks;
using zalbeNia.Common;

namespace zalbeNia.ViewModel
{
    public class CloudAccountLoginVm : ViewModelBase
    {
        private string _userName;
        private string _password;
        private string _title;
        private string _cloudAddr;
        /// <summary>
        /// Backs ShowIpAddr, not a property named after the cloud address.
        /// </summary>
        private bool _showCloudAddr;
        public string ConnectIp { get; set; }
        /// <summary>
        /// Each setter raises OnPropertyChanged on every assignment, even when the value is
        /// unchanged, so bound views refresh every time.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Name
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Pwd));
            }
        }

        public string CloudAddr
        {
            get { return _cloudAddr; }
            set
            {
                _cloudAddr = value;
                OnPropertyChanged(nameof(CloudAddr));
            }
        }
        public bool ShowIpAddr
        {
            get { return _showCloudAddr; }
            set
            {
                _showCloudAddr = value;
                OnPropertyChanged(nameof(ShowIpAddr));
            }
        }
        public CloudAccountLoginVm()
        {
            Title = ResourceHelper.GetString("Key_登录");
            string configPath = Path.Combine(Directory.GetCurrentDirectory(), "userConfig.json");
            string configJson = File.ReadAllText(configPath, System.Text.Encoding.UTF8);
            var config = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(configJson);
            Name = config.UsedAccount ?? string.Empty;
            string prjConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json");
            string prjConfigJson = File.ReadAllText(prjConfigPath, System.Text.Encoding.UTF8);
            var prjConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfigJson);
            var baseUri = new Uri(prjConfig.CloudMsBaseUrl);
            CloudAddr = baseUri.Host;
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        public EErrorCode AccountLogin(byte loginType)
        {
            EErrorCode errcode = EErrorCode.Success;
            if (loginType == 1)
            {
                UserLoginResponseData returnData = null;
                try
                {
                    Task<CzCloudLoginResponse> loginTask = MainHttpMethod.Instance.CloudLogin(Name, Pwd);
                    // Wait blocks the calling thread until the request finishes. A failed task
                    // throws AggregateException here, and the catch below turns it into
                    // LocalException.
                    loginTask.Wait();
                    CzCloudLoginResponse response = loginTask.Result;
                    returnData = response.Data;
                    errcode = (EErrorCode)response.ErrorCode;
                }
                catch (Exception exp)
                {
                    LogHelper.Error("<AccountLogin>", exp);
                    errcode = EErrorCode.LocalException;
                }
                // User fields are read from returnData only when the code is Success. After an
                // exception returnData is still null, but errcode is then LocalException, so this
                // block does not run.
                if (errcode == EErrorCode.Success)
                {
                    MainHttpMethod.Instance.LoginType = loginType;
                    MainHttpMethod.Instance.CloudUser.UserId = returnData.User.UserId;
                    MainHttpMethod.Instance.CloudUser.Account = Name;
                    MainHttpMethod.Instance.CloudUser.UserName = returnData.User.UserName;
                    MainHttpMethod.Instance.CloudUser.UserImage = returnData.User.Avatar;
                    MainHttpMethod.Instance.CloudUser.UserToken = returnData.Authorization.Token;
                    MainHttpMethod.Instance.CloudUser.IsLogin = true;
                }
                else
                {
                    // Any non-success code resets LoginType to 0 and clears the cloud user, so a
                    // failed attempt also ends a session that was already open.
                    MainHttpMethod.Instance.LoginType = 0;
                    MainHttpMethod.Instance.CloudUser.Logout();
                }
            }
            else
            {
                string[] addrs;
                CzRamsUserLoginResponseData returnData = null;
                try
                {
                    // The remote-assist branch rereads prjConfig.json on every attempt, so an
                    // address saved by ChangeAddr takes effect without rebuilding this view model.
                    string prjConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json");
                    string prjConfigJson = File.ReadAllText(prjConfigPath, System.Text.Encoding.UTF8);
                    CzProjectConfig config = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfigJson);
                    // The primary URL comes first and the backup second. RemoteAssistLogin decides
                    // how the two are used.
                    addrs = new string[] { config.RemoteAstBaseUrl, config.RemoteAstBackupUrl };
                    Task<CzRamsLoginResponse> loginTask = MainHttpMethod.Instance.RemoteAssistLogin(addrs, Name, Pwd);
                    loginTask.Wait();
                    CzRamsLoginResponse response = loginTask.Result;
                    returnData = response.Data;
                    errcode = (EErrorCode)response.ErrorCode;
                }
                catch (Exception exp)
                {
                    LogHelper.Error("<AccountLogin>", exp);
                    errcode = EErrorCode.LocalException;
                }
                if (errcode == EErrorCode.Success)
                {
                    MainHttpMethod.Instance.LoginType = loginType;
                    MainHttpMethod.Instance.TechniqueUser.UserId = returnData.User.UserId;
                    MainHttpMethod.Instance.TechniqueUser.Account = Name;
                    MainHttpMethod.Instance.TechniqueUser.UserName = returnData.User.UserName;
                    MainHttpMethod.Instance.TechniqueUser.UserImage = returnData.User.Avatar;
                    MainHttpMethod.Instance.TechniqueUser.UserToken = returnData.Authorization.Token;
                    MainHttpMethod.Instance.TechniqueUser.RoleId = (int)returnData.User.UserRole;
                    MainHttpMethod.Instance.TechniqueUser.PagePermits = returnData.User.Permits;
                    // The same token is kept both on TechniqueUser and as RamsApiToken. ChangeAddr
                    // clears RamsApiToken, so after an address change a new remote-assist login is
                    // needed to set it again.
                    MainHttpMethod.Instance.RamsApiToken = returnData.Authorization.Token;
                    MainHttpMethod.Instance.TechniqueUser.IsLogin = true;
                }
                else
                {
                    MainHttpMethod.Instance.LoginType = 0;
                    MainHttpMethod.Instance.TechniqueUser.Logout();
                }
            }
            return errcode;
        }

        /// <summary>
        /// Returns ErrParams for a null or empty CloudAddr, LocalException for any I/O, parse or
        /// URI error (logged with the message only), and Success otherwise.
        /// </summary>
        public EErrorCode ChangeAddr()
        {
            EErrorCode result = EErrorCode.Success;
            try
            {
                if (string.IsNullOrEmpty(CloudAddr))
                {
                    return EErrorCode.ErrParams;
                }
                string prjConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json");
                string prjConfigJson = File.ReadAllText(prjConfigPath, System.Text.Encoding.UTF8);
                CzProjectConfig prjConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfigJson);
                Uri baseCloud = new Uri(prjConfig.CloudMsBaseUrl);
                prjConfig.CloudMsBaseUrl = baseCloud.AbsoluteUri.Replace(baseCloud.Host, CloudAddr);
                MainHttpMethod.Instance.CloudMsBaseUrl = prjConfig.CloudMsBaseUrl;
                // Only the primary remote-assist URL gets the new host. RemoteAstBackupUrl keeps
                // its saved value.
                Uri baseRam = new Uri(prjConfig.RemoteAstBaseUrl);
                prjConfig.RemoteAstBaseUrl = baseRam.AbsoluteUri.Replace(baseRam.Host, CloudAddr);
                MainHttpMethod.Instance.RemoteAstBaseUrl = prjConfig.RemoteAstBaseUrl;
                MainHttpMethod.Instance.RamsApiToken = string.Empty;
                // The singleton is updated before the file is written. If the write fails, the new
                // addresses stay in use for this session but are not saved.
                prjConfigJson = SerializerHelper.SerializeToString(prjConfig, false);
                File.WriteAllText(prjConfigPath, prjConfigJson);
            }
            catch (Exception exp)
            {
                result = EErrorCode.LocalException;
                LogHelper.Error(exp.Message);
            }
            return result;
        }
        private string ignoreUpdate;

        /// <summary>
        /// UpdateType is set to None before the try block, so update prompts stop for this session
        /// even if saving the date fails. The date is saved as yyyy-MM-dd, for example
        /// "2024-03-07".
        /// </summary>
        public void SetIngore()
        {
            MainHttpMethod.Instance.UpdateType = EUpdateType.None;
            try
            {
                string configPath = Path.Combine(Directory.GetCurrentDirectory(), "userConfig.json");
                string configJson = File.ReadAllText(configPath, System.Text.Encoding.UTF8);
                var config = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(configJson);
                config.UpdateIgnore = DateTime.Today.ToString("yyyy-MM-dd");
                configJson = SerializerHelper.SerializeToString(config, false);
                File.WriteAllText(configPath, configJson);
            }
            catch (Exception exp)
            {
                LogHelper.Error("<SetIngore>", exp);
            }

        }

        /// <summary>
        /// Compares the strings as System.Version values part by part, so "1.2.0" against "1.10.0"
        /// returns true because 2 &lt; 10. A string that is not a valid version makes the Version
        /// constructor throw, and this method does not catch it.
        /// </summary>
        private bool CompareVersions(string curVer, string serverVer)
        {
            bool hasNew = false;
            var svr = new Version(serverVer);
            var cur = new Version(curVer);
            if (cur.CompareTo(svr) < 0)
            {
                hasNew = true;
            }
            return hasNew;
        }
    }
}
