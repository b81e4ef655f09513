/*
 * Carries one maintenance request for a single screen: its id and name, HTTP address and port, the
 * operation kind, and an untyped parameter that receivers must cast.
 */
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 多屏维护请求：目标屏幕、操作类型和操作参数
    /// </summary>
    public class ScreenMaintainReqDto
    {
        public int ScreenId { get; set; }
        public string ScreenName { get; set; }
        public string HttpIp { get; set; }
        public int HttpPort { get; set; }
        public EProcessType OperType { get; set; }
        /// <summary>
        /// 操作参数（升级参数、预警配置、规则配置等）
        /// </summary>
        public object RequestParam { get; set; }
    }
}
