/*
 * Holds the drawn state of a screen body: its size, a lookup of hub view models, lists of hub,
 * line and LDU controls, and a bit mask of visible component kinds. Setting ShowComponents
 * compares the old and new masks and acts only on the bits that changed. Bit 1 shows or hides the
 * hub boxes through ScreenHubs.IsVisible, bit 2 redraws each LDU control, and bit 4 refreshes each
 * signal line.
 */
using System.Collections.Generic;
using zalbeNia.UserControls.Components;
using System.Windows;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.ControlVM
{
    public class ScreenBodyVm:NotifyPropertyBase
    {
        /// <summary>
        /// 高度
        /// </summary>
        public int ScrHeight { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int ScrWidth { get; set; }

        /// <summary>
        /// SetComponentVisible reacts only to bits 1, 2 and 4. Changing bit 8 only updates the
        /// stored value.
        /// </summary>
        private int _showComponents; //屏体组件显示的情况 1、箱体 2、电源 4、线 8、插孔  0111
        /// <summary>
        /// 当前显示的组件
        /// </summary>
        public int ShowComponents
        {
            get { return _showComponents; }
            set
            {
                // The old value must be passed before the field is overwritten, because only
                // changed bits are acted on. Example: going from 3 to 6 hides the hubs, leaves the
                // LDUs alone and shows the lines.
                SetComponentVisible(_showComponents, value);
                _showComponents = value;
                OnPropertyChanged("ShowComponents");
            }
        }

        /// <summary>
        /// 屏体的Hub类
        /// </summary>
        public Dictionary<string, ScreenHubVm> HubVmDict { get; set; }

        /// <summary>
        /// HUb列表的显示
        /// </summary>
        public List<ScreenHubModuleControl> HubList { get; set; }

        /// <summary>
        /// 箱体列表的数据
        /// </summary>
        public ScreenHubsVm ScreenHubs { get; set; }

        /// <summary>
        /// 模组信号线列表
        /// </summary>
        public List<SignalLineControl> LineList { get; set; }

        public List<SignalLineControl> TileLineList { get; set; }

        public List<LDUControl> LduList { get; set; }

        /// <summary>
        /// _showComponents starts at 0, so the first assignment treats every set bit as a change.
        /// </summary>
        public ScreenBodyVm()
        {
            HubList = new List<ScreenHubModuleControl>();
            LineList = new List<SignalLineControl>();

            //显示Hub的Rectangle
            ScreenHubs = new ScreenHubsVm();
            ScreenHubs.HubList = new List<PortBoxVm>();
            LduList = new List<LDUControl>();

            HubVmDict = new Dictionary<string, ScreenHubVm>();
        }

        private void SetComponentVisible(int oldValue,int newValue)
        {
            if ((oldValue & 1) != (newValue & 1))
            {
                bool bHubs = (newValue & 1) > 0;
                ScreenHubs.IsVisible = bHubs;
            }
            if ((oldValue & 2) != (newValue & 2))
            {
                bool bLdu = (newValue & 2) > 0;
                foreach (var ldu in LduList)
                {
                    ldu.DrawLDU(bLdu);
                }
            }
            if ((oldValue & 4) != (newValue & 4))
            {
                bool bLine = (newValue & 4) > 0;
                foreach (var line in LineList)
                {
                    line.RefreshLine(false, bLine);
                }
            }
        }
    }
}
