namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// Dvi操作方式
	/// </summary>
	public enum EDviOperType
	{
        /// <summary>
        /// 增加一列
        /// </summary>
        AddDviRow = 1,
        /// <summary>
        /// 增加一行
        /// </summary>
        AddDviCol = 2,
        /// <summary>
        /// 移除一列
        /// </summary>
        RemoveDviRow = 3,
        /// <summary>
        /// 移除一行
        /// </summary>
        RemoveDviCol = 4,
        /// <summary>
        /// 設為只有一個
        /// </summary>
        ChangeToSingle = 5,
        /// <summary>
        /// 連接Ldu
        /// </summary>
        BindLdu = 6,
        /// <summary>
        /// 移除連接Ldu
        /// </summary>
        UnBindLdu = 7,
        /// <summary>
        /// 刪除Ldu
        /// </summary>
        DeleteLdu = 8,
        /// <summary>
        /// 增加Ldu
        /// </summary>
        NewLdu = 9,
        /// <summary>
        /// 清除Dvi
        /// </summary>
        ClearDvi = 10,
        /// <summary>
        /// Each alias maps one to one onto an operation above. A switch can list only one name per
        /// value, and ToString may return either name, so compare values rather than names.
        /// </summary>
        RowAdd = AddDviRow,
        ColumnAdd = AddDviCol,
        RowRemove = RemoveDviRow,
        ColumnRemove = RemoveDviCol,
        Single = ChangeToSingle,
        AddLduLink = BindLdu,
        UnBinding = UnBindLdu,
        RemoveLdu = DeleteLdu,
        AddLdu = NewLdu,
        Clear = ClearDvi
    }
}
