/*
 * Pairs an error description with its suggested handling for display.
 */
namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 异常描述及处理建议
    /// </summary>
    public class SuggestItemDto
    {
        public string ErrorDesc { get; set; }
        public string Suggest { get; set; }
    }
}
