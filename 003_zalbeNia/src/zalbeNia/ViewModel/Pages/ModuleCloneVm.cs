/*
 * Module clone page model built on HubCloneVm with the module component type. InitCmpTrees builds
 * a three-level checkbox tree (all, port, module) and a matching source list from the current
 * screen's module list. DoClone then sends the chosen source module and the checked destination
 * modules as one clone request and records the task it starts. InitCmpTrees has to run first,
 * because it fills the lists the source and destination choices come from.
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
    /// <summary>
    /// 模块克隆
    /// </summary>
    public class ModuleCloneVm : HubCloneVm
    {
        public ModuleCloneVm() : base(EMagerComponentType.Module)
        {
            Title = ResourceHelper.GetString("Key_模块克隆");
            DstTree.IsTile = true;
        }

        /// <summary>
        /// 加载模块树形图
        /// </summary>
        public override void InitCmpTrees()
        {
            SrcList.Clear();
            DstTree.TreeData.Clear();
            DstTree.SelectedNodeList.Clear();
            var allNode = new CheckBoxTreeVm("ALL");
            allNode.Level = 0;
            // lastPort starts at -1, so the first module always opens a port node. The first port
            // reuses the node created on the next line; every later port gets a new one.
            int lastPort = -1;
            CheckBoxTreeVm portNode = new CheckBoxTreeVm();
            // Sorting by port and then by global tile number keeps each port's modules together,
            // which the single lastPort comparison relies on. For example, modules on ports 1, 1,
            // 2 give Port1 with two children and Port2 with one.
            foreach (var tile in MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.OrderBy(x => x.Port).ThenBy(x => x.TileGlobalNum).ToList())
            {
                if (lastPort != tile.Port)
                {
                    if (lastPort >= 0)
                    {
                        portNode = new CheckBoxTreeVm();
                    }
                    lastPort = tile.Port;
                    portNode.Port = tile.Port;
                    portNode.Level = 1;
                    portNode.NodeName = string.Format("Port{0}", tile.Port);
                    allNode.AppendChildNode(portNode, false);
                }
                var tileNode = new CheckBoxTreeVm(string.Format("Module {0}", tile.Position));
                tileNode.Port = tile.Port;
                tileNode.HubId = tile.HubId;
                tileNode.Id = tile.TileNum;
                tileNode.IsLeaf = true;
                tileNode.Level = 2;
                tileNode.IsChecked = false;
                // SrcList gets one entry per module, in tree order. Each entry's value carries the
                // port, hub and tile number that the clone request uses to identify the module.
                SrcList.Add(new CmbBindingModel
                {
                    DisplayName = tileNode.NodeName,
                    OptionValue = new CzTilePos { Port = tile.Port, HubId = tile.HubId, TileNum = tile.TileNum }
                });
                portNode.AppendChildNode(tileNode, tileNode.IsChecked);
            }
            DstTree.TreeData.Add(allNode);
        }

        #region 任务执行功能
        public override EErrorCode DoClone()
        {
            EErrorCode errorCode = EErrorCode.Success;
            int fileType = ChosenFileType();
            // Returns Error_FormDataInvalid without any request when no file type is chosen
            // (ChosenFileType gives 0), no source module is set, or no destination is selected.
            if (fileType == 0 || SrcModule == null || DstTree.SelectedNodeList.Count < 1)
            {
                return EErrorCode.Error_FormDataInvalid;
            }
            JalnoRoTileCloneParam param = new JalnoRoTileCloneParam();
            param.FileType = fileType;
            param.SourceTile = SrcModule.OptionValue as CzTilePos;
            // Each selected node's OptionValue is cast with as, so a value that is not a CzTilePos
            // becomes null in the destination list.
            param.DestinateTiles = DstTree.SelectedNodeList.Select(t => t.OptionValue as CzTilePos).ToList();
            var taskResultTask = MainHttpMethod.Instance.DoTileClone(param);
            // Wait blocks the calling thread until the HTTP call finishes, and a failure of the
            // task propagates to the caller.
            taskResultTask.Wait();
            var taskResult = taskResultTask.Result;
            errorCode = (EErrorCode)(taskResult.ErrorCode);
            if (errorCode == EErrorCode.Success)
            {
                // Only a successful reply updates the task id and progress. With an error code,
                // both keep their previous values.
                CloneTaskId = taskResult.ReturnData.TaskId;
                CloneRate = taskResult.ReturnData.Progress;
            }
            return errorCode;
        }
        #endregion
    }
}
