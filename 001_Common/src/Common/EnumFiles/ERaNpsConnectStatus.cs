namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 遠助雲端連線狀態
	/// </summary>
	public enum ERaNpsConnectStatus
    {
        /// <summary>
        /// 等待解除連線
        /// </summary>
        Pending = 1,
        /// <summary>
        /// 連線中
        /// </summary>
        Connectin = 2, 
        /// <summary>
        /// 已連線
        /// </summary>
        Connected = 3, 
        /// <summary>
        /// 已斷線
        /// </summary>
        Disconnect = 4
    }
}
