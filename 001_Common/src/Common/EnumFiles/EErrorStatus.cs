namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 錯誤狀態類別
	/// </summary>
	public enum EErrorStatus
	{
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 警告
        /// </summary>
        Warn = 2,
        /// <summary>
        /// 錯誤
        /// </summary>
        Error = 3,
        /// <summary>
        /// 離線
        /// </summary>
        Offline = 4,
        /// <summary>
        /// 溫度警示
        /// </summary>
        TempWarn = 5,
        /// <summary>
        /// 電壓警示
        /// </summary>
        VoltageWarn = 6,
        /// <summary>
        /// 壞點錯誤
        /// </summary>
        PixelError = 7,
        /// <summary>
        /// 進行中
        /// </summary>
        OnGoing = 8,
        /// <summary>
        /// RISK is Warn (2), and Disconnected and the Chinese-named alias are Offline (4). Values
        /// 1–4 equal those of EScreenStatus, but 5–8 have no EScreenStatus counterpart.
        /// </summary>
        NORMAL = Normal,
        EErrorStatus_正常 = Normal,
        RISK = Warn,
        ERROR = Error,
        OFFLINE = Offline,
        Disconnected = Offline,
        EErrorStatus_显示屏没打开 = Offline
    }
}
