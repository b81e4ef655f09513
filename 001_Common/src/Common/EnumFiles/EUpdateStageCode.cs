namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 更新階段Code
	/// </summary>
	public enum EUpdateStageCode
	{
        /// <summary>
        /// 更新開始
        /// </summary>
        UpdateBegin = 0,
        /// <summary>
        /// 不需要更新
        /// </summary>
        NoUpdateRequired = 1,
        /// <summary>
        /// 備份中
        /// </summary>
        BackUping = 10,
        /// <summary>
        /// 下載更新檔
        /// </summary>
        DownloadingUpdateFile = 10,
        /// <summary>
        /// 下載更新檔異常
        /// </summary>
        ErrorDownloadingUpdateFile = 20,
        /// <summary>
        /// 更新即將開始
        /// </summary>
        UpdateComingSoon = 30,
        /// <summary>
        /// 更新中
        /// </summary>
        Updating = 40,
        /// <summary>
        /// 即將完成更新
        /// </summary>
        UpdateWillBeCompleted = 50,
        /// <summary>
        /// 更新完成
        /// </summary>
        UpdateCompleted = 60,
        /// <summary>
        /// 更新發生錯誤
        /// </summary>
        ErrorUpdating = 70,
        /// <summary>
        /// 備份發生錯誤
        /// </summary>
        ErrorBackup = 80,
    }
}
