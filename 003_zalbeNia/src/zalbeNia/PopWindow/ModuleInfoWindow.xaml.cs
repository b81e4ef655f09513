/*
 * Shows one module's details from a ModuleInfoVm supplied by the caller. The test and upgrade
 * buttons open modal child windows for the module's port and position. The calibrate button
 * toggles a popup whose switch button enables calibration and then shows a progress dialog for the
 * resulting task.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Panuon.WPF.UI;
using System.Threading.Tasks;
using zalbeNia.ViewModel.ControlVM;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    public partial class ModuleInfoWindow : WindowX
    {
        private ModuleInfoVm _viewModel;

        public ModuleInfoWindow(ModuleInfoVm vm)
        {
            InitializeComponent();

            _viewModel = vm;

            this.DataContext = _viewModel;
        }

        private void Btnclk_Test(object sender, RoutedEventArgs e)
        {
            var dlg = new SingleTestWindow(_viewModel.Port, _viewModel.Position);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();

            // ShowDialog has returned, so the test window is closed. If its view model still
            // reports a running test, StopTest runs on a background task and its result is not
            // awaited.
            var moduleTestVm = dlg.DataContext as ModuleTestVm;
            if (moduleTestVm != null && moduleTestVm.IsInTest)
            {
                Task.Run(() =>
                {
                    return moduleTestVm.StopTest();
                });
            }
        }

        private void Btnclk_Upgrade(object sender, RoutedEventArgs e)
        {
            var dlg = new SingleUpgradeWindow(_viewModel.Port, _viewModel.Position);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btnclk_Calibrate(object sender, RoutedEventArgs e)
        {
            // A second click while the popup is open closes it instead of reopening it.
            if (calPop.IsOpen)
            {
                calPop.IsOpen = false;
                return;
            }

            if (sender is Button)
            {
                // The popup is anchored above btnCal no matter which button raised the event.
                calPop.PlacementTarget = btnCal;
                calPop.Placement = PlacementMode.Top;
                calPop.IsOpen = true;
            }
        }

        private void BtnClick_Switch(object sender, RoutedEventArgs e)
        {
            var rtnCode = EErrorCode.SUCCESS;
            var pbBox = MsgBoxHelper.PendingBox(sender);
            // EnableCalibration runs on the UI thread here, so the pending box closes only after
            // it returns.
            rtnCode = _viewModel.EnableCalibration();
            pbBox.Close();

            if (rtnCode == EErrorCode.SUCCESS)
            {
                var tids = new List<long> { _viewModel.TaskId };
                var proc = EProcessType.INIT_MODULE;
                var proWin = new ProcessWindow();
                var vm = new ProgressDialogVm(tids, proc, _viewModel.TaskProcess);
                proWin.DataContext = vm;
                proWin.Owner = Window.GetWindow(this);
                proWin.ShowDialog();
                return;
            }

            MsgBoxHelper.WarningBox(sender, rtnCode);
        }
    }
}
