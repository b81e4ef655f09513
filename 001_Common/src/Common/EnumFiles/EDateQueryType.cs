/*
 * Each period takes its number from an EQueryPeriodType member, and the names differ: ThisWeek
 * equals LastWeek, and Recently equals Last3Days.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 查詢期間（同 EQueryPeriodType）
	/// </summary>
	public enum EDateQueryType
	{
        Today = EQueryPeriodType.Today,
        Yesterday = EQueryPeriodType.Yestoday,
        Recently = EQueryPeriodType.Last3Days,
        ThisWeek = EQueryPeriodType.LastWeek,
        NearlyTwoWeek = EQueryPeriodType.Last3Weeks,
        ThisMonth = EQueryPeriodType.LastMonth,
        NearlyQuarter = EQueryPeriodType.Last3Months
    }
}
