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
        /// <summary>
        /// 模組排列方式
        /// </summary>
        MODULE_LINE = 4,
        /// <summary>
        /// Arrangement values 4–7 share this enum with the machine types 0–3, so one field cannot
        /// hold both at once.
        /// </summary>
        MODULE_VH = 5,
        MODULE_L = 6,
        CIRCLE = 7
    }
}
