/*
 * Builds a check-box tree of ports with their modules or hubs, used to pick targets in a
 * batch-operation popup. GetModuleTree first looks up the screen whose id equals SignId in the
 * shared remote screen list. It then fetches that screen's layout over HTTP and turns non-backup
 * LDU ports into level-1 nodes. OperType decides whether the level-2 leaves are modules or hubs.
 * NoData stays true until a call reaches the end of tree building.
 */
using zalbeNia.UserControls.Components;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 使用在批量操作弹出窗口用于加载模组树
    /// </summary>
    public class ScreenModuleVm: NotifyPropertyBase
    {
        private bool _noDdata;
        private ObservableCollection<CheckBoxTreeVm> _moduleList;

        /// <summary>
        /// 屏幕名称
        /// </summary>
        public string SignName { get; set; }

        /// <summary>
        /// 是否没有数据
        /// </summary>
        public bool NoData
        {
            get { return _noDdata; }
            set
            {
                _noDdata = value;
                OnPropertyChanged("NoData");
            }
        }

        public string SignId { get; set; }

        #region 列表结构

        public int OperType { get; set; }

        /// <summary>
        /// 展示的模组列表
        /// </summary>
        public ObservableCollection<CheckBoxTreeVm> ModuleList
        {
            get { return _moduleList; }
            set
            {
                _moduleList = value;
                OnPropertyChanged("ModuleList");
            }
        }

        #endregion

        /// <summary>
        /// NoData starts true and ModuleList empty. Only GetModuleTree changes NoData.
        /// </summary>
        public ScreenModuleVm()
        {
            NoData = true;
            ModuleList = new ObservableCollection<CheckBoxTreeVm>();
        }

        public EErrorCode GetModuleTree()
        {
            var errCode = EErrorCode.Success;
            string ipAddr = string.Empty;
            int ipPort = 0;
            bool isFind = false;
            // The break exits only the inner loop. If the same id appears under several remote
            // entries, the last match sets the address and port.
            foreach (var item in MagerScreenManage.Instance.RemoteScreenList)
            {
                foreach (var screenInfo in item.ScreenList)
                {
                    if (screenInfo.ScreenId == SignId)
                    {
                        ipPort = screenInfo.HttpRequestPort;
                        ipAddr = screenInfo.HttpRequestIp;
                        isFind = true;
                        break;
                    }
                }
            }
            // An unknown id returns SignNotFind before any HTTP call, leaving ModuleList and
            // NoData untouched.
            if (!isFind)
            {
                errCode = EErrorCode.SignNotFind;
                return errCode;
            }
            CzScreenLayoutConfig sign = null;
            try
            {
                // A non-numeric SignId makes Convert.ToInt32 throw, and the catch turns that into
                // LocalError, as it does for failures of the blocking Wait.
                int sid = Convert.ToInt32(SignId);
                var task = MainHttpMethod.Instance.GetScreenLayoutSetting(sid);
                task.Wait();
                var responseInfo = task.Result;
                // Any non-zero remote code becomes RemoteScreenError, and the remote code itself
                // is not kept.
                if (responseInfo.ErrorCode != 0)
                {
                    errCode = EErrorCode.RemoteScreenError;
                    return errCode;
                }
                sign = responseInfo.Data.Config;
                errCode = EErrorCode.Success;
            }
            catch (Exception exd)
            {
                errCode = EErrorCode.LocalError;
                return errCode;
            }
            //初始化模块树
            if (OperType == 43 || OperType == 45)
            {
                // For OperType 43 or 45, each port gets leaf children for every module of every
                // hub component on it, and hubs get no node of their own. LDUs and ports marked
                // IsBackup == 1 are skipped. Example: a port with two hubs of four modules each
                // gets eight leaves.
                foreach (var item in sign.ScreenLdus)
                {
                    if (item.LduSetting.IsBackup == 1) continue;
                    foreach (var port in item.LduPorts)
                    {
                        if (port.BackupInfo.IsBackup == 1) continue;
                        // A port node is added even if none of its components is a hub, so it can
                        // have no children.
                        CheckBoxTreeVm nodePort = new CheckBoxTreeVm($"Port-{port.PortNo}");
                        nodePort.Port = port.PortNo;
                        nodePort.Level = 1;
                        foreach (var hub in port.ComponentList)
                        {
                            // The component type is compared case-insensitively with the
                            // description of the Hub value.
                            if (hub.CmpType.ToLower() != EMagerComponentType.Hub.GetDescription().ToLower()) continue;
                            int hubRow = hub.ModuleYCount;
                            int hubCol = hub.ModuleXCount;
                            int hubIpAddr = hub.CmpAddr;

                            foreach (var mod in hub.ModuleList)
                            {
                                CheckBoxTreeVm nodeMod = new CheckBoxTreeVm($"Module {mod.Coodinate}");
                                nodeMod.Port = port.PortNo;
                                nodeMod.HubId = hub.CmpAddr;
                                nodeMod.Id = mod.ModuleId;
                                nodeMod.IsLeaf = true;
                                nodeMod.Level = 2;
                                nodeMod.IsChecked = false;
                                nodePort.AppendChildNode(nodeMod, nodeMod.IsChecked);
                            }
                        }
                        // Nodes are appended without clearing ModuleList first, so calling
                        // GetModuleTree again adds the ports a second time.
                        this.ModuleList.Add(nodePort);
                    }
                }
            }
            else if (OperType == 42)
            {
                // For OperType 42, each hub becomes a level-2 leaf whose Id and HubId are both its
                // CmpAddr. The same backup skipping and hub type test apply.
                foreach (var item in sign.ScreenLdus)
                {
                    if (item.LduSetting.IsBackup == 1) continue;
                    foreach (var port in item.LduPorts)
                    {
                        if (port.BackupInfo.IsBackup == 1) continue;
                        CheckBoxTreeVm nodePort = new CheckBoxTreeVm($"Port-{port.PortNo}");
                        nodePort.Port = port.PortNo;
                        nodePort.Level = 1;
                        //显示这个箱体的Hub
                        foreach (var hub in port.ComponentList)
                        {
                            if (hub.CmpType.ToLower() != EMagerComponentType.Hub.GetDescription().ToLower()) continue;
                            int hubId = hub.CmpAddr;
                            CheckBoxTreeVm nodHub = new CheckBoxTreeVm($"Hub-{hub.Coodinate}");
                            nodHub.Port = port.PortNo;
                            nodHub.HubId = hubId;
                            nodHub.Id = hubId;
                            nodHub.Level = 2;                            
                            nodHub.IsLeaf = true;
                            nodHub.IsChecked = false;
                            nodePort.AppendChildNode(nodHub, nodHub.IsChecked);
                        }
                        this.ModuleList.Add(nodePort);
                    }
                }
            }

            // This is reached for any OperType. A value other than 42, 43 or 45 leaves the list
            // unchanged but still clears NoData and returns Success.
            NoData = false;
            return errCode;
        }
    }
}
