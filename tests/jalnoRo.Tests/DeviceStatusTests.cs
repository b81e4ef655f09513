/*
 * Tests that drive the device's single-screen jobs through request calls, each sending a setting
 * and then reading it back from the device or from the screen config. The layout tests use
 * MagerScreenManage.Instance.ReadScreenStructure to build the screen, hubs and modules from the
 * layout read from the device. The overview test runs it before the Refresh* calls, which fill
 * that shared screen state and its config, later read through Sign. Most checks treat an ErrorCode
 * or return code of 0, or EErrorCode.Success, as success, and some confirm a change through the
 * control event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// The single-screen jobs that read or change the device's status and settings, against the stand-in device.
    /// </summary>
    public class DeviceStatusTests : DeviceTestBase
    {
        /// <summary>
        /// Covers the whole first-run path: log in, read the layout, and turn it into a screen
        /// model.
        /// </summary>
        [Fact]
        public void Login_then_read_layout_draws_the_screen_and_its_sub_screens()
        {
            // log in, read the layout from the device, build the screen from it
            JalnoRoLoginResult login = Mh.AccountLogin(Con.BaseUrl, Con.Account, "tester", Con.Password).Result;
            // An error code of 0 and a non-empty token are what the test takes as a successful
            // login.
            Assert.Equal(0, login.ErrorCode);
            Assert.False(string.IsNullOrEmpty(login.ReturnData.Token));

            JalnoRoGetLayoutSettingResult layout = Mh.GetLayoutSetting().Result;
            Assert.Equal(0, layout.ErrorCode);
            // The layout's DVI rectangle width is expected to be 512.
            Assert.Equal(512, layout.ReturnData.Layout.DviRect.Width);
            // ReadScreenStructure returns an enum whose value 0 counts as success; the screen is
            // then read back through Sign.
            Assert.Equal(0, (int)MagerScreenManage.Instance.ReadScreenStructure(layout.ReturnData));
            MagerScreen screen = Sign.GetScreenInfo();
            // The layout gives 4 hubs, 64 modules and a single mini screen.
            Assert.Equal(4, screen.HubInfoList.Count);
            Assert.Equal(64, screen.ModuleInfoList.Count);
            Assert.Single(Sign.GetMiniScreens());
        }

        [Fact]
        public void Send_layout_changes_the_device_and_restore_brings_back_the_saved_one()
        {
            // send a layout with one hub less through every LDU of the DVI map, then reset it
            CzScreenLayoutInfo read = Mh.GetLayoutSetting().Result.ReturnData;
            CzScreenLayoutConfig config = read.Layout;
            // Works on port 2 of the first LDU only; config is the object read from the device, so
            // it is edited in place.
            CzPortLineInfo port2 = config.ScreenLdus[0].LduPorts.First(p => p.PortNo == 2);
            // Removing hub address 2 drops the module count from 64 to 48, so that hub carried 16
            // modules.
            port2.ComponentList.RemoveAll(c => c.CmpType == "Hub" && c.CmpAddr == 2);

            // With the last argument false, the layout takes effect but a later restore goes back
            // to the saved layout.
            MainHttpMethod.ReqResult sent = Mh.SendLayoutSetting(config, config.Metadata.DviSetting, false).Result;
            Assert.Equal(0, sent.ErrorCode);
            Assert.Equal(48, Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList.Count);
            JalnoRoGetLduSettingResult ldus = Mh.GetLduSetting().Result;
            Assert.Equal(0, ldus.ErrorCode);
            // After the send, the device reports a single LDU named "master".
            Assert.Equal("master", ldus.ReturnData.LduList.Single().Name);

            // Restore brings the count back to 64, so the false send did not replace the saved
            // layout.
            JalnoRoGetLayoutSettingResult restored = Mh.RestoreLayoutSetting().Result;
            Assert.Equal(0, restored.ErrorCode);
            Assert.Equal(64, Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList.Count);

            // With the last argument true, the restore after it still leaves 48 modules. The sent
            // layout has become the one restore goes back to.
            Assert.Equal(0, Mh.SendLayoutSetting(config, config.Metadata.DviSetting, true).Result.ErrorCode);
            Mh.RestoreLayoutSetting().Wait();
            Assert.Equal(48, Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList.Count);
        }

        [Fact]
        public void Ldu_setting_is_stored_and_read_back()
        {
            // A single LDU entry; the read-back expects exactly one with the same name and IP.
            CzLduConfig cfg = new CzLduConfig { LduList = new List<JalnoRoLduSetting> { new JalnoRoLduSetting { Ip = "10.0.0.9", Mac = "02-00-00-00-00-09", Name = "east" } } };
            Assert.Equal(0, Mh.SetLduSetting(cfg).Result.ErrorCode);
            JalnoRoGetLduSettingResult got = Mh.GetLduSetting().Result;
            Assert.Equal("east", got.ReturnData.LduList.Single().Name);
            Assert.Equal("10.0.0.9", got.ReturnData.LduList.Single().Ip);
        }

        [Fact]
        public void Overview_refresh_fills_system_hub_module_and_fan_status()
        {
            // Builds the screen structure before any refresh, since the refresh calls fill hubs
            // and modules of that structure; its return value is not checked here.
            MagerScreenManage.Instance.ReadScreenStructure(Mh.GetLayoutSetting().Result.ReturnData);
            List<int> progress = new List<int>();
            // Both RefreshBaseInfo and RefreshTileStatusInfo report progress into the same list.
            // The later check only needs 64, the module count, to appear somewhere in it.
            Assert.Equal(0, (int)Mh.RefreshBaseInfo(true, n => progress.Add(n), null));
            Assert.Equal(0, (int)Mh.RefreshHubStatusInfo(null, null));
            Assert.Equal(0, (int)Mh.RefreshTileStatusInfo(n => progress.Add(n), null));
            Assert.Equal(0, (int)Mh.RefreshFanStatusInfo(null, null));
            Assert.Contains(64, progress);
            // RefreshBaseInfo fills the brightness in the screen config, 200 here.
            Assert.Equal(200, Sign.GetScreenConfig().BrightConfig.Brightness);
            MagerScreen screen = Sign.GetScreenInfo();
            Assert.All(screen.HubInfoList, h => Assert.Equal("0x0064", h.CpuVersion));
            // a module answered without its status block is still listed
            List<CzModuleBody> bodies = Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList;
            // A null TileStatus on the first module makes ResetModuleList list it with EthStatus
            // "Err/Err" instead of dropping it.
            bodies[0].TileStatus = null;
            screen.ResetModuleList(bodies);
            // The module is found by port, hub id and tile number, where TileNum matches the
            // body's ModuleId.
            Assert.Equal("Err/Err", screen.ModuleInfoList.Single(m => m.Port == bodies[0].Port && m.HubId == bodies[0].HubId && m.TileNum == bodies[0].ModuleId).EthStatus);
            Assert.Equal(2, Mh.GetFanInfoList(null, null).Result.ReturnData.InfoList.Count);
            Assert.True(Mh.GetHasFans().Result.ReturnData.FanEnble);

            // hub status check: a task that reaches done
            JalnoRoDoTaskResult check = Mh.GetHubStatus(new JalnoRoGetHubStatusParam { Hubs = new List<CzHubPos> { new CzHubPos { Port = 1, HubId = 1 } } }).Result;
            Assert.Equal(0, check.ErrorCode);
            int done = 0;
            // Polls at most 10 times and stops early once progress reaches 100; the assertion then
            // requires it to have reached 100 within those polls.
            for (int i = 0; i < 10 && done < 100; i++)
            {
                done = Mh.GetComponentStatusProgress(EMagerComponentType.Hub, new JalnoRoGetProgressParam { TaskId = check.ReturnData.TaskId }).Result.ReturnData.Progress;
            }
            Assert.Equal(100, done);
        }

        [Fact]
        public void Brightness_set_is_read_back()
        {
            CzBrightConfig cfg = Mh.GetBrightnessData().Result.ReturnData;
            cfg.Brightness = 77;
            cfg.BrightMode = 1;
            // SetBrightness is called without .Result, so it returns its result directly.
            Assert.Equal(0, Mh.SetBrightness(cfg).ErrorCode);
            CzBrightConfig got = Mh.GetBrightnessData().Result.ReturnData;
            Assert.Equal(77, got.Brightness);
            Assert.Equal(1, got.BrightMode);
            // The new brightness also shows up as the red value of the first hub's brightness, 77
            // here.
            Assert.Equal(77, Mh.GetHubInfoList(null, null).Result.ReturnData.InfoList[0].HubBright.Red);
        }

        [Fact]
        public void Gamma_display_config_and_display_mode_reach_the_device()
        {
            CzDisplayConfig cfg = Mh.GetDisplayConfig().Result.ReturnData;
            // Only port 2's gamma index is changed to 3.
            cfg.PortGamma.First(g => g.PortIdx == 2).GammaIdx = 3;
            Assert.Equal(0, Mh.SetDisplayConfig(cfg).Result.ErrorCode);
            Assert.Equal(3, Mh.GetDisplayConfig().Result.ReturnData.PortGamma.First(g => g.PortIdx == 2).GammaIdx);
            GetHubInfoResponseData hubs = Mh.GetHubInfoList(null, null).Result.ReturnData;
            // Every hub on port 2 now reports gamma index 3 and every other hub 0.
            Assert.All(hubs.InfoList, h => Assert.Equal(h.Port == 2 ? 3 : 0, h.HubInfo.GammaIndex));

            Assert.Equal(EErrorCode.Success, Mh.SetDisplayMode(new CzDisplayModeParam { DisplayMode = 2 }).Result);
            // The display mode change is checked through the first 10 control log rows, whose
            // description holds the request JSON with "displayMode":2.
            Assert.Contains(Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 10 }).Result.LogList,
                l => l.EventName == "setDisplayMode" && l.Description.Contains("\"displayMode\":2"));
        }

        [Fact]
        public void Chromaticity_set_on_the_device_is_reloaded_into_the_screen_config()
        {
            // Sets one module's original chromaticity with an empty chroma value and
            // SaveValueToModule = 1.
            Assert.Equal(0, Mh.SetOriginalChromaticity(new JalnoRoSetOriginalChromaticityParam { ModuleList = new List<CzModuleOriginalChromeParam> { new CzModuleOriginalChromeParam { Chrome = new CzChromeValue(), SaveValueToModule = 1 } } }).Result.ErrorCode);
            // Sets one target chromaticity with control index 4 and one chroma value, which the
            // reload later checks.
            Assert.Equal(0, Mh.SetTargetChromaticity(new JalnoRoSetTargetChromaticityParam { ModuleList = new List<CzModuleTargetChromeParam> { new CzModuleTargetChromeParam { ControlIndex = 4, ChromeList = new List<CzChromeValue> { new CzChromeValue() } } } }).Result.ErrorCode);
            // Reloads chromaticity from the device into the current screen config, read back
            // through MagerScreenManage.Instance.
            Assert.Equal(0, (int)Mh.RefreshChromaticSetting(new JalnoRoGetChromaticityParam()));
            CzChromaticConfig chroma = MagerScreenManage.Instance.GetCurrentScreenConfig().ChromaticConfig;
            Assert.NotNull(chroma.Original);
            Assert.Equal(4, chroma.ControlIndex);
            Assert.Single(chroma.ChromaticList);
        }

        [Fact]
        public void Power_schedule_set_is_read_back()
        {
            CzSchedulePowerRule rule = new CzSchedulePowerRule { Enable = 1, OnDate = "2030-01-01", EndDate = "2030-06-30", StartTime = 730, EndTime = 2215 };
            // The second rule is left at its defaults, so it reads back with Enable 0.
            JalnoRoSetPowerScheduleParam p = new JalnoRoSetPowerScheduleParam { Schedules = new List<CzSchedulePowerRule> { rule, new CzSchedulePowerRule() } };
            Assert.Equal(0, Mh.SetPowerSchedule(p).ErrorCode);
            // read back into the screen config as the background reload does
            Assert.Equal(0, (int)Mh.RefreshAdvanceSetting());
            List<CzSchedulePowerRule> got = Sign.GetScreenConfig().PowerConfig.Schedules;
            Assert.Equal(2, got.Count);
            // The first rule keeps all five fields exactly as sent.
            Assert.Equal((1, "2030-01-01", "2030-06-30", 730, 2215), (got[0].Enable, got[0].OnDate, got[0].EndDate, got[0].StartTime, got[0].EndTime));
            Assert.Equal(0, got[1].Enable);
        }

        [Fact]
        public void Time_and_time_zones_are_read_and_the_time_is_set()
        {
            JalnoRoGetTimezoneTableResult zones = Mh.GetTimezoneTable().Result;
            Assert.Equal(0, zones.ErrorCode);
            Assert.NotEmpty(zones.ReturnData.TimezoneList);
            Assert.Equal(0, Mh.GetSystemTime().Result.ErrorCode);
            // the time is sent with the zone's UTC offset and the zone is picked from the offset read back (a zone not the host's)
            string zone = DateTimeOffset.Now.Offset == TimeSpan.FromHours(9) ? "+05:30" : "+09:00";
            Assert.Equal(EErrorCode.Success, Mh.SetSystemTime(new CzTimeConfig { Mode = 0, ISOTime = "2030-01-02T03:04:05" + zone }).Result);
            string readBack = Mh.GetSystemTime().Result.ReturnData.ISOTime;
            Assert.EndsWith(zone, readBack);
            // The read-back time may trail the sent time by up to 2 seconds or run ahead by up to
            // 30, allowing for the device clock moving on after the set.
            Assert.InRange((DateTimeOffset.Parse(readBack) - DateTimeOffset.Parse("2030-01-02T03:04:05" + zone)).TotalSeconds, -2, 30);
            Assert.Contains(Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 10 }).Result.LogList,
                l => l.EventName == "setTime" && l.Description.Contains("2030-01-02T03:04:05"));
        }

        [Fact]
        public void Warning_setting_is_stored_and_read_into_the_screen_config()
        {
            // A default warning config is enough to check that the set succeeds.
            Assert.Equal(0, Mh.SetWarningSetting(new CzWarningConfig()).ErrorCode);
            Assert.Equal(0, Mh.GetWarningSetting().Result.ErrorCode);
            // Clearing the config first shows that RefreshWarningSetting filled it in again.
            Sign.GetScreenConfig().WarningConfig = null;
            Assert.Equal(0, (int)Mh.RefreshWarningSetting());
            Assert.NotNull(Sign.GetScreenConfig().WarningConfig);
        }

        [Fact]
        public void System_settings_are_stored_and_read_back()
        {
            // cloud monitor, connection, NPS, GPS, fan config, e-mail, SFTP, system name, OLED password
            CzCloudConfig cloud = Mh.GetCloudMonitor().Result.ReturnData;
            cloud.Enable = 1;
            cloud.ServerInfo.HostIp = "10.1.2.3";
            Assert.Equal(0, Mh.SetCloudMonitor(cloud).Result.ErrorCode);
            Assert.Equal("10.1.2.3", Mh.GetCloudMonitor().Result.ReturnData.ServerInfo.HostIp);

            CzNetworkIndex net = Mh.GetConnectSetting().Result.ReturnData;
            // Builds the config from the read values, so NetList is the list just read and
            // changing its first entry changes what is sent. Only Cellular is new, with its APN
            // set.
            CzNetworkConfig netCfg = new CzNetworkConfig { Internet = net.Internet, NetList = net.NetList, WifiHot = net.WifiHot, WifiLan = net.WifiLan, Router = net.Router, Cellular = new CzCellularConfig { GsmApn = "apn.test" } };
            netCfg.NetList[0].IPAddress = "192.168.9.9";
            Assert.Equal(0, Mh.SetConnectSetting(netCfg).Result.ErrorCode);
            CzNetworkIndex net2 = Mh.GetConnectSetting().Result.ReturnData;
            Assert.Equal("192.168.9.9", net2.NetList[0].IPAddress);
            Assert.Equal("apn.test", net2.Cellular.GsmApn);

            JalnoRoFanConfig fans = Mh.GetFanConfig().Result.ReturnData;
            Assert.Equal(2, fans.PortFans.Count);
            // Turning fan config off also makes GetHasFans report no fans.
            fans.Enable = 0;
            Assert.Equal(0, Mh.SetFanConfig(fans).Result.ErrorCode);
            Assert.Equal(0, Mh.GetFanConfig().Result.ReturnData.Enable);
            Assert.False(Mh.GetHasFans().Result.ReturnData.FanEnble);

            Assert.Equal(0, Mh.SetNpsConnect(new CzNpsConfig { AssistEnable = 1, MainHost = "10.0.0.5", MainPort = 7000 }).Result.ErrorCode);
            Assert.Equal(0, Mh.SetGpsMode(new CzGpsMode { Mode = 1 }).Result.ErrorCode);
            Assert.Equal(0, Mh.SetEmailSetting(new CzEmailSetting { Enable = 1, Host = "smtp.test", MailTo = new List<string> { "ops@test" } }).Result.ErrorCode);
            // Mode 0 reloads NPS, GPS and mail settings into the screen config and returns the
            // cellular info through the out parameter.
            Assert.Equal(0, (int)Mh.RefreshSystemSetting(0, out CzCellularInfo gsm));
            Assert.Equal("apn.test", gsm.GsmApn);
            JalnoRoJsonModel cfg = Sign.GetScreenConfig();
            Assert.Equal((1, "10.0.0.5", 7000), (cfg.NpsConfig.AssistEnable, cfg.NpsConfig.MainHost, cfg.NpsConfig.MainPort));
            Assert.Equal(1, cfg.GpsConfig.Mode);
            Assert.Equal("smtp.test", cfg.MailConfig.Host);
            Assert.Equal(new[] { "ops@test" }, cfg.MailConfig.MailTo);

            // This FTP set shows up in the control log as SetSFTPSetting with "sftpMode":1,
            // checked below.
            Assert.Equal(0, (int)Mh.SetFtpSetting(new JalnoRoSetFtpSettingParam { FtpEnable = 1 }).Result);
            Assert.Equal(0, Mh.GetFtpSetting().Result.ErrorCode);
            Assert.Equal(0, (int)Mh.SetSystemInfo(new JalnoRoSetSystemInfoParam { SignName = "Hall A" }).Result);
            // the System tab reads its name back from the device's system info
            Assert.Equal(0, (int)Mh.RefreshSystemSetting(1, out _));
            Assert.Equal("Hall A", Sign.GetMainSystemInfo().SystemInfo.SignName);
            Assert.Equal(0, (int)Mh.SetOledPassword(new JalnoRoSetOledPwdParam { Password = "4321" }).Result);
            // Takes 50 rows so that both the SFTP and the OLED password entries fall within the
            // first page.
            List<string> done = Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 50 }).Result.LogList.Select(l => l.Description).ToList();
            Assert.Contains(done, d => d.Contains("SetSFTPSetting") && d.Contains("\"sftpMode\":1"));
            Assert.Contains(done, d => d.Contains("setOLEDLoginPassword") && d.Contains("4321"));
        }

        [Fact]
        public void Status_and_operation_logs_are_queried_by_page_and_cleared()
        {
            // A system info change and a layout send both happen before the status log is queried.
            Mh.SetSystemInfo(new JalnoRoSetSystemInfoParam { SignName = "x" }).Wait();
            CzScreenLayoutConfig layout = Mh.GetLayoutSetting().Result.ReturnData.Layout;
            Assert.Equal(0, Mh.SendLayoutSetting(layout, layout.Metadata.DviSetting, false).Result.ErrorCode);
            JalnoRoQueryLogsResult status = Mh.GetStatusEventLog(new JalnoRoGetStatusEventListParam { PageNo = 1, RowNums = 10, Search = new JalnoRoStatusSearchParam() }).Result;
            Assert.Equal(0, (int)status.RtnCode);
            // The status log then holds 2 entries, one of which is "Layout changed".
            Assert.Equal(2, status.TotalNum);
            Assert.Contains(status.LogList, l => l.EventName == "Layout changed");

            // Page 2 with one row per page returns exactly one entry, while TotalNum still counts
            // all rows, at least 3.
            JalnoRoQueryControlLogsResult ops = Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 2, RowNums = 1 }).Result;
            Assert.Equal(0, (int)ops.RtnCode);
            Assert.True(ops.TotalNum >= 3);
            Assert.Single(ops.LogList);
            Assert.Contains("Info", ops.Levels);

            // After clearing, the control log holds only one entry, "deleteLog", the record of the
            // clear itself.
            Assert.Equal(0, (int)Mh.ClearEventLog().Result);
            JalnoRoQueryControlLogsResult left = Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 10 }).Result;
            Assert.Equal("deleteLog", Assert.Single(left.LogList).EventName);
        }
    }
}
