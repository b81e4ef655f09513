using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.Linq;
using System.Threading;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using ScreenDevice;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// The device's maintenance jobs (upgrade, clone, test, reset, calibrate, backup, restore, diagnose, pixel check, log download)
    /// against the stand-in device, with files the tests make themselves.
    /// </summary>
    public class DeviceMaintenanceTests : DeviceTestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "devtest_" + Guid.NewGuid().ToString("N"));

        public DeviceMaintenanceTests()
        {
            Directory.CreateDirectory(work);
        }

        public override void Dispose()
        {
            // The base is disposed first, then the folder is deleted recursively with everything
            // the test wrote into it.
            base.Dispose();
            Directory.Delete(work, true);
        }

        private string Firmware(string name, int size)
        {
            string path = Path.Combine(work, name);
            byte[] data = new byte[size];
            // The generator is seeded with the size, so a given size always yields the same bytes.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>Polls a task as the progress dialog does until it reports 100.</summary>
        private static int PollToDone(Func<JalnoRoDoTaskResult> poll)
        {
            int progress = 0;
            for (int i = 0; i < 20 && progress < 100; i++)
            {
                JalnoRoDoTaskResult r = poll();
                Assert.Equal(0, r.ErrorCode);
                progress = r.ReturnData.Progress;
            }
            return progress;
        }

        private CzModuleBody Module(int port, int hub, int id)
        {
            // Single throws when no module or more than one module matches the position.
            return Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList.Single(m => m.Port == port && m.HubId == hub && m.ModuleId == id);
        }

        [Fact]
        public void Module_and_mainboard_tests_are_started_and_stopped()
        {
            JalnoRoTileTestParam tiles = new JalnoRoTileTestParam { TileList = new List<JalnoRoModuleTestItem> { new JalnoRoModuleTestItem { Port = 1, HubId = 1, TileNum = 3, TestType = 1 } } };
            Assert.Equal(EErrorCode.Success, Mh.DoModuleTest(tiles).Result);
            JalnoRoMainboardTestParam board = new JalnoRoMainboardTestParam { TestType = 1, NormalTest = new ScreenNormalTestModel { Mode = 1 } };
            Assert.Equal(EErrorCode.Success, Mh.DoMainboardTest(board).Result);
            Assert.Equal(EErrorCode.Success, Mh.DoMainboardTest(new JalnoRoMainboardTestParam { TestType = 0 }).Result);
            List<string> events = Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 10 }).Result.LogList.Select(l => l.EventName).ToList();
            // The log is read newest first: one module test and then two mainboard tests give
            // systemTest, systemTest, moduleTest. The mainboard test is logged as "systemTest".
            Assert.Equal(new[] { "systemTest", "systemTest", "moduleTest" }, events.Take(3));
        }

        [Fact]
        public void Module_upgrade_uploads_the_file_and_the_new_version_shows_when_done()
        {
            string fw = Firmware("module.bin", 200000);
            List<CzTilePos> tiles = new List<CzTilePos> { new CzTilePos { Port = 2, HubId = 1, TileNum = 5 } };
            Assert.Equal(EErrorCode.Success, Mh.DoTileUpgrade(fw, tiles, out long taskId, out int progress));
            // The upgrade call returns at once with progress 0; the job then runs under taskId.
            Assert.Equal(0, progress);
            Assert.Equal(100, PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = taskId })));
            Assert.Equal(101, Module(2, 1, 5).TileInfo.CpuVersion);
            // Only the chosen tile 5 moves to 101; its neighbour, tile 6 on the same hub, stays at
            // 100.
            Assert.Equal(100, Module(2, 1, 6).TileInfo.CpuVersion);
        }

        [Fact]
        public void Hub_and_fan_upgrade_send_a_tar_and_report_progress()
        {
            // the page packs the chosen files into a tar and upgrades the chosen hubs / fans
            Firmware("hub.bin", 50000);
            // TarFile packs hub.bin from the work folder into hubs.tar in that same folder and
            // reports success as true; the one tar then serves both the hub and the fan upgrades.
            Assert.True(FileZipHelper.TarFile(new List<string> { Path.Combine(work, "hub.bin") }, work, "hubs.tar"));
            string tar = Path.Combine(work, "hubs.tar");

            Assert.Equal(EErrorCode.Success, Mh.DoHubUpgrade(tar, new List<CzHubPos> { new CzHubPos { Port = 1, HubId = 2 } }, out long hubTask, out _));
            Assert.Equal(100, PollToDone(() => Mh.GetHubProgress(new JalnoRoGetProgressParam { TaskId = hubTask })));
            CzHubBody hub = Mh.GetHubInfoList(null, null).Result.ReturnData.InfoList.Single(h => h.Port == 1 && h.HubId == 2);
            Assert.Equal(101, hub.HubInfo.CpuVersion);

            Assert.Equal(EErrorCode.Success, Mh.DoFanUpgrade(tar, new List<CzFanPos> { new CzFanPos { Port = 2, FanId = 1 } }, out long fanTask, out _));
            Assert.Equal(100, PollToDone(() => Mh.GetFanProgress(new JalnoRoGetProgressParam { TaskId = fanTask })));
            // Single on Port 2 alone means the device lists exactly one fan on that port.
            CzFanBody fan = Mh.GetFanInfoList(null, null).Result.ReturnData.InfoList.Single(f => f.Port == 2);
            Assert.Equal(101, fan.Info.CpuVersion);
        }

        [Fact]
        public void All_positions_name_every_hub_of_the_screen_or_of_a_port()
        {
            // Port 255 = every port, HubId 4095 = every hub of the port(s): "refresh all" status query, whole port ticked for upgrade
            JalnoRoDoTaskResult check = Mh.GetHubStatus(new JalnoRoGetHubStatusParam { Hubs = new List<CzHubPos> { new CzHubPos { Port = 255, HubId = 4095 } } }).Result;
            Assert.Equal(0, check.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetComponentStatusProgress(EMagerComponentType.Hub, new JalnoRoGetProgressParam { TaskId = check.ReturnData.TaskId }).Result));
            string read = Mh.GetStatusEventLog(new JalnoRoGetStatusEventListParam { PageNo = 1, RowNums = 10 }).Result.LogList.First(l => l.EventName == "Hub status read").Component;
            // Port 255 with HubId 4095 expands to four hubs, two on each of ports 1 and 2, listed
            // in port order.
            Assert.Equal(new[] { "Hub:1-1-1", "Hub:1-2-2", "Hub:2-1-1", "Hub:2-2-2" }, read.Split(' '));

            Firmware("hub.bin", 50000);
            Assert.True(FileZipHelper.TarFile(new List<string> { Path.Combine(work, "hub.bin") }, work, "hubs.tar"));
            Assert.Equal(EErrorCode.Success, Mh.DoHubUpgrade(Path.Combine(work, "hubs.tar"), new List<CzHubPos> { new CzHubPos { Port = 2, HubId = 4095 } }, out long task, out _));
            Assert.Equal(100, PollToDone(() => Mh.GetHubProgress(new JalnoRoGetProgressParam { TaskId = task })));
            // HubId 4095 on port 2 upgrades every hub of that port and none on port 1.
            Assert.All(Mh.GetHubInfoList(null, null).Result.ReturnData.InfoList, h => Assert.Equal(h.Port == 2 ? 101 : 100, h.HubInfo.CpuVersion));
        }

        [Fact]
        public void Clone_copies_the_source_version_to_the_destinations()
        {
            // upgrade one module / hub / fan, then clone it onto others
            string fw = Firmware("m.bin", 1000);
            // The source is upgraded to 101 first, so the clone has a version that differs from
            // the destinations' 100.
            Mh.DoTileUpgrade(fw, new List<CzTilePos> { new CzTilePos { Port = 1, HubId = 1, TileNum = 1 } }, out long t1, out _);
            PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = t1 }));

            JalnoRoDoTaskResult clone = Mh.DoTileClone(new JalnoRoTileCloneParam
            {
                SourceTile = new CzTilePos { Port = 1, HubId = 1, TileNum = 1 },
                DestinateTiles = new List<CzTilePos> { new CzTilePos { Port = 2, HubId = 2, TileNum = 16 } },
            }).Result;
            Assert.Equal(0, clone.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = clone.ReturnData.TaskId })));
            // The destination module now carries the source's 101. The hub and fan clones below
            // are only checked to run to 100.
            Assert.Equal(101, Module(2, 2, 16).TileInfo.CpuVersion);

            JalnoRoDoTaskResult hubs = Mh.DoHubClone(new JalnoRoHubCloneParam { SourceHub = new CzHubPos { Port = 1, HubId = 1 }, DestinateHubs = new List<CzHubPos> { new CzHubPos { Port = 2, HubId = 1 } } }).Result;
            Assert.Equal(0, hubs.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetHubProgress(new JalnoRoGetProgressParam { TaskId = hubs.ReturnData.TaskId })));
            JalnoRoDoTaskResult fans = Mh.DoFanClone(new JalnoRoFanCloneParam { SourceFan = new CzFanPos { Port = 1, FanId = 1 }, DestinateFans = new List<CzFanPos> { new CzFanPos { Port = 2, FanId = 1 } } }).Result;
            Assert.Equal(0, fans.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetFanProgress(new JalnoRoGetProgressParam { TaskId = fans.ReturnData.TaskId })));
        }

        [Fact]
        public void Version_repair_brings_odd_modules_back_to_the_common_version()
        {
            string fw = Firmware("m.bin", 1000);
            Mh.DoTileUpgrade(fw, new List<CzTilePos> { new CzTilePos { Port = 1, HubId = 2, TileNum = 7 } }, out long t1, out _);
            PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = t1 }));
            // One module is made the odd one out at 101 while all others stay at 100.
            Assert.Equal(101, Module(1, 2, 7).TileInfo.CpuVersion);

            JalnoRoDoTaskResult repair = Mh.DoModuleVersionRepair().Result;
            Assert.Equal(0, repair.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = repair.ReturnData.TaskId })));
            // The repair brings it back to the common version, 100.
            Assert.Equal(100, Module(1, 2, 7).TileInfo.CpuVersion);
        }

        [Fact]
        public void Module_reset_and_calibration_switch_reach_the_modules()
        {
            // The module reset returns its code directly, without a Task.
            Assert.Equal(EErrorCode.Success, Mh.DoModuleReset(new JalnoRoTileResetParam { TileList = new List<CzTilePos> { new CzTilePos { Port = 1, HubId = 1, TileNum = 2 } } }));
            // PhyResetNum counts resets, so one reset of module 1-1-2 gives 1.
            Assert.Equal(1, Module(1, 1, 2).TileStatus.PhyResetNum);

            JalnoRoDoTaskResult cal = Mh.SwitchModuleCalibrate(new JalnoRoModuleCalibrateParam { TileList = new List<JalnoRoModuleCalibrateItem> { new JalnoRoModuleCalibrateItem { Port = 1, HubId = 1, TileNum = 2, Enable = 1 } } }).Result;
            Assert.Equal(0, cal.ErrorCode);
            Assert.Equal(100, PollToDone(() => Mh.GetModuleTaskProgress(new JalnoRoGetProgressParam { TaskId = cal.ReturnData.TaskId })));
            // Each ControlLog entry is indexed by field name, and the Enable value sent shows up
            // inside the JSON of its Description.
            Assert.Contains(Device.ControlLog, l => (string)l["EventName"] == "moduleBrightnessCalibrate" && ((string)l["Description"]).Contains("\"Enable\":1"));
        }

        [Fact]
        public void Oled_upgrade_runs_to_done()
        {
            string fw = Firmware("oled.bin", 30000);
            Assert.Equal(EErrorCode.Success, Mh.DoOledUpgrade(fw, out long taskId, out _));
            Assert.Equal(100, PollToDone(() => Mh.GetOledUpgradeProgress(new JalnoRoGetProgressParam { TaskId = taskId }).Result));
        }

        [Fact]
        public void System_upgrade_sends_the_firmware_in_chunks_then_waits_for_the_reboot_and_logs_in_again()
        {
            // the device restarts and drops every key; the client waits and gets a new one
            string fw = Firmware("system.bin", 2 * 1048576 + 1000);
            string before = Con.ApiToken;
            List<int> progress = new List<int>();
            Assert.Equal(EErrorCode.Success, Mh.DoSystemUpgrade(fw, CancellationToken.None, (s, e) => progress.Add(e.ProgressPercentage)).Result);
            Assert.Equal(new[] { 33, 66, 100 }, progress.Take(3));
            // The restart drops every key, so after the upgrade the connection holds a new one,
            // and the next call works with it.
            Assert.NotEqual(before, Con.ApiToken);
            Assert.Equal(0, Mh.GetBrightnessData().Result.ErrorCode);
            Assert.Contains(Mh.GetStatusEventLog(new JalnoRoGetStatusEventListParam { PageNo = 1, RowNums = 10 }).Result.LogList, l => l.EventName == "System upgraded");
        }

        [Fact]
        public void System_reboot_waits_for_the_device_and_logs_in_again()
        {
            string before = Con.ApiToken;
            // The reset call returns once the device is back and a new key is held, so the next
            // call succeeds without a retry.
            Assert.Equal(EErrorCode.Success, Mh.DoSystemReset());
            Assert.NotEqual(before, Con.ApiToken);
            Assert.Equal(0, Mh.GetBrightnessData().Result.ErrorCode);
        }

        [Fact]
        public void Backup_is_downloaded_listed_and_restores_the_settings()
        {
            CzBrightConfig bright = Mh.GetBrightnessData().Result.ReturnData;
            bright.Brightness = 40;
            // Brightness 40 is set before the backup so the restore below has a value to bring
            // back.
            Mh.SetBrightness(bright);
            string saved = Path.Combine(work, "backup.tar");
            Assert.Equal(EErrorCode.Success, Mh.DoSystemBackup(saved, CancellationToken.None, null).Result);
            using (FileStream fs = File.OpenRead(saved))
            using (TarReader tar = new TarReader(fs))
            {
                // The downloaded backup is a tar whose first entry is settings.json.
                Assert.Equal("settings.json", tar.GetNextEntry().Name);
            }
            JalnoRoGetSystenBackupListResult list = Mh.GetSystemBackupList().Result;
            Assert.Equal(0, list.ErrorCode);
            CzSystemBackupFileInfo file = Assert.Single(list.ReturnData.FileList);
            // Exactly one backup is listed on the device, and its size equals that of the
            // downloaded file.
            Assert.Equal(new FileInfo(saved).Length, file.FileSize);

            bright.Brightness = 90;
            Mh.SetBrightness(bright);
            Assert.Equal(EErrorCode.Success, Mh.DoSystemRestore(null, file.FilePath).Result);
            // After brightness is changed to 90, restoring the listed backup brings back the 40 it
            // held.
            Assert.Equal(40, Mh.GetBrightnessData().Result.ReturnData.Brightness);

            // a backup the device refuses (its key expired) is not reported as done
            Device.ExpireKeys();
            string refused = Path.Combine(work, "refused.tar");
            Assert.NotEqual(EErrorCode.Success, Mh.DoSystemBackup(refused, CancellationToken.None, null).Result);
            // A refused backup gives a code other than Success and leaves no file at the target
            // path.
            Assert.False(File.Exists(refused));
        }

        [Fact]
        public void Diagnosis_runs_with_progress_and_its_report_is_listed_read_and_deleted()
        {
            JalnoRoDoDiagnosisResult run = Mh.DoSystemDiagnosis().Result;
            Assert.Equal(0, run.ErrorCode);
            // The diagnosis task id doubles as the report id for progress, read and delete.
            JalnoRoGetSystemDiagnosisParam id = new JalnoRoGetSystemDiagnosisParam { ReportId = run.ReturnData.TaskId };
            int progress = 0;
            // This loop polls progress up to 20 times but does not check ErrorCode on each poll,
            // unlike PollToDone.
            for (int i = 0; i < 20 && progress < 100; i++)
            {
                progress = Mh.GetSystemDiagnosisProgess(id).Result.ReturnData.Progress;
            }
            Assert.Equal(100, progress);

            JalnoRoGetDiagnosisReportListResult list = Mh.GetDiagnosisReportList(new JalnoRoGetDiagnosisListParam { PageNo = 1, RowNums = 10, Search = new JalnoRoDiagnosisSearchParam() }).Result;
            Assert.Equal(0, list.ErrorCode);
            Assert.Equal(run.ReturnData.TaskId, Assert.Single(list.ReturnData.ReportList).ReportId);
            CzCheckReportInfo report = Mh.GetDiagnosisReport(id).Result.ReturnData;
            Assert.Equal(512, report.SystemReport.Info.SignWidth);
            Assert.Equal(64, report.ScreenReport.ModuleReport.ModuleCount);

            Assert.Equal(EErrorCode.Success, Mh.DeleteSystemDiagnosisReport(id).Result);
            // After the delete, the list is empty.
            Assert.Equal(0, Mh.GetDiagnosisReportList(new JalnoRoGetDiagnosisListParam { PageNo = 1, RowNums = 10, Search = new JalnoRoDiagnosisSearchParam() }).Result.ReturnData.TotalNum);
        }

        [Fact]
        public void Pixel_check_runs_to_done_and_its_error_tables_are_read()
        {
            Assert.Equal(EErrorCode.Success, Mh.DoPixelCheck().Result);
            int progress = 0;
            for (int i = 0; i < 20 && progress < 100; i++)
            {
                progress = Mh.GetPixelCheckProgress().Result.ReturnData.PixelCheckProgress;
            }
            // As with diagnosis, progress is polled at most 20 times.
            Assert.Equal(100, progress);
            JalnoRoPixelCheckAllErrorResult all = Mh.GetAllPixelCheckResult().Result;
            Assert.Equal(0, all.ErrorCode);
            Assert.Equal(512, all.ReturnData.TotalWidth);
            Assert.Equal(9, all.ReturnData.PixelList.Count);
            Assert.Equal(9, all.ReturnData.ModuleList.Count);
            Assert.Equal(64, all.ReturnData.ModuleWidth);

            // tables that can't be read are a failure, not an empty result
            Device.Dispose();
            // With the device gone, reading the tables gives a non-zero ErrorCode rather than an
            // empty table set.
            Assert.NotEqual(0, Mh.GetAllPixelCheckResult().Result.ErrorCode);
        }

        [Fact]
        public void Event_log_is_downloaded_as_a_tar()
        {
            string saved = Path.Combine(work, "log.tar");
            List<int> progress = new List<int>();
            // The download reports EC_OK, not Success; progress is expected to start with 5 and
            // then 20.
            Assert.Equal(EErrorCode.EC_OK, Mh.DownloadEventLog(saved, CancellationToken.None, (s, e) => progress.Add(e.ProgressPercentage)).Result);
            Assert.Equal(new[] { 5, 20 }, progress.Take(2));
            using (FileStream fs = File.OpenRead(saved))
            using (TarReader tar = new TarReader(fs))
            {
                // The tar holds status.log first, then control.log.
                Assert.Equal("status.log", tar.GetNextEntry().Name);
                Assert.Equal("control.log", tar.GetNextEntry().Name);
            }
        }

        [Fact]
        public void Batch_operations_run_the_same_calls_against_each_selected_screen()
        {
            // upgrade and reboot modules on two screens, each reached by address and its own key
            using (DeviceServer second = StandInHost.StartDevice())
            {
                string fw = Firmware("batch.bin", 5000);
                foreach (string url in new[] { Device.Url, second.Url })
                {
                    // Both screens accept the first device's account and password. Each gets its
                    // own key, and the url and token overloads used below work without Con.
                    string token = Mh.AccountLogin(url, Device.Options.Account, "", Device.Options.Password).Result.ReturnData.Token;
                    List<CzTilePos> tiles = new List<CzTilePos> { new CzTilePos { Port = 1, HubId = 1, TileNum = 1 } };
                    Assert.Equal(EErrorCode.Success, Mh.DoModuleUpgrade(url, token, fw, tiles, out long taskId, out _));
                    Assert.Equal(100, PollToDone(() => Mh.GetModuleProgress(url, token, new JalnoRoGetProgressParam { TaskId = taskId }).Result));
                    Assert.Equal(EErrorCode.Success, Mh.DoTileReset(url, token, new JalnoRoTileResetParam { TileList = tiles }).Result);
                }
                // The first screen's module reached through Con shows the upgrade; the second
                // screen's log, newest first, shows reset, task done, then upgrade.
                Assert.Equal(101, Module(1, 1, 1).TileInfo.CpuVersion);
                Assert.Equal(new[] { "moduleReset", "taskDone", "moduleUpgrade" }, second.ControlLog.Select(l => (string)l["EventName"]).Take(3));

                // restore the first screen's backup onto the second; it restarts and the client logs in again
                CzBrightConfig bright = Mh.GetBrightnessData().Result.ReturnData;
                bright.Brightness = 33;
                Mh.SetBrightness(bright);
                string saved = Path.Combine(work, "first.tar");
                Assert.Equal(EErrorCode.Success, Mh.DoSystemBackup(saved, CancellationToken.None, null).Result);
                string key = Mh.AccountLogin(second.Url, second.Options.Account, "", second.Options.Password).Result.ReturnData.Token;
                CzMainboadResetResult restored = Mh.DoSystemRestore(second.Url, key, saved).Result;
                Assert.Equal(EErrorCode.Success, restored.RtnCode);
                // The restore restarts the second screen and hands back a new key in place of the
                // one used to start it.
                Assert.NotEqual(key, restored.Token);
                JalnoRoSign other = new JalnoRoSign();
                Uri uri = new Uri(second.Url);
                other.GetScreenConnection().SetConnection(uri.Host, uri.Port);
                other.GetScreenConnection().SetLoginInfo(second.Options.Account, second.Options.Password, restored.Token);
                // A separate JalnoRoSign pointed at the second screen with that new key reads 33,
                // so the first screen's settings arrived.
                Assert.Equal(33, Mh.GetBrightnessData(other).Result.ReturnData.Brightness);
            }
        }

        [Fact]
        public void Upload_whose_md5_does_not_match_is_refused()
        {
            string fw = Firmware("bad.bin", 1048576 + 10);
            // A chunk upload whose MD5 does not match the file is refused with a non-zero
            // ErrorCode.
            JalnoRoStrResult up = Mh.UploadTemporaryFileChunk(Con.BaseUrl, Con.ApiToken, fw, "0123456789abcdef0123456789abcdef", CancellationToken.None, null);
            Assert.NotEqual(0, up.ErrorCode);

            // Uploading with an empty MD5 succeeds and gives the path of the file on the device.
            Assert.Equal(EErrorCode.Success, Mh.UploadTemporaryFile(fw, "bad.bin", "", out string serverPath));
            JalnoRoDoTaskResult hub = Mh.DoHubUpgrade(Con.BaseUrl, Con.ApiToken, new JalnoRoHubUpgradeParam { FilePath = serverPath, MD5Code = "0123456789abcdef0123456789abcdef", HubList = new List<CzHubPos> { new CzHubPos { Port = 1, HubId = 1 } } }).Result;
            Assert.NotEqual(0, hub.ErrorCode);
            // A hub upgrade given a mismatching MD5 is refused, and the first hub keeps version
            // 100.
            Assert.Equal(100, Mh.GetHubInfoList(null, null).Result.ReturnData.InfoList[0].HubInfo.CpuVersion);
        }
    }
}
