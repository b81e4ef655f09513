/*
 * Turns one diagnosis report, fetched over HTTP by its numeric id, into bindable summary
 * properties and seven row collections for a report view. InitData first calls GetDataFromScreen,
 * which blocks until the request finishes and returns an error code plus the report object. Only
 * when that code is CMERR_None does InitData fill the summary values and then clear and rebuild
 * each collection in a fixed order. Each collection holds CzCheckReportItemVm rows whose
 * DataNameList and DataValueList are filled in step, so the nth name labels the nth value. Rows
 * flagged HasGroup gather several pairs under one GroupName. Missing report parts become empty
 * strings or zero, except for optional groups, which are added only when their source exists.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.ViewModel.MenuItem
{
    /// <summary>
    /// View model for the report page. The constructor must run before InitData, because InitData
    /// calls Clear on each collection instead of assigning new ones.
    /// </summary>
    public class CheckReportVm : ViewModelBase
    {
        /// <summary>
        /// Heading text that InitData builds from the screen name followed by the localized report
        /// caption.
        /// </summary>
        private string _reportName;
        public string ReportName
        {
            get => _reportName;
            set
            {
                if (_reportName != value)
                {
                    _reportName = value;
                    OnPropertyChanged(nameof(ReportName));
                }
            }
        }
        /// <summary>
        /// Copied from the report as a string; nothing here parses or checks its format.
        /// </summary>
        private string _startTime;
        public string StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnPropertyChanged(nameof(StartTime));
                }
            }
        }
        /// <summary>
        /// Taken from the report's FinishTime as a string, unparsed.
        /// </summary>
        private string _endTime;
        public string EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged(nameof(EndTime));
                }
            }
        }
        /// <summary>
        /// Copied verbatim from the report; it may be null if the report leaves it out.
        /// </summary>
        private string _operator;
        public string Operator
        {
            get => _operator;
            set
            {
                if (_operator != value)
                {
                    _operator = value;
                    OnPropertyChanged(nameof(Operator));
                }
            }
        }
        /// <summary>
        /// Total that InitData adds up from system warning and error list sizes plus the hub and
        /// module abnormal counts.
        /// </summary>
        private int _exceptionCount;
        public int ExceptionCount
        {
            get => _exceptionCount;
            set
            {
                if (_exceptionCount != value)
                {
                    _exceptionCount = value;
                    OnPropertyChanged(nameof(ExceptionCount));
                }
            }
        }

        /// <summary>
        /// Written as width, "x", height; for example, 1920 and 1080 give "1920x1080". It is left
        /// as it was when the report has no system info.
        /// </summary>
        private string _resolution;
        public string Resolution
        {
            get => _resolution;
            set
            {
                if (_resolution != value)
                {
                    _resolution = value;
                    OnPropertyChanged(nameof(Resolution));
                }
            }
        }
        /// <summary>
        /// Set from the hub report's HubCount, and only when a hub report is present.
        /// </summary>
        private int _hubCount;
        public int HubCount
        {
            get => _hubCount;
            set
            {
                if (_hubCount != value)
                {
                    _hubCount = value;
                    OnPropertyChanged(nameof(HubCount));
                }
            }
        }
        /// <summary>
        /// Filled from the module report's ModuleCount, and only when a module report is present.
        /// </summary>
        private int _tileCount;
        public int TileCount
        {
            get => _tileCount;
            set
            {
                if (_tileCount != value)
                {
                    _tileCount = value;
                    OnPropertyChanged(nameof(TileCount));
                }
            }
        }
        /// <summary>
        /// Set to 0 whenever the report has no fan section, unlike HubCount and TileCount, which
        /// then keep their old values.
        /// </summary>
        private int _fanCount;
        public int FanCount
        {
            get => _fanCount;
            set
            {
                if (_fanCount != value)
                {
                    _fanCount = value;
                    OnPropertyChanged(nameof(FanCount));
                }
            }
        }

        /// <summary>
        /// Device-info rows. The collection setters raise a change notification on every
        /// assignment, even for the same instance, unlike the scalar properties above, which
        /// compare first.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _infoList;
        public ObservableCollection<CzCheckReportItemVm> InfoList
        {
            get => _infoList;
            set
            {
                _infoList = value;
                OnPropertyChanged(nameof(InfoList));
            }
        }
        /// <summary>
        /// Five single-value system status rows, followed by grouped rows; which groups appear
        /// depends on what the report contains.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _statusList;
        public ObservableCollection<CzCheckReportItemVm> StatusList
        {
            get => _statusList;
            set
            {
                _statusList = value;
                OnPropertyChanged(nameof(StatusList));
            }
        }
        /// <summary>
        /// Three single-value rows for the OLED part of the system report.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _oledList;
        public ObservableCollection<CzCheckReportItemVm> OledList
        {
            get => _oledList;
            set
            {
                _oledList = value;
                OnPropertyChanged(nameof(OledList));
            }
        }
        /// <summary>
        /// Five single-value power rows, an input group, then one group per power output.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _powerList;
        public ObservableCollection<CzCheckReportItemVm> PowerList
        {
            get => _powerList;
            set
            {
                _powerList = value;
                OnPropertyChanged(nameof(PowerList));
            }
        }
        /// <summary>
        /// Four single-value hub rows, an always-present abnormal group, then optional warning and
        /// error groups.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _hubList;

        public ObservableCollection<CzCheckReportItemVm> HubList
        {
            get => _hubList;
            set
            {
                _hubList = value;
                OnPropertyChanged(nameof(HubList));
            }
        }
        /// <summary>
        /// Same layout as HubList, filled from the module report instead.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _moduleList;
        public ObservableCollection<CzCheckReportItemVm> ModuleList
        {
            get => _moduleList;
            set
            {
                _moduleList = value;
                OnPropertyChanged(nameof(ModuleList));
            }
        }

        /// <summary>
        /// Holds a single row with the fan count.
        /// </summary>
        private ObservableCollection<CzCheckReportItemVm> _fanList;
        public ObservableCollection<CzCheckReportItemVm> FanList
        {
            get => _fanList;
            set
            {
                _fanList = value;
                OnPropertyChanged(nameof(FanList));
            }
        }
        /// <summary>
        /// Set once in the constructor from the same resource key that InitData appends to
        /// ReportName.
        /// </summary>
        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Creates every collection up front, so the view can bind to stable instances and InitData
        /// can clear and refill them.
        /// </summary>
        public CheckReportVm()
        {
            InfoList = new ObservableCollection<CzCheckReportItemVm>();
            StatusList = new ObservableCollection<CzCheckReportItemVm>();
            PowerList = new ObservableCollection<CzCheckReportItemVm>();
            OledList = new ObservableCollection<CzCheckReportItemVm>();
            HubList = new ObservableCollection<CzCheckReportItemVm>();
            ModuleList = new ObservableCollection<CzCheckReportItemVm>();
            FanList = new ObservableCollection<CzCheckReportItemVm>();
            Title = ResourceHelper.GetString("Key_诊断报告");
        }
        /// <summary>
        /// Fetches report Id and fills every property and collection. It returns the fetch's error
        /// code unchanged when the fetch fails, and then touches nothing. It returns CMERR_Common
        /// when anything inside the try throws, and CMERR_None otherwise.
        /// </summary>
        public EErrorCode InitData(string Id, bool isTest = false)
        {
            EErrorCode iResult = EErrorCode.CMERR_None;

            // This call sits outside the try block, so exceptions from parsing Id or from the
            // blocking HTTP call reach the caller instead of becoming CMERR_Common.
            iResult = GetDataFromScreen(Id, out CzCheckReportInfo report);
            if (iResult != EErrorCode.CMERR_None)
            {
                return iResult;
            }
            // A null ScreenName contributes an empty string, leaving only the localized caption.
            ReportName = $"{report.ScreenName ?? ""}{ResourceHelper.GetString("Key_诊断报告")}";
            EndTime = report.FinishTime;
            StartTime = report.StartTime;
            Operator = report.Operator;
            try
            {
                // Exception total example: 2 warnings, 1 error, 3 abnormal hubs and no module
                // statistics add 6 to ExceptionCount.
                if (report.SystemReport != null)
                {
                    CzSystemCheckInfo systemReport = report.SystemReport;
                    // SignWidth and SignHeight are formatted with their default ToString, for
                    // example 128 and 64 become "128x64".
                    if (report.SystemReport.Info != null)
                        Resolution = string.Format("{0}x{1}", report.SystemReport.Info.SignWidth, report.SystemReport.Info.SignHeight);
                    if (systemReport.Status != null)
                    {
                        // Each list's length is added separately; a null list adds nothing.
                        if (systemReport.Status.WarningList != null)
                            ExceptionCount += systemReport.Status.WarningList.Count;
                        if (systemReport.Status.ErrorList != null)
                            ExceptionCount += systemReport.Status.ErrorList.Count;
                    }
                }
                if (report.ScreenReport != null)
                {
                    CzScreenCheckInfo screenReport = report.ScreenReport;
                    // Hub and module abnormal counts add to the same total; a missing
                    // AbnormalStatistics counts as 0.
                    if (screenReport.HubReport != null)
                    {
                        HubCount = screenReport.HubReport.HubCount;
                        ExceptionCount += screenReport.HubReport.AbnormalStatistics?.AbnrolmalCount ?? 0;
                    }
                    if (screenReport.ModuleReport != null)
                    {
                        TileCount = screenReport.ModuleReport.ModuleCount;
                        ExceptionCount += screenReport.ModuleReport.AbnormalStatistics?.AbnrolmalCount ?? 0;
                    }
                    // A missing fan report gives 0 here and again in the fan row built at the end.
                    FanCount = screenReport.FanReport?.FanCount ?? 0;

                }
                #region 设备信息
                // Device info: eight fixed single-pair rows in display order, each falling back to
                // an empty value when system info is absent. Clearing first makes a repeated call
                // replace the rows rather than append to them.
                InfoList.Clear();
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_硬件版本") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.HwVersion ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_软件版本") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.SwVersion ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_FPGA版本2") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.FpgaVersion ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_MAC") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.MacAddress ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_SN") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.SerialNo ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_EDID") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.Edid ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_显示模式") },
                    DataValueList = new() { report.SystemReport?.Info?.DisplayMode ?? "" },
                });
                InfoList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new ObservableCollection<string>() { ResourceHelper.GetString("Key_运行时间") },
                    DataValueList = new ObservableCollection<string>() { report.SystemReport?.Info?.RunTime ?? "" },
                });
                #endregion
                #region 状态报告
                // Status: five fixed single-pair rows come first, then the brightness group and
                // network group, which are always present, with the optional groups placed around
                // the network group.
                StatusList.Clear();
                StatusList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_内部温度") },
                    DataValueList = new() { report.SystemReport?.Status?.InsideTemp ?? "" },
                });
                StatusList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_外部温度") },
                    DataValueList = new() { report.SystemReport?.Status?.OutsideTemp ?? "" },
                });
                StatusList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_环境亮度") },
                    DataValueList = new() { report.SystemReport?.Status?.Lux ?? "" },
                });
                StatusList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_播放状态") },
                    DataValueList = new() { report.SystemReport?.Status?.DisplayStatus ?? "" },
                });
                StatusList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_开门检测") },
                    DataValueList = new() { report.SystemReport?.Status?.Door ?? "" },
                });
                // Brightness group with four pairs. The numeric levels are printed as numbers, so
                // MaxLevel 64 and BrightLevel 32 show "64" and "32". A missing brightness block
                // shows "0" for both and empty text for mode and summary.
                StatusList.Add(new CzCheckReportItemVm()
                {
                    HasGroup = true,
                    GroupName = ResourceHelper.GetString("Key_亮度"),
                    DataNameList = new() { ResourceHelper.GetString("Key_亮度模式"), ResourceHelper.GetString("Key_亮度最大等级"), ResourceHelper.GetString("Key_亮度"), ResourceHelper.GetString("Key_概述") },
                    DataValueList = new() { report.SystemReport?.Status?.Bright?.BrightMode ?? "", (report.SystemReport?.Status?.Bright?.MaxLevel ?? 0).ToString(), (report.SystemReport?.Status?.Bright?.BrightLevel ?? 0).ToString(), report.SystemReport?.Status?.Bright?.BrightReport ?? "" },
                });
                // The Ethernet group exists only when the list is non-null. An empty list still
                // adds the group with no pairs, and each null entry adds an empty name and an
                // empty value.
                if (report.SystemReport?.Status?.Network?.Ethernets != null)
                {
                    List<CzSystemNetworkLinkStrStatus> ethernets = report.SystemReport.Status.Network.Ethernets;
                    CzCheckReportItemVm item = new()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_以太网"),
                    };
                    foreach (CzSystemNetworkLinkStrStatus i in ethernets)
                    {
                        item.DataNameList.Add(i?.Network ?? "");
                        item.DataValueList.Add(i?.LinkStatus ?? "");
                    }
                    StatusList.Add(item);
                }
                // Always added, with six pairs. Each label concatenates a link-type string with
                // either a connection-status or a signal-strength string, and each value falls
                // back to empty.
                StatusList.Add(new CzCheckReportItemVm()
                {
                    HasGroup = true,
                    GroupName = ResourceHelper.GetString("Key_网络"),
                    DataNameList = new()
                    {
                        ResourceHelper.GetString("Key_WifiSta")+ResourceHelper.GetString("Key_连接状态"),
                        ResourceHelper.GetString("Key_WifiSta")+ResourceHelper.GetString("Key_信号强度"),
                        ResourceHelper.GetString("Key_WifiAp")+ResourceHelper.GetString("Key_连接状态"),
                        ResourceHelper.GetString("Key_Gsm")+ResourceHelper.GetString("Key_连接状态"),
                        ResourceHelper.GetString("Key_Gsm")+ResourceHelper.GetString("Key_信号强度"),
                        ResourceHelper.GetString("Key_路由")+ResourceHelper.GetString("Key_连接状态"),
                    },
                    DataValueList = new()
                    {
                        (report.SystemReport?.Status?.Network?.Wlan?.LinkStatus) ?? "",
                        (report.SystemReport?.Status?.Network?.Wlan?.SignalLevel) ?? "",
                        (report.SystemReport?.Status?.Network?.Hotspot?.LinkStatus) ?? "",
                        (report.SystemReport?.Status?.Network?.Cellular?.LinkStatus) ?? "",
                        (report.SystemReport?.Status?.Network?.Cellular?.SignalLevel) ?? "",
                        (report.SystemReport?.Status?.Network?.Router?.LinkStatus) ?? "",
                    }
                });
                // Port group. Each HDMI and screen port adds two pairs (mode, then link status),
                // and each Ethernet port adds one. With 2 HDMI, 1 Ethernet and 1 screen port the
                // group holds 2*2 + 1 + 1*2 = 7 pairs.
                if (report.SystemReport?.Status?.Port != null)
                {
                    CzSystemPortCheckStatus port = report.SystemReport.Status.Port;
                    CzCheckReportItemVm item = new()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_端口2")
                    };
                    // Sections are appended in the order HDMI, Ethernet, screen, and each section
                    // is skipped when its list is null.
                    if (port.HdmiStatus != null)
                    {
                        foreach (CzSystemPortEnLinkStrStatus i in port.HdmiStatus)
                        {
                            // Port numbers are shown one-based: PortNo 0 becomes 1, PortNo 2
                            // becomes 3, and a null entry is also shown as 1.
                            item.DataNameList.Add(ResourceHelper.GetString("Key_HDMI") + ((i?.PortNo ?? 0) + 1).ToString() + ResourceHelper.GetString("Key_模式"));
                            item.DataValueList.Add(i?.Enable ?? "");
                            item.DataNameList.Add(ResourceHelper.GetString("Key_HDMI") + ((i?.PortNo ?? 0) + 1).ToString() + ResourceHelper.GetString("Key_连接状态"));
                            item.DataValueList.Add(i?.LinkStatus ?? "");
                        }
                    }
                    if (port.EthernetStatus != null)
                    {
                        foreach (CzSystemPortLinkStrStatus i in port.EthernetStatus)
                        {
                            item.DataNameList.Add(ResourceHelper.GetString("Key_以太网") + ((i?.PortNo ?? 0) + 1).ToString() + ResourceHelper.GetString("Key_连接状态"));
                            item.DataValueList.Add(i?.LinkStatus ?? "");
                        }
                    }
                    if (port.ScreenStatus != null)
                    {
                        foreach (CzSystemPortEnLinkStrStatus i in port.ScreenStatus)
                        {
                            item.DataNameList.Add(ResourceHelper.GetString("Key_显示屏") + ((i?.PortNo ?? 0) + 1).ToString() + ResourceHelper.GetString("Key_模式"));
                            item.DataValueList.Add(i?.Enable ?? "");
                            item.DataNameList.Add(ResourceHelper.GetString("Key_显示屏") + ((i?.PortNo ?? 0) + 1).ToString() + ResourceHelper.GetString("Key_连接状态"));
                            item.DataValueList.Add(i?.LinkStatus ?? "");
                        }
                    }
                    StatusList.Add(item);
                }
                // Protocol group with three fixed pairs in the order cloud, HTTPS, SFTP. Each
                // value is empty when that protocol's status is missing.
                if (report.SystemReport?.Status?.Protocol != null)
                {
                    CzSystemProtocolCheckStatus protocol = report.SystemReport.Status.Protocol;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_协议")
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_云监控") + ResourceHelper.GetString("Key_连接状态"));
                    string val = protocol?.CloudStatus?.LinkStatus ?? "";
                    item.DataValueList.Add(val);
                    item.DataNameList.Add(ResourceHelper.GetString("Key_Https") + ResourceHelper.GetString("Key_连接状态"));
                    var val2 = protocol?.HttpsStatus?.LinkStatus ?? "";
                    item.DataValueList.Add(val2);
                    item.DataNameList.Add(ResourceHelper.GetString("Key_Sftp") + ResourceHelper.GetString("Key_连接状态"));
                    var val3 = protocol?.SFtpStatus?.LinkStatus ?? "";
                    item.DataValueList.Add(val3);
                    StatusList.Add(item);
                }
                // Pixel group: total pixels, abnormal pixel count, then a summary text. Missing
                // numbers show "0".
                if (report.SystemReport?.Status?.Pixel != null)
                {
                    CzPixelCheckResult pixel = report.SystemReport.Status.Pixel;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_像点"),
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_像点总数"));
                    item.DataValueList.Add((pixel?.PixelTotal ?? 0).ToString());
                    item.DataNameList.Add(ResourceHelper.GetString("Key_像点异常"));
                    item.DataValueList.Add((pixel?.AbnormalStatus?.PixelErrorCount ?? 0).ToString());
                    item.DataNameList.Add(ResourceHelper.GetString("Key_概述"));
                    var val = pixel?.AbnormalStatus?.AbnormalReport ?? "";
                    item.DataValueList.Add(val);
                    StatusList.Add(item);
                }
                // Added only for a non-empty list, with one pair per event: the event text as the
                // name and the suggestion as the value.
                if (report.SystemReport?.Status?.WarningList != null
                    && report.SystemReport?.Status?.WarningList.Count > 0)
                {
                    List<CzStatusEvent> warningList = report.SystemReport.Status.WarningList;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_警告"),
                    };
                    foreach (var i in warningList)
                    {
                        item.DataNameList.Add(i?.Event ?? "");
                        item.DataValueList.Add(i?.Suggest ?? "");
                    }
                    StatusList.Add(item);
                }
                // Mirrors the warning group above for ErrorList, placed after it so errors follow
                // warnings.
                if (report.SystemReport?.Status?.ErrorList != null
                    && report.SystemReport?.Status?.ErrorList.Count > 0)
                {
                    List<CzStatusEvent> errorList = report.SystemReport.Status.ErrorList;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_错误"),
                    };
                    foreach (var i in errorList)
                    {
                        item.DataNameList.Add(i?.Event ?? "");
                        item.DataValueList.Add(i?.Suggest ?? "");
                    }
                    StatusList.Add(item);
                }
                #endregion
                #region 电源信息
                // Power: hardware version, software version, link, temperature and frequency rows,
                // each empty when the power block is missing.
                PowerList.Clear();
                PowerList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_硬件版本") },
                    DataValueList = new() { report.SystemReport?.Power?.HwVersion ?? "" },
                });
                PowerList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_软件版本") },
                    DataValueList = new() { report.SystemReport?.Power?.SwVersion ?? "" },
                });
                PowerList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_连接状态") },
                    DataValueList = new() { report.SystemReport?.Power?.LinkStatus ?? "" },
                });
                PowerList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_温度") },
                    DataValueList = new() { report.SystemReport?.Power?.Temperature ?? "" },
                });
                PowerList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_频率") },
                    DataValueList = new() { report.SystemReport?.Power?.Frequency ?? "" },
                });
                // Input group, always added, with voltage, current and power, in that order.
                PowerList.Add(new CzCheckReportItemVm()
                {
                    HasGroup = true,
                    GroupName = ResourceHelper.GetString("Key_输入"),
                    DataNameList = new() { ResourceHelper.GetString("Key_电压"), ResourceHelper.GetString("Key_电流"), ResourceHelper.GetString("Key_电源功耗") },
                    DataValueList = new() { report.SystemReport?.Power?.Input?.Voltage ?? "", report.SystemReport?.Power?.Input?.Current ?? "", report.SystemReport?.Power?.Input?.Power ?? "" },
                });
                // One group per output, each with six pairs. The group name ends with Index+1, so
                // Index 0 is labeled 1 and a null entry is also labeled 1.
                if (report.SystemReport?.Power?.Outputs != null)
                {
                    List<CzSystemOutputPowerStrStatus> outputs = report.SystemReport.Power.Outputs;
                    foreach (CzSystemOutputPowerStrStatus item in outputs)
                    {
                        PowerList.Add(new CzCheckReportItemVm()
                        {
                            HasGroup = true,
                            GroupName = ResourceHelper.GetString("Key_输出") + ((item?.Index ?? 0) + 1).ToString(),
                            DataNameList = new() { ResourceHelper.GetString("Key_继电器故障"), ResourceHelper.GetString("Key_继电器开启"), ResourceHelper.GetString("Key_防雷器故障"), ResourceHelper.GetString("Key_电压"), ResourceHelper.GetString("Key_电流"), ResourceHelper.GetString("Key_电源功耗"), },
                            DataValueList = new() { item?.ErrorStatus ?? "", item?.OpenStatus ?? "", item?.ArresterStatus ?? "", item?.Voltage ?? "", item?.Current ?? "", item?.Power ?? "", },
                        });
                    }
                }
                #endregion
                #region OLED
                // OLED: mode, version and link status rows, each empty when the OLED block is
                // absent.
                OledList.Clear();
                OledList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_模式") },
                    DataValueList = new() { report.SystemReport?.OLED?.Enable ?? "" },
                });
                OledList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_版本") },
                    DataValueList = new() { report.SystemReport?.OLED?.Version ?? "" },
                });
                OledList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_连接状态") },
                    DataValueList = new() { report.SystemReport?.OLED?.LinkStatus ?? "" },
                });
                #endregion
                #region 箱体
                // Hub section: minimum and maximum temperature and voltage rows, each an empty
                // value when the hub report is missing.
                HubList.Clear();
                HubList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最低温度") },
                    DataValueList = new() { report.ScreenReport?.HubReport?.HubMinTemp ?? "" },
                });
                HubList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最高温度") },
                    DataValueList = new() { report.ScreenReport?.HubReport?.HubMaxTemp ?? "" },
                });
                HubList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最低电压") },
                    DataValueList = new() { report.ScreenReport?.HubReport?.HubMinVolt ?? "" },
                });
                HubList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最高电压") },
                    DataValueList = new() { report.ScreenReport?.HubReport?.HubMaxVolt ?? "" },
                });
                // Abnormal group, always added. It shows "0" and an empty summary when statistics
                // are absent.
                HubList.Add(new CzCheckReportItemVm()
                {
                    HasGroup = true,
                    GroupName = ResourceHelper.GetString("Key_异常"),
                    DataNameList = new() { ResourceHelper.GetString("Key_异常数量2"), ResourceHelper.GetString("Key_概述") },
                    DataValueList = new() { (report.ScreenReport?.HubReport?.AbnormalStatistics?.AbnrolmalCount ?? 0).ToString(), report.ScreenReport?.HubReport?.AbnormalStatistics?.AbnrolmalReport ?? "" },
                });
                // The warning group starts with count and summary, then adds two pairs per event:
                // the event text paired with its row number, then a suggestion label paired with
                // the suggestion text. Three events give 2 + 6 = 8 pairs.
                if (report.ScreenReport?.HubReport?.WarnStatistics != null)
                {
                    CzComponentWarnStatisticsInfo warnStatista = report.ScreenReport?.HubReport?.WarnStatistics;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_警告"),
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_数量"));
                    item.DataNameList.Add(ResourceHelper.GetString("Key_概述"));
                    item.DataValueList.Add(warnStatista.WarningCount.ToString());
                    item.DataValueList.Add(warnStatista.WarningReport ?? "");
                    if (warnStatista.WarningList != null
                        && warnStatista.WarningList.Count > 0)
                    {
                        List<CzComponentStatusEvent> warningList = warnStatista.WarningList;
                        foreach (var i in warningList)
                        {
                            // A null event shows an empty name and row "0".
                            item.DataNameList.Add(i?.Event ?? "");
                            item.DataValueList.Add((i?.Row ?? 0).ToString());

                            item.DataNameList.Add(ResourceHelper.GetString("Key_建议"));
                            item.DataValueList.Add(i?.Suggest ?? "");
                        }
                    }
                    HubList.Add(item);
                }
                // Same layout as the warning group, using ErrorCount, ErrorReport and ErrorList.
                if (report.ScreenReport?.HubReport?.ErrorStatistics != null)
                {
                    CzComponentErrorStatisticsInfo errorStatista = report.ScreenReport?.HubReport?.ErrorStatistics;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_错误"),
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_数量"));
                    item.DataNameList.Add(ResourceHelper.GetString("Key_概述"));
                    item.DataValueList.Add(errorStatista.ErrorCount.ToString());
                    item.DataValueList.Add(errorStatista.ErrorReport ?? "");
                    if (errorStatista.ErrorList != null
                        && errorStatista.ErrorList.Count > 0)
                    {
                        List<CzComponentStatusEvent> errorList = errorStatista.ErrorList;
                        foreach (var i in errorList)
                        {
                            item.DataNameList.Add(i?.Event ?? "");
                            item.DataValueList.Add((i?.Row ?? 0).ToString());

                            item.DataNameList.Add(ResourceHelper.GetString("Key_建议"));
                            item.DataValueList.Add(i?.Suggest ?? "");
                        }
                    }
                    HubList.Add(item);
                }
                #endregion
                #region 模块
                // Module section, built field for field like the hub section but read from
                // ModuleReport.
                ModuleList.Clear();
                ModuleList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最低温度") },
                    DataValueList = new() { report.ScreenReport?.ModuleReport?.ModuleMinTemp ?? "" },
                });
                ModuleList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最高温度") },
                    DataValueList = new() { report.ScreenReport?.ModuleReport?.ModuleMaxTemp ?? "" },
                });
                ModuleList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最低电压") },
                    DataValueList = new() { report.ScreenReport?.ModuleReport?.ModuleMinVolt ?? "" },
                });
                ModuleList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_最高电压") },
                    DataValueList = new() { report.ScreenReport?.ModuleReport?.ModuleMaxVolt ?? "" },
                });
                // Always added; a missing module report shows count "0" with an empty summary.
                ModuleList.Add(new CzCheckReportItemVm()
                {
                    HasGroup = true,
                    GroupName = ResourceHelper.GetString("Key_异常"),
                    DataNameList = new() { ResourceHelper.GetString("Key_异常数量2"), ResourceHelper.GetString("Key_概述") },
                    DataValueList = new() { (report.ScreenReport?.ModuleReport?.AbnormalStatistics?.AbnrolmalCount ?? 0).ToString(), report.ScreenReport?.ModuleReport?.AbnormalStatistics?.AbnrolmalReport ?? "" },
                });
                // Count and summary first, then two pairs per warning event (event with row, then
                // suggestion), as for hubs.
                if (report.ScreenReport?.ModuleReport?.WarnStatistics != null)
                {
                    CzComponentWarnStatisticsInfo warnStatista = report.ScreenReport?.ModuleReport?.WarnStatistics;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_警告"),
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_数量"));
                    item.DataNameList.Add(ResourceHelper.GetString("Key_概述"));
                    item.DataValueList.Add(warnStatista.WarningCount.ToString());
                    item.DataValueList.Add(warnStatista.WarningReport ?? "");
                    if (warnStatista.WarningList != null
                        && warnStatista.WarningList.Count > 0)
                    {
                        List<CzComponentStatusEvent> warningList = warnStatista.WarningList;
                        foreach (var i in warningList)
                        {
                            item.DataNameList.Add(i?.Event ?? "");
                            item.DataValueList.Add((i?.Row ?? 0).ToString());

                            item.DataNameList.Add(ResourceHelper.GetString("Key_建议"));
                            item.DataValueList.Add(i?.Suggest ?? "");
                        }
                    }
                    ModuleList.Add(item);
                }
                // Error counterpart of the module warning group, appended after it.
                if (report.ScreenReport?.ModuleReport?.ErrorStatistics != null)
                {
                    CzComponentErrorStatisticsInfo errorStatista = report.ScreenReport?.ModuleReport?.ErrorStatistics;
                    CzCheckReportItemVm item = new CzCheckReportItemVm()
                    {
                        HasGroup = true,
                        GroupName = ResourceHelper.GetString("Key_错误"),
                    };
                    item.DataNameList.Add(ResourceHelper.GetString("Key_数量"));
                    item.DataNameList.Add(ResourceHelper.GetString("Key_概述"));
                    item.DataValueList.Add(errorStatista.ErrorCount.ToString());
                    item.DataValueList.Add(errorStatista.ErrorReport ?? "");
                    if (errorStatista.ErrorList != null
                        && errorStatista.ErrorList.Count > 0)
                    {
                        List<CzComponentStatusEvent> errorList = errorStatista.ErrorList;
                        foreach (var i in errorList)
                        {
                            item.DataNameList.Add(i?.Event ?? "");
                            item.DataValueList.Add((i?.Row ?? 0).ToString());

                            item.DataNameList.Add(ResourceHelper.GetString("Key_建议"));
                            item.DataValueList.Add(i?.Suggest ?? "");
                        }
                    }
                    ModuleList.Add(item);
                }
                #endregion
                #region 风扇
                // Fan section with one row holding the fan count, "0" when there is no fan report.
                FanList.Clear();
                FanList.Add(new CzCheckReportItemVm()
                {
                    DataNameList = new() { ResourceHelper.GetString("Key_风扇数量") },
                    DataValueList = new() { (report.ScreenReport?.FanReport?.FanCount ?? 0).ToString() },
                });
                #endregion
            }
            catch (Exception ex)
            {
                // Rows added before the throw stay in the collections, so this code can come back
                // alongside a partly filled report. The exception itself goes to the log.
                iResult = EErrorCode.CMERR_Common;
                LogHelper.Error(ex);
            }
            return iResult;
        }
        /// <summary>
        /// Requests the diagnosis report synchronously and returns the server's error code as an
        /// EErrorCode. Report is set to the returned data only when that code equals CMERR_None.
        /// </summary>
        public EErrorCode GetDataFromScreen(string Id, out CzCheckReportInfo report)
        {
            // Gives the out parameter an empty report on every path, including failure, so callers
            // never receive an unassigned value.
            report = new CzCheckReportInfo();
            // Convert.ToInt64 turns a null Id into 0, throws FormatException for non-numeric text
            // and OverflowException for values outside the long range.
            JalnoRoGetSystemDiagnosisParam param = new()
            {
                ReportId = Convert.ToInt64(Id),
            };
            Task<JalnoRoGetDiagnosisReportResult> GetDiagnosisReportTask = MainHttpMethod.Instance.GetDiagnosisReport(param);
            // Blocks the calling thread until the request completes; a faulted task throws
            // AggregateException from this call.
            GetDiagnosisReportTask.Wait();
            var result = GetDiagnosisReportTask.Result;
            // The integer code is compared with CMERR_None's numeric value and returned cast back
            // to EErrorCode whether or not it matches.
            int iRet = result.ErrorCode;
            if (iRet == (int)EErrorCode.CMERR_None)
            {
                // Replaces the empty default only on success; on any other code the caller gets
                // the empty report from above.
                report = result.ReturnData;
            }
            return (EErrorCode)iRet;
        }



    }
}
