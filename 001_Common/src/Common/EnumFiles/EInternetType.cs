namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 網路連線類別
	/// </summary>
	public enum EInternetType
	{
        /// <summary>
        /// 有線
        /// </summary>
        Ethernet = 0,
        /// <summary>
        /// 無線(IP設定)
        /// </summary>
        Wifi = 1,
        /// <summary>
        /// 無線(包含帳號，密碼)
        /// </summary>
        Gsm = 2,
    }
}
