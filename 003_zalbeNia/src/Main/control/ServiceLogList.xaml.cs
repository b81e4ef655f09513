/*
 * Shows a paged, sortable history list backed by an AppointmentHistVm. A BackgroundWorker started
 * in the constructor loads the filter options and the current page off the UI thread, and its
 * completion handler clears InitGrid and pushes the options and rows into the view. Search, reset,
 * page jump and pagination changes each run QueryData and then RefreshDataGrid for one page inside
 * a pending box, and show a warning when the query returns anything but OK. Column sorting stores
 * the field and a direction code in the view model, lets it re-sort, and mirrors the direction in
 * the grid's default collection view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using zalbeNia.Common;
using jalnoRo.Common;
using Panuon.WPF;
using Panuon.WPF.UI;
using zalbeNia.ViewModel;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// ServiceLogList.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceLogList : MenuPageControl
    {
        /// <summary>
        /// Bound as DataContext; its CurrentIndex holds the page number that the worker and every
        /// handler share.
        /// </summary>
        private AppointmentHistVm _viewModel;
        private BackgroundWorker _initQueryBgWorker;

        public ServiceLogList()
        {
            InitializeComponent();

            _viewModel = new AppointmentHistVm();
            DataContext = _viewModel;
            InitWorker();
        }

        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // Started without an argument; DoWork reads the page from the view model's
            // CurrentIndex.
            _initQueryBgWorker.RunWorkerAsync();
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, here the UI thread, so
            // the bound view model can be refreshed directly.
            _viewModel.InitGrid = false;

            _viewModel.RefreshOptions();
            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread and only fetches options and page data; the grid is filled in
            // the completion handler.
            _viewModel.GetOptions();
            _viewModel.QueryData(_viewModel.CurrentIndex);
        }

        #region 刷新数据

        public override EErrorCode RefreshData()
        {
            // Returns OK without reloading anything.
            return EErrorCode.OK;
        }

        #endregion

        #region 按钮_搜索

        private void BtnClick_Search(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.OK;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                // A new search always restarts at page 1.
                _viewModel.CurrentIndex = 1;
                // rst is written inside the pending-box callback and checked after PendingBox
                // returns.
                rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.OK)
                {
                    _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });

            if (rst != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        #endregion

        #region 按钮_跳页

        private void BtnClick_NextPage(object sender, RoutedEventArgs e)
        {
            int nPageNo;
            EErrorCode rst = EErrorCode.OK;
            // Text that is not an integer, such as "abc", leaves rst at OK, so nothing is queried
            // and no warning shows; "3" queries and shows page 3.
            if (int.TryParse(_viewModel.TurnPageNo, out nPageNo))
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    rst = _viewModel.QueryData(nPageNo);
                    if (EErrorCode.OK == rst)
                    {
                        _viewModel.RefreshDataGrid(nPageNo);
                    }
                });
            }

            if (rst != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        #endregion

        #region 页码改变

        private void Pagination_CurrentPageChanged(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            // Page changes raised before the control has loaded are ignored, so no query runs
            // during initial setup.
            if (!IsLoaded)
            {
                return;
            }

            EErrorCode rst = EErrorCode.OK;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                // Queries whatever page CurrentIndex holds at this moment.
                rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.OK)
                {
                    _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });

            if (rst != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        #endregion

        #region 转发滚动事件(dg->scrollviewer)

        /// <summary>
        /// 转发滚动事件（dg->scrollviewer）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dg_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            UIElement tmpSendObj = sender as UIElement;
            if (tmpSendObj != null)
            {
                // A new MouseWheel event copying the device, timestamp and delta is raised on the
                // sender, so it bubbles up through the sender's ancestors as an ordinary
                // MouseWheel event.
                var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                tmpSendObj.RaiseEvent(eventArg);
            }
        }

        #endregion

        #region 重置按钮
        private void BtnClick_Reset(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.OK;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                // ResetData runs first, so the query that follows sees the view model's reset
                // state.
                _viewModel.ResetData();
                rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.OK)
                {
                    _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                }
            });

            if (rst != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
        #endregion

        #region 表格排序
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">DataGridSortingEventArgs</param>
        private void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                // Columns without a SortMemberPath are not handled here.
                if (sender is DataGrid && e.Column.SortMemberPath != null)
                {
                    _viewModel.SortField = e.Column.SortMemberPath;
                    // SortDir 1 goes with ascending and 2 with descending; a newly clicked column
                    // starts ascending.
                    _viewModel.SortDir = 1;

                    var newView = CollectionViewSource.GetDefaultView(dgRecord.ItemsSource);
                    ListSortDirection sortType = ListSortDirection.Ascending;

                    //判断上一次排序，如果是正序倒序，如果是倒序正序
                    if (newView.SortDescriptions.Count > 0)
                    {
                        // Only a repeat click on the column already first in the view toggles the
                        // direction: ascending becomes descending (SortDir 2) and descending
                        // becomes ascending (SortDir 1), while a click on another column stays
                        // ascending.
                        if (newView.SortDescriptions[0].PropertyName == e.Column.SortMemberPath)
                        {
                            if (newView.SortDescriptions[0].Direction == ListSortDirection.Ascending)
                            {
                                _viewModel.SortDir = 2;
                                sortType = ListSortDirection.Descending;
                            }
                            else if (newView.SortDescriptions[0].Direction == ListSortDirection.Descending)
                            {
                                _viewModel.SortDir = 1;
                                sortType = ListSortDirection.Ascending;
                            }
                        }
                    }

                    // Posted to the dispatcher, so the view model sorts and the view's
                    // SortDescriptions are replaced after this handler returns.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.SortDataGrid();

                        // Clearing first leaves exactly one SortDescription, for the clicked
                        // column.
                        newView.SortDescriptions.Clear();
                        SortDescription sortDescription = new SortDescription(e.Column.SortMemberPath, sortType);
                        newView.SortDescriptions.Add(sortDescription);
                        e.Handled = true;

                        e.Handled = true; // 设为true，阻止自动生成tablecolumn列排序时的方法
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception in this handler is logged and not rethrown.
                LogHelper.Error("DataGrid_Sorting Error", ex);
            }
        }
        #endregion
    }
}
