/*
 * Takes a device address, logs in through EditIpVm and closes with a true result once EditIp
 * succeeds. The address is checked before the pending login, so only a valid one reaches it.
 */
using System.Windows;
using System.Windows.Input;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 设备IP输入窗口：登录设备，成功后返回连接
    /// </summary>
    public partial class EditIpWindow : WindowX
    {
        private EditIpVm _viewModel;

        public EditIpWindow(int openType)
        {
            InitializeComponent();

            _viewModel = new EditIpVm(openType);
            this.DataContext = _viewModel;
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            // ValidateAddress updates IsAdressValid, so it must run before the check. An invalid
            // address is reported with the MagerIpIsEmpty code whatever the reason.
            _viewModel.ConnectIp.ValidateAddress();
            if (!_viewModel.ConnectIp.IsAdressValid)
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.MagerIpIsEmpty);
                return;
            }

            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.EditIp();
            }, EPendingCode.Loading);

            // A failed login shows its code and keeps the window open.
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

        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The key filtering for the numeric boxes lives in InputHelper.
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }
    }
}
