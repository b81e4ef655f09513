namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 錯誤Code類別
	/// </summary>
	public enum EErrorCode
	{
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 未知的錯誤
        /// </summary>
        Default = 1,
        /// <summary>
        /// 發生例外
        /// </summary>
        Exception = 2,
        /// <summary>
        /// 失敗
        /// </summary>
        Failure = 3,
        /// <summary>
        /// 資料不存在
        /// </summary>
        DataNotExists = 4,
        /// <summary>
        /// 參數格式不正確
        /// </summary>
        ArgFormatErr = 5,
        /// <summary>
        /// 輸入參數不正確
        /// </summary>
        InputError = 6,
        /// <summary>
        /// 通訊失敗
        /// </summary>
        CommunicateFail = 7,
        /// <summary>
        /// 升級檔錯誤
        /// </summary>
        UpdaterError=8,
        /// <summary>
        /// 無圖片
        /// </summary>
        NoPicture = 9,
        /// <summary>
        /// 查無資料
        /// </summary>
        NoData = 10,
        /// <summary>
        /// 讀取檔案格式錯誤
        /// </summary>
        ReadFormatFail = 11,
        /// <summary>
        /// 帳號失敗
        /// </summary>
        AccountFail = 12,
        /// <summary>
        /// TOKEN失效
        /// </summary>
        TokenInvalid = 13,
        /// <summary>
        /// 密碼不吻合
        /// </summary>
        PasswordNotMatch = 14,
        /// <summary>
        /// 調用雪花ID重複
        /// </summary>
        KDuplicate = 15,
        /// <summary>
        /// 登入失敗
        /// </summary>
        KLoginFail = 16,
        /// <summary>
        /// 電子卡不可用
        /// </summary>
        KNotAvailabe = 17,
        /// <summary>
        /// 密碼不正確
        /// </summary>
        PasswordInvalid = 18,
        /// <summary>
        /// 系統繁忙
        /// </summary>
        KSystemBusy = 19,
        /// <summary>
        /// 已超過可支援上限
        /// </summary>
        ExceedLimit = 20,
        /// <summary>
        /// 檔案不可用
        /// </summary>
        KFileNotAvailabe = 21,
        /// <summary>
        /// 雲端資料異常
        /// </summary>
        KNpsDataError = 22,
        /// <summary>
        /// 雲端服務中斷
        /// </summary>
        KNpsServiceDown = 23,
        /// <summary>
        /// 遠距协助已達上限
        /// </summary>
        KRemoteAssistLimit = 24,
        /// <summary>
        /// 密碼規則錯誤
        /// </summary>
        PasswordRuleFail = 25,
        /// <summary>
        /// 版本不使用排列表
        /// </summary>
        LayoutNotExists = 26,
        /// <summary>
        /// 社交功能尚未申請
        /// </summary>
        NoSocials = 27,
        /// <summary>
        /// 登入失敗
        /// </summary>
        KRaLoginFail = 28
    }
}
