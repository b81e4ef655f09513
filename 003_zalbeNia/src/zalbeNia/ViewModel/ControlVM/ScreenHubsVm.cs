/*
 * Visibility and redraw flags for the list of hub boxes drawn over the whole screen.
 */
using System.Collections.Generic;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 整个屏幕的所有箱体的绘制
    /// </summary>
    public class ScreenHubsVm:NotifyPropertyBase
    {
        private bool _isVisible;
        private bool _redrawBox;

        /// <summary>
        /// 箱体列表
        /// </summary>
        public List<PortBoxVm> HubList { get; set; }

        /// <summary>
        /// 可视化属性
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                // Showing sets RedrawBox true and hiding sets it false. That change is raised
                // before the IsVisible change.
                this.RedrawBox = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool RedrawBox
        {
            get => _redrawBox;
            set
            {
                _redrawBox = value;
                OnPropertyChanged("RedrawBox");
            }
        }
    }
}
