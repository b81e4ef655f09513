/*
 * Pages the current screen's non-backup hubs into a bindable grid, filtered by the selected hub
 * status, and reloads hub data over HTTP. The constructor takes a snapshot of the hubs from the
 * screen manager and computes the page count. RefreshDataGrid rebuilds the grid from page 1, and
 * AppendDataGrid adds one more page of rows. Both RefreshData overloads block on HTTP tasks,
 * replace the screen's hub list and re-take the snapshot, but leave the grid and status list as
 * they are. InitStatusList builds the status dropdown, with per-status counts, from the same
 * snapshot.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.ViewModel.Dtos;
using zalbeNia.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;


namespace zalbeNia.ViewModel
{
    /// <summary>
    /// Hub列表的数据映射模型
    /// </summary>
    public class HubListVM : ViewModelBase
    {
        #region private fields

        /// <summary>
        /// 数据列表，用于绑定
        /// </summary>
        ObservableCollection<HubReportDto> _hubList;

        /// <summary>
        /// hub状态的绑定
        /// </summary>
        ObservableCollection<CmbBindingModel> _statusList;

        /// <summary>
        /// 选中的ｈｕｂ状态
        /// </summary>
        int _statusIndex;

        /// <summary>
        /// 初始化选项
        /// </summary>
        bool _initGrid;

        /// <summary>
        /// Text shown for fetch progress; ShowProgress writes it while hub info is downloaded.
        /// </summary>
        string _prgTips;

        /// <summary>
        /// Rows per page; the constructor sets it to 60 before any page count is computed.
        /// </summary>
        int _pageSize;
        /// <summary>
        /// 1-based number of the last page loaded into the grid.
        /// </summary>
        int _pageNo;
        int _totalPage;

        /// <summary>
        /// Snapshot of the screen's hubs with backups excluded; every count, filter and page slice
        /// reads this list, and only the RefreshData overloads replace it.
        /// </summary>
        List<JalnoRoHubDto> hubList;
        #endregion

        /// <summary>
        /// 页面初始化
        /// </summary>
        public HubListVM()
        {
            // PageSize has to be set before the page count below, which divides by it.
            this.PageSize = 60;
            InitGrid = true;
            HubGridList = new ObservableCollection<HubReportDto>();
            StatusList = new ObservableCollection<CmbBindingModel>();
            hubList = MagerScreenManage.Instance.GetCurrentScreenInfo().HubInfoList.Where(t => !t.IsBackup).ToList();
            TotalHubs = hubList.Count();
            // Ceiling division: with 125 hubs and 60 per page, 125/60 = 2, plus 1 for the
            // remainder 5, gives 3 pages.
            TotalIndex = TotalHubs / PageSize + (TotalHubs % PageSize != 0 ? 1 : 0);
            if (TotalHubs == 0)
            {
                // With no hubs the pager still shows one page rather than zero.
                TotalIndex = 1;
            }
        }

        /// <summary>
        /// 获取和设置数据列表
        /// </summary>
        public ObservableCollection<HubReportDto> HubGridList
        {
            set
            {
                _hubList = value;
                OnPropertyChanged("HubGridList");
            }
            get
            {
                return _hubList;
            }
        }

        /// <summary>
        /// 获取和设置下拉框绑定文本
        /// </summary>
        public ObservableCollection<CmbBindingModel> StatusList
        {
            set
            {
                _statusList = value;
                OnPropertyChanged("StatusList");
            }
            get
            {
                return _statusList;
            }
        }

        /// <summary>
        /// 选中的hub状态
        /// </summary>
        public int StatusIdx
        {
            set
            {
                _statusIndex = value;
                // Changing the status reloads the grid from page 1 before the change is announced.
                // InitStatusList writes the field directly, so its reset does not trigger this
                // reload.
                RefreshDataGrid();
                OnPropertyChanged("StatusIdx");
            }
            get
            {
                return _statusIndex;
            }
        }

        /// <summary>
        /// 获取和设置是否为页面初始化
        /// </summary>
        public bool InitGrid
        {
            set
            {
                _initGrid = value;
                OnPropertyChanged("InitGrid");
            }
            get
            {
                return _initGrid;
            }
        }

        /// <summary>
        /// 获取和设置进度提示
        /// </summary>
        public string ProgressTips
        {
            set
            {
                _prgTips = value;
                OnPropertyChanged("ProgressTips");
            }
            get
            {
                return _prgTips;
            }
        }

        /// <summary>
        /// 页记录数量
        /// </summary>
        public int PageSize
        {
            set
            {
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
            get
            {
                return _pageSize;
            }
        }

        /// <summary>
        /// 获取和设置当前的页码
        /// </summary>
        public int CurrentIndex
        {
            set
            {
                _pageNo = value;
                OnPropertyChanged("CurrentIndex");
            }
            get
            {
                return _pageNo;
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalIndex
        {
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalIndex");
            }
            get
            {
                return _totalPage;
            }
        }

        /// <summary>
        /// Holds either the filtered or the unfiltered hub count, depending on which method ran
        /// last, and raises no change notification. ShowProgress uses it as the denominator.
        /// </summary>
        public int TotalHubs { get; set; }
        /// <summary>
        /// 刷新页面数据
        /// </summary>
        public void RefreshDataGrid()
        {
            // Clears the grid, recounts the hubs for the current filter, and always returns to
            // page 1.
            this.HubGridList.Clear();

            // Status 0 means all hubs; any other value is compared directly with HubStatus.
            if (_statusIndex > 0)
            {
                TotalHubs = hubList.Where(t => t.HubStatus == _statusIndex).Count();
            }
            else
            {
                TotalHubs = hubList.Count();
            }

            TotalIndex = TotalHubs / PageSize + (TotalHubs % PageSize != 0 ? 1 : 0);
            if (TotalHubs == 0)
            {
                TotalIndex = 1;
            }
            CurrentIndex = 1;

            // CurrentIndex was just set to 1, so this offset is always 0 here.
            int fromPos = (CurrentIndex - 1) * PageSize;//计算起始位置

            List<JalnoRoHubDto> infos = new List<JalnoRoHubDto>();

            if (_statusIndex > 0)
            {
                infos = hubList.Where(t => t.HubStatus == _statusIndex).Skip(fromPos).Take(PageSize).ToList();
            }
            else
            {
                infos = hubList.Skip(fromPos).Take(PageSize).ToList();
            }

            foreach (JalnoRoHubDto info in infos)
            {
                HubReportDto reportDto = new HubReportDto(info);
                this.HubGridList.Add(reportDto);
            }
        }

        /// <summary>
        /// Adds the requested page to the rows already in the grid without clearing them. The
        /// totals are recomputed first, so an out-of-range pageNo (for example 4 when there are 3
        /// pages) returns early with TotalIndex updated but CurrentIndex and the grid unchanged.
        /// </summary>
        public void AppendDataGrid(int pageNo)
        {
            if (_statusIndex > 0)
            {
                TotalHubs = hubList.Where(t => t.HubStatus == _statusIndex).Count();
            }
            else
            {
                TotalHubs = hubList.Count();
            }

            TotalIndex = TotalHubs / PageSize + (TotalHubs % PageSize != 0 ? 1 : 0);
            if (TotalHubs == 0)
            {
                TotalIndex = 1;
            }
            if (pageNo <= 0 || pageNo > TotalIndex)
            {
                return;
            }
            else
            {
                CurrentIndex = pageNo;
            }

            // For 125 hubs and pageNo 3, the offset is (3-1)*60 = 120, so Take yields the last 5
            // hubs.
            int fromPos = (CurrentIndex - 1) * PageSize;//计算起始位置
            List<JalnoRoHubDto> infos = new List<JalnoRoHubDto>();
            if (_statusIndex > 0)
            {
                infos = hubList.Where(t => t.HubStatus == _statusIndex).Skip(fromPos).Take(PageSize).ToList();
            }
            else
            {
                infos = hubList.Skip(fromPos).Take(PageSize).ToList();
            }

            foreach (JalnoRoHubDto info in infos)
            {
                HubReportDto reportDto = new HubReportDto(info);
                this.HubGridList.Add(reportDto);
            }
        }

        /// <summary>
        /// Fetches the full hub info list and reports progress through ShowProgress. It returns
        /// HasNoScreen when the snapshot is empty, and otherwise returns the server's error code
        /// cast to EErrorCode.
        /// </summary>
        public EErrorCode RefreshData()
        {
            EErrorCode errorCode = EErrorCode.Ok;
            if (hubList.Count < 1)
            {
                errorCode = EErrorCode.HasNoScreen;
                return errorCode;
            }

            var task = MainHttpMethod.Instance.GetHubInfoList(ShowProgress);
            // Wait blocks the calling thread until the HTTP call completes.
            task.Wait();
            var result = task.Result;
            if (result.ErrorCode == 0)
            {
                //获取当前屏幕信息，并更新Hub列表
                MagerScreen resultInfo = MagerScreenManage.Instance.GetCurrentScreenInfo();
                // The screen's hub list is replaced first, and the snapshot is then re-taken from
                // it so that it also skips backups.
                resultInfo.ResetHubList(result.ReturnData.InfoList);

                hubList = resultInfo.HubInfoList.Where(t=>!t.IsBackup).ToList();
            }
            else
            {
                errorCode = (EErrorCode)result.ErrorCode;
            }
            return errorCode;
        }

        /// <summary>
        /// Starts a hub status query task, polls it to completion, then reloads hub info. Progress
        /// goes to cb on a 0 to 100 scale: 5 at the start, the status phase halved into 0 to 50,
        /// and the info reload mapped into 50 to 100.
        /// </summary>
        public EErrorCode RefreshData(int refreshType, Func<bool> isCancel, MainHttpMethod.QueryComponentStatus cb)
        {
            EErrorCode errorCode = EErrorCode.Ok;
            try
            {
                if (hubList.Count < 1)
                {
                    errorCode = EErrorCode.HasNoScreen;
                    return errorCode;
                }

                if (cb != null) cb(5);

                JalnoRoGetHubStatusParam param = new JalnoRoGetHubStatusParam();
                param.Hubs = new List<CzHubPos>();

                //3:选择的hub
                if (refreshType == 3)
                {
                    // Only rows currently loaded in the grid can be chosen, so hubs on pages that
                    // were never appended are not queried.
                    List<HubReportDto> baks = HubGridList.Where(t => t.IsChosed).ToList();
                    foreach (var bak in baks)
                    {
                        JalnoRoHubDto data = bak.GetDtoData();
                        CzHubPos pos = new CzHubPos();
                        pos.Port = data.Port;
                        pos.HubId = data.HubId;
                        param.Hubs.Add(pos);
                    }
                }
                else
                {
                    // Any refreshType other than 3 sends this single fixed Port 255, HubId 4095
                    // entry instead of individual hubs.
                    param.Hubs.Add(new CzHubPos() { Port = 255, HubId = 4095 });
                }

                var task1 = MainHttpMethod.Instance.GetHubStatus(param);
                task1.Wait();
                var result1 = task1.Result;
                errorCode = (EErrorCode)result1.ErrorCode;
                if (errorCode != EErrorCode.Ok)
                {
                    return errorCode;
                }
                long taskId = result1.ReturnData.TaskId;
                int progress = result1.ReturnData.Progress;
                // Status progress below 10 is not reported; for example, 60 is reported as 30.
                if (progress >= 10)
                {
                    if (cb != null) cb(progress / 2);
                }
                // Polling is skipped when the server returns no task id or the task has already
                // reached 100.
                if (taskId > 0 && progress < 100)
                {
                    JalnoRoGetProgressParam param2 = new JalnoRoGetProgressParam();
                    param2.TaskId = taskId;
                    // The loop polls once a second for up to 600 rounds. Cancellation is checked
                    // before each request. Five failed polls in a row end the loop with the last
                    // error code, and any successful poll resets that streak.
                    int maxCnt = 10 * 60;//最大查询10分钟
                    int cnt = 0, failCnt = 0;
                    do
                    {
                        if (isCancel())
                        {
                            errorCode = EErrorCode.CancelGetComponentStateCode;
                            break;
                        }
                        var task2 = MainHttpMethod.Instance.GetComponentStatusProgress(EMagerComponentType.Hub, param2);
                        task2.Wait();
                        var ret2 = task2.Result;

                        errorCode = (EErrorCode)ret2.ErrorCode;
                        if (errorCode == EErrorCode.Ok)
                        {
                            failCnt = 0;
                            progress = ret2.ReturnData.Progress;
                            if (progress >= 10)
                            {
                                if (cb != null) cb(progress / 2);
                            }
                            if (progress >= 100)
                            {
                                break;
                            }
                        }
                        else
                        {
                            failCnt++;
                            if (failCnt >= 5)
                            {
                                break;
                            }
                        }
                        Thread.Sleep(1000);
                        cnt++;
                    }
                    while (cnt < maxCnt);
                }
                // A cancellation or a failed poll returns here, before any hub info is reloaded.
                // If the 600 rounds run out while the last poll succeeded, execution continues.
                if (errorCode != EErrorCode.Ok)
                {
                    return errorCode;
                }

                //非选定hub的刷新，才更新整个hublist
                if (refreshType == 2 || param.Hubs.Count >= 10)
                {
                    var task = MainHttpMethod.Instance.GetHubInfoList((cur) =>
                    {
                        // Maps fetched hubs into 50 to 100: with 40 hubs, 20 fetched gives 50 +
                        // 1000/40 = 75. When every hub has been fetched, the value is forced to
                        // exactly 100.
                        int val = 50 + cur * 50 / hubList.Count;
                        if (cur == hubList.Count) val = 100;
                        if (cb != null) cb(val);
                    });
                    task.Wait();
                    var result = task.Result;
                    if (result.ErrorCode == 0)
                    {
                        //获取当前屏幕信息，并更新Hub列表
                        MagerScreen resultInfo = MagerScreenManage.Instance.GetCurrentScreenInfo();
                        resultInfo.ResetHubList(result.ReturnData.InfoList);
                        hubList = resultInfo.HubInfoList.Where(t=>!t.IsBackup).ToList();
                    }
                    else
                    {
                        errorCode = (EErrorCode)result.ErrorCode;
                    }
                }
                else if (refreshType == 3)
                {
                    //若是选定模组刷新，说明是刷新部分模组，需要重新获取Hub的数据
                    List<JalnoRoQueryPageListParam> queryList = new List<JalnoRoQueryPageListParam>();
                    JalnoRoQueryPageListParam curQuery = null;
                    // Turns the chosen grid rows into 50-row page queries, using each hub's index
                    // in the snapshot. Indexes 0 to 49 map to page 1 and index 120 maps to page 3.
                    // Consecutive chosen rows on the same page share one query. A row that is not
                    // found gives index -1, and since 1 + (-1)/50 = 1 it maps to page 1.
                    for (int i = 0; i < HubGridList.Count; i ++)
                    {
                        if (HubGridList[i].IsChosed)
                        {
                            JalnoRoHubDto chosen = HubGridList[i].GetDtoData();
                            int pos = hubList.FindIndex(h => h.Port == chosen.Port && h.HubId == chosen.HubId);
                            if (curQuery == null)
                            {
                                curQuery = new JalnoRoQueryPageListParam();
                                curQuery.PageNo = 1 + pos / 50;
                                curQuery.RowNums = 50;
                            }
                            else
                            {
                                int pageNo = 1 + pos / 50;
                                if (curQuery.PageNo != pageNo)
                                {
                                    // The finished query is stored before curQuery starts a new
                                    // page.
                                    queryList.Add(SerializerHelper.Clone(curQuery));
                                    curQuery = new JalnoRoQueryPageListParam();
                                    curQuery.RowNums = 50;
                                    curQuery.PageNo = pageNo;
                                }
                            }
                        }
                    }
                    // The last open query is never closed inside the loop, so it is added here.
                    if (curQuery != null) queryList.Add(curQuery);

                    int total = queryList.Count;
                    int idx = 0;
                    foreach (var query in queryList)
                    {
                        var task = MainHttpMethod.Instance.GetHubInfoList(query);
                        task.Wait();
                        var result = task.Result;
                        if (result.ErrorCode == 0)
                        {
                            //获取当前屏幕信息，并更新Hub列表
                            MagerScreen resultInfo = MagerScreenManage.Instance.GetCurrentScreenInfo();
                            // Partial page results go through SetHubList, while the full reload
                            // above uses ResetHubList. A page whose request fails is skipped
                            // without changing the error code.
                            resultInfo.SetHubList(result.ReturnData.InfoList);
                            hubList = resultInfo.HubInfoList.Where(t => !t.IsBackup).ToList();
                        }
                        idx++;
                        // Progress advances even for a failed page; with 3 queries it reports 66,
                        // 83 and 100.
                        int val = 50 + idx * 50 / total;
                        if (cb != null) cb(val);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in either phase is logged and returned as EErrorCode.Exception.
                LogHelper.Error("GetHubStatus", e);
                errorCode = EErrorCode.Exception;
            }

            return errorCode;
        }

        /// <summary>
        /// Counts statuses 1 to 4 over the whole snapshot and sets TotalHubs to the unfiltered
        /// count. The first entry, with value 0, stands for all hubs.
        /// </summary>
        public void InitStatusList()
        {
            TotalHubs = hubList.Count();
            StatusList.Clear();
            int onlineCnt = hubList.Where(x => x.HubStatus == 1).Count();
            int offlineCnt = hubList.Where(x => x.HubStatus == 2).Count();
            int failCnt = hubList.Where(x => x.HubStatus == 3).Count();
            int unknownCnt = hubList.Where(x => x.HubStatus == 4).Count();

            StatusList.Add(new CmbBindingModel() { OptionValue = 0, DisplayName = "Key_ALL".GetString() });
            StatusList.Add(new CmbBindingModel() { OptionValue = 1, DisplayName = string.Format("{0}({1})", "ENUM_Status_1".GetString(), onlineCnt) });
            StatusList.Add(new CmbBindingModel() { OptionValue = 2, DisplayName = string.Format("{0}({1})", "ENUM_Status_2".GetString(), offlineCnt) });
            StatusList.Add(new CmbBindingModel() { OptionValue = 2, DisplayName = string.Format("{0}({1})", "ENUM_Status_3".GetString(), failCnt) });
            StatusList.Add(new CmbBindingModel() { OptionValue = 2, DisplayName = string.Format("{0}({1})", "ENUM_Status_4".GetString(), unknownCnt) });

            // The field is reset directly so that RefreshDataGrid does not run, and the change is
            // then announced so the dropdown shows the first entry.
            _statusIndex = 0;
            OnPropertyChanged("StatusIdx");

        }

        /// <summary>
        /// 进度提示回调接口
        /// </summary>
        /// <param name="fectchModule">已获取的Hub数量</param>
        void ShowProgress(int fectchModule)
        {
            // The localized template receives the text "fetched/total". The total is TotalHubs,
            // which after a filtered grid refresh holds the filtered count.
            ProgressTips = string.Format("Key_获取Hub状态".GetString(), string.Format("{0}/{1}", fectchModule, TotalHubs));
        }
    }
}
