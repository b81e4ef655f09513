namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 設備原始回傳碼
	/// </summary>
	public enum ECommError
	{
        /// <summary>
        /// 成功
        /// </summary>
        成功 = 0,
        /// <summary>
        /// Key失效
        /// </summary>
        令牌失效 = 255
    }
}
