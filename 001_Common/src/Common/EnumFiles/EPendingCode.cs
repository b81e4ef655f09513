/*
 * Numbers waiting states from 0 to 10. Loading, at 0, is also default(EPendingCode), so an unset
 * value reads as Loading.
 */
namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 處理中狀態類別
	/// </summary>
	public enum EPendingCode
    {
        /// <summary>
        /// 讀取中
        /// </summary>
        Loading = 0,
        /// <summary>
        /// 匯出中
        /// </summary>
        Exporting = 1,
        EPendingCode_Loading = Loading,
        Setting = 2,
        Querying = 3,
        InThread = 4,
        LoadingTemplate = 5,
        ModuleCorrecting = 6,
        ModuleRebooting = 7,
        Canceling = 8,
        ScheduleWaiting = 9,
        Wait = 10,
        /// <summary>
        /// EBePatient and Wait are both 10.
        /// </summary>
        EBePatient = Wait
    }
}
