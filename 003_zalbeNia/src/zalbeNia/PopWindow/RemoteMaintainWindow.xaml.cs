/*
 * Runs a system maintenance job of the given type over several screens. The user may pick a .tar
 * file, DoMaintain builds the request list, and a ProcessWindow runs it. The window closes with a
 * true result only when the process succeeds.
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
    /// 多屏系统维护：系统升级 / 重启 / 还原
    /// </summary>
    public partial class RemoteMaintainWindow : WindowX
    {
        private RemoteScreenMaintainVm _viewModel;

        public RemoteMaintainWindow(EProcessType maintainType)
        {
            InitializeComponent();

            _viewModel = new RemoteScreenMaintainVm(maintainType);
            this.DataContext = _viewModel;
        }

        private void BtnClick_FileSelect(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            // The first filter shows .tar files and the second shows all files.
            openFileDlg.Filter = "*.tar|*.tar|*.*|*.*";
            openFileDlg.Multiselect = false;
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == true)
            {
                // Only the chosen path goes to the view model; nothing is sent until OK.
                _viewModel.SelectFile(openFileDlg.FileName);
            }
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            List<ScreenMaintainReqDto> toDoList;
            // DoMaintain fills the request list; an error code stops here before any process
            // window opens.
            var rst = _viewModel.DoMaintain(out toDoList);
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            ProcessWindow processDlg = new ProcessWindow();
            processDlg.DataContext = new ProgressDialogVm(_viewModel.OperType, toDoList);
            processDlg.Owner = Window.GetWindow(this);
            // A cancelled or failed process keeps this window open.
            if (processDlg.ShowDialog() == true)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
