using System.ComponentModel;

namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 歷程事件狀態
	/// </summary>
	public enum ELogStatus
	{
        /// <summary>
        /// 進行中
        /// </summary>
        [Description("onGoing")]
        OnGoing = 1,
        /// <summary>
        /// 已結束
        /// </summary>
        [Description("alreadyEnd")]
        Finish = 2,
    }
}
