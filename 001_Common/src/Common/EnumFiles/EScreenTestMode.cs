/*
 * Test patterns are numbered 1 to 5, so the default value 0 has no name.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 一般測試模式
	/// </summary>
	public enum EScreenTestMode
	{
        Red = 1,
        Green = 2,
        Blue = 3,
        White = 4,
        Chess = 5
    }
}
