/*
 * Plain data classes that Newtonsoft.Json maps to and from the device's JSON settings: cellular
 * connection, warning thresholds, scheduled power, fans, LDU network entries and chroma values.
 * None of them holds logic. Each property's name, or its JsonProperty attribute, fixes the JSON
 * key, so renaming a property changes the wire format. Nested sections with initializers already
 * exist on a new object, and they stay in place when the JSON leaves them out. List properties
 * without an initializer stay null until set. Switches are ints rather than bools, so they travel
 * as numbers such as 0 and 1.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 蜂窝网络状态(getConnectionSetting)
    /// </summary>
    public class CzCellularInfo
    {
        /// <summary>
        /// Read-back form of the cellular settings. It repeats the four fields of CzCellularConfig
        /// and adds IPAddress, so the shared keys match only as long as the shared property names
        /// stay the same.
        /// </summary>
        public string GsmUser { get; set; }
        public string Password { get; set; }
        public string GsmNumber { get; set; }
        public string GsmApn { get; set; }
        public string IPAddress { get; set; }
    }

    /// <summary>
    /// 蜂窝网络配置(setConnectionSetting)
    /// </summary>
    public partial class CzCellularConfig
    {
        /// <summary>
        /// Write form of the cellular settings. It has no IPAddress, so JSON serialized from this
        /// type never carries an address.
        /// </summary>
        public string GsmUser { get; set; }
        public string Password { get; set; }
        public string GsmNumber { get; set; }
        public string GsmApn { get; set; }
    }

    /// <summary>
    /// 路由信息
    /// </summary>
    public class CzRouterInfo
    {
    }

    /// <summary>
    /// 预警配置
    /// </summary>
    public class CzWarningConfig
    {
        /// <summary>
        /// All four sections start as empty instances, so code can set
        /// warning.HubWarning.Voltage.MaxWarnVolt on a new config without null checks. FanInfo
        /// reuses the bare Enable flag type.
        /// </summary>
        public CzSystemWarning SystemInfo { get; set; } = new CzSystemWarning();
        public CzHubWarning HubWarning { get; set; } = new CzHubWarning();
        public CzTileWarning TileWarning { get; set; } = new CzTileWarning();
        public CzEnableInfo FanInfo { get; set; } = new CzEnableInfo();
    }

    /// <summary>
    /// 使能(1:开)
    /// </summary>
    public class CzEnableInfo
    {
        /// <summary>
        /// Base switch shared by many warning types. Serialization writes the inherited Enable next
        /// to each subclass's own fields, so every derived section carries an Enable key.
        /// </summary>
        public int Enable { get; set; }
    }

    /// <summary>
    /// 检测并预警
    /// </summary>
    public class CzWarnEnableInfo : CzEnableInfo
    {
        /// <summary>
        /// Second switch next to the inherited Enable, which gives each derived section two
        /// independent flags.
        /// </summary>
        public int WarnEnable { get; set; }
    }

    /// <summary>
    /// 系统预警
    /// </summary>
    public class CzSystemWarning
    {
        /// <summary>
        /// Each subsection is built eagerly, so the whole system-warning tree exists as soon as
        /// CzWarningConfig is constructed.
        /// </summary>
        public CzRebootInfo RebootInfo { get; set; } = new CzRebootInfo();
        public CzPixelCheckSetting PixelCheckInfo { get; set; } = new CzPixelCheckSetting();
        public CzSensorWarning SensorInfo { get; set; } = new CzSensorWarning();
    }

    /// <summary>
    /// 定时重启
    /// </summary>
    public class CzRebootInfo : CzEnableInfo
    {
        /// <summary>
        /// HH:mm
        /// </summary>
        public string RebootTime { get; set; } = "00:00";
    }

    /// <summary>
    /// 自动坏点检测
    /// </summary>
    public class CzPixelCheckSetting
    {
        /// <summary>
        /// This class has no base type, so its switch is its own AutoCheckEnable key and not an
        /// inherited Enable.
        /// </summary>
        public int AutoCheckEnable { get; set; }
        /// <summary>
        /// HH:mm
        /// </summary>
        public string AutoCheckTime { get; set; } = "00:00";
        public int ValidCheckSignalType { get; set; }
        public int WarningEnable { get; set; }
        /// <summary>
        /// WarnPercent and BlackPercent are plain ints with no range check here. Each one pairs
        /// with the enable flag directly above it.
        /// </summary>
        public int WarnPercent { get; set; }
        public int BlackEnable { get; set; }
        public int BlackPercent { get; set; }
    }

    /// <summary>
    /// 传感器预警
    /// </summary>
    public class CzSensorWarning
    {
        /// <summary>
        /// Inside and outside temperature share one type, so both carry the same threshold keys,
        /// and a change to CzTempSensorWarning changes both sections.
        /// </summary>
        public CzTempSensorWarning InsideTempWarning { get; set; } = new CzTempSensorWarning();
        public CzTempSensorWarning OutsideTempWarning { get; set; } = new CzTempSensorWarning();
        public CzDoorWarning DoorWarning { get; set; } = new CzDoorWarning();
        public CzLcWarning LcWarning { get; set; } = new CzLcWarning();
        public CzEnableInfo CloudMonitor { get; set; } = new CzEnableInfo();
        public CzEnableInfo Power { get; set; } = new CzEnableInfo();
        public CzEnableInfo Oled { get; set; } = new CzEnableInfo();
        public CzPortCheckWarning Port { get; set; } = new CzPortCheckWarning();
    }

    /// <summary>
    /// 温度传感器预警
    /// </summary>
    public class CzTempSensorWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// Thresholds are whole numbers. This class does no unit conversion and does not enforce
        /// that the low value is below the high one; whatever is set is serialized as is.
        /// </summary>
        public int LowTempWarnThresholdValue { get; set; }
        public int HighTempWarnThresholdValue { get; set; }
        public int WarnBacklashThresholdValue { get; set; }
        public int WarnBrightLimitEnable { get; set; }
        public int WarnBrightLimitValue { get; set; }
    }

    /// <summary>
    /// 门禁预警
    /// </summary>
    public class CzDoorWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// The door warning adds only BlackEnable to the two inherited flags.
        /// </summary>
        public int BlackEnable { get; set; }
    }

    /// <summary>
    /// 光感预警
    /// </summary>
    public class CzLcWarning : CzWarnEnableInfo
    {
        public int DefaultBrightMode { get; set; }
        public int DefaultBrightness { get; set; }
    }

    /// <summary>
    /// 端口检测
    /// </summary>
    public class CzPortCheckWarning
    {
        /// <summary>
        /// Port checks have no inherited Enable. Each port kind is switched by its own flag.
        /// </summary>
        public int HdmiCheckEnable { get; set; }
        public int EthernetCheckEnable { get; set; }
        public int ScreenCheckEnable { get; set; }
    }

    /// <summary>
    /// 组件温度预警
    /// </summary>
    public class CzComponentTempWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// Same idea as CzTempSensorWarning but with different property names
        /// (BacklashWarnThresholdValue versus WarnBacklashThresholdValue, LimitBrightWarnEnable
        /// versus WarnBrightLimitEnable), so the JSON keys differ too. Copy values between the two
        /// property by property, not by name pattern.
        /// </summary>
        public int HighTempWarnThresholdValue { get; set; }
        public int LowTempWarnThresholdValue { get; set; }
        public int BacklashWarnThresholdValue { get; set; }
        public int LimitBrightWarnEnable { get; set; }
        public int WarnCountThresholdValue { get; set; }
        public int MaxBrightLimitValue { get; set; }
    }

    /// <summary>
    /// 组件电压预警
    /// </summary>
    public class CzVoltageWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// Voltage bounds as ints. The class itself does not check that MinWarnVolt is below
        /// MaxWarnVolt.
        /// </summary>
        public int MinWarnVolt { get; set; }
        public int MaxWarnVolt { get; set; }
    }

    /// <summary>
    /// 组件文件检查
    /// </summary>
    public class CzFileCheckWarning
    {
        /// <summary>
        /// Eight independent check switches with no Enable base. The hub and tile sections both use
        /// this type, under the different property names HubFile and TileFile.
        /// </summary>
        public int HardwareCheck { get; set; }
        public int CpuCheck { get; set; }
        public int FpgaCheck { get; set; }
        public int ConfigCheck { get; set; }
        public int GammaCheck { get; set; }
        public int DrivenCheck { get; set; }
        public int ChromaCheck { get; set; }
        public int SizeCheck { get; set; }
    }

    /// <summary>
    /// Hub预警
    /// </summary>
    public class CzHubWarning
    {
        /// <summary>
        /// Temperature, Voltage and the file checks use the same types as the tile section, so
        /// changing those classes changes both the hub JSON and the tile JSON.
        /// </summary>
        public CzComponentTempWarning Temperature { get; set; } = new CzComponentTempWarning();
        public CzVoltageWarning Voltage { get; set; } = new CzVoltageWarning();
        public CzFileCheckWarning HubFile { get; set; } = new CzFileCheckWarning();
        public CzEnableInfo ModuleCommunicate { get; set; } = new CzEnableInfo();
        public CzEnableInfo HubReset { get; set; } = new CzEnableInfo();
        public CzHubCommunicateWarning Communicate { get; set; } = new CzHubCommunicateWarning();
    }

    /// <summary>
    /// Hub通讯预警
    /// </summary>
    public class CzHubCommunicateWarning
    {
        /// <summary>
        /// No Enable base here either. The signal and receive switches stand alone, next to two P1
        /// threshold values.
        /// </summary>
        public int Signal1WarnEnable { get; set; }
        public int Signal2WarnEnable { get; set; }
        public int P1ReceiveEnable { get; set; }
        public int P1RxWarnThresholdValue { get; set; }
        public int P1RxErrorThresholdValue { get; set; }
    }

    /// <summary>
    /// 模组预警
    /// </summary>
    public class CzTileWarning
    {
        public CzComponentTempWarning Temperature { get; set; } = new CzComponentTempWarning();
        public CzVoltageWarning Voltage { get; set; } = new CzVoltageWarning();
        public CzFileCheckWarning TileFile { get; set; } = new CzFileCheckWarning();
        /// <summary>
        /// WaterIn and TileReset reuse the bare Enable flag type.
        /// </summary>
        public CzEnableInfo WaterIn { get; set; } = new CzEnableInfo();
        public CzTileSignalWarning SignalInfo { get; set; } = new CzTileSignalWarning();
        public CzTileCommunicateWarning Communicate { get; set; } = new CzTileCommunicateWarning();
        public CzTilePixelWarning TilePixel { get; set; } = new CzTilePixelWarning();
        public CzEnableInfo TileReset { get; set; } = new CzEnableInfo();
    }

    /// <summary>
    /// 模组信号检测
    /// </summary>
    public class CzTileSignalWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// Inherits Enable and WarnEnable and adds warning and black thresholds plus loopback and
        /// driver IC switches.
        /// </summary>
        public int WarnThresholdValue { get; set; }
        public int BlackEnable { get; set; }
        public int BlackThresholdValue { get; set; }
        public int LoopbackErrEnable { get; set; }
        public int DrvIcCheckEnable { get; set; }
        public int DrvIcSignalCheckEnable { get; set; }
    }

    /// <summary>
    /// 模组通讯预警
    /// </summary>
    public class CzTileCommunicateWarning : CzEnableInfo
    {
        /// <summary>
        /// Derives from CzEnableInfo only, so unlike the signal and pixel sections it has an Enable
        /// key but no WarnEnable.
        /// </summary>
        public int FrameLossWarnEnable { get; set; }
        public int FrameLossCheckFrequency { get; set; }
        public int FrameLossWarnThresholdValue { get; set; }
        public int EthernetWarnEnable { get; set; }
        public int EthernetErrorEnable { get; set; }
        public int P1RxErrorWarnThresholdValue { get; set; }
        public int P2RxErrorWarnThresholdValue { get; set; }
    }

    /// <summary>
    /// 模组坏点预警
    /// </summary>
    public class CzTilePixelWarning : CzWarnEnableInfo
    {
        /// <summary>
        /// Carries Enable and WarnEnable plus this single percentage threshold.
        /// </summary>
        public int WarnPercent { get; set; }
    }

    /// <summary>
    /// 邮件配置
    /// </summary>
    public partial class CzEmailSetting
    {
    }

    /// <summary>
    /// GPS信息
    /// </summary>
    public partial class CzGpsConfig
    {
    }

    /// <summary>
    /// GPS模式设置
    /// </summary>
    public partial class CzGpsMode
    {
    }

    /// <summary>
    /// NPS配置
    /// </summary>
    public partial class CzNpsConfig
    {
    }

    /// <summary>
    /// 定时开关屏规则
    /// </summary>
    public class CzSchedulePowerRule
    {
        /// <summary>
        /// 1:启用
        /// </summary>
        public int Enable { get; set; }
        /// <summary>
        /// 生效日期 yyyy-MM-dd
        /// </summary>
        public string OnDate { get; set; }
        /// <summary>
        /// 结束日期 yyyy-MM-dd
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 开屏时间 HHmm
        /// </summary>
        public int StartTime { get; set; }
        /// <summary>
        /// 关屏时间 HHmm
        /// </summary>
        public int EndTime { get; set; }
    }

    /// <summary>
    /// 定时开关屏配置
    /// </summary>
    public class CzPowerConfig
    {
        /// <summary>
        /// The attribute fixes the JSON key to powerScheduleList, whatever the property is called
        /// or however names are cased. The list has no initializer, so it is null until it is set
        /// or deserialized. Each rule packs its times as HHmm integers, so 07:30 is stored as 730
        /// and 00:15 as 15.
        /// </summary>
        [JsonProperty("powerScheduleList")]
        public List<CzSchedulePowerRule> Schedules { get; set; }
    }

    /// <summary>
    /// 风扇配置
    /// </summary>
    public class JalnoRoFanConfig
    {
        /// <summary>
        /// 1:有风扇
        /// </summary>
        public int Enable { get; set; }
        /// <summary>
        /// No initializer, so PortFans is null on a new object. Each CzPortFanConfig gives one
        /// port's fan count.
        /// </summary>
        public List<CzPortFanConfig> PortFans { get; set; }
    }

    /// <summary>
    /// 端口的风扇数
    /// </summary>
    public class CzPortFanConfig
    {
        /// <summary>
        /// Nothing here rejects two entries with the same PortNo.
        /// </summary>
        public int PortNo { get; set; }
        public int FanNum { get; set; }
    }

    /// <summary>
    /// LDU网络设置(setLduSetting)
    /// </summary>
    public class CzLduConfig
    {
        /// <summary>
        /// Null until assigned. Each entry carries one LDU's IP, MAC and name as strings, with no
        /// format checks.
        /// </summary>
        public List<JalnoRoLduSetting> LduList { get; set; }
    }

    /// <summary>
    /// 单个LDU网络设置
    /// </summary>
    public class JalnoRoLduSetting
    {
        public string Ip { get; set; }
        public string Mac { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 色度值
    /// </summary>
    public partial class CzChromeValue
    {
    }

    /// <summary>
    /// 模组原始色度
    /// </summary>
    public class CzModuleOriginalChrome
    {
        /// <summary>
        /// A single chroma reading. CzChromeValue's fields are declared in its other partial part
        /// in the settings file.
        /// </summary>
        public CzChromeValue Chrome { get; set; }
    }

    /// <summary>
    /// 模组目标色度
    /// </summary>
    public class CzModuleTargetChrome
    {
        /// <summary>
        /// ControlIndex travels with a list of chroma values. ChromeList has no initializer, so it
        /// is null until set.
        /// </summary>
        public int ControlIndex { get; set; }
        public List<CzChromeValue> ChromeList { get; set; }
    }

    /// <summary>
    /// 色度配置
    /// </summary>
    public class CzChromaticConfig
    {
        /// <summary>
        /// Combines the shapes of the two chroma types above: one Original value plus ControlIndex
        /// and a list, here under the key ChromaticList instead of ChromeList.
        /// </summary>
        public CzChromeValue Original { get; set; }
        public int ControlIndex { get; set; }
        public List<CzChromeValue> ChromaticList { get; set; }
    }
}
