/*
 * Backs an engineer-account management screen: it loads the engineer list from the HTTP service,
 * splits it into an administrator list and an ordinary-user list filtered by search text, and
 * holds one editable account in EditUser. GetUserList must run before RefreshUserList, because the
 * split reads only the cached userList that GetUserList replaces, and setting SearchText re-runs
 * the split. AddUser, AddAdmin, SelectUser and SelectAdmin set EditUser and the role flags, and
 * the IsEditable value they leave decides whether SaveUser sends an edit or an add request. Every
 * service call blocks on its task, and failures come back as an EErrorCode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using jalnoRo.ScreenModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;

using System;

namespace zalbeNia.ViewModel
{
    public class EngineerManageVm : ViewModelBase
    {
        bool _isAdmin;
        string _keyWord;

        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            set
            {
                _isAdmin = value;
                OnPropertyChanged("IsAdmin");
            }
        }
        /// <summary>
        /// Changing the text refilters both lists at once from the cached userList; assigning the
        /// same text again does nothing.
        /// </summary>
        public string SearchText
        {
            get { return _keyWord; }
            set
            {
                if (_keyWord != value)
                {
                    _keyWord = value;
                    RefreshUserList();
                    OnPropertyChanged("SearchText");
                }
            }
        }

        bool _inEdit;
        /// <summary>
        /// Also raises a change for InView, because InView is computed as the negation of this flag
        /// and has no setter of its own.
        /// </summary>
        public bool InEdit
        {
            get { return _inEdit; }
            set
            {
                _inEdit = value;
                OnPropertyChanged("InEdit");
                OnPropertyChanged("InView");
            }
        }
        public bool InView
        {
            get { return !_inEdit; }
        }

        bool _isEditable;
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        bool _isSupAdminRole;
        public bool IsSupAdminRole
        {
            get { return _isSupAdminRole; }
            set
            {
                _isSupAdminRole = value;
                OnPropertyChanged("IsSupAdminRole");
            }
        }
        /// <summary>
        /// Has no change notification; the constructor sets it once from the logged-in account.
        /// </summary>
        public bool IsSupAdmin { get; set; }

        bool _isNormarlRole;
        public bool IsNormalRole
        {
            get { return _isNormarlRole; }
            set
            {
                _isNormarlRole = value;
                OnPropertyChanged("IsNormalRole");
            }
        }

        bool _ckRemind;

        public bool CkRemind
        {
            get { return _ckRemind; }
            set
            {
                _ckRemind = value;
                OnPropertyChanged("CkRemind");
            }
        }

        CzEnginUserDto _editUser;
        public CzEnginUserDto EditUser
        {
            get { return _editUser; }
            set
            {
                _editUser = value;
                OnPropertyChanged("EditUser");
            }
        }

        ObservableCollection<CzRamsUserDto> _adminList;
        public ObservableCollection<CzRamsUserDto> AdminList
        {
            get { return _adminList; }
            set
            {
                _adminList = value;
                OnPropertyChanged("AdminList");
            }
        }

        ObservableCollection<CzRamsUserDto> _userList;
        public ObservableCollection<CzRamsUserDto> UserList
        {
            get { return _userList; }
            set
            {
                _userList = value;
                OnPropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Unfiltered result of the last successful GetUserList. RefreshUserList fills AdminList
        /// and UserList from it, so both stay empty until GetUserList has run.
        /// </summary>
        List<CzRamsUserDto> userList;
        public EngineerManageVm()
        {
            _ckRemind = true;
            AdminList = new ObservableCollection<CzRamsUserDto>();
            UserList = new ObservableCollection<CzRamsUserDto>();
            EditUser = new CzEnginUserDto((byte)EUserRole.NormalRole);

            // Edit mode is switched on only when the current user's page permits contain 5;
            // otherwise InEdit stays false and InView true.
            if (MainHttpMethod.Instance.TechniqueUser.PagePermits.Any(t => t == 5))
            {
                InEdit = true;
            }

            // Lower-casing the account first means "Admin" or "ADMIN" also set IsSupAdmin.
            IsSupAdmin = MainHttpMethod.Instance.TechniqueUser.Account.ToLower() == "admin";
            IsAdmin = MainHttpMethod.Instance.TechniqueUser.RoleId == (int)EUserRole.AdminRole;

            userList = new List<CzRamsUserDto>();
        }

        public void GetUserList()
        {
            var rtTask = MainHttpMethod.Instance.GetEngineerList();
            // Blocks the calling thread until the request finishes. On a non-none error code
            // userList keeps its previous contents, so a later refresh shows the old list.
            rtTask.Wait();
            var getRt = rtTask.Result;
            if (getRt.ErrorCode == (int)EErrorCode.none)
            {
                userList = getRt.Data.Records;
                
            }
        }

        public void RefreshUserList()
        {
            // Both lists are rebuilt from scratch, so an index passed later to SelectUser,
            // SelectAdmin or RestoreUser refers to the rebuilt, filtered order.
            UserList.Clear();
            AdminList.Clear();
            foreach (var user in userList)
            {
                // Users whose UserRole equals AdminRole go to AdminList; every other role value
                // goes to UserList.
                if (user.UserRole == (int)EUserRole.AdminRole)
                {
                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        // Case-insensitive substring match on UserName: with SearchText "li", a
                        // user named "Li Wei" matches. A null or empty SearchText keeps every
                        // user.
                        if (user.UserName.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            AdminList.Add(user);
                        }
                    }
                    else
                    {
                        AdminList.Add(user);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        if (user.UserName.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            UserList.Add(user);
                        }
                    }
                    else
                    {
                        UserList.Add(user);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a blank normal-role account; leaving IsEditable false makes the next SaveUser
        /// send an add request.
        /// </summary>
        public void AddUser()
        {
            EditUser = new CzEnginUserDto((byte)EUserRole.NormalRole);
            IsNormalRole = true;
            IsEditable = false;
            IsSupAdminRole = false;
        }
        public void AddAdmin()
        {
            EditUser = new CzEnginUserDto((byte)EUserRole.AdminRole);
            IsNormalRole = false;
            IsEditable = false;
            IsSupAdminRole = false;
        }



        /// <summary>
        /// The index refers to the filtered UserList, not the cached userList. A negative index
        /// leaves EditUser and the flags unchanged.
        /// </summary>
        public void SelectUser(int index)
        {
            if (index >= 0)
            {
                EditUser = new CzEnginUserDto(UserList[index]);
                IsNormalRole = true;
                IsEditable = true;
                IsSupAdminRole = false;
            }
        }

        public void SelectAdmin(int index)
        {
            if (index >= 0)
            {
                EditUser = new CzEnginUserDto(AdminList[index]);
                IsNormalRole = false;
                IsEditable = true;
                // True only when the selected admin's Account, lower-cased, is "admin"; a null
                // Account gives false through the null-conditional.
                IsSupAdminRole = (AdminList[index].Account?.ToLower() == "admin");
            }
        }
        /// <summary>
        /// Rebuilds EditUser from the row at index, picking UserList or AdminList by the
        /// IsNormalRole flag set at selection. A negative index resets to a blank normal-role
        /// account in add mode.
        /// </summary>
        public void RestoreUser(int index)
        {
            if (index >= 0)
            {
                if (IsNormalRole == true)
                {
                    EditUser = new CzEnginUserDto(UserList[index]);
                }
                else
                {
                    EditUser = new CzEnginUserDto(AdminList[index]);
                }
            }

            else
            {
                EditUser = new CzEnginUserDto((byte)EUserRole.NormalRole);
                IsNormalRole = true;
                IsEditable = false;
            }
        }


        public EErrorCode SaveUser()
        {
            EErrorCode result = (EErrorCode)EErrorCode.none;

            // Account, Name and Title must all be non-empty; otherwise noUserEngineer is returned
            // before any request is sent.
            if (EditUser == null || string.IsNullOrEmpty(EditUser.Account) || string.IsNullOrEmpty(EditUser.Name) || string.IsNullOrEmpty(EditUser.Title))
            {
                result = EErrorCode.noUserEngineer;
                return result;
            }

            try
            {
                // IsEditable is true after SelectUser or SelectAdmin, so an existing account is
                // edited; it is false after AddUser or AddAdmin, so a new account is added.
                if (IsEditable)//编辑
                {
                    var editParam = EditUser.GetEditUserParam();
                    // An empty Social value in the built parameters stops the save with
                    // emptyTelephone and sends nothing.
                    if (string.IsNullOrEmpty(editParam.Social))
                    {
                      result = (EErrorCode)EErrorCode.emptyTelephone;
                      return result;
                    }
                    editParam.FromManage = true;
                    var rtTask = MainHttpMethod.Instance.EditEngineerInfo(editParam);
                    rtTask.Wait();
                    var editRt = rtTask.Result;
                    // The server's error code is cast directly to EErrorCode; a none code leaves
                    // result as none.
                    if (editRt.ErrorCode != (int)EErrorCode.none)
                    {
                        result = (EErrorCode)editRt.ErrorCode;                     
                    }
                }
                else//添加
                {
                    var addParam = EditUser.GetAddUserParam();
                    if (string.IsNullOrEmpty(addParam.Social))
                    {
                        result = (EErrorCode)EErrorCode.emptyTelephone;
                        return result;
                    }

                    var rtTask = MainHttpMethod.Instance.AddEngineerInfo(addParam);
                    rtTask.Wait();
                    var addRt = rtTask.Result;
                    if (addRt.ErrorCode != (int)EErrorCode.none)
                    {
                        result = (EErrorCode)addRt.ErrorCode;

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building parameters or waiting on the request is logged and
                // returned as modbus, so callers receive a code instead of an exception.
                result = EErrorCode.modbus;
                LogHelper.Error("保存用户信息失败", ex);
            }

            return result;
        }

        /// <summary>
        /// Sends the current EditUser through the same edit endpoint as SaveUser, with FromManage
        /// true and Enable set to 3. No field checks run first; the result is the server's code, or
        /// modbus if an exception is thrown.
        /// </summary>
        public EErrorCode DelUser()
        {
            EErrorCode result = (EErrorCode)EErrorCode.none;

            try
            {
                var delParam = EditUser.GetEditUserParam();
                delParam.FromManage = true;
                delParam.Enable = 3;
                var rtTask = MainHttpMethod.Instance.EditEngineerInfo(delParam);
                rtTask.Wait();
                var delRt = rtTask.Result;
                if (delRt.ErrorCode != (int)EErrorCode.none)
                {
                    result = (EErrorCode)delRt.ErrorCode;

                    
                }
            }
            catch (Exception ex)
            {
                result = EErrorCode.modbus;
                LogHelper.Error("删除用户信息失败", ex);
            }

            return result;
        }
    }
}
