/*
 * One row of a component status list, filled from a CzModuleState and, optionally, one warning or
 * fault entry. Its properties do not notify, so a bound view only sees what LoadData set before
 * binding.
 */
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 部件状态列表项（模块/Hub 的状态及其异常描述）
    /// </summary>
    public class ModelStateItemVm : NotifyPropertyBase
    {
        public string Component { get; set; }
        public string Position { get; set; }
        public int Status { get; set; }
        public string StatusDesc { get; set; }
        public string Event { get; set; }
        public string Suggest { get; set; }

        /// <summary>
        /// 加载部件状态
        /// </summary>
        public void LoadData(CzModuleState state)
        {
            Component = state.Component;
            Position = state.Position;
            Status = state.Status;
            // The text is looked up under "ENUM_Status_" plus the numeric status; for example,
            // status 2 reads the resource "ENUM_Status_2".
            StatusDesc = ResourceHelper.GetString("ENUM_Status_" + state.Status);
        }

        /// <summary>
        /// 加载部件状态及一条预警/故障
        /// </summary>
        public void LoadData(CzModuleState state, int tabIndex, CzAbnormalItemDto abnormal)
        {
            // A null abnormal entry sets Event and Suggest to null, which clears values left by an
            // earlier load.
            LoadData(state);
            Event = abnormal?.Event;
            Suggest = abnormal?.Suggest;
        }
    }
}
