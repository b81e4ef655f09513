using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 下拉框绑定项（即 CmbBindingDto：DisplayName、OptionValue、IsChosed）
    /// </summary>
    public class CmbBindingModel : CmbBindingDto
    {
    }
}
