/*
 * Lists configuration rules of a single configType page by page and starts the actions on each
 * row. The first page is loaded by a BackgroundWorker started in the constructor: it queries off
 * the UI thread and refreshes the bound data when done. Later loads (pager, page jump, delete,
 * range edit) run inside PendingBox and call QueryData before RefreshData. Row buttons find their
 * ConfigRuleItemDto through the button's DataContext. Add, edit and view go to the host through
 * ShowDetail, while sending and range work open modal windows owned by this page's window.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Panuon.WPF;

namespace zalbeNia.UserControls.MultiManage
{
    /// <summary>
    /// ConfigRuleListPage.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigRuleListPage:Page
    {
        /// <summary>
        /// Built once in the constructor with the page's configType and used by every handler;
        /// ConfigType later picks the send process and is passed on to ShowDetail.
        /// </summary>
        private ConfigListPageVm _viewModel;

        private BackgroundWorker _initQueryBgWorker;

        /// <summary>
        /// Host callback for opening the detail page; it receives the config type, the operation,
        /// and the row item (null for Add).
        /// </summary>
        public ViewDetailPage ShowDetail;

        public ConfigRuleListPage(int configType)
        {
            InitializeComponent();
            _viewModel = new ConfigListPageVm(configType);
            this.DataContext = _viewModel;

            // 开启异步任务默认查询
            InitWorker();
        }

        private void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = true
            };

            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;

            // Started at once, so the first query runs while the page is still being built.
            _initQueryBgWorker.RunWorkerAsync();
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised once DoWork has finished; because the worker is started from the UI thread,
            // the view model can refresh bound data here.
            _viewModel.RefreshData();
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and queries the view model's current page, leaving the UI
            // update to the completion handler.
            _viewModel.QueryData(_viewModel.CurrentIndex);
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ( sender is UIElement elm )
            {
                // A fresh MouseWheel event with the same device, time and delta is raised on the
                // sender itself, with Source set to that element.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                elm.RaiseEvent(eventArg);
            }
        }


        private void Pagination_CurrentPageChanged(object sender, SelectedValueChangedRoutedEventArgs<int> e)
        {
            EErrorCode rst = EErrorCode.None;

            // Page changes reported before the page has loaded are ignored, so the initial query
            // is not run a second time.
            if ( !IsLoaded )
            {
                return;
            }

            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.QueryData(_viewModel.CurrentIndex);
                // RefreshData runs only after a successful query, so bound data is never refreshed
                // from a failed load.
                if ( rst == EErrorCode.None )
                {
                    _viewModel.RefreshData();
                }
            });

            if ( rst != EErrorCode.None )
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_Delete(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            EErrorCode rst = EErrorCode.None;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                // After a successful delete the current page is queried again, but only the delete
                // result decides whether a warning appears; the refresh runs after PendingBox, and
                // only on success.
                rst = _viewModel.DeleteConfig(configItem);
                if ( rst == EErrorCode.None )
                {
                    _viewModel.QueryData(_viewModel.CurrentIndex);
                }
            });

            if ( rst != EErrorCode.None )
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
            else
            {
                _viewModel.RefreshData();
            }
        }

        private void BtnClick_NewRule(object sender, RoutedEventArgs e)
        {
            // Add mode passes no row item.
            ShowDetail?.Invoke(_viewModel.ConfigType, EOperationType.Add, null);
        }

        private void BtnClick_Edit(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            ShowDetail?.Invoke(_viewModel.ConfigType, EOperationType.Edit, configItem);
        }

        private void BtnClick_View(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            ShowDetail?.Invoke(_viewModel.ConfigType, EOperationType.View, configItem);
        }



        private void BtnClick_Send(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            // The process type follows ConfigType: 1 gives WarningConfigOn, any other value (for
            // example 0) gives PendingConfigOn.
            EProcessType processType = EProcessType.PendingConfigOn;
            if ( _viewModel.ConfigType == 1 )
            {
                processType = EProcessType.WarningConfigOn;
            }

            // The row's data is turned into the request list that the progress dialog works
            // through.
            List<ScreenMaintainReqDto> lstValues = _viewModel.GetConfigParams(configItem.GetData());

            ProcessWindow window = new ProcessWindow();
            window.DataContext = new ProgressDialogVm(processType, lstValues);

            window.Owner = Window.GetWindow(this);
            // Shown modally and owned by this page's window, so the handler waits here until the
            // dialog closes.
            window.ShowDialog();
        }

        private void BtnClick_ViewRange(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            RemoteScreensWindow window = new RemoteScreensWindow();

            // The window builds its own ScreenListVm as DataContext; the row's screens are loaded
            // into it in View mode before it is shown.
            var viewModel = window.DataContext as ScreenListVm;
            viewModel.SetOperSreens(EOperationType.View, configItem.GetData());


            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        private void BtnClick_EditRange(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var configItem = btn.DataContext as ConfigRuleItemDto;

            RemoteScreensWindow window = new RemoteScreensWindow();

            var viewModel = window.DataContext as ScreenListVm;
            viewModel.SetOperSreens(EOperationType.Edit, configItem.GetData());

            window.Owner = Window.GetWindow(this);
            // The list is reloaded only when the range dialog returns true, and a failed query
            // leaves the current data on screen without a warning.
            if ( window.ShowDialog() == true )
            {
                MsgBoxHelper.PendingBox(sender, ()=>
                {
                    if ( _viewModel.QueryData(_viewModel.CurrentIndex) == EErrorCode.None )
                    {
                        _viewModel.RefreshData();
                    }
                });
            }
        }

        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The page-number box takes keys under the same positive-integer rule used elsewhere.
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        private void BtnClick_NextPage(object sender, RoutedEventArgs e)
        {
            // TurnPageNo is the text typed into the jump box; text that is not a number is
            // ignored, while "3" loads page 3.
            if ( !int.TryParse(_viewModel.TurnPageNo, out int pageNo) )
            {
                return;
            }
            EErrorCode rst = EErrorCode.None;

            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.QueryData(pageNo);
                if ( rst == EErrorCode.None )
                {
                    _viewModel.RefreshData();
                }
            });
            
            if ( rst != EErrorCode.None )
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
    }
}
