/*
 * Backs the login dialog: it loads a saved account and password, checks the account field's
 * validation, and sends a blocking login request whose token it keeps in Token. BaseUrl must be
 * set before UserLogin is called, because it is passed straight to the request.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;

namespace zalbeNia.ViewModel
{
    public class LoginVM : ViewModelBase
    {
        /// <summary>
        /// globle data
        /// </summary>
        public string BaseUrl { get; set; }

        public string Token { get; set; }


        #region pvt
        private string _userName;
        private string _password;
        #endregion pvt


        #region UI Property
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Name
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("Name");
            }
        }

        public string Pwd
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Pwd");
            }
        }

        private bool _remember;
        public bool Remeber
        {
            get { return _remember; }
            set
            {
                _remember = value;
                OnPropertyChanged("Remeber");
            }
        }
        #endregion UI Property


        #region Export Method
        /// <summary>
        /// Returns CzErr_InputIsNull, after showing a warning, when validation fails; otherwise
        /// returns the server's error code cast to EErrorCode. Token is set only when that code is
        /// NoError, so a failed attempt keeps any earlier token.
        /// </summary>
        public EErrorCode UserLogin()
        {
            EErrorCode errCode = EErrorCode.NoError;
            if (!CheckInput())
            {
                errCode = EErrorCode.CzErr_InputIsNull;
                MsgBoxHelper.WarningBox(WindowX, EErrorCode.CzErr_InputIsNull);
                return errCode;
            }
            Task<JalnoRoLoginResult> requestResult = MainHttpMethod.Instance.AccountLogin(BaseUrl, Name, MainHttpMethod.Instance.CloudUser.UserName, Pwd);
            // Wait blocks the calling thread until the request finishes; if the task faults, its
            // exception is raised here wrapped in an AggregateException.
            requestResult.Wait();
            JalnoRoLoginResult loginResult = requestResult.Result;
            errCode = (EErrorCode)loginResult.ErrorCode;
            if (errCode == EErrorCode.NoError)
            {
                Token = loginResult.ReturnData.Token;
            }
            return errCode;
        }

        /// <summary>
        /// Pushes the account box's text into its binding so its validation rules run now, then
        /// reports whether that box has a validation error. Returns true when WindowX is not a
        /// LoginWindow, since nothing is checked then.
        /// </summary>
        public bool CheckInput()
        {
            bool inputError = false;
            LoginWindow window = WindowX as LoginWindow;
            if (window != null)
            {
                window.tb_acc.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                inputError |= Validation.GetHasError(window.tb_acc);

            }
            return !inputError;
        }

        public void ReadLoginHistory()
        {
            Title = ResourceHelper.GetString("Key_登录");
            // Name and Pwd are filled from the stored connection info; Remeber is not changed
            // here.
            CzConnectInfo _connInfo = new CzConnectInfo((byte)1);
            Name = _connInfo.Account;
            Pwd = _connInfo.Password;
        }
        #endregion Export Method
    }
}
