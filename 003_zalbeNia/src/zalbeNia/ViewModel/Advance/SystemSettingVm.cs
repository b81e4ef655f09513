/*
 * Backs a device settings page whose tabs cover the system name, cloud platform, controller
 * networking, NPS, GPS, fan and SMTP mail. FetchData asks the device layer to refresh the selected
 * tab, and InitData then copies the current screen's JSON config into flat bindable properties.
 * SetSystemSetting works the other way for the selected tab only. It builds a request from those
 * properties and blocks on the device call. On success it stores the reply, or the object it sent,
 * back into the same shared config, so a later InitData shows it. Mail recipient rows keep an
 * Index equal to their position in their list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel.Advance
{
    /// <summary>
    /// 系统设置页：系统、云平台、控制器网络、NPS、GPS、风扇、SMTP
    /// </summary>
    public class SystemSettingVm : ViewModelBase
    {
        #region 编辑状态
        /// <summary>
        /// Backing fields for the two properties below, which raise change notifications so the
        /// view can switch modes and tabs.
        /// </summary>
        private bool _inEdit;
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
        /// 设置类型：1系统 2云平台 3控制器 4NPS 5GPS 6风扇 7SMTP
        /// </summary>
        public int SettingType => SettingIndex + 1;
        #endregion

        #region 系统
        /// <summary>
        /// Plain auto-property with no change notification. The view only sees a new value through
        /// the all-properties notification at the end of InitData. The same holds for every other
        /// auto-property here.
        /// </summary>
        public string SystemName { get; set; }
        #endregion

        #region 云平台
        private bool _cloudEnable;
        public bool CloudEnable
        {
            get { return _cloudEnable; }
            set { _cloudEnable = value; OnPropertyChanged("CloudEnable"); }
        }
        public string CloudHost { get; set; }
        public int CloudPort { get; set; }
        public string CloudUser { get; set; }
        public string CloudPwd { get; set; }
        #endregion

        #region 控制器网络
        private bool _wifiStaEnable;
        private bool _wifiStaDhcpMode;
        private bool _gsmEnable;
        private bool _wifiApEnable;

        public bool WifiStaEnable
        {
            get { return _wifiStaEnable; }
            set { _wifiStaEnable = value; OnPropertyChanged("WifiStaEnable"); }
        }
        public bool WifiStaAutoLink { get; set; }
        public string WifiStaSid { get; set; }
        public string WifiStaPwd { get; set; }
        public bool WifiStaDhcpMode
        {
            get { return _wifiStaDhcpMode; }
            // Raises a change for WifiStaDhcpClose as well, because that property is computed from
            // this field and has no setter to notify for it.
            set
            {
                _wifiStaDhcpMode = value;
                OnPropertyChanged("WifiStaDhcpMode");
                OnPropertyChanged("WifiStaDhcpClose");
            }
        }
        /// <summary>
        /// 手动设置IP
        /// </summary>
        public bool WifiStaDhcpClose => !_wifiStaDhcpMode;
        public string WifiStaIp { get; set; }
        public string WifiStaGate { get; set; }
        public string WifiStaMask { get; set; }
        public string WifiStaDns { get; set; }

        /// <summary>
        /// Not stored on the device as a flag. InitData derives it from whether an APN or number
        /// exists, and MakeNetworkConfig uses it only to decide whether to send those two values.
        /// </summary>
        public bool GsmEnable
        {
            get { return _gsmEnable; }
            set { _gsmEnable = value; OnPropertyChanged("GsmEnable"); }
        }
        public string GsmApn { get; set; }
        public string GsmNumber { get; set; }

        public bool WifiApEnable
        {
            get { return _wifiApEnable; }
            set { _wifiApEnable = value; OnPropertyChanged("WifiApEnable"); }
        }
        public string WifiApSid { get; set; }
        public string WifiApPwd { get; set; }

        /// <summary>
        /// 以太网
        /// </summary>
        public ObservableCollection<NetworkVm> Networks { get; set; } = new ObservableCollection<NetworkVm>();
        #endregion

        #region NPS
        private bool _npsAssistEnable;
        private bool _npsCloudEnable;

        public bool NpsAssistEnable
        {
            get { return _npsAssistEnable; }
            set { _npsAssistEnable = value; OnPropertyChanged("NpsAssistEnable"); }
        }
        public string NpsMainHost { get; set; }
        public int NpsMainPort { get; set; }
        public string NpsBackHost { get; set; }
        public int NpsBackPort { get; set; }
        /// <summary>
        /// 连接保持时长(分钟)
        /// </summary>
        public int NpsDuration { get; set; }
        /// <summary>
        /// Fixed minute choices built in the constructor. NpsDurationItem is picked from this list
        /// by matching its OptionValue against the device's duration.
        /// </summary>
        public List<CmbBindingModel> NpsDurationOptions { get; set; }
        public CmbBindingModel NpsDurationItem { get; set; }
        public bool NpsCloudEnable
        {
            get { return _npsCloudEnable; }
            set { _npsCloudEnable = value; OnPropertyChanged("NpsCloudEnable"); }
        }
        public string NpsCloudHost { get; set; }
        public int NpsCloudPort { get; set; }
        #endregion

        #region GPS、风扇
        public bool GpsAuto { get; set; }
        public string GpsInfo { get; set; }
        public bool FanEnable { get; set; }
        #endregion

        #region SMTP
        private bool _emailEnable;
        public bool EmailEnable
        {
            get { return _emailEnable; }
            set { _emailEnable = value; OnPropertyChanged("EmailEnable"); }
        }
        public string MailHost { get; set; }
        public int MailPort { get; set; }
        public string MailUser { get; set; }
        public string MailPwd { get; set; }
        public string MailSubject { get; set; }
        public string MailFrom { get; set; }
        public ObservableCollection<CzEmailAddrItemDto> MailToList { get; set; } = new ObservableCollection<CzEmailAddrItemDto>();
        public ObservableCollection<CzEmailAddrItemDto> MailCopyList { get; set; } = new ObservableCollection<CzEmailAddrItemDto>();
        #endregion

        /// <summary>
        /// Fills the NPS duration choices as 30, 60, 120, 240, 480 and 1440 minutes, each shown as
        /// its bare number.
        /// </summary>
        public SystemSettingVm()
        {
            NpsDurationOptions = new List<CmbBindingModel>();
            foreach (int minute in new[] { 30, 60, 120, 240, 480, 1440 })
            {
                NpsDurationOptions.Add(new CmbBindingModel { DisplayName = $"{minute}", OptionValue = minute });
            }
        }

        /// <summary>
        /// Toggles between view and edit mode. A successful InitData(true) also forces view mode.
        /// </summary>
        public void ChangeEdit()
        {
            InEdit = !InEdit;
        }

        /// <summary>
        /// 从设备读取全部系统设置
        /// </summary>
        public void FetchData()
        {
            // Requests a refresh of the selected tab's setting and discards both the out value and
            // the return value. The page is then rebuilt from the current screen config with the
            // edit mode left unchanged.
            MainHttpMethod.Instance.RefreshSystemSetting(SettingType, out _);
            InitData(false);
        }

        /// <summary>
        /// 用当前屏幕的配置刷新界面
        /// </summary>
        /// <param name="afterSend">下发成功后刷新，退出编辑模式</param>
        public void InitData(bool afterSend)
        {
            // With no current screen config, the method returns before touching anything, so the
            // page keeps its old values and edit mode stays as it was even when afterSend is true.
            JalnoRoJsonModel config = MagerScreenManage.Instance.GetCurrentScreenConfig();
            if (config == null)
            {
                return;
            }
            if (afterSend)
            {
                InEdit = false;
            }

            // Each step is null-conditional, so a missing sign or missing info leaves the name
            // null instead of throwing.
            SystemName = MagerScreenManage.Instance.GetCurrentSign()?.GetMainSystemInfo()?.SystemInfo?.SignName;

            // Every missing config section falls back to a freshly constructed default, so the
            // reads below never touch a null section.
            var cloud = config.CloudConfig ?? new CzCloudConfig();
            CloudEnable = cloud.Enable == 1;
            CloudHost = cloud.ServerInfo?.HostIp;
            // A missing ServerInfo makes the host, user and password null and the port 0.
            CloudPort = cloud.ServerInfo?.HostPort ?? 0;
            CloudUser = cloud.ServerInfo?.ServerUser;
            CloudPwd = cloud.ServerInfo?.ServerPwd;

            var net = config.NetworkConfig ?? new CzNetworkConfig();
            var wlan = net.WifiLan ?? new CzWifiLanInfo();
            // The device uses 1 for on. Any other value, including 0, maps to false here and in
            // the similar flag reads below.
            WifiStaEnable = wlan.Enable == 1;
            WifiStaAutoLink = wlan.AutoLink == 1;
            WifiStaSid = wlan.SSID;
            WifiStaPwd = wlan.Password;
            WifiStaDhcpMode = wlan.DHCPMode == 1;
            WifiStaIp = wlan.IPAddress;
            WifiStaGate = wlan.Gateway;
            WifiStaMask = wlan.Mask;
            WifiStaDns = wlan.DNServer1;
            var hot = net.WifiHot ?? new CzWifiHotspotInfo();
            WifiApEnable = hot.Enable == 1;
            WifiApSid = hot.SSID;
            WifiApPwd = hot.Password;
            var cell = net.Cellular ?? new CzCellularConfig();
            GsmApn = cell.GsmApn;
            GsmNumber = cell.GsmNumber;
            // Treated as enabled when either field is non-empty. For example, APN "x" with an
            // empty number gives true, and both empty gives false.
            GsmEnable = !string.IsNullOrEmpty(cell.GsmApn) || !string.IsNullOrEmpty(cell.GsmNumber);
            // The collection is cleared and refilled rather than replaced, so a view bound to this
            // same instance sees the change.
            Networks.Clear();
            foreach (var item in net.NetList ?? new List<CzNetworkInfo>())
            {
                Networks.Add(new NetworkVm
                {
                    InterNet = item.Name,
                    DhcpMode = item.DHCPMode == 1,
                    NetIp = item.IPAddress,
                    NetMask = item.Mask,
                    NetGate = item.Gateway,
                    Dns1 = item.DNServer1,
                    Dns2 = item.DNServer2,
                });
            }

            var nps = config.NpsConfig ?? new CzNpsConfig();
            NpsAssistEnable = nps.AssistEnable == 1;
            NpsMainHost = nps.MainHost;
            NpsMainPort = nps.MainPort;
            NpsBackHost = nps.BackHost;
            NpsBackPort = nps.BackPort;
            NpsDuration = nps.Duration;
            // Is null when the device's duration is not one of the fixed options. For example, 45
            // minutes leaves the combo box with no selection while NpsDuration still holds 45.
            NpsDurationItem = NpsDurationOptions.FirstOrDefault(t => (int)t.OptionValue == nps.Duration);
            NpsCloudEnable = nps.CloudEnable == 1;
            NpsCloudHost = nps.CloudHost;
            NpsCloudPort = nps.CloudPort;

            var gps = config.GpsConfig ?? new CzGpsConfig();
            GpsAuto = gps.Mode == 1;
            // Shows longitude and latitude as one string separated by a space. The GPS tab never
            // sends this value back.
            GpsInfo = $"{gps.Longitude} {gps.Latitude}";

            // A missing fan section counts as 0, which means disabled.
            FanEnable = (config.FanConfig?.Enable ?? 0) == 1;

            var mail = config.MailConfig ?? new CzEmailSetting();
            EmailEnable = mail.Enable == 1;
            MailHost = mail.Host;
            MailPort = mail.Port;
            MailUser = mail.User;
            MailPwd = mail.Password;
            MailSubject = mail.Subject;
            MailFrom = mail.From;
            // Refills both address lists in place, so each row's Index again matches its position
            // starting at 0.
            FillMailList(MailToList, mail.MailTo);
            FillMailList(MailCopyList, mail.MailCopy);

            // An empty property name tells bindings that every property changed. This is the only
            // notification for the auto-properties set above.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 下发当前选项卡的设置
        /// </summary>
        public EErrorCode SetSystemSetting()
        {
            // If SettingType is outside 1 to 7, no case matches and Success is returned without
            // sending anything.
            EErrorCode ret = EErrorCode.Success;
            try
            {
                JalnoRoJsonModel config = MagerScreenManage.Instance.GetCurrentScreenConfig();
                // Only the selected tab is sent. The other tabs' edited values stay on the page
                // but are neither sent nor written into config.
                switch (SettingType)
                {
                    case 1:
                        {
                            var task = MainHttpMethod.Instance.SetSystemInfo(new JalnoRoSetSystemInfoParam { SignName = SystemName });
                            // Blocks the calling thread until the device answers. Exceptions
                            // raised while waiting or while reading the reply end up in the catch
                            // below, which logs them and returns Error.
                            task.Wait();
                            ret = task.Result;
                            if (ret == EErrorCode.Success)
                            {
                                // The system name tab refreshes setting type 1 from the device
                                // after a successful send, instead of copying a reply into config
                                // as the other tabs do.
                                MainHttpMethod.Instance.RefreshSystemSetting(1, out _);
                            }
                        }
                        break;
                    case 2:
                        {
                            var cloud = new CzCloudConfig { Enable = (byte)(CloudEnable ? 1 : 0) };
                            // The request writes straight into ServerInfo on a newly constructed
                            // config, so it relies on that object being present after
                            // construction. Null text fields are sent as empty strings.
                            cloud.ServerInfo.HostIp = CloudHost ?? string.Empty;
                            cloud.ServerInfo.HostPort = CloudPort;
                            cloud.ServerInfo.ServerUser = CloudUser ?? string.Empty;
                            cloud.ServerInfo.ServerPwd = CloudPwd ?? string.Empty;
                            var task = MainHttpMethod.Instance.SetCloudMonitor(cloud);
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success)
                            {
                                // Prefers the device's echoed config. If the reply carries none,
                                // what was sent is stored, so InitData shows the saved values
                                // either way.
                                config.CloudConfig = task.Result.ReturnData ?? cloud;
                            }
                        }
                        break;
                    case 3:
                        {
                            // Starts from a request built from the page, which carries over only
                            // the current Internet and Router sections.
                            var net = MakeNetworkConfig(config.NetworkConfig);
                            var task = MainHttpMethod.Instance.SetConnectSetting(net);
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success)
                            {
                                // When the device returns its resulting network state, those
                                // sections overwrite the request before it is stored. The cellular
                                // part is also kept separately as GsmInfo on the config.
                                var index = task.Result.ReturnData;
                                if (index != null)
                                {
                                    net.Internet = index.Internet;
                                    net.NetList = index.NetList;
                                    net.WifiLan = index.WifiLan;
                                    net.WifiHot = index.WifiHot;
                                    net.Cellular.Convert(index.Cellular);
                                    net.Router = index.Router;
                                    config.GsmInfo = index.Cellular;
                                }
                                // Stored after a successful send even when the reply is empty, in
                                // which case the config holds the request as built from the page.
                                config.NetworkConfig = net;
                            }
                        }
                        break;
                    case 4:
                        {
                            var nps = new CzNpsConfig
                            {
                                AssistEnable = NpsAssistEnable ? 1 : 0,
                                MainHost = NpsMainHost,
                                MainPort = NpsMainPort,
                                BackHost = NpsBackHost,
                                BackPort = NpsBackPort,
                                Duration = NpsDuration,
                                CloudEnable = NpsCloudEnable ? 1 : 0,
                                CloudHost = NpsCloudHost,
                                CloudPort = NpsCloudPort,
                            };
                            var task = MainHttpMethod.Instance.SetNpsConnect(nps);
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success)
                            {
                                config.NpsConfig = task.Result.ReturnData ?? nps;
                            }
                        }
                        break;
                    case 5:
                        {
                            // Only the auto or manual mode is sent. Coordinates come only from the
                            // device.
                            var task = MainHttpMethod.Instance.SetGpsMode(new CzGpsMode { Mode = GpsAuto ? 1 : 0 });
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            // Unlike the other tabs, nothing is stored without returned data,
                            // because the request object holds only the mode.
                            if (ret == EErrorCode.Success && task.Result.ReturnData != null)
                            {
                                config.GpsConfig = task.Result.ReturnData;
                            }
                        }
                        break;
                    case 6:
                        {
                            var fan = new JalnoRoFanConfig
                            {
                                Enable = FanEnable ? 1 : 0,
                                PortFans = config.FanConfig?.PortFans ?? new List<CzPortFanConfig>(),
                            };
                            var task = MainHttpMethod.Instance.SetFanConfig(fan);
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success)
                            {
                                config.FanConfig = task.Result.ReturnData ?? fan;
                            }
                        }
                        break;
                    case 7:
                        {
                            var mail = new CzEmailSetting
                            {
                                Enable = EmailEnable ? 1 : 0,
                                Host = MailHost,
                                Port = MailPort,
                                User = MailUser,
                                Password = MailPwd,
                                Subject = MailSubject,
                                From = MailFrom,
                                MailTo = MailToList.Where(t => !string.IsNullOrEmpty(t.MailAddr)).Select(t => t.MailAddr).ToList(),
                                MailCopy = MailCopyList.Where(t => !string.IsNullOrEmpty(t.MailAddr)).Select(t => t.MailAddr).ToList(),
                            };
                            var task = MainHttpMethod.Instance.SetEmailSetting(mail);
                            task.Wait();
                            ret = (EErrorCode)task.Result.ErrorCode;
                            if (ret == EErrorCode.Success)
                            {
                                config.MailConfig = task.Result.ReturnData ?? mail;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetSystemSetting", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 修改OLED密码
        /// </summary>
        public EErrorCode SetOLEDPwd(string newPwd)
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                // Blocks until the device answers and returns its code. Exceptions are logged and
                // reported as Error.
                var task = MainHttpMethod.Instance.SetOledPassword(new JalnoRoSetOledPwdParam { Password = newPwd });
                task.Wait();
                ret = task.Result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetOLEDPwd", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 新增收件人(1)/抄送(2)地址
        /// </summary>
        public void NewMailAddrItem(int type)
        {
            // Any type other than 1 selects the copy list.
            var list = type == 1 ? MailToList : MailCopyList;
            // Using the count before the add as Index keeps each row's Index equal to its
            // position. Adding to two existing rows gives Index 2.
            list.Add(new CzEmailAddrItemDto { Index = list.Count, MailAddr = string.Empty });
        }

        /// <summary>
        /// 删除收件人(1)/抄送(2)地址
        /// </summary>
        public void RemoveMailAddrItem(int index, int type)
        {
            var list = type == 1 ? MailToList : MailCopyList;
            // An out-of-range index is ignored without error.
            if (index < 0 || index >= list.Count)
            {
                return;
            }
            list.RemoveAt(index);
            // Only rows after the removed one move up, so only they are renumbered. Removing index
            // 0 from three rows renumbers the remaining two as 0 and 1.
            for (int i = index; i < list.Count; i++)
            {
                list[i].Index = i;
            }
        }

        /// <summary>
        /// Replaces the list's contents with one row per address, numbered from 0. A null address
        /// list leaves the list empty.
        /// </summary>
        private static void FillMailList(ObservableCollection<CzEmailAddrItemDto> list, List<string> addrs)
        {
            list.Clear();
            foreach (var addr in addrs ?? new List<string>())
            {
                list.Add(new CzEmailAddrItemDto { Index = list.Count, MailAddr = addr });
            }
        }

        /// <summary>
        /// Builds a fresh network config from the page fields. Only Internet and Router come from
        /// the current config, and only when those are non-null. It relies on a new CzNetworkConfig
        /// exposing the WifiLan, WifiHot, Cellular and NetList objects it writes into.
        /// </summary>
        private CzNetworkConfig MakeNetworkConfig(CzNetworkConfig current)
        {
            var net = new CzNetworkConfig();
            if (current != null)
            {
                net.Internet = current.Internet ?? net.Internet;
                net.Router = current.Router ?? net.Router;
            }
            net.WifiLan.Enable = (byte)(WifiStaEnable ? 1 : 0);
            net.WifiLan.AutoLink = (byte)(WifiStaAutoLink ? 1 : 0);
            net.WifiLan.SSID = WifiStaSid;
            net.WifiLan.Password = WifiStaPwd;
            net.WifiLan.DHCPMode = (byte)(WifiStaDhcpMode ? 1 : 0);
            net.WifiLan.IPAddress = WifiStaIp;
            net.WifiLan.Gateway = WifiStaGate;
            net.WifiLan.Mask = WifiStaMask;
            net.WifiLan.DNServer1 = WifiStaDns;
            net.WifiHot.Enable = (byte)(WifiApEnable ? 1 : 0);
            net.WifiHot.SSID = WifiApSid;
            net.WifiHot.Password = WifiApPwd;
            // When GSM is off, the cellular section is left as constructed and the page's APN and
            // number are not sent.
            if (GsmEnable)
            {
                net.Cellular.GsmApn = GsmApn ?? string.Empty;
                net.Cellular.GsmNumber = GsmNumber ?? string.Empty;
            }
            // Rebuilds the Ethernet list from the page rows in their displayed order, converting
            // each DHCP flag back to the device's 1 or 0.
            foreach (var item in Networks)
            {
                net.NetList.Add(new CzNetworkInfo
                {
                    Name = item.InterNet,
                    DHCPMode = (byte)(item.DhcpMode ? 1 : 0),
                    IPAddress = item.NetIp,
                    Mask = item.NetMask,
                    Gateway = item.NetGate,
                    DNServer1 = item.Dns1,
                    DNServer2 = item.Dns2,
                });
            }
            return net;
        }
    }
}
