namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 風扇運轉狀態
	/// </summary>
	public enum FanStatus
	{
        /// <summary>
        /// 停止
        /// </summary>
        FanStopped = 0
    }
}
