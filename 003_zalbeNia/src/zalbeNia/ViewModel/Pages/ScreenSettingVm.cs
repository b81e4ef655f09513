/*
 * Screen setting page model that owns one canvas view model, created together with the page.
 */
namespace zalbeNia
{
    /// <summary>
    /// 屏幕设置画布
    /// </summary>
    public class ScreenSettingVm : ViewModelBase
    {
        public CanvasVm CanvasVm { get; set; } = new CanvasVm();
    }
}
