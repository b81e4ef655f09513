/*
 * Drives a paged appointment list page whose grid is backed by an AppointmentListVm set as
 * DataContext. On creation a BackgroundWorker loads options and the current page once, then
 * re-queries that page about every six seconds; each result reaches the grid through progress
 * reports handled on the UI thread. Search, paging and reset handlers run QueryData and then
 * RefreshDataGrid inside a pending box. Context-menu handlers act on the view model's SelectedItem
 * and then update the grid or the main window's connection screen. Sorting, scrolling and
 * selection handlers keep the view model's sort fields and SelectedItem in step with the controls.
 */
using Panuon.WPF.UI;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.UserControls.Components;
using zalbeNia.View;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.UserControls {
    /// <summary>
    /// AppointmentList.xaml 的交互逻辑
    /// </summary>
    public partial class AppointmentList : MenuPageControl {
        /// <summary>
        /// Shared query state (CurrentIndex, SelectedItem, Ids, sort fields) used both by UI-thread
        /// handlers and by the worker thread, which calls QueryData on it in the background.
        /// </summary>
        private AppointmentListVm _viewModel;

        /// <summary>
        /// 初始化查询
        /// </summary>
        private BackgroundWorker _initQueryBgWorker;

        /// <summary>
        /// Token handed to the worker as its argument; InitWorker creates a new one each time it
        /// runs, and StopBackground cancels it.
        /// </summary>
        private CancellationTokenSource cts;

        public AppointmentList() {
            this.InitializeComponent();
            _viewModel = new AppointmentListVm();
            this.DataContext = _viewModel;
            // Must come after _viewModel is assigned, because DoWork reads the view model as soon
            // as RunWorkerAsync starts it.
            InitWorker();
        }

        /// <summary>
        /// Re-queries the page in CurrentIndex; the grid is redrawn only when the query succeeds,
        /// and the error code is returned so the caller can report it.
        /// </summary>
        public override EErrorCode RefreshData() {
            var rst = this._viewModel.QueryData(_viewModel.CurrentIndex);
            if (rst == EErrorCode.Success) {
                this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
            }

            return rst;
        }

        public void InitWorker() {
            _initQueryBgWorker = new BackgroundWorker();
            // Must be true, or ReportProgress in DoWork throws InvalidOperationException.
            _initQueryBgWorker.WorkerReportsProgress = true;
            // Must be true, or CancelAsync in StopBackground throws InvalidOperationException.
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            _initQueryBgWorker.ProgressChanged += BgWorker_ProgressChanged;
            cts = new CancellationTokenSource();
            _initQueryBgWorker.RunWorkerAsync(cts.Token);
        }

        /// <summary>
        /// Runs on the UI thread once DoWork exits, whether it was cancelled or broke out on an
        /// exception, and redraws the grid from whatever the last query left.
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            _viewModel.InitGrid = false;
            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex,true);
        }

        /// <summary>
        /// The null check covers a call before InitWorker. Both signals are sent because the loop
        /// tests the token and CancellationPending at different points. The six-second sleep is not
        /// interrupted, so the worker can take up to that long to finish.
        /// </summary>
        public void StopBackground() {
            if (_initQueryBgWorker != null) {
                _initQueryBgWorker.CancelAsync();
                cts.Cancel();
            }
        }

        /// <summary>
        /// Runs on a pool thread. Progress 0 marks the first load and 1 marks a periodic reload;
        /// ProgressChanged tells them apart to decide whether options also need refreshing.
        /// </summary>
        private void BgWorker_DoWork(object sender, DoWorkEventArgs e) {
            //进度
            var token = (CancellationToken)e.Argument;
            BackgroundWorker bgWorker = sender as BackgroundWorker;
            EErrorCode rst = EErrorCode.Success;
            // Options are fetched only while InitGrid is true; the first progress report clears it
            // on the UI thread.
            if(_viewModel.InitGrid){
                this._viewModel.GetOptions();
            }

            _viewModel.QueryData(_viewModel.CurrentIndex);
            // Sends the first-load report to the UI thread, where options and the grid are
            // refreshed.
            _initQueryBgWorker.ReportProgress(0, rst);

            // Keeps running until StopBackground cancels the token or a query throws.
            while (!token.IsCancellationRequested) {
                try {
                    // Sets the refresh interval: each cycle is 6000 ms plus the time QueryData
                    // takes.
                    Thread.Sleep(6000);
                    if (bgWorker.CancellationPending) {
                        e.Cancel = true;
                        break;
                    }
                    // 执行需要检查的代码
                    _viewModel.QueryData(_viewModel.CurrentIndex);

                    // Checks the token again so that no refresh is reported for a query that
                    // finished after StopBackground.
                    if (!token.IsCancellationRequested) {
                        _initQueryBgWorker.ReportProgress(1, rst);
                    }
                }
                catch (Exception) {
                    // Any exception ends polling without a message; control then passes to
                    // BgWorker_RunWorkerCompleted.
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Periodic reports (1) only redraw the grid; the first report (0)
        /// also clears InitGrid and refreshes the options before redrawing.
        /// </summary>
        private void BgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            //额定进度
            if (e.ProgressPercentage > 0) {
                this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex,true);
            }
            else {
                _viewModel.InitGrid = false;
                this._viewModel.RefreshOptions();
                
                this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex,true);
            }
        }


        private void BtnClick_NextPage(object sender, RoutedEventArgs e) {
            // Input that is not a number, such as "abc", skips the query and shows no warning; "3"
            // queries page 3.
            bool nav = int.TryParse(_viewModel.TurnPageNo, out var pageNo);
            EErrorCode rst = EErrorCode.Success;
            if (nav) {
                // rst is written inside the lambda and read after PendingBox returns.
                MsgBoxHelper.PendingBox(sender, () => {
                    this._viewModel.SelectedItem = null;
                    this._viewModel.Ids = string.Empty;
                    rst = this._viewModel.QueryData(pageNo);
                    if (rst == EErrorCode.Success) {
                        this._viewModel.RefreshDataGrid(pageNo);
                    }
                });
            }

            if (rst != EErrorCode.Success) {
                MsgBoxHelper.WarningBox(sender, rst);
            }
            
        }

        

        /// <summary>
        /// Clears the selection and Ids and returns to page 1, so a new search never stays on a
        /// later page of the old results.
        /// </summary>
        private void BtnClick_Search(object sender, RoutedEventArgs e) {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () => {
                this._viewModel.SelectedItem = null;
                this._viewModel.Ids = string.Empty;
                this._viewModel.CurrentIndex = 1;
                rst = this._viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.Success) {
                    this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });
            if (rst != EErrorCode.Success) {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        /// <summary>
        /// Raises a fresh bubbling MouseWheel event from the grid so its ancestors also receive the
        /// wheel; the original event is not marked handled.
        /// </summary>
        private void Dg_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            UIElement element = sender as UIElement;
            if (element != null) {
                MouseWheelEventArgs eArg =
                    new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eArg.RoutedEvent = MouseWheelEvent;
                eArg.Source = sender;
                element.RaiseEvent(eArg);
            }
        }

        /// <summary>
        /// Reads _viewModel.CurrentIndex rather than the value in e.
        /// </summary>
        private void Pagination_CurrentPageChanged(object sender,
            Panuon.WPF.SelectedValueChangedRoutedEventArgs<int> e) {
            // Skips events raised before the control is loaded, such as those from setting up
            // bindings.
            if (!this.IsLoaded) {
                return;
            }

            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () => {
                this._viewModel.SelectedItem = null;
                this._viewModel.Ids = string.Empty;
                rst = this._viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.Success) {
                    this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });
            if (rst != EErrorCode.Success) {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }


        #region  右键菜单事件

        //点击连接事件
        private void BtnClick_Connect(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            // ConnectSign must succeed before the connect dialog opens; on failure the user sees
            // the warning and nothing else happens.
            var rst = this._viewModel.ConnectSign();
            if (rst != EErrorCode.Success) {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            ConnectProcessWindow winConnectProcess = new ConnectProcessWindow(this._viewModel.SelectedItem.Id)
                { Owner = Window.GetWindow(this) };
            bool? dgRst = winConnectProcess.ShowDialog();
            if (dgRst == true) {
                //点击确认
                //获取连接所需信息
                ConnectRemoteVm connectVm = winConnectProcess.DataContext as ConnectRemoteVm;
                // Uses the sign, layout and login speed that the dialog's ConnectRemoteVm
                // gathered.
                rst = this._viewModel.AddRemoteSign(connectVm.GetSign(), connectVm.GetLayout(),
                    connectVm.GetLoginSpeed());
                if (rst != EErrorCode.Success) {
                    MsgBoxHelper.WarningBox(sender, rst);
                }

                // The main window's connection screen is refreshed even when AddRemoteSign failed
                // and a warning was shown. The cast gives null when the page is hosted in another
                // window type, and then that step is skipped.
                MainMenuWin main = Window.GetWindow(this) as MainMenuWin;
                if (main != null) {
                    main.ScreenConnectRefresh();
                }
            }
        }

        //点击断开事件
        private void BtnClick_Disonnect(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            var dg = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.DisConnectConfirm);
            if (dg != MessageBoxResult.OK) {
                return;
            }

            // The main window and grid are refreshed only on success; a failed disconnect shows no
            // warning.
            var rst = this._viewModel.Disconnect();
            if (rst == EErrorCode.Success) {
                MainMenuWin main = Window.GetWindow(this) as MainMenuWin;
                if (main != null) {
                    main.ScreenConnectRefresh();
                }

                this._viewModel.UpdateDataGrid();
            }
        }

        //点击完成事件
        private void BtnClick_Finish(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            var dg = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.FinishConnectConfirm);
            if (dg != MessageBoxResult.OK) {
                return;
            }

            // Same shape as the disconnect handler: confirm first, then refresh the main window
            // and grid only on success.
            var rst = this._viewModel.Finish();
            if (rst == EErrorCode.Success) {
                MainMenuWin main = Window.GetWindow(this) as MainMenuWin;
                if (main != null) {
                    main.ScreenConnectRefresh();
                }

                this._viewModel.UpdateDataGrid();
            }
        }

        //点击接单事件
        private void BtnClick_Accept(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            // Runs without a confirmation; unlike finish and disconnect, a failure shows a
            // warning.
            var rst = this._viewModel.Accept();
            if (rst == EErrorCode.Success) {
                this._viewModel.UpdateDataGrid();
            }
            else {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        //点击拒单事件
        private void BtnClick_Refuse(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            var currWin = Window.GetWindow(this);
            InputNameWindow winInput = new InputNameWindow(3) { Owner = currWin };
            var dg = winInput.ShowDialog();
            if (dg == true) {
                InputNameVm nameVm = winInput.DataContext as InputNameVm;
                // The text typed in the input dialog is passed to Decline; closing the dialog
                // without OK does nothing.
                var rst = this._viewModel.Decline(nameVm.NameContent);
                if (rst == EErrorCode.Success) {
                    this._viewModel.UpdateDataGrid();
                }
                else {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }

        //点击关闭事件
        private void BtnClick_Cancel(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            // Reuses the finish confirmation message and calls Disconnect. Unlike
            // BtnClick_Disonnect, it does not refresh the main window.
            var dg = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.FinishConnectConfirm);
            if (dg != MessageBoxResult.OK) {
                return;
            }

            var rst = this._viewModel.Disconnect();
            if (rst == EErrorCode.Success) {
                this._viewModel.UpdateDataGrid();
            }
        }

        //点击分配事件
        private void BtnClick_Assign(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            // The item is captured before the dialog opens, so the id that is assigned belongs to
            // the row selected when the dialog was shown.
            AppointmentRecordDto currItem = this._viewModel.SelectedItem;
            string title = ConvertHelper.ToTimestamp(ConvertHelper.ToDateTime(currItem.AppointmentTime)).ToString("D");
            AssignEngineerWindow winAssign =
                new AssignEngineerWindow(title) { Owner = Window.GetWindow(this) };
            bool? dg = winAssign.ShowDialog();
            if (dg == true) {
                //点击确认，根据获取的数据
                AssignEngineerVm assignVm = winAssign.DataContext as AssignEngineerVm;
                string id = currItem.Id;
                EErrorCode rst = this._viewModel.AssignPerson(id, assignVm.SelectedEngineer.GetData());
                if (rst == EErrorCode.Success) {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.Success);
                    this._viewModel.UpdateDataGrid();
                }
                else {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }

        //点击改派事件
        private void BtnClick_ReAssign(object sender, RoutedEventArgs e) {
            if (this._viewModel.SelectedItem == null) {
                return;
            }

            AppointmentRecordDto currItem = this._viewModel.SelectedItem;
            // Follows the same steps as BtnClick_Assign, including the AssignPerson call and the
            // dialog title built from AppointmentTime.
            string title = ConvertHelper.ToTimestamp(ConvertHelper.ToDateTime(currItem.AppointmentTime)).ToString("D");
            AssignEngineerWindow winAssign =
                new AssignEngineerWindow(title) { Owner = Window.GetWindow(this) };
            bool? dg = winAssign.ShowDialog();
            if (dg == true) {
                //点击确认，根据获取的数据
                AssignEngineerVm assignVm = winAssign.DataContext as AssignEngineerVm;
                string id = currItem.Id;
                EErrorCode rst = this._viewModel.AssignPerson(id,assignVm.SelectedEngineer.GetData());
                if (rst == EErrorCode.Success) {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.Success);
                    this._viewModel.UpdateDataGrid();
                }
                else {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }


        //点击重置查询条件
        private void BtnClick_Reset(object sender, RoutedEventArgs e) {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () => {
                // Resets the filters, then re-queries CurrentIndex; a failed query shows no
                // warning here.
                this._viewModel.ResetData();
                rst = this._viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.Success) {
                    this._viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });
        }

        //点击弹窗客户端屏显
        private void BtnClick_PopScreen(object sender, RoutedEventArgs e) {
            // Closing first makes the popup reposition on the newly clicked button when it reopens
            // to the right of it.
            this.deviceInfo.IsOpen = false;
            this.deviceInfo.PlacementTarget = sender as Button;
            this.deviceInfo.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            this.deviceInfo.IsOpen = true;
        }
        //关闭弹窗
        private void BtnClick_ClosePop(object sender, RoutedEventArgs e) {
            this.deviceInfo.IsOpen = false;
        }
        #endregion
        #region 排序逻辑

        //列头添加a,d排序箭头
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e) {
            try {
                // SortDir uses 1 for ascending and 2 for descending. Clicking a column that is not
                // the current first sort gives ascending. Clicking "Name" three times goes
                // ascending (1), descending (2), then ascending (1) again, based on the view's
                // first sort description.
                if (sender is DataGrid && e.Column.SortMemberPath != null) {
                    _viewModel.SortField = e.Column.SortMemberPath;
                    _viewModel.SortDir = 1;
                    var sortType = System.ComponentModel.ListSortDirection.Ascending;
                    var view = CollectionViewSource.GetDefaultView(dgRecord.ItemsSource);
                    if (view.SortDescriptions.Count > 0) {
                        if (view.SortDescriptions[0].PropertyName == e.Column.SortMemberPath) {
                            if (view.SortDescriptions[0].Direction == ListSortDirection.Ascending) {
                                _viewModel.SortDir = 2;
                                sortType = System.ComponentModel.ListSortDirection.Descending;
                            }
                            else if (view.SortDescriptions[0].Direction == ListSortDirection.Descending) {
                                _viewModel.SortDir = 1;
                                sortType = System.ComponentModel.ListSortDirection.Ascending;
                            }
                        }
                    }

                    // The deferred action runs after this handler returns. It lets the view model
                    // sort using SortField and SortDir, then replaces all sort descriptions with a
                    // single one for this column.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        _viewModel.SortDataGrid();
                        view.SortDescriptions.Clear();
                        SortDescription sd = new SortDescription(e.Column.SortMemberPath, sortType);
                        view.SortDescriptions.Add(sd);
                        e.Handled = true;
                        e.Handled = true;
                    }));

                }
            }
            catch (Exception ex) {
                // Sorting errors are logged and not rethrown, so a failed sort leaves the grid
                // usable.
                LogHelper.Error("DataGrid_Sorting Error", ex);
            }
        }
        #endregion

        #region  滚动条同步
        /// <summary>
        /// Copies horizontal scrolling to the header scroller so the column headers stay lined up
        /// with the rows; vertical changes are ignored.
        /// </summary>
        private void scrRow_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            if (e.HorizontalChange != 0) {
                scrHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Selects the item on the tunnelling preview event, before a control inside the item can
        /// handle the click.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            ((ListBoxItem)sender).IsSelected = true;
        }

        /// <summary>
        /// Same re-raise as Dg_PreviewMouseWheel, so wheel input over the list also reaches its
        /// ancestors.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            UIElement element = sender as UIElement;
            if (element != null) {
                MouseWheelEventArgs eArg =
                    new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eArg.RoutedEvent = MouseWheelEvent;
                eArg.Source = sender;
                element.RaiseEvent(eArg);
            }
        }

        #endregion

        #region 选择
       
        /// <summary>
        /// Only the first newly added item is taken. A change that only removes items leaves
        /// SelectedItem as it was, and a non-matching item type sets it to null.
        /// </summary>
        private void RecordChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                this._viewModel.SelectedItem = e.AddedItems[0] as AppointmentRecordDto;
            }
        }
        #endregion
    }
}
