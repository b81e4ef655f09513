/*
 * Collects the old, new and confirmation passwords for ChangePwdVm, which the showOld flag
 * configures. The window closes with a true result only when PwdCheck returns Success; otherwise
 * the error code is shown and the window stays open.
 */
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 修改密码（showOld：需要输入旧密码）
    /// </summary>
    public partial class ChangePwdWindow : WindowX
    {
        private ChangePwdVm _viewModel;

        public ChangePwdWindow(bool showOld)
        {
            InitializeComponent();

            _viewModel = new ChangePwdVm(showOld);
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so any change copies all three boxes into the view
        /// model.
        /// </summary>
        private void PwdBox_Changed(object sender, RoutedEventArgs e)
        {
            _viewModel.OldPwd = pbOld.Password;
            _viewModel.NewPwd = pbNew.Password;
            _viewModel.ConfirmPwd = pbConfirm.Password;
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            var rst = _viewModel.PwdCheck();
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
