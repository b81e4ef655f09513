namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 工程師角色
	/// </summary>
	public enum EUserRole
	{
        /// <summary>
        /// 管理員
        /// </summary>
        AdminRole = 1,
        /// <summary>
        /// 一般工程師
        /// </summary>
        NormalRole = 2
    }
}
