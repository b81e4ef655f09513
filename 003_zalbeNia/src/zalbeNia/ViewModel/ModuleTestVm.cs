/*
 * Drives hardware tests for the current screen's modules from a checkbox tree. InitModuleTrees
 * builds the tree (ALL, then one node per port, then one leaf per module) and pre-checks the
 * module the view had selected. TileTest reads that tree and sends either a whole-screen mainboard
 * test, when the root is checked, or a per-module test listing only the checked ports and modules.
 * TileTest and StopTest both block until the HTTP call finishes and change IsInTest only when it
 * reports success.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 硬件模块测试VM
    /// </summary>
    public class ModuleTestVm : ViewModelBase
    {
        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        /// <summary>
        /// Starts true and is set to false once InitModuleTrees has built the tree.
        /// </summary>
        private bool _initQuery;
        /// <summary>
        /// 是否初始化（查询步骤）
        /// </summary>
        public bool InitQuery
        {
            get { return _initQuery; }
            set { _initQuery = value; OnPropertyChanged("InitQuery"); }
        }

        private string _modulePos;
        /// <summary>
        /// 选中的端口号
        /// </summary>
        public string ModulePos
        {
            get { return _modulePos; }
            set { _modulePos = value; OnPropertyChanged("ModulePos"); }
        }

        private ObservableCollection<CheckBoxTreeVm> _moduleList;
        /// <summary>
        /// 模块复选列表
        /// </summary>
        public ObservableCollection<CheckBoxTreeVm> ModuleList
        {
            get { return _moduleList; }
            set { _moduleList = value; OnPropertyChanged("ModuleList"); }
        }

        /// <summary>
        /// Mirrors the checked state of the ALL root through its CheckAll handler.
        /// </summary>
        private bool _wholeScreen;
        /// <summary>
        /// 全屏档标志
        /// </summary>
        public bool WholeScreen
        {
            get { return _wholeScreen; }
            set { _wholeScreen = value; OnPropertyChanged("WholeScreen"); }
        }
        /// <summary>
        /// Gray level for the whole-screen shade test (case 6 of TileTest). It starts at 128 and is
        /// truncated to int when sent, so 127.9 goes out as 127.
        /// </summary>
        private double _grayValue;

        public double GrayValue
        {
            get { return _grayValue; }
            set { _grayValue = value; OnPropertyChanged("GrayValue"); }
        }
        /// <summary>
        /// 是否在测试中（硬件模块测试，停止时才允许更新）
        /// </summary>
        public bool IsInTest { get; set; }

        public ModuleTestVm()
        {
            Title = ResourceHelper.GetString("Key_模块测试");
            ModuleList = new ObservableCollection<CheckBoxTreeVm>();
            GrayValue = 128d;
            IsInTest = false;
            InitQuery = true;
        }

        /// <summary>
        /// 初始化模块树
        /// </summary>
        /// <param name="port">视图选中端口，从0开始</param>
        /// <param name="position">视图选中模块位置</param>
        public void InitModuleTrees(int port, string position)
        {
            // The port is shown one-based, so port 0 with position "3" reads "Port1 Module 3". It
            // is set first so the label is filled even if no module matches.
            ModulePos = string.Format("Port{0} Module {1}", port+1, position);
            CheckBoxTreeVm all = new CheckBoxTreeVm("ALL");
            all.Level = 0;
            all.CheckAll += (bool isChecked) => 
            { 
                WholeScreen = isChecked; 
            };
            // Sorting by port and then by global tile number keeps each port's modules adjacent.
            // The loop below depends on this, because it opens a new port node only when the port
            // differs from the previous item's.
            List<JalnoRoModuleDto> modules = MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.OrderBy(x => x.Port).ThenBy(x => x.TileGlobalNum).ToList();
            // -1 marks that no item has been seen yet; the first item uses the node created below
            // instead of allocating another.
            int tmpPort = -1;
            CheckBoxTreeVm check_port = new CheckBoxTreeVm();
            foreach (var item in modules)
            {
                if (tmpPort < 0)
                {
                    //第一条数据
                    tmpPort = item.Port;
                    // Port node names use the raw port number, unlike the one-based ModulePos
                    // label.
                    check_port.NodeName = string.Format("Port{0}", item.Port);
                    check_port.Level = 1;
                    all.AppendChildNode(check_port, false);
                }
                // A change of port starts a new port node, appended to the root unchecked, and
                // later modules go under it.
                if(tmpPort != item.Port)
                {
                    tmpPort = item.Port;
                    check_port = new CheckBoxTreeVm();
                    check_port.Level = 1;
                    check_port.NodeName = string.Format("Port{0}", item.Port);
                    all.AppendChildNode(check_port, false);
                }
                // The port node's Port is set on every pass, so it holds the port of the modules
                // under it.
                check_port.Port = item.Port;
                CheckBoxTreeVm check_module = new CheckBoxTreeVm(string.Format("Module {0}", item.Position))
                {
                    Port = item.Port,
                    HubId = item.HubId,
                    Id = item.TileNum,
                    IsLeaf = true,
                    Level = 2,
                    IsChecked = false,
                };
                // Only the leaf matching both the view's port and position starts checked, and
                // AppendChildNode receives that state.
                if (item.Port == port && item.Position == position)
                {
                    ModulePos = string.Format("Port{0} Module {1}", port + 1, item.Position);
                    check_module.IsChecked = true;
                }
                check_port.AppendChildNode(check_module, check_module.IsChecked);
            }
            // The whole tree hangs from this one root, which TileTest reads as ModuleList[0].
            ModuleList.Add(all);
            InitQuery = false;
            

        }
        /// <summary>
        /// 模块检测
        /// </summary>
        /// <param name="testType">测试类型：1：normal test,2:shade,3:scan</param>
        /// <returns></returns>
        public EErrorCode TileTest(int testType)
        {
            EErrorCode code = EErrorCode.Success;
            // A checked ALL root selects a whole-screen mainboard test, except for test type 11,
            // which goes through the per-module path. IsChecked is compared with true, so any
            // other root state also takes the per-module path.
            if (ModuleList[0].IsChecked == true && testType != 11)
            {
                //主板测试
                JalnoRoMainboardTestParam mainboardTestParam = new JalnoRoMainboardTestParam();
                // Cases 1 to 5 are solid or chess patterns through NormalTest, 6 is the shade test
                // at GrayValue, 7 to 9 are scan modes, and 10 and 12 send only a type. A value
                // with no case leaves the parameter as constructed.
                switch (testType)
                {
                    case 1:
                        mainboardTestParam.TestType = (int)EMainboardTestType.NormalTest;
                        mainboardTestParam.NormalTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenTestMode.Red,
                            RedValue = 0,
                            GreenValue = 0,
                            BlueValue = 0
                        };
                        break;
                    case 2:
                        mainboardTestParam.TestType = (int)EMainboardTestType.NormalTest;
                        mainboardTestParam.NormalTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenTestMode.Green,
                            RedValue = 0,
                            GreenValue = 0,
                            BlueValue = 0
                        };
                        break;
                    case 3:
                        mainboardTestParam.TestType = (int)EMainboardTestType.NormalTest;
                        mainboardTestParam.NormalTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenTestMode.Blue,
                            RedValue = 0,
                            GreenValue = 0,
                            BlueValue = 0
                        };
                        break;
                    case 4:
                        mainboardTestParam.TestType = (int)EMainboardTestType.NormalTest;
                        mainboardTestParam.NormalTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenTestMode.Chess,
                            RedValue = 0,
                            GreenValue = 0,
                            BlueValue = 0
                        };
                        break;
                    // Only the white pattern sends full channel values of 255; the other patterns
                    // send 0.
                    case 5:
                        mainboardTestParam.TestType = (int)EMainboardTestType.NormalTest;
                        mainboardTestParam.NormalTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenTestMode.White,
                            RedValue = 255,
                            GreenValue = 255,
                            BlueValue = 255
                        };
                        break;
                    case 6:
                        mainboardTestParam.TestType = (int)EMainboardTestType.ShadeTest;
                        mainboardTestParam.ShadeTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenShadeTestMode.White,
                            RedValue = 1,
                            GreenValue = 1,
                            BlueValue = 1,
                            Level = (int)GrayValue
                        };
                        break;
                    case 7:
                        mainboardTestParam.TestType = (int)EMainboardTestType.ScanTest;
                        mainboardTestParam.ScanTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenScanTestMode.Single_Row,
                        };
                        break;
                    case 8:
                        mainboardTestParam.TestType = (int)EMainboardTestType.ScanTest;
                        mainboardTestParam.ScanTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenScanTestMode.Single_Column
                        };
                        break;
                    case 9:
                        mainboardTestParam.TestType = (int)EMainboardTestType.ScanTest;
                        mainboardTestParam.ScanTest = new ScreenNormalTestModel
                        {
                            Mode = (int)EScreenScanTestMode.Brighter
                        };
                        break;
                    case 10:
                        mainboardTestParam.TestType = (int)EMainboardTestType.KeyAbnormalTest;
                        break;
                    case 12:
                        mainboardTestParam.TestType = (int)EMainboardTestType.ElectronicDetect;
                        break;
                }
                // Wait blocks the calling thread until the HTTP call completes, and Result then
                // yields its error code.
                Task<EErrorCode> task = MainHttpMethod.Instance.DoMainboardTest(mainboardTestParam);
                task.Wait();
                code = task.Result;
            }
            else
            {
                //硬件模块测试
                int testV = 0;
                // Several values map differently here than in the mainboard branch: 6 maps to
                // KeyAbnormal, 10 to Electronic_Detect and 11 to Shade. Any unlisted value, such
                // as 12, leaves testV at 0.
                switch (testType)
                {
                    case 1:
                        testV = (int)ETileTestMode.Red;
                        break;
                    case 2:
                        testV = (int)ETileTestMode.Green;
                        break;
                    case 3:
                        testV = (int)ETileTestMode.Blue;
                        break;
                    case 4:
                        testV = (int)ETileTestMode.Chess;
                        break;
                    case 5:
                        testV = (int)ETileTestMode.White;
                        break;
                    case 6:
                        testV = (int)ETileTestMode.KeyAbnormal;
                        break;
                    case 7:
                        testV = (int)ETileTestMode.Single_Row;
                        break;
                    case 8:
                        testV = (int)ETileTestMode.Single_Column;
                        break;
                    case 9:
                        testV = (int)ETileTestMode.Brighter;
                        break;
                    case 10:
                        testV = (int)ETileTestMode.Electronic_Detect;
                        break;
                    case 11:
                        testV = (int)ETileTestMode.Shade;
                        break;
                }
                //模块选择是否有效
                List<JalnoRoModuleTestItem> tileList = new List<JalnoRoModuleTestItem>();
                // Walks the root and collects the checked ports and modules, each tagged with
                // testV.
                foreach (var item in ModuleList)
                {
                    PickupCheckTile(item, testV, ref tileList);
                }
                // With nothing checked there is no target, so no request is sent.
                if (tileList.Count < 1)
                {
                    return EErrorCode.ModuleSelectError;
                }
                JalnoRoTileTestParam tileTestParam = new JalnoRoTileTestParam();
                tileTestParam.TileList = tileList;
                Task<EErrorCode> task = MainHttpMethod.Instance.DoModuleTest(tileTestParam);
                task.Wait();
                code = task.Result;
            }
            // IsInTest changes only on success; a failed start leaves it as it was.
            if (code == EErrorCode.Success)
            {
                IsInTest = true;
            }
            return code;

        }

        /// <summary>
        /// Ends a running test by sending a Clear mainboard test and blocks until it answers.
        /// IsInTest is cleared only when that call succeeds.
        /// </summary>
        public EErrorCode StopTest()
        {
            JalnoRoMainboardTestParam mainboardTestParam = new JalnoRoMainboardTestParam();
            mainboardTestParam.TestType = (int)EMainboardTestType.Clear;
            Task<EErrorCode> task = MainHttpMethod.Instance.DoMainboardTest(mainboardTestParam);
            task.Wait();
            EErrorCode code = task.Result;

            if (code == EErrorCode.Success)
            {
                IsInTest = false;
            }
            return code;
        }

        /// <summary>
        /// Recursively gathers test targets from the tree into tileList. A checked leaf yields its
        /// own port, tile number and hub id. A checked port node (level 1) yields a single entry
        /// with HubId and TileNum both 4095 for that port, and its children are not visited, so a
        /// checked port of ten modules gives one entry, not ten. Any other node with children, such
        /// as the root or an unchecked port, is searched child by child; unchecked leaves and
        /// childless nodes add nothing.
        /// </summary>
        private void PickupCheckTile(CheckBoxTreeVm treeItem, int testType, ref List<JalnoRoModuleTestItem> tileList)
        {
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                tileList.Add(new JalnoRoModuleTestItem
                {
                    Port = treeItem.Port,
                    TileNum = treeItem.Id,
                    HubId = treeItem.HubId,
                    TestType = testType
                });
            }
            else if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
            {
                if (treeItem.IsChecked == true && treeItem.Level == 1)
                {
                    tileList.Add(new JalnoRoModuleTestItem
                    {
                        Port = treeItem.Port,
                        HubId = 4095,
                        TileNum = 4095,
                        TestType = testType
                    });
                }
                else
                {
                    foreach (var childItem in treeItem.Children)
                    {
                        PickupCheckTile(childItem, testType, ref tileList);
                    }
                }
            }
        }
    }
}
