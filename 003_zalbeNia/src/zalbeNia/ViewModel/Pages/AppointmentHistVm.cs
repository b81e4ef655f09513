/*
 * Backs the service-record page: filter options, one page of appointments, the page count and a
 * column sort of the shown page. Work is split by thread: GetOptions and QueryData block on the
 * HTTP calls and store results in fields, and RefreshOptions and RefreshDataGrid then copy those
 * fields into the bound collections on the UI thread, so each pair must run in that order.
 * QueryAppointments is virtual so a subclass can run the same paging against another query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 服务记录（预约历史）：查询、分页、排序
    /// </summary>
    public class AppointmentHistVm : ViewModelBase
    {
        /// <summary>
        /// Written by QueryData and read by RefreshDataGrid; a failed query leaves the previous
        /// page and total in place.
        /// </summary>
        protected List<CzRamsAppointmentSignDto> _records = new List<CzRamsAppointmentSignDto>();
        protected int _total;
        /// <summary>
        /// Filled by GetOptions; stays empty if that call fails, leaving only the "all" entry in
        /// OrgOptions.
        /// </summary>
        private List<DataItemDto> _orgItems = new List<DataItemDto>();

        private ObservableCollection<AppointmentRecordDto> _recordList;
        private int _currentIndex;
        private string _turnPageNo;
        private int _totalIndex;

        public ObservableCollection<AppointmentRecordDto> RecordList
        {
            get { return _recordList; }
            set { _recordList = value; OnPropertyChanged("RecordList"); }
        }

        /// <summary>
        /// 状态筛选项
        /// </summary>
        public ObservableCollection<CmbBindingModel> StatusOptions { get; set; } = new ObservableCollection<CmbBindingModel>();
        public CmbBindingModel SelectedStatus { get; set; }

        /// <summary>
        /// 申请单位筛选项
        /// </summary>
        public ObservableCollection<CmbBindingModel> OrgOptions { get; set; } = new ObservableCollection<CmbBindingModel>();
        public CmbBindingModel SelectedOrg { get; set; }

        /// <summary>
        /// Sent as PageRow and used to turn the total into a page count.
        /// </summary>
        public int PageSize { get; set; } = 20;

        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; OnPropertyChanged("CurrentIndex"); }
        }

        public string TurnPageNo
        {
            get { return _turnPageNo; }
            set { _turnPageNo = value; OnPropertyChanged("TurnPageNo"); }
        }

        public int TotalIndex
        {
            get { return _totalIndex; }
            set { _totalIndex = value; OnPropertyChanged("TotalIndex"); }
        }

        public bool InitGrid { get; set; } = true;

        public string SortField { get; set; }

        /// <summary>
        /// 排序方向：1 升序，2 降序
        /// </summary>
        public int SortDir { get; set; }

        public AppointmentHistVm()
        {
            RecordList = new ObservableCollection<AppointmentRecordDto>();
            CurrentIndex = 1;
            TotalIndex = 1;
        }

        /// <summary>
        /// 读取筛选项数据（后台线程）
        /// </summary>
        public void GetOptions()
        {
            try
            {
                var task = MainHttpMethod.Instance.GetDataTextList(JalnoRoConst.KRamsDataKeyOrg);
                task.Wait();
                var result = task.Result;
                if (result.ErrorCode == (int)EErrorCode.Success && result.Data != null)
                {
                    _orgItems = result.Data.ItemList;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetOptions", ex);
            }
        }

        /// <summary>
        /// 刷新筛选项（界面线程）
        /// </summary>
        public void RefreshOptions()
        {
            // The first entry of each list has a null value, which QueryData turns into no filter.
            StatusOptions.Clear();
            StatusOptions.Add(new CmbBindingModel { DisplayName = ResourceHelper.GetString("Key_ALL"), OptionValue = null });
            foreach (AssistStatus status in Enum.GetValues(typeof(AssistStatus)))
            {
                // The option value is the enum's number, so QueryData sends it as a string such as
                // "2".
                StatusOptions.Add(new CmbBindingModel { DisplayName = ResourceHelper.GetString($"ENUM_AssistStatus_{(int)status}"), OptionValue = (int)status });
            }
            OrgOptions.Clear();
            OrgOptions.Add(new CmbBindingModel { DisplayName = ResourceHelper.GetString("Key_ALL"), OptionValue = null });
            foreach (var item in _orgItems)
            {
                OrgOptions.Add(new CmbBindingModel { DisplayName = item.ItemName, OptionValue = item.ItemName });
            }
        }

        /// <summary>
        /// 重置查询条件
        /// </summary>
        public void ResetData()
        {
            // These properties raise no change notification themselves, so it is raised here for
            // the view to clear its selections.
            SelectedStatus = null;
            SelectedOrg = null;
            OnPropertyChanged("SelectedStatus");
            OnPropertyChanged("SelectedOrg");
            CurrentIndex = 1;
        }

        /// <summary>
        /// 查询一页数据（后台线程）
        /// </summary>
        public EErrorCode QueryData(int pageNo)
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                // HandlerId is left unset, so the query is not narrowed to one engineer.
                CzRamsQueryAppointmentsParam param = new CzRamsQueryAppointmentsParam
                {
                    PageNo = pageNo,
                    PageRow = PageSize,
                    Status = SelectedStatus?.OptionValue?.ToString(),
                    ApplyOrg = SelectedOrg?.OptionValue as string,
                };
                var task = QueryAppointments(param);
                // Blocks the calling thread; a failed task throws here and is logged and reported
                // as EErrorCode.Error.
                task.Wait();
                var result = task.Result;
                ret = (EErrorCode)result.ErrorCode;
                if (ret == EErrorCode.Success && result.Data != null)
                {
                    _total = result.Data.Total;
                    _records = result.Data.Records ?? new List<CzRamsAppointmentSignDto>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("QueryData", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 服务记录查询
        /// </summary>
        protected virtual Task<CzRamsGetAppointmentListResponse> QueryAppointments(CzRamsQueryAppointmentsParam param)
        {
            return MainHttpMethod.Instance.GetAppiontHistory(param);
        }

        /// <summary>
        /// 用查询结果刷新表格（界面线程）
        /// </summary>
        public void RefreshDataGrid(int pageNo)
        {
            // Rounds up: a total of 45 with 20 per page gives 2 + 1 = 3 pages, a total of 40 gives
            // 2, and a total of 0 gives 0, which is raised to 1 below.
            TotalIndex = _total / PageSize + (_total % PageSize != 0 ? 1 : 0);
            if (_total == 0)
            {
                TotalIndex = 1;
            }
            RecordList.Clear();
            foreach (var item in _records)
            {
                RecordList.Add(new AppointmentRecordDto(item));
            }
            // Keeps the shown page number within range: asking for page 5 when there are 3 pages
            // shows 3.
            CurrentIndex = Math.Min(pageNo, TotalIndex);
        }

        /// <summary>
        /// 按列排序当前页
        /// </summary>
        public void SortDataGrid()
        {
            // With no sort column the page keeps the server's order.
            if (string.IsNullOrEmpty(SortField))
            {
                return;
            }
            // GetProperty gives null for an unknown name; every key is then null, and since
            // OrderBy is stable the order stays as it was.
            var prop = typeof(AppointmentRecordDto).GetProperty(SortField);
            // SortDir 2 sorts descending; any other value, 0 included, sorts ascending. Only the
            // rows of the current page are sorted.
            var list = SortDir != 2
                ? RecordList.OrderBy(t => prop?.GetValue(t)).ToList()
                : RecordList.OrderByDescending(t => prop?.GetValue(t)).ToList();
            // The same collection is refilled rather than replaced, so the grid's binding keeps
            // pointing at it.
            RecordList.Clear();
            foreach (var item in list)
            {
                RecordList.Add(item);
            }
        }
    }
}
