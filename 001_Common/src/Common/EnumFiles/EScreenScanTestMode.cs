/*
 * Scan test modes are numbered 1 to 3, so the default value 0 has no name.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 掃描測試模式
	/// </summary>
	public enum EScreenScanTestMode
	{
        Single_Row = 1,
        Single_Column = 2,
        Brighter = 3
    }
}
