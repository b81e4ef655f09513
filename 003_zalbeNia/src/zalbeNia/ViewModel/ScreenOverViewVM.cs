/*
 * Drives the screen overview page. It owns the summary, chart, module-state and status child view
 * models, draws the screen layout through a DrawScreenVm, and then paints live hub and module
 * status onto the drawn hub view models. InitMiniScreen sets HasMultiScreen and MiniScreenId,
 * which DrawScreenStructData reads to choose what to draw. The line, hub, card and description
 * check boxes push visibility and a CzModuleDesc bit mask onto every hub view model of the current
 * body. Per-port gamma values are read from the cached screen config into DisplayOptions and
 * written back through MainHttpMethod.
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
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 屏控首页的相关ViewModel
    /// </summary>
    public class ScreenOverViewVM : ViewModelBase
    {
        /// <summary>
        /// Child view models are created once in the constructor; RefreshBriefRightData asks each
        /// of them to reload its own data.
        /// </summary>
        public BasicInfoVM InfoView { get; set; }
        
        public PieChartVm ChartView { get; set; }

        public ModuleStateVM StatView { get; set; }

        private StatusStatVm _popStatus;
        /// <summary>
        /// 弹出状态信息
        /// </summary>
        public StatusStatVm StatusView
        {
            get => _popStatus;
            set
            {
                _popStatus = value;
                OnPropertyChanged("StatusView");
            }
        }

        private bool _hasMultiScreen;
        /// <summary>
        /// 是否多组显示
        /// </summary>
        public bool HasMultiScreen
        {
            get => _hasMultiScreen;
            set
            {
                _hasMultiScreen = value;
                OnPropertyChanged("HasMultiScreen");
            }
        }

        private ModuleInfoVm _onShowModule;
        /// <summary>
        /// 当前显示的模组信息
        /// </summary>
        public ModuleInfoVm ShowModule
        {
            get => _onShowModule;
            set
            {
                _onShowModule = value;
                OnPropertyChanged("ShowModule");
            }
        }

        private HubInfoVm _onShowHub;
        /// <summary>
        /// 当前显示的Hub信息
        /// </summary>
        public HubInfoVm ShowHub
        {
            get => _onShowHub;
            set
            {
                _onShowHub = value;
                OnPropertyChanged("ShowHub");
            }
        }

        /// <summary>
        /// 屏体绘制VM，用于绘制屏体相关数据
        /// </summary>
        private DrawScreenVm screenDraw;

        private bool _ckLine;
        /// <summary>
        /// 标记-线路显示
        /// </summary>
        public bool OptLine
        {
            get { return _ckLine; }
            set
            {
                // Lines are redrawn only when the value actually changes, but the notification is
                // raised either way.
                if (_ckLine != value)
                {
                    _ckLine = value;
                    ResetLines(value);
                }
                OnPropertyChanged("OptLine");
            }
        }

        private bool _ckHub;
        /// <summary>
        /// 标记-Hub显示
        /// </summary>
        public bool OptHub
        {
            get { return _ckHub; }
            set
            {
                // Hubs are reset only on a real change; the notification is raised either way.
                if (_ckHub != value)
                {
                    _ckHub = value;
                    ResetHubs(value);
                }
                OnPropertyChanged("OptHub");
            }
        }

        private bool _ckCard;
        /// <summary>
        /// 标记-卡片显示
        /// </summary>
        public bool OptCard
        {
            get { return _ckCard; }
            set
            {
                // Cards are reset only on a real change; the notification is raised either way.
                if (_ckCard != value)
                {
                    _ckCard = value;
                    ResetCards(value);
                }
                OnPropertyChanged("OptCard");
            }
        }

        /// <summary>
        /// 标记-卡片文字格式显示
        /// </summary>
        private int _lastShowOpt = 0;

        private bool _ckTemp;
        /// <summary>
        /// 标记-卡片显示(模组温度)
        /// </summary>
        public bool OptTemp
        {
            get { return _ckTemp; }
            set
            {
                // The flag is stored before ResetDesc runs, so the mask ResetDesc rebuilds from
                // the check boxes already reflects it. When the box is unchecked, DefaultDesc is
                // passed and the switch there adds nothing.
                _ckTemp = value;

                //根据当前选择的项，刷新卡片文字
                ResetDesc(_ckCard, value ? Convert.ToInt32(CzModuleDesc.ModuleTempDesc) : (int)CzModuleDesc.DefaultDesc);

                OnPropertyChanged("OptTemp");
            }
        }

        private bool _ckVoltage;
        /// <summary>
        /// 标记-卡片显示(模组电平)
        /// </summary>
        public bool OptVoltage
        {
            get { return _ckVoltage; }
            set
            {
                _ckVoltage = value;

                // Same pattern as OptTemp, for the voltage description bit.
                ResetDesc(_ckCard, value ? Convert.ToInt32(CzModuleDesc.SignalVoltageDesc) : (int)CzModuleDesc.DefaultDesc);

                OnPropertyChanged("OptVoltage");
            }
        }

        private bool _ckPixcelError;
        /// <summary>
        /// 标记-卡片显示(亮点信息)
        /// </summary>
        public bool OptPixErr
        {
            get { return _ckPixcelError; }
            set
            {
                _ckPixcelError = value;

                // Same pattern as OptTemp, for the pixel-error description bit.
                ResetDesc(_ckCard, value ? Convert.ToInt32(CzModuleDesc.PixelErrorDesc) : (int)CzModuleDesc.DefaultDesc);

                OnPropertyChanged("OptPixErr");
            }
        }

        /// <summary>
        /// 播放视频流URL
        /// </summary>
        public string ScreenStreamUrl { get; set; }

        private bool _updateWorking;
        /// <summary>
        /// 标记 - 是否在软件更新
        /// </summary>
        public bool UpdateWorking
        {
            get
            {
                return _updateWorking;
            }
            set
            {
                _updateWorking = value;
                OnPropertyChanged("UpdateWorking");
            }
        }

        private ObservableCollection<CzDisplayPortDto> _displayOption;
        /// <summary>
        /// 画面调配选项
        /// </summary>
        public ObservableCollection<CzDisplayPortDto> DisplayOptions
        {
            get { return _displayOption; }
            set
            {
                _displayOption = value;
                OnPropertyChanged("DisplayOptions");
            }
        }

        private ObservableCollection<CmbBindingModel> _gammaOptions;
        /// <summary>
        /// Options of GammaIdx
        /// </summary>
        public ObservableCollection<CmbBindingModel> GammaOptions
        {
            get { return _gammaOptions; }
            set
            {
                _gammaOptions = value;
                OnPropertyChanged("GammaOptions");
            }
        }

        private bool _isUserLogin;
        /// <summary>
        /// Tag IsUserLogin
        /// </summary>
        public bool IsUserLogin
        {
            get { return _isUserLogin; }
            set
            {
                _isUserLogin = value;
                OnPropertyChanged("IsUserLogin");
            }
        }

        private int _cvWidth;
        /// <summary>
        /// ScreenBody Canvas Width
        /// </summary>
        public int CanvasWidth
        {
            get { return _cvWidth; }
            set
            {
                _cvWidth = value;
                OnPropertyChanged("CanvasWidth");
            }
        }

        private int _cvHeight;
        /// <summary>
        /// ScreenBody Canvas Height
        /// </summary>
        public int CanvasHeight
        {
            get { return _cvHeight; }
            set
            {
                _cvHeight = value;
                OnPropertyChanged("CanvasHeight");
            }
        }

        private string _prgTips;
        public string ProgressTips
        {
            get { return _prgTips; }
            set
            {
                _prgTips = value;
                OnPropertyChanged("ProgressTips");
            }
        }

        private ObservableCollection<CmbBindingModel> _miniScreen;
        public ObservableCollection<CmbBindingModel> MiniScreen
        {
            get { return _miniScreen; }
            set
            {
                _miniScreen = value;
                OnPropertyChanged("MiniScreen");
            }
        }

        /// <summary>
        /// Holds the id of the mini screen drawn when HasMultiScreen is true. InitMiniScreen sets
        /// it to the first entry's key, and it raises no change notification.
        /// </summary>
        public int MiniScreenId { get; set; }


        public ScreenOverViewVM()
        {
            InfoView = new BasicInfoVM();
            ChartView = new PieChartVm();
            StatView = new ModuleStateVM();
            StatusView = new StatusStatVm();
            screenDraw = new DrawScreenVm();

            // Login state and stream URL are read once here and are not refreshed by this class.
            IsUserLogin = MainHttpMethod.Instance.CloudUser.IsLogin;
            ScreenStreamUrl = MagerScreenManage.Instance.TestPlayStream;

            ShowModule = new ModuleInfoVm();
            ShowHub = new HubInfoVm();

            GammaOptions = new ObservableCollection<CmbBindingModel>();
            DisplayOptions = new ObservableCollection<CzDisplayPortDto>();
            MiniScreen = new ObservableCollection<CmbBindingModel>();

            // GammaOptions must already exist here because InitOption appends to it.
            InitOption();
        }

        public void InitMiniScreen()
        {
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            var minis = sign?.GetMiniScreens();
            // HasMultiScreen is reset on every call, and only more than one mini screen counts.
            // For example, three entries fill three combo options and select the first key, while
            // a single entry leaves HasMultiScreen false and the MiniScreen list untouched.
            HasMultiScreen = false;
            if (minis != null && minis.Count > 1)
            {
                HasMultiScreen = true;
                MiniScreen.Clear();
                foreach (var item in minis)
                {
                    MiniScreen.Add(new CmbBindingModel() { OptionValue = item.Key, DisplayName = item.Value });
                }

                MiniScreenId = minis[0].Key;
            }
        }

        /// <summary>
        /// 刷新屏体数据信息
        /// </summary>
        public void RefreshBriefRightData()
        {
            InfoView.MakeInformation();
            ChartView.InitJsonData();
            StatView.InitModuleList();

            //刷新故障信息
            StatusView.UpdateStatistics();
        }

        public ScreenBodyVm GetScreenBody()
        {
            return screenDraw.GetScreenBody();
        }

        /// <summary>
        /// 初始化显示参数
        /// </summary>
        public void InitOption()
        {
            // Writing the backing fields skips the setters, so no ResetLines, ResetHubs or
            // ResetCards runs before a body exists. The three notifications below then update the
            // check boxes.
            _ckLine = _ckHub = _ckCard = true;


            // OptionValue 0 to 3 are the gamma indexes that RefreshDisplayConfig matches against.
            // Each call appends, so calling InitOption again adds four more entries.
            GammaOptions.Add(new CmbBindingModel() { OptionValue = 0, DisplayName = "GAMMA 2.2" });
            GammaOptions.Add(new CmbBindingModel() { OptionValue = 1, DisplayName = "GAMMA 2.4" });
            GammaOptions.Add(new CmbBindingModel() { OptionValue = 2, DisplayName = "GAMMA 2.6" });
            GammaOptions.Add(new CmbBindingModel() { OptionValue = 3, DisplayName = "PRESET 2.8" });

            OnPropertyChanged("OptLine");
            OnPropertyChanged("OptHub");
            OnPropertyChanged("OptCard");
        }

        /// <summary>
        /// The mask here always starts from CardNum whatever OptCard is, then adds each checked
        /// description bit. OptCard instead decides each hub's ShowTile.
        /// </summary>
        private void ResetStatus(MagerScreen mainScreen)
        {
            //重置卡片显示内容
            int lastShowOpt = (int)CzModuleDesc.CardNum;
            if (_ckTemp)
                lastShowOpt |= (int)CzModuleDesc.ModuleTempDesc;
            if (_ckVoltage)
                lastShowOpt |= (int)CzModuleDesc.SignalVoltageDesc;
            if (_ckPixcelError)
                lastShowOpt |= (int)CzModuleDesc.PixelErrorDesc;

            // Canvas size follows the freshly drawn body, so this runs after one of the screenDraw
            // drawing calls.
            var body = screenDraw.GetScreenBody();
            CanvasHeight = body.ScrHeight;
            CanvasWidth = body.ScrWidth;
            body.ScreenHubs.IsVisible = OptHub;

            // Backup hubs are left out; the rest are visited by port, then by hub id.
            var ch = mainScreen.HubInfoList.Where(t => !t.IsBackup).OrderBy(t => t.Port).ThenBy(t => t.HubId).ToList();
            var bkInfo = mainScreen.ScreenInfo.Ports.GroupBy(pb => pb.Port).Select(tmp => new IoBackupPortInfo
            {
                MainPort = tmp.FirstOrDefault().BackupPort,
                IsBackup = tmp.FirstOrDefault().IsBackup,
                PortNo = tmp.Key
            }).ToList();

            foreach (var hubDto in ch)
            {
                // A hub present in the data but missing from the drawn layout is logged and
                // skipped rather than stopping the whole refresh.
                var port = body.ScreenHubs.HubList.FirstOrDefault(t => t.PortNo == hubDto.Port && t.HubAddr == hubDto.HubId);
                if (port == null)
                {
                    LogHelper.Error($"Absent hub {hubDto.Port}-{hubDto.HubId}");
                    continue;
                }
                port.PortHubStatus = hubDto.HubStatus;

                // The key format is L{LduId}P{Port}H{HubId}; for example, LDU 1, port 2, hub 3
                // gives "L1P2H3". It has to match the keys the drawing step put into HubVmDict.
                var hubKey = string.Format("L{0}P{1}H{2}", hubDto.LduId, hubDto.Port, hubDto.HubId);
                var hubCmp = body.HubVmDict[hubKey];
                hubCmp.HubStatus = hubDto.HubStatus;

                hubCmp.ShowTile = OptCard;
                // Shows two supply voltages at two decimals; for example, 4.987 and 5.1 give
                // "[4.99V] [5.10V]".
                hubCmp.Voltage = $"[{hubDto.PowVoltage1:F2}V] [{hubDto.PowVoltage2:F2}V]";
                hubCmp.Temperature = $"{hubDto.AvgTemp}℃";

                hubCmp.OutputPorts = hubDto.OutputNum.ToString();
                hubCmp.ReceiveCard = hubDto.ReceiveCardNum.ToString();

                hubCmp.TextType = lastShowOpt;

                foreach (var moduleVm in hubCmp.ModuleList)
                {
                    // Modules are matched by port, the hub view model's HubId and tile number. A
                    // tile with no matching record keeps its previous status text and colours.
                    var module = mainScreen.ModuleInfoList.FirstOrDefault(t => t.Port == moduleVm.PortNo
                        && t.HubId == hubCmp.HubId && t.TileNum == moduleVm.ModuleNo);
                    if (module != null)
                    {
                        moduleVm.Status = module.ColorStatus;
                        moduleVm.StatusDesc = string.Empty;
                        // A status text is set only when Status is not Normal, read from the
                        // resource key built from ColorStatus. Normal modules get an empty
                        // description.
                        if (module.Status != (int)EModuleStatus.Normal)
                        {
                            moduleVm.StatusDesc = ResourceHelper.GetString($"ENUM_OvStatus_{module.ColorStatus}");
                        }

                        moduleVm.VoltDesc = module.Voltage;
                        moduleVm.TempDesc = module.Temperature;
                        moduleVm.PixelDesc = module.PixelError;
                        // Colours follow ColorStatus, which was copied into moduleVm.Status above.
                        MakeModuleColor(moduleVm.Status, out Color fillColor, out Color frontColor);
                        moduleVm.FillColor = fillColor;
                        moduleVm.FrontColor = frontColor;
                    }
                }
            }
        }

        public bool DrawScreenStructData()
        {
            // The canvas is zeroed first so every false return leaves an empty canvas.
            CanvasWidth = 0;
            CanvasHeight = 0;

            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
                return false;

            var mainScreen = sign.GetScreenInfo();
            if (mainScreen == null)
                return false;

            var moduleTypes = sign.GetScreenModuleTypes();
            if (mainScreen != null)
            {
                // With HasMultiScreen set, only the selected mini screen is drawn. An unknown
                // MiniScreenId returns false before any drawing happens.
                if (HasMultiScreen)
                {
                    var mini = sign.GetMiniScreenById(MiniScreenId);
                    if (mini == null)
                        return false;

                    screenDraw.DrawMiniScreenStructData(mini, moduleTypes);
                }
                else
                {
                    screenDraw.DrawScreenStructDataFromJson(mainScreen, moduleTypes);
                }
                // Status painting works on the body that was just drawn, so it must follow the
                // drawing call.
                ResetStatus(mainScreen);
            }
            return true;
        }

        /// <summary>
        /// 更新相关视图数据（包括底部状态统计）
        /// </summary>
        public void UpdateOtherViews()
        {
            // Display options are rebuilt first, then the right-hand summary and the status
            // statistics.
            RefreshDisplayConfig();
            RefreshBriefRightData();
            StatusView.UpdateStatistics();
        }
        #region Show Modes
        /// <summary>
        /// 是否显示线路
        /// </summary>
        /// <param name="isShow"></param>
        private void ResetLines(bool isShow)
        {
            var body = screenDraw.GetScreenBody();
            // With no body or line list drawn yet, the toggle just returns.
            if (body == null || body.LineList == null)
                return;

            foreach (var item in body.LineList)
            {
                item.RefreshLine(false, isShow);
            }
        }

        /// <summary>
        /// 是否显示箱体
        /// </summary>
        /// <param name="isShow"></param>
        private void ResetHubs(bool isShow)
        {
            var body = screenDraw.GetScreenBody();
            if (body == null || body.HubVmDict == null)
                return;

            foreach (var item in body.HubVmDict)
            {
                var hubVm = item.Value;
                // Every hub's own line segments follow the toggle, and LineRender is set on each
                // hub. The hub box layer's visibility and RedrawBox then take the same value.
                foreach (var lineVm in hubVm.LineData)
                {
                    lineVm.IsVisible = isShow;
                }

                hubVm.LineRender = true;
            }

            body.ScreenHubs.IsVisible = isShow;
            body.ScreenHubs.RedrawBox = isShow;
        }

        /// <summary>
        /// 重置卡片显示内容
        /// </summary>
        /// <param name="isShow">是否显示卡片</param>
        private void ResetCards(bool isShow)
        {
            // Hiding cards leaves only DefaultDesc. Showing them adds CardNum plus each checked
            // description; for example, cards on with only temperature checked gives CardNum |
            // ModuleTempDesc.
            int lastShowOpt = (int)CzModuleDesc.DefaultDesc;
            if (isShow)
            {
                lastShowOpt |= (int)CzModuleDesc.CardNum;
                if (_ckTemp)
                    lastShowOpt |= (int)CzModuleDesc.ModuleTempDesc;
                if (_ckVoltage)
                    lastShowOpt |= (int)CzModuleDesc.SignalVoltageDesc;
                if (_ckPixcelError)
                    lastShowOpt |= (int)CzModuleDesc.PixelErrorDesc;
            }

            var body = screenDraw.GetScreenBody();
            if (body != null && body.HubVmDict != null)
            {
                foreach (var item in body.HubVmDict)
                {
                    item.Value.TextType = lastShowOpt;
                    item.Value.ShowTile = isShow;
                }
            }
        }

        /// <summary>
        /// isShow is the card flag passed by the setters, and descType is the toggled description
        /// or DefaultDesc. The mask is rebuilt from all current check boxes, so with cards off it
        /// stays DefaultDesc whatever was toggled. With cards on, the switch ORs in the bit for
        /// descType.
        /// </summary>
        private void ResetDesc(bool isShow, int descType)
        {
            int curShowOpt = (int)CzModuleDesc.DefaultDesc;
            if (_ckCard) //已勾选显示模组卡片
            {
                curShowOpt |= (int)CzModuleDesc.CardNum;
                if (_ckTemp)
                    curShowOpt |= (int)CzModuleDesc.ModuleTempDesc;
                if (_ckVoltage)
                    curShowOpt |= (int)CzModuleDesc.SignalVoltageDesc;
                if (_ckPixcelError)
                    curShowOpt |= (int)CzModuleDesc.PixelErrorDesc;

                if (isShow)  //新内容显示模块卡片描述
                {
                    switch (descType)
                    {
                        case (int)CzModuleDesc.ModuleTempDesc:
                            curShowOpt |= (int)CzModuleDesc.ModuleTempDesc;
                            break;
                        case (int)CzModuleDesc.SignalVoltageDesc:
                            curShowOpt |= (int)CzModuleDesc.SignalVoltageDesc;
                            break;
                        case (int)CzModuleDesc.PixelErrorDesc:
                            curShowOpt |= (int)CzModuleDesc.PixelErrorDesc;
                            break;
                        default:
                            break;
                    }
                }

            }

            // _lastShowOpt is written only here, so hubs are updated only when the mask differs
            // from the one this method last applied. Masks set by ResetCards or ResetStatus are
            // not part of that comparison.
            if (_lastShowOpt != curShowOpt)
            {
                _lastShowOpt = curShowOpt;

                var body = screenDraw.GetScreenBody();
                if (body != null && body.HubVmDict != null)
                {
                    foreach (var item in body.HubVmDict)
                    {
                        item.Value.TextType = curShowOpt;
                        item.Value.ShowTile = isShow;
                    }
                }
            }
        }
        #endregion

        private void MakeModuleColor(int status, out Color fillColor, out Color frontColor)
        {
            // Normal and any status not listed below give a white fill with black text. Each
            // listed warning or error state uses a paired palette: the "2" colour as fill and the
            // base colour for text.
            fillColor = Colors.White;
            frontColor = Colors.Black;

            switch (status)
            {
                case (int)EModuleStatus.Normal:
                    fillColor = Colors.White;
                    frontColor = Colors.Black;
                    break;
                case (int)EModuleStatus.FixedDrop:
                    fillColor = CzControlPaintingHelper.KErrorColor2;
                    frontColor = CzControlPaintingHelper.KErrorColor;
                    break;
                case (int)EModuleStatus.FixedDropPartial:
                    fillColor = CzControlPaintingHelper.KWarnColor2;
                    frontColor = CzControlPaintingHelper.KWarnColor;
                    break;
                case (int)EModuleStatus.Offline:
                    fillColor = CzControlPaintingHelper.KOfflineColor2;
                    frontColor = CzControlPaintingHelper.KOfflineColor;
                    break;
                case (int)EModuleStatus.TempWarn:
                    fillColor = CzControlPaintingHelper.KAbTempColor2;
                    frontColor = CzControlPaintingHelper.KAbTempColor;
                    break;
                case (int)EModuleStatus.VoltWarn:
                    fillColor = CzControlPaintingHelper.KAbVoltColor2;
                    frontColor = CzControlPaintingHelper.KAbVoltColor;
                    break;
                case (int)EModuleStatus.PixelError:
                    fillColor = CzControlPaintingHelper.KPixelErrColor2;
                    frontColor = CzControlPaintingHelper.KPixelErrColor;
                    break;
                default:
                    break;
            }
        }

        #region 画面调配

        /// <summary>
        /// 重新绑定画面调配Options
        /// </summary>
        public EErrorCode ChangeGammaIdx()
        {
            var res = EErrorCode.Success;
            try
            {
                // The request carries empty brightness and adjustment lists and one gamma entry
                // per DisplayOptions row, so every port shown is sent with its current GammaIdx.
                var newData = new CzDisplayConfig();
                newData.PortBright = new List<CzPortLcInfo>();
                newData.PortAdjustment = new List<CzPortAdjustment>();
                newData.PortGamma = new List<CzPortGamma>();

                foreach (var item in DisplayOptions)
                {
                    newData.PortGamma.Add(new CzPortGamma()
                    {
                        GammaIdx = item.GammaIdx,
                        PortIdx = item.PortNo,
                    });
                }

                Task<JalnoRoGetDisplayConfigResult> task = MainHttpMethod.Instance.SetDisplayConfig(newData);
                // The call blocks until the reply arrives. The cached display config is replaced
                // and the options rebuilt only when the call succeeds and returns data.
                task.Wait();
                JalnoRoGetDisplayConfigResult rest = task.Result;
                res = (EErrorCode)rest.ErrorCode;

                if (res == EErrorCode.Success && rest.ReturnData != null) //重新加载
                {
                    MagerScreenManage.Instance.GetCurrentScreenConfig().DisplayConfig = rest.ReturnData;
                    RefreshDisplayConfig();
                }
            }
            catch (Exception)
            {
                // Any exception, including one raised while waiting on the request task, is
                // reported as NetError.
                res = EErrorCode.NetError;
            }

            return res;
        }

        private void RefreshDisplayConfig()
        {
            // Falls back to an empty config when none is cached, which leaves every port without a
            // gamma selection.
            var curconfig = new CzDisplayConfig();
            var curConfigData = MagerScreenManage.Instance.GetCurrentScreenConfig();
            if (curConfigData != null && curConfigData.DisplayConfig != null)
            {
                curconfig = curConfigData.DisplayConfig;
            }

            var screeninfo = MagerScreenManage.Instance.GetCurrentScreenInfo();
            if (screeninfo.ScreenInfo.Ports != null)
            {
                try
                {
                    DisplayOptions.Clear();
                    foreach (var portInfo in screeninfo.ScreenInfo.Ports)
                    {
                        // Backup ports get no row, so ChangeGammaIdx never sends them.
                        if (portInfo.IsBackup)
                            continue;

                        var viewitem = new CzDisplayPortDto() { PortNo = portInfo.Port };
                        if (curconfig.PortGamma != null)
                        {
                            var portGammaInfo = curconfig.PortGamma.FirstOrDefault(p => p.PortIdx == portInfo.Port);
                            if (portGammaInfo != null)
                            {
                                viewitem.GammaIdx = portGammaInfo.GammaIdx;
                                // Picks the option whose OptionValue equals the port's index; for
                                // example, GammaIdx 1 selects "GAMMA 2.4". An index outside 0 to 3
                                // leaves SelectGammaIdx null.
                                viewitem.SelectGammaIdx = GammaOptions.FirstOrDefault(x => (int)x.OptionValue == portGammaInfo.GammaIdx);
                            }
                        }

                        DisplayOptions.Add(viewitem);
                    }
                }
                catch (Exception ex)
                {
                    // An exception part-way through leaves DisplayOptions holding only the ports
                    // added before it.
                    LogHelper.Error(ex);
                }
            }
        }
        #endregion
    }
}
