/*
 * Data for a popup check-box tree. TreeData raises a change when it is replaced, while
 * SelectedNodeList and IsTile are plain properties. The constructor starts both collections empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 弹出的树的元素
    /// </summary>
    public class PopupTreeVm:NotifyPropertyBase
    {
        private ObservableCollection<CheckBoxTreeVm> _treeData;
        /// <summary>
        /// 树形控件数据源
        /// </summary>
        public ObservableCollection<CheckBoxTreeVm> TreeData
        {
            get { return _treeData; }
            set { _treeData = value; OnPropertyChanged("TreeData"); }
        }

        /// <summary>
        /// Replacing this list or changing its contents raises no change notification.
        /// </summary>
        public List<CmbBindingModel> SelectedNodeList { get; set; }

        /// <summary>
        /// 默认是贴图区域不空，如果空则设置，Is设置 不需要Tile
        /// </summary>
        public bool IsTile { get; set; }

        public PopupTreeVm()
        {
            TreeData = new ObservableCollection<CheckBoxTreeVm>();
            SelectedNodeList = new List<CmbBindingModel>();
        }
    }
}
