/*
 * Pages through control-event logs fetched over HTTP and turns each page into rows for a timeline
 * grid, with day headers, severity levels, row selection and export. Callers run QueryData for a
 * page and, on success, RefreshDataGrid to rebuild ControlLogList from the stored _logResult.
 * RefreshDataGrid can also rebuild the event-type options that QueryData later reads back as a
 * filter. HTTP calls are waited on synchronously, and their failures are logged and returned as
 * EErrorCode values instead of being thrown. ChangeSelect keeps header and detail row selections
 * in step, and ExportLog writes only the selected detail rows.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace zalbeNia.ViewModel
{
    public class OperationLogVm : ViewModelBase
    {
        #region Get/Set
        private ObservableCollection<ControlLogItemDto> _controlLogs;
        public ObservableCollection<ControlLogItemDto> ControlLogList
        {
            get => _controlLogs;
            set
            {
                _controlLogs = value;
                OnPropertyChanged("ControlLogList");
            }
        }

        /// <summary>
        /// Rows requested per page. It is sent as RowNums and is also the divisor used to compute
        /// TotalIndex2.
        /// </summary>
        private int _pageSize2;
        public int PageSize2
        {
            get => _pageSize2;
            set
            {
                _pageSize2 = value;
                OnPropertyChanged("PageSize2");
            }
        }

        /// <summary>
        /// Page number. It starts at 1 in the constructor and in ResetData, and RefreshDataGrid
        /// sets it to the page just rendered.
        /// </summary>
        private int _pageNo2;
        public int CurrentIndex2
        {
            get => _pageNo2;
            set
            {
                _pageNo2 = value;
                OnPropertyChanged("CurrentIndex2");
            }
        }

        private string _turnPageNo;
        public string TurnPageNo
        {
            get => _turnPageNo;
            set
            {
                _turnPageNo = value;
                OnPropertyChanged("TurnPageNo");
            }
        }

        private int _totalPage2;
        public int TotalIndex2
        {
            get => _totalPage2;
            set
            {
                _totalPage2 = value;
                OnPropertyChanged("TotalIndex2");
            }
        }

        private bool _noData;
        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }

        private bool _initQuery;
        public bool InitGrid
        {
            get => _initQuery;
            set
            {
                _initQuery = value;
                OnPropertyChanged("InitGrid");
            }
        }

        private string _searchTxt;
        public string SearchText
        {
            get => _searchTxt;
            set
            {
                _searchTxt = value;
                OnPropertyChanged("SearchText");
            }
        }

        private List<CmbBindingDto> _eventOptions;
        public List<CmbBindingDto> EventOptions
        {
            get => _eventOptions;
            set
            {
                _eventOptions = value;
                OnPropertyChanged("EventOptions");
            }
        }

        private CmbBindingDto _eventTypeInp;
        public CmbBindingDto EventTypeInp
        {
            get => _eventTypeInp;
            set
            {
                _eventTypeInp = value;
                OnPropertyChanged("EventTypeInp");
            }
        }
        #endregion

        /// <summary>
        /// Holds the last successful query result. A failed QueryData leaves it unchanged, so a
        /// later RefreshDataGrid redraws the earlier data.
        /// </summary>
        private JalnoRoQueryControlLogsResult _logResult;

        public OperationLogVm()
        {
            PageSize2 = 10;
            CurrentIndex2 = 1;
            TurnPageNo = "1";
            InitGrid = true;

            _logResult = new JalnoRoQueryControlLogsResult();
            ControlLogList = new ObservableCollection<ControlLogItemDto>();
            EventOptions = new List<CmbBindingDto>();
        }

        #region 获取列表记录
        /// <summary>
        /// Blocks on the clear request. Any exception, including the AggregateException that Wait
        /// raises for a faulted task, is logged and returned as RequestApiFailed.
        /// </summary>
        public EErrorCode ClearLogs()
        {
            EErrorCode checkRes = EErrorCode.Success;
            try
            {
                Task<EErrorCode> resTask = MainHttpMethod.Instance.ClearEventLog();
                resTask.Wait();
                checkRes = resTask.Result;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                checkRes = EErrorCode.RequestApiFailed;
            }

            return checkRes;
        }

        /// <summary>
        /// Only the filters and the page index are reset. Nothing is re-queried, so the grid keeps
        /// its rows until QueryData and RefreshDataGrid run again.
        /// </summary>
        public void ResetData()
        {
            EventTypeInp = null;
            SearchText = string.Empty;

            CurrentIndex2 = 1;
        }

        public EErrorCode QueryData(int pageNo)
        {
            EErrorCode checkRes = EErrorCode.Success;
            JalnoRoGetControlEventListParam pageParam = new JalnoRoGetControlEventListParam();
            pageParam.RowNums = PageSize2;
            pageParam.PageNo = pageNo;
            pageParam.Search = new JalnoRoControlEventSearchParam();
            string seleType = string.Empty;
            // An OptionValue of 0 or less means no event filter. Real options get values from 1
            // upward in RefreshDataGrid, and the filter sends the option's display text, not its
            // number.
            if (EventTypeInp != null && (int)EventTypeInp.OptionValue > 0)
            {
                seleType = EventTypeInp.DisplayName;
                pageParam.Search.Event.Add(new JalnoRoStatusSearchItem { ItemValue = seleType });
            }
            if (!string.IsNullOrEmpty(SearchText))
            {
                pageParam.Search.SearchText.Add(new JalnoRoStatusSearchText { ItemValue = SearchText });
            }

            try
            {
                Task<JalnoRoQueryControlLogsResult> resTask = MainHttpMethod.Instance.GetControlEventLog(pageParam);
                resTask.Wait();

                JalnoRoQueryControlLogsResult result = resTask.Result;
                checkRes = result.RtnCode;

                // Only a successful result replaces _logResult. On any other code the caller sees
                // just the return value and the earlier result stays in place.
                if (checkRes == EErrorCode.Success)
                {
                    _logResult = result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                checkRes = EErrorCode.RequestApiFailed;
            }

            return checkRes;
        }

        public void RefreshDataGrid(int pageNo, bool updateCmb = false)
        {
            try
            {
                if (_logResult == null || _logResult.LogList == null)
                {
                    return;
                }

                // Captured before the options are rebuilt, because EventTypeInp still refers to an
                // object from the old option list; it is matched below by display name.
                string seleItemVal = string.Empty;
                if (EventTypeInp != null && (int)EventTypeInp.OptionValue > 0)
                {
                    seleItemVal = EventTypeInp.DisplayName;
                }

                ControlLogList.Clear();

                // Sorting newest first keeps each day's logs together, which the header logic
                // below relies on to add one header per day.
                List<jalnoRoControlLogsDto> listResult = _logResult.LogList.OrderByDescending(t => ConvertHelper.BackToDateTime(t.StartTime)).ToList();
                NoData = listResult.Count == 0;
                string tempTime = string.Empty, curDate = string.Empty;
                for (int i = 0; i < listResult.Count; i++)
                {
                    ControlLogItemDto item = new ControlLogItemDto();
                    jalnoRoControlLogsDto tempLog = listResult[i];
                    item.SetLogData(tempLog);
                    // Level starts at 1 and becomes 3 for "error" or 2 for "warn", compared
                    // case-insensitively. Any other level text stays at 1.
                    item.Level = 1;
                    if (tempLog.EventLevel.ToLower() == "error")
                    {
                        item.Level = 3;
                    }
                    if (tempLog.EventLevel.ToLower() == "warn")
                    {
                        item.Level = 2;
                    }

                    DateTime logTime = ConvertHelper.BackToDateTime(tempLog.StartTime);
                    curDate = logTime.ToString("yyyy-MM-dd");
                    // A change of day inserts a header row that carries only the date, with
                    // TimeLine.IsDetail set to false and no log data from SetLogData. ChangeSelect
                    // recognises such rows by their empty EventName. For example, three logs, two
                    // from one day and one from the day before, give five rows: header, two items,
                    // header, item.
                    if (tempTime != curDate)
                    {
                        ControlLogItemDto dto = new ControlLogItemDto();
                        dto.BeginTime = logTime;
                        dto.LogTime = curDate;
                        dto.TimeLine = new ControlVM.LogTimeLineVm();
                        dto.TimeLine.IsDetail = false;
                        ControlLogList.Add(dto);
                        tempTime = curDate;
                    }
                    item.BeginTime = logTime;
                    item.LogTime = logTime.ToString("HH:mm:ss");
                    item.TimeLine = new ControlVM.LogTimeLineVm();
                    item.TimeLine.Status = 1;

                    ControlLogList.Add(item);
                }

                // Ceiling division. A TotalNum of 25 with PageSize2 of 10 gives 2 + 1 = 3 pages,
                // and 20 gives exactly 2. A TotalNum of 0 is forced to 1 so the pager never shows
                // zero pages.
                TotalIndex2 = _logResult.TotalNum / PageSize2 + (_logResult.TotalNum % PageSize2 != 0 ? 1 : 0);
                if (_logResult.TotalNum == 0)
                {
                    TotalIndex2 = 1;
                }
                CurrentIndex2 = pageNo;

                // Options are rebuilt only when updateCmb is set and the result carries event
                // names, so an empty Events list keeps the existing options.
                if(updateCmb && _logResult.Events.Count > 0)
                {
                    //剩余的清空掉
                    for (int i = EventOptions.Count - 1; i >= 0; i--)
                    {
                        EventOptions.RemoveAt(i);
                    }
                    for (int i = 0; i < _logResult.Events.Count; i++)
                    {
                        // Values start at 1 so every real option passes the greater-than-zero
                        // filter check in QueryData. Because the list was emptied first, index i
                        // in EventOptions matches the event just added.
                        EventOptions.Add(new CmbBindingDto { DisplayName = _logResult.Events[i], OptionValue = i + 1 });
                        if (seleItemVal == _logResult.Events[i])
                        {
                            EventTypeInp = EventOptions[i];
                        }
                    }
                    // List<T> raises no change events, so a new list instance is assigned to give
                    // bindings a different reference to pick up.
                    EventOptions = new List<CmbBindingDto>(EventOptions);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Rows with an empty EventName are treated as day headers. Checking a header selects every
        /// detail row of that date, and unchecking a header clears them. Unchecking a detail row
        /// clears the headers of its day. Checking a detail row changes nothing here.
        /// </summary>
        public void ChangeSelect(ControlLogItemDto logItem, bool isCheck)
        {
            if (isCheck)
            {
                if (string.IsNullOrEmpty(logItem.EventName))
                {
                    foreach (ControlLogItemDto dto in ControlLogList)
                    {
                        if (string.IsNullOrEmpty(dto.EventName))
                        {
                            continue;
                        }
                        DateTime date = dto.BeginTime.Date;
                        if (date.Equals(logItem.BeginTime.Date))
                        {
                            dto.IsSelect = true;
                        }
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(logItem.EventName))
                {
                    foreach (ControlLogItemDto dto in ControlLogList)
                    {
                        if (string.IsNullOrEmpty(dto.EventName))
                        {
                            continue;
                        }
                        DateTime date = dto.BeginTime.Date;
                        if (date.Equals(logItem.BeginTime.Date))
                        {
                            dto.IsSelect = false;
                        }
                    }
                }
                else
                {
                    foreach (ControlLogItemDto dto in ControlLogList)
                    {
                        if (!string.IsNullOrEmpty(dto.EventName))
                        {
                            continue;
                        }
                        DateTime date = dto.BeginTime.Date;
                        if (date.Equals(logItem.BeginTime.Date))
                        {
                            dto.IsSelect = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies to header rows as well as detail rows.
        /// </summary>
        public void SelectAllItem(bool isSelected)
        {
            foreach(ControlLogItemDto item in ControlLogList)
            {
                item.IsSelect = isSelected;
            }
        }

        //导出日志
        public EErrorCode ExportLog(string savePath)
        {
            // Writes a tab-separated file and overwrites any existing one. The first line holds
            // the property names of jalnoRoControlLogsDto found by reflection. Each following line
            // holds one selected detail row's values for those properties, in the same order.
            EErrorCode exRes = EErrorCode.Success;
            try
            {
                //写入列标题
                var properties = typeof(jalnoRoControlLogsDto).GetProperties();
                StringBuilder sbTitle = new StringBuilder();
                using (StreamWriter fsStream = new StreamWriter(savePath, false, Encoding.UTF8))
                {
                    foreach (var property in properties)
                    {
                        sbTitle.AppendFormat("{0}\t", property.Name);
                    }

                    // AppendLine followed by WriteLine ends each line twice, so every written row
                    // is followed by an empty line. Each row also ends in a trailing tab.
                    sbTitle.AppendLine();
                    fsStream.WriteLine(sbTitle.ToString());

                    foreach (ControlLogItemDto item in ControlLogList)
                    {
                        if (!item.IsSelect)
                        {
                            continue;
                        }
                        // Header rows have IsDetail set to false in RefreshDataGrid, so they are
                        // skipped even when selected.
                        if (!item.TimeLine.IsDetail)
                        {
                            continue;
                        }
                        sbTitle.Clear();
                        jalnoRoControlLogsDto tempModel = item.GetLogData();
                        foreach (var property in properties)
                        {
                            sbTitle.AppendFormat("{0}\t", property.GetValue(tempModel));
                        }

                        sbTitle.AppendLine();
                        fsStream.WriteLine(sbTitle.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                // A write failure, such as an unwritable path, is reported with the same
                // RequestApiFailed code used for HTTP errors.
                exRes = EErrorCode.RequestApiFailed;
            }

            return exRes;
        }
        #endregion
    }
}
