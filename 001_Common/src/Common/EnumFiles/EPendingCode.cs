namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 處理中狀態類別
	/// </summary>
	public enum EPendingCode
    {
        /// <summary>
        /// 讀取中
        /// </summary>
        Loading = 0,
        /// <summary>
        /// 匯出中
        /// </summary>
        Exporting = 1
    }
}
