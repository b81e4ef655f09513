/*
 * Defines the program's result codes. 0 is success, 1 through 39 are the other base codes, and 255
 * is the only higher value. Every later name is an alias that reuses one of those values, so two
 * names from the same group compare equal. A switch statement may list only one name per value.
 * Turning a value back into text yields a single name, which the runtime picks from its
 * duplicates, so logs and GetDescription may show an alias instead of the base name.
 */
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
        KRaLoginFail = 28,
        /// <summary>
        /// 使用者取消
        /// </summary>
        TaskCancelByUser = 29,
        /// <summary>
        /// These four names all equal TaskCancelByUser, so a check against any of them matches the
        /// value 29.
        /// </summary>
        EC_Cancel = TaskCancelByUser,
        用户取消操作 = TaskCancelByUser,
        cancelConnect = TaskCancelByUser,
        CancelGetComponentStateCode = TaskCancelByUser,
        /// <summary>
        /// 檔案上傳失敗
        /// </summary>
        FileUpLoadFail = 30,
        /// <summary>
        /// UploadFailed and FileUpLoadFail are both 30.
        /// </summary>
        UploadFailed = FileUpLoadFail,
        /// <summary>
        /// 檔案複製失敗
        /// </summary>
        CzErr_FileCopy = 31,
        /// <summary>
        /// Equals CzErr_FileCopy, value 31.
        /// </summary>
        TileServerFileCopyFailed = CzErr_FileCopy,
        /// <summary>
        /// 未選擇
        /// </summary>
        CzErr_NoSelect = 32,
        /// <summary>
        /// These four names, including SelectionError, all equal CzErr_NoSelect, value 32.
        /// </summary>
        ModuleSelectError = CzErr_NoSelect,
        NotSelectObject = CzErr_NoSelect,
        DataGridNoItemSelectCode = CzErr_NoSelect,
        SelectionError = CzErr_NoSelect,
        /// <summary>
        /// 檔案打包失敗
        /// </summary>
        CzErr_ZipFile = 33,
        /// <summary>
        /// Both names equal CzErr_ZipFile, value 33.
        /// </summary>
        ModuleFileTarError = CzErr_ZipFile,
        FAILED_WORKPLACE_ERROR = CzErr_ZipFile,
        /// <summary>
        /// 未能執行（無可操作的項目）
        /// </summary>
        FAILED_LOGIN_TIMEOUT_DO = 34,
        /// <summary>
        /// 等待逾時
        /// </summary>
        DO_WHILE_TIMEOUT_ERR = 35,
        /// <summary>
        /// 無可用的遠端服務
        /// </summary>
        NO_CAN_USE_REMOTE_SERVER = 36,
        /// <summary>
        /// Equals NO_CAN_USE_REMOTE_SERVER, value 36.
        /// </summary>
        AssistServiceAllOffLine = NO_CAN_USE_REMOTE_SERVER,
        /// <summary>
        /// 專案與屏幕不符
        /// </summary>
        PROJECT_NOT_MATCH = 37,
        /// <summary>
        /// 等待伺服器資料
        /// </summary>
        WAIT_SERVER_DATA = 38,
        /// <summary>
        /// 設備已鎖定
        /// </summary>
        DEV_LOCK_ED = 39,
        /// <summary>
        /// 設備回傳的Key失效（原始碼255，JalnoRoHttpCode.KTokenInvalidate）
        /// </summary>
        First = 255,
        /// <summary>
        /// OtherError shares 255 with First. Values 40 through 254 have no name, so Enum.IsDefined
        /// is false for them, though a cast can still produce such a value.
        /// </summary>
        OtherError = First,
        // 成功（各處的名稱；設備原始碼0）
        Succ = Success,
        /// <summary>
        /// Success is 0, which is also default(EErrorCode). An unassigned field, or a cast from 0,
        /// therefore reads as success under any of these names.
        /// </summary>
        Ok = Success,
        OK = Success,
        EC_OK = Success,
        ConfirmSuccess = Success,
        成功 = Success,
        ERROR_SUCCESS = Success,
        jalnoro_sys_success = Success,
        /// <summary>
        /// C00000000 is 0, but the next name, C00000006, is 6 (InputError) even though it sits in
        /// this group.
        /// </summary>
        C00000000 = Success,
        C00000006 = InputError,
        SUCCESS = Success,
        EErrorCode_NONE = Success,
        NoError = Success,
        NotError = Success,
        ErrorSuccess = Success,
        /// <summary>
        /// NULL, None, none and NONE are separate identifiers because C# names are case-sensitive.
        /// All four are 0, so Enum.Parse lands on success whichever casing it is given.
        /// </summary>
        NULL = Success,
        None = Success,
        none = Success,
        NONE = Success,
        success = Success,
        Sys_Success = Success,
        CMERR_None = Success,
        // 未知的錯誤
        UNKNOWN_ERROR = Default,
        /// <summary>
        /// Unknown is 1 (Default), while UnknownError and UnknowError below are 2 (Exception).
        /// </summary>
        Unknown = Default,
        // 發生例外
        未知异常 = Exception,
        /// <summary>
        /// This group is value 2 and includes EC_Error, ExceptionError, LocalError and SystemError.
        /// </summary>
        UnknowError = Exception,
        UnknownError = Exception,
        UnknownMagerError = Exception,
        MagerRamsIdWrong = Exception,
        OtherException = Exception,
        ConfigMagerHttpFail = Exception,
        jalnoro_sys_error_exception = Exception,
        ProgramError = Exception,
        EC_Error = Exception,
        ExceptionError = Exception,
        errorException = Exception,
        EErrorCode_ThrowException = Exception,
        LocalException = Exception,
        LocalError = Exception,
        Comm_LocalErr = Exception,
        SystemError = Exception,
        // 失敗
        Fail = Failure,
        /// <summary>
        /// This group is Failure, value 3. A switch on EErrorCode allows only one case label per
        /// value, so at most one name from this group can appear in it.
        /// </summary>
        Failed = Failure,
        ConfirmError = Failure,
        处理失败 = Failure,
        RequestFail = Failure,
        RequestError = Failure,
        OtherFailed = Failure,
        RetryRequest = Failure,
        OpfailScreenDevCmd = Failure,
        OpfailDevtelUpgrade = Failure,
        GenericFailure = Failure,
        ErrorFailed = Failure,
        jalnoro_sys_error_fail = Failure,
        CMERR_Common = Failure,
        /// <summary>
        /// Error here is 3 (Failure), not 2 like EC_Error above; RemoteScreenError and modbus are
        /// also 3.
        /// </summary>
        Error = Failure,
        RemoteScreenError = Failure,
        modbus = Failure,
        // 資料不存在
        没有找到上传的文件 = DataNotExists,
        /// <summary>
        /// DataNotExists is 4, separate from NoData (10) further down, so a check for one does not
        /// catch the other.
        /// </summary>
        jalnoro_sys_error_not_find = DataNotExists,
        ProjectRscNoExistError = DataNotExists,
        // 回傳資料格式不正確
        NetworkDataSerializExcept = ArgFormatErr,
        /// <summary>
        /// Parsing and format failures below all share 5, ArgFormatErr.
        /// </summary>
        ResultSerializerFail = ArgFormatErr,
        HttpResultTransferError = ArgFormatErr,
        JsonInvalide = ArgFormatErr,
        DeserializationFail = ArgFormatErr,
        ParseResponseFail = ArgFormatErr,
        DataError = ArgFormatErr,
        EC_NOT_TYPE = ArgFormatErr,
        DataFormatError = ArgFormatErr,
        ServerClientJsonFormatErr = ArgFormatErr,
        // 輸入參數不正確
        InvalidParam = InputError,
        /// <summary>
        /// These names are InputError, value 6, the same value C00000006 carries.
        /// </summary>
        InputParamError = InputError,
        ErrParams = InputError,
        ParamsInvalid = InputError,
        Error_FormDataInvalid = InputError,
        FAILED_LOGIN_INPUT_INVALID = InputError,
        CzErr_InputIsNull = InputError,
        INPUT_REQIRED = InputError,
        errorNotEnoughData = InputError,
        emptyTelephone = InputError,
        MagerIpIsEmpty = InputError,
        LduIpError = InputError,
        // 通訊失敗（HTTP請求未成功）
        NetworkOperationFailed = CommunicateFail,
        /// <summary>
        /// CommunicateFail is 7. Timeout and EventProcessTimeout land here, not on
        /// DO_WHILE_TIMEOUT_ERR (35).
        /// </summary>
        NetworkError = CommunicateFail,
        EC_Connect_Error = CommunicateFail,
        EC_Send_Error = CommunicateFail,
        LoseConnection = CommunicateFail,
        EventProcessTimeout = CommunicateFail,
        ConnectFail = CommunicateFail,
        ConnectionFail = CommunicateFail,
        无法连接到屏幕 = CommunicateFail,
        连接超时 = CommunicateFail,
        Timeout = CommunicateFail,
        HttpReqError = CommunicateFail,
        UrlFail = CommunicateFail,
        NetError = CommunicateFail,
        RequestApiFailed = CommunicateFail,
        HttpIoFailed = CommunicateFail,
        HTTP_TORN_DOWN = CommunicateFail,
        errorDoConnect = CommunicateFail,
        // 查無資料（含找不到屏幕）
        NoScreen = NoData,
        /// <summary>
        /// These are NoData, value 10, including CollectionIsEmpty and FetchDataEmpty.
        /// </summary>
        NotFoundSign = NoData,
        NoMatchSign = NoData,
        MagerRamsIdIllegal = NoData,
        KeyNotExistInCache = NoData,
        InvalidScreenSetting = NoData,
        EC_NOT_FIND = NoData,
        ScreenNotExistError = NoData,
        MagerRamsResultEmpty = NoData,
        ERROR_NO_SETUP_INFO = NoData,
        SignNotFind = NoData,
        HasNoScreen = NoData,
        EErrorCode_NotSignScreen = NoData,
        CollectionIsEmpty = NoData,
        DataNotAvailable = NoData,
        ExHistoryFileNoData = NoData,
        FetchDataEmpty = NoData,
        FAILED_NO_DATA = NoData,
        NoBackupFile = NoData,
        emptyScreenInfo = NoData,
        noUserEngineer = NoData,
        // 讀取檔案格式錯誤
        FILE_BROKEN = ReadFormatFail,
        /// <summary>
        /// Both equal ReadFormatFail, value 11.
        /// </summary>
        ReadJsonFileErr = ReadFormatFail,
        // 帳號失敗（取不到Key／登入失敗）
        DtvRequestIllegal = AccountFail,
        /// <summary>
        /// AccountFail is 12. Token problems map to TokenInvalid (13) in the next group, so the two
        /// are told apart by value.
        /// </summary>
        AuthFail = AccountFail,
        AuthError = AccountFail,
        AuthGetFail = AccountFail,
        AuthenticationFailed = AccountFail,
        HTTPAuthError = AccountFail,
        HttpTokenError = AccountFail,
        EC_NO_AUTH = AccountFail,
        无法登录屏幕 = AccountFail,
        AccountOrPasswordInvalid = AccountFail,
        ACC_NOT_MATCH = AccountFail,
        CloudNoAuth = AccountFail,
        // TOKEN失效（ParseReposoneContent 對設備255回傳的值）
        EC_AUTHERR = TokenInvalid,
        /// <summary>
        /// All names in this group are 13.
        /// </summary>
        TokenInvalide = TokenInvalid,
        UserHasLoggedOutOrExpired = TokenInvalid,
        MagerRamsTokenInvalid = TokenInvalid,
        TokenExpired = TokenInvalid,
        未授权 = TokenInvalid,
        TokenerrorOrTimeout = TokenInvalid,
        Unauthorized = TokenInvalid,
        NeedAuth = TokenInvalid,
        HttpTokenExpired = TokenInvalid,
        CloudTokenInvalid = TokenInvalid,
        // 密碼不吻合
        errorPasswordDifferent = PasswordNotMatch,
        // 已存在
        jalnoro_sys_error_already_exist = KDuplicate,
        /// <summary>
        /// LduExist equals KDuplicate, value 15.
        /// </summary>
        LduExist = KDuplicate,
        // 系統繁忙
        SYSTEM_BUSY = KSystemBusy,
        /// <summary>
        /// Both equal KSystemBusy, value 19.
        /// </summary>
        Comm_ScreenBusy = KSystemBusy,
        // 密碼規則錯誤
        errorPasswordStandardIncorrect = PasswordRuleFail,
        // 遠端協助登入失敗
        EC_NOT_ASSIST = KRaLoginFail
    }
}
