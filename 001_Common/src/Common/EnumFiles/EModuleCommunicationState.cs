namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 模組通訊狀態
	/// </summary>
	public enum EModuleCommunicationState
	{
        /// <summary>
        /// 閒置
        /// </summary>
        Idle = 0
    }
}
