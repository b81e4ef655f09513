namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 操作類別
	/// </summary>
	public enum EOperationType
	{
        /// <summary>
        /// 瀏覽
        /// </summary>
        View = 0,
        /// <summary>
        /// 新增
        /// </summary>
        New = 1,
        /// <summary>
        /// 編輯
        /// </summary>
        Edit = 2,
        /// <summary>
        /// 刪除
        /// </summary>
        Delete = 3,
        /// <summary>
        /// Look and Search alias View (0), while add and Add both alias New and differ only in
        /// case.
        /// </summary>
        Look = View,
        Add = New,
        add = New,
        Modify = Edit,
        delete = Delete,
        /// <summary>
        /// 查詢
        /// </summary>
        Search = View
    }
}
