namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// Mager櫃體機種
	/// </summary>
	public enum EMagerModelType
    {
        /// <summary>
        /// 傳統機
        /// </summary>
        Tradition = 0,
        /// <summary>
        /// VP機
        /// </summary>
        VP = 1,
        /// <summary>
        /// PlusA機
        /// </summary>
        PlusA = 2,
        /// <summary>
        /// VMS機
        /// </summary>
        VMS = 3,
    }
}
