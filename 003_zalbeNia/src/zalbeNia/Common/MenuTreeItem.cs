/*
 * Tree-view node for a menu. MenuName, IsExpanded and IsSelected raise change notifications
 * through SetProperty, so bindings follow changes made in code. MenuId, MenuIcon and IsLeaf are
 * plain properties that do not notify. Child nodes live in MenuItems, which is created once and
 * cannot be replaced, so callers add and remove items in it.
 */
using jalnoRo.Common.EnumFiles;
using System.Collections.ObjectModel;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 菜单树节点
    /// </summary>
    public class MenuTreeItem : NotifyPropertyBase
    {
        /// <summary>
        /// 菜单ID
        /// </summary>
        public int MenuId { get; set; }

        private string _menuName;
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName
        {
            get => _menuName;
            set => SetProperty(ref _menuName, value);
        }

        /// <summary>
        /// 菜单图标
        /// </summary>
        public EMenuIconType MenuIcon { get; set; }

        /// <summary>
        /// 是否叶子节点
        /// </summary>
        public bool IsLeaf { get; set; }

        private bool _isExpanded;
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        private bool _isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 子菜单
        /// </summary>
        public ObservableCollection<MenuTreeItem> MenuItems { get; } = new ObservableCollection<MenuTreeItem>();
    }
}
