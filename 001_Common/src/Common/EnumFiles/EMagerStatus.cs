namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 元件狀態（與 EErrorStatus 同值）
	/// </summary>
	public enum EMagerStatus
	{
        /// <summary>
        /// 正常
        /// </summary>
        Normal = EErrorStatus.Normal,
        /// <summary>
        /// 警告
        /// </summary>
        Warning = EErrorStatus.Warn,
        /// <summary>
        /// 錯誤
        /// </summary>
        Error = EErrorStatus.Error,
        /// <summary>
        /// 離線（連線異常）
        /// </summary>
        Err = EErrorStatus.Offline,
        /// <summary>
        /// 壞點超標
        /// </summary>
        PixelErrorAcross = EErrorStatus.PixelError,
        /// <summary>
        /// 資料相同
        /// </summary>
        SameData = 9,
        /// <summary>
        /// 亮度錯誤
        /// </summary>
        BrightError = 10
    }
}
