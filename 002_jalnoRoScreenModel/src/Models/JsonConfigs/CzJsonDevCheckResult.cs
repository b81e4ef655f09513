using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 屏体信息结构体
    /// </summary>
    public class CzSignSystemInfo
    {
        /// <summary>
        /// 硬件版本
        /// </summary>
        [JsonProperty("hardwareVersion")]
        public string HwVersion { get; set; }

        /// <summary>
        /// 软件版本
        /// </summary>
        [JsonProperty("softwareVersion")]
        public string SwVersion { get; set; }

        /// <summary>
        /// FPGA版本
        /// </summary>
        [JsonProperty("fpgaVersion")]
        public string FpgaVersion { get; set; }

        /// <summary>
        /// 屏体的高
        /// </summary>
        [JsonProperty("signHeight")]
        public int SignHeight { get; set; }

        /// <summary>
        /// 屏体宽
        /// </summary>
        [JsonProperty("signWidth")]
        public int SignWidth { get; set; }

        /// <summary>
        /// 设备的唯一标示符SN
        /// </summary>
        [JsonProperty("sn")]
        public string SerialNo { get; set; }

        /// <summary>
        /// 设备MAC地址
        /// </summary>
        [JsonProperty("mac")]
        public string MacAddress { get; set; }

        /// <summary>
        /// 设备EDID
        /// </summary>
        [JsonProperty("edid")]
        public string Edid { get; set; }

        /// <summary>
        /// 输入图像模式
        /// </summary>
        [JsonProperty("displayMode")]
        public string DisplayMode { get; set; }

        /// <summary>
        /// 设备运行时间
        /// </summary>
        [JsonProperty("runTime")]
        public string RunTime { get; set; }
    }

    /// <summary>
    /// 屏体状态信息
    /// </summary>
    public class CzSignStatusInfo
    {
        /// <summary>
        /// 温度，屏体内部
        /// </summary>
        [JsonProperty("temperature")]
        public string InsideTemp { get; set; }

        /// <summary>
        /// 温度，屏体外部
        /// </summary>
        [JsonProperty("outsideTemperature")]
        public string OutsideTemp { get; set; }

        /// <summary>
        /// 警告状态列表
        /// </summary>
        [JsonProperty("warnStatus")]
        public List<CzStatusEvent> WarningList { get; set; }

        /// <summary>
        /// 异常状态列表
        /// </summary>
        [JsonProperty("errorStatus")]
        public List<CzStatusEvent> ErrorList { get; set; }

        /// <summary>
        /// 屏体亮度调节信息
        /// </summary>
        [JsonProperty("brightness")]
        public CzBrightnessCheckInfo Bright { get; set; }

        /// <summary>
        /// 屏体坏点信息
        /// </summary>
        [JsonProperty("pixel")]
        public CzPixelCheckResult Pixel { get; set; }

        /// <summary>
        /// 汇聚器网络连接状态
        /// </summary>
        [JsonProperty("network")]
        public CzSystemNetworkStrStatus Network { get; set; }

        /// <summary>
        /// 汇聚器协议连接状态
        /// </summary>
        [JsonProperty("protocol")]
        public CzSystemProtocolCheckStatus Protocol { get; set; }

        /// <summary>
        /// 汇聚器端口连接状态
        /// </summary>
        [JsonProperty("port")]
        public CzSystemPortCheckStatus Port { get; set; }

        /// <summary>
        /// 屏体门禁状态
        /// </summary>
        [JsonProperty("door")]
        public string Door { get; set; }

        /// <summary>
        /// 屏体光照强度
        /// </summary>
        [JsonProperty("lux")]
        public string Lux { get; set; }

        /// <summary>
        /// 屏体显示状态
        /// </summary>
        [JsonProperty("displayStatus")]
        public string DisplayStatus { get; set; }

        /// <summary>
        /// 屏体当前节目的CRC
        /// </summary>
        [JsonProperty("mageCRC")]
        public uint MageCrtc { get; set; }
    }

    /// <summary>
    /// 屏体亮度调节信息
    /// </summary>
    public class CzBrightnessCheckInfo
    {
        /// <summary>
        /// 屏体亮度调节模式
        /// </summary>
        [JsonProperty("briMode")]
        public string BrightMode { get; set;}

        /// <summary>
        /// 屏体亮度等级
        /// </summary>
        [JsonProperty("bri")]
        public int BrightLevel { get; set; }

        /// <summary>
        /// 屏体最大亮度等级
        /// </summary>
        [JsonProperty("briMaxLevel")]
        public int MaxLevel { get; set; }

        /// <summary>
        /// 屏体亮度状态
        /// </summary>
        [JsonProperty("briReport")]
        public string BrightReport { get; set; }
    }

    /// <summary>
    /// 汇聚器协议连接状态查询
    /// </summary>
    public class CzSystemProtocolCheckStatus
    {
        /// <summary>
        /// 摄像头链接状态
        /// </summary>
        [JsonProperty("cloudMonitor")]
        public CzSystemLinkStrStatus CloudStatus { get; set; }

        /// <summary>
        /// 服务器链接状态
        /// </summary>
        [JsonProperty("https")]
        public CzSystemLinkStrStatus HttpsStatus { get; set; }

        /// <summary>
        /// 媒体库链接状态
        /// </summary>
        [JsonProperty("sftp")]
        public CzSystemLinkStrStatus SFtpStatus { get; set; }
    }
    /// <summary>
    /// 屏体网络连接状态
    /// </summary>
    public class CzSystemNetworkStrStatus
    {
        /// <summary>
        /// One entry per wired interface, each with its "name" and "linkStatus" as strings. This
        /// class has no constructor, so any of these five properties stays null when the report
        /// omits its key, and the list is then null rather than empty; check before iterating. The
        /// "ethernet" key also appears in CzSystemPortCheckStatus, but there each item is keyed by
        /// an integer "index" instead of a name, so the two lists cannot be read with one type.
        /// </summary>
        [JsonProperty("ethernet")]
        public List<CzSystemNetworkLinkStrStatus> Ethernets { get; set; }

        /// <summary>
        /// The hotspot reports only "linkStatus", so it uses the base type. A "signalLevel" sent
        /// here is dropped, because Newtonsoft skips keys with no matching property by default.
        /// </summary>
        [JsonProperty("hotspot")]
        public CzSystemLinkStrStatus Hotspot { get; set; }

        /// <summary>
        /// Link status and signal level arrive here as strings. CzWifiLanInfo in the network
        /// configuration holds the same ideas as bytes (0 or 1 for the link, 0 to 5 for the
        /// signal), so values from this report must be parsed before they are compared with that
        /// configuration.
        /// </summary>
        [JsonProperty("wlan")]
        public CzSystemSignalLinkStrStatus Wlan { get; set; }

        /// <summary>
        /// Uses the same type as Wlan because the cellular report carries the same two fields. A
        /// missing signal level stays null, not zero.
        /// </summary>
        [JsonProperty("cellular")]
        public CzSystemSignalLinkStrStatus Cellular { get; set; }

        /// <summary>
        /// Only "linkStatus" is read for the router. Like Hotspot, it uses the base type.
        /// </summary>
        [JsonProperty("router")]
        public CzSystemLinkStrStatus Router { get; set; }
    }
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public class CzSystemLinkStrStatus
    {
        /// <summary>
        /// 连接状态
        /// </summary>
        [JsonProperty("linkStatus")]
        public string LinkStatus { get; set; }
    }
    /// <summary>
    /// 有线连接状态
    /// </summary>
    public class CzSystemNetworkLinkStrStatus : CzSystemLinkStrStatus
    {
        /// <summary>
        /// 网络名称
        /// </summary>
        [JsonProperty("name")]
        public string Network { get; set; }
    }
    /// <summary>
    /// 无线链接状态
    /// </summary>
    public class CzSystemSignalLinkStrStatus : CzSystemLinkStrStatus
    {
        /// <summary>
        /// 信号强弱
        /// </summary>
        [JsonProperty("signalLevel")]
        public string SignalLevel { get; set; }
    }


    /// <summary>
    /// 接口连接状态
    /// </summary>
    public class CzSystemPortCheckStatus
    {
        /// <summary>
        /// HDMI通道
        /// </summary>
        [JsonProperty("hdmi")]
        public List<CzSystemPortEnLinkStrStatus> HdmiStatus { get; set; }

        /// <summary>
        /// 网络通道
        /// </summary>
        [JsonProperty("ethernet")]
        public List<CzSystemPortLinkStrStatus> EthernetStatus { get; set; }

        /// <summary>
        /// SCREEN通道
        /// </summary>
        [JsonProperty("screen")]
        public List<CzSystemPortEnLinkStrStatus> ScreenStatus { get; set; }
    }

    /// <summary>
    /// 端口连接状态
    /// </summary>
    public class CzSystemPortLinkStrStatus
    {
        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty("index")]
        public int PortNo { get; set; }

        /// <summary>
        /// 连接状态
        /// </summary>
        [JsonProperty("linkStatus")]
        public string LinkStatus { get; set; }
    }
    /// <summary>
    /// 接口连接状态
    /// </summary>
    public class CzSystemPortEnLinkStrStatus : CzSystemPortLinkStrStatus
    {
        /// <summary>
        /// 接口的工作状态（使能/关闭）
        /// </summary>
        [JsonProperty("mode")]
        public string Enable { get; set; }
    }
    /// <summary>
    /// 坏点检查结果
    /// </summary>
    public class CzPixelCheckResult
    {
        /// <summary>
        /// 屏体Led灯点的总行数
        /// </summary>
        [JsonProperty("totalRow")]
        public int PixelTotal { get; set; }

        /// <summary>
        /// 屏体故障信息
        /// </summary>
        [JsonProperty("abnormalStat")]
        public CzPixelCheckReportResult AbnormalStatus { set; get;}
    }

    /// <summary>
    /// 坏点状态
    /// </summary>
    public class CzPixelCheckReportResult
    {
        /// <summary>
        /// 屏体故障行数
        /// </summary>
        [JsonProperty("abnormalRow")]
        public int PixelErrorCount { set; get;}

        /// <summary>
        /// 异常报告
        /// </summary>
        [JsonProperty("abnormalReport")]
        public string AbnormalReport { set; get;}
    }

    /// <summary>
    /// 屏体供电单元检查信息
    /// </summary>
    public class CzSignPowerCheckInfo
    {
        /// <summary>
        /// 硬件版本
        /// </summary>
        [JsonProperty("hardwareVersion")]
        public string HwVersion { get; set; }

        /// <summary>
        /// 软件版本
        /// </summary>
        [JsonProperty("firmwareVersion")]
        public string SwVersion { get; set; }

        /// <summary>
        /// PSU监控板的链接状态
        /// </summary>
        [JsonProperty("linkStatus")]
        public string LinkStatus { get; set; }

        /// <summary>
        /// 外壳温度
        /// </summary>
        [JsonProperty("temperature")]
        public string Temperature { get; set; }

        /// <summary>
        /// 供电频率
        /// </summary>
        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        /// <summary>
        /// 输入供电参数
        /// </summary>
        [JsonProperty("input")]
        public CzSystemInputPowerStrStatus Input { get; set; }

        /// <summary>
        /// 输出交流供电状态
        /// </summary>
        [JsonProperty("output")]
        public List<CzSystemOutputPowerStrStatus> Outputs { get; set; }
    }

    /// <summary>
    /// PSU输入交流供电状态
    /// </summary>
    public class CzSystemInputPowerStrStatus
    {
        /// <summary>
        /// 交流电压
        /// </summary>
        [JsonProperty("voltage")]
        public string Voltage { get; set; }

        /// <summary>
        /// 交流电流
        /// </summary>
        [JsonProperty("current")]
        public string Current { get; set; }

        /// <summary>
        /// 功率
        /// </summary>
        [JsonProperty("power")]
        public string Power { get; set; }
    }

    /// <summary>
    /// 输出交流供电状态
    /// </summary>
    public class CzSystemOutputPowerStrStatus
    {
        /// <summary>
        /// 序号
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// 继电器吸合故障状态
        /// </summary>
        [JsonProperty("relayErrorStatus")]
        public string ErrorStatus { get; set; }

        /// <summary>
        /// 继电器断开状态
        /// </summary>
        [JsonProperty("relayOpenstatus")]
        public string OpenStatus { get; set; }

        /// <summary>
        /// 防雷器状态
        /// </summary>
        [JsonProperty("lightningArresterStatus")]
        public string ArresterStatus { get; set; }

        /// <summary>
        /// 交流电压
        /// </summary>
        [JsonProperty("voltage")]
        public string Voltage { get; set; }

        /// <summary>
        /// 交流电流
        /// </summary>
        [JsonProperty("current")]
        public string Current { get; set; }

        /// <summary>
        /// 交流功率
        /// </summary>
        [JsonProperty("power")]
        public string Power { get; set; }
    }

    /// <summary>
    /// 辅助屏体
    /// </summary>
    public class CzSignOLEDCheckInfo
    {
        /// <summary>
        /// 模式
        /// </summary>
        [JsonProperty("mode")]
        public string Enable { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// 链接状态
        /// </summary>
        [JsonProperty("linkStatus")]
        public string LinkStatus { get; set; }
    }

    /// <summary>
    /// 屏体自动巡检结果
    /// </summary>
    public class CzScreenCheckInfo
    {
        /// <summary>
        /// 显示屏体的汇聚器详情
        /// </summary>
        [JsonProperty("Hub")]
        public CzHubCheckInfo HubReport { get; set; }

        /// <summary>
        /// 显示屏体的显示模组详情
        /// </summary>
        [JsonProperty("Module")]
        public CzModuleCheckInfo ModuleReport { get; set; }

        /// <summary>
        /// 显示屏体的风扇详情
        /// </summary>
        [JsonProperty("fan")]
        public CzFanCheckInfo FanReport { get; set; }
    }

    /// <summary>
    /// 汇聚器巡检结果
    /// </summary>
    public class CzHubCheckInfo
    {
        /// <summary>
        /// 所属屏体行的汇聚器数量
        /// </summary>
        [JsonProperty("hubRow")]
        public int HubCount { get; set; }

        /// <summary>
        /// 汇聚器温度的最大值
        /// </summary>
        [JsonProperty("hubMaxTemperature")]
        public string HubMaxTemp { get; set; }

        /// <summary>
        /// 汇聚器温度的最小值
        /// </summary>
        [JsonProperty("hubMinTemperature")]
        public string HubMinTemp { get; set; }

        /// <summary>
        /// 汇聚器电压的最大值
        /// </summary>
        [JsonProperty("hubMaxVoltage")]
        public string HubMaxVolt { get; set; }

        /// <summary>
        /// 汇聚器电压的最小值
        /// </summary>
        [JsonProperty("hubMinVoltage")]
        public string HubMinVolt { get; set; }

        /// <summary>
        /// 故障警告状态统计
        /// </summary>
        [JsonProperty("hubWarningStat")]
        public CzComponentWarnStatisticsInfo WarnStatistics { get; set; }

        /// <summary>
        /// 故障错误状态统计
        /// </summary>
        [JsonProperty("hubErrorStat")]
        public CzComponentErrorStatisticsInfo ErrorStatistics { get; set; }

        /// <summary>
        /// 故障异常状态统计
        /// </summary>
        [JsonProperty("hubAbnormalStat")]
        public CzComponentAbnrolmalStatisticsInfo AbnormalStatistics { get; set; }
    }

    /// <summary>
    /// 组件状态统计
    /// </summary>
    public class CzComponentWarnStatisticsInfo
    {
        /// <summary>
        /// 行内组件警告的总数
        /// </summary>
        [JsonProperty("warningRow")]
        public int WarningCount { get; set; }

        /// <summary>
        /// 组件的警告的报告信息
        /// </summary>
        [JsonProperty("warningReport")]
        public string WarningReport { get; set; }

        /// <summary>
        /// 组件警告的详细报告
        /// </summary>
        [JsonProperty("warningList")]
        public List<CzComponentStatusEvent> WarningList { get; set; }
    }

    /// <summary>
    /// 故障错误状态统计
    /// </summary>
    public class CzComponentErrorStatisticsInfo
    {
        /// <summary>
        /// 行内组件故障的总数
        /// </summary>
        [JsonProperty("errorRow")]
        public int ErrorCount { get; set; }

        /// <summary>
        /// 组件的故障的报告信息
        /// </summary>
        [JsonProperty("errorReport")]
        public string ErrorReport { get; set; }

        /// <summary>
        /// 组件故障的详细报告
        /// </summary>
        [JsonProperty("errorList")]
        public List<CzComponentStatusEvent> ErrorList { get; set; }
    }

    /// <summary>
    /// 组件异常统计
    /// </summary>
    public class CzComponentAbnrolmalStatisticsInfo
    {
        /// <summary>
        /// 行内组件异常的总数
        /// </summary>
        [JsonProperty("abnormalRow")]
        public int AbnrolmalCount { get; set; }

        /// <summary>
        /// 组件的异常的报告信息
        /// </summary>
        [JsonProperty("abnormalReport")]
        public string AbnrolmalReport { get; set; }
    }

    /// <summary>
    /// 模组巡检结果
    /// </summary>
    public class CzModuleCheckInfo
    {
        /// <summary>
        /// 所属屏体行的模块数量
        /// </summary>
        [JsonProperty("moduleRow")]
        public int ModuleCount { get; set; }

        /// <summary>
        /// 模块温度的最大值
        /// </summary>
        [JsonProperty("moduleMaxTemperature")]
        public string ModuleMaxTemp { get; set; }

        /// <summary>
        /// 模块温度的最小值
        /// </summary>
        [JsonProperty("moduleMinTemperature")]
        public string ModuleMinTemp { get; set; }

        /// <summary>
        /// 模块电压的最大值
        /// </summary>
        [JsonProperty("moduleMaxVoltage")]
        public string ModuleMaxVolt { get; set; }

        /// <summary>
        /// 模块电压的最小值
        /// </summary>
        [JsonProperty("moduleMinVoltage")]
        public string ModuleMinVolt { get; set; }

        /// <summary>
        /// 故障警告状态统计
        /// </summary>
        [JsonProperty("moduleWarningStat")]
        public CzComponentWarnStatisticsInfo WarnStatistics { get; set; }

        /// <summary>
        /// 故障错误状态统计
        /// </summary>
        [JsonProperty("moduleErrorStat")]
        public CzComponentErrorStatisticsInfo ErrorStatistics { get; set; }

        /// <summary>
        /// 故障异常状态统计
        /// </summary>
        [JsonProperty("moduleAbnormalStat")]
        public CzComponentAbnrolmalStatisticsInfo AbnormalStatistics { get; set; }
    }

    /// <summary>
    /// 风扇巡检结果
    /// </summary>
    public class CzFanCheckInfo
    {
        /// <summary>
        /// 行内组件风扇的总数
        /// </summary>
        [JsonProperty("fanRow")]
        public int FanCount { get; set; }
    }

    /// <summary>
    /// 接口连接状态
    /// </summary>
    public class CzStatusDetail
    {
        /// <summary>
        /// 连接状态值
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// 警告详情
    /// </summary>
    public class CzWarningDetail
    {
        /// <summary>
        /// 行数
        /// </summary>
        [JsonProperty("row")]
        public int Count { get; set; }

        /// <summary>
        /// 建议检查内容提示
        /// </summary>
        [JsonProperty("suggest")]
        public string Suggest { get; set; }
    }

    /// <summary>
    /// 组件的事件
    /// </summary>
    public class CzComponentStatusEvent
    {
        /// <summary>
        /// 组件CheckBit位的检查结果
        /// </summary>
        [JsonProperty("event")]
        public string Event { get; set; }

        /// <summary>
        /// 组件所在行数
        /// </summary>
        [JsonProperty("row")]
        public int Row { get; set; }

        /// <summary>
        /// 建议
        /// </summary>
        [JsonProperty("suggest")]
        public string Suggest { get; set; }
    }

    /// <summary>
    /// CheckBit状态
    /// </summary>
    public class CzStatusEvent
    {
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("event")]
        public string Event { get; set; }

        /// <summary>
        /// 建议
        /// </summary>
        [JsonProperty("suggest")]
        public string Suggest { get; set; }
    }
}
