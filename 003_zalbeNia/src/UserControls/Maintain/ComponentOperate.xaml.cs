/*
 * Hosts the maintenance page's component operations, where almost every button opens a modal
 * dialog owned by the containing window for upgrading, cloning, rebooting, calibrating, adjusting
 * time, checking pixels or uploading files. Hub and fan buttons share the same upgrade and clone
 * windows and differ only in the EMagerComponentType passed in. System reboot runs the view
 * model's reset on a background task behind a pending box. System backup first asks for a .tar
 * target path, then hands it to a progress window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.ViewModel;
using Microsoft.Win32;

namespace zalbeNia.UserControls.Maintain
{
    /// <summary>
    /// ComponentOperate.xaml 的交互逻辑
    /// </summary>
    public partial class ComponentOperate: MenuPageControl
    {
        private ComponentOperVM _viewModel;

        public ComponentOperate()
        {
            InitializeComponent();
            _viewModel = new ComponentOperVM();
            this.DataContext = _viewModel;
        }
        
        /// <summary>
        /// Nothing needs reloading for this page, so it always reports Success.
        /// </summary>
        public override EErrorCode RefreshData()
        {
            var rst = EErrorCode.Success;

            return rst;
        }

        private void BtnClick_HubUpgrade(object sender, RoutedEventArgs e)
        {
            Window win = new HubUpgradeWindow(EMagerComponentType.Tiler);
            // Owner ties the dialog to the window hosting this control, and ShowDialog blocks this
            // handler until the dialog closes.
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_HubClone(object sender, RoutedEventArgs e)
        {
            Window win = new HubCloneWindow(EMagerComponentType.Tiler);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_TileUpgrade(object sender, RoutedEventArgs e)
        {
            Window win = new ModuleUpgradeWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_TileClone(object sender, RoutedEventArgs e)
        {
            Window win = new ModuleCloneWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_TileReboot(object sender, RoutedEventArgs e)
        {
            Window win = new ModuleResetWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_ModuleCalibrate(object sender, RoutedEventArgs e)
        {
            Window win = new ModuleCalibrateWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }


        private void BtnClick_TimeAdjust(object sender, RoutedEventArgs e)
        {
            Window win = new AdjustTimeWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_SysUpgrade(object sender, RoutedEventArgs e)
        {
            Window win = new UploadFileWindow(EUploadFileType.MainSys);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_SysReboot(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            // The pending box is shown before the task starts and must be closed by the task
            // itself, since nothing else keeps a reference to it.
            var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Setting);
            Task.Run(() =>
            {
                try
                {
                    rst = _viewModel.DoSystemReset();
                }
                finally
                {
                    // The finally block closes the pending box even if DoSystemReset throws;
                    // Dispatcher.Invoke is needed because the box and the message boxes belong to
                    // the UI thread, while this code runs on a pool thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        pbBox.Close();
                        pbBox = null;

                        if (rst != EErrorCode.Success)
                        {
                            MsgBoxHelper.WarningBox(sender, rst);
                        }
                        else
                        {
                            MsgBoxHelper.InfoBox(sender, EMessageCode.RebootSuccess);
                        }

                    });
                }
            });
        }

        private void BtnClick_SysBackup(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "*.tar|*.tar";
            // The default name stamps the current time as a two-digit year, month and day, then
            // the hour on the 12-hour clock (hh), the minute and the second.
            sfd.FileName = $"mainboard_{DateTime.Now.ToString("yyMMdd_hhmmss")}.tar";
            sfd.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, and anything but true, including a cancelled
            // dialog, aborts the backup.
            if (sfd.ShowDialog() != true)
            {
                return;
            }
            string rst = sfd.FileName;
            Window win = new ProcessWindow();
            // The chosen path goes to ProgressDialogVm with EProcessType.BackupSys, and that view
            // model becomes the ProcessWindow's DataContext.
            var viewModel = new ProgressDialogVm(EProcessType.BackupSys, rst);
            win.DataContext = viewModel;
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_SysRestore(object sender, RoutedEventArgs e)
        {
            Window win = new RestoreFileWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_FanUpgrade(object sender, RoutedEventArgs e)
        {
            Window win = new HubUpgradeWindow(EMagerComponentType.Fanner);
            // Opens the same HubUpgradeWindow as the hub button, but for the Fanner component type
            // instead of Tiler.
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_FanClone(object sender, RoutedEventArgs e)
        {
            Window win = new HubCloneWindow(EMagerComponentType.Fanner);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_PixelCheck(object sender, RoutedEventArgs e)
        {
            Window win = new PixelCheckWindow();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        private void BtnClick_OledUpgrade(object sender, RoutedEventArgs e)
        {
            Window win = new UploadFileWindow(EUploadFileType.OledFile);
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }
    }
}
