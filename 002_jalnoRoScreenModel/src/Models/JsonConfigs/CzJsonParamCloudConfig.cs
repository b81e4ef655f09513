using Newtonsoft.Json;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 云JSON配置
    /// </summary>
    public class CzCloudConfig
    {
        /// <summary>
        /// 云端登录，登录用户设置，使能
        /// </summary>
        [JsonProperty("mode")]
        public byte Enable { get; set; }

        /// <summary>
        /// 服务器设置
        /// </summary>
        [JsonProperty("server")]
        public CzCloudServerInfo ServerInfo { get; set; }

        /// <summary>
        /// SSL设置
        /// </summary>
        [JsonProperty("tls")]
        public CzSSLInfo TlsInfo { get; set; }

        /// <summary>
        /// Enable, HostPort and the TLS Enable stay 0. The three server strings get empty values so
        /// a new config serializes them as "" rather than null.
        /// </summary>
        public CzCloudConfig()
        {
            ServerInfo = new CzCloudServerInfo();
            // The chained assignment sets HostIp first, then passes the same string.Empty on to
            // ServerPwd and ServerUser.
            ServerInfo.ServerUser = ServerInfo.ServerPwd = ServerInfo.HostIp= string.Empty;
            TlsInfo = new CzSSLInfo();
        }

    }
    /// <summary>
    /// Json服务器设置
    /// </summary>
    public class CzCloudServerInfo
    {
        /// <summary>
        /// 服务器地址
        /// </summary>
        [JsonProperty("host")]
        public string HostIp { get; set; }

        /// <summary>
        /// 服务器端口号
        /// </summary>
        [JsonProperty("port")]
        public int HostPort { get; set; }

        /// <summary>
        /// 服务器登录名
        /// </summary>
        [JsonProperty("username")]
        public string ServerUser { get; set; }

        /// <summary>
        /// 服务器登录密码
        /// </summary>
        [JsonProperty("password")]
        public string ServerPwd { get; set; }
    }
    /// <summary>
    /// TLS设置
    /// </summary>
    public class CzSSLInfo
    {
        /// <summary>
        /// TLS使能
        /// </summary>
        [JsonProperty("mode")]
        public byte Enable { get; set; }
    }
}
