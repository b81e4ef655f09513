namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 異常類別
	/// </summary>
	public enum EAbnormalCat
	{
        /// <summary>
        /// 傳送卡異常
        /// </summary>
        SendCard = 1,
        /// <summary>
        /// 模組異常
        /// </summary>
        Module = 2,
        /// <summary>
        /// Hub異常
        /// </summary>
        Hub = 3,
        // 別名與新增
        MainSystem = SendCard,
        /// <summary>
        /// MainSystem shares 1 with SendCard; Warning and Error take the next free values, 4 and 5.
        /// </summary>
        Warning = 4,
        Error = 5
    }
}
