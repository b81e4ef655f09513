namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 畫圖型態
	/// </summary>
	public enum EDrawShapeType
	{
        /// <summary>
        /// 線
        /// </summary>
        Line = 1,
        /// <summary>
        /// 虛線
        /// </summary>
        DashLine = 2,
        /// <summary>
        /// 橢圓
        /// </summary>
        Ellipse = 3,
        /// <summary>
        /// 方型
        /// </summary>
        Rectangle = 4,
        /// <summary>
        /// 文字
        /// </summary>
        Text = 5,
        /// <summary>
        /// 箭頭
        /// </summary>
        Arrow = 6,
        /// <summary>
        /// These aliases share values: Beeline is 6 (Arrow), Dash is 2 and Rect is 4. ToString on
        /// those values may return either name.
        /// </summary>
        Beeline = Arrow,
        Dash = DashLine,
        Rect = Rectangle
    }
}
