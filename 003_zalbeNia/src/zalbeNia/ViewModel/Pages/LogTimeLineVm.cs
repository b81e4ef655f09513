/*
 * A node of a log timeline that is either a date heading or a detail row with a status level. New
 * nodes are detail rows because _isDetail starts true, so a heading must set IsDetail to false.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 日志时间轴节点：日期行（IsDetail=false）或明细行（带状态）
    /// </summary>
    public class LogTimeLineVm : NotifyPropertyBase
    {
        private bool _isDetail = true;
        private int _status;

        /// <summary>
        /// 是否明细行
        /// </summary>
        public bool IsDetail
        {
            get { return _isDetail; }
            set { _isDetail = value; OnPropertyChanged("IsDetail"); }
        }

        /// <summary>
        /// 日志等级状态
        /// </summary>
        public int Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
    }
}
