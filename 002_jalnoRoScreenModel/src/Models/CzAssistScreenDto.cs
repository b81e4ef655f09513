namespace jalnoRo.ScreenModel.Models
{
    /// <summary>
    /// 辅显设备列表数据类
    /// </summary>
    public class CzAssistScreenDto
    {
        /// <summary>
        /// Kept as an opaque string; this class sets no format or uniqueness rule on it, and
        /// nothing here derives it from ScreenGuid.
        /// </summary>
        public string AppointId { get; set; }
        /// <summary>
        /// 辅显屏名称
        /// </summary>
        public string ScreenName { get; set; }
        /// <summary>
        /// 强返校验信息
        /// </summary>
        public string ScreenAddr { get; set; }
        /// <summary>
        /// 辅显屏标识符
        /// 辅显屏的标识符只可以进行数据查询，不可手动改动
        /// </summary>
        public string ScreenGuid { get; set; }
        /// <summary>
        /// 辅显屏状态
        /// 0离线 1连接中 2在线
        /// </summary>
        public int Status { get; set; }
    }
}
