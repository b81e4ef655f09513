/*
 * Summary counts and MAC address for the overview page, recomputed from the current screen and
 * sign on each call to MakeInformation; the setters notify so the bound view updates.
 */
using System.Linq;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 概览页屏体基础信息
    /// </summary>
    public class BasicInfoVM : NotifyPropertyBase
    {
        private string _macAddr;
        private int _moduleCount;
        private int _hubCount;
        private int _fanCount;

        public string MacAddr
        {
            get { return _macAddr; }
            set { _macAddr = value; OnPropertyChanged("MacAddr"); }
        }

        public int ModuleCount
        {
            get { return _moduleCount; }
            set { _moduleCount = value; OnPropertyChanged("ModuleCount"); }
        }

        public int HubCount
        {
            get { return _hubCount; }
            set { _hubCount = value; OnPropertyChanged("HubCount"); }
        }

        public int FanCount
        {
            get { return _fanCount; }
            set { _fanCount = value; OnPropertyChanged("FanCount"); }
        }

        /// <summary>
        /// 根据当前屏体数据生成基础信息
        /// </summary>
        public void MakeInformation()
        {
            MagerScreen screen = MagerScreenManage.Instance.GetCurrentScreenInfo();
            // A missing screen or a missing list counts as 0.
            ModuleCount = screen?.ModuleInfoList?.Count ?? 0;
            // Backup hubs are excluded, so 4 hubs with 1 backup give a HubCount of 3.
            HubCount = screen?.HubInfoList?.Count(t => !t.IsBackup) ?? 0;
            FanCount = screen?.FanInfoList?.Count ?? 0;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            // Empty string if any step of the chain is null.
            MacAddr = sign?.GetMainSystemInfo()?.SystemInfo?.MacAddr ?? string.Empty;
        }
    }
}
