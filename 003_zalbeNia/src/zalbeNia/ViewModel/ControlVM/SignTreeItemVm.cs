/*
 * A node of the selectable screen tree, used both as a group and as a leaf screen. Only the four
 * state flags raise change notifications, so the other properties are expected to be set before
 * the node is displayed.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    using System.Collections.Generic;
    public class SignTreeItemVm : NotifyPropertyBase
    {
        /// <summary>
        /// Nullable to allow a third, indeterminate state, and readers in this code treat null as
        /// unchecked.
        /// </summary>
        private bool? _isChecked;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private bool _isEnable;
        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; OnPropertyChanged("IsEnable"); }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public List<SignTreeItemVm> Children { get; set; }
        public string NodeName { get; set; }
        public int Id { get; set; }
        public bool IsLeaf { get; set; }
        public int Status { get; set; }
        public string StatusStr { get; set; }
        /// <summary>
        /// Nodes start enabled with an empty child list, so callers disable them and add children
        /// explicitly.
        /// </summary>
        public SignTreeItemVm()
        {
            IsEnable = true;
            Children = new List<SignTreeItemVm>();
        }
    }
}
