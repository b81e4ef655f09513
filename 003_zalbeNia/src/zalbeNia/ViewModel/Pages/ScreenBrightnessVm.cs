/*
 * Brightness page built on BrightSettingVM that adds an edit-mode flag.
 */
namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 亮度设置页（与亮度高级设置弹窗共用BrightSettingVM的逻辑）
    /// </summary>
    public class ScreenBrightnessVm : BrightSettingVM
    {
        public ScreenBrightnessVm()
        {
            // The base options load once here. The new InitOptions below hides the base method, so
            // calls through a ScreenBrightnessVm reference only refresh brightness, while calls
            // through a BrightSettingVM reference still reach the base version.
            base.InitOptions();
        }

        private bool _isEdit;

        /// <summary>
        /// 是否为编辑模式
        /// </summary>
        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        /// <summary>
        /// 亮度选项只加载一次，之后每次进入页面只刷新当前亮度配置
        /// </summary>
        public new void InitOptions()
        {
            RefreshBrightness();
        }

        /// <summary>
        /// 切换编辑模式
        /// </summary>
        public void ChangeEdit()
        {
            IsEdit = !IsEdit;
        }
    }
}
