/*
 * Builds a checkbox tree of the current screen's modules and turns the ticked ones into a module
 * reboot or a calibration switch request. The constructor only creates an empty ModuleList, so
 * InitModuleTrees must run before anything can be selected. InitModuleTrees adds one root whose
 * children are one node per port, each holding that port's modules as leaves. TileReboot and
 * ModuleCalibrate both walk ModuleList through PickupCheckTile to collect CzTilePos entries and
 * send them through MainHttpMethod.Instance. ModuleCalibrate also blocks until its task finishes.
 */
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using System.Collections.ObjectModel;

namespace zalbeNia.ViewModel
{
    public class ModuleResetVm : ViewModelBase
    {
        #region Ibs

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        private bool _useCalibrate;
        /// <summary>
        /// Stored in _useCalibrate and read only by ModuleCalibrate, where true sends Enable 1 and
        /// false sends Enable 0 for every selected module.
        /// </summary>
        public bool OpenCalibrate
        {
            get => _useCalibrate;
            set
            {
                _useCalibrate = value;
                OnPropertyChanged(nameof(OpenCalibrate));
            }
        }

        private ObservableCollection<CheckBoxTreeVm> _moduleList;

        public ObservableCollection<CheckBoxTreeVm> ModuleList
        {
            get { return _moduleList; }
            set { _moduleList = value; OnPropertyChanged(nameof(ModuleList)); }
        }

        #endregion

        public ModuleResetVm()
        {
            this.Title = ResourceHelper.GetString("Key_模块重启");
            //初始化模块信息
            this.ModuleList = new ObservableCollection<CheckBoxTreeVm>();
            
        }

        /// <summary>
        /// 初始化当前屏幕模块树
        /// </summary>
        public void InitModuleTrees()
        {
            // Each call appends another root to ModuleList, so a second call shows every module
            // twice; the root has level 0 and is never turned into a request itself.
            CheckBoxTreeVm root = new CheckBoxTreeVm("ALL");
            root.Level = 0;
            // Sorting by Port, then TileGlobalNum, keeps the modules of one port adjacent, which
            // the grouping below relies on: a new port node is opened only when Port differs from
            // the previous module's, so unsorted ports 1,2,1 would give two Port1 nodes.
            List<JalnoRoModuleDto> list = MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.OrderBy(x =>  x.Port).ThenBy(x => x.TileGlobalNum).ToList();
            // -1 marks that no port node has been filled yet, so the first module fills the node
            // created on the next line instead of allocating one; with an empty list the root is
            // still added but has no children.
            int curPort = -1;
            CheckBoxTreeVm parNode = new CheckBoxTreeVm();
            foreach (var m in list)
            {
                if (curPort < 0)
                {
                    curPort = m.Port;
                    //创建父节点
                    parNode.Port = m.Port;
                    parNode.Level = 1;
                    parNode.NodeName = string.Format("Port{0}",m.Port);
                    root.AppendChildNode(parNode, false);
                }
                // Example with ports 1, 1, 2: the first module fills Port1, the second matches
                // curPort and joins it, and the third switches curPort to 2 and opens Port2,
                // giving Port1 with two leaves and Port2 with one.
                if (curPort != m.Port)
                {
                    curPort = m.Port;
                    parNode = new CheckBoxTreeVm();
                    //创建父节点
                    parNode.Port = m.Port;
                    parNode.Level = 1;
                    parNode.NodeName = string.Format("Port{0}", m.Port);
                    root.AppendChildNode(parNode, false);
                }
                // Leaves are labelled by Position but carry TileNum as Id, plus Port and HubId,
                // which is exactly what PickupCheckTile copies into a request.
                CheckBoxTreeVm leaf = new CheckBoxTreeVm(string.Format("Module {0}",m.Position));
                leaf.Port = m.Port;
                leaf.HubId = m.HubId;
                leaf.Id = m.TileNum;
                leaf.IsLeaf = true;
                leaf.Level = 2;
                leaf.IsChecked = false;
                parNode.AppendChildNode(leaf, leaf.IsChecked);
            }
            ModuleList.Add(root);
        }

        /// <summary>
        /// 模块重启
        /// </summary>
        public EErrorCode TileReboot()
        {
            List<CzTilePos> tileList = new List<CzTilePos>();
            foreach (CheckBoxTreeVm port in ModuleList)
            {
                PickupCheckTile(port, ref tileList);
            }
            // With nothing ticked, or before InitModuleTrees has run, no request is sent and
            // FAILED_LOGIN_TIMEOUT_DO is returned.
            if(tileList.Count < 1)
            {
                return EErrorCode.FAILED_LOGIN_TIMEOUT_DO;
            }
            JalnoRoTileResetParam param = new JalnoRoTileResetParam();
            param.TileList = tileList;
            return MainHttpMethod.Instance.DoModuleReset(param);
        }
        /// <summary>
        /// Depth-first walk that appends one subtree's selection to tileList. A checked leaf adds
        /// its own Port, Id and HubId. A checked level-1 port node adds a single entry with HubId
        /// and TileNum of 4095, and its children are skipped, so a fully ticked port with five
        /// modules yields one entry, not five. Any other non-leaf with children, a checked root
        /// included, is descended into; unchecked leaves and childless nodes add nothing.
        /// </summary>
        private void PickupCheckTile(CheckBoxTreeVm treeItem, ref List<CzTilePos> tileList)
        {
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                tileList.Add(new CzTilePos() { 
                     Port = treeItem.Port,
                     TileNum = treeItem.Id,
                     HubId = treeItem.HubId
                });
                return;
            }
            else if(!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
            {
                if (treeItem.IsChecked == true && treeItem.Level == 1)
                {
                    tileList.Add(new CzTilePos()
                    {
                        Port = treeItem.Port,
                        HubId = 4095,
                        TileNum = 4095
                    });
                    return;
                }
                foreach (var sub in treeItem.Children)
                {
                    PickupCheckTile(sub, ref tileList);
                }
            }
        }


        /// <summary>
        /// 模块校正开关，等待请求完成后返回结果
        /// </summary>
        public EErrorCode ModuleCalibrate()
        {
            //遍历出所有选择的模块
            List<CzTilePos> tileList = new List<CzTilePos>();
            foreach (CheckBoxTreeVm port in ModuleList)
            {
                PickupCheckTile(port, ref tileList);
            }
            //判断
            if (tileList.Count < 1)
            {
                return EErrorCode.FAILED_LOGIN_TIMEOUT_DO;
            }

            // Each collected position, 4095 port entries included, becomes one calibration item
            // with the same Port, HubId and TileNum.
            JalnoRoModuleCalibrateParam cabliParam = new JalnoRoModuleCalibrateParam();
            cabliParam.TileList = new List<JalnoRoModuleCalibrateItem>();
            foreach (var tile in tileList)
            {
                JalnoRoModuleCalibrateItem cabItem = new JalnoRoModuleCalibrateItem();
                cabItem.HubId = tile.HubId;
                cabItem.Port = tile.Port;
                cabItem.TileNum = tile.TileNum;
                cabItem.Enable = OpenCalibrate ? 1 : 0;
                cabliParam.TileList.Add(cabItem);
            }
            //模块校正开关
            Task<JalnoRoDoTaskResult> result = MainHttpMethod.Instance.SwitchModuleCalibrate(cabliParam);
            // Wait blocks the calling thread until the request completes; a faulted task throws
            // here and the exception leaves this method, since nothing catches it.
            result.Wait();
            return (EErrorCode)result.Result.ErrorCode;
        }
    }
}
