/*
 * Shows the screens a rule applies to and saves the checked set through ScreenListVm. Each
 * checkbox click updates the view model's selection. OK sends the new scope and closes with a true
 * result only on success.
 */
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 规则作用的屏幕范围：查看或修改
    /// </summary>
    public partial class RemoteScreensWindow : WindowX
    {
        private ScreenListVm _viewModel;

        public RemoteScreensWindow()
        {
            InitializeComponent();

            _viewModel = new ScreenListVm();
            this.DataContext = _viewModel;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectChange();
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.ChangeScope();
            }, EPendingCode.Setting);

            // On failure the error is shown and the window stays open with the current checks.
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
