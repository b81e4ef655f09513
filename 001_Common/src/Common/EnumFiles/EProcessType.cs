/*
 * Numbers long-running job kinds, grouped by tens. 1–8 are module and system jobs, 11–15 are Hub,
 * Fan and calibration jobs, 21–23 are diagnosis, pixel check and log download, and 31–32 are
 * chromaticity. 41–46 are group jobs and 51–52 are group settings. The block at the end only adds
 * names for these values, so matching on any alias sees the same job as its base name. Formatting
 * a value returns just one of its names.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 進度類別
	/// </summary>
	public enum EProcessType
	{
        /// <summary>
        /// 模組軟體升級
        /// </summary>
        ModuleUpgrade = 1,
        /// <summary>
        /// 模組軟體複製
        /// </summary>
        ModuleClone = 2,
        /// <summary>
        /// 重新開機
        /// </summary>
        Reboot = 3,
        /// <summary>
        /// 系統備份
        /// </summary>
        Backup = 4,
        /// <summary>
        /// 系統回復
        /// </summary>
        Restore = 5,
        /// <summary>
        /// 模組軟體修復
        /// </summary>
        ModuleRepair = 6,
        /// <summary>
        /// Oled Upgrade
        /// </summary>
        OledUpgrade = 7,
        /// <summary>
        /// 系統主程式升級
        /// </summary>
        SystemUpgrade = 8,
        /// <summary>
        /// Hub軟體升級
        /// </summary>
        HubUpgrade = 11,
        /// <summary>
        /// Hub軟體複製
        /// </summary>
        HubClone = 12,
        /// <summary>
        /// Fan軟體升級
        /// </summary>
        FanUpgrade = 13,
        /// <summary>
        /// Fan軟體複製
        /// </summary>
        FanClone = 14,
        /// <summary>
        /// 模組初始化
        /// </summary>
        ModuleCalibrate = 15,
        /// <summary>
        /// 進行診斷
        /// </summary>
        DoDiagnosise = 21,
        /// <summary>
        /// 進行PixelCheck
        /// </summary>
        PixelCheck = 22,
        /// <summary>
        /// 下載Log
        /// </summary>
        DownloadLogs = 23,
        /// <summary>
        /// 進行原始色度
        /// </summary>
        DoOriginChromatic = 31,
        /// <summary>
        /// 進行目標色度
        /// </summary>
        DoTargetChromatic = 32,
        /// <summary>
        /// 群組功能-主機版更新
        /// </summary>
        MultiMainUpgrade = 41,
        /// <summary>
        /// 群組功能-Hub更新
        /// </summary>
        MultiHubUpgrade = 42,
        /// <summary>
        /// 群組功能-模組更新
        /// </summary>
        MultiModuleUpgrade = 43,
        /// <summary>
        /// 群組功能-主機版重啟(包含模組)
        /// </summary>
        MultiMainReboot = 44,
        /// <summary>
        /// 群組功能-模組重啟(不包含主機版)
        /// </summary>
        MultiModuleReboot = 45,
        /// <summary>
        /// 系統還原
        /// </summary>
        MultiMainRestore = 46,
        /// <summary>
        /// 群組功能-設定警示門檻
        /// </summary>
        MultiWarningSetting = 51,
        /// <summary>
        /// 群組功能-設定進階設定
        /// </summary>
        MultiAdvanceSetting = 52,
        // 別名：進度視窗(ProgressDialogVm)的分支名與各頁面傳入的名稱
        Moudule_Upgrade = ModuleUpgrade,
        /// <summary>
        /// Upgrade is 1 (ModuleUpgrade), not the group job MultiModuleUpgrade (43); Clone likewise
        /// is 2, not a group value.
        /// </summary>
        Upgrade = ModuleUpgrade,
        EEPROM_Backup = ModuleClone,
        Clone = ModuleClone,
        /// <summary>
        /// Reset is Reboot (3). Module_Reset below is ModuleCalibrate (15), and TileReset is
        /// DoTargetChromatic (32).
        /// </summary>
        Reset = Reboot,
        System_Backup = Backup,
        BackupSys = Backup,
        /// <summary>
        /// Chip_Restore is Restore (5), EEPROM_Restore is ModuleRepair (6), and
        /// EEPROM_Restore_Multi is MultiMainRestore (46).
        /// </summary>
        Chip_Restore = Restore,
        EEPROM_Restore = ModuleRepair,
        SubBox = ModuleRepair,
        System_Upgrade = SystemUpgrade,
        Chip_Upgrade = HubUpgrade,
        UPGRADE_HUB = HubUpgrade,
        Chip_Backup = HubClone,
        CLONE_HUB = HubClone,
        /// <summary>
        /// The EGRAMER names equal the Fan jobs, the same pairing EMagerComponentType uses for
        /// Egramer and Fan.
        /// </summary>
        RaaS_Upgrade = FanUpgrade,
        UPGRADE_EGRAMER = FanUpgrade,
        RaaS_Backup = FanClone,
        CLONE_EGRAMER = FanClone,
        Module_Reset = ModuleCalibrate,
        INIT_MODULE = ModuleCalibrate,
        Diagnose = DoDiagnosise,
        CheckReport = DoDiagnosise,
        ExportEventLog = DownloadLogs,
        DownloadLog = DownloadLogs,
        /// <summary>
        /// SourceReset and SetProductChromaticOption are 31, while TileReset is 32.
        /// </summary>
        SourceReset = DoOriginChromatic,
        SetProductChromaticOption = DoOriginChromatic,
        TileReset = DoTargetChromatic,
        /// <summary>
        /// From here each group job has three names; for example, Reset_Multi, ScreenReboot and
        /// REBOOT all equal 44.
        /// </summary>
        System_Upgrade_Multi = MultiMainUpgrade,
        ScreenUpgrade = MultiMainUpgrade,
        UPDATE = MultiMainUpgrade,
        Hub_Upgrade_Multi = MultiHubUpgrade,
        PROCESS_UPGRADE_HUB = MultiHubUpgrade,
        HUB_UPDATING = MultiHubUpgrade,
        Module_Upgrade_Multi = MultiModuleUpgrade,
        PROCES_UPGRADE_TILE = MultiModuleUpgrade,
        /// <summary>
        /// UPDATING is the module group job (43), while HUB_UPDATING is 42 and UPDATE is 41.
        /// </summary>
        UPDATING = MultiModuleUpgrade,
        Reset_Multi = MultiMainReboot,
        ScreenReboot = MultiMainReboot,
        REBOOT = MultiMainReboot,
        /// <summary>
        /// TileReset_Multi is 45 and is unrelated to TileReset (32).
        /// </summary>
        TileReset_Multi = MultiModuleReboot,
        PROCES_TILE_RESET = MultiModuleReboot,
        EEPROM_Restore_Multi = MultiMainRestore,
        ScreenRestore = MultiMainRestore,
        RESTORE_SYS = MultiMainRestore,
        /// <summary>
        /// The settings jobs 51 and 52 close the list; WarningConfigOn and PendingConfigOn map to
        /// them.
        /// </summary>
        WarningSetting_Multi = MultiWarningSetting,
        WarningConfigOn = MultiWarningSetting,
        Type_WarnConfig = MultiWarningSetting,
        AdvanceSetting_Multi = MultiAdvanceSetting,
        PendingConfigOn = MultiAdvanceSetting,
        Type_AdvanceConfig = MultiAdvanceSetting
    }
}
