/*
 * Device states are numbered 1 to 4, so the default value 0 has no name.
 */
namespace jalnoRo.Common
{
	/// <summary>
	/// 設備狀態
	/// </summary>
	public enum EMagerDeviceStatus
	{
        正常 = 1,
        预警 = 2,
        故障 = 3,
        通讯异常 = 4
    }
}
