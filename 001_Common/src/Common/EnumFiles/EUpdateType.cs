namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 更新類別
	/// </summary>
	public enum EUpdateType
    {
        /// <summary>
        /// 無需更新
        /// </summary>
        None = 0,
        /// <summary>
        /// 軟體更新
        /// </summary>
        SoftwareUpdate = 1,
        /// <summary>
        /// 更新工具
        /// </summary>
        UpdateTool = 2,
        Nothing = None,
        /// <summary>
        /// Tool is 1 (SoftwareUpdate), not UpdateTool (2).
        /// </summary>
        Tool = SoftwareUpdate
    }
}
