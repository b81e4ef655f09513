namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 更新資源類別
	/// </summary>
	public enum EUpdateResource
	{
        /// <summary>
        /// Mager前端
        /// </summary>
        Mager = 1,
        /// <summary>
        /// Apk(Ver 1後取代Mager)
        /// </summary>
        Apk = 2,
        /// <summary>
        /// 外部更新工具(Ver 1後取代Mager)
        /// </summary>
        UpdateTool = 3,
        /// <summary>
        /// SwSign and tool are 1 (Mager); only UpgradeTool and toolUpgrade are 3.
        /// </summary>
        SwSign = Mager,
        tool = Mager,
        UpgradeTool = UpdateTool,
        toolUpgrade = UpdateTool
    }
}
