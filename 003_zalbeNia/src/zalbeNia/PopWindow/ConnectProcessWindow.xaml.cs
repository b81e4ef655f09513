/*
 * Runs the connection to a customer's screen for one appointment record from its
 * WinContentRendered handler, doing ConnectRemoteVm.DoConnectSign on a worker thread and feeding
 * progress back to the view model on the UI thread. Closing the window during the run cancels the
 * token and calls StopConnect; a finished run warns on failure and closes the dialog with
 * DialogResult true only on Success.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 远程协助：连接客户屏幕的进度窗口
    /// </summary>
    public partial class ConnectProcessWindow : WindowX
    {
        private ConnectRemoteVm _viewModel;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private bool _running;

        public ConnectProcessWindow(string recordId)
        {
            InitializeComponent();

            _viewModel = new ConnectRemoteVm(recordId);
            this.DataContext = _viewModel;
        }

        private async void WinContentRendered(object sender, EventArgs e)
        {
            // _running stops a second run if the handler fires again and tells WinClosing whether
            // a connect is in flight.
            if (_running)
            {
                return;
            }
            _running = true;
            EErrorCode rst;
            try
            {
                EventHandler<ProgressChangedEventArgs> cb = (s, args) =>
                {
                    // The callback is raised on the worker thread, so the progress update is
                    // posted to the dispatcher.
                    Dispatcher.BeginInvoke(new Action(() => _viewModel.SetCurrenProgrss(args.ProgressPercentage)));
                };
                _viewModel.StartConnect();
                rst = await Task.Run(() => _viewModel.DoConnectSign(cb, _cts.Token));
            }
            catch (Exception ex)
            {
                LogHelper.Error("<ConnectProcessWindow>", ex);
                rst = EErrorCode.Exception;
            }
            _running = false;
            // A cancelled run means the window is closing or closed, so no message is shown and
            // DialogResult is not set.
            if (_cts.IsCancellationRequested)
            {
                return;
            }
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(this, rst);
            }
            DialogResult = rst == EErrorCode.Success;
        }

        private void BtnClick_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WinClosing(object sender, CancelEventArgs e)
        {
            if (_running)
            {
                _cts.Cancel();
                _viewModel.StopConnect();
            }
        }
    }
}
