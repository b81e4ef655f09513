/*
 * Holds a user account while it is created or edited in a form. State lives in three places: the
 * user record, a mutable list of page permission codes, and paired check-box and text values for
 * telephone, Facebook, WhatsApp and email contacts. One constructor starts a blank user for a
 * role; the other loads an existing user and splits its Social string into those pairs. Form
 * bindings change the state through properties. GetAddUserParam, GetEditUserParam and GetDtoData
 * turn it back into request or record objects. SetPassword must run before GetEditUserParam for
 * passwords to be sent, since both stay null otherwise.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models.HttpUtilities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzEnginUserDto : NotifyPropertyBase
    {
        /// <summary>
        /// Permission codes the user holds. The boolean permission properties test and edit this
        /// list, and GetDtoData and both parameter builders read it.
        /// </summary>
        List<int> _pagePermit;
        /// <summary>
        /// Each check flag pairs with a text field below it. A contact is sent only when its flag
        /// is set and its text is non-empty.
        /// </summary>
        bool _checkFb;
        bool _checkWhats;
        bool _checkEmail;
        bool _checkTele;
        string _tbFb;
        string _tbWhats;
        string _tbEmail;
        string _tbTele;
        /// <summary>
        /// Base64 forms of the old and new password, null until SetPassword runs.
        /// </summary>
        string _oldPwd;
        string _pwd;
        private CzRamsUserDto _userInfo;

        public CzEnginUserDto(byte userRole)
        {
            _pwd = null;
            _oldPwd = null;
            _userInfo = new CzRamsUserDto();
            _userInfo.UserRole = userRole;
            _pagePermit = new List<int>();
            // Only SuperAdmin starts with permissions, codes 1 to 5; every other role starts with
            // an empty list.
            if (userRole == (byte)Common.UserRoleType.SuperAdmin) {
                _pagePermit = new List<int>() { 1,2,3,4,5 };
            }
        }

        public CzEnginUserDto(CzRamsUserDto userData) {
            // Stores the result of SerializerHelper.Clone rather than userData itself. Permits and
            // Contact below are still read from userData.
            _userInfo = SerializerHelper.Clone<CzRamsUserDto>(userData);
            _pwd = null;
            _oldPwd = null;
            _pagePermit = new List<int>();
            if ( userData.Permits!=null)
            {
                // ToList builds a new list, so toggling permissions here does not change the
                // userData.Permits array.
                _pagePermit = userData.Permits.ToList();
            }

            if (!string.IsNullOrEmpty(userData.Contact))
            {
                _checkTele = true;
                _tbTele = userData.Contact;
            }

            // Social holds entries separated by ';', each with a channel prefix, and entries with
            // no known prefix are skipped. For example, "facebook:abc\n;email:def\n" sets CheckFb
            // with TextFb "abc" and CheckEmail with TextEmail "def".
            string[] items = _userInfo.Social.Split(';');
            foreach (string item in items)
            {
                if (item.StartsWith("email:"))
                {
                    _checkEmail = true;
                    // TrimEnd removes the trailing newline that the parameter builders add to each
                    // entry, so saved text parses back unchanged.
                    _tbEmail = item.Replace("email:", "")
                        .TrimEnd();
                }
                else if (item.StartsWith("facebook:"))
                {
                    _checkFb = true;
                    _tbFb = item.Replace("facebook:", "")
                        .TrimEnd();
                }
                else if (item.StartsWith("whatsapp:"))
                {
                    _checkWhats = true;
                    _tbWhats = item.Replace("whatsapp:", "")
                        .TrimEnd();
                }
            }
        }

        public CzRamsUserDto GetDtoData()
        {
            // Copies the current permission list into the record as an array, so the record shows
            // permission edits only after this call.
            this._userInfo.Permits = _pagePermit.ToArray();
            return this._userInfo;
        }

        public AddEngineerParam GetAddUserParam()
        {
            AddEngineerParam obj = new AddEngineerParam();
            obj.UserName = this._userInfo.UserName;
            obj.UserRole = (int)this._userInfo.UserRole;
            obj.Account = _userInfo.Account;
            obj.Title = _userInfo.Title;
            obj.NoticeFlag = this._userInfo.NoticeFlag;
            obj.Email = this._userInfo.Email;
            obj.Enable = this._userInfo.Enable;
            obj.Experience = this._userInfo.Experience;
            obj.PagePermits = _pagePermit;
            // Contact stays unset when the telephone box is unchecked or its text is empty.
            if (_checkTele && !string.IsNullOrEmpty(_tbTele))
            {
                obj.Contact = _tbTele;
            }
            // Entries are built in a fixed order, facebook then whatsapp then email, each ending
            // in a newline, and then joined with ';'. For example, Facebook "abc" and email "def"
            // give "facebook:abc\n;email:def\n". With no entries, Social is an empty string.
            List<string> list = new List<string>();
            if (_checkFb && !string.IsNullOrEmpty(_tbFb))
            {
                list.Add(string.Format("facebook:{0}\n", _tbFb));
            }
            if (_checkWhats && !string.IsNullOrEmpty(_tbWhats))
            {
                list.Add(string.Format("whatsapp:{0}\n", _tbWhats));
            }
            if (_checkEmail && !string.IsNullOrEmpty(_tbEmail))
            {
                list.Add(string.Format("email:{0}\n", _tbEmail));
            }
            obj.Social = string.Empty;
            if (list.Count > 0)
            {
                obj.Social = string.Join(";", list);
            }
            return obj;
        }

        public EditEngineerParam GetEditUserParam()
        {
            // Built the same way as the add request, plus UserId and the password pair. Account is
            // not sent, and PagePermits gets a separate list from ToList.
            EditEngineerParam obj = new EditEngineerParam();
            obj.UserName = this._userInfo.UserName;
            obj.UserId = this._userInfo.UserId;
            obj.UserRole = (int)this._userInfo.UserRole;
            obj.Title = _userInfo.Title;
            obj.NoticeFlag = this._userInfo.NoticeFlag;
            obj.Email = this._userInfo.Email;
            obj.Title = _userInfo.Title;
            // Null unless SetPassword was called on this instance.
            obj.Password = this._pwd;
            obj.OldPassword = this._oldPwd;
            obj.Experience = this._userInfo.Experience;
            obj.PagePermits = _pagePermit.ToList();
            obj.Enable = this._userInfo.Enable;
            if (_checkTele && !string.IsNullOrEmpty(_tbTele))
            {
                obj.Contact = _tbTele;
            }
            List<string> list = new List<string>();
            if (_checkFb && !string.IsNullOrEmpty(_tbFb))
            {
                list.Add(string.Format("facebook:{0}\n", _tbFb));
            }
            if (_checkWhats && !string.IsNullOrEmpty(_tbWhats))
            {
                list.Add(string.Format("whatsapp:{0}\n", _tbWhats));
            }
            if (_checkEmail && !string.IsNullOrEmpty(_tbEmail))
            {
                list.Add(string.Format("email:{0}\n", _tbEmail));
            }
            obj.Social = string.Empty;
            if (list.Count > 0)
            {
                obj.Social = string.Join(";", list);
            }
            return obj;
        }

        public void SetPassword(string oldPwd,string newPwd)
        {
            // Encodes each password as Base64 of its UTF-8 bytes, so "abc" becomes "YWJj".
            this._oldPwd = Convert.ToBase64String(Encoding.UTF8.GetBytes(oldPwd));
            this._pwd = Convert.ToBase64String(Encoding.UTF8.GetBytes(newPwd));
        }

        #region 用户信息

        public bool UserStatus
        {
            get {
                // True only when Enable is exactly 1. The setter stores 1 or 0, so any other
                // stored value reads false until it is rewritten.
                return this._userInfo.Enable == 1;
            }
            set {
                this._userInfo.Enable = (byte)(value ? 1 : 0);
                OnPropertyChanged("UserStatus");
            }
        }

        public bool MailNotice
        {
            get {
                // Same 1 or 0 mapping as UserStatus, applied to NoticeFlag.
                return this._userInfo.NoticeFlag == 1;
            }
            set
            {
                this._userInfo.NoticeFlag = (byte)(value ? 1 : 0);
                OnPropertyChanged("MailNotice");
            }
        }

        public string Account
        {
            get
            {
                return this._userInfo.Account;
            }
            set
            {
                _userInfo.Account = value;
                OnPropertyChanged("Account");
            }
        }

        public string Name
        {
            get
            {
                return this._userInfo.UserName;
            }
            set
            {
                _userInfo.UserName = value;
                OnPropertyChanged("Name");
            }
        }

        public string NoticeMail
        {
            get {
                return this._userInfo.Email;
            }
            set
            {
                _userInfo.Email = value;
                OnPropertyChanged("NoticeMail");
            }
        }

        public string Title
        {
            get
            {
                return this._userInfo.Title;
            }
            set
            {
                _userInfo.Title = value;
                OnPropertyChanged("Title");
            }
        }

        public byte Experience
        {
            get
            {
                return this._userInfo.Experience;
            }
            set {
                this._userInfo.Experience = value;
                OnPropertyChanged("Experience");
            }
        }

        public bool CheckFb
        {
            get {
                return this._checkFb;
            }
            set {
                this._checkFb = value;
                OnPropertyChanged("CheckFb");
            }
        }

        public bool CheckWhats
        {
            get {
                return this._checkWhats;
            }
            set {
                this._checkWhats = value;
                OnPropertyChanged("CheckWhats");
            }
        }

        public bool CheckEmail
        {
            get {
                return this._checkEmail;
            }
            set{
                this._checkEmail = value;
                OnPropertyChanged("CheckEmail");
            }
        }

        public bool CheckTele
        {
            get {
                return this._checkTele;
            }
            set
            {
                this._checkTele = value;
                OnPropertyChanged("CheckTele");
            }
        }

        public string TextFb
        {
            get { return this._tbFb; }
            set { _tbFb = value;
                OnPropertyChanged("TextFb");
            }
        }

        public string TextWhats
        {
            get { return this._tbWhats; }
            set
            {
                _tbWhats = value;
                OnPropertyChanged("TextWhats"); }
        }

        public string TextEmail
        {
            get { return this._tbEmail; }
            set
            {
                _tbEmail = value;
                OnPropertyChanged("TextEmail"); }
        }

        public string TextTele
        {
            get { return this._tbTele; }
            set { _tbTele = value;
                OnPropertyChanged("TextTele");
            }
        }

        #region 权限控制模块

        public bool AppointProcess
        {
            get
            {
                // Each permission flag reads true if its code appears anywhere in the list.
                // Setting true appends the code, and setting false removes one occurrence. If true
                // is set twice the code is stored twice, and a single false then leaves one copy,
                // so the flag still reads true.
                return this._pagePermit.Any(t => t == (int)Common.ScreenAuthorityType.Fault_Process);
            }
            set
            {
                if (value)
                {
                    this._pagePermit.Add((int)Common.ScreenAuthorityType.Fault_Process);
                }
                else
                {
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Fault_Process);
                }

                OnPropertyChanged("AppointProcess");
            }
        }

        public bool AppointAssign
        {
            get
            {
                return this._pagePermit.Any(t => t == (int)Common.ScreenAuthorityType.Fault_Assign);
            }
            set
            {
                if (value)
                {
                    this._pagePermit.Add((int)Common.ScreenAuthorityType.Fault_Assign);
                }
                else
                {
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Fault_Assign);
                }

                OnPropertyChanged("AppointAssign");
            }
        }

        public bool ServiceLog
        {
            get
            {
                return this._pagePermit.Any(t => t == (int)Common.ScreenAuthorityType.Log);
            }
            set
            {
                if (value)
                {
                    this._pagePermit.Add((int)Common.ScreenAuthorityType.Log);
                }
                else
                {
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Log);
                }

                OnPropertyChanged("ServiceLog");
            }
        }

        public bool EngineerView
        {
            get
            {
                return this._pagePermit.Any(t => t == (int)Common.ScreenAuthorityType.Engineer_View);
            }
            set
            {
                if (value)
                {
                    this._pagePermit.Add((int)Common.ScreenAuthorityType.Engineer_View);
                }
                else
                {
                    // Turning view off also removes the manage code and announces EngineerManage,
                    // so manage cannot remain without view. The reverse does not hold: setting
                    // EngineerManage true leaves view unchanged.
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Engineer_View);
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Engineer_Manage);
                    OnPropertyChanged("EngineerManage");
                }

                OnPropertyChanged("EngineerView");
            }
        }

        public bool EngineerManage
        {
            get
            {
                return this._pagePermit.Any(t => t == (int)Common.ScreenAuthorityType.Engineer_Manage);
            }
            set
            {
                if (value)
                {
                    this._pagePermit.Add((int)Common.ScreenAuthorityType.Engineer_Manage);
                }
                else
                {
                    this._pagePermit.Remove((int)Common.ScreenAuthorityType.Engineer_Manage);
                }

                OnPropertyChanged("EngineerManage");
            }
        }

        #endregion

        #endregion
    }
}
