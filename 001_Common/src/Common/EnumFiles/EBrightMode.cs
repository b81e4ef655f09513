namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 亮度模式
	/// </summary>
	public enum EBrightMode
	{
        /// <summary>
        /// 自動
        /// </summary>
        Auto = 1,
        /// <summary>
        /// 手動
        /// </summary>
        Manual = 2,
        /// <summary>
        /// 排程
        /// </summary>
        Schedule = 3,
        /// <summary>
        /// Same value as Auto, so the two cannot be separate switch cases.
        /// </summary>
        AutoSense = Auto
    }
}
