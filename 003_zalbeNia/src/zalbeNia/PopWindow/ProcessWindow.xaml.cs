/*
 * Runs the QueryTask of a ProgressDialogVm on a worker task once the window renders, shows its
 * progress, and sets a true dialog result on success. The caller must set DataContext to the view
 * model before showing the window. Closing the window mid-run cancels the task's token, and the
 * finished task then returns without a message or result.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using Panuon.WPF.UI;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 进度窗口：执行 ProgressDialogVm 的任务查询，显示进度，完成或取消后关闭
    /// </summary>
    public partial class ProcessWindow : WindowX
    {
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private bool _running;

        public ProcessWindow()
        {
            InitializeComponent();
        }

        private async void WinContentRendered(object sender, EventArgs e)
        {
            // Without a ProgressDialogVm as DataContext nothing runs, and the window waits for the
            // user to close it.
            if (_running || !(DataContext is ProgressDialogVm vm))
            {
                return;
            }
            _running = true;
            EErrorCode rst;
            try
            {
                EventHandler<ProgressChangedEventArgs> cb = (s, args) =>
                {
                    // Progress arrives on the worker thread, so the update is queued onto the UI
                    // thread.
                    Dispatcher.BeginInvoke(new Action(() => vm.SetCurrenProgrss(args.ProgressPercentage)));
                };
                rst = await Task.Run(() => vm.QueryTask(cb, _cts.Token));
            }
            catch (Exception ex)
            {
                LogHelper.Error("<ProcessWindow>", ex);
                rst = EErrorCode.Exception;
            }
            // Cleared before DialogResult is set: setting it closes the window, and the Closing
            // handler must not cancel finished work.
            _running = false;
            if (_cts.IsCancellationRequested)
            {
                return;
            }
            if (rst == EErrorCode.Success)
            {
                // Forces the bar to 100 in case the last reported progress was lower. A non-empty
                // TipMessage is still shown as a warning even on success.
                vm.SetCurrenProgrss(100);
                if (!string.IsNullOrEmpty(vm.TipMessage))
                {
                    MsgBoxHelper.WarningBox(this, vm.TipMessage);
                }
            }
            else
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
            }
        }
    }
}
