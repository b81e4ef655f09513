/*
 * Result envelopes for device requests. JalnoRoStrResult keeps the payload as raw JSON text, while
 * JalnoRoResult<T> has the same ErrorCode and ReturnData names with the payload already typed as
 * T. Each named subclass fixes T for one request, so it can be used wherever a closed, non-generic
 * type is needed.
 */
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Newtonsoft.Json;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// 设备返回的原始结构(ReturnData为JSON字符串)
    /// </summary>
    public class JalnoRoStrResult
    {
        public int ErrorCode { get; set; }
        /// <summary>
        /// Holds JSON text that is still unparsed, so a second deserialization step is needed
        /// before any field of the payload can be read.
        /// </summary>
        public string ReturnData { get; set; }
    }

    /// <summary>
    /// 无参数请求的占位类型
    /// </summary>
    public class JalnoRoResult
    {
    }

    /// <summary>
    /// 设备请求结果：错误码 + 解析后的数据
    /// </summary>
    public class JalnoRoResult<T>
    {
        public int ErrorCode { get; set; }
        /// <summary>
        /// When deserialized from JSON that lacks it, this stays at default(T), which is null for
        /// these class payloads, so check ErrorCode and null before use.
        /// </summary>
        public T ReturnData { get; set; }
    }

    /// <summary>
    /// The payload carries TaskId and Progress; JalnoRoDoDiagnosisResult gets the same two fields
    /// through CzDoDiagnosisProgressResponseData, while JalnoRoGetProgressResult has Progress only.
    /// </summary>
    public class JalnoRoDoTaskResult : JalnoRoResult<CzGetTaskProgressResponseData> { }
    public class JalnoRoGetProgressResult : JalnoRoResult<CzGetDiagnosisProgressResponseData> { }
    public class JalnoRoDoDiagnosisResult : JalnoRoResult<CzDoDiagnosisProgressResponseData> { }
    /// <summary>
    /// Layout settings and mapping plan are separate payloads: CzScreenLayoutInfo here, and
    /// CzScreenLayoutMappingPlanResponse, whose list is read from the JSON key "port", on the next
    /// line.
    /// </summary>
    public class JalnoRoGetLayoutSettingResult : JalnoRoResult<CzScreenLayoutInfo> { }
    public class JalnoRoGetMappingPlanResult : JalnoRoResult<CzScreenLayoutMappingPlanResponse> { }
    public class JalnoRoGetSystemInfoResult : JalnoRoResult<GetSystemInfoResponseData> { }
    public class JalnoRoGetSystemBaseInfoResult : JalnoRoResult<GetSystemBaseInfoResponseData> { }
    public class JalnoRoGetSystemStatusResult : JalnoRoResult<GetSystemStatusReponseData> { }
    public class JalnoRoGetHubInfoResult : JalnoRoResult<GetHubInfoResponseData> { }
    public class JalnoRoGetModuleInfoResult : JalnoRoResult<GetModuleInfoResponseData> { }
    public class JalnoRoGetFanInfoResult : JalnoRoResult<GetFanInfoResponseData> { }
    /// <summary>
    /// Its payload is the single bool FanEnble.
    /// </summary>
    public class JalnoRoHasFanResult : JalnoRoResult<HasFanInfoResponse> { }
    public class JalnoRoGetFanConfigResult : JalnoRoResult<JalnoRoFanConfig> { }
    public class JalnoRoGetDiagnosisReportListResult : JalnoRoResult<CzGetDiagnosisReportListResponseData> { }
    public class JalnoRoGetDiagnosisReportResult : JalnoRoResult<CzCheckReportInfo> { }
    public class JalnoRoPixelCheckProcessResult : JalnoRoResult<CzGetPixelCheckProgressResponseData> { }
    public class JalnoRoPixelCheckErrorResult : JalnoRoResult<CzGetPixelCheckErrorResponseData> { }
    public class JalnoRoPixelCheckModuleErrorResult : JalnoRoResult<CzGetPixelCheckModuleErrorResponseData> { }
    public class JalnoRoPixelCheckAllErrorResult : JalnoRoResult<CzGetPixelCheckAllErrorResponseData> { }
    public class JalnoRoGetOriginalChromaticityResult : JalnoRoResult<CzGetOriginalChromaticityData> { }
    public class JalnoRoGetTargetChromaticityResult : JalnoRoResult<CzGetTargetChromaticityData> { }
    public class JalnoRoGetBrightnessResult : JalnoRoResult<CzBrightConfig> { }
    public class JalnoRoGetTimeResult : JalnoRoResult<GetTimeResponseData> { }
    public class JalnoRoGetTimezoneTableResult : JalnoRoResult<JalnoRoGetTimezoneTableResponseData> { }
    public class JalnoRoGetPowerScheduleResult : JalnoRoResult<SchedulePowerResponseData> { }
    public class JalnoRoGetCloudConfigResult : JalnoRoResult<CzCloudConfig> { }
    public class JalnoRoGetNpsConfigResult : JalnoRoResult<CzNpsConfig> { }
    public class JalnoRoGetDisplayConfigResult : JalnoRoResult<CzDisplayConfig> { }
    public class JalnoRoGetConnectionResult : JalnoRoResult<CzNetworkIndex> { }
    public class JalnoRoGetFtpSettingResult : JalnoRoResult<GetFtpSettingResponseData> { }
    public class JalnoRoGetWarningSettingResult : JalnoRoResult<CzWarningConfig> { }
    public class JalnoRoGetGpsInfoResult : JalnoRoResult<CzGpsConfig> { }
    public class JalnoRoGetLduSettingResult : JalnoRoResult<CzLduConfig> { }
    public class JalnoRoGetEmailSettingResult : JalnoRoResult<CzEmailSetting> { }
    public class JalnoRoGetSystenBackupListResult : JalnoRoResult<JalnoRoGetSystemBackupListResponseData> { }
    public class JalnoRoLoginResult : JalnoRoResult<LoginResponseData> { }
}
