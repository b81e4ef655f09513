/*
 * A group in the multi-screen operation tree. It has a name that notifies bindings when it changes
 * and a collection of the group's screens, which is created empty with the object so screens can
 * be added at once.
 */
using System.Collections.ObjectModel;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 多屏操作：一个屏幕分组及其下的屏幕模块树
    /// </summary>
    public class MultiScreenModuleVm : NotifyPropertyBase
    {
        private string _nodeName;

        /// <summary>
        /// 分组名称
        /// </summary>
        public string NodeName
        {
            get { return _nodeName; }
            set { _nodeName = value; OnPropertyChanged("NodeName"); }
        }

        /// <summary>
        /// 分组下的屏幕
        /// </summary>
        public ObservableCollection<ScreenModuleVm> SignList { get; set; } = new ObservableCollection<ScreenModuleVm>();
    }
}
