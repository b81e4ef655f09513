namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 螢幕狀態
	/// </summary>
	public enum EScreenStatus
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
        Offline = 4
    }
}
