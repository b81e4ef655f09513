/*
 * Loads a list of report rows through ReportListVM on a BackgroundWorker and shows them a page at
 * a time, and it also offers a repair action. One worker handles every load: argument 1 is passed
 * at construction, 2 by the query button and 3 by the context-menu refresh. Each load runs only
 * while the view model's InitGrid flag is set. On completion the dispatcher clears the flag and,
 * on Success, rebuilds the status list and the grid; any other result except NoData is shown as a
 * warning. Repair runs synchronously behind a pending box and then opens a modal progress window
 * for the upgrade task id.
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
using zalbeNia.PopWindow;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// ReportListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ReportListControl : UserControl
    {
        /// <summary>
        /// View model used by both the UI thread and the worker thread, and the DataContext that
        /// the XAML bindings read.
        /// </summary>
        private ReportListVM _viewModel;

        /// <summary>
        /// Single reused worker. Its IsBusy state decides whether a click has to cancel a run
        /// before restarting it.
        /// </summary>
        private BackgroundWorker _initQueryBgWorker;

        public ReportListControl()
        {
            InitializeComponent();
            _viewModel = new ReportListVM();
            this.DataContext = _viewModel;

            // Started after the view model is created, because DoWork reads InitGrid from it right
            // away.
            InitWorker();
        }

        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // Argument 1 selects the parameterless RefreshData for the first load.
            _initQueryBgWorker.RunWorkerAsync(1);
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var rst = (EErrorCode)e.Result;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Cleared first, so a later run loads nothing until a button sets the flag again.
                _viewModel.InitGrid = false;
                if (rst == EErrorCode.Success)
                {
                    // The status list is built before the grid is refreshed, and both happen only
                    // after a successful load.
                    _viewModel.InitStatusList();
                    _viewModel.RefreshDataGrid();
                }
                else
                {
                    // NoData counts as an empty result and raises no warning.
                    if (rst != EErrorCode.NoData)
                    {
                        MsgBoxHelper.WarningBox(this, rst);
                    }
                }
            }));
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            // Runs on a thread-pool thread. If InitGrid is false, Success is returned without
            // loading anything.
            if (_viewModel.InitGrid)
            {
                var argument = (int)e.Argument;
                if (argument == 1)
                {
                    rst = _viewModel.RefreshData();
                }
                else
                {
                    // Arguments 2 and 3 pass their value together with a cancel check on
                    // CancellationPending and a callback that forwards percentages to the UI
                    // thread.
                    rst = _viewModel.RefreshData(argument, () => _initQueryBgWorker.CancellationPending, (percent) =>
                        {
                            ShowProgress(percent);
                        });
                }
            }
            // The completed handler unboxes this as EErrorCode, so it is set on every path.
            e.Result = rst;
        }

        private void ShowProgress(int percent)
        {
            // Background priority keeps progress updates behind input and rendering. For percent
            // 75, the format receives "75%".
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                _viewModel.ProgressTips = string.Format(ResourceHelper.GetString("Key_获取模块状态"), percent + "%");
            }));
        }

        /// <summary>
        /// 查询
        /// </summary>
        private async void BtnClick_Check(object sender, RoutedEventArgs e)
        {
            _viewModel.InitGrid = true;
            // A running load is asked to cancel, a pending box is shown for a fixed two seconds,
            // and the click stops with a warning if the worker is still busy.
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
            // during the await and clear InitGrid.
            _viewModel.InitGrid = true;
            _initQueryBgWorker.RunWorkerAsync(2);
        }

        /// <summary>
        /// 维修
        /// </summary>
        private void BtnClick_Repair(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            var pendingHandler = MsgBoxHelper.PendingBox(sender);
            // RepairTile runs synchronously on the UI thread between opening and closing the
            // pending box.
            rst = _viewModel.RepairTile();
            pendingHandler.Close();
            // On failure no progress window is opened.
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            var rstList = new System.Collections.Generic.List<long>();
            // The progress dialog takes a list of task ids; this list holds the single
            // UpgradeTaskId read from the view model after the repair.
            rstList.Add(_viewModel.UpgradeTaskId);
            //展示升级进度
            ProcessWindow upgradeProcessWindow = new ProcessWindow();
            // EProcessType.SubBox and UpgradeRate are passed unchanged to the dialog's view model.
            ProgressDialogVm processVm = new ProgressDialogVm(rstList, EProcessType.SubBox, _viewModel.UpgradeRate);
            upgradeProcessWindow.DataContext = processVm;
            // Owner ties the dialog to the window hosting this control, and ShowDialog returns
            // only when the dialog closes.
            upgradeProcessWindow.Owner = System.Windows.Window.GetWindow(this);
            upgradeProcessWindow.ShowDialog();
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
            // Pixels left below the viewport. For example, extent 800, offset 500 and viewport 300
            // give 0, which means the bottom has been reached.
            var remainDis = scrollViewer.ExtentHeight - scrollViewer.VerticalOffset - scrollViewer.ViewportHeight;
            // The positive-offset check skips content that fits without scrolling. Otherwise the
            // page after CurrentIndex is appended.
            if (scrollViewer.VerticalOffset > 0 && remainDis == 0)
            {
                _viewModel.AppendDataGrid(_viewModel.CurrentIndex + 1);
            }
        }

        /// <summary>
        /// 模块刷新
        /// </summary>
        private async void ItemClick_ModuleRefresh(object sender, RoutedEventArgs e)
        {
            // Same cancel-and-restart sequence as the query button, but argument 3 selects the
            // module refresh in RefreshData.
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

        /// <summary>
        /// 右键菜单
        /// </summary>
        private void scrRow_RightClick(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land directly on a TextBlock inside a Grid are checked, and the
            // TextBlock's DataContext is taken as the row item.
            var textBlock = e.OriginalSource as TextBlock;
            if (textBlock != null)
            {
                var grid = textBlock.Parent as Grid;
                if (grid != null)
                {
                    //根据ViewModel类选中状态来显示
                    bool selected = (textBlock.DataContext as TileReportDto).IsChosed;
                    if (selected)
                    {
                        grid.ContextMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Closing and collapsing the menu stops it from appearing for an unchosen
                        // row.
                        grid.ContextMenu.IsOpen = false;
                        grid.ContextMenu.Visibility = Visibility.Collapsed;
                    }
                }
            }
            // Marked handled on every path, so routing stops here.
            e.Handled = true;
        }
    }
}
