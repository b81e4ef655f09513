/*
 * Values 1 to 5 match EScreenTestMode, but the scan modes here are 7 to 9, not 1 to 3.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 模組測試模式
	/// </summary>
	public enum ETileTestMode
	{
        Red = 1,
        Green = 2,
        Blue = 3,
        White = 4,
        Chess = 5,
        KeyAbnormal = 6,
        Single_Row = 7,
        Single_Column = 8,
        Brighter = 9,
        Electronic_Detect = 10,
        Shade = 11
    }
}
