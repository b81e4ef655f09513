using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    public class FanListVM : ViewModelBase
    {
        /// <summary>
        /// Starts with 60 rows per page, one empty page and no fans, and takes the current screen's
        /// fan list as the source for every paging and refresh method below.
        /// </summary>
        public FanListVM():base()
        {
            PageSize = 60;
            InitGrid = true;

            FanGridList = new ObservableCollection<FanReportDto>();

            this.fanList = MagerScreenManage.Instance.GetCurrentScreenInfo().FanInfoList;

            TotalFans = 0;
            TotalIndex = 1;
        }

        ObservableCollection<FanReportDto> _fanList;
        public ObservableCollection<FanReportDto> FanGridList
        {
            get { return this._fanList; }
            set
            {
                this._fanList = value;
                OnPropertyChanged("FanGridList");
            }
        }

        /// <summary>
        /// 是否初始化了列表
        /// </summary>
        bool _initGrid;
        public bool InitGrid
        {
            get { return _initGrid; }
            set
            {
                _initGrid = value;
                OnPropertyChanged("InitGrid");
            }
        }

        /// <summary>
        /// 描述字符
        /// </summary>
        string _prgTips;
        public string ProgressTips
        {
            get { return _prgTips; }
            set
            {
                _prgTips = value;
                OnPropertyChanged("ProgressTips");
            }
        }


        int _pageSize;
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        int _pageNo;
        public int CurrentIndex
        {
            get { return _pageNo; }
            set
            {
                _pageNo = value;
                OnPropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        int _totalPage;
        public int TotalIndex
        {
            get
            {
                return _totalPage;
            }
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalIndex");
            }
        }

        public int TotalFans { get; set; }

        /// <summary>
        /// Source list for the grid; it is replaced with the current screen's FanInfoList after
        /// each successful fan info fetch, so the grid pages always read from the latest copy.
        /// </summary>
        List<JalnoRoFanDto> fanList;

        /// <summary>
        /// Rebuilds the grid from page 1 of fanList. Page count rounds up, for example 125 fans at
        /// 60 per page gives 2 + 1 = 3 pages; with no fans the count is forced to 1 so page 1 still
        /// exists.
        /// </summary>
        public void RefreshDataGrid()
        {
            FanGridList.Clear();
            TotalFans = fanList.Count();
            TotalIndex = TotalFans / PageSize + (TotalFans % PageSize != 0 ? 1 : 0);
            if (TotalFans == 0)
            {
                TotalIndex = 1;
            }
            CurrentIndex = 1;
            int start = (CurrentIndex - 1) * PageSize;
            foreach (var fan in fanList.Skip(start).Take(PageSize))
            {
                var pic = new FanReportDto(fan);
                FanGridList.Add(pic);
            }
        }

        /// <summary>
        /// Runs in two phases reported through cb: a status task on the device whose 0–100 progress
        /// is halved into 0–50, then a reload of fan info reported from 50 to 100. Every HTTP call
        /// is awaited with Wait, so this blocks the calling thread and must not run on the UI
        /// thread; any exception, including one thrown from Wait, is logged and returned as
        /// EErrorCode.Exception.
        /// </summary>
        public EErrorCode RefreshData(int refreshType, Func<bool> isCancel, MainHttpMethod.QueryComponentStatus cb)
        {
            EErrorCode errCode = EErrorCode.none;
            try
            {
                if (fanList.Count < 1)
                {
                    errCode = EErrorCode.emptyScreenInfo;
                    return errCode;
                }
                cb?.Invoke(5);
                var param = new JalnoRoGetFanStatusParam();//全部刷新
                param.Fans = new List<CzFanPos>();
                // Only rows on the currently loaded grid pages can be chosen, so only their ports
                // and ids are sent.
                if (refreshType == (int)FanRefreshType.CheckSelected)
                {
                    foreach (var picSel in FanGridList.Where(t=>t.IsChosed).ToList())
                    {
                        var pos = picSel.GetDtoData();
                        var fanPos = new CzFanPos()
                        {
                            Port = pos.Port,
                            FanId = pos.FanId
                        };
                        param.Fans.Add(fanPos);
                    }
                }
                else
                {
                    // Any other refresh type sends one fixed port and id pair instead of a list of
                    // positions.
                    param.Fans.Add(new CzFanPos()
                    {
                        Port = 255,
                        FanId = (ushort)0xFFF

                    });
                }
                
                var rtTask= MainHttpMethod.Instance.GetFanStatus(param);
                rtTask.Wait();
                var fanStatusReq = rtTask.Result;
                errCode = (EErrorCode)fanStatusReq.ErrorCode;
                if (errCode != EErrorCode.none)
                {
                    return errCode;
                }
                var taskId = fanStatusReq.ReturnData.TaskId;
                var prg = fanStatusReq.ReturnData.Progress;
                // Progress below 10 is not reported, so the bar stays at the initial 5 until the
                // device reaches 10; for example 60 is shown as 30.
                if (prg >= 10)
                {
                    cb?.Invoke(prg/2);
                }

                int repeatCount = 0;
                int timeoutErrcount = 0;
                // Polling runs only when the device returned a task that is not yet finished, once
                // a second for at most 600 rounds.
                if (taskId > 0 && prg < 100)
                {
                    var prgParam = new JalnoRoGetProgressParam()
                    {
                        TaskId = taskId
                    };
                    do
                    {
                        // A cancel returns CancelGetComponentStateCode before the next poll is
                        // sent.
                        if (isCancel())
                        {
                            errCode = EErrorCode.CancelGetComponentStateCode;
                            break;
                        }
                        var prgStatusTask = MainHttpMethod.Instance.GetComponentStatusProgress(EMagerComponentType.Fan, prgParam);
                        prgStatusTask.Wait();
                        var prgStatusReq = prgStatusTask.Result;
                        errCode = (EErrorCode)prgStatusReq.ErrorCode; 
                        // A successful poll resets the failure counter, so only 5 failures in a
                        // row end the loop, and errCode then keeps the last failure's code.
                        if (errCode == EErrorCode.none)
                        {
                            timeoutErrcount = 0;
                            prg = prgStatusReq.ReturnData.Progress;
                            if (prg >= 10)
                            {
                                cb?.Invoke(prg/2);
                            }
                            if (prg >= 100)
                            {
                                break;
                            }
                           
                        }
                        else
                        {

                            timeoutErrcount ++;
                            if (timeoutErrcount >= 5)
                            {
                                break;
                            }
                        }

                        Thread.Sleep(1000);//等待检测
                    } while (++repeatCount < 600);
                }

                // If all 600 polls finish with the last one successful but progress under 100,
                // errCode is none and the method goes on to fetch fan info.
                if (errCode != EErrorCode.none)
                {
                    return errCode;
                }

                // A full refresh, or 10 or more selected positions, reloads the whole fan list and
                // replaces the screen's list; other CheckSelected runs fetch only the pages
                // holding chosen rows. Any other refresh type skips this reload.
                if (refreshType == (int)FanRefreshType.CheckAll || param.Fans.Count >=10)
                {
                    var getfanStatusTask = MainHttpMethod.Instance.GetFanInfoList((int cur) =>
                    {
                        // Maps fans fetched onto 50–100, for example 30 of 60 fans gives 50 + 30 *
                        // 50 / 60 = 75; the last fan is pinned to 100.
                        int percent = 50 + cur * 50 / TotalFans;
                        if (cur == TotalFans)
                        {
                            percent = 100;
                        }
                        cb?.Invoke(percent);
                        return;
                    });
                    getfanStatusTask.Wait();
                    var fanInfoReq = getfanStatusTask.Result;
                    if (fanInfoReq.ErrorCode == (int)EErrorCode.none)
                    {
                        var curScreen = MagerScreenManage.Instance.GetCurrentScreenInfo();
                        curScreen.ResetFanList(fanInfoReq.ReturnData.InfoList);
                        this.fanList = curScreen.FanInfoList;
                    }
                    else
                    {
                        errCode = (EErrorCode)fanInfoReq.ErrorCode;
                    }
                }
                else if (refreshType == (int)FanRefreshType.CheckSelected)
                {
                    List<JalnoRoQueryPageListParam> infoParamList = new List<JalnoRoQueryPageListParam>();
                    JalnoRoQueryPageListParam curParam = null;
                    // Groups chosen grid rows into 50-row server pages by index, so rows 3, 10 and
                    // 55 give pages 1 and 2. A new request is started whenever the page changes,
                    // and consecutive chosen rows on the same page share one request.
                    for (int i = 0; i < FanGridList.Count; i++)
                    {
                        if (FanGridList[i].IsChosed)
                        {
                            if (curParam == null)
                            {
                                curParam = new JalnoRoQueryPageListParam();
                                curParam.PageNo = 1 + i / 50;
                                curParam.RowNums = 50;
                            }
                            else
                            {
                                var page = 1 + i / 50;
                                if (curParam.PageNo != page)
                                {
                                    infoParamList.Add(curParam.Clone<JalnoRoQueryPageListParam>());
                                    curParam = new JalnoRoQueryPageListParam();
                                    curParam.RowNums = 50;
                                    curParam.PageNo = page;
                                }
                            }
                        }

                    }
                    // Adds the last open page, which the loop never adds itself; with no chosen
                    // rows nothing is fetched.
                    if (curParam != null)
                    {
                        infoParamList.Add(curParam);
                    }

                    int totalPage = infoParamList.Count;
                    int count = 0;
                    foreach (var param2 in infoParamList)
                    {
                        var getfanStatusTask = MainHttpMethod.Instance.GetFanInfoList(param2);
                        getfanStatusTask.Wait();
                        var fanInfoReq = getfanStatusTask.Result;
                        // SetFanList merges one page into the screen's list, and a failed page is
                        // skipped without setting errCode.
                        if (fanInfoReq.ErrorCode == (int)EErrorCode.none)
                        {
                            var curScreen = MagerScreenManage.Instance.GetCurrentScreenInfo();
                            curScreen.SetFanList(fanInfoReq.ReturnData.InfoList);
                            this.fanList = curScreen.FanInfoList;
                        }
                        count++;
                        // Reports each page done on 50–100, for example 2 pages give 75 then 100.
                        int percent = 50 + count * 50 / totalPage;
                        cb?.Invoke(percent);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetFanStatus", ex);
                errCode = EErrorCode.Exception;
            }

            return errCode;
        }


        /// <summary>
        /// Adds the requested page's rows to the end of the grid without clearing it, for
        /// incremental loading. Totals are recomputed first, and a page number outside
        /// 1..TotalIndex returns without adding rows or changing CurrentIndex.
        /// </summary>
        public void AppendDataGrid(int pageNo)
        {
            TotalFans = fanList.Count();
            TotalIndex = TotalFans / PageSize + (TotalFans % PageSize != 0 ? 1 : 0);
            if (TotalFans == 0)
            {
                TotalIndex = 1;
            }

            if (pageNo > 0 && pageNo <= TotalIndex)
            {
                CurrentIndex = pageNo;
            }
            else
            {
                return;
            }

            int start = (CurrentIndex - 1) * PageSize;
            // ToList takes a snapshot of the page before rows are added to the grid.
            foreach (var fan in fanList.Skip(start).Take(PageSize).ToList())
            {
                var pic = new FanReportDto(fan);
                FanGridList.Add(pic);
            }
        }

        /// <summary>
        /// Reloads every fan without starting a status task; progress goes to ProgressTips through
        /// ShowProgress, and TotalFans stays 0 when the fetch fails.
        /// </summary>
        public EErrorCode RefreshData()
        {
            EErrorCode errCode = EErrorCode.none;
            // An empty list means the screen has no fans, so no request is made.
            if (fanList.Count < 1)
            {
                errCode = EErrorCode.emptyScreenInfo;
                return errCode;
            }
            TotalFans = 0;
            var getfanStatusTask = MainHttpMethod.Instance.GetFanInfoList(ShowProgress);
            getfanStatusTask.Wait();
            var fanInfoReq = getfanStatusTask.Result;
            if (fanInfoReq.ErrorCode == (int)EErrorCode.none)
            {
                var curScreen = MagerScreenManage.Instance.GetCurrentScreenInfo();
                curScreen.ResetFanList(fanInfoReq.ReturnData.InfoList);
                this.fanList = curScreen.FanInfoList;
                TotalFans = fanList.Count;
            }
            else
            {
                errCode = (EErrorCode)fanInfoReq.ErrorCode;
            }

            return errCode;
        }

        /// <summary>
        /// Fills the localized progress text with "fetched/total", for example "12/60".
        /// </summary>
        private void ShowProgress(int fectchModule)
        {
            ProgressTips = string.Format(ResourceHelper.GetString("Key_获取Fan状态"), $"{ fectchModule }/{ TotalFans }");
        }
    }
}
