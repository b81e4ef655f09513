/*
 * Lets the user pick an upgrade file and hands it to a progress dialog, taking one of two paths
 * set by the file type given to the constructor. For OLED firmware, the upload and the upgrade
 * command run here under a pending box, and the task id and starting progress they return seed the
 * dialog. For any other type, only the file path goes to the dialog. The window sets DialogResult
 * true only when ProcessWindow itself returns true.
 */
using System.Collections.Generic;
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 上传升级文件：系统升级 / OLED固件升级
    /// </summary>
    public partial class UploadFileWindow : WindowX
    {
        private UploadFileVm _viewModel;

        public UploadFileWindow(EUploadFileType fileType)
        {
            InitializeComponent();

            _viewModel = new UploadFileVm(fileType);
            this.DataContext = _viewModel;
        }

        private void BtnClick_FileSelect(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Multiselect = false;
            // RestoreDirectory puts the process working directory back after browsing; cancelling
            // the dialog leaves FilePath unchanged.
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == true)
            {
                _viewModel.FilePath = openFileDlg.FileName;
            }
        }

        private void BtnClick_Upload(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.FilePath))
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.CzErr_InputIsNull);
                return;
            }

            ProgressDialogVm processModel;
            if (_viewModel.FileType == EUploadFileType.OledFile)
            {
                // 上传固件并下发升级，再查询升级进度
                var rst = EErrorCode.Success;
                long taskId = 0;
                int progress = 0;
                // rst, taskId and progress are written by the lambda through captured locals and
                // are read once PendingBox returns.
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    rst = _viewModel.DoOledUpgrade(out taskId, out progress);
                }, EPendingCode.Loading);
                if (rst != EErrorCode.Success)
                {
                    MsgBoxHelper.WarningBox(sender, rst);
                    return;
                }
                // The task id list holds just this one upgrade task, and the dialog starts from
                // the progress already reported.
                processModel = new ProgressDialogVm(new List<long> { taskId }, EProcessType.OledUpgrade, progress);
            }
            else
            {
                // 上传系统包并升级（进度窗口执行）
                processModel = new ProgressDialogVm(EProcessType.System_Upgrade, _viewModel.FilePath);
            }

            ProcessWindow processDlg = new ProcessWindow();
            processDlg.DataContext = processModel;
            processDlg.Owner = Window.GetWindow(this);
            // A false or null result leaves this window open, so the user can retry or pick
            // another file.
            if (processDlg.ShowDialog() == true)
            {
                MsgBoxHelper.InfoBox(sender, EMessageCode.Success);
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
