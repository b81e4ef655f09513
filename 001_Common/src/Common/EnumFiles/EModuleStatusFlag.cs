namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 模組狀態統計
	/// </summary>
	public enum EModuleStatusFlag
	{
        /// <summary>
        /// 未知
        /// </summary>
        Unknow = 0,
        /// <summary>
        /// 正常
        /// </summary>
        Normal = EMagerStatus.Normal,
        /// <summary>
        /// 異常
        /// </summary>
        Exception = EMagerStatus.Error,
        /// <summary>
        /// 斷線
        /// </summary>
        Disconnect = EMagerStatus.Err
    }
}
