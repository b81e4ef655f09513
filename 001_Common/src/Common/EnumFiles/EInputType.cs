namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 名稱輸入用途
	/// </summary>
	public enum EInputType
	{
        /// <summary>
        /// 匯入專案模板
        /// </summary>
        ProjectTemplateImport = 1
    }
}
