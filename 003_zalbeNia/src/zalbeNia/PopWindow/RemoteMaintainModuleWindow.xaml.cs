/*
 * Picks modules on several screens for a reset, hands the request list to a ProcessWindow, and
 * closes with a true result when that process succeeds.
 */
using System.Collections.Generic;
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 多屏模块重启
    /// </summary>
    public partial class RemoteMaintainModuleWindow : WindowX
    {
        private MultiModuleOperateVm _viewModel;

        public RemoteMaintainModuleWindow()
        {
            InitializeComponent();

            _viewModel = new MultiModuleOperateVm(EProcessType.PROCES_TILE_RESET);
            this.DataContext = _viewModel;
        }

        private void BtnClick_Reboot(object sender, RoutedEventArgs e)
        {
            List<ScreenMaintainReqDto> todoList;
            // GetRebootModule builds the request list; when it returns an error code, no process
            // window opens.
            var rst = _viewModel.GetRebootModule(out todoList);
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            ProcessWindow processDlg = new ProcessWindow();
            processDlg.DataContext = new ProgressDialogVm(_viewModel.OperateType, todoList);
            // Window.GetWindow on a window returns the window itself, so this window owns the
            // progress dialog.
            processDlg.Owner = Window.GetWindow(this);
            // A cancelled or failed process leaves this window open for another try.
            if (processDlg.ShowDialog() == true)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void BtnClick_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
