/*
 * Runs a status log inside a Frame supplied by the caller. It creates the list page and the detail
 * page once, wires their callbacks to its own methods, and switches the Frame between the two
 * pages.
 */
using System.Windows.Controls;
using zalbeNia.UserControls.Maintain;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 状态日志：在给定的Frame中切换列表页和详情页
    /// </summary>
    public class StatusLogVm : ViewModelBase
    {
        private readonly Frame _mainFrame;
        private readonly StatusEventList _listPage;
        private readonly StatusEventDetail _detailPage;

        public StatusLogVm(Frame mainStatusLog)
        {
            _mainFrame = mainStatusLog;
            _listPage = new StatusEventList();
            _listPage.ShowDetail = ShowDetail;
            _detailPage = new StatusEventDetail();
            _detailPage.BackHome = BackHome;
            _mainFrame.Navigate(_listPage);
        }

        /// <summary>
        /// 查看日志详情
        /// </summary>
        private void ShowDetail(LogItemDto log)
        {
            // A null entry leaves the list page in place. Otherwise the entry is handed to the
            // detail page's StatusEventDetailVm, if the page has one, before the Frame shows that
            // page.
            if (log == null)
            {
                return;
            }
            (_detailPage.DataContext as StatusEventDetailVm)?.SetStatusLogItem(log);
            _mainFrame.Navigate(_detailPage);
        }

        /// <summary>
        /// 返回列表页
        /// </summary>
        private void BackHome(bool refresh)
        {
            // Navigates back to the single list page instance created in the constructor.
            _mainFrame.Navigate(_listPage);
        }
    }
}
