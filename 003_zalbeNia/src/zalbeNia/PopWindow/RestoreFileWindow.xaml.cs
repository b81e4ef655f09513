/*
 * Restores the system from a backup, either one on the device or a local .tar file. Device backups
 * are listed once the window renders. The restore button runs the restore, reports success and
 * closes with a true result.
 */
using System;
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 系统还原：设备上的备份文件或本地文件
    /// </summary>
    public partial class RestoreFileWindow : WindowX
    {
        private RestoreFileVm _viewModel;

        public RestoreFileWindow()
        {
            InitializeComponent();

            _viewModel = new RestoreFileVm();
            this.DataContext = _viewModel;
        }

        private void WinContentRendered(object sender, EventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(this, () =>
            {
                rst = _viewModel.GetBackupFileData();
            }, EPendingCode.Querying);
            // Cleared whether or not the query succeeded, so the first-load state ends even when
            // listing fails.
            _viewModel.InitQuery = false;

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(this, rst);
                return;
            }
            // The list is refreshed only after a successful query.
            _viewModel.RefreshListData();
        }

        private void BtnClick_FileSelect(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Filter = "*.tar|*.tar";
            openFileDlg.Multiselect = false;
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == true)
            {
                // Only the path is stored here; nothing is restored until the restore button.
                _viewModel.FilePath = openFileDlg.FileName;
            }
        }

        private void BtnClick_Restore(object sender, RoutedEventArgs e)
        {
            if (_viewModel.LocalUpload)
            {
                // For a local upload, any selected device backup is cleared first, so none stays
                // selected during a local restore.
                _viewModel.SelectFile = null;
            }
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.RestoreFile();
            }, EPendingCode.Setting);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            // The success notice is shown before the window closes with a true result.
            MsgBoxHelper.InfoBox(sender, EMessageCode.OPERATED_SUCCESSFULLY);
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
