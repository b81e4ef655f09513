/*
 * Detail view model for one module. The DTO constructor copies the module's numbers, status text
 * and readings, and flattens its warning and error lists into one suggestion list.
 * EnableCalibration sends a request that switches calibration on for this module alone and stores
 * the task it starts. Port, HubId and TileNum identify the module in that request, so they must be
 * set, by the DTO constructor or by hand, before it is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 模块详情
    /// </summary>
    public class ModuleInfoVm : ViewModelBase
    {
        public int Port { get; set; }
        public int HubId { get; set; }
        public int TileNum { get; set; }
        /// <summary>
        /// 模块位置
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// 校正任务编号
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 校正任务进度
        /// </summary>
        public int TaskProcess { get; set; }

        public string Title { get; set; }
        public string Temperature { get; set; }
        public string Voltage { get; set; }
        public string PixelError { get; set; }
        public string StateStr { get; set; }

        /// <summary>
        /// 风险/错误建议
        /// </summary>
        public ObservableCollection<SuggestItemDto> SuggestList { get; set; }

        public ModuleInfoVm()
        {
            // The DTO constructor chains to this constructor, so SuggestList is never null
            // whichever constructor is used.
            SuggestList = new ObservableCollection<SuggestItemDto>();
        }

        public ModuleInfoVm(JalnoRoModuleDto itemDto) : this()
        {
            Port = itemDto.Port;
            HubId = itemDto.HubId;
            TileNum = itemDto.TileNum;
            Position = itemDto.Position;
            Title = string.Format("{0} {1}", ResourceHelper.GetString("Key_模块"), itemDto.Position);
            // The state text is wrapped in full-width brackets; for example, status 1 shows the
            // resource "ENUM_OvStatus_1" as 【text】.
            StateStr = $"【{ResourceHelper.GetString("ENUM_OvStatus_" + itemDto.Status)}】";
            Temperature = itemDto.Temperature;
            Voltage = itemDto.Voltage;
            PixelError = itemDto.PixelError;
            // Warnings are listed first, then errors, each as its event text and suggestion. A
            // null list adds nothing instead of throwing.
            foreach (var item in itemDto.WarnList ?? new List<CzAbnormalItemDto>())
            {
                SuggestList.Add(new SuggestItemDto { ErrorDesc = item.Event, Suggest = item.Suggest });
            }
            foreach (var item in itemDto.ErrorList ?? new List<CzAbnormalItemDto>())
            {
                SuggestList.Add(new SuggestItemDto { ErrorDesc = item.Event, Suggest = item.Suggest });
            }
        }

        /// <summary>
        /// 打开本模块的校正
        /// </summary>
        public EErrorCode EnableCalibration()
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                JalnoRoModuleCalibrateParam param = new JalnoRoModuleCalibrateParam();
                // A one-item list with Enable = 1 turns calibration on for this module only.
                param.TileList = new List<JalnoRoModuleCalibrateItem>
                {
                    new JalnoRoModuleCalibrateItem { Port = Port, HubId = HubId, TileNum = TileNum, Enable = 1 }
                };
                Task<JalnoRoDoTaskResult> task = MainHttpMethod.Instance.SwitchModuleCalibrate(param);
                // Blocks until the request completes. A failing task throws here, and the catch
                // below logs it and returns EErrorCode.Error.
                task.Wait();
                ret = (EErrorCode)task.Result.ErrorCode;
                // TaskId and TaskProcess change only on success with returned data, otherwise they
                // keep earlier values. They do not notify, so a bound view does not see the
                // update.
                if (ret == EErrorCode.Success && task.Result.ReturnData != null)
                {
                    TaskId = task.Result.ReturnData.TaskId;
                    TaskProcess = task.Result.ReturnData.Progress;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("EnableCalibration", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }
    }
}
