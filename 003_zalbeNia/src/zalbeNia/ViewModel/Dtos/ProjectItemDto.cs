/*
 * List row for a locally stored project. The values are copied from a JalnoRoProject at
 * construction, so later changes to the project do not reach the row. IsSelected is the only
 * property with change notification.
 */
using jalnoRo.ScreenModel.Models;

namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 本地工程列表项
    /// </summary>
    public class ProjectItemDto : NotifyPropertyBase
    {
        private bool _isSelected;

        /// <summary>
        /// project must not be null; the Base64 preview is copied unchanged from PreviewData into
        /// PrevieweData.
        /// </summary>
        public ProjectItemDto(JalnoRoProject project)
        {
            Id = project.Id;
            Name = project.ProjectName;
            DeviceIp = project.DeviceIp;
            TemplateName = project.TemplateName;
            PrevieweData = project.PreviewData;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string DeviceIp { get; set; }
        public string TemplateName { get; set; }
        /// <summary>
        /// 预览图（Base64）
        /// </summary>
        public string PrevieweData { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
