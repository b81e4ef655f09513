namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 選單Icon類型
	/// </summary>
	public enum EMenuIconType
	{
        /// <summary>
        /// 無
        /// </summary>
        None = 0,
        /// <summary>
        /// 行事曆
        /// </summary>
        Calendar = 1,
        /// <summary>
        /// 儀表板
        /// </summary>
        Dashboard = 2,
        /// <summary>
        /// 編輯
        /// </summary>
        Edit = 3,
        /// <summary>
        /// 狀態正常
        /// </summary>
        Normal = 4,
        /// <summary>
        /// 狀態警告
        /// </summary>
        Warn = 5,
        /// <summary>
        /// 狀態異常
        /// </summary>
        Error = 6,
        /// <summary>
        /// 狀態離線
        /// </summary>
        Offline = 7,
        /// <summary>
        /// 使用者
        /// </summary>
        User = 8,
        /// <summary>
        /// Members 9–17 have no summary. None is 0, which is default(EMenuIconType).
        /// </summary>
        Home = 9,
        ForReps = 10,
        ForMaintain = 11,
        ForCheckServer = 12,
        /// <summary>
        /// The Menu_ values continue from 13, after the page icons.
        /// </summary>
        Menu_OperationOverview = 13,
        Menu_Check = 14,
        Menu_Report = 15,
        Menu_SettingSup = 16,
        Menu_PortMangement = 17
    }
}
