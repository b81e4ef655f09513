namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// IP 輸入用途
	/// </summary>
	public enum EIpSelectType
	{
        /// <summary>
        /// 模板
        /// </summary>
        Tem = 1
    }
}
