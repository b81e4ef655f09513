/*
 * Payload types for the ReturnData of device results and for log and report queries: task and
 * diagnosis progress, pixel-check tables, hub, module and fan list pages, system and time data,
 * timezones, backups, diagnosis reports, mapping plans, chromaticity and event logs. Several are
 * empty subclasses that take their shape from a config or parameter type. JalnoRoQueryLogsResult,
 * JalnoRoQueryControlLogsResult and CzMainboadResetResult carry an EErrorCode RtnCode with their
 * data instead of an int ErrorCode, and the query results hold plain string lists where the raw
 * log tables hold JalnoRoStatusSearchItem lists.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// 异步任务编号与进度
    /// </summary>
    public class CzGetTaskProgressResponseData
    {
        /// <summary>
        /// TaskId is a long, so it has to stay long wherever it is passed on; Progress is an int
        /// with no range fixed here.
        /// </summary>
        public long TaskId { get; set; }
        public int Progress { get; set; }
    }

    /// <summary>
    /// 诊断(映射)进度
    /// </summary>
    public class CzGetDiagnosisProgressResponseData
    {
        public int Progress { get; set; }
    }

    /// <summary>
    /// 执行诊断的任务
    /// </summary>
    public class CzDoDiagnosisProgressResponseData : CzGetTaskProgressResponseData
    {
    }

    /// <summary>
    /// 坏点检测进度
    /// </summary>
    public class CzGetPixelCheckProgressResponseData
    {
        public int PixelCheckProgress { get; set; }
    }

    /// <summary>
    /// 坏点表的一行
    /// </summary>
    public class CzPixelErrorTable
    {
        /// <summary>
        /// One bad-pixel row: PosX and PosY locate it and ErrorStatus holds an int code with no
        /// values fixed here; the module table reuses the same three fields.
        /// </summary>
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int ErrorStatus { get; set; }
    }

    /// <summary>
    /// 坏点模组表的一行
    /// </summary>
    public class CzPixelErrorModuleTable : CzPixelErrorTable
    {
    }

    public class CzGetPixelCheckErrorResponseData
    {
        /// <summary>
        /// TotalRow is a count kept apart from ErrorList; nothing here ties it to ErrorList.Count,
        /// and ErrorList stays null unless set.
        /// </summary>
        public int TotalWidth { get; set; }
        public int TotalHeight { get; set; }
        public int TotalRow { get; set; }
        public List<CzPixelErrorTable> ErrorList { get; set; }
    }

    public class CzGetPixelCheckModuleErrorResponseData
    {
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int TotalRow { get; set; }
        public List<CzPixelErrorModuleTable> ErrorList { get; set; }
    }

    /// <summary>
    /// 坏点检测的全部结果(本地汇总)
    /// </summary>
    public class CzGetPixelCheckAllErrorResponseData
    {
        /// <summary>
        /// Holds pixel and module results together: TotalWidth, TotalHeight and TotalPixel go with
        /// PixelList, and ModuleWidth, ModuleHeight and TotalModule go with ModuleList.
        /// </summary>
        public int TotalWidth { get; set; }
        public int TotalHeight { get; set; }
        public int TotalPixel { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int TotalModule { get; set; }
        public List<CzPixelErrorTable> PixelList { get; set; }
        public List<CzPixelErrorModuleTable> ModuleList { get; set; }
    }

    public class GetHubInfoResponseData
    {
        /// <summary>
        /// Hub, module and fan pages share this shape; TotalNum is reported on its own, and nothing
        /// here makes it equal InfoList.Count.
        /// </summary>
        public int TotalNum { get; set; }
        public List<CzHubBody> InfoList { get; set; }
    }

    public class GetModuleInfoResponseData
    {
        public int TotalNum { get; set; }
        public List<CzModuleBody> InfoList { get; set; }
    }

    public class GetFanInfoResponseData
    {
        public int TotalNum { get; set; }
        public List<CzFanBody> InfoList { get; set; }
    }

    /// <summary>
    /// 是否有风扇
    /// </summary>
    public class HasFanInfoResponse
    {
        /// <summary>
        /// Spelled FanEnble; Newtonsoft.Json, used in this file, binds an unattributed property to
        /// the JSON key of its own name, so renaming it changes which key fills it.
        /// </summary>
        public bool FanEnble { get; set; }
    }

    /// <summary>
    /// 系统信息
    /// </summary>
    public class GetSystemInfoResponseData
    {
        public string MacAddr { get; set; }
        public string SignName { get; set; }
    }

    /// <summary>
    /// 系统基础信息
    /// </summary>
    public class GetSystemBaseInfoResponseData
    {
    }

    /// <summary>
    /// 系统状态(同 CzSignStatusInfo)
    /// </summary>
    public class GetSystemStatusReponseData : CzSignStatusInfo
    {
    }

    /// <summary>
    /// 系统时间
    /// </summary>
    public class GetTimeResponseData : JalnoRoSetTimeParam
    {
    }

    /// <summary>
    /// 时区表
    /// </summary>
    public class JalnoRoGetTimezoneTableResponseData
    {
        /// <summary>
        /// Starts as an empty list, so code can loop over it even when nothing has been added.
        /// </summary>
        public List<CzTimezoneItem> TimezoneList { get; set; } = new List<CzTimezoneItem>();
    }

    /// <summary>
    /// 时区（Offset：分钟）
    /// </summary>
    public class CzTimezoneItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Offset is in minutes: 480 gives +8:00 (480 / 60 = 8, 480 % 60 = 0) and -330 gives -5:30.
        /// </summary>
        public int Offset { get; set; }
    }

    /// <summary>
    /// SFTP设置
    /// </summary>
    public class GetFtpSettingResponseData
    {
    }

    /// <summary>
    /// 定时开关屏(同 CzPowerConfig)
    /// </summary>
    public class SchedulePowerResponseData : CzPowerConfig
    {
    }

    /// <summary>
    /// 上传文件的服务器路径
    /// </summary>
    public class UploadResponseData
    {
        /// <summary>
        /// FilePath is the path on the server side; the backup and event-log types below inherit it
        /// unchanged.
        /// </summary>
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 备份文件的服务器路径
    /// </summary>
    public class BackupFileResponseData : UploadResponseData
    {
    }

    /// <summary>
    /// 日志文件的服务器路径
    /// </summary>
    public class EventLogResponseData : UploadResponseData
    {
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResponseData
    {
        /// <summary>
        /// Token from the login; LoginSpeed is an int whose unit is not fixed here.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 登录耗时(客户端计算)
        /// </summary>
        public int LoginSpeed { get; set; }
    }

    /// <summary>
    /// 系统备份文件列表
    /// </summary>
    public class JalnoRoGetSystemBackupListResponseData
    {
        public List<CzSystemBackupFileInfo> FileList { get; set; }
        /// <summary>
        /// TotalSize and FreezeSize are long, like each file's FileSize.
        /// </summary>
        public long TotalSize { get; set; }
        public long FreezeSize { get; set; }
    }

    /// <summary>
    /// 系统备份文件
    /// </summary>
    public class CzSystemBackupFileInfo
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// BackupTime is text, so sorting by it follows string order rather than time order unless
        /// it is parsed first.
        /// </summary>
        public string BackupTime { get; set; }
    }

    /// <summary>
    /// 诊断报告列表
    /// </summary>
    public class CzGetDiagnosisReportListResponseData
    {
        /// <summary>
        /// TotalNum is a count reported beside ReportList; ReportList stays null unless set.
        /// </summary>
        public int TotalNum { get; set; }
        public List<CzDiagnosisReportInfo> ReportList { get; set; }
    }

    /// <summary>
    /// 诊断报告
    /// </summary>
    public class CzCheckReportInfo
    {
        public string ScreenName { get; set; }
        public string Operator { get; set; }
        public string StartTime { get; set; }
        public string FinishTime { get; set; }
        public CzSystemCheckInfo SystemReport { get; set; }
        public CzScreenCheckInfo ScreenReport { get; set; }
    }

    /// <summary>
    /// 映射方案
    /// </summary>
    public class CzScreenLayoutMappingPlanResponse
    {
        /// <summary>
        /// Binds the JSON key "port" to Ports; the C# name can change, but the attribute text must
        /// match the device key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("port")]
        public List<JalnoRoPortMappingPlan> Ports { get; set; }
    }

    /// <summary>
    /// 端口映射方案
    /// </summary>
    public class JalnoRoPortMappingPlan : JalnoRoMappingPortParam
    {
    }

    /// <summary>
    /// 原始色度
    /// </summary>
    public class CzGetOriginalChromaticityData
    {
        /// <summary>
        /// Original and target chromaticity each carry a single ModuleList, with different element
        /// types.
        /// </summary>
        public List<CzModuleOriginalChrome> ModuleList { get; set; }
    }

    /// <summary>
    /// 目标色度
    /// </summary>
    public class CzGetTargetChromaticityData
    {
        public List<CzModuleTargetChrome> ModuleList { get; set; }
    }

    /// <summary>
    /// 状态事件日志表
    /// </summary>
    public class CzStatusEventLogResponseData
    {
        /// <summary>
        /// Besides the page of rows, the response lists filter options by status, level, event and
        /// component as JalnoRoStatusSearchItem entries.
        /// </summary>
        public int TotalNum { get; set; }
        public List<CzStatusLogInfo> LogList { get; set; }
        public List<JalnoRoStatusSearchItem> StatusItems { get; set; }
        public List<JalnoRoStatusSearchItem> LevelItems { get; set; }
        public List<JalnoRoStatusSearchItem> EventItems { get; set; }
        public List<JalnoRoStatusSearchItem> ComponentItems { get; set; }
    }

    /// <summary>
    /// 状态事件日志
    /// </summary>
    public class CzStatusLogInfo
    {
        public string EventName { get; set; }
        public string EventLevel { get; set; }
        public string StartTime { get; set; }
        public string LastTime { get; set; }
        /// <summary>
        /// Numeric timestamps kept beside the StartTime and LastTime strings; jalnoRoLogsDto names
        /// the same values StartTs and LastTs.
        /// </summary>
        public long BeginTimeStamp { get; set; }
        public long LastTimeStamp { get; set; }
        public string HappendDescription { get; set; }
        public string LastDescription { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string ComponentType { get; set; }
        public string Component { get; set; }
        public string Position { get; set; }
        public string Suggest { get; set; }
    }

    /// <summary>
    /// 控制事件日志表
    /// </summary>
    public class CzControlEventLogResponseData
    {
        public int TotalNum { get; set; }
        public List<CzControlLogInfo> LogList { get; set; }
        /// <summary>
        /// The control log table has only level and event filter lists, with no status or component
        /// lists.
        /// </summary>
        public List<JalnoRoStatusSearchItem> LevelItems { get; set; }
        public List<JalnoRoStatusSearchItem> EventItems { get; set; }
    }

    /// <summary>
    /// 控制事件日志
    /// </summary>
    public class CzControlLogInfo
    {
        public string EventName { get; set; }
        public string EventLevel { get; set; }
        public string StartTime { get; set; }
        public string Description { get; set; }
        public string Terminal { get; set; }
        public string FromIp { get; set; }
        public string Account { get; set; }
    }

    /// <summary>
    /// 状态日志查询结果
    /// </summary>
    public class JalnoRoQueryLogsResult
    {
        /// <summary>
        /// RtnCode is the EErrorCode enum, not the int ErrorCode of the device envelopes.
        /// </summary>
        public EErrorCode RtnCode { get; set; }
        public int TotalNum { get; set; }
        /// <summary>
        /// LogList has no initializer and stays null until set, while the four option lists below
        /// start empty.
        /// </summary>
        public List<jalnoRoLogsDto> LogList { get; set; }
        public List<string> Status { get; set; } = new List<string>();
        public List<string> Levels { get; set; } = new List<string>();
        public List<string> Events { get; set; } = new List<string>();
        public List<string> Components { get; set; } = new List<string>();
    }

    /// <summary>
    /// 控制日志查询结果
    /// </summary>
    public class JalnoRoQueryControlLogsResult
    {
        public EErrorCode RtnCode { get; set; }
        public int TotalNum { get; set; }
        /// <summary>
        /// Rows are jalnoRoControlLogsDto, which adds nothing to CzControlLogInfo, so the same
        /// seven fields apply.
        /// </summary>
        public List<jalnoRoControlLogsDto> LogList { get; set; }
        public List<string> Levels { get; set; } = new List<string>();
        public List<string> Events { get; set; } = new List<string>();
    }

    /// <summary>
    /// 主板复位(升级/恢复)结果
    /// </summary>
    public class CzMainboadResetResult
    {
        public EErrorCode RtnCode { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// 诊断报告列表项
    /// </summary>
    public class CzDiagnosisReportInfo
    {
        /// <summary>
        /// ReportId is a long; Progress is an int per report with no range fixed here.
        /// </summary>
        public long ReportId { get; set; }
        public string ReportName { get; set; }
        public string StartTime { get; set; }
        public string FinishTime { get; set; }
        public int Progress { get; set; }
        public string Operator { get; set; }
    }

    /// <summary>
    /// 诊断报告的系统部分
    /// </summary>
    public class CzSystemCheckInfo
    {
        /// <summary>
        /// Four parts, each a separate object that stays null if absent from the response: Info,
        /// Status, Power and OLED.
        /// </summary>
        public CzSignSystemInfo Info { get; set; }
        public CzSignStatusInfo Status { get; set; }
        public CzSignPowerCheckInfo Power { get; set; }
        public CzSignOLEDCheckInfo OLED { get; set; }
    }
}
