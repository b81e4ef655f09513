namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 設定類別
	/// </summary>
	public enum EConfigType
	{
        /// <summary>
        /// 規則參數
        /// </summary>
        RulePara = 2
    }
}
