/*
 * Profile dialog for the logged-in user. LoginType 2 marks an engineer login, which uses the
 * TechniqueUser record and can fetch fresh details and change the password; other logins show the
 * CloudUser record. The constructor shows the cached user at once, and FetchData then refreshes an
 * engineer's name and avatar from the server and shows them again.
 */
using System;
using System.Text;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 个人设置：当前登录用户（云端用户 / 远程协助工程师）
    /// </summary>
    public class UserProfileVm : ViewModelBase
    {
        private string _account;
        private string _userName;

        public string Title { get; set; }

        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                OnPropertyChanged("Account");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 工程师登录（可修改密码）
        /// </summary>
        public bool IsEngineer { get; private set; }

        public UserProfileVm()
        {
            Title = ResourceHelper.GetString("Key_个人设置");
            // The login type is read once, here, so a later change of login does not update
            // IsEngineer on this instance.
            IsEngineer = MainHttpMethod.Instance.LoginType == 2;
            ShowUser();
        }

        /// <summary>
        /// 读取工程师信息
        /// </summary>
        public EErrorCode FetchData()
        {
            // Non-engineer logins have nothing to fetch and report Success.
            if (!IsEngineer)
            {
                return EErrorCode.Success;
            }
            try
            {
                var task = MainHttpMethod.Instance.GetEngineerInfo();
                task.Wait();
                var res = task.Result;
                if (res.ErrorCode != (int)EErrorCode.Success)
                {
                    return (EErrorCode)res.ErrorCode;
                }
                // A reply without a user leaves the cached record and the shown values unchanged.
                var user = res.Data?.User;
                if (user != null)
                {
                    // The shared TechniqueUser record is updated, so other code reading it through
                    // MainHttpMethod.Instance also sees the new name and avatar. ShowUser then
                    // copies the values to the bound properties.
                    MainHttpMethod.Instance.TechniqueUser.UserName = user.UserName;
                    MainHttpMethod.Instance.TechniqueUser.UserImage = user.Avatar;
                    ShowUser();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<UserProfile.FetchData>", ex);
                return EErrorCode.Exception;
            }
            return EErrorCode.Success;
        }

        /// <summary>
        /// 修改工程师密码
        /// </summary>
        public EErrorCode ChangePassword(string oldPwd, string newPwd)
        {
            try
            {
                var user = MainHttpMethod.Instance.TechniqueUser;
                var param = new EditEngineerParam();
                param.UserId = user.UserId;
                param.UserName = user.UserName;
                // Both passwords are sent as Base64 of their UTF-8 bytes; for example, "abc"
                // becomes "YWJj". A null password throws inside the try, and the method returns
                // Exception.
                param.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(newPwd));
                param.OldPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(oldPwd));
                var task = MainHttpMethod.Instance.EditEngineerInfo(param);
                task.Wait();
                return (EErrorCode)task.Result.ErrorCode;
            }
            catch (Exception ex)
            {
                LogHelper.Error("<UserProfile.ChangePassword>", ex);
                return EErrorCode.Exception;
            }
        }

        private void ShowUser()
        {
            // Account and UserName come from whichever user record matches the login type.
            var user = IsEngineer ? MainHttpMethod.Instance.TechniqueUser : MainHttpMethod.Instance.CloudUser;
            Account = user.Account;
            UserName = user.UserName;
        }
    }
}
