/*
 * Backs the template picker, which has a local tab (TabIndex 1) and a cloud tab (TabIndex 2). The
 * work is split into two steps. RefreshData fetches raw records into localTemplate and
 * cloudTemplate, and InitData converts those into the bound item collections, so fresh data needs
 * RefreshData first and then InitData with the same query bits. SaveTemplate renders a screen
 * layout to a preview image, stores it as a local template and appends it to the local list.
 * Upload and the delete operations act on the first checked item of the relevant list.
 * MakeProjectData takes the checked template from the active tab, builds a new screen with the
 * given connection, applies the template layout and stores the combined configuration in
 * MagerScreenManage.Instance.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel
{
    public class OpenTemplateVm : ViewModelBase
    {
        private ProjectBLL prjBll;
        private ObservableCollection<TemplateItemDto> _templateList;
        private ObservableCollection<TemplateItemDto> _cloudTemplateList;
        /// <summary>
        /// Raw results of the last successful RefreshData. InitData reads these, not the services.
        /// </summary>
        private List<JalnoRoTemplate> localTemplate;
        private List<CmMagerTemplateDto> cloudTemplate;
        private string _title;
        private int _tabIndex;
        /// <summary>
        /// Set once in the constructor from the cloud login state.
        /// </summary>
        private bool _hasCloud;
        private string _searchText;
        private string _searchCloudText;

        public ObservableCollection<TemplateItemDto> TemplateList
        {
            get
            {
                return this._templateList;
            }
            set
            {
                this._templateList = value;
                OnPropertyChanged("TemplateList");
            }
        }

        public ObservableCollection<TemplateItemDto> CloudTemplateList
        {
            get
            {
                return this._cloudTemplateList;
            }
            set
            {
                this._cloudTemplateList = value;
                OnPropertyChanged("CloudTemplateList");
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
                this._title = value;
                OnPropertyChanged("Title");
            }
        }

        public int TabIndex
        {
            get
            {
                return this._tabIndex;
            }
            set
            {
                this._tabIndex = value;
                OnPropertyChanged("TabIndex");
            }
        }

        public bool HasCloud
        {
            get
            {
                return this._hasCloud;
            }
            set
            {
                this._hasCloud = value;
                OnPropertyChanged("HasCloud");
            }
        }

        /// <summary>
        /// Setting this does not filter anything by itself. RefreshData passes it as the local
        /// query filter, while SearchCloudText is the cloud keyword.
        /// </summary>
        public string SearchText
        {
            get
            {
                return this._searchText;
            }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public string SearchCloudText
        {
            get
            {
                return this._searchCloudText;
            }
            set
            {
                _searchCloudText = value;
                OnPropertyChanged("SearchCloudText");
            }
        }

        public OpenTemplateVm()
        {
            this.SearchCloudText = string.Empty;
            this.SearchText = string.Empty;
            this.prjBll = new ProjectBLL();
            // Starts on the local tab, which MakeProjectData treats as value 1.
            this.TabIndex = 1;
            this.HasCloud = MainHttpMethod.Instance.CloudUser.IsLogin;
            this.Title = ResourceHelper.GetString("Key_打开模板");
            this.TemplateList = new ObservableCollection<TemplateItemDto>();
            this.CloudTemplateList = new ObservableCollection<TemplateItemDto>();
            this.localTemplate = new List<JalnoRoTemplate>();
            this.cloudTemplate = new List<CmMagerTemplateDto>();
        }

        /// <summary>
        /// queryType is a bit mask: bit 1 selects local data and bit 2 selects cloud data, so the
        /// default 3 selects both. For example, queryType 2 gives 2&amp;1 = 0, which skips local,
        /// and 2&amp;2 = 2, which queries the cloud.
        /// </summary>
        public EErrorCode RefreshData(int queryType = 3)
        {
            EErrorCode error = EErrorCode.Success;
            // 查询类型 1：查询本地数据 2：查询云端数据
            if ((queryType & 1) > 0)
            {
                // 获取本地模板
                List<JalnoRoTemplate> localList;
                error = prjBll.GetLocalTemplateList(SearchText, out localList);
                if (error == EErrorCode.Success)
                {
                    this.localTemplate = localList;
                }
                else
                {
                    // A local failure returns at once, so the cloud query is skipped even when bit
                    // 2 is set.
                    return error;
                }
            }
            if ((queryType & 2) > 0)
            {
                // When not logged in, the cloud branch is skipped and cloudTemplate keeps its
                // previous contents while Success is returned.
                if (MainHttpMethod.Instance.CloudUser.IsLogin)
                {
                    CzCloudQueryScreenParam screenParam = new CzCloudQueryScreenParam
                    {
                        Keyword = SearchCloudText
                    };
                    // 获取云端模板
                    var resultTask = MainHttpMethod.Instance.GetMagerTemplateList(screenParam);
                    resultTask.Wait();
                    var result = resultTask.Result;
                    if (result.ErrorCode != 0)
                    {
                        // Any nonzero cloud code is reported as SystemError and the previous
                        // cloudTemplate is kept.
                        error = EErrorCode.SystemError;
                    }
                    else
                    {
                        this.cloudTemplate = result.Data.Templates;
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// Clears and refills the bound collections from the cached raw lists, using the same bit
        /// mask as RefreshData. Every rebuilt item starts unchecked.
        /// </summary>
        public void InitData(int queryType = 3)
        {
            // 查询类型 1：查询本地数据 2：查询云端数据
            if ((queryType & 1) > 0)
            {
                TemplateList.Clear();
                foreach (var item in this.localTemplate)
                {
                    byte[] photo;
                    // A preview that is not valid base64 gives a null Photo rather than an error.
                    if (!Base64Utility.IsBase64(item.PreviewData, out photo))
                    {
                        photo = null;
                    }
                    TemplateList.Add(new TemplateItemDto
                    {
                        TemplateId = item.Id,
                        TemplateName = item.TemplateName,
                        IsSelect = false,
                        Photo = photo
                    });
                }
            }
            if ((queryType & 2) > 0)
            {
                CloudTemplateList.Clear();
                foreach (var item in this.cloudTemplate)
                {
                    byte[] photo;
                    if (!Base64Utility.IsBase64(item.PreviewData, out photo))
                    {
                        photo = null;
                    }
                    CloudTemplateList.Add(new TemplateItemDto
                    {
                        TemplateId = string.Format("T{0:D}", item.TemplateId),
                        TemplateName = item.TemplateName,
                        TemplateJson = item.MagerJson,
                        IsSelect = false,
                        Photo = photo
                    });
                }
            }
        }

        /// <summary>
        /// Renders scrModel into a preview image, saves the layout JSON as a new local template
        /// named templName, and on success appends it unchecked to TemplateList. Exceptions map to
        /// ProgramError rather than SystemError.
        /// </summary>
        public EErrorCode SaveTemplate(CzScreenLayoutInfo scrModel, string templName)
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                // The WorkPlace folder is created on demand, and template.jpg is overwritten by
                // every save.
                string workPlace = Path.Combine(Directory.GetCurrentDirectory(), "WorkPlace");
                if (!Directory.Exists(workPlace))
                {
                    Directory.CreateDirectory(workPlace);
                }
                string savePath = Path.Combine(workPlace, "template.jpg");
                DrawScreenControl screenControl = new DrawScreenControl(scrModel);
                // 保存数据
                JalnoRoJsonModel jsonModel = new JalnoRoJsonModel();
                jsonModel.TileConfig = scrModel.Layout;
                jsonModel.SetMetaData(scrModel.Layout.Metadata);

                ScreenBodyVm body = (screenControl.DataContext as DrawScreenVm).GetScreenBody();
                int width = body.ScrWidth;
                int height = body.ScrHeight;
                int maxWidth = 1920;
                int maxHeight = 1080;
                // If either dimension is too large, both are replaced by the limits, so the aspect
                // ratio is not kept. For example, 3840x1000 becomes 1920x1080 and 1280x720 is left
                // as is.
                if (width > maxWidth || height > maxHeight)
                {
                    width = maxWidth;
                    height = maxHeight;
                }
                var czTemplate = new JalnoRoTemplate();
                czTemplate.TemplateName = templName;
                czTemplate.ModuleType = scrModel.Layout.ScreenType;
                czTemplate.ScreenJson = SerializerHelper.SerializeToString(jsonModel, false);
                // If rendering the image fails, the template is still saved without PreviewData
                // set here.
                if (PictureCommon.SaveFrameworkElementToImage(screenControl, width, height, savePath, 80) == EErrorCode.Success)
                {
                    czTemplate.PreviewData = PictureCommon.GetImageBase64Data(savePath);
                }
                var templateId = string.Empty;
                error = prjBll.SaveTemplate(czTemplate, out templateId);
                if (error == EErrorCode.Success)
                {
                    byte[] photo;
                    if (!Base64Utility.IsBase64(czTemplate.PreviewData, out photo))
                    {
                        photo = null;
                    }
                    TemplateList.Add(new TemplateItemDto
                    {
                        TemplateId = templateId,
                        TemplateName = czTemplate.TemplateName,
                        IsSelect = false,
                        Photo = photo
                    });
                }
            }
            catch (Exception)
            {
                error = EErrorCode.ProgramError;
            }
            return error;
        }

        /// <summary>
        /// Uploads the first checked local template to the cloud, with its stored JSON and its
        /// preview encoded back to base64. It does not change either list.
        /// </summary>
        public EErrorCode UploadTemplate()
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                var selected = this.TemplateList.FirstOrDefault(t => t.IsSelect);
                if (selected == null)
                {
                    return EErrorCode.NotSelectObject;
                }
                var item = new AddMagerTemplateItem();
                item.TemplateName = selected.TemplateName;
                // Convert.ToBase64String throws on a null Photo, and the catch then reports
                // ProgramError.
                item.PreviewData = Convert.ToBase64String(selected.Photo);
                string strJson;
                error = prjBll.GetLocalTemplateJsonById(selected.TemplateId, out strJson);
                if (error != EErrorCode.Success)
                {
                    return error;
                }
                item.MagerJson = strJson;
                CmAddTemplateParam param = new CmAddTemplateParam
                {
                    Items = new List<AddMagerTemplateItem> { item }
                };
                var addTask = MainHttpMethod.Instance.AddMagerTemplate(param);
                addTask.Wait();
                var addResult = addTask.Result;
                if (addResult.ErrorCode != 0)
                {
                    error = EErrorCode.SystemError;
                    return error;
                }
                // Exactly one item is sent, so Results[0] is its per-item status, and any nonzero
                // value means UploadFailed.
                if (addResult.Data.Results[0] != 0)
                {
                    error = EErrorCode.UploadFailed;
                    return error;
                }
            }
            catch (Exception)
            {
                error = EErrorCode.ProgramError;
            }
            return error;
        }

        /// <summary>
        /// Removes only the stored record. TemplateList is not updated here, so RefreshData and
        /// InitData are needed to reflect it.
        /// </summary>
        public EErrorCode DeleteLocalTemplate()
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                var selected = this.TemplateList.FirstOrDefault(t => t.IsSelect);
                if (selected == null)
                {
                    return EErrorCode.NotSelectObject;
                }
                error = prjBll.DeleteTemplate(selected.TemplateId);
            }
            catch (Exception)
            {
                error = EErrorCode.ProgramError;
            }
            return error;
        }

        /// <summary>
        /// The service result is already an EErrorCode and is returned unchanged. CloudTemplateList
        /// is not updated here.
        /// </summary>
        public EErrorCode DeleteCloudTemplate()
        {
            EErrorCode error = EErrorCode.Success;
            try
            {
                var selected = this.CloudTemplateList.FirstOrDefault(t => t.IsSelect);
                if (selected == null)
                {
                    return EErrorCode.NotSelectObject;
                }
                // 删除云端图文模板
                var resultTask = MainHttpMethod.Instance.RemoveMagerTemplate(ConvertHelper.GetIntegerId(selected.TemplateId));
                resultTask.Wait();
                error = resultTask.Result;
            }
            catch (Exception)
            {
                error = EErrorCode.ProgramError;
            }
            return error;
        }

        /// <summary>
        /// Has no try/catch, so exceptions from the store, deserialization or the screen manager
        /// reach the caller.
        /// </summary>
        public EErrorCode MakeProjectData(CzConnectInfo conn)
        {
            EErrorCode error = EErrorCode.Success;
            string strJson = string.Empty;
            string name = string.Empty;
            string id = string.Empty;
            string photo = string.Empty;
            //在线和本地用途
            if (TabIndex == 1)
            {
                var selected = this.TemplateList.FirstOrDefault(t => t.IsSelect);
                if (selected == null)
                {
                    return EErrorCode.NotSelectObject;
                }
                // A missing photo becomes an empty string and is still passed to SetPreviewData.
                photo = selected.Photo == null ? string.Empty : Convert.ToBase64String(selected.Photo);
                name = selected.TemplateName;
                id = selected.TemplateId;
                error = prjBll.GetLocalTemplateJsonById(selected.TemplateId, out strJson);
                if (error != EErrorCode.Success)
                {
                    return error;
                }
            }
            else if(TabIndex == 2)
            {
                var selected = this.CloudTemplateList.FirstOrDefault(t => t.IsSelect);
                if (selected == null)
                {
                    return EErrorCode.NotSelectObject;
                }
                photo = selected.Photo == null ? string.Empty : Convert.ToBase64String(selected.Photo);
                name = selected.TemplateName;
                id = selected.TemplateId;
                strJson = selected.TemplateJson;
            }


            //初始化屏幕
            var screen = new JalnoRoSign();
            // The new screen is registered before the template is applied, so GetCurrentSign below
            // returns this screen.
            screen.SetConnection(conn);
            MagerScreenManage.Instance.RestLocalScreen(screen);
            // 应用MSD模板
            var msd = SerializerHelper.DeserializeToObject<JalnoRoJsonModel>(strJson);
            CzScreenLayoutConfig templateModel;
            var scrModel = MagerScreenManage.Instance.GetCurrentSign();
            scrModel.SetPreviewData(photo);
            error = MagerScreenManage.Instance.GetTileConfigFromJsonTemplate(strJson, out templateModel);
            if (error != EErrorCode.Success)
            {
                return error;
            }
            error = MagerScreenManage.Instance.ReadScreenStructure(templateModel, false);
            if (error != EErrorCode.Success)
            {
                return error;
            }
            // These values are set only after the layout loaded successfully. Any earlier failure
            // returns without calling SetScreenConfig, leaving the new screen registered.
            msd.ConnectPort = conn.Port;
            msd.ConnectIp = conn.Address;
            msd.TemplateName = name;
            msd.TemplateId = id;
            // 保存整体信息
            MagerScreenManage.Instance.SetScreenConfig(msd);

            return error;
        }
    }
}
