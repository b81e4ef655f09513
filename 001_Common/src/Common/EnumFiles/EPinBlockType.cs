/*
 * Screen types are numbered 1 to 3, so the default value 0 matches no member.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 屏幕類型
	/// </summary>
	public enum EPinBlockType
	{
        bpt_Nova_Pm_In_1 = 1,
        bpt_Novastar_Imx = 2,
        bpt_Fuhuan_Filiex = 3
    }
}
