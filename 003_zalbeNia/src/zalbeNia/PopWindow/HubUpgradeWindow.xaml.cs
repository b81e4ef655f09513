/*
 * Upgrades a hub or egramer component from files the user picks. The constructor creates a
 * HubUpgradeVm for the type and loads its trees before binding it. Each file row's browse button
 * stores the chosen path in its row. The upgrade button then calls UpgradeFile on a background
 * task behind a pending box. Back on the UI thread, it shows an exception message, a warning for a
 * failure code, or a progress dialog that tracks the upgrade task.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Panuon.WPF.UI;
using System.Threading.Tasks;
using zalbeNia.ViewModel;
using jalnoRo.Common.EnumFiles;
using jalnoRo.Common;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using Microsoft.Win32;

namespace zalbeNia.PopWindow
{
    public partial class HubUpgradeWindow : WindowX
    {
        private HubUpgradeVm _viewModel;

        public HubUpgradeWindow(EMagerComponentType hubType)
        {
            InitializeComponent();

            _viewModel = new HubUpgradeVm(hubType);
            _viewModel.InitHubTrees(-1, -1);

            this.DataContext = _viewModel;
        }

        private void BtnClick_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnClick_Upgrade(object sender, RoutedEventArgs e)
        {
            var rtnCode = EErrorCode.SUCCESS;
            System.Exception error = null;
            var pbBox = MsgBoxHelper.PendingBox(sender);
            // UpgradeFile runs off the UI thread, so every UI step, including closing the pending
            // box, goes through Dispatcher.Invoke in the finally block.
            Task.Run(() =>
            {
                try
                {
                    rtnCode = _viewModel.UpgradeFile();
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        pbBox.Close();
                        // An exception takes precedence over rtnCode, which then still holds
                        // SUCCESS. Its message appears in a plain MessageBox owned by this window.
                        if (error != null)
                        {
                            MessageBox.Show(Window.GetWindow(this), error.Message);
                            return;
                        }
                        if (rtnCode != EErrorCode.SUCCESS)
                        {
                            MsgBoxHelper.WarningBox(sender, rtnCode);
                            return;
                        }

                        var tids = new List<long> { _viewModel.UpgradeTaskId };
                        var proc = EProcessType.UPGRADE_HUB;
                        var proWin = new ProcessWindow();
                        // Egramer maps to UPGRADE_EGRAMER, and every other component type stays
                        // UPGRADE_HUB.
                        if (_viewModel.CmpType == EMagerComponentType.Egramer)
                            proc = EProcessType.UPGRADE_EGRAMER;
                        var vm = new ProgressDialogVm(tids, proc, _viewModel.UpgradeRate);
                        proWin.DataContext = vm;
                        proWin.Owner = Window.GetWindow(this);
                        proWin.ShowDialog();
                    });
                }
            });
        }

        private void BtnClk_FileSelect(object sender, RoutedEventArgs e)
        {
            // The row comes from the button's DataContext, so the handler returns early if the
            // sender is not a Button or the row is not a FileTypeSelectDto.
            if (!(sender is Button btn))
                return;

            if (!(btn.DataContext is FileTypeSelectDto fileItem))
                return;

            // The row's extension is listed first. If ToExt gave "bin", the filter would read
            // "*.bin|*.bin|All files(*.*)|*.*", and FilterIndex 1 picks that first pair.
            var openFileDialog = new OpenFileDialog
            {
                FileName = string.Empty,
                Filter = string.Format("*.{0}|*.{0}|All files(*.*)|*.*", EnumConvertHelper.ToExt(fileItem.FileType)),
                Multiselect = false,
                FilterIndex = 1,
                RestoreDirectory = true,
            };

            // ShowDialog returns a nullable bool, and null counts as cancel, which leaves FilePath
            // unchanged.
            if (!(openFileDialog.ShowDialog() ?? false))
                return;

            fileItem.FilePath = openFileDialog.FileName;
        }

        private void TestCaseTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
