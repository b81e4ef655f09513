/*
 * Builds a checkable tree of hubs or fans grouped by port for the current screen, lets the user
 * pick an upgrade file for each file type, and sends the chosen files as one tar package to the
 * selected devices. CmpType, fixed in the constructor, decides whether the tree and the upload use
 * hub data or fan data. InitHubTrees must fill HubList before UpgradeFile runs, because
 * UpgradeFile finds the selected devices by walking that tree with PickupCheckHub. After a
 * successful request the server's task id and progress are kept in UpgradeTaskId and UpgradeRate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    public class HubUpgradeVm : ViewModelBase
    {
        #region Private Field
        private string _title;
        private ObservableCollection<CheckBoxTreeVm> _hubList;
        private ObservableCollection<FileTypeSelectDto> _fileTypeList;
        #endregion  Private Field


        #region Public Field
        /// <summary>
        /// Chooses between the hub branch and the fan branch in both InitHubTrees and UpgradeFile.
        /// With any other value InitHubTrees adds nothing to HubList.
        /// </summary>
        public EMagerComponentType CmpType;
        #endregion Public Field

        #region UI Property
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        public ObservableCollection<CheckBoxTreeVm> HubList
        {
            get { return _hubList; }
            set
            {
                _hubList = value;
                OnPropertyChanged("HubList");
            }
        }

        public ObservableCollection<FileTypeSelectDto> FileTypeList
        {
            get { return _fileTypeList; }
            set
            {
                _fileTypeList = value;
                OnPropertyChanged("FileTypeList");
            }
        }

        /// <summary>
        /// Set only after an upgrade request returns NoError, and stays 0 from the constructor
        /// until then.
        /// </summary>
        public long UpgradeTaskId { get; set; }
        public int UpgradeRate { get; set; }

        #endregion UI Property


        #region Private Method
        public HubUpgradeVm(EMagerComponentType component)
        {
            CmpType = component;
            Title = ResourceHelper.GetString("Key_Hub升级");
            HubList = new ObservableCollection<CheckBoxTreeVm>();
            FileTypeList = new ObservableCollection<FileTypeSelectDto>();
            UpgradeTaskId = 0;
            InitFileTypes();
        }

        /// <summary>
        /// Adds one entry per EUpgradeFileType value, each with an empty path, so every file type
        /// is listed whether or not the user later picks a file for it.
        /// </summary>
        private void InitFileTypes()
        {
            foreach (EUpgradeFileType item in Enum.GetValues(typeof(EUpgradeFileType)))
            {
                FileTypeList.Add(new FileTypeSelectDto() { FileType = item, FilePath=string.Empty });
            }
        }
        #endregion Private Method


        #region Public Method
        /// <summary>
        /// Builds one root node "ALL" with a child per port and device leaves under each port, then
        /// appends the root to HubList. Each call appends another root and does not clear earlier
        /// ones. The device matching both port and hubId starts checked. For example, devices on
        /// ports 1, 1, 2 give Port1 with two leaves and Port2 with one. With no devices the root is
        /// still added, with no children.
        /// </summary>
        public void InitHubTrees(int port, int hubId)
        {
            CheckBoxTreeVm currProject = new CheckBoxTreeVm("ALL");
            currProject.Level = 0;
            // -1 means no port node has been filled yet, so the first device fills the NodePort
            // created below instead of making a new one; after that, a new port node is made each
            // time Port changes, which groups correctly only because the list is sorted by Port
            // first.
            int currPort = -1;
            CheckBoxTreeVm NodePort = new CheckBoxTreeVm();
            if (CmpType == EMagerComponentType.Hub)
            {
                // Backup hubs are left out, so they never appear in the tree and cannot be
                // selected for upgrade.
                List<JalnoRoHubDto> hubList = MagerScreenManage.Instance.GetCurrentScreenInfo().HubInfoList.Where(t => !t.IsBackup).OrderBy(x => x.Port).ThenBy(x => x.HubId).ToList();
                foreach (JalnoRoHubDto hubItem in hubList)
                {
                    if (currPort < 0)
                    {
                        currPort = hubItem.Port;
                        NodePort.NodeName = $"Port{hubItem.Port}";
                        NodePort.Port = hubItem.Port;
                        NodePort.Level = 1;
                        currProject.AppendChildNode(NodePort, false);
                    }
                    if (currPort != hubItem.Port)
                    {
                        currPort = hubItem.Port;
                        NodePort = new CheckBoxTreeVm();
                        NodePort.NodeName = $"Port{hubItem.Port}";
                        NodePort.Port = hubItem.Port;
                        NodePort.Level = 1;
                        currProject.AppendChildNode(NodePort, false);
                    }
                    // The label shows the hub's Position, but Id and HubId both hold HubId, and Id
                    // is the value PickupCheckHub sends.
                    CheckBoxTreeVm item = new CheckBoxTreeVm($"Hub-{hubItem.Position}");
                    item.Port = hubItem.Port;
                    item.HubId = hubItem.HubId;
                    item.Id = hubItem.HubId;
                    item.IsLeaf = true;
                    // Leaves share Level 1 with port nodes; PickupCheckHub tests IsLeaf before
                    // Level, so a checked leaf is never treated as a whole port.
                    item.Level = 1;
                    item.IsChecked = false;
                    if (hubItem.Port == port && hubItem.HubId == hubId)
                    {
                        item.IsChecked = true;
                    }
                    NodePort.AppendChildNode(item, item.IsChecked);
                }

                HubList.Add(currProject);
            }
            else if (CmpType == EMagerComponentType.Fan)
            {
                // Fans are not filtered and are labelled by FanId; FanId is stored in the same
                // HubId and Id fields so the selection walk works the same way for both kinds.
                List<JalnoRoFanDto> fanList = MagerScreenManage.Instance.GetCurrentScreenInfo().FanInfoList.OrderBy(x => x.Port).ThenBy(x => x.FanId).ToList();
                foreach (JalnoRoFanDto hubItem in fanList)
                {
                    if (currPort < 0)
                    {
                        currPort = hubItem.Port;
                        NodePort.NodeName = $"Port{hubItem.Port}";
                        NodePort.Port = hubItem.Port;
                        NodePort.Level = 1;
                        currProject.AppendChildNode(NodePort, false);
                    }
                    if (currPort != hubItem.Port)
                    {
                        currPort = hubItem.Port;
                        NodePort = new CheckBoxTreeVm();
                        NodePort.NodeName = $"Port{hubItem.Port}";
                        NodePort.Port = hubItem.Port;
                        NodePort.Level = 1;
                        currProject.AppendChildNode(NodePort, false);
                    }
                    CheckBoxTreeVm item = new CheckBoxTreeVm($"Fan-{hubItem.FanId}");
                    item.Port = hubItem.Port;
                    item.HubId = hubItem.FanId;
                    item.Id = hubItem.FanId;
                    item.IsLeaf = true;
                    item.Level = 1;
                    item.IsChecked = false;
                    if (hubItem.Port == port && hubItem.FanId == hubId)
                    {
                        item.IsChecked = true;
                    }
                    NodePort.AppendChildNode(item, item.IsChecked);
                }

                HubList.Add(currProject);
            }
        }

        /// <summary>
        /// Returns CzErr_NoSelect when no device or no usable file is chosen, CzErr_FileCopy or
        /// CzErr_ZipFile when preparing the package fails, and otherwise the code from the upgrade
        /// request.
        /// </summary>
        public EErrorCode UpgradeFile()
        {
            EErrorCode returnCode = EErrorCode.NoError;
            List<CzHubPos> selectHubs = new List<CzHubPos>();
            foreach (CheckBoxTreeVm treeV in HubList)
            {
                PickupCheckHub(treeV, ref selectHubs);
            }
            if (selectHubs.Count < 1)
            {
                return EErrorCode.CzErr_NoSelect;
            }

            List<string> selectFiles = new List<string>();
            foreach (FileTypeSelectDto item in FileTypeList)
            {
                // A file type counts only if it is ticked and has a path; a ticked type with an
                // empty path is skipped without any error.
                if (item.IsSelected && !string.IsNullOrEmpty(item.FilePath))
                {
                    string curPath = item.FilePath;
                    string ext = EnumConvertHelper.ToExt(item.FileType);
                    // When the file's extension differs from the one ToExt gives for its type, the
                    // file is copied under a fresh random name into a Temp folder below the
                    // application's base directory, and the copy goes into the package. The user's
                    // file is left as it is.
                    if (Path.GetExtension(item.FilePath).ToLower() != ext)
                    {
                        try
                        {
                            string tempPath = Path.Combine(AppContext.BaseDirectory, "Temp");
                            if (!Directory.Exists(tempPath))
                            {
                                Directory.CreateDirectory(tempPath);
                            }
                            string tempName = System.Guid.NewGuid().ToString("N");
                            curPath = System.IO.Path.Combine(tempPath, $"{tempName}.{ext}");
                            File.Copy(item.FilePath, curPath, true);
                        }
                        catch (Exception)
                        {
                            return EErrorCode.CzErr_FileCopy;
                        }
                    }
                    selectFiles.Add(curPath);
                }
            }
            if (selectFiles.Count < 1)
            {
                return EErrorCode.CzErr_NoSelect;
            }

            // The package is written to WorkPlace under the process's current directory, not the
            // base directory used for Temp. Its name is hubs_ followed by a second-resolution
            // timestamp.
            string curDir = Path.Combine(Directory.GetCurrentDirectory(), "WorkPlace");
            string tarPack = $"hubs_{DateTime.Now.ToString("yyyyMMddHHmmss")}.tar";
            if (!FileZipHelper.TarFile(selectFiles, curDir, tarPack))
            {
                return EErrorCode.CzErr_ZipFile;
            }
            string tarPath = Path.Combine(curDir, tarPack);
            if (CmpType == EMagerComponentType.Hub)
            {
                long taskId;
                int per;
                returnCode = MainHttpMethod.Instance.DoHubUpgrade(tarPath, selectHubs, out taskId, out per);
                if (returnCode == EErrorCode.NoError)
                {
                    UpgradeTaskId = taskId;
                    UpgradeRate = per;
                }
            }
            else if (CmpType == EMagerComponentType.Fan)
            {
                // The fan request takes CzFanPos, so each collected position is copied over with
                // its HubId used as the FanId.
                List<CzFanPos> fanList = new List<CzFanPos>();
                foreach (var item in selectHubs)
                {
                    CzFanPos fan = new CzFanPos() { FanId = item.HubId, Port = item.Port };
                    fanList.Add(fan);
                }

                long taskId;
                int per;
                returnCode = MainHttpMethod.Instance.DoFanUpgrade(tarPath, fanList, out taskId, out per);
                if (returnCode == EErrorCode.NoError)
                {
                    UpgradeTaskId = taskId;
                    UpgradeRate = per;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Walks the tree depth first and adds a position for each checked leaf. A Level 1 node
        /// with children whose IsChecked is exactly true becomes a single entry with HubId 4095,
        /// and its children are not visited, so a fully checked port yields one entry rather than
        /// one per device. Any other node with children, including one whose IsChecked is anything
        /// but true, is descended into.
        /// </summary>
        private void PickupCheckHub(CheckBoxTreeVm treeItem, ref List<CzHubPos> hubList)
        {
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                hubList.Add(new CzHubPos { Port = treeItem.Port, HubId = treeItem.Id });
            }
            else if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
            {
                if (treeItem.IsChecked == true && treeItem.Level == 1)
                {
                    // select all for a com
                    hubList.Add(new CzHubPos { Port = treeItem.Port, HubId = 4095 });
                    return;
                }
                foreach (CheckBoxTreeVm childItem in treeItem.Children)
                {
                    PickupCheckHub(childItem, ref hubList);
                }
            }
        }
        #endregion Public Method
    }
}
