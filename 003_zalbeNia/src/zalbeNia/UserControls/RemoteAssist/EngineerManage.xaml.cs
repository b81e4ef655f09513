/*
 * Code-behind for a WPF page that edits engineer accounts shown in two lists, lstSupUser and
 * lstUser, bound to an EngineerManageVm set as DataContext. A BackgroundWorker fetches the user
 * list off the UI thread and then refreshes the bound data. It runs once at construction and again
 * after each successful save or delete. Selecting in one list clears the other and loads that
 * entry into the edit form. Add, Clear, Save and Delete buttons forward to the view model, and
 * Save first validates the form's text boxes. The password button opens a dialog and either stores
 * the new password on an unsaved user or sends it straight to the server.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using zalbeNia.PopWindow;
using zalbeNia.ViewModel.ControlVM;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System.Windows.Input;

namespace zalbeNia.UserControls.RemoteAssist
{
    public partial class EngineerManage : MenuPageControl
    {
        /// <summary>
        /// Created once per control and also used as DataContext, so the XAML bindings and these
        /// handlers work on the same instance.
        /// </summary>
        private EngineerManageVm _viewModel;
        /// <summary>
        /// One worker handles both the first load and every later reload. RunWorkerAsync throws
        /// InvalidOperationException while a run is in progress, which is why each rerun first
        /// checks IsBusy.
        /// </summary>
        private BackgroundWorker _initQueryBgWorker;

        public EngineerManage()
        {
            InitializeComponent();
            _viewModel = new EngineerManageVm();
            this.DataContext = _viewModel;
            // The first query starts as soon as the control is built, before it is necessarily
            // shown.
            InitWorker();
        }

        /// <summary>
        /// Returns success without reloading anything. The list is reloaded only through
        /// _initQueryBgWorker.
        /// </summary>
        public override EErrorCode RefreshData()
        {
            return EErrorCode.NotError;
        }

        #region 初始化方法

        public void InitWorker()
        {
            _initQueryBgWorker = new BackgroundWorker();
            _initQueryBgWorker.WorkerReportsProgress = false;
            _initQueryBgWorker.WorkerSupportsCancellation = true;
            _initQueryBgWorker.DoWork += BgWorker_DoWork;
            _initQueryBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // Started from the UI thread, so RunWorkerCompleted is raised back on that thread
            // through its synchronization context.
            _initQueryBgWorker.RunWorkerAsync();
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so this step only fetches data. Pushing it into bound
            // properties waits for the completed handler.
            _viewModel.GetUserList();
        }

        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after GetUserList returns, so it can update data the XAML is
            // bound to.
            _viewModel.RefreshUserList();
        }

        #endregion

        private void ListView_SupChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the other list's SelectedIndex to -1 raises that list's SelectionChanged.
            // The >= 0 guard there makes that second call do nothing, so the two handlers never
            // bounce back and forth.
            if (lstSupUser.SelectedIndex >= 0)
            {
                lstUser.SelectedIndex = -1;
                _viewModel.SelectAdmin(lstSupUser.SelectedIndex);
            }
        }

        private void ListView_UserChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstUser.SelectedIndex >= 0)
            {
                lstSupUser.SelectedIndex = -1;
                _viewModel.SelectUser(lstUser.SelectedIndex);
            }
        }

        private void btnClick_AddSupUser(object sender, RoutedEventArgs e)
        {
            // Both lists are cleared first so no row looks selected while a new entry is edited.
            // The guarded selection handlers ignore the resulting -1 changes.
            lstUser.SelectedIndex = -1;
            lstSupUser.SelectedIndex = -1;
            _viewModel.AddAdmin();
        }

        private void btnClick_AddUser(object sender, RoutedEventArgs e)
        {
            lstUser.SelectedIndex = -1;
            lstSupUser.SelectedIndex = -1;
            _viewModel.AddUser();
        }

        private void btnClick_Clear(object sender, RoutedEventArgs e)
        {
            // lstUser wins if both lists have a selection. For example, a row at index 2 in
            // lstUser gives RestoreUser(2). With nothing selected, -1 is passed. The index alone
            // does not say which list it came from.
            var index = -1;
            if (lstUser.SelectedIndex >= 0)
            {
                index = lstUser.SelectedIndex;
            }
            else if (lstSupUser.SelectedIndex >= 0)
            {
                index = lstSupUser.SelectedIndex;
            }

            _viewModel.RestoreUser(index);
        }

        private void btnClick_Save(object sender, RoutedEventArgs e)
        {
            // A true result means at least one field failed. An empty message falls back to the
            // generic required-input warning.
            if (FormDataCheckError(out var errorMsg))
            {
                if (string.IsNullOrEmpty(errorMsg))
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.INPUT_REQIRED);
                }
                else
                {
                    MsgBoxHelper.WarningBox(sender, errorMsg);
                }

                return;
            }


            // Reached only when every checked binding is valid. A non-success code is shown and
            // the list is not reloaded.
            var errCode = _viewModel.SaveUser();
            if (errCode != EErrorCode.NotError)
            {
                MsgBoxHelper.WarningBox(sender, errCode);
                return;
            }

            // If a load is already running, no second one is queued. The running load supplies the
            // refreshed list.
            if (!_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.RunWorkerAsync();
            }

            MsgBoxHelper.InfoBox(sender, EMessageCode.OPERATED_SUCCESSFULLY);
        }

        /// <summary>
        /// Calling UpdateSource pushes each box's text to its bound property, which runs that
        /// binding's validation rules. The first error for each box is then collected. Optional
        /// contact fields are checked only when their flag is set or, for both mail boxes and
        /// phone, when text is present. Otherwise their stale errors are cleared so an unchecked
        /// field cannot keep a red border. Returns true if anything failed, with one message line
        /// per failure.
        /// </summary>
        private bool FormDataCheckError(out string errorMsg)
        {
            errorMsg = string.Empty;
            var flag = false;
            var sb = new StringBuilder();
            // The notice mail box is checked for format only. Unlike the contact boxes below, it
            // has no 30-character limit.
            if (_viewModel.EditUser.MailNotice || !string.IsNullOrEmpty(tbNoMail.Text))
            {
                tbNoMail.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(tbNoMail))
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_邮箱")}] {Validation.GetErrors(tbNoMail).First().ErrorContent.ToString()}");
                }
            }
            else
            {
                Validation.ClearInvalid(tbNoMail.GetBindingExpression(TextBox.TextProperty));
            }

            if (_viewModel.EditUser.CheckEmail || !string.IsNullOrEmpty(tbScMail.Text))
            {
                tbScMail.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(tbScMail))
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_邮箱")}] {Validation.GetErrors(tbScMail).First().ErrorContent.ToString()}");
                }

                // The length check is separate from binding validation, so one field can add two
                // lines. A 31-character address with a bad format gives both the format error and
                // the length error.
                if (tbScMail.Text.Length > 30)
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_邮箱")}] {ResourceHelper.GetString("Key_长度超出限制")}");
                }
            }
            else
            {
                Validation.ClearInvalid(tbScMail.GetBindingExpression(TextBox.TextProperty));
            }

            // Facebook and WhatsApp are validated only when their flag is set. Text typed into
            // them alone does not trigger a check.
            if (_viewModel.EditUser.CheckFb)
            {
                tbScFb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(tbScFb))
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_FaceBook")}] {Validation.GetErrors(tbScFb).First().ErrorContent.ToString()}");
                }

                if (tbScFb.Text.Length > 30)
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_FaceBook")}] {ResourceHelper.GetString("Key_长度超出限制")}");
                }
            }
            else
            {
                Validation.ClearInvalid(tbScFb.GetBindingExpression(TextBox.TextProperty));
            }

            if (_viewModel.EditUser.CheckWhats)
            {
                tbScWhat.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(tbScWhat))
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_WhatsApp")}] {Validation.GetErrors(tbScWhat).First().ErrorContent.ToString()}");
                }

                if (tbScWhat.Text.Length > 30)
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_WhatsApp")}] {ResourceHelper.GetString("Key_长度超出限制")}");
                }
            }
            else
            {
                Validation.ClearInvalid(tbScWhat.GetBindingExpression(TextBox.TextProperty));
            }

            if (_viewModel.EditUser.CheckTele || !string.IsNullOrEmpty(tbScPhone.Text))
            {
                tbScPhone.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                if (Validation.GetHasError(tbScPhone))
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_手机")}] {Validation.GetErrors(tbScPhone).First().ErrorContent.ToString()}");
                }

                if (tbScPhone.Text.Length > 30)
                {
                    flag = true;
                    sb.AppendLine($"[{ResourceHelper.GetString("Key_手机")}] {ResourceHelper.GetString("Key_长度超出限制")}");
                }
            }
            else
            {
                Validation.ClearInvalid(tbScPhone.GetBindingExpression(TextBox.TextProperty));
            }



            // The four main fields are always pushed, so their errors show even if the user never
            // touched them.
            tbAcc.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbExp.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbTitle.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            //验证失败
            if (Validation.GetHasError(tbAcc))
            {
                flag = true;
                sb.AppendLine($"[{ResourceHelper.GetString("Key_用户名")}] {Validation.GetErrors(tbAcc).First().ErrorContent.ToString()}");
            }
            if (Validation.GetHasError(tbName))
            {
                flag = true;
                sb.AppendLine($"[{ResourceHelper.GetString("Key_名称")}] {Validation.GetErrors(tbName).First().ErrorContent.ToString()}");
            }
            if (Validation.GetHasError(tbExp))
            {
                flag = true;
                sb.AppendLine($"[{ResourceHelper.GetString("Key_年限")}] {Validation.GetErrors(tbExp).First().ErrorContent.ToString()}");
            }
            if (Validation.GetHasError(tbTitle))
            {
                flag = true;
                sb.AppendLine($"[{ResourceHelper.GetString("Key_职位")}] {Validation.GetErrors(tbTitle).First().ErrorContent.ToString()}");
            }

            // Every failure that sets flag also appends a line, so errorMsg is non-empty whenever
            // true is returned.
            errorMsg = sb.ToString();
            return flag;
        }

        private void btnClick_Del(object sender, RoutedEventArgs e)
        {
            // The confirmation is owned by the page's window. Anything other than OK cancels
            // before the view model is called.
            var confirmRes = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.ARE_U_SURE);
            if (confirmRes != MessageBoxResult.OK)
            {
                return;
            }

            var errCode = _viewModel.DelUser();
            if (errCode != EErrorCode.NotError)
            {
                MsgBoxHelper.WarningBox(sender, errCode);
                return;
            }

            // This reload follows the same IsBusy rule as after saving.
            if (!_initQueryBgWorker.IsBusy)
            {
                _initQueryBgWorker.RunWorkerAsync();
            }

            MsgBoxHelper.InfoBox(sender, EMessageCode.OPERATED_SUCCESSFULLY);
        }

        private void btnClick_Password(object sender, RoutedEventArgs e)
        {
            var wind = new ChangePwdWindow(true);
            wind.Owner = Window.GetWindow(this);
            var res = wind.ShowDialog();
            if (res == true)
            {
                var info = wind.DataContext as ChangePwdVm;
                // GetDtoData supplies the UserId and UserName of the entry currently being edited.
                var updateUser = _viewModel.EditUser.GetDtoData();
                // An empty UserId marks an entry with no server id yet. The passwords are only
                // stored on the edit model, and no request is made.
                if (string.IsNullOrEmpty(updateUser.UserId))
                {
                    _viewModel.EditUser.SetPassword(info.OldPwd, info.NewPwd);
                    return;
                }
               
                var param = new EditEngineerParam();
                param.UserId = updateUser.UserId;
                param.UserName = updateUser.UserName;
                // Both passwords are sent as Base64 of their UTF-8 bytes, so "abc" becomes "YWJj".
                param.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(info.NewPwd));
                param.OldPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(info.OldPwd));
                var task = MainHttpMethod.Instance.EditEngineerInfo(param);
                // Wait blocks the UI thread until the HTTP call finishes, and the page stays
                // unresponsive during the request.
                task.Wait();
                var rt = task.Result;
                // The server's numeric ErrorCode is cast straight to EErrorCode, so codes the enum
                // does not define pass through as bare numbers.
                var prt = (EErrorCode)rt.ErrorCode;
                if (prt == EErrorCode.NotError)
                {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.OPERATED_SUCCESSFULLY);
                    return;
                }
                MsgBoxHelper.WarningBox(sender, prt);
            }
        }

        private void NumberHand(object sender, KeyEventArgs e)
        {
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }
    }
}
