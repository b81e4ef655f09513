/*
 * Logs in to a device at baseUrl through LoginVM and closes with a true result on success. Before
 * binding, the view model gets the base URL, this window and the stored login history. The account
 * box is bound in code with a non-empty rule, and the password box is filled from the view model
 * by hand.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia
{
    /// <summary>
    /// 设备登录窗口（打开工程时令牌失效）
    /// </summary>
    public partial class LoginWindow : WindowX
    {
        private LoginVM _viewModel;

        public LoginWindow(string baseUrl)
        {
            InitializeComponent();

            _viewModel = new LoginVM();
            _viewModel.BaseUrl = baseUrl;
            _viewModel.WindowX = this;
            _viewModel.ReadLoginHistory();
            this.DataContext = _viewModel;

            // 账号不能为空（LoginVM.CheckInput 读取校验结果）
            var accBinding = new Binding("Name");
            accBinding.ValidationRules.Add(new NotEmptyRule());
            tb_acc.SetBinding(TextBox.TextProperty, accBinding);
            // PasswordBox cannot be bound, so the stored password is copied in here and copied
            // back on each change.
            pb_pwd.Password = _viewModel.Pwd ?? string.Empty;
        }

        private void PwdBox_Changed(object sender, RoutedEventArgs e)
        {
            _viewModel.Pwd = pb_pwd.Password;
        }

        private void BtnClick_Login(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.UserLogin();
            }, EPendingCode.Loading);

            // This code gets no message box; the account box's validation already marks the empty
            // field.
            if (rst == EErrorCode.CzErr_InputIsNull)
            {
                return;
            }
            if (rst != EErrorCode.Success)
            {
                // Any other failure shows its code and leaves the window open.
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

        private class NotEmptyRule : ValidationRule
        {
            /// <summary>
            /// Null, empty or whitespace-only text fails with the localised message; anything else
            /// passes.
            /// </summary>
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return string.IsNullOrWhiteSpace(value as string)
                    ? new ValidationResult(false, ResourceHelper.GetString("Key_不能为空"))
                    : ValidationResult.ValidResult;
            }
        }
    }
}
