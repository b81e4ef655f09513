namespace jalnoRo.Common
{
	/// <summary>
	/// 遠程協助服務回傳碼
	/// </summary>
	public enum CzMsgCode
	{
        /// <summary>
        /// 成功
        /// </summary>
        CodeOk = 0
    }
}
