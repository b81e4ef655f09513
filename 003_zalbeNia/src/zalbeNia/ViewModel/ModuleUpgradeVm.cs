/*
 * Packages upgrade files and sends them to the modules checked in a port and module tree. The
 * constructor fills FileTypeList with one entry per upgrade file type. InitModuleTrees builds the
 * ALL, port and module tree and pre-checks the module the view selected. UpgradeFile then collects
 * the checked targets and gathers the selected files under the extension each type expects. It
 * bundles them into one tar archive and submits it, storing the returned task id and rate only on
 * success.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 硬件模块升级VM
    /// </summary>
    public class ModuleUpgradeVm : ViewModelBase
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
        /// 硬件模块选择列表
        /// </summary>
        public ObservableCollection<CheckBoxTreeVm> ModuleList
        {
            get { return _moduleList; }
            set { _moduleList = value; OnPropertyChanged("ModuleList"); }
        }
        private ObservableCollection<FileTypeSelectDto> _fileTypeList;
        /// <summary>
        /// 文件类型列表
        /// </summary>
        public ObservableCollection<FileTypeSelectDto> FileTypeList
        {
            get { return _fileTypeList; }
            set { _fileTypeList = value; OnPropertyChanged("FileTypeList"); }
        }

        /// <summary>
        /// 升级任务ID
        /// </summary>
        public long UpgradeTaskId { get; set; }
        /// <summary>
        /// Rate value returned with the task id by the last successful upgrade request; stays 0
        /// until then.
        /// </summary>
        public int UpgradeRate { get; set; }

        public ModuleUpgradeVm()
        {
            Title = ResourceHelper.GetString("Key_模块升级");
            ModuleList = new ObservableCollection<CheckBoxTreeVm>();
            FileTypeList = new ObservableCollection<FileTypeSelectDto>();
            UpgradeTaskId = 0;
            UpgradeRate = 0;
            InitFileTypes();
            
        }

        private void InitFileTypes()
        {
            // Adds one entry per value of EUpgradeFileType, each starting with an empty path. A
            // type is used only after a path is assigned and it is selected.
            foreach (EUpgradeFileType item in (EUpgradeFileType[])Enum.GetValues(typeof(EUpgradeFileType)))
            {
                FileTypeList.Add(new FileTypeSelectDto
                {
                    FileType = item,
                    FilePath = string.Empty
                });
            }
        }

        public void InitModuleTrees(int port, string position)
        {
            CheckBoxTreeVm all = new CheckBoxTreeVm("ALL");
            all.Level = 0;
            // Ordering by port and then global tile number keeps each port's modules together, so
            // a new port node is opened only when the port changes.
            List<JalnoRoModuleDto> modules = MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.OrderBy(x => x.Port).ThenBy(x => x.TileGlobalNum).ToList();
            int tmpPort = -1;
            CheckBoxTreeVm check_port = new CheckBoxTreeVm();
            foreach (var item in modules)
            {
                if (tmpPort < 0)
                {
                    //第一条数据
                    tmpPort = item.Port;
                    // The port node's Port is set when the node is created, since every module
                    // that follows shares it until the port changes.
                    check_port.Port = item.Port;
                    check_port.Level = 1;
                    check_port.NodeName = string.Format("Port{0}", item.Port);
                    all.AppendChildNode(check_port, false);
                }
                if (tmpPort != item.Port)
                {
                    tmpPort = item.Port;
                    check_port = new CheckBoxTreeVm();
                    check_port.Port = item.Port;
                    check_port.Level = 1;
                    check_port.NodeName = string.Format("Port{0}", item.Port);
                    all.AppendChildNode(check_port, false);
                }
                CheckBoxTreeVm check_module = new CheckBoxTreeVm(string.Format("Module {0}", item.Position))
                {
                    Port = item.Port,
                    HubId = item.HubId,
                    Id = item.TileNum,
                    IsLeaf = true,
                    Level = 2,
                    IsChecked = false,
                };
                // The leaf matching both the view's port and position starts checked and is
                // appended with that state.
                if (item.Port == port && item.Position == position)
                {
                    ModulePos = string.Format("Port{0} Module {1}", port + 1, item.Position);
                    check_module.IsChecked = true;
                }
                check_port.AppendChildNode(check_module, check_module.IsChecked);
            }
            // The label is reassigned after the loop from the arguments, one-based, whether or not
            // a module matched. Port 2 with position "5" reads "Port3 Module 5".
            ModulePos = string.Format("Port{0} Module {1}", port + 1, position);
            ModuleList.Add(all);
        }

        public EErrorCode UpgradeFile()
        {
            //模块选择是否有效
            List<CzTilePos> checkList = new List<CzTilePos>();
            foreach (var item in ModuleList)
            {
                PickupCheckTile(item, ref checkList);
            }
            // If no port or module is checked, the upgrade stops here before any file is touched.
            if(checkList.Count < 1)
            {
                return EErrorCode.ModuleSelectError;
            }
            
            //文件选择是否有效
            List<string> files = new List<string>();
            foreach (var item in FileTypeList)
            {
                // A file type is used only when it is selected and has a path; other entries are
                // skipped.
                if (item.IsSelected && !string.IsNullOrEmpty(item.FilePath))
                {
                    string filePath = item.FilePath;
                    string fileExt = EnumConvertHelper.ToExt(item.FileType);
                    // The file's extension is lower-cased before it is compared with the expected
                    // one, so the case of the source name does not matter.
                    if (Path.GetExtension(item.FilePath).ToLower() != fileExt)
                    {
                        //不是这个后缀，重命名后copy
                        try
                        {
                            // A file with a mismatched extension is copied, not renamed, into a
                            // Temp folder under the application base directory. The copy gets a
                            // fresh GUID name, so the source stays unchanged and each copy gets
                            // its own name. An existing file of that name would be overwritten.
                            string dir = Path.Combine(AppContext.BaseDirectory, "Temp");
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            string guid = Guid.NewGuid().ToString("N");
                            filePath = Path.Combine(dir, string.Format("{0}.{1}", guid, fileExt));
                            File.Copy(item.FilePath, filePath, true);
                        }
                        catch (Exception)
                        {
                            // Any failure creating the folder or copying the file ends the upgrade
                            // with this code.
                            return EErrorCode.TileServerFileCopyFailed;
                        }

                    }
                    files.Add(filePath);
                }
            }
            // Having no usable file returns the same code as an empty module selection.
            if(files.Count < 1)
            {
                return EErrorCode.ModuleSelectError;
            }
            //压缩文件到WorkPlace目录
            string targetDir = Path.Combine(Directory.GetCurrentDirectory(), "WorkPlace");
            string packName = string.Format("tiles_{0}.tar", DateTime.Now.ToString("yyyyMMddHHmmss"));
            if (!FileZipHelper.TarFile(files, targetDir, packName))
            {
                return EErrorCode.ModuleFileTarError;
            }
            string packFile = Path.Combine(targetDir, packName);
            // The tar path and target list go out in one call. taskId and rate are copied into the
            // properties only when it reports success, so a failure keeps the previous values.
            EErrorCode eErrorCode = MainHttpMethod.Instance.DoTileUpgrade(packFile, checkList, out long taskId, out int rate);
            if(eErrorCode == EErrorCode.Success)
            {
                UpgradeTaskId = taskId;
                UpgradeRate = rate;
            }
            return eErrorCode;

        }

        /// <summary>
        /// 收集选中的模块
        /// </summary>
        private void PickupCheckTile(CheckBoxTreeVm treeItem, ref List<CzTilePos> tileList)
        {
            // A checked leaf adds its own port, tile number and hub id; unchecked leaves add
            // nothing.
            if (treeItem.IsChecked == true && treeItem.IsLeaf)
            {
                tileList.Add(new CzTilePos { Port = treeItem.Port, TileNum = treeItem.Id, HubId = treeItem.HubId });
            }
            else if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
            {
                // A checked port (level 1) adds a single entry with HubId and TileNum 4095 for the
                // whole port, and its modules are not visited. The root and any unchecked port are
                // searched child by child.
                if (treeItem.IsChecked == true && treeItem.Level == 1)
                {
                    tileList.Add(new CzTilePos
                    {
                        Port = treeItem.Port,
                        HubId = 4095,
                        TileNum = 4095
                    });
                }
                else
                {
                    foreach (var childItem in treeItem.Children)
                    {
                        PickupCheckTile(childItem, ref tileList);
                    }
                }
            }
        }
    }
}
