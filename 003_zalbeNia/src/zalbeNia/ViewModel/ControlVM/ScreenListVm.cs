/*
 * Builds and edits a two-level tree of screen groups and their screens for one configuration rule,
 * and sends the chosen screen scope back to the server. SetOperSreens must run first: it stores
 * the rule id and fills ScreenList from MagerScreenManage's remote group list, read-only or
 * editable depending on the operation type. The view then toggles leaf checkboxes, SelectChange
 * turns the checked leaves into a display string, and ChangeScope collects their ids and posts
 * them under the stored rule id. Both server calls block the calling thread until their task
 * completes.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    using jalnoRo.Common;
    using jalnoRo.Common.EnumFiles;
    using jalnoRo.ScreenModel;
    using jalnoRo.ScreenModel.Models.HttpUtilities;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    public class ScreenListVm : NotifyPropertyBase
    {
        /// <summary>
        /// Top-level entries are group nodes and their Children are screen leaves; SelectChange and
        /// ChangeScope read only these two levels, so deeper nesting would be ignored.
        /// </summary>
        private ObservableCollection<SignTreeItemVm> _screenList;
        public ObservableCollection<SignTreeItemVm> ScreenList
        {
            get { return _screenList; }
            set { _screenList = value; OnPropertyChanged("ScreenList"); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        private bool _isEdit;
        public bool IsEdit
        {
            get { return _isEdit; }
            set { _isEdit = value; OnPropertyChanged("IsEdit"); }
        }

        private string _selectedText;
        public string SelectedText
        {
            get { return _selectedText; }
            set { _selectedText = value; OnPropertyChanged("SelectedText"); }
        }

        /// <summary>
        /// Rule id captured by SetOperSreens and sent by ChangeScope; it stays empty until
        /// SetOperSreens has run.
        /// </summary>
        private string _curRuleId;

        public ScreenListVm()
        {
            ScreenList = new ObservableCollection<SignTreeItemVm>();
            Title = zalbeNia.Common.ResourceHelper.GetString("Key_范围选择");
            IsEdit = false;
            _curRuleId = string.Empty;
        }

        /// <summary>
        /// Rebuilds SelectedText from scratch on each call, so it can be called after every
        /// checkbox change without clearing first.
        /// </summary>
        public void SelectChange()
        {
            var selectedText = new System.Text.StringBuilder();
            foreach ( var node in ScreenList)
            {
                foreach (var subNode in node.Children)
                {
                    if (subNode.IsChecked??false)
                    {
                        // Each checked name gets a trailing separator, so screens "A" and "B" give
                        // "A;B;", and no checked screens give an empty string.
                        selectedText.AppendFormat("{0};", subNode.NodeName);
                    }
                }
            }
            SelectedText = selectedText.ToString();
        }

        /// <summary>
        /// Treats a null IsChecked as unchecked, and group nodes' own check state is never read,
        /// only their leaves.
        /// </summary>
        public EErrorCode ChangeScope()
        {
            var selects = new List<int>();
            foreach (var node in ScreenList)
            {
                foreach (var subNode in node.Children)
                {
                    if (subNode.IsChecked ?? false)
                    {
                        selects.Add(subNode.Id);
                    }
                }
            }

            // With nothing selected, returns early without contacting the server.
            if (selects.Count < 1)
            {
                return EErrorCode.ParamsInvalid;
            }
            // The ids go out as one serialized string, not as a list field, so the request carries
            // the whole selection in ScreenIds.
            ConfigRuleScreenParam reqParams = new ConfigRuleScreenParam()
            {
                RuleId = _curRuleId,
                ScreenIds = SerializerHelper.SerializeToString(selects, false)
            };
            Task<EErrorCode> taskRes = MainHttpMethod.Instance.SetConfigSreensScope(reqParams);
            // Wait blocks until the HTTP task finishes, and the result is the server's error code.
            taskRes.Wait();
            return taskRes.Result;
        }

        /// <summary>
        /// Called once per rule being shown; it clears and rebuilds ScreenList, so any earlier
        /// check state is discarded.
        /// </summary>
        public void SetOperSreens(EOperationType opType, CmConfigRuleDto objDto)
        {
            _curRuleId = objDto.RuleId;
            // View mode lists only screens already assigned to the rule, all checked and disabled,
            // and sets IsEdit false.
            if (opType == EOperationType.Look)
            {
                ScreenList.Clear();
                foreach( var groupInfo in MagerScreenManage.Instance.RemoteScreenList)
                {
                    // Group status starts at 1 and is raised by its screens with precedence 3 over
                    // 2 over 4 over 1, and other values leave it unchanged. For example, screen
                    // statuses 4, 2, 1 move it 1 to 4 to 2 and it stays 2.
                    var groupStatus = 1;
                    SignTreeItemVm node = new SignTreeItemVm()
                    {
                        NodeName = string.Format("{0}-{1}", groupInfo.GroupName, groupInfo.OrgName),
                        Id = ConvertHelper.ToInt32(groupInfo.GroupId, 0),
                        IsLeaf = false,
                        IsChecked = false,
                        StatusStr = string.Empty
                    };
                    foreach ( var screenInfo in groupInfo.ScreenList)
                    {
                        if (screenInfo.Status == 3)
                        {
                            groupStatus = screenInfo.Status;
                        }
                        else if (screenInfo.Status == 2)
                        {
                            if (groupStatus != 3)
                            {
                                groupStatus = screenInfo.Status;
                            }
                        }
                        else if (screenInfo.Status == 4)
                        {
                            if (groupStatus == 1)
                            {
                                groupStatus = screenInfo.Status;
                            }
                        }
                        // Matches by ItemId against the rule's screens, so screens not in the rule
                        // are left out entirely in this mode.
                        if (objDto.Screens.Any(t => t.ItemId == screenInfo.ScreenId))
                        {
                            SignTreeItemVm subNode = new SignTreeItemVm()
                            {
                                NodeName = screenInfo.ScreenName,
                                Id = ConvertHelper.ToInt32(screenInfo.ScreenId, 0),
                                IsLeaf = true,
                                IsChecked = true,
                                IsEnable = false,
                                Status = screenInfo.Status,
                                StatusStr = zalbeNia.Common.ResourceHelper.GetString(string.Format("ENUM_Status_{0}", screenInfo.Status))
                            };

                            node.Children.Add(subNode);
                        }
                    }
                    node.Status = groupStatus;
                    // Groups with no matching screens are dropped, so in view mode only groups
                    // that hold at least one assigned screen appear.
                    if (node.Children.Count > 0)
                    {
                        ScreenList.Add(node);
                    }
                }
                IsEdit = false;
            }
            else if(opType == EOperationType.Modify)
            {
                // Edit mode first asks the server which screens this rule may use, blocking until
                // the reply arrives.
                Task<CzCloudGetDataItemListResponse> taskRes = MainHttpMethod.Instance.GetConfigAvailableScreens(objDto.ConfigType, _curRuleId);
                taskRes.Wait();
                var availScreen = taskRes.Result;
                List<DataItemDto> availItem = new List<DataItemDto>();
                // On a nonzero error code availItem stays empty, so every screen below becomes
                // disabled while its checked state still reflects the rule.
                if(availScreen.ErrorCode == 0)
                {
                    availItem = availScreen.Data.ItemList;
                }
                ScreenList.Clear();
                foreach (var groupInfo in MagerScreenManage.Instance.RemoteScreenList)
                {
                    var groupStatus = 1;
                    SignTreeItemVm node = new SignTreeItemVm()
                    {
                        NodeName = string.Format("{0}-{1}", groupInfo.GroupName, groupInfo.OrgName),
                        Id = ConvertHelper.ToInt32(groupInfo.GroupId, 0),
                        IsLeaf = false,
                        IsChecked = false,
                        StatusStr = string.Empty
                    };
                    foreach (var screenInfo in groupInfo.ScreenList)
                    {
                        if (screenInfo.Status == 3)
                        {
                            groupStatus = screenInfo.Status;
                        }
                        else if (screenInfo.Status == 2)
                        {
                            if (groupStatus != 3)
                            {
                                groupStatus = screenInfo.Status;
                            }
                        }
                        else if (screenInfo.Status == 4)
                        {
                            if (groupStatus == 1)
                            {
                                groupStatus = screenInfo.Status;
                            }
                        }
                        {
                            SignTreeItemVm subNode = new SignTreeItemVm()
                            {
                                NodeName = screenInfo.ScreenName,
                                Id = ConvertHelper.ToInt32(screenInfo.ScreenId, 0),
                                IsLeaf = true

                            };
                            // Unlike view mode, every screen of every group is added; membership
                            // in the rule only decides the initial check state.
                            if (objDto.Screens.Any(t => t.ItemId == screenInfo.ScreenId))
                            {
                                subNode.IsChecked = true;
                            }
                            else
                            {
                                subNode.IsChecked = false;
                            }
                            // A screen can be checked yet disabled when the rule holds it but the
                            // server no longer lists it as available.
                            if (availItem.Any(t => t.ItemId == screenInfo.ScreenId))
                            {
                                subNode.IsEnable = true;
                            }
                            else
                            {
                                subNode.IsEnable = false;
                            }
                            subNode.Status = screenInfo.Status;
                            subNode.StatusStr = zalbeNia.Common.ResourceHelper.GetString(string.Format("ENUM_Status_{0}", screenInfo.Status));
                            node.Children.Add(subNode);
                        }
                    }
                    node.Status = groupStatus;
                    if (node.Children.Count > 0)
                    {
                        ScreenList.Add(node);
                    }
                }
                // Refreshes SelectedText so it matches the pre-checked screens before the user
                // edits anything.
                SelectChange();
                IsEdit = true;
            }
        }
    }
}
