namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 歷程事件狀態（同 ELogStatus）
	/// </summary>
	public enum ELogState
	{
        /// <summary>
        /// 進行中
        /// </summary>
        Ongoing = ELogStatus.OnGoing,
        /// <summary>
        /// 已結束
        /// </summary>
        NoSolved = ELogStatus.Finish
    }
}
