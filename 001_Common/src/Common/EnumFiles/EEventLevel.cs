namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 事件等級（同 ELogLevel）
	/// </summary>
	public enum EEventLevel
	{
        /// <summary>
        /// 錯誤
        /// </summary>
        Level_Err = ELogLevel.Error
    }
}
