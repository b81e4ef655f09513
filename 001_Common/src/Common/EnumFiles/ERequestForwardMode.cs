namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 請求方式（屏幕來源，與 CzConnectInfo.RequestMode 同值）
	/// </summary>
	public enum ERequestForwardMode
	{
        /// <summary>
        /// 經遠程協助轉發
        /// </summary>
        Ras = 3
    }
}
