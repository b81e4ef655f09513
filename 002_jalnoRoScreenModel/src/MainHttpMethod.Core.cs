/*
 * Holds the shared state and setup of the MainHttpMethod singleton plus the login record type
 * CzLoginUser. The private constructor builds one CzLoginUser for the cloud user and one for the
 * remote-assist engineer, and sets each service address and token to an empty string. Callers fill
 * in those addresses and tokens before making requests. The partial also builds device base URLs,
 * wraps an account login in a CzConnectInfo, and, after a device restart, waits for login with the
 * credentials of the current screen when its address matches.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 登录用户信息(云端用户/远程协助工程师)
    /// </summary>
    public class CzLoginUser
    {
        /// <summary>
        /// The fields are filled by the caller after a login succeeds; Logout puts them back to
        /// their empty state.
        /// </summary>
        public string UserId { get; set; }
        public string Account { get; set; }
        public string UserName { get; set; }
        public string UserImage { get; set; }
        public string UserToken { get; set; }
        public int RoleId { get; set; }
        public int[] PagePermits { get; set; }
        public bool IsLogin { get; set; }

        /// <summary>
        /// Calling Logout here means a new instance has empty strings, an empty permit array and
        /// IsLogin false, not nulls, so readers need no null checks.
        /// </summary>
        public CzLoginUser()
        {
            Logout();
        }

        /// <summary>
        /// 注销，清除登录信息
        /// </summary>
        public void Logout()
        {
            UserId = string.Empty;
            Account = string.Empty;
            UserName = string.Empty;
            UserImage = string.Empty;
            UserToken = string.Empty;
            RoleId = 0;
            // An empty array, not null, so permission lookups on a logged-out user simply find
            // nothing.
            PagePermits = new int[0];
            IsLogin = false;
        }
    }

    public partial class MainHttpMethod
    {
        #region 单例
        /// <summary>
        /// Static readonly initialization creates the single instance once, when the type is first
        /// used; the private constructor blocks any other instance.
        /// </summary>
        private static readonly MainHttpMethod instance = new MainHttpMethod();

        public static MainHttpMethod Instance
        {
            get { return instance; }
        }

        private MainHttpMethod()
        {
            // The request queue is built with the argument 1000.
            RemoteRequestQue = new QueueLength<CzRamsRequestParam>(1000);
            CloudUser = new CzLoginUser();
            TechniqueUser = new CzLoginUser();
            // Addresses and tokens start empty and must be set by the caller; until CloudMsBaseUrl
            // is set, cloud URLs come out as bare paths such as "/Cloud/GetScreenList".
            Terminal = string.Empty;
            RemoteAstBaseUrl = string.Empty;
            RemoteAstAccount = string.Empty;
            RemoteAstPwd = string.Empty;
            CloudMsBaseUrl = string.Empty;
            UpgradeBaseUrl = string.Empty;
            UpgradeToken = string.Empty;
            UpdateType = EUpdateType.None;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 长操作超时(秒)
        /// </summary>
        public int longOT = 30;
        /// <summary>
        /// 更长操作超时(秒)，升级/备份/布局下发
        /// </summary>
        public int longerOT = 120;

        /// <summary>
        /// 远程协助服务令牌
        /// </summary>
        private string ramsApiToken;

        /// <summary>
        /// 远程协助服务地址
        /// </summary>
        public string RemoteAstBaseUrl { get; set; }
        public string RemoteAstAccount { get; set; }
        public string RemoteAstPwd { get; set; }

        /// <summary>
        /// 终端名称(登录时发送)
        /// </summary>
        public string Terminal { get; set; }

        /// <summary>
        /// 登录类型 0未登录 1云端用户 2远程协助工程师
        /// </summary>
        public int LoginType { get; set; }

        /// <summary>
        /// 云端用户
        /// </summary>
        public CzLoginUser CloudUser { get; set; }

        /// <summary>
        /// 远程协助工程师
        /// </summary>
        public CzLoginUser TechniqueUser { get; set; }

        /// <summary>
        /// 云端管理服务地址
        /// </summary>
        public string CloudMsBaseUrl { get; set; }

        /// <summary>
        /// 自动升级服务地址
        /// </summary>
        public string UpgradeBaseUrl { get; set; }

        /// <summary>
        /// 退出时进行的升级类型
        /// </summary>
        public EUpdateType UpdateType { get; set; }

        /// <summary>
        /// 升级服务令牌
        /// </summary>
        public string UpgradeToken { get; set; }
        #endregion

        /// <summary>
        /// 根据IP和端口获取设备地址
        /// </summary>
        public static string GetBaseUrl(string ip, int port, bool isHttps)
        {
            // Port 0 means none was given and is replaced by KHttpApiDefaultPort.
            if (port == 0)
            {
                port = JalnoRoConst.KHttpApiDefaultPort;
            }
            return string.Format("{0}://{1}:{2}", isHttps ? "https" : "http", ip, port);
        }

        /// <summary>
        /// 以地址和账户登录设备
        /// </summary>
        public Task<JalnoRoLoginResult> AccountLogin(string baseUrl, string account, string userName, string pwd)
        {
            // The connection is marked KLocalScreen and passed to the overload that takes a
            // CzConnectInfo, which does the actual login.
            CzConnectInfo con = new CzConnectInfo(JalnoRoConst.KLocalScreen);
            con.BaseUrl = baseUrl;
            con.Account = account;
            con.UserName = userName;
            con.Password = pwd;
            return AccountLogin(con);
        }

        /// <summary>
        /// 设备重启后等待登录成功(使用当前屏的账户)
        /// </summary>
        private Task<JalnoRoLoginResult> CheckLoginSuccess(string baseUrl, CancellationToken ctk, EventHandler<HttpProgressEventArgs> cb, int longOT)
        {
            // Forwards only baseUrl and longOT to the two-argument overload.
            return CheckLoginSuccess(baseUrl, longOT);
        }

        private Task<JalnoRoLoginResult> CheckLoginSuccess(string baseUrl, int longOT)
        {
            CzConnectInfo con = new CzConnectInfo(JalnoRoConst.KLocalScreen);
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            // Credentials are copied only when the current screen's connection has exactly the
            // same BaseUrl string; otherwise con keeps what its constructor set.
            if (sign != null && sign.GetScreenConnection().BaseUrl == baseUrl)
            {
                CzConnectInfo cur = sign.GetScreenConnection();
                con.Account = cur.Account;
                con.Password = cur.Password;
                con.UserName = cur.UserName;
            }
            // BaseUrl is assigned after the copy, so the requested address is always the one used.
            con.BaseUrl = baseUrl;
            return CheckLoginSuccess(con);
        }
    }
}
