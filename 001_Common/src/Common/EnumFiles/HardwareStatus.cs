namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 硬體狀態
	/// </summary>
	public enum HardwareStatus
	{
        /// <summary>
        /// 正常
        /// </summary>
        Normal = EMagerStatus.Normal
    }
}
