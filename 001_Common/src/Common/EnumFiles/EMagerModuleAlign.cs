namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// Module 對齊方式
	/// </summary>
	public enum EMagerModuleAlign
	{
        /// <summary>
        /// 左上
        /// </summary>
        LeftTop = 0,
        /// <summary>
        /// 右上
        /// </summary>
        RightTop = 1,
        /// <summary>
        /// 左下
        /// </summary>
        LeftBottom = 2,
        /// <summary>
        /// 右下
        /// </summary>
        RightBottom = 3,
        /// <summary>
        /// 左中
        /// </summary>
        LeftMiddle = 4,
        /// <summary>
        /// 右中
        /// </summary>
        RightMiddle = 5,
    }
}
