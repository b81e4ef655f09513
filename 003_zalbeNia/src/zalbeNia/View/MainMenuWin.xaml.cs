/*
 * Code-behind for the main window: it turns menu clicks, tree selections, toolbar buttons and list
 * events into calls on MainMenuVm, which holds the layout number (DrawLayoutType), the selected
 * menu ids and the page content, while this class handles dialogs, focus, popups and four
 * BackgroundWorkers. The settings worker waits 40 seconds and then refreshes warning, system,
 * advanced and chromaticity settings. RestartSettingWorker restarts it after each project,
 * template, screen or login change, and its completion refreshes whichever settings page is
 * showing. The upgrade check runs once after the first render. The assist-polling and speed-tick
 * workers run only for LoginType 2 and stop through the shared cts token or CancelAsync. Closing
 * saves the user file and may log out; once the window is closed, the upgrade tool is launched if
 * an update type was chosen.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.UserControls;
using zalbeNia.UserControls.Adorners;
using zalbeNia.UserControls.Advanced;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using Panuon.WPF.UI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace zalbeNia.View
{
    /// <summary>
    /// MainMenuWin.xaml 的交互逻辑
    /// </summary>
    public partial class MainMenuWin
    {
        /// <summary>
        /// Created in the constructor and set as DataContext, so bindings and every handler share
        /// this one instance for layout, menu and screen state.
        /// </summary>
        private MainMenuVm _viewModel;
        /// <summary>
        /// Reads settings from the current screen after a fixed delay. It is started only from
        /// RestartSettingWorker or SelectChanged_Sign, and both check IsBusy first, because
        /// RunWorkerAsync throws while a run is in progress.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _settingBgWorker;
        /// <summary>
        /// Polls remote-assist data roughly every 10 seconds while LoginType is 2. It reports
        /// results only as progress codes 1 to 4, which BgWorker_AssistChanged handles on the UI
        /// thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _assistBgWorker;
        /// <summary>
        /// Runs once from WindowX_ContentRendered; its DoWork puts a CheckUpgradeResult in e.Result
        /// for the completion handler to act on.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _upgradeBgWorker;
        /// <summary>
        /// Reports a tick every 2 seconds so the displayed speed is refreshed on the UI thread; it
        /// runs only after a LoginType 2 login.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _speedWorker;
        /// <summary>
        /// Replaced with a new source on each login in UserLoginScreen. Its token is the argument
        /// of both the assist and speed workers, so one Cancel call in logout or server change ends
        /// both loops.
        /// </summary>
        private System.Threading.CancellationTokenSource cts;
        /// <summary>
        /// Holds the single hover adorner currently shown on a screen label, so Scr_RemoveAdorner
        /// can remove the same instance that Scr_AddAdorner added.
        /// </summary>
        private ScreenLabelAdorner labelAdorner;

        public MainMenuWin()
        {
            this.Top = 50;
            // Left is 20% of the width left over beside an 800-pixel-wide window. For example, a
            // 1920-wide work area gives (1920 - 800) * 0.2 = 224, and Top is fixed at 50.
            this.Left = (SystemParameters.WorkArea.Width - 800) * 0.2;
            InitializeComponent();
            // Workers are created and wired before the view model and DataContext exist, so no
            // handler can find a worker field null.
            InitWorker();
            // WindowX gives the view model a reference back to this window.
            _viewModel = new MainMenuVm() { WindowX = this };
            DataContext = _viewModel;
        }

        /// <summary>
        /// 初始化后台线程
        /// </summary>
        private void InitWorker()
        {
            //读取屏信息相关的后台线程
            _settingBgWorker = new System.ComponentModel.BackgroundWorker();
            // No progress reporting. Completion goes to BgWorker_RunWorkerCompleted, which
            // BackgroundWorker raises on the context that called RunWorkerAsync;
            // RestartSettingWorker starts it through the dispatcher for that reason.
            _settingBgWorker.WorkerReportsProgress = false;
            _settingBgWorker.WorkerSupportsCancellation = true;
            _settingBgWorker.DoWork += BgWorker_DoWork;
            _settingBgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            //检查升级
            _upgradeBgWorker = new System.ComponentModel.BackgroundWorker();
            // Cancellation is enabled but never requested; the completion handler still checks
            // e.Cancelled before it shows the update prompt.
            _upgradeBgWorker.WorkerReportsProgress = false;
            _upgradeBgWorker.WorkerSupportsCancellation = true;
            _upgradeBgWorker.DoWork += BgWorker_CheckUpgrade;
            _upgradeBgWorker.RunWorkerCompleted += BgWorker_CheckUpgradeCompleted;
            //刷新远程协助列表相关的后台线程
            _assistBgWorker = new System.ComponentModel.BackgroundWorker();
            // Progress reporting must stay enabled, because BgWorker_CheckRemote passes everything
            // through ReportProgress codes. No completion handler is attached.
            _assistBgWorker.WorkerReportsProgress = true;
            _assistBgWorker.WorkerSupportsCancellation = true;
            _assistBgWorker.DoWork += BgWorker_CheckRemote;
            _assistBgWorker.ProgressChanged += BgWorker_AssistChanged;
            //测试网速相关的后台线程
            _speedWorker = new System.ComponentModel.BackgroundWorker();
            // The progress value carries no data; it only signals the 2-second tick, and the loop
            // stops through the token argument or CancelAsync.
            _speedWorker.WorkerReportsProgress = true;
            _speedWorker.WorkerSupportsCancellation = true;
            _speedWorker.DoWork += BgWorker_TestSpeed;
            _speedWorker.ProgressChanged += BgWorker_TestSpeedChanged;
        }

        #region Window

        /// <summary>
        /// Runs after the first render. The view model is initialised, then the project dialog
        /// opens in first-open mode. Because that dialog is modal, the upgrade check starts only
        /// after it closes, so any update prompt appears after the project choice.
        /// </summary>
        private void WindowX_ContentRendered(object sender, EventArgs e)
        {
            _viewModel.InitWin();
            OpenProjectWin(true);
            _upgradeBgWorker.RunWorkerAsync();
        }

        private void WindowX_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // LoginType above 0 means a session is active. The user must confirm, and any answer
            // other than OK cancels the close and leaves the session untouched.
            if (MainHttpMethod.Instance.LoginType > 0)
            {
                var result = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.EMessageCode_23);
                if (result != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }
                _viewModel.SaveUserFile();      //注销前记下登录账号与所连屏
                // Logout gets the current LoginType, so it knows which kind of session to end.
                _viewModel.Logout(MainHttpMethod.Instance.LoginType);
            }
            // Runs on every close that was not cancelled. On a logged-in close the user file is
            // therefore written twice, once before and once after logout.
            _viewModel.SaveUserFile();
        }

        private void WindowX_Closed(object sender, EventArgs e)
        {
            // The stream is stopped before the upgrade tool may start, and this runs on every
            // close whether or not an update is pending.
            _viewModel.StopStream();
            //系统显示升级步骤
            if (MainHttpMethod.Instance.UpdateType != EUpdateType.None)
            {
                string exePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgradeTool",
                    "jalnoRoUpgradeTool.exe");
                int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                // The -ut value is the integer of the update type, -pid is this process id, and
                // -tk is the upgrade token; the string ends with a trailing space.
                var args = $"-ut={(int)MainHttpMethod.Instance.UpdateType} -pid={pid} -tk={MainHttpMethod.Instance.UpgradeToken} ";
                // If the tool is absent, the application simply exits without updating;
                // StartUpdater checks the same path again.
                if (System.IO.File.Exists(exePath))
                {
                    StartUpdater(exePath, args);
                }
            }
        }

        #endregion

        #region 左侧菜单切换

        /// <summary>
        /// 单屏菜单
        /// </summary>
        private void Single_Click(object sender, RoutedEventArgs e)
        {
            // LoginType 2 is the assist session. Here the window first switches back to the local
            // screen, and only if that succeeds does it reload the last single menu page and
            // restart the settings worker for that screen.
            if (MainHttpMethod.Instance.LoginType == 2)
            {
                //远程维护情况下进入单屏维护
                if (MagerScreenManage.Instance.ChangeToLocalScreen())
                {
                    var rst = _viewModel.ChangeSingleContent(_viewModel.SelectedMenuIdSingle, true);
                    if (rst == EErrorCode.EErrorCode_NONE)
                    {
                        _viewModel.LoadData();
                    }
                    RestartSettingWorker();
                }
            }

            // Cleanup depends on the layout being left. Leaving layout 3 stops assist and reloads
            // data, and leaving layout 4 drops the selected assist item and cached pages. Both run
            // before DrawLayoutType is changed, so the checks see the old value.
            if (_viewModel.DrawLayoutType == 3)
            {
                _viewModel.StopAssist();
                _viewModel.LoadData();
            }
            else if (_viewModel.DrawLayoutType == 4)
            {
                _viewModel.SelectedAssistItem = null;
                _viewModel.ClearPageCache();
            }

            // The layout number is set before SetMenuTitle, as in the other two menu handlers, so
            // the title is computed for the new layout.
            _viewModel.DrawLayoutType = 1;
            _viewModel.SetMenuTitle();
        }

        /// <summary>
        /// 多屏菜单
        /// </summary>
        private void Multi_Click(object sender, RoutedEventArgs e)
        {
            // Leaving layout 4 drops the selected assist item and the cached pages, as in
            // Single_Click and Remote_Click.
            if (_viewModel.DrawLayoutType == 4)
            {
                _viewModel.SelectedAssistItem = null;
                _viewModel.ClearPageCache();
            }

            _viewModel.DrawLayoutType = 2;
            // A selected multi menu id of 0 means no multi page has been shown yet, so the first
            // visit loads menu 2010. Later visits keep whatever page was chosen last.
            if (_viewModel.SelectedMenuIdMulti == 0)
            {
                _viewModel.ChangeMultiContent(2010, false);
            }
            _viewModel.SetMenuTitle();
        }

        /// <summary>
        /// 远程菜单
        /// </summary>
        private void Remote_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.DrawLayoutType == 4)
            {
                _viewModel.SelectedAssistItem = null;
                _viewModel.ClearPageCache();
            }
            _viewModel.DrawLayoutType = 3;
            // Id 0 loads the default page 3010. If 3010 is already selected, OpenAssist is called
            // instead of reloading the page, and any other id is kept as is.
            if (_viewModel.SelectedMenuIdRemote == 0)
            {
                _viewModel.ChangeRemoteContent(3010, false);
            }
            else if (_viewModel.SelectedMenuIdRemote == 3010)
            {
                _viewModel.OpenAssist();
            }

            _viewModel.SetMenuTitle();
        }

        /// <summary>
        /// 显示主菜单
        /// </summary>
        private void ShowWinMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the button's own context menu below it on a normal click, which otherwise
            // opens only on right click.
            if (sender is Button btn)
            {
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                btn.ContextMenu.IsOpen = true;
            }
        }

        #endregion

        #region 多屏菜单栏

        /// <summary>
        /// 多屏菜单项变化
        /// </summary>
        private void MenuChanged_Multi(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selection changes raised before the window has loaded are ignored, so filling the
            // tree at startup does not load pages.
            if (!IsLoaded)
            {
                return;
            }

            // A leaf item loads its page; a branch item is only expanded. An exception from
            // loading is shown in a message box instead of reaching the dispatcher.
            if (e.NewValue is MenuTreeItem item)
            {
                _viewModel.MenuSelItem = item;
                if (item.IsLeaf)
                {
                    try
                    {
                        _viewModel.ChangeMultiContent(item.MenuId, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    item.IsExpanded = true;
                }
            }
        }

        #endregion

        #region 单屏菜单栏

        /// <summary>
        /// 单屏菜单项变化
        /// </summary>
        private void MenuChanged_Single(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!IsLoaded)
            {
                return;
            }

            // Unlike the multi and remote trees, a branch selected here is not expanded;
            // Menu_Select toggles expansion instead. For a leaf, LoadData runs only when
            // ChangeSingleContent returns EErrorCode_NONE.
            if (e.NewValue is MenuTreeItem item)
            {
                _viewModel.MenuSelItem = item;
                if (item.IsLeaf)
                {
                    try
                    {
                        if(_viewModel.ChangeSingleContent(item.MenuId, false) == EErrorCode.EErrorCode_NONE)
                        {
                            _viewModel.LoadData();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void Menu_Select(object sender, MouseButtonEventArgs e)
        {
            // Toggles a branch item when the click lands on the TextBlock named gdText or on a
            // Border, and the DataContext must then be a MenuTreeItem. Clicks on other elements,
            // and clicks on leaf items, change nothing.
            if (e.OriginalSource is System.Windows.Controls.TextBlock)
            {
                var element = e.OriginalSource as System.Windows.Controls.TextBlock;
                if (element.Name == "gdText")
                {
                    var item = element.DataContext as MenuTreeItem;
                    if (!item.IsLeaf)
                    {
                        var isExp = item.IsExpanded;
                        item.IsExpanded = !isExp;
                    }
                }
            }
            else if (e.OriginalSource is Border)
            {
                var element = e.OriginalSource as Border;
                var item = element.DataContext as MenuTreeItem;
                if (!item.IsLeaf)
                {
                    var isExp = item.IsExpanded;
                    item.IsExpanded = !isExp;
                }
            }
        }

        private void DoubleClick_Menu(object sender, MouseButtonEventArgs e)
        {
            // Marks the double click as handled so it travels no further along its route.
            e.Handled = true;
        }

        #endregion

        #region 顶部菜单

        /// <summary>
        /// 导入工程
        /// </summary>
        private void BtnClick_ImportProject(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 读取工程
        /// </summary>
        private void BtnClick_ReadProject(object sender, RoutedEventArgs e)
        {
            // Asks for an address in EditIpWindow mode 1, filled in with the last address that was
            // read successfully when one is stored. On OK, a new JalnoRoSign is built on that
            // connection and becomes the local screen.
            try
            {
                var win = Window.GetWindow(this);
                EditIpWindow editIpWin = new EditIpWindow(1)
                {
                    Owner = win
                };
                var editIpVm = editIpWin.DataContext as EditIpVm;
                //显示上次连接成功的ip
                if (!string.IsNullOrEmpty(_viewModel.ReadIp))
                {
                    editIpVm.ConnectIp.SetAddress(_viewModel.ReadIp);
                }
                if (editIpWin.ShowDialog() == true)
                {
                    CzConnectInfo connection = editIpVm.GetConnection();
                    var sign = new JalnoRoSign();
                    sign.SetConnection(connection);
                    _viewModel.ReadIp = connection.Address;     //保存读取的ip
                    // The screen config takes the address and port that were entered, with the
                    // port cast to int, so later reads use what the user typed.
                    var mageConfig = sign.GetScreenConfig();
                    mageConfig.ConnectIp = connection.Address; //mark和手动设置ip有关
                    mageConfig.ConnectPort = (int)connection.Port;
                    // The new sign replaces the local screen before the cloud screen name and
                    // group are reset to the default resource strings and the status is set.
                    MagerScreenManage.Instance.RestLocalScreen(sign);
                    _viewModel.CloudScreen.ScreenName = ResourceHelper.GetString("Key_缺省屏");
                    _viewModel.CloudScreen.GroupName = ResourceHelper.GetString("Key_缺省组");
                    _viewModel.SetLocalScreenStatus(EErrorStatus.EErrorStatus_正常);
                    // The pending box covers ReadLayoutSetting. On failure it is closed and a
                    // warning is shown, but the flow still moves on to layout 1, clears the cache
                    // and restarts the settings worker.
                    var pb = MsgBoxHelper.PendingBox(sender, EPendingCode.EPendingCode_Loading);
                    var rst = _viewModel.ReadLayoutSetting();
                    if (rst != EErrorCode.EErrorCode_NONE)
                    {
                        pb.Close();
                        MsgBoxHelper.WarningBox(this, rst);
                    }

                    _viewModel.DrawLayoutType = 1;
                    _viewModel.ClearPageCache();
                    RestartSettingWorker();
                    pb.Close();
                    // Page 1011 is loaded with the true flag. The first single tree item is
                    // focused only if its container has been generated, because ContainerFromItem
                    // returns null otherwise.
                    rst = _viewModel.ChangeSingleContent(1011, true);
                    if (rst == EErrorCode.EErrorCode_NONE)
                    {
                        TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                        if (tvi != null)
                        {
                            tvi.Focus();
                        }
                        _viewModel.LoadData();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception in this flow is logged and not shown to the user.
                LogHelper.Error("ReadProject", ex);
            }
        }

        /// <summary>
        /// 保存工程
        /// </summary>
        private void BtnClick_SaveProject(object sender, RoutedEventArgs e)
        {
            // Saving needs a current screen. Without one, an EErrorCode_NotSignScreen warning is
            // shown and no name dialog opens.
            var cur = MagerScreenManage.Instance.GetCurrentScreenInfo();
            if (cur == null)
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.EErrorCode_NotSignScreen);
                return;
            }
            var win = Window.GetWindow(this);
            // InputNameWindow mode 2 is used here, while BtnClick_SaveAsTemplate uses mode 1. The
            // entered NameContent is passed to SaveProject, whose error code picks between a
            // success notice and a warning.
            var inputName = new InputNameWindow(2)
            {
                Owner = win
            };
            if (inputName.ShowDialog() == true)
            {
                var inputVm = inputName.DataContext as InputNameVm;
                var rst = _viewModel.SaveProject(inputVm.NameContent);
                if (rst == EErrorCode.EErrorCode_NONE)
                {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.EMessageCode_Success);
                }
                else
                {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }

        /// <summary>
        /// 打开工程
        /// </summary>
        private void BtnClick_OpenProject(object sender, RoutedEventArgs e)
        {
            // Uses the startup dialog with firstOpen false, so cancelling it leaves the current
            // screen and page as they are.
            OpenProjectWin();
        }

        /// <summary>
        /// 新建工程
        /// </summary>
        private void BtnClick_NewProject(object sender, RoutedEventArgs e)
        {
            // A confirmed new project sets the status to EErrorStatus_正常, returns to layout 1 with
            // an empty page cache, and loads page 1011 with the first single tree item focused.
            var win = Window.GetWindow(this);
            var newProject = new NewProjectWindow()
            {
                Owner = win
            };
            if (newProject.ShowDialog() == true)
            {
                _viewModel.SetLocalScreenStatus(EErrorStatus.EErrorStatus_正常);
                _viewModel.DrawLayoutType = 1;
                _viewModel.ClearPageCache();
                var rst = _viewModel.ChangeSingleContent(1011, true);
                if (rst == EErrorCode.EErrorCode_NONE)
                {
                    TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                    if (tvi != null)
                    {
                        tvi.Focus();
                    }
                    _viewModel.LoadData();
                }
            }
        }

        /// <summary>
        /// 保存为模板
        /// </summary>
        private void BtnClick_SaveAsTemplate(object sender, RoutedEventArgs e)
        {
            // Same flow as BtnClick_SaveProject: it needs a current screen, then takes a name from
            // InputNameWindow mode 1 and passes it to SaveTemplate.
            var cur = MagerScreenManage.Instance.GetCurrentScreenInfo();
            if (cur == null)
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.EErrorCode_NotSignScreen);
                return;
            }
            var win = Window.GetWindow(this);
            var inputName = new InputNameWindow(1)
            {
                Owner = win
            };
            if (inputName.ShowDialog() == true)
            {
                var inputVm = inputName.DataContext as InputNameVm;
                var rst = _viewModel.SaveTemplate(inputVm.NameContent);
                if (rst == EErrorCode.EErrorCode_NONE)
                {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.EMessageCode_Success);
                }
                else
                {
                    MsgBoxHelper.WarningBox(sender, rst);
                }
            }
        }

        /// <summary>
        /// 打开模板
        /// </summary>
        private void BtnClick_OpenTemplate(object sender, RoutedEventArgs e)
        {
            // A confirmed template restarts the settings worker first. It then resets the default
            // screen and group names, status, layout and page cache, and loads page 1011, as
            // OpenProjectWin does.
            var win = Window.GetWindow(this);
            var tempWin = new OpenTemplateWindow()
            {
                Owner = win
            };
            if (tempWin.ShowDialog() == true)
            {
                RestartSettingWorker();
                _viewModel.CloudScreen.ScreenName = ResourceHelper.GetString("Key_缺省屏");
                _viewModel.CloudScreen.GroupName = ResourceHelper.GetString("Key_缺省组");
                _viewModel.SetLocalScreenStatus(EErrorStatus.EErrorStatus_正常);
                _viewModel.DrawLayoutType = 1;
                _viewModel.ClearPageCache();
                var rst = _viewModel.ChangeSingleContent(1011, true);
                if (rst == EErrorCode.EErrorCode_NONE)
                {
                    TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                    if (tvi != null)
                    {
                        tvi.Focus();
                    }
                    _viewModel.LoadData();
                }
            }
        }

        /// <summary>
        /// 应用语言为中文
        /// </summary>
        private void BtnClick_TransZH(object sender, RoutedEventArgs e)
        {
            // The change is queued on the dispatcher, so it runs after this click handler returns.
            // The stored language is set before the resources are switched, and then the window is
            // asked to redraw.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MagerScreenManage.Instance.Language = "zh";
                ResourceHelper.ChangeSystemLanguage("zh");
                this.InvalidateVisual();
            }));
        }

        /// <summary>
        /// 应用语言为英文
        /// </summary>
        private void BtnClick_TransEN(object sender, RoutedEventArgs e)
        {
            // Same as BtnClick_TransZH with "en".
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MagerScreenManage.Instance.Language = "en";
                ResourceHelper.ChangeSystemLanguage("en");
                this.InvalidateVisual();
            }));
        }

        #endregion

        #region 工具栏

        /// <summary>
        /// 登录
        /// </summary>
        private void BtnClick_User(object sender, RoutedEventArgs e)
        {
            // LoginType 0 means no session. After a confirmed login dialog, UserLoginScreen runs
            // under a pending box, and any result other than NONE is shown as a warning. With a
            // session active, the button opens its context menu instead.
            if (MainHttpMethod.Instance.LoginType == 0)
            {
                var win = new CloudAccountLogin()
                {
                    Owner = Window.GetWindow(this)
                };
                if (win.ShowDialog() == true)
                {
                    var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.EPendingCode_Loading);
                    var rst = UserLoginScreen();
                    pbBox.Close();
                    if (rst != EErrorCode.EErrorCode_NONE)
                    {
                        MsgBoxHelper.WarningBox(sender, rst);
                    }
                }
            }
            else
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    btn.ContextMenu.PlacementTarget = btn;
                    btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    btn.ContextMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void BtnClick_CheckUpdate(object sender, RoutedEventArgs e)
        {
            // Checks the tool resource with the true flag behind a pending box. When a newer
            // version exists, No records the ignore setting. Yes or OK sets UpdateType Tool and
            // closes the window, so WindowX_Closed launches the upgrade tool; any other answer
            // does nothing.
            var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.EPendingCode_Loading);
            var rst = _viewModel.CheckUpdate(true, EUpdateResource.tool, out var serverVersion);
            pbBox.Close();
            if (rst)
            {
                // The message key is built from the enum's integer, so a value n reads resource
                // EMessageCode_n, and the server version fills its format placeholder.
                var conStr = string.Format(ResourceHelper.GetString("EMessageCode_" + ((int)EMessageCode.EMessageCode_CheckUpdataNow).ToString()), serverVersion);
                var resBox = MsgBoxHelper.SelectedConfirmBox(Window.GetWindow(this), ResourceHelper.GetString("Key_今天不再提醒"), conStr);
                if (resBox == MessageBoxResult.No)
                {
                    _viewModel.SetIngore();
                }
                else if (resBox == MessageBoxResult.Yes || resBox == MessageBoxResult.OK)
                {
                    MainHttpMethod.Instance.UpdateType = EUpdateType.Tool;
                    Close();
                }
            }
            else
            {
                MsgBoxHelper.InfoBox(sender, EMessageCode.EMessageCode_LastUpdate);
            }
        }

        /// <summary>
        /// 切换服务器
        /// </summary>
        private void BtnClick_ServerSetting(object sender, RoutedEventArgs e)
        {
            // After a new server address is confirmed, an active session is logged out. The shared
            // token is cancelled and the assist worker is asked to stop before the view model
            // switches URLs, so no polling runs against the old server's session.
            var win = new CzServerUrlWindow
            {
                Owner = Window.GetWindow(this)
            };
            if (win.ShowDialog() == true)
            {
                if (MainHttpMethod.Instance.LoginType > 0)
                {
                    _viewModel.Logout(MainHttpMethod.Instance.LoginType);
                    cts.Cancel();
                    _viewModel.TestSpeed = false;
                    if(_assistBgWorker.IsBusy)
                    { 
                        _assistBgWorker.CancelAsync(); 
                    }
                }

                _viewModel.ResetServerUrl();
            }
        }

        /// <summary>
        /// 个人设置
        /// </summary>
        private void BtnClick_UserProfile(object sender, RoutedEventArgs e)
        {
            // The shown user name is refreshed after the dialog closes, whatever its result: from
            // CloudUser for LoginType 1 and from TechniqueUser for LoginType 2. With no session
            // the text is left alone.
            var win = new UserProfileWindow()
            {
                Owner = Window.GetWindow(this)
            };
            win.ShowDialog();
            if (MainHttpMethod.Instance.LoginType == 1)
            {
                _viewModel.UserText = MainHttpMethod.Instance.CloudUser.UserName;
            }
            else if (MainHttpMethod.Instance.LoginType == 2)
            {
                _viewModel.UserText = MainHttpMethod.Instance.TechniqueUser.UserName;
            }
        }

        #endregion

        #region 菜单三按钮注销

        /// <summary>
        /// 注销
        /// </summary>
        private void BtnClick_Logout(object sender, RoutedEventArgs e)
        {
            // Logs out and returns to layout 1 with page 1011 loaded and its tree item focused. It
            // then stops the speed display, cancels the shared token to end the assist and speed
            // loops, and asks the assist worker to cancel. Any exception is only logged.
            try
            {
                _viewModel.Logout(MainHttpMethod.Instance.LoginType);
                _viewModel.DrawLayoutType = 1;
                _viewModel.ClearPageCache();
                var rst = _viewModel.ChangeSingleContent(1011, true);
                if (rst == EErrorCode.EErrorCode_NONE)
                {
                    TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                    if (tvi != null)
                    {
                        tvi.Focus();
                    }
                    _viewModel.LoadData();
                }

                _viewModel.TestSpeed = false;
                cts.Cancel();
                if(_assistBgWorker.IsBusy)
                { 
                    _assistBgWorker.CancelAsync(); 
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Logout", ex);
            }
        }

        #endregion

        #region 控制菜单栏位显示大小

        /// <summary>
        /// 单屏菜单栏位调整显示
        /// </summary>
        private void SizeChanged_SinMenu(object sender, SizeChangedEventArgs e)
        {
            // A 100-pixel threshold: below it the single tree and screen card are hidden, and at
            // 100 or more they are shown. Hidden keeps their layout space.
            if (e.NewSize.Width < 100)
            {
                singleTree.Visibility = Visibility.Hidden;
                screenCard.Visibility = Visibility.Hidden;
            }
            else
            {
                singleTree.Visibility = Visibility.Visible;
                screenCard.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 多屏菜单栏位调整显示
        /// </summary>
        private void SizeChanged_MultiMenu(object sender, SizeChangedEventArgs e)
        {
            // Same 100-pixel threshold as the single menu, applied to the multi tree only.
            if (e.NewSize.Width < 100)
            {
                multiTree.Visibility = Visibility.Hidden;
            }
            else
            {
                multiTree.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region 云端屏列表

        /// <summary>
        /// 弹出云端屏列表
        /// </summary>
        private void GridClick_PopScreens(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click toggles the popup. If it is already open, it closes and nothing else
                // happens; with LoginType 2 it never opens.
                if (deviceInfo.IsOpen)
                {
                    deviceInfo.IsOpen = false;
                    return;
                }

                if (MainHttpMethod.Instance.LoginType == 2)
                {
                    return;
                }

                // The sender must be a Canvas. The popup opens to its right, matching the height
                // of the single left menu.
                deviceInfo.PlacementTarget = (Canvas)sender;
                deviceInfo.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                deviceInfo.VerticalOffset = 0;
                deviceInfo.HorizontalOffset = 0;
                deviceInfo.StaysOpen = true;
                deviceInfo.Height = leftMenuSin.ActualHeight;
                deviceInfo.IsOpen = true;
                // UpdateLayout makes the remote tree generate its item containers, so FindSignItem
                // can reach the item for the current RemoteScreenId and select it.
                remoteTree.UpdateLayout();
                TreeViewItem tvi = FindSignItem(remoteTree, _viewModel.CloudScreen.RemoteScreenId);
                if (tvi != null)
                {
                    tvi.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("PopScreens", ex);
            }
        }

        private void MouseLeaf_PopDevice(object sender, MouseEventArgs e)
        {
            // StaysOpen only stops clicks outside the popup from closing it, so leaving it with
            // the mouse closes it here.
            deviceInfo.IsOpen = false;
        }

        /// <summary>
        /// 查找指定屏对应的树节点
        /// </summary>
        private TreeViewItem FindSignItem(ItemsControl container, int nodeId)
        {
            // Depth-first search over generated containers. The container itself is checked before
            // its children, and the first one whose DataContext is a SignTreeItemVm with the given
            // Id is returned. Children whose containers do not exist yet are skipped, so such
            // items give null.
            var data = container.DataContext as SignTreeItemVm;
            if (data != null && data.Id == nodeId)
            {
                return container as TreeViewItem;
            }

            // Example: for group A holding screens 5 and 6, a search for 6 checks A, then 5, then
            // returns the item of 6.
            int count = container.Items.Count;
            for (int i = 0; i < count; i++)
            {
                var child = container.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (child != null)
                {
                    var found = FindSignItem(child, nodeId);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 切换云端屏
        /// </summary>
        private void SelectChanged_Sign(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!IsLoaded)
            {
                return;
            }

            var caseData = e.NewValue as SignTreeItemVm;
            // Only a leaf with an Id different from the current RemoteScreenId starts a switch, so
            // reselecting the current screen or selecting a group does nothing.
            if (caseData != null && caseData.IsLeaf && caseData.Id != _viewModel.CloudScreen.RemoteScreenId)
            {
                var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.EPendingCode_Loading);
                // ChangeSign and the remote layout read run on a thread-pool task while the
                // pending box shows. The page reload is posted back in finally, so it runs on
                // success, on failure, and after the early return when the layout read fails.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        var rst = _viewModel.ChangeSign(caseData);
                        if (rst == EErrorCode.EErrorCode_NONE)
                        {
                            rst = _viewModel.ReadRemoteLayoutSetting(_viewModel.CloudScreen.RemoteScreenId);
                            if (rst != EErrorCode.EErrorCode_NONE)
                            {
                                pbBox.Close();
                                MsgBoxHelper.WarningBox(sender, rst);
                                return;
                            }

                            // The settings worker is started only if idle; a run already in
                            // progress is left running.
                            if (!_settingBgWorker.IsBusy)
                            {
                                _settingBgWorker.RunWorkerAsync();
                            }
                        }
                        else
                        {
                            // When the sign change fails, a blank layout is set and no settings
                            // are read.
                            _viewModel.SetBlankLayout();
                        }
                        pbBox.Close();
                        pbBox = null;
                    }
                    finally
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Controls and bound state are touched only here, on the UI thread:
                            // page 1011 is loaded, the first single tree item is focused and the
                            // data is loaded.
                            _viewModel.ChangeSingleContent(1011, true);
                            TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                            if (tvi != null)
                            {
                                tvi.Focus();
                            }
                            _viewModel.LoadData();
                        }));
                    }
                });
            }
        }

        #endregion

        #region Remote左侧

        /// <summary>
        /// 远程菜单栏位调整显示
        /// </summary>
        private void SizeChanged_RemoteMenu(object sender, SizeChangedEventArgs e)
        {
            // Same 100-pixel threshold as the other menus, applied to the remote tree.
            if (e.NewSize.Width < 100)
            {
                raTree.Visibility = Visibility.Hidden;
            }
            else
            {
                raTree.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 远程维护菜单切换
        /// </summary>
        private void MenuChanged_Remote(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Same handling as MenuChanged_Multi: a leaf loads its remote page with the false
            // flag, and a branch is expanded.
            if (e.NewValue is MenuTreeItem item)
            {
                _viewModel.MenuSelItem = item;
                if (item.IsLeaf)
                {
                    try
                    {
                        _viewModel.ChangeRemoteContent(item.MenuId, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    item.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// 远程协助界面个数刷新
        /// </summary>
        public void ScreenConnectRefresh()
        {
            try
            {
                // The assist list is refreshed first, so SelectedAssistItem reflects the new list.
                // If nothing is selected, layout 3 shows page 3010; otherwise layout 4 shows page
                // 1011 for the selected screen.
                _viewModel.RefreshAssistList();
                if (_viewModel.SelectedAssistItem == null)
                {
                    _viewModel.ChangeRemoteContent(3010, true);
                    _viewModel.DrawLayoutType = 3;
                }
                else
                {
                    var rst = _viewModel.ChangeSingleContent(1011, true);
                    if (rst == EErrorCode.EErrorCode_NONE)
                    {
                        _viewModel.LoadData();
                    }
                    _viewModel.DrawLayoutType = 4;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ScreenConnectRefresh", ex);
            }
        }

        private void Scr_AddAdorner(object sender, MouseEventArgs e)
        {
            // On mouse enter, the Label named PART_Scr inside the Border is found, given a hand
            // cursor, and decorated with a ScreenLabelAdorner using the HoverAdornerTemplate in
            // the nearest AdornerDecorator. The field keeps only the latest adorner.
            DataTemplate dataTemplateHover = (DataTemplate)FindResource("HoverAdornerTemplate");
            var control = XamlElementHelper.GetChildObject<System.Windows.Controls.Label>(e.Source as System.Windows.Controls.Border, "PART_Scr");
            control.Cursor = Cursors.Hand;
            labelAdorner = new ScreenLabelAdorner(control);
            labelAdorner.Container.ContentTemplate = dataTemplateHover;

            AdornerDecorator layer = XamlElementHelper.GetParentObject<AdornerDecorator>(control);
            if (layer != null)
            {
                layer.AdornerLayer.Add(labelAdorner);
                e.Handled = true;
            }
        }

        private void Scr_RemoveAdorner(object sender, MouseEventArgs e)
        {
            // Removes the stored adorner from the decorator above the label and clears the field.
            // If no decorator or label is found, the field is kept. The event is marked handled
            // either way.
            var control = XamlElementHelper.GetChildObject<System.Windows.Controls.Label>(e.Source as System.Windows.Controls.Border, "PART_Scr");
            if (labelAdorner != null && control != null)
            {
                AdornerDecorator layer = XamlElementHelper.GetParentObject<AdornerDecorator>(control);
                if (layer != null)
                {
                    layer.AdornerLayer.Remove(labelAdorner);
                    labelAdorner = null;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// 显示到当前操作数据的显示屏
        /// </summary>
        private void Scr_Focus(object sender, MouseButtonEventArgs e)
        {
            // Without a selected assist item nothing happens. Otherwise the current screen must
            // switch to that item's SignKey before the last single page is reloaded for it and the
            // settings worker restarted.
            if (_viewModel.SelectedAssistItem != null)
            {
                if (MagerScreenManage.Instance.ChangeCurrentScreen(_viewModel.SelectedAssistItem.SignKey))
                {
                    try
                    {
                        var rst = _viewModel.ChangeSingleContent(_viewModel.SelectedMenuIdSingle, true);
                        if (rst == EErrorCode.EErrorCode_NONE)
                        {
                            _viewModel.LoadData();
                        }

                        RestartSettingWorker();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 断开当前远程协助的列表项
        /// </summary>
        private void PART_CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                // Disconnecting needs an OK confirmation, and any other answer leaves the
                // connection open.
                var rstMsg = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.EMessageCode_22);
                if (rstMsg != MessageBoxResult.OK)
                {
                    return;
                }
                // The AssistSignDto bound to the clicked button is disconnected behind a pending
                // box, which is closed on both outcomes before anything else is shown.
                var data = btn.DataContext as AssistSignDto;
                var frz = MsgBoxHelper.PendingBox(sender, EPendingCode.EPendingCode_Loading);
                var rst = _viewModel.DisconnectSign(data);
                if (rst != EErrorCode.EErrorCode_NONE)
                {
                    frz.Close();
                    MsgBoxHelper.WarningBox(sender, rst);
                }
                else
                {
                    frz.Close();
                    try
                    {
                        // After disconnecting, SelectedAssistItem decides what follows. If it is
                        // null, the window returns to layout 3; otherwise the current screen
                        // switches to the item still selected and its page reloads.
                        if (_viewModel.SelectedAssistItem == null)
                        {
                            _viewModel.DrawLayoutType = 3;
                            _viewModel.ClearPageCache();
                            var appointControl = _viewModel.RemoteModel as AppointmentList;
                            if (appointControl != null)
                            {
                                // The appointment list refresh is queued on the dispatcher, so it
                                // runs after this handler returns, and only when the remote page
                                // is an AppointmentList.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    appointControl.RefreshData();
                                }));
                            }
                        }
                        else
                        {
                            if (MagerScreenManage.Instance.ChangeCurrentScreen(_viewModel.SelectedAssistItem.SignKey))
                            {
                                rst = _viewModel.ChangeSingleContent(_viewModel.SelectedMenuIdSingle, true);
                                if (rst == EErrorCode.EErrorCode_NONE)
                                {
                                    _viewModel.LoadData();
                                }
                                RestartSettingWorker();
                            }
                        }

                    }
                    catch (Exception er)
                    {
                        LogHelper.Error(er);
                    }
                }

            }
        }

        /// <summary>
        /// 远程维护列表选项切换绘制内容
        /// </summary>
        private void ListView_RemoteChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection changes nothing. For a selected item, the page cache is cleared
            // and the last single page is reloaded for that screen before the settings worker
            // restarts.
            if (_viewModel.SelectedAssistItem != null)
            {
                if (MagerScreenManage.Instance.ChangeCurrentScreen(_viewModel.SelectedAssistItem.SignKey))
                {
                    try
                    {
                        _viewModel.ClearPageCache();
                        var rst = _viewModel.ChangeSingleContent(_viewModel.SelectedMenuIdSingle, true);
                        if (rst == EErrorCode.EErrorCode_NONE)
                        {
                            _viewModel.LoadData();
                        }
                        RestartSettingWorker();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }

                // Layout 4 is set whenever an item is selected, even if switching the current
                // screen failed.
                _viewModel.DrawLayoutType = 4;
            }
        }

        /// <summary>
        /// 刷新屏列表
        /// </summary>
        private void BtnClick_RefreshClouds(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fetches the screen list, rebuilds the cloud screen tree from it and recounts
                // statuses; an exception is logged and leaves the previous view.
                _viewModel.UpdateScreenList();
                _viewModel.CloudScreen.RefreshScreenList();
                _viewModel.RefreshStatusCount();
            }
            catch (Exception ex)
            {
                LogHelper.Error("RefreshClouds", ex);
            }
        }

        #endregion

        #region BackWorker

        /// <summary>
        /// 屏幕配置，系统设置，高级功能，预警联动读取
        /// </summary>
        private void BgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                //工具必须等待40s后才进行刷新，无返回值
                System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(40)).Wait();
                // The 40-second wait takes no token, so a cancel requested during it is seen only
                // here, after the wait. The same check then runs between each later refresh, so
                // CancelAsync from RestartSettingWorker stops the run at the next checkpoint.
                if (_settingBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // The refresh order is warning, system, then advanced settings, matching the pages
                // that BgWorker_RunWorkerCompleted refreshes.
                MainHttpMethod.Instance.RefreshWarningSetting();
                if (_settingBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                MainHttpMethod.Instance.RefreshSystemSetting(0, out _);
                if (_settingBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                MainHttpMethod.Instance.RefreshAdvanceSetting();
                if (_settingBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                //刷新第0组灯板色域设置值 用于获取灯板固件版本号
                if (MagerScreenManage.Instance.HasSign())
                {
                    // Runs only when a sign exists and its module list is not empty. The first
                    // module's port, hub id and tile number select the board whose chromaticity is
                    // read.
                    var magerScreen = MagerScreenManage.Instance.GetCurrentSign().GetScreenInfo();
                    if (magerScreen.ModuleInfoList.Count > 0)
                    {
                        var moduleItem = magerScreen.ModuleInfoList[0];
                        var colorParam = new jalnoRo.ScreenModel.Models.HttpUtilities.JalnoRoGetChromaticityParam();
                        colorParam.PortNo = moduleItem.Port;
                        colorParam.HubId = moduleItem.HubId;
                        colorParam.ModuleId = moduleItem.TileNum;
                        MainHttpMethod.Instance.RefreshChromaticSetting(colorParam);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the run completes without e.Error and
                // the completion handler still refreshes the page.
                LogHelper.Error("Bg_Dowork", ex);
            }
        }

        /// <summary>
        /// 刷新左侧菜单界面
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Runs on the thread that started the worker, for cancelled runs too. UpdateText
                // is cleared, and only in layout 1 is the current single page refreshed, when it
                // is a SystemSetting, AdvanceSetting or WarningSetting, so it shows the newly read
                // values.
                _viewModel.UpdateText = string.Empty;
                if (_viewModel.DrawLayoutType == 1)
                {
                    if (_viewModel.SingleModel is SystemSetting)
                    {
                        var ss = _viewModel.SingleModel as SystemSetting;
                        ss.RefreshData();
                    }
                    else if (_viewModel.SingleModel is AdvanceSetting)
                    {
                        var ds = _viewModel.SingleModel as AdvanceSetting;
                        ds.RefreshData();
                    }
                    else if (_viewModel.SingleModel is WarningSetting)
                    {
                        var ws = _viewModel.SingleModel as WarningSetting;
                        ws.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 页面刷新读取进度
        /// </summary>
        private void BgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int value = e.ProgressPercentage;
            // Example: a progress of 35 shows the localized EPendingCode_Loading text followed by
            // "...35%".
            _viewModel.UpdateText = $"{ResourceHelper.GetString("EPendingCode_Loading")}...{value}%";
        }

        /// <summary>
        /// 检查应用更新 带返回
        /// </summary>
        private void BgWorker_CheckUpgrade(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // rstError is never changed, so the result always carries EErrorCode_NONE.
            EErrorCode rstError = EErrorCode.EErrorCode_NONE;
            try
            {
                // The upgrade tool resource is checked first and replaced when newer. Then the
                // tool resource is checked, and only that second result reaches e.Result.
                bool hasNew = _viewModel.CheckUpdate(false, EUpdateResource.toolUpgrade, out var serverVersion);
                if (hasNew)
                {
                    _viewModel.UpgradeToolReplace(serverVersion);
                }

                hasNew = _viewModel.CheckUpdate(false, EUpdateResource.tool, out var  innerServerVer);

                e.Result = new CheckUpgradeResult()
                {
                    RstCode = rstError,
                    HasNew = hasNew,
                    ServerVersion = innerServerVer
                };
            }
            catch (Exception ex)
            {
                // On an exception, e.Result stays null, so the completion handler shows no prompt.
                LogHelper.Error("Bg_CheckUpdate", ex);
            }
        }

        /// <summary>
        /// 检查升级完成后的处理
        /// </summary>
        private void BgWorker_CheckUpgradeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                // Same prompt as BtnClick_CheckUpdate. Close here goes through WindowX_Closing,
                // which may still cancel the close when a session is active; the updater launches
                // only if the window actually closes.
                if (e.Result is CheckUpgradeResult cur && cur.HasNew)
                {
                    var conStr = string.Format(ResourceHelper.GetString("EMessageCode_" + ((int)EMessageCode.EMessageCode_CheckUpdataNow).ToString()), cur.ServerVersion);
                    var resBox = MsgBoxHelper.SelectedConfirmBox(Window.GetWindow(this), ResourceHelper.GetString("Key_今天不再提醒"), conStr);
                    if (resBox == MessageBoxResult.No)
                    {
                        _viewModel.SetIngore();
                    }
                    else if (resBox == MessageBoxResult.Yes || resBox == MessageBoxResult.OK)
                    {
                        MainHttpMethod.Instance.UpdateType = EUpdateType.Tool;
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// 检查远程协助数据并更新
        /// </summary>
        private void BgWorker_CheckRemote(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The argument must be the CancellationToken passed by UserLoginScreen. Each pass
            // tests the assist server speed, queries assist data, uploads request results, then
            // sleeps for whatever remains of the 10-second interval.
            var ct = (System.Threading.CancellationToken)e.Argument;
            var worker = sender as System.ComponentModel.BackgroundWorker;
            try
            {
                int ms = 0;
                var timer = new System.Diagnostics.Stopwatch();
                while (!ct.IsCancellationRequested)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    ms = 10000;     //刷新间隔时间
                    timer.Start();
                    //测试远程协助服务器的速度
                    var rst = _viewModel.TestAssistServerSpeed(out var suc);
                    //查询远程协助相关数据
                    if (_viewModel.QueryAssistData(out var hasCalling, out var hasAccept) == EErrorCode.EErrorCode_NONE)
                    {
                        // Progress codes: 1 means a call is present, 2 means none, and 4 means an
                        // accepted request. BgWorker_AssistChanged handles each on the UI thread.
                        if (hasCalling)
                        {
                            _assistBgWorker.ReportProgress(1);
                        }
                        else
                        {
                            _assistBgWorker.ReportProgress(2);
                        }

                        //收到远程协助请求 刷新当前界面
                        if (hasAccept)
                        {
                            _assistBgWorker.ReportProgress(4);
                        }
                    }
                    // The token is checked again, so a logout or server change during the query
                    // skips the upload.
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    //向服务器上传请求结果
                    _viewModel.UploadRequests();
                    timer.Stop();
                    // Code 3 is reported only when the speed test returned NONE with suc true,
                    // after the upload, so the speed notice follows the data codes of the same
                    // pass.
                    if (rst == EErrorCode.EErrorCode_NONE && suc)
                    {
                        _assistBgWorker.ReportProgress(3);
                    }

                    // Example: a pass taking 3200 ms leaves 10000 - 3200 = 6800 ms of delay. A
                    // pass longer than 10 seconds gives a negative value, and the next pass starts
                    // at once.
                    ms -= (int)timer.ElapsedMilliseconds;
                    timer.Reset();
                    if (ms > 0)
                    {
                        // The delay takes the token, so cancelling cts ends the wait early. Wait
                        // then throws, and the outer catch ends the loop.
                        System.Threading.Tasks.Task.Delay(ms, ct).Wait();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 远程协助请求刷新当前选中界面
        /// </summary>
        private void BgWorker_AssistChanged(object sender, ProgressChangedEventArgs e)
        {
            int value = e.ProgressPercentage;
            // Codes 1 and 2 set HasCalling to true and false; 4 refreshes the assist screens and
            // shows the new-screen notice; 3 shows the EMessageCode_SeriverSlow notice. Each
            // report carries one code.
            if (value == 1)
            {
                _viewModel.HasCalling = true;
            }
            else if (value == 2)
            {
                _viewModel.HasCalling = false;
            }

            if (value == 4)
            {
                ScreenConnectRefresh();
                MsgBoxHelper.ShowNoticeBox(Window.GetWindow(this), EMessageCode.EMessageCode_NewScreen);
            }

            if (value == 3)
            {
                MsgBoxHelper.ShowNoticeBox(Window.GetWindow(this), EMessageCode.EMessageCode_SeriverSlow);
            }
        }

        /// <summary>
        /// 将服务器延时显示
        /// </summary>
        private void BgWorker_TestSpeed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var ct = (System.Threading.CancellationToken)e.Argument;
            // Ticks until the token is cancelled or CancelAsync is called. The 2-second sleep
            // cannot be interrupted, so stopping can take up to 2 seconds. The progress values are
            // fixed and are not read by the handler.
            while (!ct.IsCancellationRequested)
            {
                if (_speedWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                _speedWorker.ReportProgress(1, 1);
                System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// 将网速显示在界面上
        /// </summary>
        private void BgWorker_TestSpeedChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // RefreshSpeed runs on the UI thread on each tick, and any exception it throws is
                // dropped.
                _viewModel.RefreshSpeed();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        private EErrorCode UserLoginScreen()
        {
            // Both login flags are cleared first and then set only from the branch that matches
            // LoginType, so a change of session type leaves no stale flag.
            EErrorCode rstCode = EErrorCode.EErrorCode_NONE;
            _viewModel.IsEngineerLogin = false;
            _viewModel.IsUserLogin = false;
            try
            {
                // A new source is created for each login, so a token cancelled by an earlier
                // logout does not stop the new loops.
                cts = new System.Threading.CancellationTokenSource();
                // LoginType 1 shows the cloud user, loads the screen list, then reads the remote
                // layout of the current RemoteScreenId, restarts the settings worker and opens
                // page 1011. The first failing step's code is returned.
                if (MainHttpMethod.Instance.LoginType == 1)
                {
                    _viewModel.IsUserLogin = MainHttpMethod.Instance.CloudUser.IsLogin;
                    _viewModel.UserText = MainHttpMethod.Instance.CloudUser.UserName;
                    // The screen tree and status counts are rebuilt even when UpdateScreenList
                    // fails, before its code is returned.
                    rstCode = _viewModel.UpdateScreenList();
                    _viewModel.CloudScreen.RefreshScreenList();
                    _viewModel.RefreshStatusCount();
                    if (rstCode != EErrorCode.EErrorCode_NONE)
                    {
                        return rstCode;
                    }

                    rstCode = _viewModel.ReadRemoteLayoutSetting(_viewModel.CloudScreen.RemoteScreenId);
                    if (rstCode != EErrorCode.EErrorCode_NONE)
                    {
                        return rstCode;
                    }

                    try
                    {
                        RestartSettingWorker();
                        //成功登陆则初始化几个左侧菜单栏
                        var rst = _viewModel.ChangeSingleContent(1011, true);
                        if (rst == EErrorCode.EErrorCode_NONE)
                        {
                            TreeViewItem tvi = singleTree.ItemContainerGenerator.ContainerFromItem(singleTree.Items[0]) as TreeViewItem;
                            if (tvi != null)
                            {
                                tvi.Focus();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while opening page 1011 is logged and turned into
                        // EErrorCode_ThrowException, while the worker restart may already have
                        // been queued.
                        rstCode = EErrorCode.EErrorCode_ThrowException;
                        LogHelper.Error("<UserLoginScreen>", ex);
                    }
                }
                else if (MainHttpMethod.Instance.LoginType == 2)
                {
                    // LoginType 2 starts the assist and speed loops with the new token only if
                    // they are idle. It then shows the engineer user and opens remote page 3010 in
                    // layout 3.
                    if (!_assistBgWorker.IsBusy)
                    {
                        _assistBgWorker.RunWorkerAsync(cts.Token);     //开启测速线程
                    }
                    if (!_speedWorker.IsBusy)
                    {
                        _speedWorker.RunWorkerAsync(cts.Token);
                    }
                    _viewModel.TestSpeed = true;

                    _viewModel.IsEngineerLogin = MainHttpMethod.Instance.TechniqueUser.IsLogin;
                    _viewModel.UserText = MainHttpMethod.Instance.TechniqueUser.UserName;
                    //切换到远程协助界面
                    _viewModel.ChangeRemoteContent(3010, true);
                    _viewModel.UpdateMenuRight();
                    _viewModel.DrawLayoutType = 3;
                    _viewModel.SetMenuTitle();
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the inner try becomes EErrorCode_ThrowException without
                // logging.
                rstCode = EErrorCode.EErrorCode_ThrowException;
            }

            return rstCode;
        }

        /// <summary>
        /// 打开工程文件窗口
        /// </summary>
        private void OpenProjectWin(bool firstOpen = false)
        {
            // Opens the project dialog. On OK, the current sign's address is stored as ReadIp, the
            // settings worker is restarted, and page 1011 is loaded in layout 1 with default names
            // and status EErrorStatus_正常.
            var win = Window.GetWindow(this);
            var project = new OpenProjectWindow(false)
            {
                Owner = win
            };
            if (project.ShowDialog() == true)
            {
                // The ?. gives null when there is no current sign, and ReadIp is then kept.
                var mageConfig = MagerScreenManage.Instance.GetCurrentSign()?.GetScreenConnection();
                if (mageConfig != null)
                {
                    _viewModel.ReadIp = mageConfig.Address;             //保存读取的ip
                }
                RestartSettingWorker();
                _viewModel.CloudScreen.ScreenName = ResourceHelper.GetString("Key_缺省屏");
                _viewModel.CloudScreen.GroupName = ResourceHelper.GetString("Key_缺省组");
                _viewModel.SetLocalScreenStatus(EErrorStatus.EErrorStatus_正常);
                _viewModel.DrawLayoutType = 1;
                _viewModel.ClearPageCache();
                try
                {
                    var rst = _viewModel.ChangeSingleContent(1011, true);
                    if (rst == EErrorCode.EErrorCode_NONE)
                    {
                        _viewModel.LoadData();
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }

            else if (firstOpen)
            {
                // On cancel, only the startup call acts: it sets status EErrorStatus_显示屏没打开 and
                // loads page 1011 with the false flag. Later cancels change nothing.
                _viewModel.SetLocalScreenStatus(EErrorStatus.EErrorStatus_显示屏没打开);
                try
                {
                    var rst = _viewModel.ChangeSingleContent(1011, false);
                    if (rst == EErrorCode.EErrorCode_NONE)
                    {
                        _viewModel.LoadData();
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
        }

        private bool StartUpdater(string path, string args)
        {
            // Returns true only when the file exists and Process.Start did not throw. An empty
            // args string starts the executable with no arguments.
            bool res = false;
            try
            {
                if (System.IO.File.Exists(path))
                {
                    LogHelper.Info("StartUpdater " + path);
                    if (string.IsNullOrEmpty(args))
                    {
                        System.Diagnostics.Process.Start(path);
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(path, args);
                    }
                    res = true;
                }
            }
            catch (Exception ex)
            {
                res = false;
            }
            return res;
        }

        private void RestartSettingWorker()
        {
            // Runs on a thread-pool task so the wait does not block the UI. A busy worker is
            // cancelled and polled once a second until it stops, which can take up to the
            // 40-second delay in BgWorker_DoWork.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (_settingBgWorker.IsBusy)
                    {
                        _settingBgWorker.CancelAsync();
                        do
                        {
                            System.Threading.Thread.Sleep(1000);
                        } while (_settingBgWorker.IsBusy);
                    }

                    // The new run is started through Dispatcher.Invoke, so RunWorkerCompleted is
                    // raised on the UI thread and can touch the pages.
                    Dispatcher.Invoke(new Action(() => _settingBgWorker.RunWorkerAsync()));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            });
            
        }

        /// <summary>
        /// Selects the ListBoxItem in the preview phase, before child controls handle the press, so
        /// a click anywhere in the item selects it. The sender must be a ListBoxItem.
        /// </summary>
        private void ItemOnPreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            ((ListBoxItem)sender).IsSelected = true;
        }

        /// <summary>
        /// 打开网速设置窗口
        /// </summary>
        private void MouseClick_OpenSpeedWindow(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // When a server is chosen and SwitchAstUrl accepts it, the window returns to page
                // 3010 in layout 3, focuses the first remote tree item if it is generated, and
                // shows the EMessageCode_SeriverSlow notice.
                var win = new ServerSwitchWindow();
                win.Owner = this;
                if (win.ShowDialog() == true)
                {
                    var urlVm = win.DataContext as ServerSwitchVm;
                    if (_viewModel.SwitchAstUrl(urlVm.SelectUrl))
                    {
                        _viewModel.ChangeRemoteContent(3010, true);
                        _viewModel.DrawLayoutType = 3;
                        TreeViewItem tvi = raTree.ItemContainerGenerator.ContainerFromItem(raTree.Items[0]) as TreeViewItem;
                        if (tvi != null)
                        {
                            tvi.Focus();
                        }
                        MsgBoxHelper.ShowNoticeBox(sender, EMessageCode.EMessageCode_SeriverSlow);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 切换分页
        /// </summary>
        private void Pagination_CurrentPageChanged(object sender, Panuon.WPF.SelectedValueChangedRoutedEventArgs<int> e)
        {
            // Page changes raised before loading are ignored. After that, each change rebuilds the
            // assist button list through SwitchAstBtnList.
            if (!IsLoaded)
            {
                return;
            }
            _viewModel.SwitchAstBtnList();
        }

        /// <summary>
        /// 鼠标左右键滑动切换分页
        /// </summary>
        private void lstAssist_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel down (negative Delta) moves back one page while CurrentIndex is above 1, and
            // wheel up moves forward while it is below TotalIndex. For example, with 3 pages and
            // page 3 showing, wheel up does nothing and wheel down goes to 2; a Delta of 0 does
            // nothing.
            if (e.Delta < 0)
            {
                if (_viewModel.CurrentIndex > 1)
                {
                    _viewModel.CurrentIndex--;
                    _viewModel.SwitchAstBtnList();
                }
                return;
            }
            else if (e.Delta > 0)
            {
                if (_viewModel.TotalIndex > 1 && _viewModel.CurrentIndex < _viewModel.TotalIndex)
                {
                    _viewModel.CurrentIndex++;
                    _viewModel.SwitchAstBtnList();
                }
            }
        }
    }
}
