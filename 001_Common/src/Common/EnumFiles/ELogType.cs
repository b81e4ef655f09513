namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 歷程類別
	/// </summary>
	public enum ELogType
	{
        /// <summary>
        /// 狀態紀錄
        /// </summary>
        StatusLog = 1
    }
}
