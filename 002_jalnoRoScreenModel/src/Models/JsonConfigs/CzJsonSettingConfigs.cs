/*
 * Supplies the members of the partial data classes declared empty in the device-config file:
 * remote-assistance and cloud channel settings, GPS, SMTP mail notification and chroma values.
 * Like the other models they only hold data for JSON and use int flags as switches.
 */
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// NPS配置：远程协助通道（主/备服务器）和云端通道
    /// </summary>
    public partial class CzNpsConfig
    {
        /// <summary>
        /// 1:启用远程协助通道
        /// </summary>
        public int AssistEnable { get; set; }
        /// <summary>
        /// The main and backup servers are each a host string plus an int port. Nothing here checks
        /// the port range, or that a host is set when AssistEnable is 1.
        /// </summary>
        public string MainHost { get; set; }
        public int MainPort { get; set; }
        public string BackHost { get; set; }
        public int BackPort { get; set; }
        /// <summary>
        /// 连接保持时长(分钟)
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// 1:启用云端通道
        /// </summary>
        public int CloudEnable { get; set; }
        public string CloudHost { get; set; }
        public int CloudPort { get; set; }
    }

    /// <summary>
    /// GPS信息
    /// </summary>
    public partial class CzGpsConfig
    {
        /// <summary>
        /// 1:自动定位
        /// </summary>
        public int Mode { get; set; }
        /// <summary>
        /// Coordinates are kept as strings and are not parsed to numbers here.
        /// </summary>
        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }

    /// <summary>
    /// GPS模式设置
    /// </summary>
    public partial class CzGpsMode
    {
        /// <summary>
        /// 1:自动定位
        /// </summary>
        public int Mode { get; set; }
    }

    /// <summary>
    /// 邮件通知设置(SMTP)
    /// </summary>
    public partial class CzEmailSetting
    {
        /// <summary>
        /// 1:启用
        /// </summary>
        public int Enable { get; set; }
        /// <summary>
        /// Port is an int with no range check.
        /// </summary>
        public string Host { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Subject { get; set; }
        public string From { get; set; }
        /// <summary>
        /// The recipient and copy lists start empty, so a new setting serializes them as empty
        /// arrays and not as null.
        /// </summary>
        public List<string> MailTo { get; set; } = new List<string>();
        public List<string> MailCopy { get; set; } = new List<string>();
    }

    /// <summary>
    /// 色度值：红、绿、蓝、白四点的色坐标(x,y)和亮度(Lv)
    /// </summary>
    public partial class CzChromeValue
    {
        /// <summary>
        /// Each colour has chromaticity x and y plus luminance Lv as doubles, twelve values in all.
        /// The original and target chroma types both use this class.
        /// </summary>
        public double RedX { get; set; }
        public double RedY { get; set; }
        public double RedLv { get; set; }
        public double GreenX { get; set; }
        public double GreenY { get; set; }
        public double GreenLv { get; set; }
        public double BlueX { get; set; }
        public double BlueY { get; set; }
        public double BlueLv { get; set; }
        public double WhiteX { get; set; }
        public double WhiteY { get; set; }
        public double WhiteLv { get; set; }
    }
}
