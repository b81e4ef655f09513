/*
 * Timed screen power page. It keeps exactly eight schedule rows loaded from the current screen's
 * power configuration, toggles an edit mode, and sends the enabled rows through SetPowerSchedule,
 * storing the accepted rules back into the screen configuration. LoadSchedules and SendSchedules
 * are static and work on whatever list they are given, so other view models can share the same
 * load and send steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 定时开关屏设置页
    /// </summary>
    public class PowerScheduleVm : ViewModelBase
    {
        private bool _isEdit;
        private ObservableCollection<PowerScheduleDto> _powerSchedules;

        /// <summary>
        /// 是否为编辑模式
        /// </summary>
        public bool IsEdit
        {
            get { return _isEdit; }
            set { _isEdit = value; OnPropertyChanged("IsEdit"); }
        }

        /// <summary>
        /// 8条开关屏规则
        /// </summary>
        public ObservableCollection<PowerScheduleDto> PowerScheduleList
        {
            get { return _powerSchedules; }
            set { _powerSchedules = value; OnPropertyChanged("PowerScheduleList"); }
        }

        public PowerScheduleVm()
        {
            PowerScheduleList = new ObservableCollection<PowerScheduleDto>();
        }

        public void ChangeEdit()
        {
            IsEdit = !IsEdit;
        }

        /// <summary>
        /// 用当前屏幕的配置刷新规则列表
        /// </summary>
        public void RefreshPowerSchedule()
        {
            LoadSchedules(PowerScheduleList);
        }

        /// <summary>
        /// 用当前屏幕的配置填充8条规则（不足的以默认规则补齐）
        /// </summary>
        internal static void LoadSchedules(ObservableCollection<PowerScheduleDto> list)
        {
            // Null-conditional access means that a missing screen configuration or power
            // configuration simply gives default values in all eight rows.
            var schedules = MagerScreenManage.Instance.GetCurrentScreenConfig()?.PowerConfig?.Schedules;
            list.Clear();
            // There are always exactly eight rows. For example, with three stored rules, rows 0 to
            // 2 come from them and rows 3 to 7 are defaults; rules past the eighth do not appear
            // in the list.
            for (int i = 0; i < 8; i++)
            {
                PowerScheduleDto item;
                if (schedules != null && i < schedules.Count)
                {
                    item = new PowerScheduleDto(schedules[i]);
                }
                else
                {
                    // A default row is dated today for both start and end and uses the time range
                    // 0 to 2359.
                    item = new PowerScheduleDto();
                    item.OnDate = item.EndDate = DateTime.Today;
                    item.StartTime = 0;
                    item.EndTime = 2359;
                }
                list.Add(item);
            }
        }

        /// <summary>
        /// 下发启用的开关屏规则
        /// </summary>
        public EErrorCode ChangePowerSchedule()
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                // Edit mode ends only when the send succeeds, so a failed save leaves the rows
                // editable. Exceptions are logged and reported as EErrorCode.Error.
                ret = SendSchedules(PowerScheduleList);
                if (ret == EErrorCode.Success)
                {
                    IsEdit = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ChangePowerSchedule", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 下发启用的规则，成功后存入当前屏幕配置
        /// </summary>
        internal static EErrorCode SendSchedules(IEnumerable<PowerScheduleDto> list)
        {
            JalnoRoSetPowerScheduleParam param = new JalnoRoSetPowerScheduleParam();
            param.Schedules = new List<CzSchedulePowerRule>();
            // Disabled rows are left out, so with no row enabled an empty rule list is sent.
            foreach (var item in list)
            {
                if (item.IsEnable)
                {
                    param.Schedules.Add(item.ToModel());
                }
            }
            var result = MainHttpMethod.Instance.SetPowerSchedule(param);
            EErrorCode ret = (EErrorCode)result.ErrorCode;
            if (ret == EErrorCode.Success)
            {
                // The configuration keeps the rules the reply returns, or the sent rules when the
                // reply has none. A later LoadSchedules therefore shows only the enabled rules,
                // packed into the first rows, with defaults after them.
                MagerScreenManage.Instance.GetCurrentScreenConfig().PowerConfig.Schedules = result.ReturnData?.Schedules ?? param.Schedules;
            }
            return ret;
        }
    }
}
