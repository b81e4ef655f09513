namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 色彩狀態
	/// </summary>
	public enum ColorStatus
	{
        /// <summary>
        /// 正常
        /// </summary>
        Normal = EMagerStatus.Normal
    }
}
