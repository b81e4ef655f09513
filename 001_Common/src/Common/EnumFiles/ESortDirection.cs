namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 排序方向
	/// </summary>
	public enum ESortDirection
	{
        /// <summary>
        /// 升冪
        /// </summary>
        Ascending = 0
    }
}
