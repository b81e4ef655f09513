/*
 * Loads locally stored projects for a pick list, filters them by search text, and opens a chosen
 * project or a device layout into the shared screen manager. The constructor reads the last used
 * read address from userConfig.json in the current directory. ReadProjects fills a master list and
 * a bound collection with the same item objects, and the SearchText setter rebuilds the bound
 * collection from the master list. OpenProjectFile and ReadProjectFile both build a new screen
 * connection and call AccountLogin, blocking on the result. They hand the screen to
 * MagerScreenManage.Instance and then load a layout into it: OpenProjectFile uses the stored
 * project JSON, and ReadProjectFile uses the layout returned by the device. Each public operation
 * reports its outcome as an EErrorCode, and exceptions become SystemError.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel
{
    public class OpenProjectVm : ViewModelBase
    {
        private ProjectBLL prjBll;
        /// <summary>
        /// Holds every project loaded by ReadProjects, and FilterProject always filters from it.
        /// ProjectList is the bound subset, and both lists share the same item instances.
        /// </summary>
        private List<ProjectItemDto> allProjectList = null;
        private ObservableCollection<ProjectItemDto> _projectList;
        private string _imageData;
        private string _title;
        private ProjectItemDto _selectItem;
        private string _searchTxt;
        private string _templateName;
        private string _deviceIp;

        public OpenProjectVm()
        {
            prjBll = new ProjectBLL();
            Title = ResourceHelper.GetString("Key_打开项目");
            ProjectList = new ObservableCollection<ProjectItemDto>();
            allProjectList = new List<ProjectItemDto>();
            // File.ReadAllText throws when userConfig.json is absent, so construction itself
            // depends on that file being present in the working directory.
            var strConfig = System.IO.File.ReadAllText(Path.Combine(System.IO.Directory.GetCurrentDirectory(), "userConfig.json"), Encoding.UTF8);
            var config = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(strConfig);
            // If deserialization yields null, ReadIp stays null.
            if (config != null)
            {
                ReadIp = config.LastReadIp;
            }
        }

        public ObservableCollection<ProjectItemDto> ProjectList
        {
            get
            {
                return this._projectList;
            }
            set
            {
                this._projectList = value;
                OnPropertyChanged("ProjectList");
            }
        }

        public string ImagePath
        {
            get
            {
                return this._imageData;
            }
            set
            {
                _imageData = value;
                OnPropertyChanged("ImagePath");
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public ProjectItemDto SelectProject
        {
            get
            {
                return this._selectItem;
            }
            set
            {
                this._selectItem = value;
                OnPropertyChanged("SelectProject");
            }
        }

        public string SearchText
        {
            get
            {
                return this._searchTxt;
            }
            set
            {
                this._searchTxt = value;
                FilterProject();
                OnPropertyChanged("SearchText");
            }
        }

        public string DeviceIp
        {
            get
            {
                return this._deviceIp;
            }
            set
            {
                this._deviceIp = value;
                OnPropertyChanged("DeviceIp");
            }
        }

        public string TemplateName
        {
            get
            {
                return this._templateName;
            }
            set
            {
                this._templateName = value;
                OnPropertyChanged("TemplateName");
            }
        }

        /// <summary>
        /// Plain field with no change notification; it is set only in the constructor.
        /// </summary>
        public string ReadIp;

        /// <summary>
        /// Replaces both lists with the projects returned by GetLocalProjectList. On a failure code
        /// the lists are left as they were and the code is returned.
        /// </summary>
        public EErrorCode ReadProjects()
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                List<JalnoRoProject> prjList;
                error = prjBll.GetLocalProjectList(out prjList);
                if (error == EErrorCode.Success)
                {
                    // Both lists are cleared first so repeated calls do not duplicate entries.
                    allProjectList.Clear();
                    ProjectList.Clear();
                    foreach (var item in prjList)
                    {
                        var itemDto = new ProjectItemDto(item);
                        allProjectList.Add(itemDto);
                        ProjectList.Add(itemDto);
                    }
                    // Goes through the property setter, so FilterProject runs. With an empty
                    // search it re-adds every item and sets IsSelected to false on each; for
                    // example, 4 loaded projects are cleared and re-added unchecked.
                    SearchText = string.Empty;
                }
            }
            catch (Exception)
            {
                error = EErrorCode.SystemError;
            }
            return error;
        }

        /// <summary>
        /// Deletes every checked project one by one and stops at the first failure, returning that
        /// code. Items already deleted stay deleted. Neither list is changed here, so the caller
        /// has to reload with ReadProjects to see the result.
        /// </summary>
        public EErrorCode DeleteProject()
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                // Works on the checkbox flags (IsSelected), not on SelectProject.
                var selected = ProjectList.Where(t => t.IsSelected).ToList();
                if (selected.Count == 0)
                {
                    error = EErrorCode.NotSelectObject;
                    return error;
                }
                foreach (var item in selected)
                {
                    error = prjBll.DeleteProject(item.Id);
                    if (error != EErrorCode.Success)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                error = EErrorCode.SystemError;
            }
            return error;
        }

        /// <summary>
        /// Mirrors the current SelectProject into the detail properties. With no selection, all
        /// three are set to empty strings.
        /// </summary>
        public EErrorCode SelectChanged()
        {
            EErrorCode error = EErrorCode.Success;
            if (SelectProject != null)
            {
                try
                {
                    TemplateName = SelectProject.TemplateName;
                    DeviceIp = SelectProject.DeviceIp;
                    ImagePath = SelectProject.PrevieweData;
                }
                catch (Exception)
                {
                    error = EErrorCode.SystemError;
                }
            }
            else
            {
                TemplateName = string.Empty;
                DeviceIp = string.Empty;
                ImagePath = string.Empty;
            }
            return error;
        }

        /// <summary>
        /// Uses the device address of the highlighted project. If SelectProject is null nothing
        /// happens and Success is returned with an empty baseUrl. A missing address returns
        /// MagerIpIsEmpty before any connection is built.
        /// </summary>
        public EErrorCode OpenProjectFile(out string baseUrl, string account = null, string password = null)
        {
            EErrorCode error = EErrorCode.Success;
            baseUrl = string.Empty;
            try
            {
                if (this.SelectProject != null)
                {
                    //初始化屏幕
                    string ip = this.SelectProject.DeviceIp ?? string.Empty;
                    if (string.IsNullOrEmpty(ip))
                    {
                        return EErrorCode.MagerIpIsEmpty;
                    }

                    var screen = new JalnoRoSign();
                    var conn = screen.GetScreenConnection();
                    // Port 0 is passed here, while ReadProjectFile passes the caller's port.
                    conn.SetConnection(ip, 0);
                    // Login info is applied only when an account is given; otherwise the
                    // connection keeps whatever account and password it already holds.
                    if (!string.IsNullOrEmpty(account))
                    {
                        conn.SetLoginInfo(account, password, string.Empty);
                    }
                    // baseUrl is set before the login call, so the caller receives it even when
                    // login fails.
                    baseUrl = conn.BaseUrl;
                    var task = MainHttpMethod.Instance.AccountLogin(conn.BaseUrl, conn.Account, MainHttpMethod.Instance.CloudUser.UserName, conn.Password);
                    // Blocks the calling thread until the login request finishes.
                    task.Wait();
                    var result = task.Result;
                    if (result.ErrorCode != 0)
                    {
                        // A nonzero server code is cast directly to EErrorCode.
                        error = (EErrorCode)result.ErrorCode;
                        return error;
                    }
                    // The token is stored on the connection before the screen is handed to the
                    // manager, so later requests through that screen carry it.
                    conn.ApiToken = result.ReturnData.Token;
                    MagerScreenManage.Instance.RestLocalScreen(screen);
                    //获取项目数据初始化界面
                    JalnoRoProject mgerProject;
                    // By this point the manager already holds the new screen, so a failed project
                    // lookup or layout parse leaves the new screen registered without a layout.
                    error = prjBll.GetLocalProjectById(SelectProject.Id, out mgerProject);
                    if (error == EErrorCode.Success)
                    {
                        var scrModel = MagerScreenManage.Instance.GetCurrentSign();
                        scrModel.SetPreviewData(mgerProject.PreviewData);
                        CzScreenLayoutConfig templateModel;
                        error = MagerScreenManage.Instance.GetTileConfigFromJsonTemplate(mgerProject.ScreenJson, out templateModel);
                        if (error != EErrorCode.Success)
                        {
                            return error;
                        }
                        // Passes false here, while ReadProjectFile passes true for the device
                        // layout.
                        error = MagerScreenManage.Instance.ReadScreenStructure(templateModel, false);
                        if (error != EErrorCode.Success)
                        {
                            return error;
                        }
                    }
                }
            }
            catch (Exception)
            {
                error = EErrorCode.SystemError;
            }
            return error;
        }

        /// <summary>
        /// Rebuilds ProjectList from allProjectList by case-sensitive substring match on DeviceIp
        /// (null counts as empty) or Name. For example, the search "192.168" keeps projects whose
        /// address contains it. The collection is rebuilt unless both the result and the current
        /// list are empty. Each rebuild clears IsSelected on every item it adds.
        /// </summary>
        private void FilterProject()
        {
            List<ProjectItemDto> newProjectList = this.allProjectList;
            if (!string.IsNullOrEmpty(this.SearchText))
            {
                newProjectList = this.allProjectList.Where(t => (t.DeviceIp ?? string.Empty).Contains(SearchText) || t.Name.Contains(SearchText)).ToList();
            }
            if (newProjectList.Count != this.ProjectList.Count || newProjectList.Count > 0)
            {
                this.ProjectList.Clear();
                foreach (var item in newProjectList)
                {
                    item.IsSelected = false;
                    this.ProjectList.Add(item);
                }
            }
        }

        /// <summary>
        /// Connects to the given address and port, logs in, registers the screen, then asks the
        /// device for its layout. A nonzero login code is cast straight to EErrorCode and returned
        /// before the screen is registered.
        /// </summary>
        public EErrorCode ReadProjectFile(string requestIp, int requestPort)
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                var screen = new JalnoRoSign();
                var conn = screen.GetScreenConnection();
                conn.SetConnection(requestIp, requestPort);
                var task = MainHttpMethod.Instance.AccountLogin(conn.BaseUrl, conn.Account, MainHttpMethod.Instance.CloudUser.UserName, conn.Password);
                task.Wait();
                var result = task.Result;
                if (result.ErrorCode != 0)
                {
                    error = (EErrorCode)result.ErrorCode;
                    return error;
                }
                conn.ApiToken = result.ReturnData.Token;
                MagerScreenManage.Instance.RestLocalScreen(screen);

                // Called after RestLocalScreen, so the request is made once the new, logged-in
                // screen is registered.
                var taskLayout = MainHttpMethod.Instance.GetLayoutSetting(null);
                taskLayout.Wait();
                var resultLayout = taskLayout.Result;
                // The layout result code becomes the return value. The structure is read only on
                // Success.
                error = (EErrorCode)resultLayout.ErrorCode;
                if (error == EErrorCode.Success)
                {
                    var cfg = resultLayout.ReturnData;
                    // 加载系统布局
                    error = MagerScreenManage.Instance.ReadScreenStructure(cfg, true);
                    if (error != EErrorCode.Success)
                    {
                        return error;
                    }
                }
            }
            catch (Exception)
            {
                error = EErrorCode.SystemError;
            }
            return error;
        }
    }
}
