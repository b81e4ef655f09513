namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// Mager Request
	/// </summary>
	public enum EMagerRequest
	{
        /// <summary>
        /// 登入
        /// </summary>
        UserLogin = 101,
        /// <summary>
        /// 獲取狀態紀錄
        /// </summary>
        GetStatusEventlogList = 102,
        /// <summary>
        /// 取獲控制記錄
        /// </summary>
        GetControlEventlogList = 103,
        /// <summary>
        /// 獲取Eventlog內容
        /// </summary>
        GetEventlog = 104,
        /// <summary>
        /// 刪除紀錄
        /// </summary>
        Deletelog = 105,
        /// <summary>
        /// 上傳檔案
        /// </summary>
        UploadFile = 106,
        /// <summary>
        /// 寫入檔案
        /// </summary>
        WriteFile = 107,
        /// <summary>
        /// 下載檔案
        /// </summary>
        DownloadFile = 108,
        /// <summary>
        /// 讀取LDU Mapping設定
        /// </summary>
        ReadMappingPlan = 201,
        /// <summary>
        /// 建立LDU Mapping設定
        /// </summary>
        CreateMappingPlan = 202,
        /// <summary>
        /// 傳送LDU Mapping設定
        /// </summary>
        SendMappingPlan = 203,
        /// <summary>
        /// 取得傳送進度
        /// </summary>
        GetMappingPlanProgress = 204,
        /// <summary>
        /// 獲取版面配置
        /// </summary>
        ReadLayoutSetting = 205,
        /// <summary>
        /// 傳送版面配置
        /// </summary>
        SendLayoutSetting = 206,
        /// <summary>
        /// 儲存版面配置
        /// </summary>
        SaveLayoutSetting = 207,
        /// <summary>
        /// 還原版面配置
        /// </summary>
        RestoreLayoutSetting = 208,
        /// <summary>
        /// 獲取系统资讯
        /// </summary>
        GetSystemInfo = 301,
        /// <summary>
        /// 獲取系统状态
        /// </summary>
        GetSystemStatus = 302,
        /// <summary>
        /// 獲取基本信息
        /// </summary>
        GetBasicInfo = 303,
        /// <summary>
        /// 獲取模組信息列表
        /// </summary>
        GetModuleInfoList = 304,
        /// <summary>
        /// 獲取Hub信息列表
        /// </summary>
        GetHubInfoList = 305,
        /// <summary>
        /// 獲取風扇信息列表
        /// </summary>
        GetFanInfoList = 306,
        /// <summary>
        /// 获取模块、Hub、风扇状态统計
        /// </summary>
        GetComponentStatInfo = 307,
        /// <summary>
        /// 取得系統診斷報告列表
        /// </summary>
        GetSystemDiagnosisReportList = 308,
        /// <summary>
        /// 取得系統診斷報告
        /// </summary>
        GetSystemDiagnosisReport = 309,
        /// <summary>
        /// 進行壞點檢查開關
        /// </summary>
        SetPixelCheck = 311,
        /// <summary>
        /// 獲取壞點檢查進度
        /// </summary>
        GetPixelCheckProcess = 312,
        /// <summary>
        /// 獲取壞點錯誤統計表
        /// </summary>
        GetPixelErrorTable = 313,
        /// <summary>
        /// 獲取模組壞點錯誤統計Table
        /// </summary>
        GetPixelModuleErrorTable = 314,
        /// <summary>
        /// 模組維修韌體版本
        /// </summary>
        RepairModuleVersion = 401,
        /// <summary>
        /// 模組測試
        /// </summary>
        ModuleTest = 402,
        /// <summary>
        /// 模組韌體更新
        /// </summary>
        ModuleUpgrade = 403,
        /// <summary>
        /// 模組韌體Clone
        /// </summary>
        ModuleClone = 404,
        /// <summary>
        /// 模組重置(重開機)
        /// </summary>
        ModuleReset = 405,
        /// <summary>
        /// 獲取模組進度
        /// </summary>
        GetModuleProgress = 406,
        /// <summary>
        /// 模組校正
        /// </summary>
        ModuleCalibrate = 429,
        /// <summary>
        /// 群組功能-取得模組狀态表
        /// </summary>
        GetModuleStatus = 430,
        /// <summary>
        /// 群組功能-取得模組狀态及進度
        /// </summary>
        GetModuleStatusProgress = 431,
        /// <summary>
        /// Hub韌體更新
        /// </summary>
        HubUpgrade = 407,
        /// <summary>
        /// Hub韌體Clone
        /// </summary>
        HubClone = 408,
        /// <summary>
        /// 獲取Hub進度
        /// </summary>
        GetHubProgress = 409,
        /// <summary>
        /// 群組功能-取得Hub狀态
        /// </summary>
        GetHubStatus = 432,
        /// <summary>
        /// 群組功能-取得Hub狀态及進度
        /// </summary>
        GetHubStatusProgress = 433,
        /// <summary>
        /// 風扇韌體更新
        /// </summary>
        FanUpgrade = 426,
        /// <summary>
        /// 風扇韌體Clone
        /// </summary>
        FanClone = 427,
        /// <summary>
        /// 獲取Fan進度
        /// </summary>
        GetFanProgress = 428,
        /// <summary>
        /// 群組功能-取得風扇狀态
        /// </summary>
        GetFanStatus = 434,
        /// <summary>
        /// 群組功能-取得風扇狀态及進度
        /// </summary>
        GetFanStatusProgress = 435,
        /// <summary>
        /// 系統測試
        /// </summary>
        SystemTest = 410,
        /// <summary>
        /// 系統升級
        /// </summary>
        SystemUpgrade = 411,
        /// <summary>
        /// 系統還原
        /// </summary>
        SystemReset = 412,
        /// <summary>
        /// 系統備份
        /// </summary>
        SystemBackup = 413,
        /// <summary>
        /// 取得已備份列表
        /// </summary>
        GetSystemBackupList = 414,
        /// <summary>
        /// 系統回復
        /// </summary>
        SystemRestore = 415,
        /// <summary>
        /// 進行 LDU 診斷
        /// </summary>
        SystemDiagnosis = 416,
        /// <summary>
        /// 取得診斷進度
        /// </summary>
        GetDiagnosisProgress = 417,
        /// <summary>
        /// 刪除指定報告
        /// </summary>
        DeleteDiagnosisReport = 418,
        /// <summary>
        /// 進行原始色度取得
        /// </summary>
        GetOriginalChromaticity = 421,
        /// <summary>
        /// 取得原始色度結果
        /// </summary>
        SetOriginalChromaticity = 422,
        /// <summary>
        /// 進行目標色度取得
        /// </summary>
        GetTargetChromaticity = 423,
        /// <summary>
        /// 取得目標色度結果
        /// </summary>
        SetTargetChromaticity = 424,
        /// <summary>
        /// 做Oled 韌體升級
        /// </summary>
        DoOledUpgrade = 440,
        /// <summary>
        /// 取得Oled 更新進度
        /// </summary>
        GetOledUpgradeProgress = 441,
        /// <summary>
        /// 獲取網路連線設定
        /// </summary>
        GetConnection = 501,
        /// <summary>
        /// 設定網路連線設定
        /// </summary>
        SetConnection = 502,
        /// <summary>
        /// 獲取SFTP設定
        /// </summary>
        GetSFtpSetting = 503,
        /// <summary>
        /// 設定SFTP設定
        /// </summary>
        SetSFtpSetting = 504,
        /// <summary>
        /// 取得可用Wifi列表
        /// </summary>
        GetWifiList = 505,
        /// <summary>
        /// 取得時間設定
        /// </summary>
        GetTime = 601,
        /// <summary>
        /// 獲取時區表格
        /// </summary>
        GetTimeZoneTable = 602,
        /// <summary>
        /// 設定時間設定
        /// </summary>
        SetTime = 603,
        /// <summary>
        /// 獲取排程設定
        /// </summary>
        GetPowerSchedule = 604,
        /// <summary>
        /// 設定排程設定
        /// </summary>
        SetPowerSchedule = 605,
        /// <summary>
        /// 獲取警示門檻
        /// </summary>
        GetWarningSetting = 606,
        /// <summary>
        /// 設定警示門檻
        /// </summary>
        SetWarningSetting = 607,
        /// <summary>
        /// 獲取亮度設定
        /// </summary>
        GetBrightness = 608,
        /// <summary>
        /// 設定亮度設定
        /// </summary>
        SetBrightness = 609,
        /// <summary>
        /// 獲取顯示設定
        /// </summary>
        GetDisplayConfig = 610,
        /// <summary>
        /// 設定顯示設定
        /// </summary>
        SetDisplayConfig = 611,
        /// <summary>
        /// 獲取雲端監控參數
        /// </summary>
        GetCloudMonitor = 612,
        /// <summary>
        /// 設定雲端監控參數
        /// </summary>
        SetCloudMonitor = 613,
        /// <summary>
        /// 獲取雲端設定參數
        /// </summary>
        GetNps = 614,
        /// <summary>
        /// 設定雲端設定參數
        /// </summary>
        SetNps = 615,
        /// <summary>
        /// 設定系統参数资讯
        /// </summary>
        SetSystemInfo = 616,
        /// <summary>
        /// 設定OLED密碼
        /// </summary>
        SetOledPassword = 617,
        /// <summary>
        /// 獲取GPS設定
        /// </summary>
        GetGps = 618,
        /// <summary>
        /// 設定GPS設定
        /// </summary>
        SetGps = 619,
        /// <summary>
        /// 設定風扇設定
        /// </summary>
        SetFanConfig = 620,
        /// <summary>
        /// 獲取風扇設定
        /// </summary>
        GetFanConfig = 621,
        /// <summary>
        /// 設定錯誤提示
        /// </summary>
        SetLduSetting = 622,
        /// <summary>
        /// 獲取錯誤提示
        /// </summary>
        GetLduSetting = 623,
        /// <summary>
        /// 設定Email設定
        /// </summary>
        SetEmailSetting = 624,
        /// <summary>
        /// 獲取Email設定
        /// </summary>
        GetEmailSetting = 625,
        /// <summary>
        /// 設定顯示模式
        /// </summary>
        SetDisplayMode = 701,
        // 別名：各呼叫處對同一命令的名稱（值同其命令，ToCmdStr 得同一 cmd）
        magerHttpCmdGetScreenLayout = ReadLayoutSetting,
        /// <summary>
        /// Every alias below resolves to a numeric command above, and an alias name can differ from
        /// the command it carries, so check the target. The values group by hundreds: 1xx login,
        /// logs and files; 2xx layout and mapping; 3xx info and pixel check; 4xx operations; 5xx
        /// network; 6xx settings; 7xx display mode.
        /// </summary>
        magerHttpCmdResetLayoutSetting = RestoreLayoutSetting,
        magerHttpCmdCreateLayoutMappingPlan = CreateMappingPlan,
        magerHttpCmdGetLayoutMappingPlan = ReadMappingPlan,
        magerHttpCmdWriteLayoutMappingPlan = SendMappingPlan,
        magerHttpCmdGetLayoutMapProgress = GetMappingPlanProgress,
        /// <summary>
        /// MainboardTest is 410 (SystemTest), and the Tile names map to the module commands
        /// 402–404.
        /// </summary>
        MainboardTest = SystemTest,
        TileTest = ModuleTest,
        TileClone = ModuleClone,
        TileUpgrade = ModuleUpgrade,
        ModuleVersionRepair = RepairModuleVersion,
        /// <summary>
        /// The Monitor names map to 103–105, and MonitorLoadCtrLog is 104 (GetEventlog).
        /// </summary>
        MonitorGetCtrLog = GetControlEventlogList,
        MonitorLoadCtrLog = GetEventlog,
        MonitorClearCtrLog = Deletelog,
        FileDeliverTemporaryFile = UploadFile,
        GET_FAN_INFO = GetFanInfoList,
        /// <summary>
        /// HASFAN sends 621, the fan-config read.
        /// </summary>
        HASFAN = GetFanConfig,
        GET_DIAG_TABLE = GetSystemDiagnosisReportList,
        GET_DIAGNOSIS = GetSystemDiagnosisReport,
        START_DEAD_PIXE_TEST = SetPixelCheck,
        MUR_PIXEL_TEST = GetPixelCheckProcess,
        GET_PIXEL_TABLE = GetPixelErrorTable,
        GET_PIXEL_MODULE_TABLE = GetPixelModuleErrorTable,
        /// <summary>
        /// These prefixed aliases embed their command number, and each matches its value, e.g. _406
        /// is GetModuleProgress (406).
        /// </summary>
        _406_TITLE_UPGRADE_GET_PROGRESS = GetModuleProgress,
        _409_HUB_UPGRADE_GET_PROGRESS = GetHubProgress,
        _411_SYSTEM_UPGRADE = SystemUpgrade,
        _412_SYSTEM_RESET = SystemReset,
        _415_SYSTEM_RESTORE = SystemRestore,
        _426_DO_FAN_UPGRADE = FanUpgrade,
        _428_GET_FAN_UPGRADE_PROGRESS = GetFanProgress,
        _440_UPGRADE_OLED = DoOledUpgrade,
        _607_SET_WARNING_CONFIG = SetWarningSetting,
        ACT_SYSTEM_STATUS = GetSystemStatus,
        ACT_GET_BASE_INFO = GetBasicInfo,
        ACT_SYSTEM_INFO = GetSystemInfo,
        ACT_GET_HUB_INFO = GetHubInfoList,
        ACT_GET_MODULE_INFO = GetModuleInfoList,
        ACT_SET_LAYOUT_SETTING = SaveLayoutSetting,
        E_SetDisplayConfig = SetDisplayConfig,
        E_SetOledPwd = SetOledPassword,
        E_GetGpsInfo = GetGps,
        E_SetGpsMode = SetGps,
        E_SetLduSetting = SetLduSetting,
        E_GetLduSetting = GetLduSetting,
        E_GetEmailSetting = GetEmailSetting,
        E_SetEmailSetting = SetEmailSetting,
        E_GetStatusEventLog = GetStatusEventlogList,
        /// <summary>
        /// E_GetEventLog is 102, the status log list, not 104 (GetEventlog).
        /// </summary>
        E_GetEventLog = GetStatusEventlogList,
        获取系统备份文件列表 = GetSystemBackupList,
        进行系统备份 = SystemBackup,
        进行系统恢复 = SystemRestore,
        进行本地系统诊断 = SystemDiagnosis,
        获取系统诊断进度 = GetDiagnosisProgress,
        进行系统诊断结果删除 = DeleteDiagnosisReport,
        设置校正屏幕显示模式 = SetDisplayMode,
        设置原始色度 = SetOriginalChromaticity,
        设置目标色度 = SetTargetChromaticity,
        GET_HUB_STATUS = GetHubStatus,
        GET_FAN_STATUS = GetFanStatus,
        GET_MODULE_STATUS = GetModuleStatus,
        GET_HUB_STATUS_PROGRESS = GetHubStatusProgress,
        GET_FAN_STATUS_PROGRESS = GetFanStatusProgress,
        GET_MODULE_TILE_PROGRESS = GetModuleStatusProgress,
        DO_FANS_CLONE = FanClone,
        DO_GET_FAN_CONFIGS = GetFanConfig,
        DO_SET_FAN_CONFIGS = SetFanConfig,
        DO_SYSTEM_UPGRADE = SystemUpgrade,
        DO_SYSTEM_RESET = SystemReset,
        /// <summary>
        /// DO_TIME_RESET is 405, a module reset, not one of the time commands 601–603.
        /// </summary>
        DO_TIME_RESET = ModuleReset,
        SetLayoutSetting = SendLayoutSetting,
        DoModuleUpgrade = ModuleUpgrade,
        DoHubUpgrade = HubUpgrade,
        DoTileReset = ModuleReset,
        GetBrightnessConfig = GetBrightness,
        SetBrightnessConfig = SetBrightness,
        GetSystemTime = GetTime,
        SetSystemTime = SetTime,
        GetTimezoneTable = GetTimeZoneTable,
        GetNpsConfig = GetNps,
        SetNpsConfig = SetNps,
        /// <summary>
        /// Capture is 610, GetDisplayConfig.
        /// </summary>
        Capture = GetDisplayConfig,
        CmGetOrigialChromaticity = GetOriginalChromaticity,
        CmGetTargetChromaticity = GetTargetChromaticity,
        /// <summary>
        /// CmDevUpgradeProgress is 441, the Oled upgrade progress.
        /// </summary>
        CmDevUpgradeProgress = GetOledUpgradeProgress,
        CmGetConnection = GetConnection,
        CmSetConnection = SetConnection,
        /// <summary>
        /// The Ftp names carry the SFTP commands 503 and 504.
        /// </summary>
        CmGetFtpConnection = GetSFtpSetting,
        CmSetFtpConnection = SetSFtpSetting,
        CmSetSystemInfo = SetSystemInfo,
        CmGetWarningConfig = GetWarningSetting,
        CmSetWarningConfig = SetWarningSetting,
        /// <summary>
        /// CmHubUpgrade is 440, the Oled upgrade, whereas HubUpgrade is 407.
        /// </summary>
        CmHubUpgrade = DoOledUpgrade,
        AccountLogin = UserLogin,
        /// <summary>
        /// RefreshScreenBrightness is the write command 609, not the read 608.
        /// </summary>
        RefreshScreenBrightness = SetBrightness,
        SetScreenPowerSetting = SetPowerSchedule,
        UploadTemporaryFile = UploadFile,
        /// <summary>
        /// ProgressReport_422 and ProgressReport_424 are the chromaticity commands 422 and 424
        /// themselves, not separate progress commands.
        /// </summary>
        ProgressReport_422 = SetOriginalChromaticity,
        ProgressReport_424 = SetTargetChromaticity,
        /// <summary>
        /// PixelCheckProcess_311 is 311, OledUpgradeProgress_440 is 440 and DiagnoseProgress_416 is
        /// 416. The matching progress queries are 312, 441 and 417.
        /// </summary>
        PixelCheckProcess_311 = SetPixelCheck,
        OledUpgradeProgress_440 = DoOledUpgrade,
        DiagnoseProgress_416 = SystemDiagnosis,
    }
}
