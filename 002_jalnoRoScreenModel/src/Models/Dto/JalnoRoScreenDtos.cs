/*
 * Display-side records for one screen. JalnoRoScreenDto lists the screen's LDUs and port links.
 * JalnoRoHubDto and JalnoRoModuleDto hold per-hub and per-module readings in one flat level, where
 * the device bodies CzHubBody and CzModuleBody spread them over nested status, info, power and
 * temperature parts, and they keep several readings, such as temperature and brightness, as text.
 * JalnoRoMiniScreen places hub and module rectangles on a split screen, and the log and state
 * types carry event rows and abnormal lists built on CzStatusEvent through CzAbnormalItemDto.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models
{
    /// <summary>
    /// 异常项(同 CzStatusEvent: event/suggest)
    /// </summary>
    public class CzAbnormalItemDto : CzStatusEvent
    {
    }

    /// <summary>
    /// 屏体基础信息
    /// </summary>
    public class JalnoRoScreenDto
    {
        /// <summary>
        /// 端口(网线)数
        /// </summary>
        public int LineCount { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Starts as an empty list, as does Ports, so a new instance can be filled or looped over
        /// without a null check; the ErrorList and WarnList members of the other types have no
        /// initializer and stay null until assigned.
        /// </summary>
        public List<JalnoRoLduBaseDto> LduInfo { get; set; } = new List<JalnoRoLduBaseDto>();
        public List<JalnoRoPortLinkDto> Ports { get; set; } = new List<JalnoRoPortLinkDto>();
    }

    /// <summary>
    /// LDU基础信息
    /// </summary>
    public class JalnoRoLduBaseDto
    {
        public int Index { get; set; }
        public int DviId { get; set; }
        public string Mac { get; set; }
        public int TotalPort { get; set; }
        /// <summary>
        /// Marks the LDU itself as a backup; JalnoRoPortLinkDto and JalnoRoHubDto carry their own
        /// separate IsBackup flags.
        /// </summary>
        public bool IsBackup { get; set; }
    }

    /// <summary>
    /// 端口连接
    /// </summary>
    public class JalnoRoPortLinkDto
    {
        public int LduId { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// When a link backs up port 3 of LDU 1, BackupPort holds the text "1-3" in its
        /// LduId-PortNo form, which has to be split on the dash to get both numbers back.
        /// </summary>
        public bool IsBackup { get; set; }
        /// <summary>
        /// 备份的主端口 "LduId-PortNo"
        /// </summary>
        public string BackupPort { get; set; }
    }

    /// <summary>
    /// Hub信息
    /// </summary>
    public class JalnoRoHubDto
    {
        /// <summary>
        /// LduId, Port and HubId together locate a hub; CzHubBody from the device carries only Port
        /// and HubId, so LduId has no counterpart in that body.
        /// </summary>
        public int LduId { get; set; }
        public int Port { get; set; }
        public int HubId { get; set; }
        public bool IsBackup { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int ModuleTypeId { get; set; }
        public int ColNo { get; set; }
        public int RowNo { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// EMagerStatus
        /// </summary>
        public int HubStatus { get; set; }
        public int ReceiveCardNum { get; set; }
        public int OutputNum { get; set; }
        public int Fps { get; set; }
        public int GammaIdx { get; set; }
        public int LinkStatus { get; set; }
        public int AvgTemp { get; set; }
        public int WarnStatus { get; set; }
        public int ErrorStatus { get; set; }
        public int FrameError { get; set; }
        /// <summary>
        /// These counters are long, like the counters in CzHubStatus, so values of that size fit
        /// without narrowing.
        /// </summary>
        public long Ph1RxErr { get; set; }
        public long Ph2RxErr { get; set; }
        public long PhyReset { get; set; }
        public long RunTime { get; set; }
        /// <summary>
        /// Held as double, unlike the int millivolt readings in CzHubPower, and this type states no
        /// unit, so check the unit before comparing with device values.
        /// </summary>
        public double PowVoltage1 { get; set; }
        public double PowVoltage2 { get; set; }
        public string EthStatus { get; set; }
        public string MainboardType { get; set; }
        public string CpuVersion { get; set; }
        public string FpgaVersion { get; set; }
        public string SN { get; set; }
        /// <summary>
        /// Temperature, Brightness, Consumption and Current are strings, so they must be parsed
        /// before they can be compared or summed.
        /// </summary>
        public string Temperature { get; set; }
        public string Brightness { get; set; }
        public string Consumption { get; set; }
        public string Current { get; set; }
        /// <summary>
        /// No initializer: ErrorList and WarnList are null until set, so readers must check for
        /// null before counting or looping.
        /// </summary>
        public List<CzAbnormalItemDto> ErrorList { get; set; }
        public List<CzAbnormalItemDto> WarnList { get; set; }
    }

    /// <summary>
    /// 模组信息
    /// </summary>
    public class JalnoRoModuleDto
    {
        public int LduId { get; set; }
        public int Port { get; set; }
        public int HubId { get; set; }
        /// <summary>
        /// TileNum shares its name with the key that CzTilePos uses to address a module in
        /// requests.
        /// </summary>
        public int PortHubNo { get; set; }
        public int TileNum { get; set; }
        public int TileGlobalNum { get; set; }
        public int ColNo { get; set; }
        public int RowNo { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// EMagerStatus
        /// </summary>
        public int Status { get; set; }
        public int ColorStatus { get; set; }
        public int WarnStatus { get; set; }
        public int ErrorStatus { get; set; }
        public int LinkStatus { get; set; }
        public int GammaIndex { get; set; }
        public int Fps { get; set; }
        public int FrameErrorNum { get; set; }
        public int PhyErrorNum { get; set; }
        public int PhyP2ErrorNum { get; set; }
        public int DeadLedRed { get; set; }
        public int DeadLedGreen { get; set; }
        public int DeadLedBlue { get; set; }
        public int SignalError { get; set; }
        public string Temperature { get; set; }
        public string PixelError { get; set; }
        public string Voltage { get; set; }
        public string EthStatus { get; set; }
        public string CpuVersion { get; set; }
        public string FpgaVersion { get; set; }
        public string Brightness { get; set; }
        public string PowerL { get; set; }
        public string PowerR { get; set; }
        public string AdValue { get; set; }
        public string SN { get; set; }
        public string BIN { get; set; }
        public string WaterIn { get; set; }
        public string Runtime { get; set; }
        public List<CzAbnormalItemDto> ErrorList { get; set; }
        public List<CzAbnormalItemDto> WarnList { get; set; }
    }

    /// <summary>
    /// 拆分屏上的组件矩形
    /// </summary>
    public class JalnoRoComponentRect
    {
        /// <summary>
        /// Coordinate is a text field kept beside the numeric PosX, PosY, Width and Height; no rule
        /// here keeps them in step.
        /// </summary>
        public int Id { get; set; }
        public int ModuleTypeId { get; set; }
        public string Coordinate { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        /// <summary>
        /// 0:中间 1:首个 2:末个
        /// </summary>
        public int CmpType { get; set; }
        public string CmpKey { get; set; }
        public int SortNo { get; set; }
    }

    /// <summary>
    /// 拆分屏
    /// </summary>
    public class JalnoRoMiniScreen
    {
        public int ScreenId { get; set; }
        public string ScreenName { get; set; }
        /// <summary>
        /// Typed as the EMagerModelType enum, so an undefined numeric value can still be stored
        /// here.
        /// </summary>
        public EMagerModelType ModelType { get; set; }
        public JalnoRoScreenDto ScreenInfo { get; set; }
        /// <summary>
        /// Hubs and modules share the JalnoRoComponentRect shape and differ only by the list that
        /// holds them; neither list is initialized, so both start null.
        /// </summary>
        public List<JalnoRoComponentRect> HubInfoList { get; set; }
        public List<JalnoRoComponentRect> ModuleInfoList { get; set; }
    }

    /// <summary>
    /// 模组类型
    /// </summary>
    public class CzModuleTypeInfo
    {
        /// <summary>
        /// ModuleTypeId is the value that JalnoRoHubDto.ModuleTypeId and
        /// JalnoRoComponentRect.ModuleTypeId hold; module size, tile size and column and row counts
        /// are stored separately, with no check here that they agree.
        /// </summary>
        public int ModuleTypeId { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int TileWidth { get; set; }
        public int TileHeight { get; set; }
        public int ColumnNum { get; set; }
        public int RowNum { get; set; }
        /// <summary>
        /// 接线方向
        /// </summary>
        public int LinkType { get; set; }
    }

    /// <summary>
    /// 状态事件日志
    /// </summary>
    public class jalnoRoLogsDto
    {
        /// <summary>
        /// Same fields as CzStatusLogInfo apart from names: StartTs and LastTs stand where
        /// BeginTimeStamp and LastTimeStamp stand there, and Suggestion where Suggest does, so
        /// copying by matching names leaves those three unset.
        /// </summary>
        public string EventName { get; set; }
        public string EventLevel { get; set; }
        public string StartTime { get; set; }
        public string LastTime { get; set; }
        public long StartTs { get; set; }
        public long LastTs { get; set; }
        public string HappendDescription { get; set; }
        public string LastDescription { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string ComponentType { get; set; }
        public string Component { get; set; }
        public string Position { get; set; }
        public string Suggestion { get; set; }
    }

    /// <summary>
    /// 控制事件日志(同 CzControlLogInfo)
    /// </summary>
    public class jalnoRoControlLogsDto : HttpUtilities.CzControlLogInfo
    {
    }

    /// <summary>
    /// 组件(模组/Hub)状态
    /// </summary>
    public class CzModuleState
    {
        /// <summary>
        /// Position and Component are free text; Status, ErrorStatus and WarnStatus are ints with
        /// no values fixed by this type, and both lists start null.
        /// </summary>
        public string Position { get; set; }
        public string Component { get; set; }
        public int Status { get; set; }
        public int ErrorStatus { get; set; }
        public int WarnStatus { get; set; }
        public List<CzAbnormalItemDto> ErrorList { get; set; }
        public List<CzAbnormalItemDto> WarnList { get; set; }
    }
}
