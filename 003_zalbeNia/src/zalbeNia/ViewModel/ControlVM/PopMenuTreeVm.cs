/*
 * Builds a fixed two-level navigation menu whose names come from resource keys. The constructor
 * creates TreeData and fills it at once. InitTreeMenu can be called again to rebuild the same
 * entries in the same collection object. MenuSelItem and SignKey are plain properties with no
 * change notification, kept for callers to set.
 */
using System.Text;
using System.Collections.ObjectModel;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 位置菜单树
    /// </summary>
    public class PopMenuTreeVm: NotifyPropertyBase
    {
        private ObservableCollection<MenuTreeItem> _treeData;

        /// <summary>
        /// 菜单树的数据
        /// </summary>
        public ObservableCollection<MenuTreeItem> TreeData
        {
            get => _treeData;
            set { _treeData = value;OnPropertyChanged("TreeData"); }
        }

        /// <summary>
        /// 当前选中的菜单
        /// </summary>
        public MenuTreeItem MenuSelItem { get; set; }

        /// <summary>
        /// 当前菜单树的标志
        /// </summary>
        public string SignKey { get; set; }

        /// <summary>
        /// TreeData must exist before InitTreeMenu runs, because InitTreeMenu clears and adds to it
        /// rather than creating it.
        /// </summary>
        public PopMenuTreeVm()
        {
            TreeData = new ObservableCollection<MenuTreeItem>();
            InitTreeMenu();
        }

        /// <summary>
        /// Clears the collection and adds six top-level entries in order: a leaf with id 1011, four
        /// groups with ids 1020, 1030, 1040 and 1050 that hold their children, and a leaf with id
        /// 1061. Names are read from resources on every call.
        /// </summary>
        public void InitTreeMenu()
        {
            TreeData.Clear();
            MenuTreeItem item1 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Home,
                MenuId = 1011,
                MenuName = Common.ResourceHelper.GetString("Menu_OverView"),
            };
            TreeData.Add(item1);

            // Group entries are not leaves and start expanded. Their children are added to
            // MenuItems before the group goes into TreeData.
            MenuTreeItem parentItem2 = new MenuTreeItem()
            {
                IsLeaf = false,
                MenuIcon = EMenuIconType.ForCheckServer,
                MenuId = 1020,
                IsExpanded = true,
                MenuName = Common.ResourceHelper.GetString("Menu_Check"),
            };
            // Child ids follow their group's id, so 1020 holds 1021 and 1022.
            MenuTreeItem item21 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1021,
                MenuName = Common.ResourceHelper.GetString("Menu_Report"),
            };
            parentItem2.MenuItems.Add(item21);
            MenuTreeItem item22 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1022,
                MenuName = Common.ResourceHelper.GetString("Menu_AlarmLog"),
            };
            parentItem2.MenuItems.Add(item22);
            TreeData.Add(parentItem2);

            MenuTreeItem parentItem3 = new MenuTreeItem()
            {
                IsLeaf = false,
                MenuIcon = EMenuIconType.ForCheckServer,
                IsExpanded = true,
                MenuId = 1030,
                MenuName = Common.ResourceHelper.GetString("Menu_Maintainence"),
            };
            MenuTreeItem item31 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1031,
                MenuName = Common.ResourceHelper.GetString("Menu_Configuration"),
            };
            parentItem3.MenuItems.Add(item31);
            MenuTreeItem item32 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1032,
                MenuName = Common.ResourceHelper.GetString("Menu_Components"),
            };
            parentItem3.MenuItems.Add(item32);
            TreeData.Add(parentItem3);

            // The children of this group use ids 1042, 1043 and 1044. There is no 1041.
            MenuTreeItem parentItem4 = new MenuTreeItem()
            {
                IsLeaf = false,
                IsExpanded = true,
                MenuIcon = EMenuIconType.ForMaintain,
                MenuId = 1040,
                MenuName = Common.ResourceHelper.GetString("Menu_Setting"),
            };
            MenuTreeItem item41 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1042,
                MenuName = Common.ResourceHelper.GetString("Menu_WarningSetting"),
            };
            parentItem4.MenuItems.Add(item41);
            MenuTreeItem item42 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1043,
                MenuName = Common.ResourceHelper.GetString("Menu_AdvanceSetting"),
            };
            parentItem4.MenuItems.Add(item42);
            MenuTreeItem item43 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1044,
                MenuName = Common.ResourceHelper.GetString("Menu_SystemSetting"),
            };
            parentItem4.MenuItems.Add(item43);
            TreeData.Add(parentItem4);

            // This group uses the same icon as 1040 and holds ids 1051 and 1052.
            MenuTreeItem parentItem5 = new MenuTreeItem()
            {
                IsLeaf = false,
                IsExpanded = true,
                MenuIcon = EMenuIconType.ForMaintain,
                MenuId = 1050,
                MenuName = Common.ResourceHelper.GetString("Menu_Construction"),
            };
            MenuTreeItem item51 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1051,
                MenuName = Common.ResourceHelper.GetString("Menu_Drawings"),
            };
            parentItem5.MenuItems.Add(item51);
            MenuTreeItem item52 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForReps,
                MenuId = 1052,
                MenuName = Common.ResourceHelper.GetString("Menu_Instructions"),
            };
            parentItem5.MenuItems.Add(item52);
            TreeData.Add(parentItem5);


            // The last top-level entry is a leaf, like the first.
            MenuTreeItem item6 = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.ForMaintain,
                MenuId = 1061, 
                MenuName = Common.ResourceHelper.GetString("Menu_OperationLog"),
            };
            TreeData.Add(item6);
        }
    }
}
