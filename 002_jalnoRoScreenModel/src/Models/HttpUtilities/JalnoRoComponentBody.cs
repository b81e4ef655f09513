/*
 * Nested shapes of the device's hub, module and fan status lists. Hubs are keyed by Port and
 * HubId, modules by Port, HubId and ModuleId, and fans by Port and FanId, and each body splits its
 * readings into separate status, info, power, temperature and brightness parts. Error and warning
 * details reuse CzStatusEvent through JalnoRoAbnormalDetail, CzColorValue serves both hub and tile
 * brightness, and CzTilePower serves both tiles and fans.
 */
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// 异常详情(同 CzStatusEvent: event/suggest)
    /// </summary>
    public class JalnoRoAbnormalDetail : CzStatusEvent
    {
    }

    #region Hub
    /// <summary>
    /// Hub状态信息(getHubInfoList)
    /// </summary>
    public class CzHubBody
    {
        public int Port { get; set; }
        public int HubId { get; set; }
        /// <summary>
        /// Each part is a separate object that stays null if the response leaves it out, so read
        /// HubStatus, HubInfo, HubTemperature, HubPower and HubBright behind null checks.
        /// </summary>
        public CzHubStatus HubStatus { get; set; }
        public CzHubInfo HubInfo { get; set; }
        public CzHubTemperature HubTemperature { get; set; }
        public CzHubPower HubPower { get; set; }
        public CzColorValue HubBright { get; set; }
    }

    /// <summary>
    /// Following the bit comment on EthernetStatus, EthernetStatus &amp; 1 tests port A and
    /// EthernetStatus &amp; 2 tests port B; a value of 3 means both are normal and 2 means only B
    /// is.
    /// </summary>
    public class CzHubStatus
    {
        /// <summary>
        /// bit0/bit1: 网口A/B正常
        /// </summary>
        public int EthernetStatus { get; set; }
        /// <summary>
        /// 1:离线
        /// </summary>
        public int LinkStatus { get; set; }
        public int WarnStatus { get; set; }
        public int ErrorStatus { get; set; }
        public int PhyErrorNum { get; set; }
        public long PhyCheckErrorNum { get; set; }
        public long PhyResetTime { get; set; }
        public long PhyResetNum { get; set; }
        public long RunTime { get; set; }
        public List<JalnoRoAbnormalDetail> ErrorDetail { get; set; }
        public List<JalnoRoAbnormalDetail> WarnDetail { get; set; }
    }

    public class CzHubInfo
    {
        public int HardwareVersion { get; set; }
        public int CpuVersion { get; set; }
        public int FpgaVersion { get; set; }
        public int GammaIndex { get; set; }
        /// <summary>
        /// Frequence is the only fractional value in hub info; the versions and gamma index are
        /// whole ints.
        /// </summary>
        public double Frequence { get; set; }
        public string SN { get; set; }
        public int ModuleColumn { get; set; }
        public int ModuleRow { get; set; }
    }

    public class CzHubTemperature
    {
        public int Temperature { get; set; }
        public int TemperatureLeft { get; set; }
        public int TemperatureRight { get; set; }
    }

    /// <summary>
    /// In millivolts a Voltage1 of 4800 is 4.8 V; Voltage2 has the same int type but carries no
    /// unit comment.
    /// </summary>
    public class CzHubPower
    {
        /// <summary>
        /// mV
        /// </summary>
        public int Voltage1 { get; set; }
        public int Voltage2 { get; set; }
        /// <summary>
        /// Stays null if absent; each item pairs a current with a consumption.
        /// </summary>
        public List<CzPowerItem> PowerList { get; set; }
    }

    /// <summary>
    /// Current is in mA and Consumption in mW, so dividing by 1000 gives amps and watts: 250 mA is
    /// 0.25 A and 1500 mW is 1.5 W.
    /// </summary>
    public class CzPowerItem
    {
        /// <summary>
        /// mA
        /// </summary>
        public double Current { get; set; }
        /// <summary>
        /// mW
        /// </summary>
        public double Consumption { get; set; }
    }

    /// <summary>
    /// RGB亮度
    /// </summary>
    public class CzColorValue
    {
        /// <summary>
        /// Shared by CzHubBody.HubBright and CzModuleBody.TileBright, with one int per color
        /// channel.
        /// </summary>
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }
    #endregion

    #region 模组
    /// <summary>
    /// 模组状态信息(getModuleInfoList)
    /// </summary>
    public class CzModuleBody
    {
        public int Port { get; set; }
        public int HubId { get; set; }
        /// <summary>
        /// ModuleId is the module key within a hub, while request types such as CzTilePos address a
        /// module by TileNum instead.
        /// </summary>
        public int ModuleId { get; set; }
        public CzTileStatus TileStatus { get; set; }
        public CzTileInfo TileInfo { get; set; }
        public CzTilePower TilePower { get; set; }
        public CzTileTemperature TileTemperature { get; set; }
        public CzColorValue TileBright { get; set; }
        public CzTileLight TileLight { get; set; }
    }

    public class CzTileStatus
    {
        /// <summary>
        /// Dead LEDs are counted separately for red, green and blue, so a total needs all three
        /// summed.
        /// </summary>
        public long LedRDeadNum { get; set; }
        public long LedGDeadNum { get; set; }
        public long LedBDeadNum { get; set; }
        public int WarnStatus { get; set; }
        public int ErrorStatus { get; set; }
        public int EthernetStatus { get; set; }
        public int LinkStatus { get; set; }
        public int PhyErrorNum { get; set; }
        public int PhyCheckErrorNum { get; set; }
        public int PhyResetNum { get; set; }
        public int WaterInStatus { get; set; }
        public int SignalErrorType { get; set; }
        /// <summary>
        /// 秒
        /// </summary>
        public long RunTime { get; set; }
        public List<JalnoRoAbnormalDetail> ErrorDetail { get; set; }
        public List<JalnoRoAbnormalDetail> WarnDetail { get; set; }
    }

    public class CzTileInfo
    {
        public int CpuVersion { get; set; }
        public int FpgaVersion { get; set; }
        public int GammaIndex { get; set; }
        public double Frequence { get; set; }
        public string Sn { get; set; }
        public string Bin { get; set; }
    }

    public class CzTilePower
    {
        /// <summary>
        /// mV
        /// </summary>
        public int Voltage1 { get; set; }
        public int Voltage2 { get; set; }
    }

    public class CzTileTemperature
    {
        public int Temperature { get; set; }
    }

    public class CzTileLight
    {
        public int LightSensorValue { get; set; }
    }
    #endregion

    #region 风扇
    /// <summary>
    /// 风扇状态信息(getFanInfoList)
    /// </summary>
    public class CzFanBody
    {
        /// <summary>
        /// Fans are keyed by Port and FanId, with no HubId, unlike hubs and modules.
        /// </summary>
        public int Port { get; set; }
        public int FanId { get; set; }
        public CzFanStatus Status { get; set; }
        public CzFanBlower Blower { get; set; }
        public CzFanInfo Info { get; set; }
        /// <summary>
        /// Reuses the tile power shape, so Voltage1 here is in mV as CzTilePower states.
        /// </summary>
        public CzTilePower Power { get; set; }
        public CzFanTemperature Temperature { get; set; }
    }

    public class CzFanStatus
    {
        public int LinkStatus { get; set; }
        public int ErrorStatus { get; set; }
        public int WarnStatus { get; set; }
        public int EthernetStatus { get; set; }
        /// <summary>
        /// RunTime is an int for fans but a long in CzHubStatus and CzTileStatus.
        /// </summary>
        public int RunTime { get; set; }
        public long PhyCheckErrorNum { get; set; }
        public long PhyResetTime { get; set; }
        public long PhyResetNum { get; set; }
    }

    public class CzFanBlower
    {
        /// <summary>
        /// An int switch rather than a bool; no values are fixed here.
        /// </summary>
        public int Enable { get; set; }
    }

    public class CzFanInfo
    {
        public int HardwareVersion { get; set; }
        public int CpuVersion { get; set; }
        public int FpgaVersion { get; set; }
        public string SN { get; set; }
    }

    public class CzFanTemperature
    {
        public int Temp { get; set; }
    }
    #endregion
}
