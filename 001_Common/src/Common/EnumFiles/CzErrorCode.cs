namespace jalnoRo.Common
{
	/// <summary>
	/// 遠程協助呼叫的錯誤（同 EErrorCode 值）
	/// </summary>
	public enum CzErrorCode
	{
        /// <summary>
        /// 發生例外
        /// </summary>
        ErrorException = EnumFiles.EErrorCode.Exception,
        /// <summary>
        /// 網路請求失敗
        /// </summary>
        NetWorkException = EnumFiles.EErrorCode.CommunicateFail,
        /// <summary>
        /// 伺服器無法連線
        /// </summary>
        ServerNetInaccessible = EnumFiles.EErrorCode.KNpsServiceDown,
        /// <summary>
        /// 無可用服務
        /// </summary>
        ServicesUnAvailabl = EnumFiles.EErrorCode.NO_CAN_USE_REMOTE_SERVER,
        /// <summary>
        /// 上傳失敗
        /// </summary>
        UploadRequestFail = EnumFiles.EErrorCode.FileUpLoadFail
    }
}
