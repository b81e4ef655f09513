/*
 * Builds a two-level tree of remote screens, grouped by group and organization, for display.
 * RefreshScreenList rebuilds RemoteList from the shared remote screen list each time SearchKey
 * changes. It rolls each group's screen statuses into one group status and keeps only screens
 * whose name contains the search key. NoRemoteList tracks whether any group was added, and Clear
 * empties the tree and resets the counters and names.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel.ControlVM
{
    public class CloudScreensVm : NotifyPropertyBase
    {
        private ObservableCollection<SignTreeItemVm> _remoteScreens = null;
        private string _screenName;
        private string _groupName;
        private bool _noRemoteList;
        private string _searchKey;

        public ObservableCollection<SignTreeItemVm> RemoteList
        {
            get { return _remoteScreens; }
            set
            {
                _remoteScreens = value;
                OnPropertyChanged();
            }
        }

        public string ScreenName
        {
            get { return _screenName; }
            set
            {
                _screenName = value;
                OnPropertyChanged();
            }
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                OnPropertyChanged();
            }
        }
        public bool NoRemoteList
        {
            get { return _noRemoteList; }
            set
            {
                _noRemoteList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These counters are not computed from RemoteList here; only Clear changes them in this
        /// class.
        /// </summary>
        public int NormalCount { get; set; }
        public int RiskCount { get; set; }
        public int ErrorCount { get; set; }
        public int OfflineCount { get; set; }

        public int RemoteScreenId { get; set; }

        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                _searchKey = value;
                // The tree is rebuilt before the change is announced, so each keystroke bound to
                // SearchKey triggers a full rebuild.
                RefreshScreenList();
                OnPropertyChanged();
            }
        }

        public CloudScreensVm()
        {
            RemoteList = new ObservableCollection<SignTreeItemVm>();
            ScreenName = ResourceHelper.GetString("Key_缺省屏");
            GroupName = ResourceHelper.GetString("Key_缺省组");
            // Starts true because the list is empty until the first refresh.
            NoRemoteList = true;
        }

        public void RefreshScreenList()
        {
            // The tree is rebuilt from scratch on each call; previous nodes and their expansion
            // state are discarded.
            RemoteList.Clear();
            var all = MagerScreenManage.Instance.RemoteScreenList;
            foreach (var item in all)
            {
                var groupNode = new SignTreeItemVm()
                {
                    IsLeaf = false,
                    Id = ConvertHelper.ToInt32(item.GroupId),
                    NodeName = $"{item.GroupName}-{item.OrgName}",
                    StatusStr = string.Empty
                };

                // This starting value stays as is for a group with no screens, or whose screens
                // all have statuses other than 1, 2 or 3.
                var gStatus = 4;
                foreach (var s in item.ScreenList)
                {
                    var node = new SignTreeItemVm()
                    {
                        IsLeaf = true,
                        Id = ConvertHelper.ToInt32(s.ScreenId),
                        Status = s.Status,
                        StatusStr = ResourceHelper.GetString($"ENUM_Status_{s.Status}"),
                        NodeName = s.ScreenName
                    };

                    // Precedence is 3 over 2 over 1 over the starting 4. For example, statuses [1,
                    // 2, 1] end as 2, [2, 3, 1] as 3, and [1] as 1.
                    if (s.Status == 3)
                    {
                        gStatus = s.Status;
                    }
                    else if (s.Status == 2)
                    {
                        if (gStatus != 3)
                        {
                            gStatus = s.Status;
                        }
                    }
                    else if (s.Status == 1)
                    {
                        if (gStatus == 4)
                        {
                            gStatus = s.Status;
                        }
                    }
                    // Filtering comes after the status roll-up, so a group's status reflects all
                    // its screens even when some are hidden; Contains is a case-sensitive ordinal
                    // match.
                    if (!string.IsNullOrEmpty(SearchKey))
                    {
                        if (s.ScreenName.Contains(SearchKey))
                        {
                            groupNode.Children.Add(node);
                        }
                    }
                    else
                    {
                        groupNode.Children.Add(node);
                    }
                }

                groupNode.Status = gStatus;
                groupNode.IsExpanded = true;
                // A group is added even when the search leaves it with no children.
                RemoteList.Add(groupNode);
            }
            // This counts groups, not screens, so a search that matches nothing still leaves
            // NoRemoteList false while any group exists.
            if (RemoteList.Count > 0 )
            {
                NoRemoteList = false;
            }
            else
            {
                NoRemoteList = true;
            }
        }

        public void Clear()
        {
            NormalCount = 0;
            RiskCount = 0;
            ErrorCount = 0;
            OfflineCount = 0;

            // Names become empty rather than the constructor's defaults.
            ScreenName = string.Empty;
            GroupName = string.Empty;
            RemoteList.Clear();
            NoRemoteList = true;

        }
    }
}
