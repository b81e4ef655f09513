/*
 * View model for a report page with tabs that swap the shown content among four list controls.
 * Each SkipTo method creates its control on first use, caches it in pageDict under a fixed key and
 * puts it in ContentModel. Returning to a tab therefore shows the same control instance again.
 * GetHasFan queries the server and returns the answer; it does not set HasFan.
 */
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.UserControls;
using zalbeNia.UserControls.Check;
using zalbeNia.ViewModel.ControlVM;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
namespace zalbeNia.ViewModel.MenuItem
{
    //设备检测报告vm
    public class DeviceReportVm:ViewModelBase
    {
        /// <summary>
        /// Page cache keyed 1 for CheckReportListControl, 2 for ReportListControl, 3 for
        /// HubListControl and 4 for FanListControl, matching the SkipTo methods.
        /// </summary>
        Dictionary<int, UIElement> pageDict { get; set; } = new Dictionary<int, UIElement>();
        private int _tabIndex = 0;
        private object _contentModel;
        private bool _hasFan;

        public int TabIndex
        {
            get
            {
                return _tabIndex;
            }
            set
            {
                _tabIndex = value;
                OnPropertyChanged("TabIndex");
            }
        }

        public object ContentModel
        {
            get
            {
                return _contentModel;
            }
            set
            {
                _contentModel = value;
                OnPropertyChanged("ContentModel");
            }
        }

        public bool HasFan
        {
            get
            {
                return _hasFan;
            }
            set
            {
                _hasFan = value;
                OnPropertyChanged("HasFan");
            }
        }

        public DeviceReportVm()
        {
            pageDict = new Dictionary<int, UIElement>();

            CheckReportListControl view = new CheckReportListControl();
            // Page 1 is built here, but ContentModel stays unset until SkipToCheckReportList is
            // called.
            pageDict.Add(1, view);
            TabIndex = 1;
            HasFan = false;
        }

        public bool GetHasFan()
        {
            bool val = false;
            Task<JalnoRoHasFanResult> ret = MainHttpMethod.Instance.GetHasFans(null);
            // Wait blocks the calling thread until the request finishes. Any error code other than
            // success makes the method return false.
            ret.Wait();
            JalnoRoHasFanResult rs = ret.Result;
            if (rs.ErrorCode == (int)ErrorState.SUCCESS)
            {
                val = rs.ReturnData.FanEnble;
            }
            return val;
        }

        public void SkipToCheckReportList()
        {
            // The control is created only on the first visit; later calls reuse the cached
            // instance.
            if (!pageDict.ContainsKey(1))
            {
                CheckReportListControl view = new CheckReportListControl();
                pageDict.Add(1, view);
            }
            ContentModel = pageDict[1];
        }
        public void SkipToTileList()
        {
            if (!pageDict.ContainsKey(2))
            {
                ReportListControl view = new ReportListControl();
                pageDict.Add(2, view);
            }
            ContentModel = pageDict[2];
        }

        public void SkipToHubList()
        {
            if (!pageDict.ContainsKey(3))
            {
                HubListControl view = new HubListControl();
                pageDict.Add(3, view);
            }
            ContentModel = pageDict[3];
        }

        public void SkipToFanList()
        {
            if (!pageDict.ContainsKey(4))
            {
                FanListControl view = new FanListControl();
                pageDict.Add(4, view);
            }
            ContentModel = pageDict[4];
        }
    }
}
