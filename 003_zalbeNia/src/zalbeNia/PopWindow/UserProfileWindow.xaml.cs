/*
 * Shows the profile held by UserProfileVm, fetched once the window content has rendered, and
 * changes the password with the old and new values entered in a ChangePwdWindow.
 */
using System;
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 个人设置
    /// </summary>
    public partial class UserProfileWindow : WindowX
    {
        private UserProfileVm _viewModel;

        public UserProfileWindow()
        {
            InitializeComponent();

            _viewModel = new UserProfileVm();
            this.DataContext = _viewModel;
        }

        private void WinContentRendered(object sender, EventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(this, () =>
            {
                rst = _viewModel.FetchData();
            }, EPendingCode.Querying);
            // A failed fetch only shows a warning; the window stays open with whatever the view
            // model already holds.
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(this, rst);
            }
        }

        private void BtnClick_ChangePwd(object sender, RoutedEventArgs e)
        {
            var win = new ChangePwdWindow(true) { Owner = this };
            // Cancelling the password dialog skips the request entirely.
            if (win.ShowDialog() != true)
            {
                return;
            }
            // The passwords are read from the closed dialog's view model, which must be a
            // ChangePwdVm.
            var pwdVm = win.DataContext as ChangePwdVm;
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.ChangePassword(pwdVm.OldPwd, pwdVm.NewPwd);
            }, EPendingCode.Setting);
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            // Success is reported only after ChangePassword returns Success.
            MsgBoxHelper.InfoBox(sender, EMessageCode.OPERATED_SUCCESSFULLY);
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
