/*
 * Shows a paged list of check reports backed by CheckReportListVm, which is both the DataContext
 * and the state every handler reads and writes. The constructor starts a BackgroundWorker that
 * loads page 1, and its completion handler fills the grid, so the first load does not block
 * construction. Check, delete, search and page handlers share one pattern: call QueryData for a
 * page number, then on success call RefreshDataGrid for that same page. Sorting records the field
 * and direction on the view model before re-sorting the grid's view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.MenuItem;

namespace zalbeNia.UserControls.Check
{
    /// <summary>
    /// CheckReportListControl.xaml 的交互逻辑
    /// </summary>
    public partial class CheckReportListControl : UserControl
    {
        /// <summary>
        /// Single view model instance shared by every handler; it carries page index, search text,
        /// selection and sort state between calls.
        /// </summary>
        CheckReportListVm _viewModel;
        /// <summary>
        /// Used only for the first load; it is started once, from the constructor.
        /// </summary>
        BackgroundWorker _initQueryBgWorker;

        public CheckReportListControl()
        {
            InitializeComponent();
            _viewModel = new CheckReportListVm();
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
            // Starting here means the first query runs as soon as the control is constructed, on a
            // thread-pool thread.
            _initQueryBgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Raised on the thread that started the worker (the UI thread here), so the grid can be
        /// refreshed directly; InitGrid is cleared before the refresh.
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _viewModel.InitGrid = false;
            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread and fetches page 1; the rows reach the grid only in the
            // completion handler.
            _viewModel.QueryData(1);
        }

        /// <summary>
        /// 滚轮
        /// </summary>
        private void Dg_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //转换为dataGrid控件对象  
            UIElement ue = sender as UIElement;

            if (ue != null)
            {
                //重新包装鼠标滚轮参数，解决内外层scrollviewer滚动问题  
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                // Raising a fresh bubbling MouseWheel event from the grid hands the wheel delta on
                // to the elements that contain it, such as an outer scroll viewer.
                eventArg.RoutedEvent = MouseWheelEvent;
                //设置事件源  
                eventArg.Source = sender;
                ue.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// 检测
        /// </summary>
        private void BtnClick_Check(object sender, RoutedEventArgs e)
        {
            EErrorCode rst=EErrorCode.NoError;
            var w=MsgBoxHelper.PendingBox(sender, EPendingCode.InThread);
            // The pending box is closed as soon as the check returns, before any warning is shown.
            rst = _viewModel.DoScreenCheck();
            w.Close();
            if (rst!=EErrorCode.NoError)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            // Page 1 with an empty search text, so the list shown after the check is unfiltered
            // and starts at the top.
            _viewModel.CurrentIndex = 1;
            _viewModel.SearchText = string.Empty;
            //显示进度条窗口
            List<long> tasklist = new List<long>();
            tasklist.Add(_viewModel.CheckTaskId);
            ProcessWindow window = new ProcessWindow();
            // The dialog follows only this check's task id, using the view model's TaskRate.
            ProgressDialogVm dialogVm = new ProgressDialogVm(tasklist, EProcessType.CheckReport, _viewModel.TaskRate);
            window.DataContext = dialogVm;
            window.Owner = Window.GetWindow(this);//设置父窗口
            // Page 1 is requeried only when the progress dialog returns true; any other result
            // leaves the grid as it was.
            if (window.ShowDialog() == true)
            {
                //刷新数据
                rst = _viewModel.QueryData(1);
                Dispatcher.Invoke(() =>
                {
                    if (rst == EErrorCode.NoError)
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the selected report in a modal window, passing its id and IsTest flag; nothing
        /// happens when no row is selected.
        /// </summary>
        private void BtnClick_View(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedReport != null)
            {
                Window window = new CheckReportWin(_viewModel.SelectedReport.ReportId,_viewModel.SelectedReport.IsTest);
                window.Owner = Window.GetWindow(this);//设置父窗口
                window.ShowDialog();
            }
        }
        private void BtnClick_Down(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedReport != null)
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "*.pdf|*.pdf";
                // The default name is the report name plus .pdf, e.g. a report named Daily gives
                // Daily.pdf; RestoreDirectory puts the process's current directory back after the
                // dialog closes.
                dialog.FileName = _viewModel.SelectedReport.ReportName+".pdf";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == true)
                {
                    string path = dialog.FileName;
                    // Writes the selected report to the chosen path; a success box is shown only
                    // when NoError comes back.
                    EErrorCode rst=_viewModel.DownloadReport(path,_viewModel.SelectedReport.ReportId, _viewModel.SelectedReport.IsTest);
                    if (rst!=EErrorCode.NoError)
                    {
                        MsgBoxHelper.WarningBox(sender, rst);
                        return;
                    }
                    MsgBoxHelper.InfoBox(sender, EMessageCode.Success);
                }
            }
        }
        private void BtnClick_Delete(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedReport != null)
            {
                //确认框
                MessageBoxResult result = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.SureToDelete);
                // Any answer but OK cancels the delete.
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                EErrorCode rst = EErrorCode.NoError;
                var pw = MsgBoxHelper.PendingBox(sender, EPendingCode.InThread);
                rst = _viewModel.DeleteReport(_viewModel.SelectedReport.ReportId);
                if (rst == EErrorCode.NoError)
                {
                    // After a delete the same page is requeried so the removed row disappears; the
                    // pending box stays open until this query finishes.
                    rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                    pw.Close();
                    if (rst == EErrorCode.NoError)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                        });
                    }
                }
                else
                {
                    pw.Close();
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }
        /// <summary>
        /// Page changes before IsLoaded are ignored, so the pager's initial binding does not start
        /// a query alongside the background worker's first load.
        /// </summary>
        private void Pagination_CurrentPageChanged(object sender, Panuon.WPF.SelectedValueChangedRoutedEventArgs<int> e)
        {
            //加载完成后打开页面才翻页
            if (!IsLoaded)
            {
                return;
            }
            var rst = EErrorCode.NoError;
            // rst is assigned inside the callback and read after PendingBox returns to decide
            // whether to warn.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (rst == EErrorCode.NoError)
                {
                    Dispatcher.Invoke(() =>
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                    });
                }
            }, EPendingCode.InThread);
            if (rst != EErrorCode.NoError)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
        private void BtnClick_NextPage(Object sender, RoutedEventArgs e)
        {
            int pgNo;
            EErrorCode rst = EErrorCode.NoError;
            // TurnPageNo is the typed target page: text that is not a whole number, e.g. "abc",
            // does nothing, while "3" queries and shows page 3.
            if (int.TryParse(_viewModel.TurnPageNo, out pgNo))
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    rst = _viewModel.QueryData(pgNo);
                    if (rst == EErrorCode.NoError)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _viewModel.RefreshDataGrid(pgNo);
                        });
                    }
                }, EPendingCode.InThread);
                if (rst != EErrorCode.NoError)
                {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }
        private void BtnClick_Search(object sender, RoutedEventArgs e)
        {
            var w= MsgBoxHelper.PendingBox(sender, EPendingCode.InThread);
            // A new search restarts from page 1 rather than keeping the current page index.
            _viewModel.CurrentIndex = 1;
            var rst = _viewModel.QueryData(_viewModel.CurrentIndex);
            w.Close();
            if (rst == EErrorCode.NoError)
            {
                Dispatcher.Invoke(() =>
                {
                    _viewModel.RefreshDataGrid(_viewModel.CurrentIndex);
                });
            }
            else
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                // Nothing is done for columns without a SortMemberPath.
                if (sender is DataGrid dataGrid && e.Column.SortMemberPath != null)
                {
                    _viewModel.SortField = e.Column.SortMemberPath;
                    // SortDir uses 1 for ascending and 2 for descending. It starts at ascending
                    // and flips only when the view is already sorted on this same column: a first
                    // click on a column gives 1, a second gives 2, a third gives 1 again, and a
                    // click on a different column resets to 1.
                    _viewModel.SortDir = 1;
                    ICollectionView dataView = CollectionViewSource.GetDefaultView(dgReportList.ItemsSource);
                    ListSortDirection sortType = ListSortDirection.Ascending;
                    if (dataView.SortDescriptions.Count > 0)
                    {
                        if (dataView.SortDescriptions[0].PropertyName == e.Column.SortMemberPath)
                        {
                            if (dataView.SortDescriptions[0].Direction == ListSortDirection.Ascending)
                            {
                                _viewModel.SortDir = 2;
                                sortType = ListSortDirection.Descending;
                            }
                            else if (dataView.SortDescriptions[0].Direction == ListSortDirection.Descending)
                            {
                                _viewModel.SortDir = 1;
                                sortType = ListSortDirection.Ascending;
                            }
                        }
                    }

                    // The view model sort and the view's sort description run later through
                    // BeginInvoke, after this handler returns; the old descriptions are cleared
                    // first so only one column is sorted at a time.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.SortDataGrid();
                        dataView.SortDescriptions.Clear();
                        SortDescription sorter = new SortDescription(e.Column.SortMemberPath, sortType);
                        dataView.SortDescriptions.Add(sorter);
                        e.Handled = true;
                        e.Handled = true;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while choosing the sort are logged and swallowed.
                LogHelper.Error("DataGrid_Sorting Error", ex);
            }
        }
    }
}
