/*
 * Validates a password change entered in a dialog. The constructor sets the localized title and
 * whether the old password must be entered. PwdCheck then checks the bound fields in a fixed order
 * and returns the first failing code, or success. Nothing here sends the password anywhere.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using zalbeNia.Common;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;

namespace zalbeNia.ViewModel.ControlVM
{
    public class ChangePwdVm:ViewModelBase
    {
        /// <summary>
        /// False by default; while false, PwdCheck ignores OldPwd entirely.
        /// </summary>
        private bool _needOldPwd = false;
        private string _oldPwd;
        private string _newPwd;
        private string _confirmPwd;

        private string _title;

        public bool NeedOldPwd
        {
            get { return _needOldPwd; }
            set
            {
                _needOldPwd = value;
                OnPropertyChanged();
            }
        }

        public string OldPwd
        {
            get { return _oldPwd; }
            set
            {
                _oldPwd = value;
                OnPropertyChanged();
            }
        }
        public string NewPwd
        {
            get { return _newPwd; }
            set
            {
                _newPwd = value;
                OnPropertyChanged();
            }
        }
        public string ConfirmPwd
        {
            get { return _confirmPwd; }
            set
            {
                _confirmPwd = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        public ChangePwdVm(bool showOld)
        {
            
            Title = ResourceHelper.GetString("Key_修改密码");
            NeedOldPwd = showOld;
        }

        public EErrorCode PwdCheck()
        {
            var eCode = EErrorCode.success;
            try
            {
                // The old password is required only when the dialog shows that field.
                if(NeedOldPwd && string.IsNullOrEmpty(OldPwd))
                {
                    eCode = EErrorCode.errorNotEnoughData;
                    return eCode;
                }
                // Both new fields must be filled before any format or match check, so an empty
                // confirmation yields not-enough-data rather than a mismatch.
                if(string.IsNullOrEmpty(NewPwd) || string.IsNullOrEmpty(ConfirmPwd))
                {
                    eCode = EErrorCode.errorNotEnoughData;
                    return eCode;
                }
                // Requires 8 to 16 characters drawn only from letters, digits and the listed
                // symbols, with at least one letter and one digit. For example, "abc12345" passes,
                // "12345678" fails for lacking a letter, and an 18-character value fails on
                // length.
                var regex = new Regex("^((?=.*[A-Za-z])(?=.*\\d)[A-Za-z\\d$@$!%*?&]{8,16})$");
                if (!regex.IsMatch(NewPwd))
                {
                    eCode = EErrorCode.errorPasswordStandardIncorrect;
                    return eCode;
                }
                // The match is checked last, so a new password that breaks the pattern reports
                // that error even when the confirmation also differs.
                if (NewPwd != ConfirmPwd)
                {
                    eCode = EErrorCode.errorPasswordDifferent;
                    return eCode;
                }
            }
            catch 
            {
               eCode = EErrorCode.errorException;
            }

            return eCode;
        }
    }
}
