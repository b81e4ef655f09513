/*
 * Builds a flat list of status rows for the current screen's modules and hubs, filtered by the
 * selected status tab. InitModuleList copies each module and each non-backup hub from the current
 * screen into the private moduleList. ChangeTab rebuilds the bound StatusList from that copy
 * whenever StatusTabIndex changes, so InitModuleList must run before a tab switch shows anything.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// Module状态列表VM
    /// </summary>
    public class ModuleStateVM : ViewModelBase
    {
        private int _stateTab;
        public int StatusTabIndex
        {
            get => _stateTab;
            set
            {
                // ChangeTab runs before the field is updated, so it receives the previous tab as
                // oldValue. Setting the same index again leaves the list untouched.
                ChangeTab(_stateTab, value);
                _stateTab = value;
                OnPropertyChanged("StatusTabIndex");
            }
        }
        private ObservableCollection<ModelStateItemVm> _statusList;
        public ObservableCollection<ModelStateItemVm> StatusList
        {
            get => _statusList;
            set
            {
                _statusList = value;
                OnPropertyChanged("StatusList");
            }
        }
        /// <summary>
        /// Holds the module and hub states taken by InitModuleList; ChangeTab filters this list and
        /// does not read the screen itself.
        /// </summary>
        private List<CzModuleState> moduleList;

        public ModuleStateVM()
        {
            StatusList = new ObservableCollection<ModelStateItemVm>();
            moduleList = new List<CzModuleState>();            
        }
        /// <summary>
        /// 初始化列表
        /// </summary>
        public void InitModuleList()
        {
            moduleList.Clear();
            // Both labels are looked up once and shared by every row of their kind.
            string module = ResourceHelper.GetString("Key_模块");
            string hub = ResourceHelper.GetString("Key_Hub");
            MagerScreen screen = MagerScreenManage.Instance.GetCurrentScreenInfo();
            foreach (var item in screen.ModuleInfoList)
            {

                moduleList.Add(new CzModuleState
                {
                    Position = item.Position,
                    Component = module,
                    Status = item.Status,
                    ErrorStatus = item.ErrorStatus,
                    WarnStatus = item.WarnStatus,
                    ErrorList = item.ErrorList,
                    WarnList = item.WarnList
                });
            }
            foreach (var item in screen.HubInfoList)
            {
                // Backup hubs are left out of the status list.
                if (item.IsBackup)
                {
                    continue;
                }
                moduleList.Add(new CzModuleState
                {
                    Component = hub,
                    Position = item.Position,
                    Status = item.HubStatus,
                    ErrorStatus = item.ErrorStatus,
                    WarnStatus = item.WarnStatus,
                    ErrorList = item.ErrorList,
                    WarnList = item.WarnList
                });
            }

            // Forces a rebuild for tab 1 even when StatusTabIndex is already 1, because the setter
            // skips ChangeTab when the old and new index match. Setting the property afterwards
            // raises the change notification.
            ChangeTab(0, 1);
            StatusTabIndex = 1;
            
        }

        /// <summary>
        /// 切换tab重置列表
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void ChangeTab(int oldValue, int newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }
            // The list is emptied before the new filter is applied, so rows never carry over
            // between tabs.
            StatusList.Clear();
            // For tabs other than 2 and 3, the tab index itself is the status value to match. For
            // example, tab 1 keeps only modules whose Status equals 1.
            List<int> statusList = new List<int> { newValue };
            // Tabs 2 and 3 share one filter: any of the five warning or error statuses.
            if (newValue == 2 || newValue == 3)
            {
                statusList.Clear();
                statusList.Add((int)EModuleStatus.ModuleWarn);
                statusList.Add((int)EModuleStatus.ModuleError);
                statusList.Add((int)EModuleStatus.ModuleWarnCanTest);
                statusList.Add((int)EModuleStatus.ModuleWarnCanDisplay);
                statusList.Add((int)EModuleStatus.ModuleErrorCanTest);
            }

            foreach (var item in moduleList.Where(e => statusList.Contains(e.Status)).ToList())
            {
                // Tab 2 adds one row per entry in WarnList and tab 3 one row per entry in
                // ErrorList, so a module with two warnings gives two rows on tab 2 and none if its
                // list is empty. Other tabs add one row per module.
                if (newValue == 2 || newValue == 3)
                {
                    if (newValue == 2)
                    {
                        foreach (var abitem in item.WarnList)
                        {
                            ModelStateItemVm vm = new ModelStateItemVm();
                            vm.LoadData(item, newValue, abitem);
                            StatusList.Add(vm);
                        }
                    }
                    if (newValue == 3)
                    {
                        foreach (var abitem in item.ErrorList)
                        {
                            ModelStateItemVm vm = new ModelStateItemVm();
                            vm.LoadData(item, newValue, abitem);
                            StatusList.Add(vm);
                        }
                    }
                }
                else
                {
                    ModelStateItemVm vm = new ModelStateItemVm();
                    vm.LoadData(item);
                    StatusList.Add(vm);
                }

            }

        }
    }
}
