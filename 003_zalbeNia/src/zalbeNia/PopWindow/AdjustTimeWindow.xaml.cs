/*
 * Dialog that loads and sets a time through AdjustTimeVm. Both loading and setting run the view
 * model call inside a wait box, then report any non-success code as a warning. A successful set
 * shows a confirmation, sets DialogResult to true and closes the window.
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
    /// 设备校时
    /// </summary>
    public partial class AdjustTimeWindow : WindowX
    {
        private AdjustTimeVm _viewModel;

        public AdjustTimeWindow()
        {
            InitializeComponent();

            _viewModel = new AdjustTimeVm();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Runs after the content is first rendered, so the window is visible before the wait box
        /// appears. The result leaves the lambda through rst.
        /// </summary>
        private void WinContentRendered(object sender, EventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(this, () =>
            {
                rst = _viewModel.FetchData();
            }, EPendingCode.Querying);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(this, rst);
            }
        }

        private void BtnClick_SyncPc(object sender, RoutedEventArgs e)
        {
            _viewModel.SyncPcTime();
        }

        private void BtnClick_Set(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SetTime();
            }, EPendingCode.Setting);

            // On failure the window stays open so the user can retry.
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            MsgBoxHelper.InfoBox(sender, EMessageCode.Info_SETTING_SUCCESS);
            // Setting DialogResult is valid only when the window was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
