namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 模組狀態
	/// </summary>
	public enum EModuleStatus
	{
        /// <summary>
        /// 正常
        /// </summary>
        Normal = EMagerStatus.Normal,
        /// <summary>
        /// 警告
        /// </summary>
        ModuleWarn = EMagerStatus.Warning,
        /// <summary>
        /// 錯誤
        /// </summary>
        ModuleError = EMagerStatus.Error,
        /// <summary>
        /// 離線
        /// </summary>
        Offline = EMagerStatus.Err,
        /// <summary>
        /// 溫度警告
        /// </summary>
        TempWarn = EErrorStatus.TempWarn,
        /// <summary>
        /// 電壓警告
        /// </summary>
        VoltWarn = EErrorStatus.VoltageWarn,
        /// <summary>
        /// 壞點
        /// </summary>
        PixelError = EErrorStatus.PixelError,
        /// <summary>
        /// 警告，可測試
        /// </summary>
        ModuleWarnCanTest = 11,
        /// <summary>
        /// 警告，可顯示
        /// </summary>
        ModuleWarnCanDisplay = 12,
        /// <summary>
        /// 錯誤，可測試
        /// </summary>
        ModuleErrorCanTest = 13,
        FixedDropPartial = ModuleWarn,
        FixedDrop = ModuleError
    }
}
