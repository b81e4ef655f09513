/*
 * Shows a paged, checkable list of log entries from a LogListVM and routes the page's commands to
 * it. A BackgroundWorker started in the constructor resets the view model and queries the current
 * page off the UI thread; on completion it clears InitGrid and redraws the grid. Search, reset,
 * pagination and the page-jump button share one pattern: inside a pending box they query a page
 * and redraw the grid only when the query returns OK, otherwise they show a warning afterwards.
 * Each of these commands also unchecks the select-all box. Checkbox clicks update selection in the
 * view model, and the view button hands an entry to ShowDetail.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;
using Microsoft.Win32;
using Panuon.WPF;
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalbeNia.UserControls.Maintain
{
    public partial class StatusEventList : Page
    {
        public StatusEventList()
        {
            InitializeComponent();

            _viewModel = new LogListVM();

            this.DataContext = _viewModel;

            this.InitWorker();
        }

        /// <summary>
        /// Delegate assigned by the host. BtnClick_View invokes it with the clicked entry and does
        /// nothing while it is null.
        /// </summary>
        public ViewDetailEventLog ShowDetail;
        #region Priavte-Prop.

        /// <summary>
        /// 预载数据
        /// </summary>
        private LogListVM _viewModel;

        /// <summary>
        /// Runs the initial preload query; it is created and started once, from the constructor
        /// through InitWorker.
        /// </summary>
        private BackgroundWorker _initQueryBgWorker;
        #endregion

        #region DataGrid_Row

        private void scrRow_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Keeps the separate header scroller aligned with the rows horizontally. Purely
            // vertical scrolling leaves the header alone.
            if (e.HorizontalChange != 0)
            {
                scrHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        #endregion

        #region Background Worker

        /// <summary>
        /// Initialize
        /// </summary>
        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // The worker starts straight from the constructor, so the preload query can run before
            // the page is loaded or shown.
            _initQueryBgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Query Completion
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the thread that started the worker, here the UI
            // thread, so the grid is refreshed without a dispatcher. The true flag matches the
            // reset path; search and paging pass false.
            _viewModel.InitGrid = false;
            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex, true);
        }

        /// <summary>
        /// Preload Query Data
        /// </summary>
        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so only view-model work happens here and no controls
            // are touched.
            _viewModel.ResetData();
            _viewModel.QueryData(_viewModel.CurrentIndex);
        }
        #endregion

        #region ListBox/Pagination

        /// <summary>
        /// Transition mouse sliding
        /// </summary>
        private void Dg_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-raises the wheel input as a bubbling MouseWheel event on the sender, with the
            // same device, timestamp and delta. The preview event is not marked handled, so it
            // also continues on its own route.
            UIElement eventSource = sender as UIElement;
            if (eventSource != null)
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                eventSource.RaiseEvent(eventArg);
            }
        }

        private void Pagination_CurrentPageChanged(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            // Page changes raised before the page is loaded are ignored, which also keeps them
            // from overlapping the background preload.
            if (!this.IsLoaded)
            {
                return;
            }
            this.ckAll.IsChecked = false;
            EErrorCode result = EErrorCode.OK;

            // The lambda assigns result, which is checked after PendingBox returns.
            // RefreshDataGrid goes through Dispatcher.Invoke so that it runs on the UI thread
            // whichever thread runs the action.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                result = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (result == EErrorCode.OK)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex, false);
                    }));
                }
            });
            // The warning is raised from the calling handler after the pending box, not from
            // inside the action.
            if (result != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, result);
            }
        }

        /// <summary>
        /// Download logging
        /// </summary>
        private void BtnClick_Download(object sender, RoutedEventArgs e)
        {
            // The chosen .tar path goes to a ProgressDialogVm of type DownloadLog, which is shown
            // in a modal ProcessWindow. Owning that window by this page's window keeps the dialog
            // above it.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.tar|*.tar";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                string tarFilePath = saveFileDialog.FileName;
                ProcessWindow secondHandWindow = new ProcessWindow();
                ProgressDialogVm vm = new ProgressDialogVm(EProcessType.DownloadLog, tarFilePath);
                secondHandWindow.DataContext = vm;

                secondHandWindow.Owner = Window.GetWindow(this);
                secondHandWindow.ShowDialog();
            }
        }
        #endregion

        #region Button Click

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            UIElement eventSource = sender as UIElement;
            if (eventSource != null)
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                eventSource.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Query
        /// </summary>
        private void BtnClick_Search(object sender, RoutedEventArgs e)
        {
            EErrorCode result = EErrorCode.OK;
            this.ckAll.IsChecked = false;

            MsgBoxHelper.PendingBox(sender, () =>
            {
                // A new search always restarts at page 1 before querying.
                _viewModel.CurrentIndex = 1;

                result = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (result == EErrorCode.OK)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex, false);
                    }));
                }
            });
            if (result != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, result);
            }
        }

        /// <summary>
        /// Reset
        /// </summary>
        private void BtnClick_Reset(object sender, RoutedEventArgs e)
        {
            EErrorCode result = EErrorCode.OK;
            this.ckAll.IsChecked = false;

            MsgBoxHelper.PendingBox(sender, () =>
            {
                // ResetData runs first, so the query uses whatever CurrentIndex the reset leaves.
                // The grid is then refreshed with true, as after the initial preload.
                _viewModel.ResetData();

                result = _viewModel.QueryData(_viewModel.CurrentIndex);
                if (result == EErrorCode.OK)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex, true);
                    }));
                }
            });
            if (result != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, result);
            }
        }

        /// <summary>
        /// Select all items on the interface
        /// </summary>
        private void CkbClick_SelAll(object sender, RoutedEventArgs e)
        {
            var ckb = sender as CheckBox;
            // An indeterminate (null) IsChecked counts as unchecked and clears every item's
            // selection.
            if (ckb.IsChecked.GetValueOrDefault())
            {
                _viewModel.SelectAllItem(true);
            }
            else
            {
                _viewModel.SelectAllItem(false);
            }
        }

        /// <summary>
        /// Click - Div-Item Checkbox
        /// </summary>
        private void LogItem_Click(object sender, RoutedEventArgs e)
        {
            var ckb = sender as CheckBox;
            var log = ckb.DataContext as LogItemDto;
            if (ckb.IsChecked.GetValueOrDefault())
            {
                _viewModel.ChangeSelect(log, true);
            }
            else
            {
                _viewModel.ChangeSelect(log, false);
                // Unchecking any single item also unchecks select-all. Checking every item by hand
                // does not tick it.
                if (this.ckAll.IsChecked.GetValueOrDefault())
                {
                    this.ckAll.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// NextPage
        /// </summary>
        private void BtnClick_NextPage(object sender, RoutedEventArgs e)
        {
            int pageNo;
            EErrorCode result = EErrorCode.OK;
            this.ckAll.IsChecked = false;

            // TurnPageNo is free text. "3" queries and shows page 3, while "abc" fails to parse,
            // so nothing is queried and no warning appears because result is still OK.
            if (int.TryParse(_viewModel.TurnPageNo, out pageNo))
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    result = _viewModel.QueryData(pageNo);
                    if (result == EErrorCode.OK)
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            _viewModel.RefreshDataGrid(pageNo, false);
                        }));
                    }
                });
            }
            if (result != EErrorCode.OK)
            {
                MsgBoxHelper.WarningBox(sender, result);
            }
        }
        #endregion

        #region KeyboardKey
        /// <summary>
        /// Restrict input
        /// </summary>
        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Key filtering for the page-number box is delegated to
            // InputHelper.PositiveIntBoxKeyDown.
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }
        #endregion


        #region Button Click
        /// <summary>
        /// Export
        /// </summary>
        private void BtnClick_Export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.pdf|*.pdf";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                string filePath = saveFileDialog.FileName;
                // Unlike the other commands, ExportLog is called directly between opening and
                // closing the pending box. The box is closed before the result decides between a
                // warning and a success message.
                var ph = MsgBoxHelper.PendingBox(sender);
                EErrorCode result = _viewModel.ExportLog(filePath);
                ph.Close();
                if (result != EErrorCode.OK)
                {
                    MsgBoxHelper.WarningBox(sender, result);
                    return;
                }
                MsgBoxHelper.InfoBox(sender, EMessageCode.OperationSuccess);
            }
        }

        /// <summary>
        /// Click - View Avlog Detail
        /// </summary>
        private void BtnClick_View(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // The clicked button's DataContext is its row's LogItemDto; the cast yields null for
            // any other context.
            var log = button.DataContext as LogItemDto;
            if (ShowDetail != null)
            {
                ShowDetail(log);
            }
        }
        #endregion
    }
}
