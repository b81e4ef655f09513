/*
 * Code-behind for a paged operation-log list backed by OperationLogVm. The constructor starts a
 * background query for the current page, and on completion the grid is filled for the first time.
 * The refresh, page-change, jump, clear and reset handlers use one pattern: inside
 * MsgBoxHelper.PendingBox they query a page and refresh the grid only on success, store the error
 * code in a captured local, and show a warning afterwards if it is not Success. Export writes the
 * log to a .tsv file the user picks.
 */
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using Panuon.WPF;
using Panuon.WPF.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace zalbeNia.UserControls.Maintain
{
    /// <summary>
    /// Interaction logic for OperationLogControl.xaml
    /// </summary>
    public partial class OperationLogControl : MenuPageControl
    {
        private OperationLogVm _viewModel;

        /// <summary>
        /// Runs only the first page query; it is started once, from InitWorker.
        /// </summary>
        private BackgroundWorker _initQueryBgWorker = null;

        public OperationLogControl()
        {
            InitializeComponent();
            _viewModel = new OperationLogVm();
            this.DataContext = _viewModel;
            InitWorker();
        }

        #region  初始化数据UI渲染

        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            //可取消  
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += new DoWorkEventHandler(BgWorker_DoWork);
            _initQueryBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorker_RunWorkerCompleted);

            // Started from the constructor, so the first query begins before the control is
            // loaded.
            _initQueryBgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// RunWorkerCompleted is raised on the thread that called RunWorkerAsync, which here is the
        /// UI thread, so the grid is touched directly. This is the only refresh that passes true;
        /// every handler passes false.
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _viewModel.InitGrid = false;
            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex2, true);
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The query's error code is discarded, and the completion handler refreshes the grid
            // regardless.
            _viewModel.QueryData(_viewModel.CurrentIndex2);
        }
        #endregion  初始化数据UI渲染

        public override EErrorCode RefreshData()
        {
            // Returns Success without querying; the list reloads only through the worker and the
            // handlers below.
            return EErrorCode.Success;
        }

        #region  界面事件

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //忽略滚动条，直接指定上一层发送滚动消息
            UIElement uIElement = sender as UIElement;
            if (uIElement != null)
            {
                // A new bubbling MouseWheel event with the same device, timestamp and delta is
                // raised on the sender, so it travels up to its ancestors.
                MouseWheelEventArgs wheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                wheelEventArgs.RoutedEvent = UIElement.MouseWheelEvent;
                wheelEventArgs.Source = sender;
                uIElement.RaiseEvent(wheelEventArgs);
            }
        }

        private void Pagination_CurrentPageChanged2(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            // Page changes raised before Loaded are skipped; the initial page comes from the
            // constructor's worker.
            if (!IsLoaded)
            {
                return;
            }
            // The lambda assigns rst so the warning check after PendingBox can see the query's
            // outcome.
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender,
                () =>
                {
                    rst = _viewModel.QueryData(_viewModel.CurrentIndex2);
                    if (rst == EErrorCode.Success)
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex2, false);
                    }
                });
                   
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        private void BtnClick_NextPage2(object sender, RoutedEventArgs e)
        {
            int pageNo = 1;
            EErrorCode rst = EErrorCode.Success;
            // TurnPageNo is parsed as the target page: "3" queries and shows page 3, while text
            // that is not an integer skips the query, leaves rst at Success and shows no warning.
            if (int.TryParse(_viewModel.TurnPageNo, out pageNo))
            {
                MsgBoxHelper.PendingBox(sender,
                    () =>
                    {
                        rst = _viewModel.QueryData(pageNo);
                        if (rst == EErrorCode.Success)
                        {
                            _viewModel.RefreshDataGrid(pageNo, false);
                        }
                    });

            }
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }


        private void CkbClick_SelAll(object sender, RoutedEventArgs e)
        {   
            // A null (indeterminate) IsChecked counts as unchecked and deselects all items.
            if ((sender as CheckBox).IsChecked.GetValueOrDefault())
            {
                _viewModel.SelectAllItem(true);
            }
            else
            {
                _viewModel.SelectAllItem(false);
            }
        }


        private void BtnClick_Refresh(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender,
                () =>
                {
                    rst = _viewModel.QueryData(_viewModel.CurrentIndex2);
                    if (rst == EErrorCode.Success)
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex2, false);
                    }
                });

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_ClearLogs(object sender, RoutedEventArgs e)
        {
            // Anything other than OK cancels the clear, so no logs are removed.
            var confirm = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.InfoClearLogs);
            if (confirm != MessageBoxResult.OK)
            {
                return;
            }
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender,
                () =>
                {
                    // The list is re-queried only after a successful clear; a failure from either
                    // step is shown with its own code.
                    rst = _viewModel.ClearLogs();
                    if (rst == EErrorCode.Success)
                    {
                        rst = _viewModel.QueryData(_viewModel.CurrentIndex2);
                        if (rst == EErrorCode.Success)
                        {
                            _viewModel.RefreshDataGrid(_viewModel.CurrentIndex2, false);
                        }
                    }
                });

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_Export(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            // Only .tsv is offered, and ExportLog receives the chosen path.
            dlg.Filter = "*.tsv|*.tsv";
            dlg.RestoreDirectory = true;
            bool? result = dlg.ShowDialog();

            // A null or false result means the dialog was cancelled, and nothing is exported.
            if (result.GetValueOrDefault())
            {
                string fileName = dlg.FileName;
                var rst = _viewModel.ExportLog(fileName);

                if (rst != EErrorCode.Success)
                {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
                else
                {
                    // Success is confirmed with an info box, unlike the other handlers, which
                    // report only failures.
                    MsgBoxHelper.InfoBox(sender, EMessageCode.Success);
                }
            }
        }
        #endregion  界面事件

        private void BtnClick_Reset(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender,
                () =>
                {
                    // The view model's state is reset before the current page is re-queried; only
                    // the query's error code decides whether a warning is shown.
                    _viewModel.ResetData();
                    rst = _viewModel.QueryData(_viewModel.CurrentIndex2);
                    if (rst == EErrorCode.Success)
                    {
                        _viewModel.RefreshDataGrid(_viewModel.CurrentIndex2, false);
                    }
                });

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
    }
}
