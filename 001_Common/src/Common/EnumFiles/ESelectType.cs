namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 模板來源
	/// </summary>
	public enum ESelectType
	{
        /// <summary>
        /// 本地
        /// </summary>
        Local = 1,
        /// <summary>
        /// 伺服器
        /// </summary>
        Server = 2
    }
}
