/*
 * Builds the data behind a clone dialog that copies chosen file types from one source hub or fan
 * to a set of destination hubs or fans through an HTTP call. InitOptions fills the file-type
 * choices and then calls InitCmpTrees, which reads the current screen's hubs or fans into a flat
 * source list and a port-grouped checkbox tree for destinations. DoClone reads the chosen file
 * types as a bit mask and checks the form. It then sends one request for the component type given
 * to the constructor, blocks until the reply arrives, and stores the returned task id and progress
 * on success.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.ViewModel
{
    public class HubCloneVm : ViewModelBase
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private ObservableCollection<CmbBindingModel> _srcList;
        public ObservableCollection<CmbBindingModel> SrcList
        {
            get { return _srcList; }
            set
            {
                _srcList = value;
                OnPropertyChanged("SrcList");
            }
        }
        private CmbBindingModel _selectSrc;
        public CmbBindingModel SrcModule
        {
            get { return _selectSrc; }
            set
            {
                _selectSrc = value;
                OnPropertyChanged("SrcModule");
            }
        }
        /// <summary>
        /// Destination picker; its SelectedNodeList feeds DoClone, and its TreeData root is rebuilt
        /// by InitCmpTrees.
        /// </summary>
        public PopupTreeVm DstTree { get; set; }


        private ObservableCollection<CmbBindingModel> _fileTypeList;
        public ObservableCollection<CmbBindingModel> FileTypeList
        {
            get { return _fileTypeList; }
            set
            {
                _fileTypeList = value;
                OnPropertyChanged("FileTypeList");
            }
        }

        /// <summary>
        /// Fixed by the constructor; it picks both which screen list InitCmpTrees reads and which
        /// clone request DoClone sends.
        /// </summary>
        public EMagerComponentType CmpType;

        /// <summary>
        /// Set only by the ALL node's check event; when true, DoClone sends one fixed destination
        /// entry instead of the selected nodes.
        /// </summary>
        public bool allHubs = false;

        /// <summary>
        /// 拷贝任务编号
        /// </summary>
        public long CloneTaskId { get; set; }

        /// <summary>
        /// 拷贝任务执行率
        /// </summary>
        public int CloneRate { get; set; }

        /// <summary>
        /// Lists start empty; InitOptions must run before the dialog has anything to pick.
        /// </summary>
        public HubCloneVm(EMagerComponentType component)
        {
            CmpType = component;
            Title = ResourceHelper.GetString("Key_Hub克隆");
            SrcList = new ObservableCollection<CmbBindingModel>();
            FileTypeList = new ObservableCollection<CmbBindingModel>();
            DstTree = new PopupTreeVm();
            DstTree.IsTile = false;
            allHubs = false;
            CloneTaskId = 0;
        }

        /// <summary>
        /// 加载设置项
        /// </summary>
        public void InitOptions()
        {
            // Clearing first lets InitOptions run again without duplicate entries. Each
            // OptionValue is a 1-based bit position that ChosenFileType turns into a flag, so
            // Key_ORG's 15 becomes bit 14 (16384).
            FileTypeList.Clear();
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_CPU"),
                OptionValue = 1
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_FPGA"),
                OptionValue = 2
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_GAM"),
                OptionValue = 3
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_CFG"),
                OptionValue = 4
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_DRV"),
                OptionValue = 5
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_BRI"),
                OptionValue = 6
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_MOD"),
                OptionValue = 7
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_STA"),
                OptionValue = 8
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_PIX"),
                OptionValue = 9
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_IFO"),
                OptionValue = 10
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_ALL"),
                OptionValue = 11
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_ORG"),
                OptionValue = 15
            });
            FileTypeList.Add(new CmbBindingModel
            {
                DisplayName = ResourceHelper.GetString("Key_DST"),
                OptionValue = 16
            });
            // Rebuilding the trees here means every reload of options also refreshes source and
            // destination lists from the current screen.
            InitCmpTrees();
        }
        /// <summary>
        /// 加载模块树形图
        /// </summary>
        public virtual void InitCmpTrees()
        {
            // All three are cleared so a repeated call neither duplicates nodes nor keeps
            // selections pointing at removed nodes.
            SrcList.Clear();
            DstTree.TreeData.Clear();
            DstTree.SelectedNodeList.Clear();
            // 全选节点
            var allNode = new CheckBoxTreeVm("ALL");
            // The handler writes straight to allHubs, so DoClone sees the ALL state at the moment
            // it runs.
            allNode.CheckAll += (isChecked) =>
            {
                this.allHubs = isChecked;
            };
            allNode.Level = 0;
            // 端口节点
            int lastPort = -1;
            CheckBoxTreeVm portNode = new CheckBoxTreeVm();
            // Any type other than hub or fan leaves SrcList and the tree empty.
            if (CmpType == EMagerComponentType.EHubType)
            {
                // 加载Hub数据资源
                foreach (var hub in MagerScreenManage.Instance.GetCurrentScreenInfo().HubInfoList.Where(t => t.IsBackup == false).OrderBy(x => x.Port).ThenBy(x => x.HubId).ToList())
                {
                    // Items are sorted by port then id, so each port's items are consecutive and
                    // one pass opens a new port node whenever the port changes. For (1,0), (1,1),
                    // (2,0) the result is Port1 with two leaves, then Port2 with one.
                    if (lastPort < 0)
                    {
                        lastPort = hub.Port;
                        portNode.Level = 1;
                        portNode.NodeName = string.Format("Port{0}", hub.Port);
                        allNode.AppendChildNode(portNode);
                    }
                    // On the first item the block above has already set lastPort to this port, so
                    // this test is false and no second port node is made.
                    if (lastPort != hub.Port)
                    {
                        lastPort = hub.Port;
                        portNode = new CheckBoxTreeVm();
                        portNode.Level = 1;
                        portNode.NodeName = string.Format("Port{0}", hub.Port);
                        allNode.AppendChildNode(portNode);
                    }
                    // The leaf label shows Position, while the value sent to the server carries
                    // Port and HubId.
                    var hubNode = new CheckBoxTreeVm(string.Format("Hub-{0}", hub.Position));
                    hubNode.Port = hub.Port;
                    hubNode.HubId = hub.HubId;
                    hubNode.Id = hub.HubId;
                    hubNode.IsLeaf = true;
                    hubNode.Level = 2;
                    hubNode.IsChecked = false;
                    // SrcList gets one entry per leaf in the same order as the tree, with backup
                    // hubs left out by the filter above.
                    SrcList.Add(new CmbBindingModel
                    {
                        DisplayName = hubNode.NodeName,
                        OptionValue = new CzHubPos { Port = hub.Port, HubId = hub.HubId }
                    });
                    portNode.AppendChildNode(hubNode, hubNode.IsChecked);
                }
                // 加载整棵树
                DstTree.TreeData.Add(allNode);
            }
            else if (CmpType == EMagerComponentType.EFanType)
            {
                // Same grouping as the hub branch but with no backup filter. The fan id is stored
                // in HubId and in a CzHubPos, so both types share one SrcList shape; DoClone turns
                // it back into CzFanPos.
                foreach (var fan in MagerScreenManage.Instance.GetCurrentScreenInfo().FanInfoList.OrderBy(x => x.Port).ThenBy(x => x.FanId).ToList())
                {
                    if (lastPort < 0)
                    {
                        lastPort = fan.Port;
                        portNode.NodeName = string.Format("Port{0}", fan.Port);
                        portNode.Port = fan.Port;
                        portNode.Level = 1;
                        allNode.AppendChildNode(portNode);
                    }
                    if (lastPort != fan.Port)
                    {
                        lastPort = fan.Port;
                        portNode = new CheckBoxTreeVm();
                        portNode.NodeName = string.Format("Port{0}", fan.Port);
                        portNode.Port = fan.Port;
                        portNode.Level = 1;
                        allNode.AppendChildNode(portNode);
                    }
                    var fanNode = new CheckBoxTreeVm(string.Format("Fan-{0}", fan.FanId));
                    fanNode.Port = fan.Port;
                    fanNode.HubId = fan.FanId;
                    fanNode.Id = fan.FanId;
                    fanNode.IsLeaf = true;
                    fanNode.Level = 2;
                    fanNode.IsChecked = false;
                    SrcList.Add(new CmbBindingModel
                    {
                        DisplayName = fanNode.NodeName,
                        OptionValue = new CzHubPos { Port = fan.Port, HubId = fan.FanId }
                    });
                    portNode.AppendChildNode(fanNode, fanNode.IsChecked);

                }
                // 加载整棵树
                DstTree.TreeData.Add(allNode);
            }
        }

        #region 任务执行功能
        /// <summary>
        /// 读取设置项：所选文件类型的位组合
        /// </summary>
        protected int ChosenFileType()
        {
            // The result is a mask with one bit per chosen option; 0 means nothing usable was
            // chosen.
            int fileType = 0;
            foreach (var item in FileTypeList)
            {
                if (item.IsChosed)
                {
                    int optionValue = (int)item.OptionValue;
                    // Values outside 1..32 have no bit in an int and are skipped rather than
                    // shifted.
                    if (optionValue > 0 && optionValue <= 32)
                    {
                        // Choosing CPU (1) and GAM (3) gives 1 | 4 = 5.
                        fileType = fileType | (1 << (optionValue - 1));
                    }
                }
            }
            return fileType;
        }

        public virtual EErrorCode DoClone()
        {
            EErrorCode errorCode = EErrorCode.NoError;
            // 读取设置项
            int fileType = ChosenFileType();
            // 判断输入内容是否合规
            if (fileType == 0 || SrcModule == null || DstTree.SelectedNodeList.Count < 1)
            {
                // Any missing part of the form returns here before a request is built or sent.
                return EErrorCode.Error_FormDataInvalid;
            }
            //执行拷贝操作
            if (CmpType == EMagerComponentType.EHubType)
            {
                JalnoRoHubCloneParam param = new JalnoRoHubCloneParam();
                List<CzHubPos> toHubs = new List<CzHubPos>();
                // The fixed pair replaces the whole destination list, so individual selections are
                // ignored when ALL is checked.
                if (this.allHubs)
                {
                    toHubs.Add(new CzHubPos { HubId = 4095, Port = 255 });
                }
                else
                {
                    foreach (CmbBindingModel hub in DstTree.SelectedNodeList)
                    {
                        // Each selected item is read as a CmbBindingModel whose OptionValue holds
                        // the CzHubPos.
                        toHubs.Add(hub.OptionValue as CzHubPos);
                    }
                }
                param.FileType = fileType;
                param.SourceHub = SrcModule.OptionValue as CzHubPos;
                param.DestinateHubs = toHubs;
                var taskResultTask = MainHttpMethod.Instance.DoHubClone(param);
                // Wait blocks the calling thread until the HTTP reply arrives, so DoClone returns
                // only with a final result.
                taskResultTask.Wait();
                var taskResult = taskResultTask.Result;
                // The server's numeric code is cast straight to EErrorCode and returned as is.
                errorCode = (EErrorCode)(taskResult.ErrorCode);
                if (errorCode == EErrorCode.NoError)
                {
                    // On failure CloneTaskId and CloneRate keep their earlier values; CloneTaskId
                    // starts at 0 from the constructor.
                    CloneTaskId = taskResult.ReturnData.TaskId;
                    CloneRate = taskResult.ReturnData.Progress;
                }
            }
            else
            {
                // This branch handles every non-hub type, not only fans.
                JalnoRoFanCloneParam param = new JalnoRoFanCloneParam();
                List<CzFanPos> toHubs = new List<CzFanPos>();

                if (this.allHubs)
                {
                    toHubs.Add(new CzFanPos { FanId = 4095, Port = 255 });
                }
                else
                {
                    foreach (CmbBindingModel hub in DstTree.SelectedNodeList)
                    {
                        // Fan positions were stored as CzHubPos in InitCmpTrees, so HubId is read
                        // back as FanId.
                        var dhub = hub.OptionValue as CzHubPos;
                        toHubs.Add(new CzFanPos { Port = dhub.Port, FanId = dhub.HubId });
                    }
                }
                param.FileType = fileType;
                var shub = SrcModule.OptionValue as CzHubPos;
                // The source goes through the same conversion as the destinations.
                param.SourceFan = new CzFanPos { Port = shub.Port, FanId = shub.HubId };
                param.DestinateFans = toHubs;
                var taskResultTask = MainHttpMethod.Instance.DoFanClone(param);
                taskResultTask.Wait();
                var taskResult = taskResultTask.Result;
                errorCode = (EErrorCode)(taskResult.ErrorCode);
                if (errorCode == EErrorCode.NoError)
                {
                    CloneTaskId = taskResult.ReturnData.TaskId;
                    CloneRate = taskResult.ReturnData.Progress;
                }
            }
            return errorCode;
        }
        #endregion
    }
}
