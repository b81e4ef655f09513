/*
 * Holds what is needed to reach one screen: address, port and base URL, the login account, and a
 * cached API token. Reading ApiToken logs in through MainHttpMethod when no token is cached, and
 * throws JalnoRoAuthException if the login fails. For remote assistance it also keeps relay
 * connections keyed by the service they came from. SetAstConnection adds them and
 * SetMainConnection moves the live address to one of them. SetUrlOk and SetUrlFail count failures,
 * so repeated failures switch to a relay that has failed less often. The lock covers only the
 * token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace jalnoRo.ScreenModel.Models
{
    /// <summary>
    /// 远程协助的中转连接
    /// </summary>
    public class CzAssistConnect
    {
        /// <summary>
        /// 来源的远程协助服务地址
        /// </summary>
        public string ServerKey { get; set; }
        /// <summary>
        /// 中转地址，null为不可用
        /// </summary>
        public CzConnectIp Host { get; set; }
        /// <summary>
        /// 失败次数
        /// </summary>
        public int Failtime { get; set; }
    }

    /// <summary>
    /// 屏幕连接信息及令牌
    /// </summary>
    public class CzConnectInfo
    {
        /// <summary>
        /// Guards token reads and writes, so concurrent readers start at most one login at a time.
        /// </summary>
        private readonly object loginLock = new object();
        private readonly List<CzAssistConnect> assistConnections = new List<CzAssistConnect>();
        /// <summary>
        /// Empty means no token is cached; the getter logs in whenever it finds this empty.
        /// </summary>
        private string apiToken = string.Empty;
        /// <summary>
        /// The relay in use; it stays empty until SetMainConnection succeeds.
        /// </summary>
        private string mainServerKey = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mode">屏幕来源 1本地 2云端 3远程协助</param>
        public CzConnectInfo(int mode)
        {
            RequestMode = mode;
            // Defaults are three tries, the admin account with the key constant as password, and
            // no appointment.
            TryTimes = 3;
            Account = "admin";
            Password = JalnoRoConst.KeyPwd;
            UserName = string.Empty;
            AppointId = string.Empty;
            // Sets Address, Port and BaseUrl before any request can be made.
            SetConnection(JalnoRoConst.KEmptyIp, JalnoRoConst.KHttpApiDefaultPort);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isLocal">是否本地屏</param>
        public CzConnectInfo(bool isLocal) : this(isLocal ? JalnoRoConst.KLocalScreen : JalnoRoConst.KCloudScreen)
        {
        }

        /// <summary>
        /// 地址 http://ip:port
        /// </summary>
        public string BaseUrl { get; set; }
        /// <summary>
        /// IP地址
        /// </summary>
        public string Address { get; private set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// 重试次数
        /// </summary>
        public int TryTimes { get; set; }
        /// <summary>
        /// 屏幕来源 1本地 2云端 3远程协助
        /// </summary>
        public int RequestMode { get; set; }
        /// <summary>
        /// 远程协助的预约编号
        /// </summary>
        public string AppointId { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// 设备令牌，为空时自动登录
        /// </summary>
        public string ApiToken
        {
            get
            {
                lock (loginLock)
                {
                    if (string.IsNullOrEmpty(apiToken))
                    {
                        // Runs the async login on the thread pool and blocks on it while holding
                        // the lock, so other readers wait. Task.Run keeps the login's
                        // continuations off the caller's synchronization context. AccountLogin
                        // receives this whole object.
                        JalnoRoLoginResult login = Task.Run(() => MainHttpMethod.Instance.AccountLogin(this)).GetAwaiter().GetResult();
                        // A non-zero code, missing data or an empty token all count as failure.
                        // apiToken stays empty, so the next read tries again.
                        if (login.ErrorCode != 0 || login.ReturnData == null || string.IsNullOrEmpty(login.ReturnData.Token))
                        {
                            // Throws instead of returning empty, so this getter never hands out an
                            // empty token.
                            throw new JalnoRoAuthException("Key error");
                        }
                        apiToken = login.ReturnData.Token;
                    }
                    return apiToken;
                }
            }
            set
            {
                lock (loginLock)
                {
                    // Setting null or empty clears the cache and forces a new login on the next
                    // read.
                    apiToken = value;
                }
            }
        }

        /// <summary>
        /// 设置连接地址
        /// </summary>
        public void SetConnection(string ip, int port)
        {
            Address = ip;
            // Port 0 falls back to the default, e.g. SetConnection(ip, 0) stores
            // KHttpApiDefaultPort.
            Port = port == 0 ? JalnoRoConst.KHttpApiDefaultPort : port;
            // Rebuilt on each call, so it matches the new Address and Port.
            BaseUrl = MainHttpMethod.GetBaseUrl(Address, Port, false);
        }

        /// <summary>
        /// 设置登录信息
        /// </summary>
        public void SetLoginInfo(string account, string password, string token)
        {
            Account = account;
            Password = password;
            // Goes through the ApiToken setter, so an empty token makes the next read log in with
            // the new account.
            ApiToken = token;
        }

        /// <summary>
        /// 请求成功
        /// </summary>
        public void SetUrlOk()
        {
            // Clears the failure count of the current relay; with no matching entry, nothing
            // happens.
            CzAssistConnect cur = assistConnections.FirstOrDefault(t => t.ServerKey == mainServerKey);
            if (cur != null)
            {
                cur.Failtime = 0;
            }
        }

        /// <summary>
        /// 请求失败，远程协助时切换到其他可用的中转连接
        /// </summary>
        public void SetUrlFail()
        {
            CzAssistConnect cur = assistConnections.FirstOrDefault(t => t.ServerKey == mainServerKey);
            if (cur == null)
            {
                return;
            }
            // Counts the failure, then looks for the other usable relay with the fewest failures.
            cur.Failtime++;
            // Relays with a null Host are left out.
            CzAssistConnect other = assistConnections.Where(t => t != cur && t.Host != null).OrderBy(t => t.Failtime).FirstOrDefault();
            // Switches only when the other relay has strictly fewer failures. For example, current
            // 2 and other 1 switches; current 1 and other 1 stays, so a tie keeps the current
            // relay.
            if (other != null && other.Failtime < cur.Failtime)
            {
                // Also updates mainServerKey, so later failure counts go to the new relay.
                SetMainConnection(other.ServerKey);
            }
        }

        /// <summary>
        /// 添加或更新远程协助中转连接
        /// </summary>
        public void SetAstConnection(string serverKey, CzConnectIp host)
        {
            CzAssistConnect item = assistConnections.FirstOrDefault(t => t.ServerKey == serverKey);
            if (item == null)
            {
                // A new key is appended; an existing key is updated in place.
                item = new CzAssistConnect { ServerKey = serverKey };
                assistConnections.Add(item);
            }
            // A null host marks the relay as unusable: SetMainConnection and SetUrlFail both skip
            // it.
            item.Host = host;
            // Adding the relay again resets its failure count.
            item.Failtime = 0;
        }

        /// <summary>
        /// 获取远程协助中转连接
        /// </summary>
        public List<CzAssistConnect> GetAssistConnections()
        {
            // Returns the list itself, not a copy, so changes made by the caller affect this
            // object.
            return assistConnections;
        }

        /// <summary>
        /// 选择远程协助中转连接作为当前连接
        /// </summary>
        public void SetMainConnection(string serverKey)
        {
            // Only a known key that has a host can be chosen; otherwise the current address stays.
            CzAssistConnect item = assistConnections.FirstOrDefault(t => t.ServerKey == serverKey && t.Host != null);
            if (item == null)
            {
                return;
            }
            mainServerKey = serverKey;
            // Points Address, Port and BaseUrl at the relay; port 0 becomes the default, as in
            // SetConnection.
            SetConnection(item.Host.Ip, item.Host.Port);
        }
    }
}
