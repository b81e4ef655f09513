/*
 * Backs the main window: it builds three menu trees, swaps the page control shown for the chosen
 * menu id in each of three layouts, and keeps the connection state, screen status counts,
 * remote-assist screen list and assist-server speed that the view binds to. Data comes from
 * blocking calls on MainHttpMethod.Instance, flows into shared lists on
 * MagerScreenManage.Instance, and is copied into observable collections and properties whose
 * setters raise OnPropertyChanged. InitWin has to run before UpdateScreenList or CheckUpdate,
 * because only it and SetIngore load the userConfig those methods read. Edits to AssistList go
 * through lockObj, and AssistBtnList is rebuilt from AssistList by SwitchAstBtnList.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using zalbeNia.Common;
using zalbeNia.UserControls;
using zalbeNia.UserControls.Check;
using zalbeNia.UserControls.Components;
using zalbeNia.UserControls.Maintain;
using zalbeNia.UserControls.Overview;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using zalbeNia.UserControls.Construction;
using zalbeNia.UserControls.MultiManage;
using zalbeNia.UserControls.RemoteAssist;

namespace zalbeNia.ViewModel
{
    using NewStruct = zalbeNia.UserControls.Maintain.NewStruct;
    /// <summary>
    /// Inherits OnPropertyChanged and WindowX from ViewModelBase; WindowX is handed to the overview
    /// and configuration pages' view models when those pages are created. Many methods block on
    /// HTTP tasks with Wait, so they return only after the server has answered or the task has
    /// failed.
    /// </summary>
    public class MainMenuVm : ViewModelBase
    {
        /// <summary>
        /// Menu ids in the 1000s belong to the single-screen tree, those in the 2000s to the multi
        /// tree and those in the 3000s to the remote-assist tree, as InitMenus builds them.
        /// MENU_CHECK, MENU_MAINTAIN, MENU_SETTING and MENU_CONSTRUCTION are non-leaf group nodes
        /// with no case in ChangeSingleContent, so passing one records it as selected but leaves
        /// the page unchanged and returns WAIT_SERVER_DATA. The same ids key singlePageDict and
        /// drive SetMenuTitle, so a new page needs an id here, a case in both switches and a tree
        /// entry.
        /// </summary>
        private const int MENU_OVERVIEW = 1011;
        private const int MENU_CHECK = 1020;
        private const int MENU_REPORT = 1021;
        private const int MENU_CHECKLOG = 1022;
        private const int MENU_MAINTAIN = 1030;
        private const int MENU_CONFIGURATION = 1031;
        private const int MENU_COMPONENTS = 1032;
        private const int MENU_SETTING = 1040;
        private const int MENU_WARNING_SETTING = 1042;
        private const int MENU_ADVANCED_SETTING = 1043;
        private const int MENU_SYSTEM_SETTING = 1044;
        private const int MENU_CONSTRUCTION = 1050;
        private const int MENU_DRAWINGS = 1051;
        private const int MENU_INSTRUCTIONS = 1052;
        private const int MENU_OPERATELOG = 1061;
        private const int MENU_MULTI_MAINTAIN = 2010;
        private const int MENU_WARNING_RULE = 2020;
        private const int MENU_ADVANCE_RULE = 2030;
        private const int MENU_APPOINTMENTLIST = 3010;
        private const int MENU_SERVICELOG = 3020;
        private const int MENU_ENGINEER = 3030;
        /// <summary>
        /// Page permission codes looked up in TechniqueUser.PagePermits by UpdateMenuRight; the
        /// service-log entry is added only when the list contains 3 and the engineer entry only
        /// when it contains 4.
        /// </summary>
        private const int PERMIT_SERVICELOG = 3;
        private const int PERMIT_ENGINEER = 4;

        /// <summary>
        /// Backing fields for the three menu trees. The constructor fills these fields directly and
        /// InitMenus adds to the collections in place, so the tree properties raise change
        /// notification only when a whole new collection is assigned through a setter.
        /// </summary>
        private ObservableCollection<MenuTreeItem> _singleTree;
        private ObservableCollection<MenuTreeItem> _multiTree;
        private ObservableCollection<MenuTreeItem> _raTree;
        /// <summary>  
        /// 单机菜单
        /// </summary>  
        public ObservableCollection<MenuTreeItem> SingleTree
        {
            get { return _singleTree; }
            set
            {
                _singleTree = value;
                OnPropertyChanged(nameof(SingleTree));
            }
        }  
        /// <summary>  
        /// 中控菜单
        /// </summary>  
        public ObservableCollection<MenuTreeItem> MultiTree
        {
            get { return _multiTree; }
            set
            {
                _multiTree = value;
                OnPropertyChanged(nameof(MultiTree));
            }
        } 
        /// <summary>  
        /// 远程协助菜单
        /// </summary>  
        public ObservableCollection<MenuTreeItem> RaTree
        {
            get { return _raTree; }
            set
            {
                _raTree = value;
                OnPropertyChanged(nameof(RaTree));
            }
        }

        /// <summary>
        /// Remote-assist screens mirrored from MagerScreenManage.Instance.AssistList, matched by
        /// SignKey against ScreenGuid; edited under lockObj by RefreshAssistList and
        /// DisconnectSign, and enumerated under the same lock by the failover methods.
        /// </summary>
        private ObservableCollection<AssistSignDto> _assistList;
        /// <summary>  
        /// 远程协助列表
        /// </summary>  
        public ObservableCollection<AssistSignDto> AssistList
        {
            get { return _assistList; }
            set
            {
                _assistList = value;
                OnPropertyChanged(nameof(AssistList));
                // TotalIndex is computed from this list, so replacing the list refreshes it too;
                // in-place Add and Remove do not reach this setter, which is why RefreshAssistList
                // and DisconnectSign raise TotalIndex themselves.
                OnPropertyChanged("TotalIndex");
            }
        }

        /// <summary>
        /// Holds at most four entries of AssistList, the slice currently shown as buttons;
        /// SwitchAstBtnList clears it and refills it starting from CurrentIndex.
        /// </summary>
        private ObservableCollection<AssistSignDto> _assistBtnList;

        public ObservableCollection<AssistSignDto> AssistBtnList
        {
            get { return _assistBtnList; }
            set
            {
                _assistBtnList = value;
                OnPropertyChanged(nameof(AssistBtnList));
            }
        }

        /// <summary>
        /// One-based position of the first AssistList item shown in AssistBtnList; the constructor
        /// sets 1, and values from 1 to TotalIndex give a full four-item window whenever the list
        /// holds more than four items.
        /// </summary>
        private int _currentIndex;
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                _currentIndex = value;
                OnPropertyChanged(nameof(CurrentIndex));
            }
        }

        public int TotalIndex
        {
            get
            {
                // Counts the possible starting positions of a four-item window. With four or fewer
                // items there is one position; with 6 items the result is 6 - 3 = 3, for windows
                // starting at items 1, 2 and 3. It reads the backing field, which the constructor
                // assigns in the same setter call that first raises this notification.
                int c = 1;
                if (_assistList.Count > 4)
                {
                    c = _assistList.Count - 3;
                }
                return c;
            }
        }
        /// <summary>
        /// Page shown for the single-screen layout. For the overview menu it is the same object as
        /// SingleMainModel; for every other menu in ChangeSingleContent it is a page taken from or
        /// stored in singlePageDict.
        /// </summary>
        private MenuPageControl _singleModel;
        public MenuPageControl SingleModel
        {
            get { return _singleModel; }
            set
            {
                _singleModel = value;
                OnPropertyChanged(nameof(SingleModel));
            }
        }

        /// <summary>
        /// The overview page, held outside singlePageDict so it outlives switches to other menus;
        /// ChangeSingleContent stops its stream when leaving the overview, and LoadData refreshes
        /// it while ShowMain is true.
        /// </summary>
        private MenuPageControl _singleMainModel;
        /// <summary>  
        /// 查看设备
        /// </summary>  
        public MenuPageControl SingleMainModel
        {
            get { return _singleMainModel; }
            set
            {
                _singleMainModel = value;
                OnPropertyChanged(nameof(SingleMainModel));
            }
        }

        /// <summary>
        /// Current page of the multi layout; ChangeMultiContent replaces it with a newly created
        /// page on each change of id.
        /// </summary>
        private MenuPageControl _multiModel;
        public MenuPageControl MultiModel
        {
            get { return _multiModel; }
            set
            {
                _multiModel = value;
                OnPropertyChanged(nameof(MultiModel));
            }
        }
        /// <summary>
        /// Current page of the remote-assist layout; StopAssist, OpenAssist and ChangeRemoteContent
        /// act on it only when it is an AppointmentList.
        /// </summary>
        private MenuPageControl _remoteModel;

        public MenuPageControl RemoteModel
        {
            get { return _remoteModel; }
            set
            {
                _remoteModel = value;
                OnPropertyChanged(nameof(RemoteModel));
            }
        }

        /// <summary>
        /// True only while MENU_OVERVIEW is the selected single-screen menu; ChangeSingleContent
        /// sets it, copies it to the overview's StatusView, and LoadData uses it to choose which
        /// page to refresh.
        /// </summary>
        private bool _showMain;
        /// <summary>  
        /// 显示主界面
        /// </summary>  
        public bool ShowMain
        {
            get { return _showMain; }
            set 
            {
                _showMain = value;
                OnPropertyChanged(nameof(ShowMain));
            }
        }

        /// <summary>
        /// Starts false in the constructor; QueryAssistData reports calls through its hasCalling
        /// out parameter rather than writing this property.
        /// </summary>
        private bool _hasCalling;
        /// <summary>  
        /// 有远程协助呼叫中
        /// </summary>  
        public bool HasCalling
        {
            get { return _hasCalling; }
            set 
            { 
                _hasCalling = value; 
                OnPropertyChanged(nameof(HasCalling));
            }
        }

        /// <summary>
        /// Active layout: SetMenuTitle reads 1 as single screen, 2 as multi and 3 as remote assist,
        /// and Logout returns it to 1.
        /// </summary>
        private int _layoutType;

        public int DrawLayoutType
        {
            get { return _layoutType; }
            set { _layoutType = value; OnPropertyChanged(nameof(DrawLayoutType)); }
        }

        /// <summary>
        /// Loaded from resources in the constructor and combined with Version into
        /// MainHttpMethod.Instance.Terminal by InitWin and ResetServerUrl.
        /// </summary>
        private string _title;
        /// <summary>  
        /// 标题
        /// </summary>  
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        private string _version;
        /// <summary>  
        /// 版本
        /// </summary>  
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        private string _updateText;

        public string UpdateText
        {
            get { return _updateText; }
            set { _updateText = value; OnPropertyChanged(nameof(UpdateText)); }
        }

        /// <summary>  
        /// 菜单标题
        /// </summary>  
        private string _menuTitle;
        public string MenuTitle
        {
            get { return _menuTitle; }
            set
            {
                _menuTitle = value;
                OnPropertyChanged(nameof(MenuTitle));
            }
        }
        /// <summary>
        /// Public field, so assigning it raises no change notification.
        /// </summary>
        public MenuTreeItem MenuSelItem;
        public int UserId { get; set; }

        private string _userText;
        /// <summary>  
        /// 用户显示文本
        /// </summary>  
        public string UserText
        {
            get { return _userText; }
            set
            {
                _userText = value;
                OnPropertyChanged(nameof(UserText));
            }
        }

        /// <summary>  
        /// 正常屏幕数
        /// </summary>  
        public int NormalCount { get { return CloudScreen.NormalCount + LocalScreen.NormalCount; } }

        /// <summary>  
        /// 风险屏幕数
        /// </summary>  
        public int RiskCount { get { return CloudScreen.RiskCount + LocalScreen.RiskCount; } }

        /// <summary>  
        /// 异常屏幕数
        /// </summary>  
        public int ErrorCount { get { return CloudScreen.ErrorCount + LocalScreen.ErrorCount; } }

        /// <summary>  
        /// 离线屏幕数
        /// </summary>  
        public int OfflineCount { get { return CloudScreen.OfflineCount + LocalScreen.OfflineCount; } }

        /// <summary>
        /// CloudScreen's counts and RemoteScreenId are written by UpdateScreenList and ChangeSign;
        /// the status-count properties add them to LocalScreen's counts, so both sides are updated
        /// before RefreshStatusCount publishes the sums.
        /// </summary>
        private CloudScreensVm _cloudScr;
        /// <summary>  
        /// 已登录显示屏列表
        /// </summary>  
        public CloudScreensVm CloudScreen
        {
            get { return _cloudScr; }
            set
            {
                _cloudScr = value;
                OnPropertyChanged(nameof(CloudScreen));
            }
        }

        /// <summary>  
        /// 未登录显示屏列表
        /// </summary>  
        public LocalScreenVm LocalScreen { get; set; }

        /// <summary>  
        /// 单机当前选择的菜单Id
        /// </summary>  
        public int SelectedMenuIdSingle { get; set; }
        /// <summary>  
        /// 中控当前选择的菜单Id
        /// </summary>  
        public int SelectedMenuIdMulti { get; set; }
        /// <summary>  
        /// 技术支持中当前选择的菜单Id
        /// </summary>  
        public int SelectedMenuIdRemoteAssist { get; set; }
        /// <summary>  
        /// 技术支持当前选择的菜单Id
        /// </summary>  
        public int SelectedMenuIdRemote { get; set; }

        private bool _isUserLogin;
        /// <summary>  
        /// 是否用户登录
        /// </summary>  
        public bool IsUserLogin
        {
            get { return _isUserLogin; }
            set
            {
                _isUserLogin = value;
                OnPropertyChanged(nameof(IsUserLogin));
            }
        }

        private bool _isEnginneerLogin;
        /// <summary>  
        /// 是否工程师登录
        /// </summary>  
        public bool IsEngineerLogin
        {
            get { return _isEnginneerLogin; }
            set
            {
                _isEnginneerLogin = value;
                OnPropertyChanged(nameof(IsEngineerLogin));
            }
        }

        private AssistSignDto _selectedAssistItem;
        /// <summary>  
        /// 选中的远程协助项
        /// </summary>  
        public AssistSignDto SelectedAssistItem
        {
            get { return _selectedAssistItem; }
            set
            {
                _selectedAssistItem = value;
                OnPropertyChanged(nameof(SelectedAssistItem));
            }
        }

        /// <summary>
        /// Address of the screen reached through the cloud account; UpdateScreenList and ChangeSign
        /// set it, Logout clears it, and SaveUserFile stores it as UsedIp, which UpdateScreenList
        /// compares against when picking a screen.
        /// </summary>
        private string _connectIp;
        /// <summary>  
        /// 已登录连接Ip
        /// </summary>  
        public string ConnectIp
        {
            get { return _connectIp; }
            set
            {
                _connectIp = value;
                OnPropertyChanged(nameof(ConnectIp));
            }
        }

        /// <summary>  
        /// 最后读取Ip
        /// </summary>  
        public string ReadIp;
        /// <summary>  
        /// 已登录连接接状态
        /// </summary>  
        private int _connectStatus;

        /// <summary>
        /// Setting the status also recomputes the display text: status 4 looks up the resource key
        /// ENUM_Status_4. ConnectState has no setter, so this is the only place its text changes,
        /// and both notifications are raised after the text is updated so bindings read a matching
        /// pair.
        /// </summary>
        public int ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                _connectStatus = value;
                _connectState = ResourceHelper.GetString($"ENUM_Status_{_connectStatus}");
                OnPropertyChanged(nameof(ConnectState));
                OnPropertyChanged(nameof(ConnectStatus));
            }
        }

        private string _connectState;

        public string ConnectState
        {
            get { return _connectState; }
        }
        /// <summary>
        /// Signal level from 0 to 4 that RefreshSpeed derives from the latest assist-server
        /// response time.
        /// </summary>
        private int _astSignal;
        public int AstSignal
        {
            get { return _astSignal; }
            set { _astSignal = value; OnPropertyChanged(nameof(AstSignal)); }
        }

        /// <summary>
        /// Backing field of TestSpeed.
        /// </summary>
        private bool _showSpeed;

        /// <summary>  
        /// 测试速度
        /// </summary>  
        public bool TestSpeed
        {
            get { return _showSpeed; }
            set
            {
                _showSpeed = value;
                OnPropertyChanged(nameof(TestSpeed));
            }
        }
        private string _speedValue;

        /// <summary>  
        /// 测试速度
        /// </summary>  
        public string SpeedValue
        {
            get { return _speedValue; }
            set
            {
                _speedValue = value;
                OnPropertyChanged(nameof(SpeedValue));
            }
        }

        private string _mainSpeedDesc;

        /// <summary>  
        /// 测试速度
        /// </summary>  
        public string MainSpeedDesc
        {
            get { return _mainSpeedDesc; }
            set
            {
                _mainSpeedDesc = value;
                OnPropertyChanged(nameof(MainSpeedDesc));
            }
        }

        /// <summary>
        /// Cache of single-layout pages by menu id, so revisiting a menu reuses the page and its
        /// state. The overview is stored only as a null marker under its id, with the page itself
        /// in SingleMainModel. ClearPageCache empties it, so the next visit to each menu builds a
        /// new page.
        /// </summary>
        Dictionary<int, UIElement> singlePageDict;
        /// <summary>
        /// Loaded from prjConfig.json by ResetServerUrl and reloaded by TestAssistServerSpeed;
        /// supplies the main and backup assist-server URLs.
        /// </summary>
        private CzProjectConfig projectConfig;
        /// <summary>
        /// Loaded from userConfig.json by InitWin and SetIngore; UpdateScreenList reads UsedIp from
        /// it and CheckUpdate reads UpdateIgnore.
        /// </summary>
        private JalnoRoUserConfig userConfig;
        /// <summary>
        /// Guards AssistList against concurrent edits and enumeration in RefreshAssistList,
        /// DisconnectSign, TestAssistServerSpeed and SwitchAstUrl; the TotalIndex notification and
        /// the AssistBtnList rebuild run after the lock is released.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Stores projects and templates for SaveProject and SaveTemplate.
        /// </summary>
        private ProjectBLL prjBll;

        /// <summary>
        /// Collections are created before anything reads them: AssistList is assigned before
        /// TotalIndex can be read, and Title is loaded here so InitWin and ResetServerUrl can put
        /// it into MainHttpMethod.Instance.Terminal. ConnectStatus = 4 also fills ConnectState with
        /// the text for status 4, the value UpdateScreenList counts as offline.
        /// </summary>
        public MainMenuVm()
        {
            lockObj = new object();
            prjBll = new ProjectBLL();
            CloudScreen = new CloudScreensVm();
            LocalScreen = new LocalScreenVm();
            singlePageDict = new Dictionary<int, UIElement>();
            AssistList = new ObservableCollection<AssistSignDto>();
            AssistBtnList = new ObservableCollection<AssistSignDto>();
            _singleTree = new ObservableCollection<MenuTreeItem>();
            _multiTree = new ObservableCollection<MenuTreeItem>();
            _raTree = new ObservableCollection<MenuTreeItem>();
            DrawLayoutType = 1;
            CurrentIndex = 1;
            IsUserLogin = false;
            IsEngineerLogin = false;
            HasCalling = false;
            ConnectStatus = 4;
            Title = ResourceHelper.GetString("Key_AppTitle");
            UserText = ResourceHelper.GetString("Key_请登录");
            SpeedValue = "0";
            MainSpeedDesc = "0";
        }

        /// <summary>
        /// Startup sequence: build the menus, format the version, load server URLs from
        /// prjConfig.json, then read userConfig.json. Any exception is logged and stops the
        /// remaining steps, so a missing prjConfig.json also leaves userConfig and ReadIp unloaded.
        /// </summary>
        public void InitWin()
        {
            try
            {
                InitMenus();
                var version = Assembly.GetExecutingAssembly().GetName();
                var lastModifiedDate = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
                Version = $"v{version.Version.ToString(4)}";
                ResetServerUrl();
                string content = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "userConfig.json"), Encoding.UTF8);
                userConfig = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(content);
                MainHttpMethod.Instance.Terminal = $"{Title} {Version}";

                // LastReadIp from the file seeds ReadIp, which SaveUserFile writes back when it is
                // not empty.
                ReadIp = userConfig.LastReadIp;
            }
            catch (Exception ex)
            {
                LogHelper.Error("<InitWin>", ex);
            }
        }

        /// <summary>  
        /// 保存文件
        /// </summary>  
        public void SaveUserFile()
        {
            // Re-reads the file and changes only UsedIp, UsedAccount and LastReadIp, so other
            // settings written elsewhere, such as UpdateIgnore from SetIngore, are kept. There is
            // no try block here, so a missing or unreadable file throws to the caller.
            string path = Path.Combine(Directory.GetCurrentDirectory(), "userConfig.json");
            string content = File.ReadAllText(path);
            JalnoRoUserConfig config = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(content);
            // Account and IP are saved only while the cloud user is logged in, and an empty
            // ConnectIp or ReadIp leaves the stored value as it was.
            if (MainHttpMethod.Instance.CloudUser.IsLogin)
            {
                if (!string.IsNullOrEmpty(ConnectIp))
                {
                    config.UsedIp = ConnectIp;
                }
                config.UsedAccount = MainHttpMethod.Instance.CloudUser.Account;
            }
            if (!string.IsNullOrEmpty(ReadIp))
            {
                config.LastReadIp = ReadIp;
            }

            content = SerializerHelper.SerializeToString(config);
            File.WriteAllText(path, content);
        }
        /// <summary>  
        /// 清除缓存
        /// </summary>  
        public void ClearPageCache()
        {
            // Only the page cache and the remote-assist selection are reset; SelectedMenuIdSingle
            // keeps its value, so ChangeSingleContent rebuilds the visible page only when called
            // with refresh true or a different id.
            singlePageDict.Clear();
            SelectedMenuIdRemoteAssist = 0;
        }
        /// <summary>  
        /// 重设服务器Url
        /// </summary>  
        public void ResetServerUrl()
        {
            // Reads prjConfig.json on every call and copies the cloud, remote-assist and upgrade
            // base URLs into MainHttpMethod.Instance. This overwrites RemoteAstBaseUrl, so a
            // switch to the backup assist server made by TestAssistServerSpeed or SwitchAstUrl is
            // replaced by the configured main URL.
            var proConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
            projectConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(proConfig);
            MainHttpMethod.Instance.Terminal = $"{Title} {Version}";
            MainHttpMethod.Instance.CloudMsBaseUrl = projectConfig.CloudMsBaseUrl;
            MainHttpMethod.Instance.RemoteAstBaseUrl = projectConfig.RemoteAstBaseUrl;
            MainHttpMethod.Instance.UpgradeBaseUrl = projectConfig.AutoUpgradeUrl;
        }
        /// <summary>  
        /// 账户登出
        /// </summary>  
        public void Logout(int loginType)
        {
            // loginType 1 logs out the cloud user; 2 closes each open assist appointment, then
            // logs out of the assist service and the engineer account. Any other value skips both
            // branches but still runs the shared reset below, which clears the connection, both
            // screen models and the counts and returns to layout 1.
            if (loginType == 1)
            {
                MainHttpMethod.Instance.CloudUser.Logout();
                IsUserLogin = false;
            }
            else if (loginType == 2)
            {
                // DisconnectAssist only sends a status update and does not edit
                // MagerScreenManage.Instance.AssistList, so enumerating that list here does not
                // change it.
                if (MagerScreenManage.Instance.AssistList.Count > 0)
                {
                    foreach (CzAssistScreenDto scr in MagerScreenManage.Instance.AssistList)
                    {
                        DisconnectAssist(scr.AppointId);
                    }
                }
                MainHttpMethod.Instance.RaLogout();
                MainHttpMethod.Instance.TechniqueUser.Logout();
                IsUserLogin = false;
                IsEngineerLogin = false;
            }
            // ConnectStatus 4 is the value UpdateScreenList sets when no screen can be used;
            // RefreshStatusCount republishes the sums after both screen models are cleared.
            ConnectIp = string.Empty;
            ConnectStatus = 4;
            UserText = ResourceHelper.GetString("Key_请登录");
            MagerScreenManage.Instance.EmptyScreen();
            MainHttpMethod.Instance.LoginType = 0;

            LocalScreen.Clear();
            CloudScreen.Clear();
            RefreshStatusCount();
            DrawLayoutType = 1;
        }

        /// <summary>
        /// Sends Status = 1 for the appointment, the same value DisconnectSign sends when it ends
        /// an assist session, and blocks until the server answers. Errors are logged and swallowed,
        /// so Logout goes on to the next appointment and the logouts.
        /// </summary>
        private void DisconnectAssist(string recordId)
        {
            try
            {
                CzRamsUpdateAppointmentParam param = new CzRamsUpdateAppointmentParam
                {
                    Id = recordId,
                    Status = 1,
                };
                var task = MainHttpMethod.Instance.UpdateAppointmentStatus(param);
                task.Wait();
                var result = task.Result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("DisconnectAssist", ex);
            }
        }

        /// <summary>  
        /// 替换选中的菜单左侧页
        /// </summary>  
        /// <param name="menuId">菜单Id</param>
        /// <param name="refresh">强制刷新</param>
        /// <returns>错误码</returns>
        public EErrorCode ChangeSingleContent(int menuId, bool refresh = false)
        {
            // Starts as WAIT_SERVER_DATA, which the caller gets back when the id is already
            // selected and refresh is false, or when the id has no case below. Example: calling
            // with 1021 twice returns SUCCESS and then WAIT_SERVER_DATA, and the second call
            // leaves the page and title untouched.
            EErrorCode res = EErrorCode.WAIT_SERVER_DATA;
            if (SelectedMenuIdSingle != menuId || refresh)
            {
                // Leaving the overview stops its stream; with refresh true on the overview the
                // stream is stopped here and the page is then replaced by a new one.
                if (SelectedMenuIdSingle == MENU_OVERVIEW && SingleMainModel != null)
                {
                    (SingleMainModel as ScreenOverView).StopStream();
                }
                // Recorded before the switch, so even an id with no case, such as a group node,
                // becomes the current selection and blocks later calls with the same id unless
                // refresh is true.
                SelectedMenuIdSingle = menuId;
                // ShowMain and the overview's own StatusView.ShowMain are kept equal, both true
                // only for MENU_OVERVIEW; the StatusView is reached only when SingleMainModel is
                // an overview page.
                if (menuId == MENU_OVERVIEW)
                {
                    ShowMain = true;
                    var screenOverView = SingleMainModel as ScreenOverView;
                    if (screenOverView != null)
                    {
                        (screenOverView.DataContext as ScreenOverViewVM).StatusView.ShowMain = true;
                    }
                }
                else
                {
                    ShowMain = false;
                    var screenOverView = SingleMainModel as ScreenOverView;
                    if (screenOverView != null)
                    {
                        (screenOverView.DataContext as ScreenOverViewVM).StatusView.ShowMain = false;
                    }
                }
                switch (menuId)
                {
                    case MENU_OVERVIEW:
                        {
                            // The overview is rebuilt only when it is not yet marked in the
                            // dictionary or refresh is true. The dictionary gets null under its id
                            // purely as a marker; the page lives in SingleMainModel, so clearing
                            // the cache forces a new overview on the next visit.
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                var view = new ScreenOverView();
                                ((ViewModelBase)view.DataContext).WindowX = WindowX;
                                singlePageDict[menuId] = null;
                                SingleMainModel = view;
                            }
                            SingleModel = SingleMainModel;
                            MenuTitle = ResourceHelper.GetString("Menu_OverView");
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_REPORT:
                        {
                            // Each remaining case follows one pattern: build a new page when the
                            // id is not cached or refresh is true and store it, otherwise reuse
                            // the cached page. The as cast gives null if the cache holds a
                            // different type under that id.
                            ReportView view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new ReportView();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as ReportView;
                            }
                            SingleModel = view;
                            // The title is the group name and page name joined with " / ";
                            // SetMenuTitle builds the same strings and has to be kept in step with
                            // these cases.
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Check")} / {ResourceHelper.GetString("Menu_Report")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_CHECKLOG:
                        {
                            StatusEventLogs view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new StatusEventLogs();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as StatusEventLogs;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Check")} / {ResourceHelper.GetString("Menu_AlarmLog")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_CONFIGURATION:
                        {
                            NewStruct view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new NewStruct();
                                ((ViewModelBase)view.DataContext).WindowX = WindowX;
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as NewStruct;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Maintainence")} / {ResourceHelper.GetString("Menu_Configuration")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_COMPONENTS:
                        {
                            ComponentOperate view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new ComponentOperate();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as ComponentOperate;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Maintainence")} / {ResourceHelper.GetString("Menu_Components")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_WARNING_SETTING:
                        {
                            UserControls.Advanced.WarningSetting view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new UserControls.Advanced.WarningSetting();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as UserControls.Advanced.WarningSetting;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_WarningSetting")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_ADVANCED_SETTING:
                        {
                            UserControls.Advanced.AdvanceSetting view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new UserControls.Advanced.AdvanceSetting();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as UserControls.Advanced.AdvanceSetting;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_AdvanceSetting")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_SYSTEM_SETTING:
                        {
                            UserControls.Advanced.SystemSetting view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new UserControls.Advanced.SystemSetting();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as UserControls.Advanced.SystemSetting;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_SystemSetting")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_DRAWINGS:
                        {
                            PaperDrawings view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new PaperDrawings();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as PaperDrawings;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Construction")} / {ResourceHelper.GetString("Menu_Drawings")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_INSTRUCTIONS:
                        {
                            InstructCarousel view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new InstructCarousel();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as InstructCarousel;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_Construction")} / {ResourceHelper.GetString("Menu_Instructions")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                    case MENU_OPERATELOG:
                        {
                            OperationLogControl view;
                            if (!singlePageDict.ContainsKey(menuId) || refresh)
                            {
                                view = new OperationLogControl();
                                singlePageDict[menuId] = view;
                            }
                            else
                            {
                                view = singlePageDict[menuId] as OperationLogControl;
                            }
                            SingleModel = view;
                            MenuTitle = $"{ResourceHelper.GetString("Menu_OperationLog")}";
                            res = EErrorCode.SUCCESS;
                        }
                        break;
                }
            }
            return res;
        }

        /// <summary>  
        /// 刷新左侧页数据
        /// </summary>  
        public void LoadData()
        {
            // Refreshes only the page on screen: the overview when ShowMain is true, otherwise the
            // current single-layout page; a null page is skipped.
            if (ShowMain)
            {
                SingleMainModel?.RefreshData();
            }
            else
            {
                SingleModel?.RefreshData();
            }
        }
        /// <summary>  
        /// 更新远程协助显示屏列表
        /// </summary>  
        public void RefreshAssistList()
        {
            // Brings AssistList in line with MagerScreenManage.Instance.AssistList, matching
            // SignKey to ScreenGuid. Removal runs first, walking backwards so RemoveAt does not
            // shift items not yet checked; then missing screens are appended. Example: the manager
            // holds A and B and the list holds A and C, so C is removed and B is added, giving A,
            // B.
            try
            {
                bool changed = false;
                lock (lockObj)
                {
                    #region 删去已断开的屏幕
                    for (int i = AssistList.Count - 1; i >= 0; i--)
                    {
                        AssistSignDto matchSingn = AssistList[i];
                        if (!MagerScreenManage.Instance.AssistList.Any(t => t.ScreenGuid == matchSingn.SignKey))
                        {
                            // A removed screen that was selected clears the selection, so
                            // SelectedAssistItem does not keep pointing at a screen no longer in
                            // the list.
                            if (SelectedAssistItem != null && matchSingn.SignKey == SelectedAssistItem.SignKey)
                            {
                                SelectedAssistItem = null;
                            }
                            changed = true;
                            AssistList.RemoveAt(i);
                        }

                    }
                    #endregion
                    #region 增加新加入的屏幕
                    foreach (var manageItem in MagerScreenManage.Instance.AssistList)
                    {
                        var data = AssistList.Any(t => t.SignKey == manageItem.ScreenGuid);
                        if (!data)
                        {
                            AssistSignDto signDto = new AssistSignDto();
                            // The label is the localised prefix followed by the screen name;
                            // DstTree carries the same key so the screen's tree is tied to this
                            // entry.
                            signDto.SignLabel = $"{ResourceHelper.GetString("Key_显示屏d")} {manageItem.ScreenName}";
                            signDto.SignKey = manageItem.ScreenGuid;
                            signDto.AppointId = manageItem.AppointId;
                            signDto.DstTree.SignKey = manageItem.ScreenGuid;
                            AssistList.Add(signDto);
                            // A new entry is auto-selected only when nothing is selected and it is
                            // the sole item in the list.
                            if (SelectedAssistItem == null && (AssistList.Count == 1))
                            {
                                SelectedAssistItem = AssistList[0];
                            }
                            changed = true;
                        }
                    }
                    #endregion
                }

                // The notification and the button rebuild run outside the lock and only when an
                // item was added or removed.
                if (changed)
                {
                    OnPropertyChanged("TotalIndex");
                    SwitchAstBtnList();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("RefreshAssistList", ex);
            }
        }
        /// <summary>  
        /// 替换选中的中控界面
        /// </summary>  
        /// <param name="menuId">菜单Id</param>
        /// <param name="refresh">强制刷新</param>
        /// <returns>错误码</returns>
        public EErrorCode ChangeMultiContent(int menuId, bool refresh = false)
        {
            // Returns SUCCESS in every case. There is no page cache here: each change of id
            // creates a new page, and an id with no case still updates SelectedMenuIdMulti without
            // changing MultiModel.
            EErrorCode res = EErrorCode.SUCCESS;
            if (SelectedMenuIdMulti != menuId || refresh)
            {
                SelectedMenuIdMulti = menuId;
                switch (menuId)
                {
                    case MENU_MULTI_MAINTAIN:
                        {
                            UserControls.MultiManage.Maintenance view = new UserControls.MultiManage.Maintenance();
                            MultiModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_Maintainence");
                        }
                        break;
                    case MENU_WARNING_RULE:
                        {
                            UserControls.MultiManage.WarningRule view = new UserControls.MultiManage.WarningRule();
                            MultiModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_WarningRule");
                        }
                        break;
                    case MENU_ADVANCE_RULE:
                        {
                            UserControls.MultiManage.AdvanceRule view = new UserControls.MultiManage.AdvanceRule();
                            MultiModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_AdvanceRule");
                        }
                        break;
                }
            }
            return res;
        }

        /// <summary>  
        /// 替换选中的技术协助界面
        /// </summary>  
        /// <param name="menuId">菜单Id</param>
        /// <param name="refresh">强制刷新</param>
        /// <returns>错误码</returns>
        public EErrorCode ChangeRemoteContent(int menuId, bool refresh = false)
        {
            EErrorCode res = EErrorCode.SUCCESS;
            if (SelectedMenuIdRemote != menuId || refresh)
            {
                SelectedMenuIdRemote = menuId;
                switch (menuId)
                {
                    // The current AppointmentList's background work is stopped before the page is
                    // replaced, including when the replacement is another AppointmentList; the
                    // other two cases do the same.
                    case MENU_APPOINTMENTLIST:
                        {
                            (RemoteModel as AppointmentList)?.StopBackground();
                            AppointmentList view = new AppointmentList();
                            RemoteModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_Appointment");
                        }
                        break;
                    case MENU_SERVICELOG:
                        {
                            var appointView = RemoteModel as AppointmentList;
                            if(appointView != null)
                            {
                                appointView.StopBackground();
                            }
                            ServiceLogList view = new ServiceLogList();
                            RemoteModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_ServiceLog");
                        }
                        break;
                    case MENU_ENGINEER:
                        {
                            var appointView = RemoteModel as AppointmentList;
                            if (appointView != null)
                            {
                                appointView.StopBackground();
                            }
                            EngineerManage view = new EngineerManage();
                            RemoteModel = view;
                            MenuTitle = ResourceHelper.GetString("Menu_Engineer");
                        }
                        break;
                }
            }
            return res;
        }

        /// <summary>  
        /// 设置菜单标题
        /// </summary>  
        public void SetMenuTitle()
        {
            // Rebuilds MenuTitle from the stored selection of the active layout without creating
            // or switching pages. An id with no case here, or a layout value other than 1 to 3,
            // leaves MenuTitle as it was.
            if (DrawLayoutType == 1)
            {
                switch (SelectedMenuIdSingle)
                {
                    case MENU_OVERVIEW:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_OverView")}";
                        break;
                    case MENU_REPORT:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Check")} / {ResourceHelper.GetString("Menu_Report")}";
                        break;
                    case MENU_CHECKLOG:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Check")} / {ResourceHelper.GetString("Menu_AlarmLog")}";
                        break;
                    case MENU_CONFIGURATION:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Maintainence")} / {ResourceHelper.GetString("Menu_Configuration")}";
                        break;
                    case MENU_COMPONENTS:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Maintainence")} / {ResourceHelper.GetString("Menu_Components")}";
                        break;
                    case MENU_WARNING_SETTING:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_WarningSetting")}";
                        break;
                    case MENU_ADVANCED_SETTING:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_AdvanceSetting")}";
                        break;
                    case MENU_SYSTEM_SETTING:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Setting")} / {ResourceHelper.GetString("Menu_SystemSetting")}";
                        break;
                    case MENU_DRAWINGS:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Construction")} / {ResourceHelper.GetString("Menu_Drawings")}";
                        break;
                    case MENU_INSTRUCTIONS:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_Construction")} / {ResourceHelper.GetString("Menu_Instructions")}";
                        break;
                    case MENU_OPERATELOG:
                        MenuTitle = $"{ResourceHelper.GetString("Menu_OperationLog")}";
                        break;
                }
            }
            else if (DrawLayoutType == 2)
            {
                switch (SelectedMenuIdMulti)
                {
                    case MENU_MULTI_MAINTAIN:
                        MenuTitle = ResourceHelper.GetString("Menu_Maintainence");
                        break;
                    case MENU_WARNING_RULE:
                        MenuTitle = ResourceHelper.GetString("Menu_WarningRule");
                        break;
                    case MENU_ADVANCE_RULE:
                        MenuTitle = ResourceHelper.GetString("Menu_AdvanceRule");
                        break;
                }
            }
            else if (DrawLayoutType == 3)
            {
                switch (SelectedMenuIdRemote)
                {
                    case MENU_APPOINTMENTLIST:
                        MenuTitle = ResourceHelper.GetString("Menu_Appointment");
                        break;
                    case MENU_SERVICELOG:
                        MenuTitle = ResourceHelper.GetString("Menu_ServiceLog");
                        break;
                }
            }
        }

        /// <summary>  
        /// 初始化菜单列表
        /// </summary>  
        private void InitMenus()
        {
            // Items are appended to the existing collections; InitWin is its only caller here, and
            // a second call would add a second copy of each tree. The overview is created with
            // IsSelected true as the first single-screen entry.
            MenuTreeItem overView = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_OperationOverview,
                IsSelected = true,
                MenuId = MENU_OVERVIEW,
                MenuName = ResourceHelper.GetString("Menu_OverView")
            };
            SingleTree.Add(overView);
            // Group nodes have IsLeaf false and IsExpanded true and hold their leaves in
            // MenuItems; the group's own id has no page in ChangeSingleContent.
            MenuTreeItem check = new MenuTreeItem()
            {
                IsLeaf = false,
                MenuIcon = EMenuIconType.Menu_Check,
                MenuId = MENU_CHECK,
                IsExpanded = true,
                MenuName = ResourceHelper.GetString("Menu_Check"),
            };
            MenuTreeItem report = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_REPORT,
                MenuName = ResourceHelper.GetString("Menu_Report"),
            };
            check.MenuItems.Add(report);
            MenuTreeItem checkLog = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_CHECKLOG,
                MenuName = ResourceHelper.GetString("Menu_AlarmLog"),
            };
            check.MenuItems.Add(checkLog);
            SingleTree.Add(check);
            MenuTreeItem maintain = new MenuTreeItem()
            {
                IsLeaf = false,
                MenuIcon = EMenuIconType.Menu_Check,
                IsExpanded = true,
                MenuId = MENU_MAINTAIN,
                MenuName = ResourceHelper.GetString("Menu_Maintainence"),
            };
            MenuTreeItem configuration = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_CONFIGURATION,
                MenuName = ResourceHelper.GetString("Menu_Configuration"),
            };
            maintain.MenuItems.Add(configuration);
            MenuTreeItem components = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_COMPONENTS,
                MenuName = ResourceHelper.GetString("Menu_Components"),
            };
            maintain.MenuItems.Add(components);
            SingleTree.Add(maintain);
            MenuTreeItem settings = new MenuTreeItem()
            {
                IsLeaf = false,
                IsExpanded = true,
                MenuIcon = EMenuIconType.Menu_SettingSup,
                MenuId = MENU_SETTING,
                MenuName = ResourceHelper.GetString("Menu_Setting"),
            };
            MenuTreeItem warningSetting = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_WARNING_SETTING,
                MenuName = ResourceHelper.GetString("Menu_WarningSetting"),
            };
            settings.MenuItems.Add(warningSetting);
            MenuTreeItem advancedSetting = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_ADVANCED_SETTING,
                MenuName = ResourceHelper.GetString("Menu_AdvanceSetting"),
            };
            settings.MenuItems.Add(advancedSetting);
            MenuTreeItem systemSetting = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_SYSTEM_SETTING,
                MenuName = ResourceHelper.GetString("Menu_SystemSetting"),
            };
            settings.MenuItems.Add(systemSetting);
            SingleTree.Add(settings);
            MenuTreeItem construction = new MenuTreeItem()
            {
                IsLeaf = false,
                IsExpanded = true,
                MenuIcon = EMenuIconType.Menu_SettingSup,
                MenuId = MENU_CONSTRUCTION,
                MenuName = ResourceHelper.GetString("Menu_Construction"),
            };
            MenuTreeItem drawing = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_DRAWINGS,
                MenuName = ResourceHelper.GetString("Menu_Drawings"),
            };
            construction.MenuItems.Add(drawing);
            MenuTreeItem acceptance = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Report,
                MenuId = MENU_INSTRUCTIONS,
                MenuName = ResourceHelper.GetString("Menu_Instructions"),
            };
            construction.MenuItems.Add(acceptance);
            SingleTree.Add(construction);

            MenuTreeItem operateLog = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_SettingSup,
                MenuId = MENU_OPERATELOG,
                MenuName = ResourceHelper.GetString("Menu_OperationLog"),
            };
            SingleTree.Add(operateLog);

            // The multi and remote trees are flat lists of leaves, each with its first entry
            // preselected.
            MenuTreeItem configMulti = new MenuTreeItem()
            {
                IsLeaf = true,
                IsSelected = true,
                MenuIcon = EMenuIconType.Menu_OperationOverview,
                MenuId = MENU_MULTI_MAINTAIN,
                MenuName = ResourceHelper.GetString("Menu_Maintainence")
            };
            MultiTree.Add(configMulti);

            MenuTreeItem warningRule = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_SettingSup,
                MenuId = MENU_WARNING_RULE,
                MenuName = ResourceHelper.GetString("Menu_WarningRule"),
            };
            MultiTree.Add(warningRule);

            MenuTreeItem advanceRule = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_SettingSup,
                MenuId = MENU_ADVANCE_RULE,
                MenuName = ResourceHelper.GetString("Menu_AdvanceRule"),
            };
            MultiTree.Add(advanceRule);

            // RaTree starts with all three entries; UpdateMenuRight later rebuilds it according to
            // the engineer's permissions.
            MenuTreeItem appointmentList = new MenuTreeItem()
            {
                IsLeaf = true,
                IsSelected = true,
                MenuIcon = EMenuIconType.Menu_OperationOverview,
                MenuId = MENU_APPOINTMENTLIST,
                MenuName = ResourceHelper.GetString("Menu_Appointment")
            };
            RaTree.Add(appointmentList);

            MenuTreeItem serviceLog = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Check,
                MenuId = MENU_SERVICELOG,
                MenuName = ResourceHelper.GetString("Menu_ServiceLog")
            };
            RaTree.Add(serviceLog);

            MenuTreeItem engineer = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_PortMangement,
                MenuId = MENU_ENGINEER,
                MenuName = ResourceHelper.GetString("Menu_Engineer")
            };
            RaTree.Add(engineer);
        }

        /// <summary>
        /// There is one local screen, so at most one counter becomes 1 after all four are zeroed.
        /// Example: RISK gives RiskCount 1 and the other three 0; a status outside the four cases
        /// leaves all four at 0. ConnectStatus takes the enum's numeric value, so its text comes
        /// from the matching ENUM_Status_ resource key.
        /// </summary>
        public void SetLocalScreenStatus(EErrorStatus status, string ipAddr = "")
        {
            ConnectIp = ipAddr;
            ConnectStatus = (int)status;
            LocalScreen.NormalCount = LocalScreen.RiskCount = LocalScreen.ErrorCount = LocalScreen.OfflineCount = 0;
            switch (status)
            {
                case EErrorStatus.NORMAL: LocalScreen.NormalCount = 1; break;
                case EErrorStatus.RISK: LocalScreen.RiskCount = 1; break;
                case EErrorStatus.ERROR: LocalScreen.ErrorCount = 1; break;
                case EErrorStatus.OFFLINE: LocalScreen.OfflineCount = 1; break;
            }
            RefreshStatusCount();
        }
        /// <summary>  
        /// 更新可用的显示屏列表
        /// </summary>  
        /// <returns>错误码</returns>
        public EErrorCode UpdateScreenList()
        {
            // Fetches the account's screen groups, counts their statuses and picks one screen,
            // then logs in to it and registers it as the current sign. bestFitValue is 0 while
            // nothing is chosen, 1 for a provisional pick and 2 for a final one; once it is 2 the
            // loop only keeps counting. A server error returns before any state here changes.
            EErrorCode eCode = EErrorCode.SUCCESS;
            var task = MainHttpMethod.Instance.GetScreenList();
            task.Wait();
            var res = task.Result;
            // The server's numeric code is cast straight to EErrorCode, so server and local
            // results share one set of values.
            eCode = (EErrorCode)res.ErrorCode;
            if (eCode != EErrorCode.SUCCESS)
            {
                return eCode;
            }
            // The full group list is stored on the manager, where ChangeSign later searches it by
            // screen id.
            MagerScreenManage.Instance.RemoteScreenList = res.Data.GroupList;
            string bestIp = string.Empty;
            int bestPort = 0;
            int bestFitValue = 0;
            int normal = 0, risk = 0, error = 0, offline = 0;
            int remoteScreenId = 0;
            string bestScreenName = "";
            string bestGroupName = "";
            // A screen chosen earlier, stored in CloudScreen.RemoteScreenId, takes priority: when
            // it is set, only a screen with that id can be picked, and it is picked whatever its
            // status.
            if (CloudScreen.RemoteScreenId > 0)
            {
                remoteScreenId = CloudScreen.RemoteScreenId;
            }

            foreach (var group in MagerScreenManage.Instance.RemoteScreenList)
            {
                foreach (var scr in group.ScreenList)
                {
                    switch (scr.Status)
                    {
                        case 1: normal++; break;
                        case 2: risk++; break;
                        case 3: error++; break;
                        case 4: offline++; break;
                    }
                    // The status is counted before this check, so the counts cover every screen
                    // even after the final choice.
                    if (bestFitValue == 2)
                    {
                        continue;
                    }
                    if (remoteScreenId > 0)
                    {
                        if (remoteScreenId != Convert.ToInt32(scr.ScreenId))
                        {
                            continue;
                        }
                        bestFitValue = 2;
                        ConnectStatus = scr.Status;
                        bestIp = scr.HttpRequestIp;
                        bestPort = scr.HttpRequestPort;
                        bestScreenName = scr.ScreenName;
                        bestGroupName = group.GroupName;
                        continue;
                    }
                    // Fallback address: the first screen with a non-empty IP is remembered while
                    // nothing is chosen, so ConnectIp can still show an address when the method
                    // ends with no usable screen.
                    if (bestFitValue == 0 && !string.IsNullOrEmpty(scr.HttpRequestIp))
                    {
                        bestIp = scr.HttpRequestIp;
                        bestPort = scr.HttpRequestPort;
                        bestScreenName = scr.ScreenName;
                        bestGroupName = group.GroupName;
                    }
                    // Offline screens (status 4) are never chosen in the remaining steps.
                    if (scr.Status == 4)
                    {
                        continue;
                    }
                    // A non-offline screen whose address equals the stored UsedIp becomes the
                    // final choice of id and status.
                    if (scr.HttpRequestIp == userConfig.UsedIp && !string.IsNullOrEmpty(userConfig.UsedIp))
                    {
                        remoteScreenId = Convert.ToInt32(scr.ScreenId);
                        ConnectStatus = scr.Status;
                        bestFitValue = 2;
                        continue;
                    }
                    else if (bestFitValue < 2)
                    {
                        // The first non-offline screen becomes the provisional pick; it also sets
                        // remoteScreenId, so once that holds a positive id every later screen
                        // takes the branch above and only that same id could match. Example with
                        // no stored id and UsedIp empty: S1 status 1 at a, S2 status 4 at b, S3
                        // status 2 at c gives ConnectIp a, ConnectStatus 1, and counts of one
                        // normal, one risk and one offline.
                        remoteScreenId = Convert.ToInt32(scr.ScreenId);
                        bestFitValue = 1;
                        ConnectStatus = scr.Status;
                        bestScreenName = scr.ScreenName;
                        bestGroupName = group.GroupName;
                        bestIp = scr.HttpRequestIp;
                        bestPort = scr.HttpRequestPort;
                    }
                }
            }
            CloudScreen.ScreenName = bestScreenName;
            CloudScreen.GroupName = bestGroupName;
            CloudScreen.NormalCount = normal;
            CloudScreen.RiskCount = risk;
            CloudScreen.ErrorCount = error;
            CloudScreen.OfflineCount = offline;
            ConnectIp = bestIp;
            // Nothing was picked, either because every screen has status 4 or there are none, or
            // because the stored screen id was not found; the status is set to 4 and the caller
            // gets NO_CAN_USE_REMOTE_SERVER.
            if (bestFitValue == 0)
            {
                ConnectStatus = 4;
                return EErrorCode.NO_CAN_USE_REMOTE_SERVER;
            }
            // A new sign is pointed at the chosen address and port, and the cloud user's name is
            // used to log in to that screen. Only after a successful login are the screen id, the
            // address in the screen config and the API token stored, and the sign registered under
            // a new GUID; a failed login sets status 4 and returns the server's code.
            JalnoRoSign czSigInfo = new JalnoRoSign();
            var connectInfo = czSigInfo.GetScreenConnection();
            connectInfo.SetConnection(bestIp, bestPort);
            var astTask = MainHttpMethod.Instance.AccountLogin(connectInfo.BaseUrl, connectInfo.Account,
                MainHttpMethod.Instance.CloudUser.UserName, connectInfo.Password);
            astTask.Wait();
            var loginResult = astTask.Result;
            if (loginResult.ErrorCode != 0)
            {
                ConnectStatus = 4;
                return (EErrorCode)loginResult.ErrorCode;
            }
            CloudScreen.RemoteScreenId = remoteScreenId;

            string guid = Guid.NewGuid().ToString("N");
            czSigInfo.GetScreenConfig().ConnectIp = ConnectIp;
            connectInfo.ApiToken = loginResult.ReturnData.Token;
            MagerScreenManage.Instance.NewScreen(guid, czSigInfo);
            return eCode;
        }

        /// <summary>  
        /// 读取已保存的布局设置
        /// </summary>  
        /// <returns>错误码</returns>
        public EErrorCode ReadLayoutSetting()
        {
            // Server errors are returned as they come; a successful response is passed to
            // ReadScreenStructure, whose code becomes the result, and any exception is logged and
            // becomes UNKNOWN_ERROR.
            EErrorCode eCode = EErrorCode.SUCCESS;
            try
            {
                var task = MainHttpMethod.Instance.GetLayoutSetting();
                task.Wait();
                var res = task.Result;
                eCode = (EErrorCode)res.ErrorCode;
                if (eCode == EErrorCode.SUCCESS)
                {
                    eCode = MagerScreenManage.Instance.ReadScreenStructure(res.ReturnData);
                    if (eCode != EErrorCode.SUCCESS)
                    {
                        return eCode;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<ReadLayoutSetting>", ex);
                eCode = EErrorCode.UNKNOWN_ERROR;
            }
            return eCode;
        }

        /// <summary>  
        /// 读取已保存的布局设置
        /// </summary>  
        /// <returns>错误码</returns>
        public EErrorCode ReadRemoteLayoutSetting(int screenId)
        {
            // Same flow as ReadLayoutSetting for one screen, but the structure comes from
            // Data.Config rather than ReturnData, and there is no try block, so a failing task
            // throws from Wait to the caller.
            var task = MainHttpMethod.Instance.GetScreenLayoutSetting(screenId);
            task.Wait();
            var res = task.Result;
            EErrorCode eCode = (EErrorCode)res.ErrorCode;
            if (eCode == EErrorCode.SUCCESS)
            {
                eCode = MagerScreenManage.Instance.ReadScreenStructure(res.Data.Config);
                return eCode;
            }
            return eCode;
        }


        /// <summary>  
        /// 设置空白布局
        /// </summary>  
        public void SetBlankLayout()
        {
            // Removes the current screen from MagerScreenManage.Instance; menus and pages here are
            // left as they are.
            MagerScreenManage.Instance.RemoveCurrentScreen();
        }


        public void StopStream()
        {
            // Stops the overview stream when the overview page exists; nothing happens otherwise.
            var view = SingleMainModel as ScreenOverView;
            if (view != null)
            {
                view.StopStream();
            }
        }

        /// <summary>  
        /// 保存项目
        /// </summary>  
        /// <returns>错误码</returns>
        public EErrorCode SaveProject(string projectName)
        {
            // Renders a newly created DrawScreenControl to WorkPlace/template.jpg as the preview,
            // then stores the current sign's config as a project through ProjectBLL. Without a
            // current sign it returns PROJECT_NOT_MATCH before any image is written, though the
            // WorkPlace folder is already created. Exceptions are logged and become UNKNOWN_ERROR.
            EErrorCode res = EErrorCode.SUCCESS;
            try
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "WorkPlace");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var prePath = Path.Combine(path, "template.jpg");
                DrawScreenControl drawScreenControl = new DrawScreenControl();
                ScreenBodyVm body = (drawScreenControl.DataContext as DrawScreenVm).GetScreenBody();
                int width = body.ScrWidth;
                int height = body.ScrHeight;
                int maxWidth = 1920, maxHeight = 1080;
                // If either side exceeds its limit both are replaced, so the image is always 1920
                // by 1080 in that case: a 3840 by 800 screen renders at 1920 by 1080, not scaled
                // to keep its shape.
                if (width > maxWidth || height > maxHeight)
                {
                    width = maxWidth;
                    height = maxHeight;
                }
                JalnoRoProject czProject = new JalnoRoProject();
                JalnoRoSign czSigInfo = MagerScreenManage.Instance.GetCurrentSign();
                if (czSigInfo == null)
                {
                    return EErrorCode.PROJECT_NOT_MATCH;
                }
                JalnoRoJsonModel config = czSigInfo.GetScreenConfig();
                // When rendering or saving the image fails, the sign's own preview data is used
                // instead.
                if (zalbeNia.Common.PictureCommon.SaveFrameworkElementToImage(drawScreenControl, width, height, prePath) == EErrorCode.SUCCESS)
                {
                    czProject.PreviewData = zalbeNia.Common.PictureCommon.GetImageBase64Data(prePath);
                }
                else
                {
                    czProject.PreviewData = czSigInfo.GetPreviewData();
                }

                czProject.TemplateId = config.TemplateId;
                czProject.TemplateName = config.TemplateName;
                czProject.ScreenJson = SerializerHelper.SerializeToString(config, false);
                czProject.ModuleType = (int)czSigInfo.GetScreenInfo().ModelType;
                // DeviceIp comes from the sign's connection address and ModuleType from the
                // screen's model type.
                czProject.DeviceIp = czSigInfo.GetScreenConnection().Address;
                czProject.ProjectName = projectName;

                res = prjBll.AddProject(czProject);
            }
            catch (Exception ex)
            {
                LogHelper.Error("<SaveProject>", ex);
                res = EErrorCode.UNKNOWN_ERROR;
            }
            return res;
        }
        /// <summary>  
        /// 保存模板
        /// </summary>  
        /// <returns>错误码</returns>
        public EErrorCode SaveTemplate(string templateName)
        {
            // TemplateName is written into the current sign's config before serialising, so the
            // live config keeps the new name even if saving fails. Without a current sign it
            // returns PROJECT_NOT_MATCH; exceptions are logged and become UNKNOWN_ERROR.
            EErrorCode res = EErrorCode.SUCCESS;
            try
            {
                JalnoRoTemplate template = new JalnoRoTemplate();
                JalnoRoSign czSigInfo = MagerScreenManage.Instance.GetCurrentSign();
                if (czSigInfo == null)
                {
                    return EErrorCode.PROJECT_NOT_MATCH;
                }
                JalnoRoJsonModel config = czSigInfo.GetScreenConfig();
                config.TemplateName = templateName;
                template.TemplateName = templateName;
                template.ModuleType = (int)czSigInfo.GetScreenInfo().ModelType;
                template.ScreenJson = SerializerHelper.SerializeToString(config, false);
                template.PreviewData = czSigInfo.GetPreviewData();
                string guid;
                res = prjBll.SaveTemplate(template, out guid);
            }
            catch (Exception ex)
            {
                LogHelper.Error("<SaveTemplate>", ex);
                res = EErrorCode.UNKNOWN_ERROR;
            }
            return res;
        }

        /// <summary>
        /// Switches the cloud connection to the screen whose id matches signData.Id. A new sign
        /// gets that screen's address and port; an online screen is logged into and registered
        /// under a new GUID, while an offline screen or failed login empties the current screen and
        /// returns NO_CAN_USE_REMOTE_SERVER. Either way the status, id, address and names are
        /// updated to that screen. With no match only the page cache changes and SUCCESS is
        /// returned.
        /// </summary>
        public EErrorCode ChangeSign(SignTreeItemVm signData)
        {
            EErrorCode res = EErrorCode.SUCCESS;
            JalnoRoSign czSigInfo = new JalnoRoSign();
            JalnoRoJsonModel config = czSigInfo.GetScreenConfig();
            bool findMatch = false;
            foreach (var group in MagerScreenManage.Instance.RemoteScreenList)
            {
                // findMatch ends the outer loop after the inner break, so only the first matching
                // screen is used.
                if (findMatch)
                {
                    break;
                }
                foreach (var scr in group.ScreenList)
                {
                    // ScreenId is a string, so the numeric id is formatted with D before
                    // comparing: id 12 is compared as "12".
                    if (scr.ScreenId == signData.Id.ToString("D"))
                    {
                        ConnectIp = scr.HttpRequestIp;
                        config.ConnectIp = ConnectIp;
                        config.ConnectPort = scr.HttpRequestPort;
                        var port = scr.HttpRequestPort;
                        var screenInfo = czSigInfo.GetScreenConnection();
                        screenInfo.SetConnection(ConnectIp, port);
                        if (signData.Status != (int)EErrorStatus.OFFLINE)
                        {
                            var astTask = MainHttpMethod.Instance.AccountLogin(screenInfo.BaseUrl, screenInfo.Account,
                                MainHttpMethod.Instance.CloudUser.UserName, screenInfo.Password);
                            astTask.Wait();
                            var loginResult = astTask.Result;
                            if (loginResult.ErrorCode == 0)
                            {
                                screenInfo.ApiToken = loginResult.ReturnData.Token;
                                string guid = Guid.NewGuid().ToString("N");
                                MagerScreenManage.Instance.NewScreen(guid, czSigInfo);
                            }
                            else
                            {
                                MagerScreenManage.Instance.EmptyScreen(false);
                                res = EErrorCode.NO_CAN_USE_REMOTE_SERVER;
                            }
                        }
                        else
                        {
                            MagerScreenManage.Instance.EmptyScreen(false);
                            res = EErrorCode.NO_CAN_USE_REMOTE_SERVER;
                        }
                        ConnectStatus = signData.Status;
                        CloudScreen.RemoteScreenId = signData.Id;
                        ConnectIp = scr.HttpRequestIp;

                        CloudScreen.ScreenName = scr.ScreenName;
                        CloudScreen.GroupName = group.GroupName;
                        findMatch = true;
                        break;
                    }
                }
            }
            // The cached pages belong to the previous screen, so they are dropped;
            // SelectedMenuIdSingle is unchanged, so a page is rebuilt on the next
            // ChangeSingleContent with a different id or refresh true.
            ClearPageCache();
            return res;
        }

        /// <summary>
        /// NormalCount, RiskCount, ErrorCount and OfflineCount are computed sums without setters,
        /// so they change on screen only when this runs after CloudScreen or LocalScreen counts are
        /// updated.
        /// </summary>
        public void RefreshStatusCount()
        {
            OnPropertyChanged("NormalCount");
            OnPropertyChanged("RiskCount");
            OnPropertyChanged("ErrorCount");
            OnPropertyChanged("OfflineCount");
        }

        /// <summary>
        /// Rebuilds the four-button window from AssistList. When CurrentIndex is above 1 and there
        /// are more than four items it skips CurrentIndex - 1 items; otherwise it shows the first
        /// four. Example: 7 items and CurrentIndex 3 show items 3 to 6, while CurrentIndex 6 shows
        /// items 6 and 7 only.
        /// </summary>
        public void SwitchAstBtnList()
        {
            try
            {
                if (CurrentIndex > 1 && AssistList.Count > 4)
                {
                    AssistBtnList.Clear();
                    foreach (var item in AssistList.Skip(CurrentIndex - 1).Take(4).ToList())
                    {
                        AssistBtnList.Add(item);
                    }
                }
                else
                {
                    AssistBtnList.Clear();
                    foreach (var item in AssistList.Take(4).ToList())
                    {
                        AssistBtnList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SwitchAstBtnList", ex);
            }
        }

        /// <summary>
        /// Shows the latest response time of the assist server in use. The config is reread so the
        /// current RemoteAstBaseUrl can be compared with the configured main URL: equal means the
        /// main queue, anything else the backup queue. The queue is copied and its last item, the
        /// most recent test, is used; an empty queue or a failed test (-1) shows "-".
        /// </summary>
        public void RefreshSpeed()
        {
            try
            {
                var proConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                var jalnoRoConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(proConfig);
                var queue = new List<int>();
                if (jalnoRoConfig.RemoteAstBaseUrl == MainHttpMethod.Instance.RemoteAstBaseUrl)
                {
                    foreach (var item in MagerScreenManage.Instance.MainAstDownSpeed)
                    {
                        queue.Add(item);
                    }
                }
                else
                {
                    foreach (var item in MagerScreenManage.Instance.BackAstDownSpeed)
                    {
                        queue.Add(item);
                    }
                }
                int sinitiveSpeed = -1;
                if (queue.Count > 0)
                {
                    sinitiveSpeed = queue.Last();
                }


                SpeedValue = sinitiveSpeed < 0 ? "-" : (sinitiveSpeed.ToString() + "ms");
                MainSpeedDesc = ResourceHelper.GetString("Key_当前速度") + "：" + SpeedValue;
                // Signal bars by time: below 50 ms gives 4, below 200 gives 3, below 500 gives 2,
                // anything higher 1, and no value 0. Example: 120 ms shows "120ms" and 3 bars.
                if (sinitiveSpeed < 0)
                {
                    AstSignal = 0;
                }
                else if (sinitiveSpeed < 50)
                {
                    AstSignal = 4;
                }
                else if (sinitiveSpeed < 200)
                {
                    AstSignal = 3;
                }
                else if (sinitiveSpeed < 500)
                {
                    AstSignal = 2;
                }
                else
                {
                    AstSignal = 1;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>  
        /// 停止远程协助
        /// </summary>  
        public EErrorCode DisconnectSign(AssistSignDto scrItem)
        {
            // Ends one assist appointment on the server (Status = 1) and, on success, removes the
            // screen from the manager, from AssistList and from the manager's assist list. The
            // selected key is read before the call to tell whether the removed screen was
            // selected; if so, the first remaining item becomes selected and current, or the
            // selection is cleared when none remain. A server failure returns the server's code
            // with nothing removed.
            EErrorCode res = EErrorCode.SYSTEM_BUSY;
            try
            {
                string key = string.Empty;
                if(SelectedAssistItem != null)
                {
                    key = SelectedAssistItem.SignKey;
                }
                CzRamsUpdateAppointmentParam param = new CzRamsUpdateAppointmentParam
                {
                    Id = scrItem.AppointId,
                    Status = 1,
                };
                var task = MainHttpMethod.Instance.UpdateAppointmentStatus(param);
                task.Wait();
                res = (EErrorCode)task.Result.ErrorCode;
                if (res == EErrorCode.SUCCESS)
                {
                    // Looked up before taking the lock; the removal, the list edits and the
                    // reselection then happen together under lockObj.
                    var manageScr = MagerScreenManage.Instance.AssistList.Find(x => x.AppointId == scrItem.AppointId);
                    lock (lockObj)
                    {
                        MagerScreenManage.Instance.RemoveScreen(scrItem.SignKey);
                        AssistList.Remove(scrItem);
                        MagerScreenManage.Instance.AssistList.Remove(manageScr);
                        if (key == scrItem.SignKey)
                        {
                            if (AssistList.Count == 0)
                            {
                                SelectedAssistItem = null;
                            }
                            else
                            {
                                SelectedAssistItem = AssistList[0];
                                MagerScreenManage.Instance.ChangeCurrentScreen(SelectedAssistItem.SignKey);
                            }
                        }
                    }
                    OnPropertyChanged("TotalIndex");
                    SwitchAstBtnList();
                }
            }
            catch (Exception ex)
            {
                res = EErrorCode.UNKNOWN_ERROR;
                LogHelper.Error(ex);
            }
            return res;
        }

        /// <summary>  
        /// 重连远程协助
        /// </summary>  
        public EErrorCode ReconnectSign(AssistSignDto scrItem)
        {
            // Points the sign's connection at the current RemoteAstBaseUrl, so the sign follows a
            // server switch; a sign key with no connection is skipped.
            EErrorCode res = EErrorCode.SYSTEM_BUSY;
            try
            {
                var conn = MagerScreenManage.Instance.GetSignConnection(scrItem.SignKey);
                if (conn != null)
                {
                    conn.SetMainConnection(MainHttpMethod.Instance.RemoteAstBaseUrl);
                }
            }
            catch (Exception ex)
            {
                res = EErrorCode.UNKNOWN_ERROR;
                LogHelper.Error(ex);
            }
            return res;
        }

        /// <summary>
        /// Stops the appointment list's background work when that page is shown in the remote
        /// layout.
        /// </summary>
        public void StopAssist()
        {
            var appointView = RemoteModel as AppointmentList;
            if (appointView != null)
            {
                appointView.StopBackground();
            }
        }

        /// <summary>
        /// Restarts the appointment list's background work: the running work is stopped before
        /// InitWorker starts it again.
        /// </summary>
        public void OpenAssist()
        {
            var appointView = RemoteModel as AppointmentList;
            if (appointView != null)
            {
                appointView.StopBackground();
                appointView.InitWorker();
            }
        }

        /// <summary>
        /// Rebuilds RaTree from the engineer's page permissions. The appointment list is added in
        /// every case and preselected; the service log needs permission 3 and the engineer page
        /// permission 4. Example: permissions [3] give the appointment list and the service log
        /// only.
        /// </summary>
        public void UpdateMenuRight()
        {
            MenuTreeItem appointmentList = new MenuTreeItem()
            {
                IsLeaf = true,
                IsSelected = true,
                MenuIcon = EMenuIconType.Menu_OperationOverview,
                MenuId = MENU_APPOINTMENTLIST,
                MenuName = ResourceHelper.GetString("Menu_Appointment")
            };
            MenuTreeItem serviceLog = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_Check,
                MenuId = MENU_SERVICELOG,
                MenuName = ResourceHelper.GetString("Menu_ServiceLog")
            };
            MenuTreeItem engineer = new MenuTreeItem()
            {
                IsLeaf = true,
                MenuIcon = EMenuIconType.Menu_PortMangement,
                MenuId = MENU_ENGINEER,
                MenuName = ResourceHelper.GetString("Menu_Engineer")
            };
            RaTree.Clear();
            RaTree.Add(appointmentList);
            if (MainHttpMethod.Instance.TechniqueUser.PagePermits.Contains(PERMIT_SERVICELOG))
            {
                RaTree.Add(serviceLog);
            }
            if (MainHttpMethod.Instance.TechniqueUser.PagePermits.Contains(PERMIT_ENGINEER))
            {
                RaTree.Add(engineer);
            }
        }

        /// <summary>
        /// Two queries: the first, with status "3" and one row per page, only checks whether any
        /// appointment is calling; the second, for this engineer's appointments with status "4",
        /// drops assist screens whose appointments are no longer listed. res ends as the second
        /// query's code, and an exception returns UNKNOWN_ERROR with the out values set so far.
        /// </summary>
        public EErrorCode QueryAssistData(out bool hasCalling, out bool hasDisconect)
        {
            EErrorCode res = EErrorCode.SUCCESS;
            hasCalling = false;
            hasDisconect = false;
            try
            {
                CzRamsQueryAppointmentsParam param = new CzRamsQueryAppointmentsParam();
                param.PageRow = 1;
                param.PageNo = 1;
                param.Status = "3";
                var task = MainHttpMethod.Instance.GetCustomerAppointList(param);
                task.Wait();
                var result = task.Result;
                res = (EErrorCode)result.ErrorCode;
                if (res == EErrorCode.SUCCESS)
                {
                    hasCalling = result.Data.Total > 0;
                }

                //先检查准备连接的记录，如果已经终止则移除
                param.HandlerId = MainHttpMethod.Instance.TechniqueUser.UserId;
                // The same parameter object is reused, so HandlerId is added only for this second
                // query while the page settings and status are overwritten.
                param.PageRow = 0;
                param.PageNo = 1;
                param.Status = "4";
                var taskPrepare = MainHttpMethod.Instance.GetCustomerAppointList(param);
                taskPrepare.Wait();
                result = taskPrepare.Result;
                res = (EErrorCode)result.ErrorCode;
                if (res == EErrorCode.SUCCESS)
                {
                    // Walks backwards so RemoveAt does not skip the next entry; each removal sets
                    // hasDisconect, and RefreshAssistList can later drop the matching AssistList
                    // entries.
                    for (int i = MagerScreenManage.Instance.AssistList.Count - 1; i >= 0; i--)
                    {
                        var req = MagerScreenManage.Instance.AssistList[i];
                        if (!result.Data.Records.Any(t => t.Id == req.AppointId))
                        {
                            MagerScreenManage.Instance.AssistList.RemoveAt(i);
                            hasDisconect = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res = EErrorCode.UNKNOWN_ERROR;
            }
            return res;
        }

        /// <summary>  
        /// 上传远程协助请求
        /// </summary>  
        public void UploadRequests()
        {
            // Drains MainHttpMethod.Instance.RemoteRequestQue into one batch and uploads it. The
            // count is taken once before the loop, so requests queued while draining wait for the
            // next call; null entries are dropped, and nothing is sent when the batch is empty.
            // Errors are logged.
            try
            {
                List<CzRamsRequestParam> param = new List<CzRamsRequestParam>();
                int quepCount = MainHttpMethod.Instance.RemoteRequestQue.Count;
                for (int i = 0; i < quepCount; i++)
                {
                    var dequedParam = MainHttpMethod.Instance.RemoteRequestQue.Dequeue();
                    if (dequedParam == null)
                    {
                        continue;
                    }
                    param.Add(dequedParam);
                }
                if (param.Count > 0)
                {
                    var task = MainHttpMethod.Instance.UploadAssistRequestMethod(param);
                    task.Wait();
                    var result = task.Result;
                }
            }

            catch (Exception ex)
            {
                LogHelper.Error("", ex);
            }

        }

        /// <summary>  
        /// 节点测速，node1测不通快速切换测试
        /// </summary>  
        /// <param name="hasSwitch">是否已切换节点</param>
        /// <returns>错误码</returns>
        public EErrorCode TestAssistServerSpeed(out bool hasSwitch)
        {
            // Probes the main and backup assist servers from prjConfig.json, records availability
            // and response time in the queues RefreshSpeed reads, and fails over. A server with an
            // empty URL is not tested and keeps its previous availability flag. The switch goes to
            // the other server only when the one in use is down and the other is up, and each open
            // assist screen is then reconnected under lockObj.
            hasSwitch = false;
            EErrorCode res = EErrorCode.SUCCESS;
            try
            {
                var proConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                projectConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(proConfig);
                if (!string.IsNullOrEmpty(projectConfig.RemoteAstBaseUrl))
                {
                    var task = MainHttpMethod.Instance.TestUrlConnect(projectConfig.RemoteAstBaseUrl);
                    task.Wait();
                    var result = task.Result;
                    // A failed probe enqueues -1, which RefreshSpeed shows as "-" with no signal
                    // bars.
                    if (result.ErrorCode != 0)
                    {
                        MagerScreenManage.Instance.IsMainAvailable = false;
                        MagerScreenManage.Instance.MainAstDownSpeed.Enqueue(-1);
                    }
                    else
                    {
                        MagerScreenManage.Instance.IsMainAvailable = true;
                        MagerScreenManage.Instance.MainAstDownSpeed.Enqueue((int)result.ResponseMiliSecond);
                    }

                }
                if (!string.IsNullOrEmpty(projectConfig.RemoteAstBackupUrl))
                {
                    var task = MainHttpMethod.Instance.TestUrlConnect(projectConfig.RemoteAstBackupUrl);
                    task.Wait();
                    var result = task.Result;

                    if (result.ErrorCode != 0)
                    {
                        MagerScreenManage.Instance.IsBackAvailable = false;
                        MagerScreenManage.Instance.BackAstDownSpeed.Enqueue(-1);
                    }
                    else
                    {
                        MagerScreenManage.Instance.IsBackAvailable = true;
                        MagerScreenManage.Instance.BackAstDownSpeed.Enqueue((int)result.ResponseMiliSecond);
                    }
                }
                // Example: main in use, main fails, backup answers in 80 ms: the URL switches to
                // backup and hasSwitch is true. The second check then sees backup in use and
                // backup available, so it does not switch back in the same call.
                if (MainHttpMethod.Instance.RemoteAstBaseUrl == projectConfig.RemoteAstBaseUrl &&
                    !MagerScreenManage.Instance.IsMainAvailable &&
                    MagerScreenManage.Instance.IsBackAvailable)
                {
                    hasSwitch = true;
                    MainHttpMethod.Instance.RemoteAstBaseUrl = projectConfig.RemoteAstBackupUrl;
                    lock (lockObj)
                    {
                        if (AssistList.Count > 0)
                        {
                            foreach (var item in AssistList)
                            {
                                ReconnectSign(item);
                            }
                        }
                    }
                }
                if (MainHttpMethod.Instance.RemoteAstBaseUrl == projectConfig.RemoteAstBackupUrl &&
                    !MagerScreenManage.Instance.IsBackAvailable &&
                    MagerScreenManage.Instance.IsMainAvailable)
                {
                    hasSwitch = true;
                    MainHttpMethod.Instance.RemoteAstBaseUrl = projectConfig.RemoteAstBaseUrl;
                    lock (lockObj)
                    {
                        if (AssistList.Count > 0)
                        {
                            foreach (var item in AssistList)
                            {
                                ReconnectSign(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res = EErrorCode.UNKNOWN_ERROR;

            }
            return res;
        }

        /// <summary>
        /// Manual switch to a given assist URL; the same URL returns false and changes nothing,
        /// otherwise each open assist screen is reconnected under lockObj.
        /// </summary>
        public bool SwitchAstUrl(string assistUrl)
        {
            bool hasSwitch = false;
            if (MainHttpMethod.Instance.RemoteAstBaseUrl != assistUrl)
            {
                hasSwitch = true;
                MainHttpMethod.Instance.RemoteAstBaseUrl = assistUrl;
                //重连
                lock (lockObj)
                {
                    if (AssistList.Count > 0)
                    {
                        foreach (var item in AssistList)
                        {
                            ReconnectSign(item);
                        }
                    }
                }
            }
            return hasSwitch;
        }

        /// <summary>  
        /// 检查更新
        /// </summary>  
        /// <param name="needUpdate">需要更新</param>
        /// <param name="updateType">资源类型</param>
        /// <param name="serverVersion">发布版本</param>
        /// <returns>是否需要更新</returns>
        public bool CheckUpdate(bool needUpdate, EUpdateResource updateType, out string serverVersion)
        {
            // Reports whether the server has a newer version of the given resource. With
            // needUpdate false, the ignore date set by SetIngore suppresses the check for the rest
            // of that day, using the same yyyy-MM-dd text. Connection errors, an empty list or no
            // entry for the type give false. SwSign is compared against the manager's Version and
            // UpgradeTool against the installed tool's file version; any other type gives false
            // but still returns serverVersion.
            bool hasUpdate = false;
            serverVersion = string.Empty;
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            if (userConfig.UpdateIgnore == today && !needUpdate)
            {
                //忽略式则不提醒升级
                return hasUpdate;
            }
            var task = MainHttpMethod.Instance.GetSystemVersions();
            task.Wait();
            var result = task.Result;
            if (result.ErrorCode != 0)
            {
                //升级服务器连接出错
                return hasUpdate;
            }
            var res = result.Data;
            if (res == null || res.Count == 0)
            {
                //无需要升级的程序
                return hasUpdate;
            }
            // Only the first entry with the matching resource type is considered.
            var needUpdateFile = res.FirstOrDefault(t => t.ResourceType == (int)updateType);
            if (needUpdateFile == null)
            {
                return hasUpdate;
            }

            serverVersion = needUpdateFile.VersionNo;
            if (updateType == EUpdateResource.SwSign)
            {
                hasUpdate = CompareVersions(jalnoRo.ScreenModel.MagerScreenManage.Instance.Version, serverVersion);
            }
            else if (updateType == EUpdateResource.UpgradeTool)
            {
                var workDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgradeTool");
                string upgradeExePath = Path.Combine(workDir, "jalnoRoUpgradeTool.exe");
                var curupgradeVersion = GetExeVersion(upgradeExePath);
                hasUpdate = CompareVersions(curupgradeVersion, serverVersion);
            }
            return hasUpdate;
        }

        /// <summary>
        /// Marks today as ignored. UpdateType is set to Nothing before the file work, so it takes
        /// effect even if reading or writing userConfig.json fails. The file is reread, changed and
        /// written back, and the field is replaced with the reread copy so CheckUpdate sees the new
        /// date at once; the local string named userConfig shadows the field, hence
        /// this.userConfig.
        /// </summary>
        public void SetIngore()
        {
            jalnoRo.ScreenModel.MainHttpMethod.Instance.UpdateType = EUpdateType.Nothing;
            try
            {
                string userPath = Path.Combine(Directory.GetCurrentDirectory(), "userConfig.json");
                var userConfig = File.ReadAllText(userPath, Encoding.UTF8);
                this.userConfig = SerializerHelper.DeserializeToObject<JalnoRoUserConfig>(userConfig);
                this.userConfig.UpdateIgnore = DateTime.Today.ToString("yyyy-MM-dd");
                userConfig = SerializerHelper.SerializeToString(this.userConfig);
                File.WriteAllText(userPath, userConfig);
            }
            catch (Exception ex)
            {
                LogHelper.Error("<SetIngore>", ex);
            }
        }

        /// <summary>
        /// Downloads the upgrade tool archive to Temp/&lt;new GUID&gt;/upgrade.tar, extracts it
        /// into an extract folder beside it and copies the result over UpgradeTool, overwriting
        /// files. A failed download returns false before extracting; a failed extraction returns
        /// false with the temp files left; a failed copy passes the temp path and the extract
        /// folder to FileHelper's delete methods.
        /// </summary>
        public bool UpgradeToolReplace(string version)
        {
            bool res = false;
            string guid = Guid.NewGuid().ToString("D");
            string tempFilePath = Path.Combine(Directory.GetCurrentDirectory(), "Temp", guid);
            string workDir = Path.Combine(Directory.GetCurrentDirectory(), "UpgradeTool");
            if (!Directory.Exists(tempFilePath))
            {
                Directory.CreateDirectory(tempFilePath);
            }
            string tarFile = Path.Combine(tempFilePath, "upgrade.tar");
            var task1 = MainHttpMethod.Instance.DownloadUpdateFile(tarFile, (int)EUpdateResource.UpgradeTool, version);
            task1.Wait();
            var eCode = task1.Result;
            if (eCode != EErrorCode.SUCCESS)
            {
                return false;
            }
            var extractDir = Path.Combine(tempFilePath, "extract");
            jalnoRo.Common.FileHelper.CreateDirectory(extractDir);
            res = jalnoRo.Common.FileZipHelper.ExtractTarGz(tarFile, extractDir);
            if (res)
            {
                DirectoryInfo dir = new DirectoryInfo(extractDir);
                var files = dir.GetFileSystemInfos();
                // An archive whose contents are a single top-level folder is unwrapped: for
                // extract/abc/... the copy starts from extract/abc, so UpgradeTool receives abc's
                // contents rather than a nested abc folder.
                if (files.Length == 1)
                {
                    if (files[0] is DirectoryInfo)
                    {
                        var guidF = files[0].Name;
                        extractDir = Path.Combine(extractDir, guidF);
                    }
                }
                res = CopyDirToDir(extractDir, workDir);
                if (!res)
                {
                    jalnoRo.Common.FileHelper.DeleteFile(tempFilePath);
                    jalnoRo.Common.FileHelper.DeleteDir(extractDir);
                }
            }
            return res;
        }


        #region privateMethod
        /// <summary>
        /// Compares with System.Version, so parts are compared as numbers: current 1.2.9 against
        /// server 1.2.10 reports an update, while equal versions or a newer local one report none.
        /// Both strings must parse as a version, otherwise the constructor throws and CheckUpdate
        /// does not catch it.
        /// </summary>
        private bool CompareVersions(string curVer, string serverVer)
        {
            bool hasUpdate = false;

            Version serverV = new Version(serverVer);
            Version curV = new Version(curVer);

            if (curV.CompareTo(serverV) < 0)
            {
                hasUpdate = true;
            }
            return hasUpdate;
        }

        /// <summary>
        /// Copies the top-level files of the source into the destination, overwriting existing
        /// ones, then each subfolder through FileHelper.DirectoryCopy, skipping folders named in
        /// exceptFolder. The destination is created if missing. Any exception is logged and gives
        /// false, and files already copied stay in place.
        /// </summary>
        private bool CopyDirToDir(string sourceDirPath, string destDirPath, params string[] exceptFolder)
        {
            bool res = false;
            try
            {
                if (!Directory.Exists(destDirPath))
                {
                    Directory.CreateDirectory(destDirPath);
                }

                // 获取目录下（不包含子目录）的文件和子目录
                string[] files = Directory.GetFiles(sourceDirPath);
                string[] dirs = Directory.GetDirectories(sourceDirPath);

                // 复制主目录下所有文件
                foreach (string file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    File.Copy(file, Path.Combine(destDirPath, fileInfo.Name), true);
                }

                // 复制所有子目录
                foreach (string folder in dirs)
                {
                    DirectoryInfo folderInfo = new DirectoryInfo(folder);
                    if (exceptFolder != null && exceptFolder.Contains(folderInfo.Name))
                    {
                        continue;
                    }
                    jalnoRo.Common.FileHelper.DirectoryCopy(Path.Combine(sourceDirPath, folderInfo.Name), Path.Combine(destDirPath, folderInfo.Name));
                }
                res = true;
            }
            catch (Exception ex)
            {
                res = false;
                jalnoRo.Common.LogHelper.Error(ex);
            }
            return res;
        }

        /// <summary>
        /// Reads the file version resource of the executable for CheckUpdate's UpgradeTool
        /// comparison.
        /// </summary>
        private string GetExeVersion(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "0.0.0.0";     //未安装升级工具时视为最低版本
            }

            FileVersionInfo fileVer = FileVersionInfo.GetVersionInfo(filePath);
            if (fileVer != null)
            {
                return fileVer.FileVersion;
            }
            else
            {
                return "";
            }
        }

        #endregion
    }
}
