/*
 * Models network settings read and written as JSON through Newtonsoft.Json: a preferred-network
 * choice, a list of Ethernet interfaces, Wi-Fi hotspot and Wi-Fi client settings, cellular and
 * router settings. CzNetworkConfig and CzNetworkIndex map the same six JSON keys to properties of
 * the same types, except for the cellular type. CzNetworkIndex adds readers that pick an IP
 * address out of the Wi-Fi, Ethernet or cellular part, returning an empty string when none is set.
 * Both constructors build every sub-object first, so JSON that omits a key leaves a default object
 * in place of null. CzWifiLanInfo extends the hotspot settings and redeclares LinkStatus with new,
 * so code holding it as a CzWifiHotspotInfo reads a separate property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 网路配置
    /// </summary>
    public class CzNetworkConfig
    {
        /// <summary>
        /// 首选网络
        /// </summary>
        [JsonProperty("internet")]
        public CzInternetInfo Internet { get; set; }

        /// <summary>
        /// 以太网配置
        /// </summary>
        [JsonProperty("ethernet")]
        public List<CzNetworkInfo> NetList { get; set; }

        /// <summary>
        /// Wifi热点配置
        /// </summary>
        [JsonProperty("hotspot")]
        public CzWifiHotspotInfo WifiHot { get; set; }

        /// <summary>
        /// Wifi连接配置
        /// </summary>
        [JsonProperty("wlan")]
        public CzWifiLanInfo WifiLan { get; set; }

        /// <summary>
        /// 蜂窝网配置
        /// </summary>
        [JsonProperty("cellular")]
        public CzCellularConfig Cellular { get; set; }

        /// <summary>
        /// 路由器配置
        /// </summary>
        [JsonProperty("router")]
        public CzRouterInfo Router { get; set; }

        /// <summary>
        /// Prefills every section so each property is non-null when the JSON lacks its key;
        /// Internet.PrimaryNetwork therefore starts at 0.
        /// </summary>
        public CzNetworkConfig()
        {
            Internet = new CzInternetInfo();
            NetList = new List<CzNetworkInfo>();
            WifiLan = new CzWifiLanInfo();
            WifiHot = new CzWifiHotspotInfo();
            Router = new CzRouterInfo();
            Cellular = new CzCellularConfig();
            // The chained assignment runs right to left, so all four cellular strings end up empty
            // rather than null; the Wi-Fi and hotspot strings, by contrast, stay null.
            Cellular.GsmUser = Cellular.Password = Cellular.GsmNumber = Cellular.GsmApn = string.Empty;
        }
    }
    /// <summary>
    /// 首选网络
    /// </summary>
    public class CzInternetInfo
    {
        /// <summary>
        /// 首选网络类型, 0：VPN，1：LAN，2：HOTSPOT，3：CELLULAR，4：WLAN，6：ROUTER
        /// </summary>
        [JsonProperty("preNetwork")]
        public int PrimaryNetwork { get; set; }
    }

    /// <summary>
    /// 网络信息结构体
    /// </summary>
    public class CzNetworkIndex
    {
        /// <summary>
        /// 首选网络
        /// </summary>
        [JsonProperty("internet")]
        public CzInternetInfo Internet { get; set; }

        /// <summary>
        /// 以太网配置
        /// </summary>
        [JsonProperty("ethernet")]
        public List<CzNetworkInfo> NetList { get; set; }

        /// <summary>
        /// Wifi热点配置
        /// </summary>
        [JsonProperty("hotspot")]
        public CzWifiHotspotInfo WifiHot { get; set; }

        /// <summary>
        /// Wifi配置
        /// </summary>
        [JsonProperty("wlan")]
        public CzWifiLanInfo WifiLan { get; set; }

        /// <summary>
        /// Cellular网络配置
        /// </summary>
        [JsonProperty("cellular")]
        public CzCellularInfo Cellular { get; set; }

        /// <summary>
        /// 路由器配置
        /// </summary>
        [JsonProperty("router")]
        public CzRouterInfo Router { get; set; }

        /// <summary>
        /// Same defaults as CzNetworkConfig, but the cellular part is a CzCellularInfo, whose
        /// IPAddress GetGsmIp reads.
        /// </summary>
        public CzNetworkIndex()
        {
            Internet = new CzInternetInfo();
            NetList = new List<CzNetworkInfo>();
            WifiLan = new CzWifiLanInfo();
            WifiHot = new CzWifiHotspotInfo();
            Router = new CzRouterInfo();
            Cellular = new CzCellularInfo();
            Cellular.GsmUser  = Cellular.Password = Cellular.GsmNumber = Cellular.GsmApn = string.Empty;
        }

        /// <summary>
        /// 获取WIFI Lan IP
        /// </summary>
        /// <returns>WIFI IP</returns>
        public string GetWifiIp()
        {
            string tempRes = string.Empty;
            // Null and empty both yield string.Empty, so callers need only one emptiness check;
            // this throws if WifiLan has been set to null after construction.
            if (!string.IsNullOrEmpty(WifiLan.IPAddress))
            {
                tempRes = WifiLan.IPAddress;
            }
            return tempRes;
        }
        /// <summary>
        /// 获取以太网 Ip
        /// </summary>
        /// <returns>以太网</returns>
        public string GetEthernetIp()
        {
            string tempRes = string.Empty;

            // Walks the interfaces in list order and takes the first address that holds text; for
            // entries whose addresses are null, empty, then set, the third is returned and any
            // after it are ignored. An empty list gives string.Empty.
            foreach (var item in NetList)
            {
                if (!string.IsNullOrEmpty(item.IPAddress))
                {
                    tempRes = item.IPAddress;
                    // Stops at the first match so earlier interfaces take priority over later
                    // ones.
                    break;
                }
            }
            return tempRes;
        }

        /// <summary>
        /// Returns the cellular IP address, following the same rule as GetWifiIp: null or empty
        /// gives string.Empty.
        /// </summary>
        public string GetGsmIp()
        {
            string tempRes = string.Empty;
            if (!string.IsNullOrEmpty(Cellular.IPAddress))
            {
                tempRes = Cellular.IPAddress;
            }
            return tempRes;
        }
    }



    /// <summary>
    /// 汇聚器网络接口配置信息
    /// </summary>
    public class CzNetworkInfo
    {
        /// <summary>
        /// GetEthernetIp never looks at the name, so which interface's address wins is decided only
        /// by its position in NetList.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("dhcpMode")]
        public byte DHCPMode { get; set; }

        /// <summary>
        /// GetEthernetIp skips this interface when the value is null or empty.
        /// </summary>
        [JsonProperty("ip")]
        public string IPAddress { get; set; }

        [JsonProperty("mask")]
        public string Mask { get; set; }

        [JsonProperty("gateway")]
        public string Gateway { get; set; }

        /// <summary>
        /// The JSON keys "prefsDns" and "standyDns" are matched by exact spelling, and
        /// CzWifiLanInfo uses the same two names, so renaming either breaks the mapping.
        /// </summary>
        [JsonProperty("prefsDns")]
        public string DNServer1 { get; set; }

        [JsonProperty("standyDns")]
        public string DNServer2 { get; set; }
    }

    /// <summary>
    /// WIFI热点配置
    /// </summary>
    public class CzWifiHotspotInfo
    {
        /// <summary>
        /// 使能热点
        /// </summary>
        [JsonProperty("mode")]
        public byte Enable { get; set; }

        /// <summary>
        /// 热点接口连接状态
        /// </summary>
        [JsonProperty("linkStatus")]
        public byte LinkStatus { get; set; }

        /// <summary>
        /// 被连接的WIFI热点的路由显示的名字
        /// </summary>
        [JsonProperty("ssid")]
        public string SSID { get; set; }

        /// <summary>
        /// 热点的密码， 至少8位
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// 热点的IP地址
        /// </summary>
        [JsonProperty("ip")]
        public string IPAddress { get; set; }

        /// <summary>
        /// 子网掩码
        /// </summary>
        [JsonProperty("mask")]
        public string Mask { get; set; }
    }

    /// <summary>
    /// Wifi配置
    /// </summary>
    public class CzWifiLanInfo : CzWifiHotspotInfo
    {
        /// <summary>
        /// 网关地址
        /// </summary>
        [JsonProperty("gateway")]
        public string Gateway { get; set; }

        /// <summary>
        /// 是否使用DHCP服务器
        /// </summary>
        [JsonProperty("dhcpMode")]
        public byte DHCPMode { get; set; }

        /// <summary>
        /// 是否连接状态，0未连接，1已连接
        /// </summary>
        [JsonProperty("linkStatus")]
        public new byte LinkStatus { get; set; }

        /// <summary>
        /// 是否自动连接成功的WIFI热点
        /// </summary>
        [JsonProperty("autoLinkEnable")]
        public byte AutoLink { get; set; }

        /// <summary>
        /// 信号强度，0最弱，5最强
        /// </summary>
        [JsonProperty("signalLevel")]
        public byte SignalLevel { get; set; }

        /// <summary>
        /// 当DHCP使能为不使能时，使用该作为指定域名（不超过64个字符）
        /// </summary>
        [JsonProperty("prefsDns")]
        public string DNServer1 { get; set; }

        /// <summary>
        /// 备份域名（不超过64个字符）
        /// </summary>
        [JsonProperty("standyDns")]
        public string DNServer2 { get; set; }
    }
}
