namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 通訊狀態
	/// </summary>
	public enum ECommunicationCode
	{
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0
    }
}
