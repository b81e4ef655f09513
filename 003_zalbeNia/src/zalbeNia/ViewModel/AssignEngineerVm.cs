/*
 * Lets a user search for engineers by keyword and pick one from the results. The appointment time
 * given to the constructor is kept and sent with every search. SearchEngineers blocks on the HTTP
 * call and replaces EngineerList only when the call succeeds. SelectUser then maps a list index to
 * SelectedEngineer.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;

namespace zalbeNia.ViewModel.ControlVM
{
    public class AssignEngineerVm : ViewModelBase
    {
        private string _keyword;
        private ObservableCollection<CzAssignUserDto> _engineerList;
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                _keyword = value;
                OnPropertyChanged();
            }
        }

        public string Title { get; set; }

        public ObservableCollection<CzAssignUserDto> EngineerList
        {
            get { return _engineerList; }
            set
            {
                _engineerList = value;
                OnPropertyChanged();
            }
        }

        public CzAssignUserDto SelectedEngineer { get; set; }
        /// <summary>
        /// Set once at construction; each search sends it along with Keyword.
        /// </summary>
        private string appTime { get; set; }

        public AssignEngineerVm(string appointTime)
        {
            EngineerList = new ObservableCollection<CzAssignUserDto>();
            appTime = appointTime;
            SelectedEngineer = null;
            
            Title = ResourceHelper.GetString("Key_分派");
        }

        public EErrorCode SearchEngineers()
        {
            var eCode = EErrorCode.success;
            try
            {
                var t = MainHttpMethod.Instance.GetAssignEngineerList(Keyword, appTime);
                // Wait blocks the calling thread until the request finishes; a faulted request
                // surfaces here as an exception and ends in the catch below.
                t.Wait();
                var res = t.Result;
                // A non-zero server code is cast straight to EErrorCode and returned before Clear,
                // so the previous results stay visible.
                if (res.ErrorCode != 0)
                {
                    eCode = (EErrorCode)res.ErrorCode;
                    return eCode;
                }
                var dataList = res.Data.EgineerList;
                // The collection is cleared in place rather than replaced, so bindings to the same
                // instance see the new rows.
                EngineerList.Clear();
                foreach (var item in dataList)
                {
                    EngineerList.Add(new CzAssignUserDto(item));
                }
            }
            catch (Exception ex)
            {
                eCode = EErrorCode.errorException;
                LogHelper.Error("SearchEngineers", ex);
            }

            return eCode;
        }

        public void SelectUser(int index)
        {
            // An index outside the list, such as -1 or any value on an empty list, clears the
            // selection instead of throwing.
            if(index < 0 || index >= EngineerList.Count)
            {
                SelectedEngineer = null;
                return;
            }

            SelectedEngineer = EngineerList[index];
        }
    }
}
