/*
 * Collects module or hub selections across every remote screen group and turns them into
 * per-screen maintenance requests for upgrade or reboot. The constructor takes the operation type
 * and picks the title. It also lists one upgrade file slot per EUpgradeFileType value and builds
 * the screen trees from MagerScreenManage.Instance.RemoteScreenList. UpgradeFile packs the chosen
 * files into one tar and, for tile or hub upgrades, builds a request for each screen that has
 * something ticked. GetRebootModule does the same for reboots without a file. Neither sends
 * anything: both hand their requests back through the out list and return an error code when there
 * is nothing to do.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel
{
    public class MultiModuleOperateVm : ViewModelBase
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

        private ObservableCollection<MultiScreenModuleVm> _screenList;


        public ObservableCollection<MultiScreenModuleVm> ScreenList
        {
            get { return _screenList; }
            set { _screenList = value; OnPropertyChanged(nameof(ScreenList)); }
        }
        /// <summary>
        /// 操作类型
        /// </summary>
        public EProcessType OperateType { get; set; }

        private ObservableCollection<FileTypeSelectDto> _fileTypeList;

        public ObservableCollection<FileTypeSelectDto> FileTypeList
        {
            get { return _fileTypeList; }
            set { _fileTypeList = value; OnPropertyChanged(nameof(FileTypeList)); }
        }
        #endregion

        public MultiModuleOperateVm(EProcessType operType)
        {
            this.ScreenList = new ObservableCollection<MultiScreenModuleVm>();
            this.OperateType = operType;
            // Operation types other than the three below leave Title unset.
            if (OperateType == EProcessType.PROCES_UPGRADE_TILE)
            {
                Title = ResourceHelper.GetString("Key_模块升级");
            }
            else if (OperateType == EProcessType.PROCESS_UPGRADE_HUB)
            {
                Title = ResourceHelper.GetString("Key_Hub升级");
            }
            else if (OperateType == EProcessType.PROCES_TILE_RESET)
            {
                Title = ResourceHelper.GetString("Key_模块重启");
            }
            //升级文件类型
            InitFileTypes();
            InitTrees();
        }
        /// <summary>
        /// 初始化升级文件类型
        /// </summary>
        private void InitFileTypes()
        {
            this.FileTypeList = new ObservableCollection<FileTypeSelectDto>();
            // One slot per enum value, each starting with an empty FilePath; UpgradeFile only uses
            // slots that are selected and have a path filled in.
            foreach (var item in Enum.GetValues(typeof(EUpgradeFileType)))
            {
                FileTypeList.Add(new FileTypeSelectDto() { FileType = (EUpgradeFileType)item, FilePath = string.Empty });
            }
        }
        /// <summary>
        /// Public and also called by the constructor, so calling it again appends a second copy of
        /// every group to ScreenList. Screens whose Status is 4 are left out, but their group node
        /// is still added even when none of its screens remain.
        /// </summary>
        public void InitTrees()
        {
            foreach (var remoteScrren in MagerScreenManage.Instance.RemoteScreenList)
            {
                MultiScreenModuleVm sds = new MultiScreenModuleVm();
                sds.NodeName = remoteScrren.GroupName;

                foreach (var screen in remoteScrren.ScreenList)
                {
                    if (screen.Status != 4)
                    {
                        ScreenModuleVm signScreen = new ScreenModuleVm();
                        signScreen.SignName = screen.ScreenName;
                        signScreen.SignId = screen.ScreenId;
                        // The node gets the operation type, name and id before GetModuleTree runs;
                        // its ModuleList is what UpgradeFile and GetRebootModule later walk.
                        signScreen.OperType = (int)OperateType;
                        signScreen.GetModuleTree();
                        sds.SignList.Add(signScreen);
                    }
                }
                this.ScreenList.Add(sds);
            }
        }

        #region 模块升级相关

        /// <summary>
        /// 升级文件，开始执行升级
        /// </summary>
        /// <returns></returns>
        public EErrorCode UpgradeFile(out List<ScreenMaintainReqDto> todoList)
        {
            // The out list is assigned before any early return, so callers always receive a list,
            // and it is empty on every failure path.
            EErrorCode result = EErrorCode.SUCCESS;
            todoList = new List<ScreenMaintainReqDto>();
            //必须已添加升级文件
            List<string> fileList = new List<string>();
            foreach (var file in FileTypeList)
            {
                if (file.IsSelected && !string.IsNullOrEmpty(file.FilePath))
                {
                    fileList.Add(file.FilePath);
                }
            }
            // If no slot is both selected and given a path, nothing is packed and
            // FAILED_LOGIN_TIMEOUT_DO is returned.
            if (fileList.Count < 1)
            {
                return EErrorCode.FAILED_LOGIN_TIMEOUT_DO;
            }

            string desPath = Path.Combine(Directory.GetCurrentDirectory(), "WorkPlace");
            // The tar goes into WorkPlace under the process's current directory, named tiles_ plus
            // a fourteen-digit local timestamp down to the second, so two calls in the same second
            // use the same file name; every request built below shares this one path.
            string filePath = string.Format("tiles_{0}.tar", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // Packing happens before any module selection is checked, so a call with files but no
            // ticked modules still writes the tar and then returns FAILED_LOGIN_TIMEOUT_DO at the
            // end.
            if (!FileZipHelper.TarFile(fileList, desPath, filePath))
            {
                return EErrorCode.FAILED_WORKPLACE_ERROR;
            }
            string fileFullPath = Path.Combine(desPath, filePath);
            if (OperateType == EProcessType.PROCES_UPGRADE_TILE)
            {
                foreach (var groupSignList in ScreenList)
                {
                    foreach (var sign in groupSignList.SignList)
                    {
                        //获取选中的模块
                        List<CzTilePos> tileList = new List<CzTilePos>();
                        foreach (CheckBoxTreeVm port in sign.ModuleList)
                        {
                            PickupCheckTile(port, ref tileList);
                        }
                        if (tileList.Count > 0)
                        {
                            ScreenMaintainReqDto to = new ScreenMaintainReqDto();
                            to.ScreenName = sign.SignName;
                            to.ScreenId = ConvertHelper.ToInt32(sign.SignId, 0);
                            // The endpoint is found by comparing the raw SignId with each
                            // ScreenId. Break leaves only the inner loop, so a later group holding
                            // the same id overwrites an earlier match. With no match, HttpPort and
                            // HttpIp keep the values ScreenMaintainReqDto starts with.
                            foreach (var remoteItem in MagerScreenManage.Instance.RemoteScreenList)
                            {
                                foreach (var screen in remoteItem.ScreenList)
                                {
                                    if (screen.ScreenId == sign.SignId)
                                    {
                                        to.HttpPort = screen.HttpRequestPort;
                                        to.HttpIp = screen.HttpRequestIp;
                                        break;
                                    }
                                }
                            }
                            to.OperType = OperateType;
                            to.RequestParam = new CmModuleUpgradeParam() { filePath = fileFullPath, moduleList = tileList };
                            todoList.Add(to);
                        }

                    }
                }
            }
            else if (OperateType == EProcessType.PROCESS_UPGRADE_HUB)
            {
                // Same per-screen flow as the tile branch, but the tree is read through
                // PickupCheckHub and the request carries a CmHubUpgradeParam with the same tar
                // path.
                foreach (var groupSignList in ScreenList)
                {
                    foreach (var sign in groupSignList.SignList)
                    {
                        //获取选中的模块
                        List<CzHubPos> tileList = new List<CzHubPos>();
                        foreach (CheckBoxTreeVm port in sign.ModuleList)
                        {
                            PickupCheckHub(port, ref tileList);
                        }
                        if (tileList.Count > 0)
                        {
                            ScreenMaintainReqDto to = new ScreenMaintainReqDto();
                            to.ScreenName = sign.SignName;
                            to.ScreenId = ConvertHelper.ToInt32(sign.SignId, 0);
                            foreach (var remoteItem in MagerScreenManage.Instance.RemoteScreenList)
                            {
                                foreach (var screen in remoteItem.ScreenList)
                                {
                                    if (screen.ScreenId == sign.SignId)
                                    {
                                        to.HttpPort = screen.HttpRequestPort;
                                        to.HttpIp = screen.HttpRequestIp;
                                        break;
                                    }
                                }
                            }
                            to.OperType = OperateType;
                            to.RequestParam = new CmHubUpgradeParam() { filePath = fileFullPath, hubList = tileList };
                            todoList.Add(to);
                        }

                    }
                }
            }
            // Reached with an empty list when no screen had a selection, or when OperateType is
            // neither upgrade type, for example PROCES_TILE_RESET.
            if (todoList.Count < 1)
            {
                return EErrorCode.FAILED_LOGIN_TIMEOUT_DO;
            }

            return result;
        }

        /// <summary>
        /// Depth-first walk of one screen's tree. A checked leaf adds its Port, its Id as TileNum
        /// and its HubId. A checked level-1 node adds a single entry with HubId and TileNum of 4095
        /// and skips its children. Other non-leaf nodes with children are descended into, and
        /// everything else adds nothing.
        /// </summary>
        private void PickupCheckTile(CheckBoxTreeVm treeItem, ref List<CzTilePos> tileList)
        {
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                tileList.Add(new CzTilePos()
                {
                    Port = treeItem.Port,
                    TileNum = treeItem.Id,
                    HubId = treeItem.HubId
                });
                return;
            }
            else if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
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
        /// Same walk as PickupCheckTile but builds CzHubPos: a checked leaf contributes its Id as
        /// HubId, and a checked level-1 node contributes one entry with HubId 4095 without visiting
        /// its children. For example, Port1 checked plus, under an unchecked Port2, a checked leaf
        /// with Port 2 and Id 3 yields {Port1, 4095} and {Port2, 3}.
        /// </summary>
        private void PickupCheckHub(CheckBoxTreeVm treeItem, ref List<CzHubPos> tileList)
        {
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                tileList.Add(new CzHubPos()
                {
                    Port = treeItem.Port,
                    HubId = treeItem.Id
                });
                return;
            }
            else if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
            {
                if (treeItem.IsChecked == true && treeItem.Level == 1)
                {
                    tileList.Add(new CzHubPos()
                    {
                        Port = treeItem.Port,
                        HubId = 4095
                    });
                    return;
                }
                foreach (var sub in treeItem.Children)
                {
                    PickupCheckHub(sub, ref tileList);
                }
            }
        }
        #endregion

        #region 模块重启相关


        /// <summary>
        /// 模块重启
        /// </summary>
        public EErrorCode GetRebootModule(out List<ScreenMaintainReqDto> todoList)
        {
            EErrorCode result = EErrorCode.SUCCESS;
            todoList = new List<ScreenMaintainReqDto>();
            //必须有模块选择
            foreach (var groupSignList in ScreenList)
            {
                foreach (var sign in groupSignList.SignList)
                {
                    //获取选中的模块
                    List<CzTilePos> tileList = new List<CzTilePos>();
                    foreach (CheckBoxTreeVm port in sign.ModuleList)
                    {
                        PickupCheckTile(port, ref tileList);
                    }
                    if (tileList.Count > 0)
                    {
                        ScreenMaintainReqDto to = new ScreenMaintainReqDto();
                        to.ScreenName = sign.SignName;
                        to.ScreenId = ConvertHelper.ToInt32(sign.SignId, 0);
                        // As in UpgradeFile, the last group containing a matching ScreenId
                        // supplies the endpoint.
                        foreach (var remoteItem in MagerScreenManage.Instance.RemoteScreenList)
                        {
                            foreach (var screen in remoteItem.ScreenList)
                            {
                                if (screen.ScreenId == sign.SignId)
                                {
                                    to.HttpPort = screen.HttpRequestPort;
                                    to.HttpIp = screen.HttpRequestIp;
                                    break;
                                }
                            }
                        }
                        to.OperType = OperateType;
                        to.RequestParam = new JalnoRoTileResetParam() { TileList = tileList };
                        todoList.Add(to);
                    }

                }
            }
            if (todoList.Count < 1)
            {
                return EErrorCode.FAILED_LOGIN_TIMEOUT_DO;
            }

            return result;
        }

        #endregion
    }
}
