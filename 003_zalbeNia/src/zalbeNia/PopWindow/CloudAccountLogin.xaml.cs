/*
 * Logs in to a cloud or remote-assist account through CloudAccountLoginVm and closes with a true
 * result on success.
 */
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 云端/远程协助账号登录
    /// </summary>
    public partial class CloudAccountLogin : WindowX
    {
        private CloudAccountLoginVm _viewModel;

        public CloudAccountLogin()
        {
            InitializeComponent();

            _viewModel = new CloudAccountLoginVm();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change is copied into the view model by
        /// hand.
        /// </summary>
        private void PwdBox_Changed(object sender, RoutedEventArgs e)
        {
            _viewModel.Pwd = pbPwd.Password;
        }

        private void BtnClick_Login(object sender, RoutedEventArgs e)
        {
            // An empty name or password is rejected before any pending box or request.
            if (string.IsNullOrEmpty(_viewModel.Name) || string.IsNullOrEmpty(_viewModel.Pwd))
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.CzErr_InputIsNull);
                return;
            }

            // The login type is 2 when rbAssist is checked, and 1 otherwise, including when its
            // IsChecked is null.
            byte loginType = rbAssist.IsChecked == true ? (byte)2 : (byte)1;
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.AccountLogin(loginType);
            }, EPendingCode.Loading);

            // On failure the error is shown and the window stays open for another try.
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
