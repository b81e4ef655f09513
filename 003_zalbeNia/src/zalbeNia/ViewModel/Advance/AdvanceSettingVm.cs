/*
 * Backs the advanced settings page. It holds brightness through the base class, power schedules,
 * display settings and chromaticity values. It loads them from the current screen's cached
 * configuration and sends the settings of the selected tab. FetchData calls the refresh methods
 * for the advanced and chromaticity settings, then InitData copies the cached configuration in,
 * and RefreshControl marks every property changed and asks for the gamut diagram to be redrawn.
 * Chromaticity lives in two 4x3 arrays, original and target, shown as formatted strings; sending
 * from the chromaticity tab only builds ChromaticRequests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel.Advance
{
    /// <summary>
    /// 高级设置页：亮度(含环境亮度AD表)、开关调度、显示设置、色域设置
    /// </summary>
    public class AdvanceSettingVm : BrightSettingVM
    {
        #region 编辑状态
        /// <summary>
        /// Edit mode flag, which ChangeEdit flips.
        /// </summary>
        private bool _inEdit;
        /// <summary>
        /// Zero-based tab index. SettingType adds 1, so tab 0 sends brightness and tab 3 builds the
        /// chromaticity requests.
        /// </summary>
        private int _settingIndex;

        /// <summary>
        /// 是否为编辑模式
        /// </summary>
        public bool InEdit
        {
            get { return _inEdit; }
            set { _inEdit = value; OnPropertyChanged("InEdit"); }
        }

        /// <summary>
        /// 当前选项卡(0起)
        /// </summary>
        public int SettingIndex
        {
            get { return _settingIndex; }
            set { _settingIndex = value; OnPropertyChanged("SettingIndex"); }
        }

        /// <summary>
        /// 设置类型：1亮度 2开关调度 3显示设置 4色域设置
        /// </summary>
        public int SettingType => SettingIndex + 1;
        #endregion

        #region 开关调度、显示设置
        /// <summary>
        /// 8条开关屏规则
        /// </summary>
        public ObservableCollection<PowerScheduleDto> PowerScheduleList { get; set; } = new ObservableCollection<PowerScheduleDto>();

        private CzDisplayConfig _displayConfig;
        /// <summary>
        /// 显示设置（端口调节开关、Gamma）
        /// </summary>
        public CzDisplayConfig DisplayConfig
        {
            get { return _displayConfig; }
            set { _displayConfig = value; OnPropertyChanged("DisplayConfig"); }
        }
        #endregion

        #region 色域
        // 下标：0白 1红 2绿 3蓝；每点 x、y、Lv
        private readonly double[,] _ori = new double[4, 3];
        /// <summary>
        /// Same layout as _ori: rows are white, red, green and blue, and columns are 0 Lv, 1 x and
        /// 2 y, matching SetChrome and GetChrome. Both arrays hold zeros until InitData reads a
        /// configuration.
        /// </summary>
        private readonly double[,] _tar = new double[4, 3];
        /// <summary>
        /// Target gamut presets from the configuration, indexed by TarTabIndex. InitData replaces a
        /// missing list with an empty one.
        /// </summary>
        private List<CzChromeValue> _targetList = new List<CzChromeValue>();
        private bool _hasColourAdvanced;
        private int _oriRgbIndex;
        private int _tarRgbIndex;
        private bool _showOriLv = true;
        private bool _showTarLv = true;
        /// <summary>
        /// Only the step level is stored here. The offset passed to CalculateOriginalCCValue and
        /// CalculateTargetCCValue comes from the caller.
        /// </summary>
        private int _oriChromaticStep = 3;
        private int _tarChromaticStep = 3;

        /// <summary>
        /// 色域图需要重绘
        /// </summary>
        public event EventHandler DrawTriangle;

        /// <summary>
        /// x and y are shown with four decimals and Lv with none: x 0.3 shows "0.3000" and Lv 499.6
        /// shows "500". Only white exposes Lv.
        /// </summary>
        public string OriWCx => Fmt(_ori[0, 1]);
        public string OriWCy => Fmt(_ori[0, 2]);
        public string OriWLv => _ori[0, 0].ToString("F0", CultureInfo.InvariantCulture);
        public string OriRCx => Fmt(_ori[1, 1]);
        public string OriRCy => Fmt(_ori[1, 2]);
        public string OriGCx => Fmt(_ori[2, 1]);
        public string OriGCy => Fmt(_ori[2, 2]);
        public string OriBCx => Fmt(_ori[3, 1]);
        public string OriBCy => Fmt(_ori[3, 2]);
        public string TarWCx => Fmt(_tar[0, 1]);
        public string TarWCy => Fmt(_tar[0, 2]);
        public string TarWLv => _tar[0, 0].ToString("F0", CultureInfo.InvariantCulture);
        public string TarRCx => Fmt(_tar[1, 1]);
        public string TarRCy => Fmt(_tar[1, 2]);
        public string TarGCx => Fmt(_tar[2, 1]);
        public string TarGCy => Fmt(_tar[2, 2]);
        public string TarBCx => Fmt(_tar[3, 1]);
        public string TarBCy => Fmt(_tar[3, 2]);

        /// <summary>
        /// 是否启用目标色域
        /// </summary>
        public bool HasColourAdvanced
        {
            get { return _hasColourAdvanced; }
            set { _hasColourAdvanced = value; OnPropertyChanged("HasColourAdvanced"); }
        }

        /// <summary>
        /// 目标色域选项(0-3为色域，4为关闭)
        /// </summary>
        public int TarTabIndex { get; set; } = 4;

        public int OriRgbIndex
        {
            get { return _oriRgbIndex; }
            set { _oriRgbIndex = value; OnPropertyChanged("OriRgbIndex"); }
        }

        public int TarRgbIndex
        {
            get { return _tarRgbIndex; }
            set { _tarRgbIndex = value; OnPropertyChanged("TarRgbIndex"); }
        }

        public bool ShowOriLv
        {
            get { return _showOriLv; }
            set { _showOriLv = value; OnPropertyChanged("ShowOriLv"); }
        }

        public bool ShowTarLv
        {
            get { return _showTarLv; }
            set { _showTarLv = value; OnPropertyChanged("ShowTarLv"); }
        }

        /// <summary>
        /// 原始色域调节步长：1粗 2中 3细
        /// </summary>
        public int OriChromaticStep
        {
            get { return _oriChromaticStep; }
            set { _oriChromaticStep = value; OnPropertyChanged("OriChromaticStep"); }
        }

        /// <summary>
        /// 目标色域调节步长：1粗 2中 3细
        /// </summary>
        public int TarChromaticStep
        {
            get { return _tarChromaticStep; }
            set { _tarChromaticStep = value; OnPropertyChanged("TarChromaticStep"); }
        }

        /// <summary>
        /// 色域下发选项（色域确认窗口返回）：bit0 原始色度保存到模组，bit1 目标色度保存到模组
        /// </summary>
        public int SendChromaticOption { get; set; }

        /// <summary>
        /// 色域下发请求（交给进度窗口执行）
        /// </summary>
        public List<ScreenMaintainReqDto> ChromaticRequests { get; private set; } = new List<ScreenMaintainReqDto>();
        #endregion

        public AdvanceSettingVm()
        {
            base.InitOptions();
        }

        public void ChangeEdit()
        {
            InEdit = !InEdit;
        }

        /// <summary>
        /// 读取当前屏幕缓存的配置
        /// </summary>
        public EErrorCode InitData()
        {
            // With no cached configuration nothing changes, and the call still reports Success.
            var config = MagerScreenManage.Instance.GetCurrentScreenConfig();
            if (config == null)
            {
                return EErrorCode.Success;
            }
            DisplayConfig = config.DisplayConfig;
            var chromatic = config.ChromaticConfig;
            if (chromatic != null)
            {
                SetChrome(_ori, chromatic.Original);
                _targetList = chromatic.ChromaticList ?? new List<CzChromeValue>();
                TarTabIndex = chromatic.ControlIndex;
                // The target gamut counts as enabled only when the stored index is below 4 and
                // names an existing preset. Index 2 with three presets enables it and loads preset
                // 2 into _tar. Index 4, or index 3 with three presets, disables it and leaves _tar
                // as it was.
                HasColourAdvanced = TarTabIndex < 4 && TarTabIndex < _targetList.Count;
                if (HasColourAdvanced)
                {
                    SetChrome(_tar, _targetList[TarTabIndex]);
                }
            }
            return EErrorCode.Success;
        }

        /// <summary>
        /// 刷新界面控件
        /// </summary>
        public void RefreshControl()
        {
            RefreshBrightness();
            PowerScheduleVm.LoadSchedules(PowerScheduleList);
            // An empty property name tells WPF bindings that every property changed, which
            // refreshes all the Ori and Tar strings and DisplayConfig at once.
            OnPropertyChanged(string.Empty);
            // Handlers of DrawTriangle repaint the gamut diagram from the current arrays.
            DrawTriangle?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 从设备读取亮度、开关调度、显示和色域设置
        /// </summary>
        public void FetchData()
        {
            MainHttpMethod.Instance.RefreshAdvanceSetting();
            // Chromaticity is read through the first module of the current screen. With no module
            // information, only the advanced settings are refreshed.
            var module = MagerScreenManage.Instance.GetCurrentScreenInfo()?.ModuleInfoList?.FirstOrDefault();
            if (module != null)
            {
                MainHttpMethod.Instance.RefreshChromaticSetting(new JalnoRoGetChromaticityParam
                {
                    PortNo = module.Port,
                    HubId = module.HubId,
                    ModuleId = module.TileNum,
                });
            }
            // InitData then copies the cached configuration into this view model.
            InitData();
        }

        /// <summary>
        /// 下发当前选项卡的设置
        /// </summary>
        public EErrorCode SetAdanceSetting()
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                // Only the display case uses config. If config is null and the device returns
                // data, the exception is caught and the call returns Error.
                var config = MagerScreenManage.Instance.GetCurrentScreenConfig();
                switch (SettingType)
                {
                    case 1:
                        ret = SetBrightValue();
                        break;
                    case 2:
                        // The schedule result code is returned unchanged.
                        ret = PowerScheduleVm.SendSchedules(PowerScheduleList);
                        break;
                    case 3:
                        {
                            // A null DisplayConfig is sent as a default CzDisplayConfig. Wait
                            // blocks the calling thread until the request finishes; on success the
                            // returned settings replace the cached ones.
                            var task = MainHttpMethod.Instance.SetDisplayConfig(DisplayConfig ?? new CzDisplayConfig());
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success && task.Result.ReturnData != null)
                            {
                                config.DisplayConfig = task.Result.ReturnData;
                            }
                        }
                        break;
                    case 4:
                        // The chromaticity tab sends nothing here. It only builds
                        // ChromaticRequests, so the result stays Success.
                        MakeChromaticRequests();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the AggregateException thrown by Wait, is logged and
                // reported as Error.
                LogHelper.Error("SetAdanceSetting", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 切换目标色域
        /// </summary>
        public void ChangeTarCvTab()
        {
            // An index past the end of the preset list, such as 4 for off, keeps the current
            // target values. The displayed strings are refreshed in both cases.
            if (TarTabIndex < _targetList.Count)
            {
                SetChrome(_tar, _targetList[TarTabIndex]);
            }
            RaiseChromeChanged();
        }

        /// <summary>
        /// 设置原始色度值(拖动色域图)：rgbIndex 0白1红2绿3蓝，type 1:x 2:y
        /// </summary>
        public void SetOriginalCCValue(int rgbIndex, int type, string value)
        {
            // type selects the column, so 1 sets x and 2 sets y. Text that does not parse with the
            // invariant culture is ignored, and no notification is raised.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                _ori[rgbIndex, type] = v;
                RaiseChromeChanged();
            }
        }

        /// <summary>
        /// 设置目标色度值(拖动色域图)
        /// </summary>
        public void SetTargetCCValue(int rgbIndex, int type, string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                _tar[rgbIndex, type] = v;
                RaiseChromeChanged();
            }
        }

        /// <summary>
        /// 按步长调整原始色度：type 0:Lv 1:x 2:y
        /// </summary>
        public void CalculateOriginalCCValue(int rgbIndex, int type, double offset)
        {
            // The result has a floor of 0: x 0.005 with offset −0.01 becomes 0, not −0.005.
            _ori[rgbIndex, type] = Math.Max(0, _ori[rgbIndex, type] + offset);
            RaiseChromeChanged();
        }

        /// <summary>
        /// 按步长调整目标色度
        /// </summary>
        public void CalculateTargetCCValue(int rgbIndex, int type, double offset)
        {
            // Same floor at 0 as for the original values.
            _tar[rgbIndex, type] = Math.Max(0, _tar[rgbIndex, type] + offset);
            RaiseChromeChanged();
        }

        private void MakeChromaticRequests()
        {
            // Each call replaces the previous list, so requests from earlier calls are not kept.
            ChromaticRequests = new List<ScreenMaintainReqDto>();
            string screenName = ResourceHelperName();
            // The original gamut request is always added, and bit 0 of SendChromaticOption sets
            // its SaveValueToModule. Option 3 gives 1 here and 1 in the target request; option 2
            // gives 0 here and 1 there.
            ChromaticRequests.Add(new ScreenMaintainReqDto
            {
                ScreenName = screenName,
                OperType = EProcessType.SourceReset,
                RequestParam = new JalnoRoSetOriginalChromaticityParam
                {
                    ModuleList = new List<CzModuleOriginalChromeParam>
                    {
                        new CzModuleOriginalChromeParam { Chrome = GetChrome(_ori), SaveValueToModule = (byte)(SendChromaticOption & 1) }
                    }
                }
            });
            if (HasColourAdvanced)
            {
                // The target request carries the whole preset list with the edited preset
                // replaced. When TarTabIndex is past the end, the list is padded with empty
                // values: index 2 with one stored preset adds two entries and then replaces the
                // last. Working on a copy leaves _targetList unchanged.
                var list = new List<CzChromeValue>(_targetList);
                while (list.Count <= TarTabIndex)
                {
                    list.Add(new CzChromeValue());
                }
                list[TarTabIndex] = GetChrome(_tar);
                ChromaticRequests.Add(new ScreenMaintainReqDto
                {
                    ScreenName = screenName,
                    OperType = EProcessType.TileReset,
                    RequestParam = new JalnoRoSetTargetChromaticityParam
                    {
                        ModuleList = new List<CzModuleTargetChromeParam>
                        {
                            new CzModuleTargetChromeParam { ControlIndex = TarTabIndex, ChromeList = list, SaveValueToModule = (byte)((SendChromaticOption >> 1) & 1) }
                        }
                    }
                });
            }
        }

        private static string ResourceHelperName()
        {
            // Both requests use the localized text of the chromaticity setting key as the screen
            // name.
            return zalbeNia.Common.ResourceHelper.GetString("Key_色域设置");
        }

        /// <summary>
        /// Raises change notifications for all 18 Ori and Tar display strings, since any edit to
        /// either array may change any of them.
        /// </summary>
        private void RaiseChromeChanged()
        {
            foreach (var p in new[] { "Ori", "Tar" })
            {
                foreach (var c in new[] { "WCx", "WCy", "WLv", "RCx", "RCy", "GCx", "GCy", "BCx", "BCy" })
                {
                    OnPropertyChanged(p + c);
                }
            }
        }

        private static string Fmt(double value)
        {
            return value.ToString("F4", CultureInfo.InvariantCulture);
        }

        private static void SetChrome(double[,] target, CzChromeValue value)
        {
            // A null value leaves the array unchanged.
            if (value == null)
            {
                return;
            }
            target[0, 0] = value.WhiteLv; target[0, 1] = value.WhiteX; target[0, 2] = value.WhiteY;
            target[1, 0] = value.RedLv; target[1, 1] = value.RedX; target[1, 2] = value.RedY;
            target[2, 0] = value.GreenLv; target[2, 1] = value.GreenX; target[2, 2] = value.GreenY;
            target[3, 0] = value.BlueLv; target[3, 1] = value.BlueX; target[3, 2] = value.BlueY;
        }

        private static CzChromeValue GetChrome(double[,] source)
        {
            // Builds a new value from the array, the reverse of SetChrome.
            return new CzChromeValue
            {
                WhiteLv = source[0, 0], WhiteX = source[0, 1], WhiteY = source[0, 2],
                RedLv = source[1, 0], RedX = source[1, 1], RedY = source[1, 2],
                GreenLv = source[2, 0], GreenX = source[2, 1], GreenY = source[2, 2],
                BlueLv = source[3, 0], BlueX = source[3, 1], BlueY = source[3, 2],
            };
        }
    }
}
