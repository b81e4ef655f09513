namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 訊息Code
	/// </summary>
	public enum EMessageCode
	{
        /// <summary>
        /// 訊息
        /// </summary>
        Info = 0,
        /// <summary>
        /// 錯誤
        /// </summary>
        Error = 1,
        /// <summary>
        /// 確認
        /// </summary>
        Confirm = 2,
        /// <summary>
        /// 權限不足
        /// </summary>
        MsgText_1001 = 1001,
        /// <summary>
        /// 操作錯誤，請聯繫管理員
        /// </summary>
        MsgText_1002 = 1002,
        /// <summary>
        /// 確認是否繼續下一步動作?
        /// </summary>
        MsgText_1003 = 1003,
        /// <summary>
        /// 請輸入正確的{0}:{1}
        /// </summary>
        MsgText_1004 = 1004,
        /// <summary>
        /// 請先登出
        /// </summary>
        MsgText_1005 = 1005,
        /// <summary>
        /// 登出系統?
        /// </summary>
        MsgText_1006 = 1006,
        /// <summary>
        /// 中斷連線?
        /// </summary>
        MsgText_1007 = 1007,
        /// <summary>
        /// '{0}'找不到硬體資源
        /// </summary>
        MsgText_1008 = 1008,
        /// <summary>
        /// 輸入的字數超過{0}個字元
        /// </summary>
        MsgText_1009 = 1009,
        /// <summary>
        /// 通訊失敗
        /// </summary>
        MsgText_1010 = 1010,
        /// <summary>
        /// {0}
        /// </summary>
        MsgText_1011 = 1011,
        /// <summary>
        /// 儲存成功
        /// </summary>
        MsgText_1012 = 1012,
        /// <summary>
        /// 選擇的亮度值與GammaRef不符，可能會導致畫面更爲亮暗，是否繼續設置?
        /// </summary>
        MsgText_1013 = 1013,
        /// <summary>
        /// 先關閉開關。
        /// </summary>
        MsgText_1014 = 1014,
        /// <summary>
        /// SFTP和FTP連線模式下，不可同時開啟。
        /// </summary>
        MsgText_1015 = 1015,
        /// <summary>
        /// Link_Name欄位，最多輸入{0}字元。
        /// </summary>
        MsgText_1016 = 1016,
        /// <summary>
        /// 輸入的項目超過國界
        /// </summary>
        MsgText_1017 = 1017,
        /// <summary>
        /// 22 and 23 lie outside the 1001-and-up text codes.
        /// </summary>
        EMessageCode_22 = 22,
        EMessageCode_23 = 23,
        /// <summary>
        /// Codes 1018–1042 follow the alphabetical order of their names. Inserting a new name in
        /// order would mean renumbering every later code, whereas appending after 1042 does not.
        /// </summary>
        ARE_U_SURE = 1018,
        /// <summary>
        /// The 4030 in the name is not its value; the value is 1019, shared with M0006.
        /// </summary>
        Code_4030_修改成功 = 1019,
        M0006 = Code_4030_修改成功,
        DataNoStoreConfirm = 1020,
        DeleteLdu = 1021,
        DisConnectConfirm = 1022,
        EMessageCode_CheckUpdataNow = 1023,
        EMessageCode_LastUpdate = 1024,
        EMessageCode_NewScreen = 1025,
        EMessageCode_SeriverSlow = 1026,
        EMessageCode_Success = 1027,
        ExitWithoutClone = 1028,
        FinishConnectConfirm = 1029,
        InfoClearLogs = 1030,
        Info_SETTING_SUCCESS = 1031,
        IsDelProject = 1032,
        ModifyQuestion = 1033,
        ModuleCorrectSuccess = 1034,
        ModuleRebootSuccess = 1035,
        NewProjectSuccess = 1036,
        OPERATED_SUCCESSFULLY = 1037,
        OperationSuccess = 1038,
        RebootSuccess = 1039,
        /// <summary>
        /// SUCCESS (1040) and Success (1041) are distinct codes here, unlike in EErrorCode, where
        /// such names all alias 0.
        /// </summary>
        SUCCESS = 1040,
        Success = 1041,
        SureToDelete = 1042
    }
}
