namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 亮度设置页（与亮度高级设置弹窗共用BrightSettingVM的逻辑）
    /// </summary>
    public class ScreenBrightnessVm : BrightSettingVM
    {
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
        /// 切换编辑模式
        /// </summary>
        public void ChangeEdit()
        {
            IsEdit = !IsEdit;
        }
    }
}
