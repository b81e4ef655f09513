namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 查詢期間類別
	/// </summary>
	public enum EQueryPeriodType
    {
        /// <summary>
        /// 本日
        /// </summary>
        Today = 1,
        /// <summary>
        /// 昨日
        /// </summary>
        Yestoday = 2,
        /// <summary>
        /// 最近3日
        /// </summary>
        Last3Days = 3,
        /// <summary>
        /// 上週
        /// </summary>
        LastWeek = 4,
        /// <summary>
        /// 最近3周
        /// </summary>
        Last3Weeks = 5,
        /// <summary>
        /// 上個月
        /// </summary>
        LastMonth = 6,
        /// <summary>
        /// 最近3月
        /// </summary>
        Last3Months = 7
    }
}
