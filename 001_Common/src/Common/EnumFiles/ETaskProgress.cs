namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 任務進度
	/// </summary>
	public enum ETaskProgress
	{
        /// <summary>
        /// 執行中
        /// </summary>
        Executing = 5
    }
}
