/*
 * Creates a new local project for a device address after a trial login shows that the device
 * accepts it. SaveProject first validates the typed address and name, then logs in through
 * MainHttpMethod.Instance. It then copies the screen layout, preview and template of the first
 * project returned by ProjectBLL.GetLocalProjectList into a new project under the given name and
 * address.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using zalbeNia;
using zalbeNia.Common;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace zalbeNia.ViewModel
{
    public class NewProjectVm : ViewModelBase
    {
        #region IBs
        private string _projectName;
        public string ProjectName
        {
            get => _projectName;
            set
            {
                _projectName = value;
                OnPropertyChanged(nameof(ProjectName));
            }
        }

        private IPBoxVM _connectIp;
        public IPBoxVM ConnectIp
        {
            get => _connectIp;
            set
            {
                _connectIp = value;
                OnPropertyChanged(nameof(ConnectIp));
            }
        }
        private bool _inEdit;
        public bool InEdit
        {
            get => _inEdit;
            set
            {
                _inEdit = value;
                OnPropertyChanged(nameof(InEdit));
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        #endregion

        public NewProjectVm()
        {
            this.Title = ResourceHelper.GetString("Key_新建项目");
            // Nothing in this class changes InEdit after this.
            this.InEdit = false;
            this.ConnectIp = new IPBoxVM();
        }

        public EErrorCode SaveProject()
        {
            EErrorCode result = EErrorCode.SUCCESS;
            string ip = ConnectIp.AddressText;

            if (ip == "0.0.0.0" || string.IsNullOrWhiteSpace(ProjectName))
            {
                return EErrorCode.FAILED_LOGIN_INPUT_INVALID;
            }

            try
            {
                CzConnectInfo connect = new CzConnectInfo(0x01);
                connect.SetConnection(ip, 0);
                //试探性登录
                Task<JalnoRoLoginResult> loginTask = MainHttpMethod.Instance.AccountLogin(connect.BaseUrl, connect.Account, MainHttpMethod.Instance.CloudUser.UserName, connect.Password);
                // Wait blocks until the login finishes; a faulted task throws here and lands in
                // the catch below, while a non-success code is returned unchanged and no project
                // is saved.
                loginTask.Wait();
                result = (EErrorCode)loginTask.Result.ErrorCode;
                if (result != EErrorCode.SUCCESS)
                {
                    return result;
                }
                ProjectBLL bll = new ProjectBLL();
                //获取本地最近的工程
                bll.GetLocalProjectList(out List<JalnoRoProject> projectList);
                // The new project is built from an existing one, so with no local projects nothing
                // is saved and FAILED_NO_DATA is returned; otherwise element 0 is the one copied.
                if (projectList.Count == 0)
                {
                    return EErrorCode.FAILED_NO_DATA;
                }
                JalnoRoProject projItem = projectList[0];

                // ModuleType comes from the deserialized screen JSON's TileConfig, while the JSON
                // string itself is copied unchanged into the new project.
                JalnoRoJsonModel sJsonModel = SerializerHelper.DeserializeToObject<JalnoRoJsonModel>(projItem.ScreenJson);
                JalnoRoProject item = new JalnoRoProject();
                item.ProjectName = ProjectName;
                item.DeviceIp = ip;
                item.ScreenJson = projItem.ScreenJson;
                item.PreviewData = projItem.PreviewData;
                item.TemplateId = projItem.TemplateId;
                item.TemplateName = projItem.TemplateName;
                item.ModuleType = sJsonModel.TileConfig.ScreenType;
                result = bll.AddProject(item);
            }
            catch (Exception ex)
            {
                // Any exception from the connection setup, login, project lookup, deserialization
                // or save is logged and reported as FAILED_WORKPLACE_ERROR.
                LogHelper.Error(ex);
                result = EErrorCode.FAILED_WORKPLACE_ERROR;
            }
            return result;
        }
    }
}
