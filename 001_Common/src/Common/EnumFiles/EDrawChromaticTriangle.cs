namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 繪製色度三角形類別
	/// </summary>
	public enum EDrawChromaticTriangle
    {
        /// <summary>
        /// 原始色度
        /// </summary>
        Original = 1,
        /// <summary>
        /// 目標色度
        /// </summary>
        Target = 2,
        /// <summary>
        /// Short aliases that carry the same values, 1 and 2.
        /// </summary>
        Ori = Original,
        Tar = Target
    }
}
