/*
 * Turns the warning and error entries of the current screen into a status level and an abnormal
 * count for three parts: the sending card, read from the main system info of the current sign, the
 * hubs and the modules. UpdateStatistics reads both sources from the MagerScreenManage singleton
 * and writes the status and count properties. Each count setter works with ShowMain to decide
 * whether that part's tip flag is on. InitSuggestList gathers the entries of one chosen part,
 * groups them by Event into SuggestList, and sets Header and SuggestTips. Every setter raises
 * OnPropertyChanged with its property name as a string literal, so renaming a property means
 * editing that string too.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// The three tip flags depend on two inputs, a part's abnormal count and _showMain, and the
    /// count setters and the ShowMain setter each recompute them, so the tips stay consistent
    /// whichever is set last.
    /// </summary>
    public class StatusStatVm : NotifyPropertyBase
    {
        #region 成员变量

        /// <summary>
        /// The status fields take the levels assigned in UpdateStatistics: 1 when a part has no
        /// entries, 2 when it has warnings only, and 3 when it has any error.
        /// </summary>
        private int _sendCardStatus;
        private int _sendCardAbnormalCount;
        private int _moduleStatus;
        private int _moduleAbnormalCount;
        private int _hubStatus;
        private int _hubAbnormalCount;
        private bool _sendCardTips;
        private bool _moduleTips;
        private bool _hubTips;
        /// <summary>
        /// Starts false, so counts set before ShowMain becomes true leave every tip off until the
        /// ShowMain setter re-evaluates them.
        /// </summary>
        private bool _showMain = false;
        private string _header;

        #endregion


        #region 属性

        /// <summary>
        /// 发送卡的状态
        /// </summary>
        public int SendCardStatus
        {
            set
            {
                _sendCardStatus = value;
                OnPropertyChanged("SendCardStatus");
            }
            get => _sendCardStatus;
        }

        /// <summary>
        /// 发送卡异常次数
        /// </summary>
        public int SendCardAbnormalCount
        {
            set
            {
                _sendCardAbnormalCount = value;

                // The tip is on only when the count is non-zero and the main view is shown. For
                // example, a count of 3 with _showMain false gives false, and a later ShowMain =
                // true turns it on through the ShowMain setter.
                if (value == 0 || !_showMain)
                {
                    SendCardTips = false;
                }
                else
                {
                    SendCardTips = true;
                }

                OnPropertyChanged("SendCardAbnormalCount");
            }
            get => _sendCardAbnormalCount;
        }

        /// <summary>
        /// 发送卡是否显示异常提示
        /// </summary>
        public bool SendCardTips
        {
            set
            {
                _sendCardTips = value;
                OnPropertyChanged("SendCardTips");
            }
            get => _sendCardTips;
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool ShowMain
        {
            set
            {
                _showMain = value;

                // Hiding clears all three tips. Showing only switches on the tips whose counts are
                // above zero; the others keep the false value that hiding or their own count
                // setter left.
                if (!_showMain)
                {
                    ModuleTips = false;
                    SendCardTips = false;
                    HubTips = false;
                }
                else
                {
                    if (_sendCardAbnormalCount > 0)
                    {
                        SendCardTips = true;
                    }

                    if (_hubAbnormalCount > 0)
                    {
                        HubTips = true;
                    }

                    if (_moduleAbnormalCount > 0)
                    {
                        ModuleTips = true;
                    }
                }

                OnPropertyChanged("ShowMain");
            }
            get => _showMain;
        }
        /// <summary>
        /// 模组状态
        /// </summary>
        public int ModuleStatus
        {
            set
            {
                _moduleStatus = value;
                OnPropertyChanged("ModuleStatus");
            }
            get => _moduleStatus;
        }

        /// <summary>
        /// 模组异常次数
        /// </summary>
        public int ModuleAbnormalCount
        {
            set
            {
                _moduleAbnormalCount = value;

                // Same rule as the sending card: the module tip needs a non-zero count and a shown
                // main view.
                if (value == 0 || !_showMain)
                {
                    ModuleTips = false;
                }
                else
                {
                    ModuleTips = true;
                }

                OnPropertyChanged("ModuleAbnormalCount");
            }
            get => _moduleAbnormalCount;
        }

        /// <summary>
        /// 是否显示异常提示
        /// </summary>
        public bool ModuleTips
        {
            set
            {
                _moduleTips = value;
                OnPropertyChanged("ModuleTips");
            }
            get => _moduleTips;
        }

        public int HubStatus
        {
            set
            {
                _hubStatus = value;
                OnPropertyChanged("HubStatus");
            }
            get => _hubStatus;
        }
        /// <summary>
        /// Hub异常次数
        /// </summary>
        public int HubAbnormalCount
        {
            set
            {
                _hubAbnormalCount = value;

                // Same rule for hubs: the tip is on only for a non-zero count while ShowMain is
                // true.
                if (value == 0 || !_showMain)
                {
                    HubTips = false;
                }
                else
                {
                    HubTips = true;
                }

                OnPropertyChanged("HubAbnormalCount");
            }
            get => _hubAbnormalCount;
        }

        /// <summary>
        /// 标题栏文字
        /// </summary>
        public string Header
        {
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
            get => _header;
        }

        public bool HubTips
        {
            set
            {
                _hubTips = value;
                OnPropertyChanged("HubTips");
            }
            get => _hubTips;
        }

        /// <summary>
        /// 可能存在的错误原因
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SuggestItemDto> SuggestList
        {
            get => _suggestList;
            set
            {
                _suggestList = value;
                OnPropertyChanged("SuggestList");
            }
        }

        /// <summary>
        /// Replacing this instance raises SuggestList. InitSuggestList instead clears and adds to
        /// the existing instance, and those changes are reported by the collection itself.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SuggestItemDto> _suggestList;

        /// <summary>
        /// InitSuggestList sets this to true when it produces no suggestions and to false
        /// otherwise.
        /// </summary>
        public bool SuggestTips
        {
            get => _suggestTips;
            set
            {
                _suggestTips = value;
                OnPropertyChanged("SuggestTips");
            }
        }

        private bool _suggestTips;

        /// <summary>
        /// 页签的index
        /// </summary>
        public int TabIndex
        {
            get => _tabIndex;
            set
            {
                _tabIndex = value;
                OnPropertyChanged("TabIndex");
            }
        }

        private int _tabIndex;
        #endregion

        #region 构造函数
        /// <summary>
        /// Starts in the no-entries state: every status is 1, the suggestion list is empty with
        /// SuggestTips true, and ShowMain stays false, so no tip shows.
        /// </summary>
        public StatusStatVm()
        {
            SuggestList = new System.Collections.ObjectModel.ObservableCollection<SuggestItemDto>();
            SendCardStatus = 1;
            HubStatus = 1;
            ModuleStatus = 1;
            SuggestTips = true;
        }
        #endregion

        #region 功能函数

        /// <summary>
        /// 刷新状态数据
        /// </summary>
        public void UpdateStatistics()
        {
            ModuleStatus = 1;
            int sendCardAbnormalCount = 0;
            int sendCardStatus = 1;
            // The null-conditional means a missing current sign leaves singInfo null, and the
            // sending card then reports status 1 with a count of 0.
            var singInfo = MagerScreenManage.Instance.GetCurrentSign()?.GetMainSystemInfo();
            var screenInfo = MagerScreenManage.Instance.GetCurrentScreenInfo();
            #region 发送卡状态处理
            if (singInfo != null)
            {
                if (singInfo.WarnList.Count > 0)
                {
                    sendCardStatus = 2;
                    sendCardAbnormalCount += singInfo.WarnList.Count;
                }
                // Errors are checked after warnings, so errors win. For example, 2 warnings and 1
                // error give status 3 with a count of 3.
                if (singInfo.ErrorList.Count > 0)
                {
                    sendCardStatus = 3;
                    sendCardAbnormalCount += singInfo.ErrorList.Count;
                }
            }
            SendCardStatus = sendCardStatus;
            // Assigning the count runs its setter, which also updates SendCardTips according to
            // ShowMain.
            SendCardAbnormalCount = sendCardAbnormalCount;
            #endregion


            #region Hub状态
            int hubAbnormalCount = 0;
            int hubStatus = 1;

            // The status ends as the worst level over all hubs. The check against 3 keeps a later
            // hub that has only warnings from lowering an earlier error: hub A with an error and
            // hub B with warnings give 3. Hubs whose lists are null are skipped.
            foreach (var hub in screenInfo.HubInfoList)
            {
                if (hub.WarnList != null && hub.WarnList.Count > 0)
                {
                    hubAbnormalCount += hub.WarnList.Count;
                    if (hubStatus != 3)
                    {
                        hubStatus = 2;
                    }
                }
                if (hub.ErrorList != null && hub.ErrorList.Count > 0)
                {
                    hubAbnormalCount += hub.ErrorList.Count;
                    hubStatus = 3;
                }
            }

            // The order against HubStatus does not matter here, because the tip depends only on
            // the count and ShowMain.
            HubAbnormalCount = hubAbnormalCount;
            HubStatus = hubStatus;
            #endregion

            #region 模块状态
            int moduleAbnormalCount = 0;
            int moduleStatus = 1;

            // Same worst-level aggregation as the hubs: status 3 from any module error wins over
            // later warning-only modules, and null lists are skipped.
            foreach (var module in screenInfo.ModuleInfoList)
            {
                if (module.WarnList != null && module.WarnList.Count > 0)
                {
                    moduleAbnormalCount += module.WarnList.Count;
                    if (moduleStatus != 3)
                    {
                        moduleStatus = 2;
                    }
                }
                if (module.ErrorList != null && module.ErrorList.Count > 0)
                {
                    moduleAbnormalCount += module.ErrorList.Count;
                    moduleStatus = 3;
                }
            }

            ModuleAbnormalCount = moduleAbnormalCount;
            ModuleStatus = moduleStatus;
            #endregion
        }

        /// <summary>
        /// 初始化因错误。警告可能产生的原因和修复建议
        /// </summary>
        /// <param name="category"></param>
        public void InitSuggestList(EAbnormalCat category)
        {
            // Cleared first so the list holds only the category asked for on this call; an
            // unmatched category leaves it empty and Header unchanged.
            SuggestList.Clear();
            List<CzAbnormalItemDto> errorList = new List<CzAbnormalItemDto>();
            List<CzAbnormalItemDto> warnList = new List<CzAbnormalItemDto>();
            try
            {
                var screenInfo = MagerScreenManage.Instance.GetCurrentScreenInfo();

                //从发送卡状态提取数据
                if (category == EAbnormalCat.MainSystem)
                {
                    // As in UpdateStatistics, a missing sign leaves both lists empty for this
                    // category.
                    var singInfo = MagerScreenManage.Instance.GetCurrentSign()?.GetMainSystemInfo();
                    Header = ResourceHelper.GetString("Key_发送卡状态");
                    if (singInfo != null)
                    {
                        if (singInfo.ErrorList.Count > 0)
                        {
                            // This takes the sign's own list objects rather than copies; the
                            // grouping below only reads them.
                            errorList = singInfo.ErrorList;
                        }
                        if (singInfo.WarnList.Count > 0)
                        {
                            warnList = singInfo.WarnList;
                        }
                    }
                }
                //从模组状态中提取数据
                else if (category == EAbnormalCat.Module)
                {
                    Header = ResourceHelper.GetString("Key_模块状态");
                    foreach (var module in MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList)
                    {
                        if (module.WarnList != null && module.WarnList.Count > 0)
                        {
                            // Entries from all modules are merged, so identical events on
                            // different modules fall into one group below.
                            warnList.AddRange(module.WarnList);
                        }
                        if (module.ErrorList != null && module.ErrorList.Count > 0)
                        {
                            errorList.AddRange(module.ErrorList);
                        }
                    }
                }
                else if (category == EAbnormalCat.Hub)
                {
                    Header = ResourceHelper.GetString("Key_Hub状态");
                    foreach (var hub in screenInfo.HubInfoList)
                    {
                        if (hub.WarnList != null && hub.WarnList.Count > 0)
                        {
                            warnList.AddRange(hub.WarnList);
                        }
                        if (hub.ErrorList != null && hub.ErrorList.Count > 0)
                        {
                            errorList.AddRange(hub.ErrorList);
                        }
                    }
                }
                if (warnList.Count > 0)
                {
                    // Warnings are grouped by Event, and each group becomes one item whose
                    // ErrorDesc is the event and whose Suggest is the localized warning word plus
                    // the group size. For example, three warnings with the same Event give one
                    // item ending in " x3". Warnings are added before errors, so they come first
                    // in the list.
                    foreach (var item in warnList.GroupBy(item => item.Event).Select(tmp => new SuggestItemDto()
                    {
                        ErrorDesc = tmp.Key,
                        Suggest = string.Format("{0} x{1}", ResourceHelper.GetString("Key_警告"), tmp.Count())
                    }).ToList())
                    {
                        SuggestList.Add(item);
                    }
                }
                if (errorList.Count > 0)
                {
                    // Errors are grouped the same way with the localized error word and are
                    // appended after all warning items.
                    foreach (var item in errorList.GroupBy(item => item.Event).Select(tmp => new SuggestItemDto()
                    {
                        ErrorDesc = tmp.Key,
                        Suggest = string.Format("{0} x{1}", ResourceHelper.GetString("Key_错误"), tmp.Count())
                    }).ToList())
                    {
                        SuggestList.Add(item);
                    }
                }

                // SuggestTips is on exactly when there is nothing to list. This also happens when
                // an exception thrown earlier is swallowed before this point, in which case
                // SuggestTips keeps its previous value.
                if (SuggestList.Count == 0)
                {
                    SuggestTips = true;
                }
                else
                {
                    SuggestTips = false;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
