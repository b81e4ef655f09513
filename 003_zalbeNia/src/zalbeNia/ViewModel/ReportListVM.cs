/*
 * Builds a paged, status-filtered report of the modules on the current screen and refreshes their
 * state from the server. The private moduleList holds every module of the screen. RefreshDataGrid
 * and AppendDataGrid cut pages of PageSize rows from moduleList into the bound ModuleList. The
 * RefreshData overloads block on server calls, replace the screen's module list and re-read
 * moduleList, but they leave ModuleList and StatusList unchanged. Callers therefore follow a
 * refresh with InitStatusList and then RefreshDataGrid to show the new state. RepairTile starts a
 * repair request and stores the returned task id and progress.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace zalbeNia.ViewModel
{
    public class ReportListVM : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Rows of the pages loaded so far, each wrapping a module DTO; RefreshDataGrid clears it,
        /// AppendDataGrid adds to it.
        /// </summary>
        private ObservableCollection<TileReportDto> _modules;
        /// <summary>
        /// 模块状态报表数据源
        /// </summary>
        public ObservableCollection<TileReportDto> ModuleList
        {
            get { return _modules; }
            set
            {
                _modules = value;
                OnPropertyChanged("ModuleList");
            }
        }

        private ObservableCollection<CmbBindingModel> _statusList;

        /// <summary>
        /// 状态筛选的款列表
        /// </summary>
        public ObservableCollection<CmbBindingModel> StatusList
        {
            get { return _statusList; }
            set
            {
                _statusList = value;
                OnPropertyChanged("StatusList");
            }
        }

        /// <summary>
        /// RefreshDataGrid compares this index directly with each module's Status, with 0 meaning
        /// no filter, so the order of entries in StatusList decides which status each position
        /// filters.
        /// </summary>
        private int _statusIndex;
        /// <summary>
        /// 状态筛选的当前选项
        /// </summary>
        public int StatusIdx
        {
            get { return _statusIndex; }
            set
            {
                // Setting the property rebuilds the grid from page 1 before the change is raised;
                // InitStatusList writes the field directly, so resetting the filter there does not
                // rebuild the grid.
                _statusIndex = value;
                //切换状态筛选项时，查询执行查询
                RefreshDataGrid();
                OnPropertyChanged("StatusIdx");
            }
        }

        /// <summary>
        /// 批量升级的任务ID
        /// </summary>
        public long UpgradeTaskId { get; set; }

        /// <summary>
        /// 模块修复的进展
        /// </summary>
        public int UpgradeRate { get; set; }

        private bool _initGrid;

        public bool InitGrid
        {
            get { return _initGrid; }
            set { _initGrid = value; OnPropertyChanged("InitGrid"); }
        }

        private string _prgTips;

        public string ProgressTips
        {
            get { return _prgTips; }
            set { _prgTips = value; OnPropertyChanged("ProgressTips"); }
        }

        /// <summary>
        /// Rows per page, set to 60 in the constructor and used for every page count and Skip/Take
        /// offset.
        /// </summary>
        private int _pageSize;

        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; OnPropertyChanged("PageSize"); }
        }

        /// <summary>
        /// One-based number of the last page loaded into ModuleList.
        /// </summary>
        private int _pageNo;

        public int CurrentIndex
        {
            get { return _pageNo; }
            set { _pageNo = value; OnPropertyChanged("CurrentIndex"); }
        }

        private string _turnPageNo;

        public string TurnPageNo
        {
            get { return _turnPageNo; }
            set { _turnPageNo = value; OnPropertyChanged("TurnPageNo"); }
        }

        /// <summary>
        /// Page count, kept at least 1 even when no module matches.
        /// </summary>
        private int _totalPage;

        public int TotalIndex
        {
            get { return _totalPage; }
            set { _totalPage = value; OnPropertyChanged("TotalIndex"); }
        }

        public int TotalModules { get; set; }
        #endregion

        /// <summary>
        /// Full module list of the current screen, the source for paging and status counts;
        /// replaced by the screen's ModuleInfoList after each successful server refresh.
        /// </summary>
        private List<jalnoRo.ScreenModel.Models.JalnoRoModuleDto> moduleList;

        public ReportListVM()
        {
            PageSize = 60;
            TotalIndex = 1;
            InitGrid = true;
            _modules = new ObservableCollection<TileReportDto>();
            _statusList= new ObservableCollection<CmbBindingModel>();
            // Reads the screen's module list once; the grid stays empty until RefreshDataGrid or
            // AppendDataGrid is called.
            moduleList = jalnoRo.ScreenModel.MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList;
            TotalModules = moduleList.Count;
            // Ceiling division: 130 modules with 60 per page give 2 + 1 = 3 pages, 120 modules
            // give exactly 2.
            TotalIndex = TotalModules / PageSize + (TotalModules % PageSize != 0 ? 1 : 0);
            // With no modules the division gives 0 pages, so the count is forced to 1.
            if (TotalModules == 0)
            {
                TotalIndex = 1;
            }
        }

        /// <summary>
        /// 直接从墙刷新调用该方法得到最新结果
        /// </summary>
        /// <returns></returns>
        public EErrorCode RefreshData()
        {
            EErrorCode eRet = EErrorCode.Success;
            // An empty screen returns CollectionIsEmpty without calling the server.
            if (moduleList.Count < 1)
            {
                eRet = EErrorCode.CollectionIsEmpty;
                return eRet;
            }
            // ShowProgress receives the number of modules fetched so far and writes it to
            // ProgressTips; the call blocks until the whole list is back.
            var returnTask = jalnoRo.ScreenModel.MainHttpMethod.Instance.GetModuleInfoList(new jalnoRo.ScreenModel.MainHttpMethod.QueryComponentStatus(ShowProgress));
            returnTask.Wait();
            jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetModuleInfoResult taskResult = returnTask.Result;
            if (taskResult.ErrorCode == (int)EErrorCode.Success)
            {
                //更新屏信息中的模块状态
                MagerScreen screen = jalnoRo.ScreenModel.MagerScreenManage.Instance.GetCurrentScreenInfo();
                // On success the screen's list is replaced and moduleList re-read; on failure the
                // server code is returned and moduleList keeps its old content.
                screen.ResetModuleList(taskResult.ReturnData.InfoList);
                moduleList = screen.ModuleInfoList;
            }
            else
            {
                eRet=(EErrorCode)taskResult.ErrorCode;
            }
            return eRet;
        }
        /// <summary>
        /// 执行刷新访问的最终服务器接口类
        /// </summary>
        /// <param name="refreshType">刷新的方法 1 快刷(wallInfo/moduleList)； 2 墙内所有模块的全刷； 3 界面中屏蔽状态的模块刷新</param>
        /// <param name="isCancel">是否已请求取消刷新</param>
        /// <param name="cb">refresh result call back method</param>
        /// <returns></returns>
        public EErrorCode RefreshData(int refreshType, Func<bool> isCancel, jalnoRo.ScreenModel.MainHttpMethod.QueryComponentStatus cb)
        {
            // Progress goes to cb as a percentage: 5 at the start, 0 to 50 during the status check
            // (server progress halved), then 50 to 100 while module info is fetched.
            EErrorCode eRet = EErrorCode.Success;
            try
            {
                if (moduleList.Count < 1)
                {
                    eRet = EErrorCode.CollectionIsEmpty;
                    return eRet;
                }
                cb?.Invoke(5);
                jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetModuleStatusParam param = new jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetModuleStatusParam();
                param.Modules = new List<jalnoRo.ScreenModel.Models.HttpUtilities.CzTilePos>();
                // Type 3 sends only the rows loaded into ModuleList with IsChosed set; if none is
                // chosen the request goes out with an empty position list.
                if (refreshType == 3)
                {
                    //根据表中的屏蔽状态查询
                    foreach (TileReportDto module in ModuleList.Where(t => t.IsChosed).ToList())
                    {
                        JalnoRoModuleDto moduleInfo = module.GetDtoData();
                        CzTilePos tilePos = new CzTilePos()
                        {
                            Port = moduleInfo.Port,
                            HubId = moduleInfo.HubId,
                            TileNum = moduleInfo.TileNum
                        };
                        param.Modules.Add(tilePos);
                    }
                }
                else
                {
                    //全刷新，检查所有模块状态
                    param.Modules.Add(new CzTilePos() { Port = 255, HubId = 4095, TileNum = 4095 });
                }

                //(1)快刷，只查询内存中的状态
                //执行屏体模块状态检查方法，拿到最新状态的结果
                var returnTask = jalnoRo.ScreenModel.MainHttpMethod.Instance.GetModuleStatus(param);
                returnTask.Wait();
                jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoDoTaskResult result = returnTask.Result;
                // Any error code from the status request ends the method at once with that code.
                eRet = (EErrorCode)result.ErrorCode;
                if (eRet != EErrorCode.Success)
                    return eRet;
                //填充进度条状态
                long taskId = result.ReturnData.TaskId;
                int progress = result.ReturnData.Progress;
                // Server progress below 10 is not reported; 40 is reported as 20.
                if (progress >= 10)
                {
                    cb?.Invoke(progress / 2);
                }
                // Polling runs only when the server returned a positive task id and the task is
                // not finished yet.
                if (taskId > 0 && progress < 100)
                {
                    jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetProgressParam progressParam = new jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetProgressParam();
                    progressParam.TaskId = taskId;
                    // iLimit caps polling at 600 rounds of about one second each; errNum counts
                    // consecutive failed polls and is reset by each success.
                    int iLimit = 0;
                    int errNum = 0;
                    do
                    {
                        // isCancel is invoked without a null check, so any call that reaches
                        // polling needs a delegate; cancelling returns
                        // CancelGetComponentStateCode.
                        if (isCancel())
                        {
                            eRet = EErrorCode.CancelGetComponentStateCode;
                            break;
                        }
                        var taskProgress = jalnoRo.ScreenModel.MainHttpMethod.Instance.GetComponentStatusProgress(EMagerComponentType.ModuleStatusCheck, progressParam);
                        taskProgress.Wait();
                        jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoDoTaskResult progressResult = taskProgress.Result;
                        eRet = (EErrorCode)progressResult.ErrorCode;
                        if (eRet == EErrorCode.Success)
                        {
                            errNum = 0;
                            progress = progressResult.ReturnData.Progress;
                            if (progress >= 10)
                            {
                                cb?.Invoke(progress / 2);
                            }
                            if (progress >= 100)
                                break;
                        }
                        else
                        {
                            errNum++;
                            if (errNum >= 5)
                            {
                                // After five failures in a row the loop stops with the last error
                                // code still in eRet, which the check below returns.
                                break;
                            }
                        }
                        Thread.Sleep(1000);
                        iLimit++;
                    } while (iLimit < 600);
                }

                // If the 600 rounds run out while polls still succeed below 100, eRet stays
                // Success and the method goes on to fetch module info.
                if (eRet != EErrorCode.Success)
                    return eRet;

                // Type 2, or 10 or more chosen rows under type 3, reloads the whole module list;
                // type 1 sends one position and skips both branches, so it only updates the status
                // on the server side. With 12 chosen rows type 3 lands here, with 9 it uses the
                // per-page queries below.
                if (refreshType == 2 || param.Modules.Count >= 10)
                {
                    //(2)需要拿取屏体内所有模块的状态信息
                    //(3)屏蔽状态的批量刷新最终也需要刷新整屏的moduleList信息
                    //更新列表内容
                    int allModules = moduleList.Count;
                    var QuoteTask = jalnoRo.ScreenModel.MainHttpMethod.Instance.GetModuleInfoList(new jalnoRo.ScreenModel.MainHttpMethod.QueryComponentStatus((cur) =>
                    {
                        //界面呈现进度的方案是，状态信息拿到最新的进度，再获取每个模块，计算进度和模块的数量
                        int curProgress = 50 + cur * 50 / allModules;
                        if (cur == allModules)
                            curProgress = 100;
                        cb?.Invoke(curProgress);
                    }));
                    QuoteTask.Wait();
                    jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetModuleInfoResult taskInfoResult = QuoteTask.Result;
                    if (taskInfoResult.ErrorCode == (int)EErrorCode.Success)
                    {
                        //更新屏信息中的模块状态
                        MagerScreen screen = jalnoRo.ScreenModel.MagerScreenManage.Instance.GetCurrentScreenInfo();
                        screen.ResetModuleList(taskInfoResult.ReturnData.InfoList);
                        moduleList = screen.ModuleInfoList;
                    }
                    else
                    {
                        // A failed reload keeps the old moduleList and returns the server code.
                        eRet = (EErrorCode)taskInfoResult.ErrorCode;
                    }
                }
                else if (refreshType == 3)
                {
                    // Chosen rows are grouped into server pages of 50 by their index in
                    // moduleList, and consecutive rows on the same page share one request. Indexes
                    // 3, 40, 75, 10 give pages 1, 1, 2, 1 and requests for pages 1, 2 and 1 again.
                    // A row not found gives pos -1, and -1 / 50 is 0 in integer division, so it
                    // falls on page 1.
                    List<JalnoRoQueryPageListParam> pagelist = new List<JalnoRoQueryPageListParam>();
                    JalnoRoQueryPageListParam tmp = null;
                    for (int i = 0; i < ModuleList.Count; i++)
                    {
                        if (ModuleList[i].IsChosed)
                        {
                            JalnoRoModuleDto chosen = ModuleList[i].GetDtoData();
                            int pos = moduleList.FindIndex(m => m.Port == chosen.Port && m.HubId == chosen.HubId && m.TileNum == chosen.TileNum);
                            if (tmp == null)
                            {
                                tmp = new JalnoRoQueryPageListParam();
                                tmp.PageNo = 1 + pos / 50;
                                tmp.RowNums = 50;
                            }
                            else
                            {
                                int page = 1 + pos / 50;
                                if (tmp.PageNo != page)
                                {
                                    pagelist.Add(SerializerHelper.Clone<JalnoRoQueryPageListParam>(tmp));
                                    tmp = new JalnoRoQueryPageListParam();
                                    tmp.RowNums = 50;
                                    tmp.PageNo = page;
                                }
                            }
                        }
                    }
                    // The last open group is only added here, after the loop.
                    if (tmp != null)
                    {
                        pagelist.Add(tmp);
                    }
                    // 分组页码参数明细
                    int total = pagelist.Count;
                    int curNum = 0;
                    foreach (JalnoRoQueryPageListParam taskParam in pagelist)
                    {
                        //更新列表内容
                        var returnInfoTask = jalnoRo.ScreenModel.MainHttpMethod.Instance.GetModuleInfoList(taskParam);
                        returnInfoTask.Wait();
                        jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetModuleInfoResult taskInforesult = returnInfoTask.Result;
                        if (taskInforesult.ErrorCode == (int)EErrorCode.Success)
                        {
                            //更新屏信息中的模块状态
                            MagerScreen screen = jalnoRo.ScreenModel.MagerScreenManage.Instance.GetCurrentScreenInfo();
                            // Each page result goes through SetModuleList rather than the
                            // ResetModuleList used for full reloads; a failed page is skipped
                            // without changing eRet.
                            screen.SetModuleList(taskInforesult.ReturnData.InfoList);
                            moduleList = screen.ModuleInfoList;
                        }
                        curNum++;
                        // Progress advances for failed pages too: with 3 pages it reports 66, 83
                        // and 100.
                        int curProgress = 50 + curNum * 50 / total;
                        cb?.Invoke(curProgress);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception, including those rethrown by Wait, is logged and reported as
                // Exception.
                LogHelper.Error("GetModuleStatus", ex);
                eRet = EErrorCode.Exception;
            }            
            return eRet;
        }

        public void InitStatusList()
        {
            // Recounts each status over the whole screen and rebuilds the filter options with
            // counts in their labels, for example "Normal(12)" with the localized name. Modules
            // with a status outside the four flags are counted in none but are included under All.
            TotalModules = moduleList.Count;
            StatusList.Clear();
            int normalCount = moduleList.Where(x => x.Status == (int)EModuleStatusFlag.Normal).Count();
            int disconCount=moduleList.Where(x => x.Status == (int)EModuleStatusFlag.Disconnect).Count();
            int excepCount = moduleList.Where(x => x.Status == (int)EModuleStatusFlag.Exception).Count();
            int unknowCount = moduleList.Where(x => x.Status == (int)EModuleStatusFlag.Unknow).Count();
            StatusList.Add(new CmbBindingModel() { OptionValue =0, DisplayName = zalbeNia.Common.ResourceHelper.GetString("Key_ALL") });
            StatusList.Add(new CmbBindingModel() { OptionValue = (int)EModuleStatusFlag.Normal, DisplayName = string.Format("{0}({1})", zalbeNia.Common.ResourceHelper.GetString("ENUM_Status_1"),normalCount) });
            StatusList.Add(new CmbBindingModel() { OptionValue = (int)EModuleStatusFlag.Disconnect, DisplayName = string.Format("{0}({1})", zalbeNia.Common.ResourceHelper.GetString("ENUM_Status_2"),disconCount ) });
            StatusList.Add(new CmbBindingModel() { OptionValue = (int)EModuleStatusFlag.Exception, DisplayName = string.Format("{0}({1})", zalbeNia.Common.ResourceHelper.GetString("ENUM_Status_3"), excepCount) });
            StatusList.Add(new CmbBindingModel() { OptionValue = (int)EModuleStatusFlag.Unknow, DisplayName = string.Format("{0}({1})", zalbeNia.Common.ResourceHelper.GetString("ENUM_Status_4"), unknowCount) });
            // The filter returns to All without rebuilding the grid, so RefreshDataGrid has to be
            // called after this to match.
            _statusIndex = 0;
            OnPropertyChanged("StatusIdx");
        }       

        /// <summary>
        /// 根据给出的页数加载複合查询条件的数据 
        /// </summary>
        /// <returns></returns>
        public void RefreshDataGrid()
        {
            // Always reloads from page 1 of the filtered list, discarding any pages appended
            // earlier.
            ModuleList.Clear();
            if (_statusIndex > 0)
            {
                TotalModules = moduleList.Where(t => t.Status == _statusIndex).Count();
            }
            else
            {
                TotalModules = moduleList.Count();
            }
            // Same ceiling page count as in the constructor, computed over the filtered count.
            TotalIndex = TotalModules / PageSize + (TotalModules % PageSize != 0 ? 1 : 0);
            if (TotalModules == 0)
            {
                TotalIndex = 1;
            }
            CurrentIndex = 1;
            int nStart = (CurrentIndex - 1) * PageSize;
            List<JalnoRoModuleDto> moduleTemp = new List<JalnoRoModuleDto>();
            if (_statusIndex > 0)
            {
                moduleTemp = moduleList.Where(t => t.Status == _statusIndex).Skip(nStart).Take(PageSize).ToList();
            }
            else
            {
                moduleTemp = moduleList.Skip(nStart).Take(PageSize).ToList();
            }
            foreach (JalnoRoModuleDto module in moduleTemp)
            {
                TileReportDto saveGroup = new TileReportDto(module);
                ModuleList.Add(saveGroup);
            }
        }

        /// <summary>
        /// 根据给出的页数加载複合查询条件的数据 
        /// </summary>
        /// <returns></returns>
        public void AppendDataGrid(int pageNo)
        {
            // Adds one page after the rows already in ModuleList without clearing them, for
            // loading further pages.
            if (_statusIndex > 0)
            {
                TotalModules = moduleList.Where(t => t.Status == _statusIndex).Count();
            }
            else
            {
                TotalModules = moduleList.Count();
            }
            TotalIndex = TotalModules / PageSize + (TotalModules % PageSize != 0 ? 1 : 0);
            if (TotalModules == 0)
            {
                TotalIndex = 1;
            }
            // A page number outside 1..TotalIndex returns without adding rows, though TotalModules
            // and TotalIndex have already been recalculated.
            if (pageNo > 0 && pageNo <= TotalIndex)
            {
                CurrentIndex = pageNo;
            }
            else
            {
                return;
            }
            // Page 3 with 60 rows per page skips the first 120 matching modules.
            int nStart = (CurrentIndex - 1) * PageSize;
            List<JalnoRoModuleDto> moduleTemp = new List<JalnoRoModuleDto>();
            if (_statusIndex > 0)
            {
                moduleTemp = moduleList.Where(t => t.Status == _statusIndex).Skip(nStart).Take(PageSize).ToList();
            }
            else
            {
                moduleTemp = moduleList.Skip(nStart).Take(PageSize).ToList();
            }
            foreach (JalnoRoModuleDto module in moduleTemp)
            {
                TileReportDto saveGroup = new TileReportDto(module);
                ModuleList.Add(saveGroup);
            }
        }

        private void ShowProgress(int fectchModule)
        {
            // The localized format string receives "fetched/total"; the total is whatever
            // TotalModules was last set to, which may be a filtered count.
            this.ProgressTips = string.Format(zalbeNia.Common.ResourceHelper.GetString("Key_获取模块状态"), string.Format("{0}/{1}", fectchModule, TotalModules));
        }

        /// <summary>
        /// 修复版本
        /// </summary>
        /// <returns></returns>
        public EErrorCode RepairTile( )
        {
            // Cleared first so that a failed request leaves both values at zero.
            UpgradeTaskId = 0;
            UpgradeRate = 0;
            EErrorCode eRet = EErrorCode.Success;
            //发送修复版本的动作
            Task<jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoDoTaskResult> returnTask = jalnoRo.ScreenModel.MainHttpMethod.Instance.DoModuleVersionRepair();
            returnTask.Wait();
            jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoDoTaskResult taskResult = returnTask.Result;
            if (taskResult.ErrorCode != (int)EErrorCode.Success)
            {
                eRet = (EErrorCode)taskResult.ErrorCode;
            }
            else
            {
                // On success the server's task id and initial progress are kept for callers to
                // follow the repair.
                UpgradeTaskId = taskResult.ReturnData.TaskId;
                UpgradeRate = taskResult.ReturnData.Progress;
            }
            return eRet;
        }
    }
}
