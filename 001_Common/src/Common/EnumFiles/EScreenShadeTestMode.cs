namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 灰階測試模式
	/// </summary>
	public enum EScreenShadeTestMode
	{
        White = 1
    }
}
