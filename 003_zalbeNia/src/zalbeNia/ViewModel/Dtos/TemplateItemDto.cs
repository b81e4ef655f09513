/*
 * List row for a local or cloud template: id, name, optional layout JSON and preview bytes. Only
 * IsSelect raises change notification, so set the other properties before the row is displayed.
 */
namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 模板列表项（本地/云端）
    /// </summary>
    public class TemplateItemDto : NotifyPropertyBase
    {
        private bool _isSelect;

        public string TemplateId { get; set; }
        public string TemplateName { get; set; }
        /// <summary>
        /// 云端模板的布局数据
        /// </summary>
        public string TemplateJson { get; set; }
        /// <summary>
        /// 预览图
        /// </summary>
        public byte[] Photo { get; set; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                OnPropertyChanged("IsSelect");
            }
        }
    }
}
