/*
 * Backs a log list screen. QueryData builds a filter from the selected combo options, the date
 * range and the search text, sends it through MainHttpMethod, and keeps the reply in _logResult
 * when it succeeds. RefreshDataGrid then turns that stored reply into LogList rows, putting a date
 * header row before each new day. It also computes the page count and can rebuild the filter
 * option lists from the values the reply reports. ChangeSelect and SelectAllItem manage row check
 * boxes, and ExportLog writes the checked detail rows to a landscape A4 PDF with a drawn location
 * image per row. Choosing a date option recomputes FromDate and ToDate through ChangeDatePeriod.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using zalbeNia.ViewModel.MenuItem;
using iText.IO.Image;
using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// Every property setter raises OnPropertyChanged with a hand-written name string. Renaming a
    /// property therefore also needs that string changed, or bound views stop receiving updates.
    /// </summary>
    public class LogListVM : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Holds both date header rows and detail rows. RefreshDataGrid clears and refills this
        /// same instance rather than assigning a new one, so bound views get Clear and Add
        /// notifications.
        /// </summary>
        private ObservableCollection<LogItemDto> _logs;
        /// <summary>
        /// 日志列表
        /// </summary>
        public ObservableCollection<LogItemDto> LogList
        {
            get { return _logs; }
            set { _logs = value; OnPropertyChanged("LogList"); }
        }

        /// <summary>
        /// RefreshDataGrid sets this to true when the stored reply contains zero log entries, and
        /// to false otherwise.
        /// </summary>
        private bool _noData;
        /// <summary>
        /// 没有数据显示
        /// </summary>
        public bool NoData 
        { 
            get { return _noData; } 
            set  { _noData = value; OnPropertyChanged("NoData"); }
        }

        /// <summary>
        /// InitOptions fills this with seven entries whose OptionValue runs from 1 to 7. Index 2
        /// therefore holds OptionValue 3, which the constructor and ResetData select as the
        /// default.
        /// </summary>
        private List<CmbBindingDto> _dateOptions;
        /// <summary>
        /// 日期的选项
        /// </summary>
        public List<CmbBindingDto> DateOptions 
        { 
            get { return _dateOptions; }
            set { _dateOptions = value; OnPropertyChanged("DateOptions"); }
        }

        /// <summary>
        /// This list and the level, status and equipment lists start empty. They are filled only
        /// when RefreshDataGrid runs with updateCmb true. There OptionValue is just the 1-based
        /// position in the reply's list, which is why QueryData sends DisplayName rather than the
        /// number.
        /// </summary>
        private List<CmbBindingDto> _eventOptions;
        /// <summary>
        /// 事件的选项
        /// </summary>
        public List<CmbBindingDto> EventOptions 
        { 
            get { return _eventOptions; }
            set { _eventOptions = value; OnPropertyChanged("EventOptions"); }
        }

        private List<CmbBindingDto> _statusOptions;
        /// <summary>
        /// 状态的选项
        /// </summary>
        public List<CmbBindingDto> StatusOptions 
        { 
            get { return _statusOptions; }
            set { _statusOptions = value; OnPropertyChanged("StatusOptions"); }
        }

        private List<CmbBindingDto> _levelOptions;
        /// <summary>
        /// 等级的选项
        /// </summary>
        public List<CmbBindingDto> LevelOptions 
        { 
            get { return _levelOptions; }
            set { _levelOptions = value; OnPropertyChanged("LevelOptions"); }
        }

        private List<CmbBindingDto> _equipOptions;
        /// <summary>
        /// 设备选项
        /// </summary>
        public List<CmbBindingDto> EquipOptions 
        { 
            get { return _equipOptions; }
            set { _equipOptions = value; OnPropertyChanged("EquipOptions"); }
        }

        /// <summary>
        /// Sent as RowNums in each request and used as the divisor for TotalIndex. A value of zero
        /// would make that division throw inside RefreshDataGrid's try block, where the exception
        /// is only logged.
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize 
        { 
            get { return _pageSize; }
            set { _pageSize = value; OnPropertyChanged("PageSize"); }
        }

        /// <summary>
        /// A 1-based page number. RefreshDataGrid sets it to the pageNo it was given, but only
        /// after the rows are built; ResetData puts it back to 1.
        /// </summary>
        private int _pageNo;
        /// <summary>
        /// 页码
        /// </summary>
        public int CurrentIndex 
        { 
            get { return _pageNo; }
            set { _pageNo = value; OnPropertyChanged("CurrentIndex"); }
        }

        private string _turnPageNo;
        /// <summary>
        /// 页码
        /// </summary>
        public string TurnPageNo
        {
            get { return _turnPageNo; }
            set { _turnPageNo = value; OnPropertyChanged("TurnPageNo"); }
        }

        /// <summary>
        /// Worked out in RefreshDataGrid as the ceiling of TotalNum divided by PageSize, and never
        /// less than 1.
        /// </summary>
        private int _totalPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalIndex 
        { 
            get { return _totalPage; }
            set { _totalPage= value; OnPropertyChanged("TotalIndex"); }
        }

        private int _totalPage2;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalIndex2
        {
            get { return _totalPage2; }
            set { _totalPage2 = value; OnPropertyChanged("TotalIndex2"); }
        }
        /// <summary>
        /// FromDate and ToDate are whole days and both are inclusive. QueryData sends the day after
        /// ToDate as the end of the range, so the entire last day is covered.
        /// </summary>
        private DateTime _fromDate;
        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime FromDate 
        { 
            get { return _fromDate; }
            set { _fromDate = value; OnPropertyChanged("FromDate"); }
        }

        private DateTime _toDate;
        /// <summary>
        /// 截至日期
        /// </summary>
        public DateTime ToDate 
        { 
            get { return _toDate; }
            set { _toDate = value; OnPropertyChanged("ToDate"); }
        }

        private CmbBindingDto _dateTypeInp;
        /// <summary>
        /// 查询日期类型
        /// </summary>
        public CmbBindingDto DateTypeInp 
        { 
            get { return _dateTypeInp; }
            set 
            { 
                // A null selection, or one whose OptionValue is zero or less, stores the value but
                // keeps the current FromDate and ToDate.
                _dateTypeInp = value;
                if (value != null && (int)value.OptionValue > 0)
                {
                    ChangeDatePeriod((int)value.OptionValue);
                }
                OnPropertyChanged("DateTypeInp");
            }
        }

        private CmbBindingDto _eventTypeInp;
        /// <summary>
        /// 查询事件类型
        /// </summary>
        public CmbBindingDto EventTypeInp 
        {
            get { return _eventTypeInp; }
            set { _eventTypeInp = value; OnPropertyChanged("EventTypeInp"); }
        }

        private CmbBindingDto _statusTypeInp;
        /// <summary>
        /// 查询状态类型
        /// </summary>
        public CmbBindingDto StatusTypeInp 
        { 
            get { return _statusTypeInp; }
            set { _statusTypeInp = value; OnPropertyChanged("StatusTypeInp"); }
        }

        private CmbBindingDto _levelTypeInp;
        /// <summary>
        /// 查询等级类型
        /// </summary>
        public CmbBindingDto LevelTypeInp 
        { 
            get { return _levelTypeInp; }
            set { _levelTypeInp = value; OnPropertyChanged("LevelTypeInp"); }
        }

        private CmbBindingDto _equipTypeInp;
        /// <summary>
        /// 查询设备类型
        /// </summary>
        public CmbBindingDto EquipTypeInp 
        { 
            get { return _equipTypeInp; }
            set { _equipTypeInp = value; OnPropertyChanged("EquipTypeInp"); }
        }

        /// <summary>
        /// The constructor sets this to StatusLog. SelectAllItem acts only while it still equals
        /// StatusLog.
        /// </summary>
        private int _logType;
        /// <summary>
        /// 日志类型 1-状态日志 2-操作日志
        /// </summary>
        public int LogType 
        { 
            get { return _logType; }
            set { _logType = value; OnPropertyChanged("LogType"); }
        }

        private string _searchTxt;
        /// <summary>
        /// 检索文字
        /// </summary>
        public string SearchText 
        { 
            get { return _searchTxt; }
            set { _searchTxt = value; OnPropertyChanged("SearchText"); }
        }

        private bool _initQuery;
        /// <summary>
        /// 加载数据列表状态
        /// </summary>
        public bool InitGrid
        {
            get { return _initQuery; }
            set { _initQuery = value; OnPropertyChanged("InitGrid"); }
        }

        /// <summary>
        /// 加况请求返回的结果
        /// </summary>
        private JalnoRoQueryLogsResult _logResult;
        #endregion

        /// <summary>
        /// Paging defaults come first. InitOptions runs last because the date option it selects
        /// triggers ChangeDatePeriod, which fills FromDate and ToDate. The empty result object lets
        /// RefreshDataGrid be called before any query without failing on a null _logResult.
        /// </summary>
        public LogListVM()
        {
            this.PageSize = 10;
            this.CurrentIndex = 1;
            this.TotalIndex = 1;
            this.TotalIndex2 = 1;
            this.TurnPageNo = "1";
            this.InitGrid = true;

            this.LogList = new ObservableCollection<LogItemDto>();
            this._logResult = new JalnoRoQueryLogsResult();
            this.LogType = (int)ELogType.StatusLog;
            this.InitOptions();
        }

        /// <summary>
        /// 重置查询条件
        /// </summary>
        public void ResetData()
        {
            // Assigning DateOptions[2] already runs ChangeDatePeriod(3) through the DateTypeInp
            // setter, and the explicit call below repeats that same period. Null filters mean "no
            // filter" for QueryData. Nothing is re-queried here, so the caller must run QueryData
            // and RefreshDataGrid afterwards. This throws if InitOptions failed to build at least
            // three date options.
            DateTypeInp = DateOptions[2];
            EventTypeInp = null;
            StatusTypeInp = null;
            LevelTypeInp = null;
            EquipTypeInp = null;
            SearchText = string.Empty;
            this.ChangeDatePeriod(3);
            CurrentIndex = 1;
        }

        /// <summary>
        /// 查询日志数据
        /// </summary>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public EErrorCode QueryData(int pageNo)
        {
            // Blocks until the HTTP call finishes. Its only side effect is replacing _logResult
            // when the call succeeds; the grid itself changes only when RefreshDataGrid runs
            // afterwards.
            var errCode = EErrorCode.Success;
            var paraData = new JalnoRoGetStatusEventListParam();
            // pageNo is passed through unchecked, and PageSize decides how many rows the server is
            // asked for.
            paraData.RowNums = this.PageSize;
            paraData.PageNo = pageNo;
            paraData.Search = new JalnoRoStatusSearchParam();
            // When FromDate and ToDate are the same day D, the range sent runs from D to D plus
            // one day. That covers all of D.
            paraData.Search.DateRange.StartTime = ConvertHelper.ToIsoDateString(FromDate);
            paraData.Search.DateRange.EndTime = ConvertHelper.ToIsoDateString(ToDate.AddDays(1));
            var levelValue = string.Empty;
            var eventValue = string.Empty;
            var positionValue = string.Empty;
            var statusValue = string.Empty;
            // Each of the four filters is added only when its selection has a positive
            // OptionValue, and each sends the option's DisplayName text. A null or zero-value
            // selection leaves that list empty, so that dimension is not filtered.
            if (EventTypeInp != null && (int)EventTypeInp.OptionValue > 0)
            {
                eventValue = this.EventTypeInp.DisplayName;
                //这个与所有的筛选方式之间只有and方式
                paraData.Search.Event.Add(new JalnoRoStatusSearchItem() { ItemValue = eventValue });
            }
            if (StatusTypeInp != null && (int)StatusTypeInp.OptionValue > 0)
            {
                statusValue = this.StatusTypeInp.DisplayName;
                //这个与所有的筛选方式之间只有and方式
                paraData.Search.Status.Add(new JalnoRoStatusSearchItem() { ItemValue = statusValue });
            }
            if (LevelTypeInp != null && (int)LevelTypeInp.OptionValue > 0)
            {
                levelValue = LevelTypeInp.DisplayName;
                //这个与所有的筛选方式之间只有and方式
                paraData.Search.Level.Add(new JalnoRoStatusSearchItem() { ItemValue = levelValue });
            }
            if (EquipTypeInp != null && (int)EquipTypeInp.OptionValue > 0)
            {
                positionValue = EquipTypeInp.DisplayName;
                //position仅支持and方式
                paraData.Search.Component.Add(new JalnoRoStatusSearchItem() { ItemValue = positionValue });
            }
            // Only a null or empty string is skipped; text made of spaces is still sent as a
            // search item.
            if (!string.IsNullOrEmpty(SearchText))
            {
                paraData.Search.SearchText.Add(new JalnoRoStatusSearchText() { ItemValue = SearchText });
            }

            try
            {
                // Wait blocks the calling thread. If the task faults, Wait throws, and the catch
                // below turns that into ExceptionError.
                var task = MainHttpMethod.Instance.GetStatusEventLog(paraData);
                task.Wait();
                var logResult = task.Result;
                errCode = logResult.RtnCode;
                // On a non-success code the earlier reply stays in _logResult, so a following
                // RefreshDataGrid shows the previous rows again.
                if (errCode == EErrorCode.Success)
                {
                    this._logResult = logResult;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and mapped to a return code instead of being rethrown to
                // the caller.
                LogHelper.Error(ex);
                errCode = EErrorCode.ExceptionError;
            }
            return errCode;
        }


        /// <summary>
        /// 刷新当前停止数据列表
        /// </summary>
        /// <param name="pageNo">页码</param>
        /// <param name="updateCmb">刷新下拉框</param>
        public void RefreshDataGrid(int pageNo, bool updateCmb = false)
        {
            // Works only from the reply stored by the last successful QueryData, so the expected
            // order is QueryData followed by RefreshDataGrid with the same pageNo. The filter
            // selections are read here only so they can be restored after the option lists are
            // rebuilt.
            try
            {
                // Returning early leaves LogList, NoData and the page counters exactly as they
                // were.
                if (this._logResult == null || this._logResult.LogList == null)
                {
                    return;
                }
                string levelInput = string.Empty;
                string eventInput = string.Empty;
                string positionInput = string.Empty;
                string statusInput = string.Empty;
                // Captures the current selections by display name before the option lists are
                // emptied, because the CmbBindingDto objects themselves are discarded during the
                // rebuild.
                if (EventTypeInp != null && (int)EventTypeInp.OptionValue > 0)
                {
                    eventInput = this.EventTypeInp.DisplayName;
                }
                if (StatusTypeInp != null && (int)StatusTypeInp.OptionValue > 0)
                {
                    statusInput = this.StatusTypeInp.DisplayName;
                }
                if (LevelTypeInp != null && (int)LevelTypeInp.OptionValue > 0)
                {
                    levelInput = LevelTypeInp.DisplayName;
                }
                if (EquipTypeInp != null && (int)EquipTypeInp.OptionValue > 0)
                {
                    positionInput = EquipTypeInp.DisplayName;
                }

                LogList.Clear();
                var dataList = _logResult.LogList.ToList<jalnoRoLogsDto>();
                NoData = dataList.Count == 0;
                string strDate = string.Empty;
                string curDate = string.Empty;
                for (int i = 0; i < dataList.Count; i++)
                {
                    var dr = new LogItemDto();
                    var data = dataList[i];
                    dr.SetLogData(data);
                    //0-全部 1-正常 2-警告 3-报警
                    dr.Level = (int)ELogLevel.Normal;
                    //这里一定要注意，后台定义的只有两种状态，进行中ongoing和已解决nosolved，
                    //但是前台筛选状态输入实际是数字，即正常1，报警2，警告3
                    //所以才有这样的判断
                    if (data.Status.ToLower() == "ongoing")
                    {
                        // Levels are compared without regard to case. For an ongoing entry,
                        // "error" gives Error, "warn" gives Warn, and anything else stays Normal.
                        // Every entry that is not ongoing becomes NoSolved and keeps the Normal
                        // level.
                        dr.StatusInt = (int)ELogState.Ongoing;
                        if (data.EventLevel.ToLower() == "error")
                        {
                            dr.Level = (int)ELogLevel.Error;
                        }
                        if (data.EventLevel.ToLower() == "warn")
                        {
                            dr.Level = (int)ELogLevel.Warn;
                        }
                    }
                    else
                    {
                        dr.StatusInt = (int)ELogState.NoSolved;
                    }
                    var beginTime = ConvertHelper.BackToDateTime(data.StartTime);
                    var endTime = ConvertHelper.BackToDateTime(data.LastTime);
                    // A header row is inserted whenever a row's start date differs from the
                    // previous row's, so the grouping relies on the reply being ordered by date.
                    // For example, rows dated D, D and then D-1 produce: header D, two rows,
                    // header D-1, one row. Header rows get only BeginTime, LogTime and a TimeLine
                    // with IsDetail false. Their Status is not assigned here, and ChangeSelect
                    // treats a row with an empty Status as a header.
                    curDate = beginTime.ToString("yyyy-MM-dd");
                    if (strDate != curDate)
                    {
                        var dr2 = new LogItemDto();
                        dr2.BeginTime = beginTime;
                        dr2.LogTime = curDate;
                        dr2.TimeLine = new LogTimeLineVm();
                        dr2.TimeLine.IsDetail = false;
                        LogList.Add(dr2);
                        strDate = curDate;
                    }
                    dr.BeginTime = beginTime;
                    dr.LogTime = beginTime.ToString("HH:mm:ss");
                    dr.StartTime = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
                    // The difference of the two raw timestamps is cast to long and formatted by
                    // GetRunTimeUnit.
                    var ts = data.LastTs - data.StartTs;
                    dr.Duration = ConvertHelper.GetRunTimeUnit((long)ts);
                    // An ongoing entry has not ended yet, so it shows "-" instead of its last
                    // time.
                    if (data.Status.ToLower() == "ongoing")
                    {
                        dr.EndTime = "-";
                    }
                    else
                    {
                        dr.EndTime = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    // Timeline colour: entries that are not ongoing stay Normal. Ongoing entries
                    // are Error when dr.EventLevel is "error", in any letter case, and Warn for
                    // every other level, including unknown ones.
                    dr.TimeLine = new LogTimeLineVm();
                    dr.TimeLine.Status = (int)ELogLevel.Normal;
                    if (data.Status.ToLower() == "ongoing")
                    {
                        if (dr.EventLevel.ToLower() == "error")
                        {
                            dr.TimeLine.Status = (int)ELogLevel.Error;
                        }
                        else
                        {
                            dr.TimeLine.Status = (int)ELogLevel.Warn;
                        }
                    }
                    LogList.Add(dr);
                }
                // Ceiling division. For example, TotalNum 23 with PageSize 10 gives 2 + 1 = 3
                // pages, while TotalNum 20 gives exactly 2. A total of zero is forced up to 1 so
                // the pager always shows at least one page.
                TotalIndex = _logResult.TotalNum / PageSize + (_logResult.TotalNum % PageSize != 0 ? 1 : 0);
                if (_logResult.TotalNum == 0)
                {
                    TotalIndex = 1;
                }
                CurrentIndex = pageNo;

                // For each of the four lists, when the reply's list is non-empty the old options
                // are removed in place and refilled in reply order with OptionValue i+1. The
                // previous choice is restored by matching display names. A reply list that is
                // empty leaves that combo's old options untouched.
                if(updateCmb)
                {
                    if (_logResult.Levels.Count > 0)
                    {
                        for (int i = LevelOptions.Count - 1; i >= 0; i--)
                        {
                            LevelOptions.RemoveAt(i);
                        }
                        for(int i = 0; i < _logResult.Levels.Count; i++)
                        {
                            LevelOptions.Add(new CmbBindingDto() { DisplayName = _logResult.Levels[i], OptionValue = i+1 });
                            if(levelInput == _logResult.Levels[i])
                            {
                                // Index i lines up with the reply's list because the options were
                                // emptied and are added in the same order. When no name matches,
                                // the selection property is not assigned and keeps the object from
                                // the old list.
                                LevelTypeInp = LevelOptions[i];
                            }
                        }
                        // List<T> sends no notifications for the RemoveAt and Add calls above.
                        // Assigning a new List instance makes the setter raise a change, and the
                        // selection is then raised again so it is rebound against the new items.
                        LevelOptions = new List<CmbBindingDto>(LevelOptions);
                        OnPropertyChanged("LevelTypeInp");
                    }
                    // Same rebuild and restore as for levels, applied to the event options.
                    if (_logResult.Events.Count > 0)
                    {
                        for (int i = EventOptions.Count - 1; i >= 0; i--)
                        {
                            EventOptions.RemoveAt(i);
                        }
                        for (int i = 0; i < _logResult.Events.Count; i++)
                        {
                            EventOptions.Add(new CmbBindingDto() { DisplayName = _logResult.Events[i], OptionValue = i + 1 });
                            if (eventInput == _logResult.Events[i])
                            {
                                EventTypeInp = EventOptions[i];
                            }
                        }
                        EventOptions = new List<CmbBindingDto>(EventOptions);
                        OnPropertyChanged("EventTypeInp");
                    }
                    // Same rebuild and restore, applied to the status options.
                    if (_logResult.Status.Count > 0)
                    {
                        for (int i = StatusOptions.Count - 1; i >= 0; i--)
                        {
                            StatusOptions.RemoveAt(i);
                        }
                        for (int i = 0; i < _logResult.Status.Count; i++)
                        {
                            StatusOptions.Add(new CmbBindingDto() { DisplayName = _logResult.Status[i], OptionValue = i + 1 });
                            if (statusInput == _logResult.Status[i])
                            {
                                StatusTypeInp = StatusOptions[i];
                            }
                        }
                        StatusOptions = new List<CmbBindingDto>(StatusOptions);
                        OnPropertyChanged("StatusTypeInp");
                    }
                    // Same rebuild and restore, applied to the equipment options, whose values
                    // come from the reply's Components.
                    if (_logResult.Components.Count > 0)
                    {
                        for (int i = EquipOptions.Count - 1; i >= 0; i--)
                        {
                            EquipOptions.RemoveAt(i);
                        }
                        for (int i = 0; i < _logResult.Components.Count; i++)
                        {
                            EquipOptions.Add(new CmbBindingDto() { DisplayName = _logResult.Components[i], OptionValue = i + 1 });
                            if (positionInput == _logResult.Components[i])
                            {
                                EquipTypeInp = EquipOptions[i];
                            }
                        }
                        EquipOptions = new List<CmbBindingDto>(EquipOptions);
                        OnPropertyChanged("EquipTypeInp");
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed. If one occurs part way through, LogList may
                // hold only some of the rows and the page counters may still hold earlier values.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 导出状态日志
        /// </summary>
        /// <param name="savePath">保存路径</param>
        /// <returns></returns>
        public EErrorCode ExportLog(string savePath)
        {
            // Returns Success, ExHistoryFileNoData when nothing is checked, or ExceptionError when
            // anything throws while building the PDF.
            EErrorCode errCode = EErrorCode.Success;
            try
            {
                //查找已经选择的项目
                var selectList = new List<LogItemDto>();
                // Only rows that are both checked and have TimeLine.IsDetail set are exported.
                // Header rows set IsDetail to false, so they are left out even when ChangeSelect
                // or SelectAllItem has checked them.
                foreach(var log in LogList)
                {
                    //为了避免是日志表头，所有加了额外的判断
                    if(log.IsSelect && log.TimeLine.IsDetail)
                    {
                        selectList.Add(log);
                    }
                }
                // This returns before the PdfWriter is created, so no file is written when nothing
                // is selected.
                if(selectList.Count == 0)
                {
                    //导出数据为空
                    return EErrorCode.ExHistoryFileNoData;
                }
                // The A4 size is rotated, giving a landscape page.
                PageSize pageSize = iText.Kernel.Geom.PageSize.A4.Rotate();//横向A4
                // The writer opens savePath for output straight away, so the file is created even
                // if later steps throw.
                PdfDocument pdfDoc = new PdfDocument(new PdfWriter(savePath));
                //跨更并写入头文件
                pdfDoc.AddEventHandler(PdfDocumentEvent.END_PAGE, new PaginationEventHandler());
                Document document = new Document(pdfDoc, pageSize);
                // The font is loaded from Resource/Fonts under the application base directory,
                // using Identity-H encoding so the embedded TrueType font can render Unicode text
                // such as the Chinese resource strings. A missing font file makes CreateFont
                // throw, and the export then ends with ExceptionError.
                string fontPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resource", "Fonts", "AlibabaPuHuiTi-2-55-Regular.ttf");
                document.SetFont(iText.Kernel.Font.PdfFontFactory.CreateFont(fontPath, "Identity-H"));
                document.SetFontSize(12);
                //默认是横向
                pdfDoc.AddNewPage(pageSize);
                Paragraph title = new Paragraph(ResourceHelper.GetString("Key_状态日志"));
                title.SetFontSize(20);
                title.SetTextAlignment(TextAlignment.CENTER);
                document.Add(title);

                // The current screen's tile configuration is read once and reused to draw the
                // location image for every exported row.
                var configVM = MagerScreenManage.Instance.GetCurrentScreenConfig().TileConfig;
                foreach (var line in selectList)
                {
                    // The drawing level is Error when the row's EventLevel is "error", in any
                    // letter case, and Warn for every other value.
                    string level = line.GetLogData().EventLevel;
                    ELogLevel logLevel = ELogLevel.Warn;
                    if(level.ToLower() == "error")
                    {
                        logLevel = ELogLevel.Error;
                    }
                    //转换成绘图模型
                    PictureCommon.ConvertMagerConfigToDrawModel(configVM, line.Component, (int)logLevel, out CzDrawShapeModel drawModel);

                    // The picture comes back as a Base64 string and is decoded into bytes. The
                    // validity flag returned by IsBase64 is discarded.
                    var strBase64 = PictureCommon.DrawSignStructureImage(drawModel);
                    _ = Base64Utility.IsBase64(strBase64, out byte[] data);

                    // A two-column table with a 20/80 split: labels on the left and values on the
                    // right. It spans 90 percent of the page width.
                    Table table = new Table(UnitValue.CreatePercentArray(new float[] { 20, 80 }));
                    //设置字体大小
                    table.SetFontSize(10);
                    table.SetMarginBottom(15);
                    //设置表格宽度为页面宽度的90%
                    table.SetWidth(UnitValue.CreatePercentValue(90));
                    table.StartNewRow();

                    // ScaleToFit shrinks the image to fit within a 520 by 400 point box while
                    // keeping its aspect ratio.
                    Image image = new Image(ImageDataFactory.Create(data));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph( ResourceHelper.GetString("Key_位置"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph().Add(image.ScaleToFit(520, 400))));


                    // The remaining label and value rows follow in a fixed order: event,
                    // suggestion, name, component, level, status, start time, end time and
                    // duration. With the location row, that makes ten rows per table.
                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph( ResourceHelper.GetString("Key_事件"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.EventName)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_建议"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.Suggestion)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_名称"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.ScreenName)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_部件"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.Component)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_等级"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.EventLevel)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_状态"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.Status)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_发生时间"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.StartTime)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_结束时间"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.EndTime)));

                    table.StartNewRow();
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_间隔"))));
                    table.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(line.Duration)));

                    document.Add(table);

                }
                // Closing the layout Document flushes the pending content and finishes the PDF.
                document.Close();
                pdfDoc.Close();
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex);
                errCode = EErrorCode.ExceptionError;
            }
            finally
            {
                // This runs in finally, so a full garbage collection is forced after every export
                // attempt, whether it succeeded or failed.
                GC.Collect();
            }
            return errCode;
        }

        /// <summary>
        /// 全部选中的行列表
        /// </summary>
        /// <param name="isSelected"></param>
        public void SelectAllItem(bool isSelected)
        {
            // Acts only for the status log type. It sets every row, header rows included, to the
            // given state.
            if (LogType == (int)ELogType.StatusLog)
            {
                foreach(var line in LogList)
                {
                    line.IsSelect = isSelected;
                }
            }
        }

        /// <summary>
        /// 联动选中时间表的相同日期
        /// </summary>
        /// <param name="logItem"></param>
        /// <param name="isCheck"></param>
        public void ChangeSelect(LogItemDto logItem, bool isCheck)
        {
            // Rows with an empty Status are treated as date headers. Checking a header checks
            // every detail row with the same start date. Checking a detail row changes nothing
            // else, even when it completes its day.
            if (isCheck)
            {
                if (string.IsNullOrEmpty(logItem.Status))
                {
                    foreach (var dr in LogList)
                    {
                        if (!string.IsNullOrEmpty(dr.Status))
                        {
                            if (dr.BeginTime.Date.Equals(logItem.BeginTime.Date))
                            {
                                dr.IsSelect = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Unchecking a header clears every detail row of the same day.
                if (string.IsNullOrEmpty(logItem.Status))
                {
                    foreach (var dr in LogList)
                    {
                        if (!string.IsNullOrEmpty(dr.Status))
                        {
                            if (dr.BeginTime.Date.Equals(logItem.BeginTime.Date))
                            {
                                dr.IsSelect = false;
                            }
                        }
                    }
                }
                else
                {
                    // Unchecking a detail row clears the header of its day, so the header no
                    // longer shows as checked while one of its rows is not.
                    foreach (var dr in LogList)
                    {
                        if (string.IsNullOrEmpty(dr.Status))
                        {
                            if (dr.BeginTime.Date.Equals(logItem.BeginTime.Date))
                            {
                                dr.IsSelect = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载界面筛选选项
        /// </summary>
        private void InitOptions()
        {
            // Creates all five option lists. Each of the seven date options gets its display text
            // from the resource key Option_DateType_ followed by its number, and its OptionValue
            // equals that number. Selecting index 2 then runs ChangeDatePeriod(3) through the
            // setter. A failure is only logged, which would leave DateTypeInp unset and make
            // ResetData throw when it indexes DateOptions.
            try
            {
                DateOptions = new List<CmbBindingDto>();
                EventOptions = new List<CmbBindingDto>();
                LevelOptions = new List<CmbBindingDto>();
                StatusOptions = new List<CmbBindingDto>();
                EquipOptions = new List<CmbBindingDto>();
                for(int i = 1; i < 8; i ++)
                {
                    DateOptions.Add(new CmbBindingDto() { DisplayName = ResourceHelper.GetString("Option_DateType_"+i.ToString()), OptionValue = i });
                }
                DateTypeInp = DateOptions[2];
            }
            catch(Exception e)
            {
                LogHelper.Error(e);
            }
        }

        /// <summary>
        /// 根据不同的条件修改时间
        /// </summary>
        /// <param name="periodType"></param>
        private void ChangeDatePeriod(int periodType)
        {
            // The case values come from EDateQueryType. A value that matches no case leaves
            // FromDate and ToDate unchanged.
            switch (periodType)
            {
                case (int)EDateQueryType.Today:
                    // FromDate and ToDate are the same day. Because QueryData adds one day to the
                    // end, the query covers exactly that single day.
                    FromDate = DateTime.Today;
                    ToDate = FromDate;
                    break;
                case (int)EDateQueryType.Yesterday:
                    FromDate = DateTime.Today.AddDays(-1);
                    ToDate = FromDate;
                    break;
                // Three days inclusive: today and the two days before it.
                case (int)EDateQueryType.Recently:
                    ToDate = DateTime.Today;
                    FromDate = ToDate.AddDays(-2);
                    break;
                case (int)EDateQueryType.ThisWeek:
                    ToDate = DateTime.Today.AddDays(-1 - (int)DateTime.Today.DayOfWeek);
                    FromDate = ToDate.AddDays(-6);
                    break;
                case (int)EDateQueryType.NearlyTwoWeek:
                    ToDate = DateTime.Today.AddDays(6 - (int)DateTime.Today.DayOfWeek);
                    FromDate = ToDate.AddDays(-20);
                    break;
                case (int)EDateQueryType.ThisMonth:
                    ToDate = DateTime.Today.AddMonths(-1);
                    FromDate = new DateTime(ToDate.Year, ToDate.Month, 1);
                    ToDate = FromDate.AddMonths(1).AddDays(-1);
                    break;
                // The range runs from the first day of the month two months back to the last day
                // of the current month. For example, a day in January gives November 1 of the
                // previous year through January 31. AddMonths handles the change of year, and
                // starting from the first of the month avoids any clamping of day numbers.
                case (int)EDateQueryType.NearlyQuarter:
                    ToDate = DateTime.Today.AddMonths(-2);
                    FromDate = new DateTime(ToDate.Year, ToDate.Month, 1);
                    ToDate = FromDate.AddMonths(3).AddDays(-1);
                    break;
            }
        }
    }
}
