namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 屏幕狀態（與 EScreenStatus 同值）
	/// </summary>
	public enum EMyScreenType
	{
        /// <summary>
        /// 正常
        /// </summary>
        ScreenNormal = EScreenStatus.Normal,
        /// <summary>
        /// 未連接
        /// </summary>
        ScreenNotConnect = EScreenStatus.Warn,
        /// <summary>
        /// 有錯誤
        /// </summary>
        ScreenHaveError = EScreenStatus.Error,
        /// <summary>
        /// 離線
        /// </summary>
        OffLine = EScreenStatus.Offline
    }
}
