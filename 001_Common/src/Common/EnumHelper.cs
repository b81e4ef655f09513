/*
 * Translates enum values into the strings that other code works with: DescriptionAttribute text,
 * request command names, file keys and upgrade file tags. Each conversion is a standalone lookup
 * with no shared state. The int overload of ToCmdStr only casts its argument and defers to the
 * enum overload. Values without a matching case fall back to a fixed default instead of throwing:
 * an empty string for commands and file keys, and "*" for upgrade tags.
 */
using NLog;
using System;
using System.Reflection;

namespace jalnoRo.Common
{
    public static partial class EnumConvertHelper
    {
        /// <summary>
        /// enumValue may be the enum itself or its underlying integer; the GetName and Parse round
        /// trip boxes it as the enum type, so GetField can find the member by name. An undefined
        /// value, or a member without a DescriptionAttribute, throws rather than returning a
        /// default.
        /// </summary>
        public static string GetEnumDescription(Type type, object enumValue)
        {
            var obj = Enum.Parse(type, Enum.GetName(type, enumValue));
            string description = ((System.ComponentModel.DescriptionAttribute)obj.GetType().GetField(obj.ToString()).GetCustomAttribute(typeof(System.ComponentModel.DescriptionAttribute))).Description;
            return description;
        }

        /// <summary>
        /// Returns each command name verbatim with its exact casing. Several names differ from
        /// their enum members, so they cannot be built from ToString(). A request with no case
        /// returns an empty string.
        /// </summary>
        public static string ToCmdStr(this EnumFiles.EMagerRequest cmdType)
        {
            string cmdStr = "";
            switch (cmdType)
            {
                case EnumFiles.EMagerRequest.UploadFile:cmdStr = "uploadFile"; break;
                case EnumFiles.EMagerRequest.DownloadFile:cmdStr = "downloadFile";break;
                case EnumFiles.EMagerRequest.WriteFile:cmdStr = "writeFile";break;

                // The two list requests map to names ending in "Table", while fetching and
                // deleting a single log use the short getLog and deleteLog.
                case EnumFiles.EMagerRequest.GetStatusEventlogList: cmdStr = "getStatusEventLogTable"; break;
                case EnumFiles.EMagerRequest.GetControlEventlogList: cmdStr = "getControlEventLogTable"; break;
                case EnumFiles.EMagerRequest.GetEventlog: cmdStr = "getLog"; break;
                case EnumFiles.EMagerRequest.Deletelog: cmdStr = "deleteLog"; break;

                //login srv
                case EnumFiles.EMagerRequest.UserLogin: cmdStr = "login"; break;

                // The mapping plan commands follow their enum names, with a lower-case first
                // letter.
                case EnumFiles.EMagerRequest.CreateMappingPlan: cmdStr = "createMappingPlan"; break;
                case EnumFiles.EMagerRequest.ReadMappingPlan: cmdStr = "readMappingPlan"; break;
                case EnumFiles.EMagerRequest.SendMappingPlan: cmdStr = "sendMappingPlan"; break;
                case EnumFiles.EMagerRequest.GetMappingPlanProgress: cmdStr = "getMappingPlanProgress"; break;

                // The save and restore commands add "Current" and "Last" to the name, so they do
                // not match their enum members.
                case EnumFiles.EMagerRequest.ReadLayoutSetting: cmdStr = "readLayoutSetting"; break;
                case EnumFiles.EMagerRequest.SendLayoutSetting: cmdStr = "sendLayoutSetting"; break;
                case EnumFiles.EMagerRequest.SaveLayoutSetting: cmdStr = "saveCurrentLayoutSetting"; break;
                case EnumFiles.EMagerRequest.RestoreLayoutSetting: cmdStr = "restoreLastLayoutSetting"; break;

                case EnumFiles.EMagerRequest.GetSystemInfo: cmdStr = "getSystemInfo"; break;
                case EnumFiles.EMagerRequest.GetSystemStatus: cmdStr = "getSystemStatus"; break;

                // GetBasicInfo maps to getSystemBaseInfo, not to a name derived from the member.
                case EnumFiles.EMagerRequest.GetBasicInfo: cmdStr = "getSystemBaseInfo"; break;
                case EnumFiles.EMagerRequest.GetModuleInfoList: cmdStr = "getModuleInfoList"; break;
                case EnumFiles.EMagerRequest.GetHubInfoList: cmdStr = "getHubInfoList"; break;
                case EnumFiles.EMagerRequest.GetFanInfoList: cmdStr = "getFanInfoList"; break;

                case EnumFiles.EMagerRequest.GetComponentStatInfo: cmdStr = "getComponentStatInfo"; break;

                // The diagnosis report list and the single report keep the "System" prefix that
                // their enum members also carry.
                case EnumFiles.EMagerRequest.GetSystemDiagnosisReportList: cmdStr = "getSystemDiagnosisReportList"; break;
                case EnumFiles.EMagerRequest.GetSystemDiagnosisReport: cmdStr = "getSystemDiagnosisReport"; break;

                // Each pixel check request maps to its enum name with a lower-case first letter.
                case EnumFiles.EMagerRequest.SetPixelCheck: cmdStr = "setPixelCheck"; break;
                case EnumFiles.EMagerRequest.GetPixelCheckProcess: cmdStr = "getPixelCheckProcess"; break;
                case EnumFiles.EMagerRequest.GetPixelErrorTable: cmdStr = "getPixelErrorTable"; break;
                case EnumFiles.EMagerRequest.GetPixelModuleErrorTable: cmdStr = "getPixelModuleErrorTable"; break;

                // RepairModuleVersion maps to the shorter moduleRepair.
                case EnumFiles.EMagerRequest.RepairModuleVersion: cmdStr = "moduleRepair"; break;

                case EnumFiles.EMagerRequest.GetBrightness: cmdStr = "getBrightness"; break;
                case EnumFiles.EMagerRequest.SetBrightness: cmdStr = "setBrightness"; break;

                // ModuleCalibrate becomes moduleBrightnessCalibrate and GetModuleStatus drops its
                // "get" prefix to become moduleStatus, while the status progress query keeps
                // "get".
                case EnumFiles.EMagerRequest.ModuleReset: cmdStr = "moduleReset"; break;
                case EnumFiles.EMagerRequest.ModuleTest: cmdStr = "moduleTest"; break;
                case EnumFiles.EMagerRequest.ModuleUpgrade: cmdStr = "moduleUpgrade"; break;
                case EnumFiles.EMagerRequest.ModuleClone: cmdStr = "moduleClone"; break;
                case EnumFiles.EMagerRequest.ModuleCalibrate: cmdStr = "moduleBrightnessCalibrate"; break;
                case EnumFiles.EMagerRequest.GetModuleStatus: cmdStr = "moduleStatus"; break;
                case EnumFiles.EMagerRequest.GetModuleStatusProgress: cmdStr = "getModuleStatusProgress"; break;


                // Follows the module pattern: the status query has no "get" prefix and the
                // progress query does.
                case EnumFiles.EMagerRequest.HubUpgrade: cmdStr = "hubUpgrade"; break;
                case EnumFiles.EMagerRequest.HubClone: cmdStr = "hubClone"; break;
                case EnumFiles.EMagerRequest.GetHubStatus: cmdStr = "hubStatus"; break;
                case EnumFiles.EMagerRequest.GetHubStatusProgress: cmdStr = "getHubStatusProgress"; break;


                // The fan commands repeat the hub pattern for upgrade, clone, status and status
                // progress.
                case EnumFiles.EMagerRequest.FanUpgrade: cmdStr = "fanUpgrade"; break;
                case EnumFiles.EMagerRequest.FanClone: cmdStr = "fanClone"; break;
                case EnumFiles.EMagerRequest.GetFanStatus: cmdStr = "fanStatus"; break;
                case EnumFiles.EMagerRequest.GetFanStatusProgress: cmdStr = "getFanStatusProgress"; break;

                // These progress queries are separate from the status progress queries above and
                // map to their own names.
                case EnumFiles.EMagerRequest.GetModuleProgress: cmdStr = "getModuleProgress"; break;
                case EnumFiles.EMagerRequest.GetHubProgress: cmdStr = "getHubProgress"; break;
                case EnumFiles.EMagerRequest.GetFanProgress: cmdStr = "getFanProgress"; break;

                case EnumFiles.EMagerRequest.SystemTest: cmdStr = "systemTest"; break;
                case EnumFiles.EMagerRequest.SystemReset: cmdStr = "systemReset"; break;

                // Each backup and restore command maps to its enum name with a lower-case first
                // letter.
                case EnumFiles.EMagerRequest.SystemUpgrade: cmdStr = "systemUpgrade"; break;
                case EnumFiles.EMagerRequest.SystemBackup: cmdStr = "systemBackup"; break;
                case EnumFiles.EMagerRequest.GetSystemBackupList: cmdStr = "getSystemBackupList"; break;
                case EnumFiles.EMagerRequest.SystemRestore: cmdStr = "systemRestore"; break;

                case EnumFiles.EMagerRequest.SystemDiagnosis: cmdStr = "systemDiagnosis"; break;
                
                // The diagnosis progress and report deletion commands insert "System" into the
                // name, unlike their enum members.
                case EnumFiles.EMagerRequest.GetDiagnosisProgress: cmdStr = "getSystemDiagnosisProgress"; break;
                case EnumFiles.EMagerRequest.DeleteDiagnosisReport: cmdStr = "deleteSystemDiagnosisReport"; break;

                // The chromaticity commands come in get and set pairs for original and target
                // values.
                case EnumFiles.EMagerRequest.GetOriginalChromaticity: cmdStr = "getOriginalChromaticity"; break;
                case EnumFiles.EMagerRequest.SetOriginalChromaticity: cmdStr = "setOriginalChromaticity"; break;

                case EnumFiles.EMagerRequest.GetTargetChromaticity: cmdStr = "getTargetChromaticity"; break;
                case EnumFiles.EMagerRequest.SetTargetChromaticity: cmdStr = "setTargetChromaticity"; break;

                // The OLED commands use upper-case "OLED", and the progress query is shortened to
                // getOLEDProgress.
                case EnumFiles.EMagerRequest.DoOledUpgrade: cmdStr = "OLEDUpgrade"; break;
                case EnumFiles.EMagerRequest.GetOledUpgradeProgress: cmdStr = "getOLEDProgress"; break;

                case EnumFiles.EMagerRequest.GetTime: cmdStr = "getTime"; break;
                // GetTimeZoneTable maps to getTimezoneTable, with a lower-case 'z'.
                case EnumFiles.EMagerRequest.GetTimeZoneTable: cmdStr = "getTimezoneTable"; break;
                case EnumFiles.EMagerRequest.SetTime: cmdStr = "setTime"; break;

                case EnumFiles.EMagerRequest.GetPowerSchedule: cmdStr = "getPowerSchedule"; break;
                case EnumFiles.EMagerRequest.SetPowerSchedule: cmdStr = "setPowerSchedule"; break;

                case EnumFiles.EMagerRequest.GetWarningSetting: cmdStr = "getWarningSetting"; break;
                case EnumFiles.EMagerRequest.SetWarningSetting: cmdStr = "setWarningSetting"; break;

                case EnumFiles.EMagerRequest.GetCloudMonitor: cmdStr = "getCloudMonitor"; break;
                case EnumFiles.EMagerRequest.SetCloudMonitor: cmdStr = "setCloudMonitor"; break;

                // NPS here and GPS below appear in upper case in the command strings.
                case EnumFiles.EMagerRequest.GetNps: cmdStr = "getNPS"; break;
                case EnumFiles.EMagerRequest.SetNps: cmdStr = "setNPS"; break;

                case EnumFiles.EMagerRequest.GetDisplayConfig: cmdStr = "getDisplayConfig"; break;
                case EnumFiles.EMagerRequest.SetDisplayConfig: cmdStr = "setDisplayConfig"; break;

                case EnumFiles.EMagerRequest.SetSystemInfo: cmdStr = "setSystemInfo"; break;

                case EnumFiles.EMagerRequest.GetGps: cmdStr = "getGPS"; break;
                case EnumFiles.EMagerRequest.SetGps: cmdStr = "setGPS"; break;
                // The connection commands add "Setting", and the SFTP setter begins with an
                // upper-case 'S', unlike the other setters.
                case EnumFiles.EMagerRequest.GetConnection: cmdStr = "getConnectionSetting"; break;
                case EnumFiles.EMagerRequest.SetConnection: cmdStr = "setConnectionSetting"; break;
                case EnumFiles.EMagerRequest.GetSFtpSetting: cmdStr = "getSFTPSetting"; break;
                case EnumFiles.EMagerRequest.SetSFtpSetting: cmdStr = "SetSFTPSetting"; break;
                // GetWifiList maps to getWifiStationList.
                case EnumFiles.EMagerRequest.GetWifiList: cmdStr = "getWifiStationList"; break;

                case EnumFiles.EMagerRequest.GetFanConfig: cmdStr = "getFanConfig"; break;
                case EnumFiles.EMagerRequest.SetFanConfig: cmdStr = "setFanConfig"; break;

                // The Ldu and email pairs list set before get; the strings still follow the enum
                // names.
                case EnumFiles.EMagerRequest.SetLduSetting:cmdStr = "setLduSetting";break;
                case EnumFiles.EMagerRequest.GetLduSetting: cmdStr = "getLduSetting"; break;

                case EnumFiles.EMagerRequest.SetEmailSetting: cmdStr = "setEmailSetting"; break;
                case EnumFiles.EMagerRequest.GetEmailSetting: cmdStr = "getEmailSetting"; break;

                // SetOledPassword maps to setOLEDLoginPassword, which adds "Login" and uses
                // upper-case "OLED".
                case EnumFiles.EMagerRequest.SetOledPassword: cmdStr = "setOLEDLoginPassword"; break;
                case EnumFiles.EMagerRequest.SetDisplayMode: cmdStr = "setDisplayMode"; break;


            }
            return cmdStr;
        }

        /// <summary>
        /// 以整数值表示的请求取得命令字符串
        /// </summary>
        public static string ToCmdStr(this int cmdType)
        {
            // The cast does not validate the integer, so a value outside EMagerRequest matches no
            // case and yields an empty string.
            return ((EnumFiles.EMagerRequest)cmdType).ToCmdStr();
        }

        /// <summary>
        /// Maps the three manager file kinds to key strings; any other kind returns an empty
        /// string.
        /// </summary>
        public static string ToFileStr(this EnumFiles.EMagerFile fileType)
        {
            string fileKeyStr = "";
            switch(fileType)
            {
                case EnumFiles.EMagerFile.Czp:
                    fileKeyStr = "czp";
                    break;
                case EnumFiles.EMagerFile.PortSys:
                    fileKeyStr = "port";
                    break;
                case EnumFiles.EMagerFile.HubSys:
                    fileKeyStr = "portHub";
                    break;
            }
            return fileKeyStr;
        }

        /// <summary>
        /// Maps upgrade file types to three-letter tags; a type without a case keeps the "*"
        /// default.
        /// </summary>
        public static string ToExt(this EnumFiles.EUpgradeFileType fileType)
        {
            string fileTagStr = "*";
            switch (fileType)
            {
                case EnumFiles.EUpgradeFileType.EFpga: fileTagStr = "pga"; break;
                case EnumFiles.EUpgradeFileType.ECpu: fileTagStr = "cpu"; break;
                case EnumFiles.EUpgradeFileType.EGamma: fileTagStr = "gam"; break;
                case EnumFiles.EUpgradeFileType.EConfig: fileTagStr = "cfg"; break;
                case EnumFiles.EUpgradeFileType.EDrive: fileTagStr = "drv"; break;
                case EnumFiles.EUpgradeFileType.EBright: fileTagStr = "bri"; break;
                case EnumFiles.EUpgradeFileType.EStatist: fileTagStr = "sta"; break;
                case EnumFiles.EUpgradeFileType.EModule: fileTagStr = "mod"; break;
                case EnumFiles.EUpgradeFileType.EPixel: fileTagStr = "pix"; break;
                case EnumFiles.EUpgradeFileType.EInfor: fileTagStr = "ifo"; break;
                case EnumFiles.EUpgradeFileType.EAll: fileTagStr = "all"; break;
                case EnumFiles.EUpgradeFileType.EOrg: fileTagStr = "org"; break;
                case EnumFiles.EUpgradeFileType.EDst: fileTagStr = "dst"; break;
            }
            return fileTagStr;
        }
    }
}
