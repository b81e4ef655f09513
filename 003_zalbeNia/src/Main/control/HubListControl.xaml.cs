/*
 * Shows a grid of hub status rows and loads its data on one shared BackgroundWorker that the
 * constructor starts at once with argument 1. The argument picks the refresh mode: 1 is a plain
 * refresh, 2 a forced check and 3 a refresh of one component, and the last two report progress and
 * can be cancelled. Each run's result comes back to the UI thread, which clears InitGrid and then
 * either rebuilds the grid or shows a warning. The two click handlers cancel any run still in
 * progress before starting a new one. Scrolling to the bottom appends the next page of rows.
 */
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System;
using System.Threading;
using System.Threading.Tasks;
using Panuon.WPF.UI;
using zalbeNia.ViewModel;
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using System.Windows.Threading;
using zalbeNia.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.ViewModel.Dtos;
using System.Windows.Input;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// HubListControl.xaml 的交互逻辑
    /// </summary>
    public partial class HubListControl : UserControl
    {
        /// <summary>
        /// Holds the grid state. The worker thread, the dispatcher callbacks and the handlers all
        /// read and write its InitGrid flag.
        /// </summary>
        private HubListVM _viewModel;
        private BackgroundWorker _initQueryBgWorker;

        public HubListControl()
        {
            InitializeComponent();

            _viewModel = new HubListVM();
            DataContext = _viewModel;
            InitWorker();
        }

        #region 初始化工作线程类
        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // The load starts here, during construction, before the control is shown.
            _initQueryBgWorker.RunWorkerAsync(1);
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork always stores an EErrorCode in Result, so this cast holds as long as DoWork
            // does not throw.
            EErrorCode rst = (EErrorCode)e.Result;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Clearing the flag means a later run that nobody requested skips the query in
                    // DoWork and just returns OK.
                    _viewModel.InitGrid = false;
                    if (rst == EErrorCode.OK)
                    {
                        _viewModel.InitStatusList();
                        _viewModel.RefreshDataGrid();
                    }
                    else
                    {
                        MsgBoxHelper.WarningBox(this, rst);
                    }
                }
                catch (Exception)
                {
                }
            }));
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            EErrorCode rst = EErrorCode.OK;
            // When InitGrid is false, no query runs and the result stays OK.
            if (_viewModel.InitGrid)
            {
                int argType = (int)e.Argument;
                if (argType == 1) //刷新
                {
                    rst = _viewModel.RefreshData();
                }
                else //强制检查
                {
                    // Cancellation is cooperative: the lambda only reports CancellationPending,
                    // and RefreshData must poll it to stop.
                    rst = _viewModel.RefreshData(argType, () => _initQueryBgWorker.CancellationPending, (int percent) => ShowProgress(percent));
                }
            }
            e.Result = rst;
        }

        private void ShowProgress(int percent)
        {
            // The worker thread cannot touch view-model properties bound to the UI, so the update
            // is queued on the dispatcher at Background priority. For example, percent 40 is
            // inserted into the resource text as "40%".
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                _viewModel.ProgressTips = string.Format(ResourceHelper.GetString("Key_获取Hub状态"), string.Format("{0}%", percent));
            }));
        }
        #endregion

        #region 按钮_检查状态
        private async void BtnClick_Check(object sender, RoutedEventArgs e)
        {
            _viewModel.InitGrid = true;
            // RunWorkerAsync throws while the worker is busy. The handler therefore asks the
            // running job to cancel and then gives it 2 seconds to stop.
            if (_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.CancelAsync();
                IPendingHandler pBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Wait);
                await Task.Delay(2000);
                pBox.Close();
                if (_initQueryBgWorker.IsBusy)
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.DO_WHILE_TIMEOUT_ERR);
                    return;
                }
            }
            _viewModel.InitGrid = true;
            // Argument 2 sends DoWork down the forced-check path with progress and cancellation.
            _initQueryBgWorker.RunWorkerAsync(2); //强制检查
        }
        #endregion

        #region 滚动表格
        private void scrRow_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Keeps the separate header scroller aligned with the rows.
            if (e.HorizontalChange != 0)
            {
                this.scrHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }

            ScrollViewer scrollView = e.OriginalSource as ScrollViewer;
            if (scrollView == null)
            {
                return;
            }

            double tmpProgress = scrollView.ExtentHeight - scrollView.VerticalOffset - scrollView.ViewportHeight;
            // The remaining distance is zero only at the bottom. For example, extent 1000,
            // viewport 400 and offset 600 give 0. The offset > 0 test stops a list that fits the
            // view from loading more rows.
            if (scrollView.VerticalOffset > 0 && tmpProgress == 0) //触底
            {
                _viewModel.AppendDataGrid(_viewModel.CurrentIndex + 1);
            }
        }
        #endregion

        #region 滚动表格单击事件
        private void scrRow_RightClick(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtBlock = e.OriginalSource as TextBlock;
            if (txtBlock != null)
            {
                Grid grd = txtBlock.Parent as Grid;
                if (null != grd)
                {
                    HubReportDto tmpDataContext = txtBlock.DataContext as HubReportDto;
                    // The context menu is shown only for a row that is selected. For any other row
                    // it is closed and hidden.
                    if (tmpDataContext.IsChosed)
                    {
                        grd.ContextMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        grd.ContextMenu.IsOpen = false;
                        grd.ContextMenu.Visibility = Visibility.Hidden;
                    }
                }
            }
            // The event is marked handled on every path, including clicks that did not land on a
            // TextBlock.
            e.Handled = true;
        }
        #endregion

        #region 滚动表格右键菜单单击事件
        private async void ItemClick_HubRefresh(object sender, RoutedEventArgs e)
        {
            _viewModel.InitGrid = true;
            if (_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.CancelAsync();
                IPendingHandler pBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Wait);
                await Task.Delay(2000);
                pBox.Close();
                if (_initQueryBgWorker.IsBusy)
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.DO_WHILE_TIMEOUT_ERR);
                    return;
                }
            }
            _viewModel.InitGrid = true;
            // Argument 3 takes the same cancellable, progress-reporting path as 2 and is passed
            // straight to RefreshData.
            _initQueryBgWorker.RunWorkerAsync(3); //刷新单个组件
        }
        #endregion
    }
}
