using System.ComponentModel;

namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 歷程事件等級
	/// </summary>
	public enum ELogLevel
    {
        /// <summary>
        /// 警示
        /// </summary>
        [Description("Warn")]
        Warn = 2,
        /// <summary>
        /// 錯誤
        /// </summary>
        [Description("Error")]
        Error = 3,
        /// <summary>
        /// 正常
        /// </summary>
        [Description("Normal")]
        Normal = 1,
        /// <summary>
        /// Info shares 1 with Normal and repeats its Description, so GetDescription returns
        /// "Normal" for either name.
        /// </summary>
        [Description("Normal")]
        Info = Normal
    }
}
