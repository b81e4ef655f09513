/*
 * Loads a list of fan report rows through FanListVM on a BackgroundWorker and shows them a page at
 * a time. The same worker handles every load: argument 1 is passed at construction, 2 by the query
 * button and 3 by the context-menu refresh. DoWork calls the view model only while its InitGrid
 * flag is set. RunWorkerCompleted then returns to the dispatcher to clear the flag and either
 * redraw the grid or warn. Scrolling to the bottom appends the next page, and a row's context menu
 * is shown only when that row is chosen.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;

using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// FanListControl.xaml 的交互逻辑
    /// </summary>
    public partial class FanListControl : UserControl
    {
        /// <summary>
        /// View model read by both the UI thread and the worker thread, and also the DataContext
        /// the XAML bindings use.
        /// </summary>
        private FanListVM _viewModel;

        /// <summary>
        /// One worker is reused for every load, so each restart first checks IsBusy, because
        /// RunWorkerAsync throws on a busy worker.
        /// </summary>
        private BackgroundWorker _initQueryBgWorker;

        public FanListControl()
        {
            InitializeComponent();
            _viewModel = new FanListVM();
            // The view model must exist before InitWorker runs, because DoWork reads InitGrid from
            // it as soon as the worker starts.
            this.DataContext = _viewModel;

            InitWorker();
        }

        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // Argument 1 picks the parameterless RefreshData path, and the first load happens only
            // if the view model starts with InitGrid set.
            _initQueryBgWorker.RunWorkerAsync(1);
        }

        /// <summary>
        /// Runs on a thread-pool thread. When InitGrid is false nothing is loaded and Success is
        /// returned, so the completed handler still redraws the grid.
        /// </summary>
        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            if (_viewModel.InitGrid)
            {
                var argument = (int)e.Argument;
                if (argument == 1)
                {
                    rst = _viewModel.RefreshData();
                }
                else
                {
                    // For arguments 2 and 3, the value is passed on together with a cancel check
                    // reading CancellationPending and a callback that forwards percentages to the
                    // dispatcher. For example, the context-menu refresh calls RefreshData(3, ...).
                    rst = _viewModel.RefreshData(argument, () => _initQueryBgWorker.CancellationPending, (percent) =>
                        {
                            ShowProgress(percent);
                        });
                }
            }
            // The completed handler unboxes this as EErrorCode, so it is set on every path.
            e.Result = rst;
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var rst = (EErrorCode)e.Result;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Cleared first so that a later run loads nothing unless a button sets the
                    // flag again.
                    _viewModel.InitGrid = false;
                    if (rst == EErrorCode.Success)
                    {
                        _viewModel.RefreshDataGrid();
                    }
                    else
                    {
                        MsgBoxHelper.WarningBox(this, rst);
                    }
                }
                catch (Exception) { }
            }));
        }

        private void ShowProgress(int percent)
        {
            
            // Background priority lets the progress text wait behind input and rendering. For
            // percent 40, the resource format receives the string "40%".
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                _viewModel.ProgressTips = string.Format(ResourceHelper.GetString("Key_获取Fan状态"), percent + "%");
            }));
        }

        /// <summary>
        /// 查询
        /// </summary>
        private async void BtnClick_Check(object sender, RoutedEventArgs e)
        {
            _viewModel.InitGrid = true;
            // A running load is asked to cancel, a pending box is shown for a fixed two seconds,
            // and the click gives up with a warning if the worker is still busy after that.
            if (_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.CancelAsync();
                var pendingHandler = MsgBoxHelper.PendingBox(sender);
                await Task.Delay(2 * 1000);
                pendingHandler.Close();
                if (_initQueryBgWorker.IsBusy)
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.GenericFailure);
                    return;
                }
            }
            // Set again because the cancelled run's completed handler can run on the dispatcher
            // during the two-second await, and that handler clears InitGrid.
            _viewModel.InitGrid = true;
            _initQueryBgWorker.RunWorkerAsync(2);
        }

        /// <summary>
        /// 上下滚动
        /// </summary>
        private void scrRow_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Keeps the separate header scroll viewer aligned horizontally with the rows.
            if (e.HorizontalChange != 0)
            {
                scrHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }

            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            // Pixels left below the viewport. For example, extent 1000, offset 600 and viewport
            // 400 give 0, meaning the bottom has been reached.
            var remainDis = scrollViewer.ExtentHeight - scrollViewer.VerticalOffset - scrollViewer.ViewportHeight;
            // The offset check skips content that fits without scrolling, where the offset and the
            // remaining distance are both 0. Otherwise the page after CurrentIndex is appended.
            if (scrollViewer.VerticalOffset > 0 && remainDis == 0)
            {
                _viewModel.AppendDataGrid(_viewModel.CurrentIndex + 1);
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        private void scrRow_RightClick(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land directly on a TextBlock whose parent is a Grid are checked,
            // and the TextBlock's DataContext is taken as the row item.
            var textBlock = e.OriginalSource as TextBlock;
            if (textBlock != null)
            {
                var grid = textBlock.Parent as Grid;
                if (grid != null)
                {
                    //根据ViewModel类选中状态来显示
                    bool selected = (textBlock.DataContext as FanReportDto).IsChosed;
                    if (selected)
                    {
                        grid.ContextMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Closing and collapsing the menu stops it from opening for an unchosen
                        // row.
                        grid.ContextMenu.IsOpen = false;
                        grid.ContextMenu.Visibility = Visibility.Collapsed;
                    }
                }
            }
            // Marked handled on every path, so the event stops routing after this handler.
            e.Handled = true;
        }

        /// <summary>
        /// Fan刷新
        /// </summary>
        private async void ItemClick_FanRefresh(object sender, RoutedEventArgs e)
        {
            // Same cancel-and-restart sequence as the query button, but argument 3 is passed to
            // RefreshData.
            _viewModel.InitGrid = true;
            if (_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.CancelAsync();
                var pendingHandler = MsgBoxHelper.PendingBox(sender);
                await Task.Delay(2 * 1000);
                pendingHandler.Close();
                if (_initQueryBgWorker.IsBusy)
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.GenericFailure);
                    return;
                }
            }
            _viewModel.InitGrid = true;
            _initQueryBgWorker.RunWorkerAsync(3);
        }
    }
}
