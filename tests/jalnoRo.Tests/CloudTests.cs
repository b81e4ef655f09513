/*
 * xUnit tests that drive MainHttpMethod's cloud and remote-assistance calls through whole jobs
 * against a CloudServer host started on a free local url. The base class constructor starts a new
 * host for each test, points the singleton's cloud, remote-assist and upgrade urls at it and
 * clears any login left by an earlier test; Dispose stops the host. LoginCloud and LoginEngineer
 * copy a successful login into MainHttpMethod as the application does, so later calls carry the
 * token. Because every test changes that shared singleton, all of them sit in the "Cloud"
 * collection and run one at a time; each starts from the host's seeded data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CloudServer;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>Cloud tests share MainHttpMethod's cloud urls, users and RAMS token, so they run one after another.</summary>
    [CollectionDefinition("Cloud")]
    public class CloudCollection
    {
    }

    /// <summary>
    /// The cloud stand-in hosted for one test, with the program pointed at it as prjConfig.json does
    /// (MainMenuVm.ResetServerUrl) and logged in as CloudAccountLoginVm.AccountLogin does.
    /// </summary>
    [Collection("Cloud")]
    public abstract class CloudTestBase : IDisposable
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test gets its own host
        /// and fresh data.
        /// </summary>
        protected readonly CloudServerHost Cloud;

        protected CloudTestBase()
        {
            Cloud = CloudServer.Program.Start(StandInHost.FreeUrl());
            Mh.CloudMsBaseUrl = Cloud.BaseUrl;
            Mh.RemoteAstBaseUrl = Cloud.BaseUrl;
            Mh.UpgradeBaseUrl = Cloud.BaseUrl;
            // Clears both logins and the RAMS token kept by the singleton, so no credentials from
            // a previous test carry over; engineer calls made before LoginEngineer go out with the
            // "none" token.
            Mh.CloudUser.Logout();
            Mh.TechniqueUser.Logout();
            Mh.RamsApiToken = "none";
        }

        protected static MainHttpMethod Mh
        {
            get { return MainHttpMethod.Instance; }
        }

        /// <summary>
        /// Fills CloudUser only when ErrorCode is 0; on failure the user stays logged out and the
        /// code is returned as EErrorCode.
        /// </summary>
        protected EErrorCode LoginCloud(string account = "user", string pwd = "123456")
        {
            CzCloudLoginResponse res = Mh.CloudLogin(account, pwd).Result;
            if (res.ErrorCode == 0)
            {
                Mh.LoginType = 1;
                Mh.CloudUser.UserId = res.Data.User.UserId;
                Mh.CloudUser.UserName = res.Data.User.UserName;
                Mh.CloudUser.UserToken = res.Data.Authorization.Token;
                Mh.CloudUser.IsLogin = true;
            }
            return (EErrorCode)res.ErrorCode;
        }

        protected CzRamsLoginResponse LoginEngineer(string account = "admin", string pwd = "admin123")
        {
            CzRamsLoginResponse res = Mh.RemoteAssistLogin(new[] { Cloud.BaseUrl, string.Empty }, account, pwd).Result;
            if (res.ErrorCode == 0)
            {
                Mh.LoginType = 2;
                Mh.TechniqueUser.UserId = res.Data.User.UserId;
                Mh.TechniqueUser.UserName = res.Data.User.UserName;
                // Later RAMS calls use this token; after RaLogout the same token is refused, as
                // the first test checks.
                Mh.RamsApiToken = res.Data.Authorization.Token;
            }
            return res;
        }

        /// <summary>
        /// Virtual so a derived class can stop its own extra hosts before the cloud host goes.
        /// </summary>
        public virtual void Dispose()
        {
            Cloud.Dispose();
        }
    }

    /// <summary>
    /// One test per cloud job: cloud and engineer login/logout, cloud screens, warning/advanced rules, cloud templates,
    /// update check and download, appointments, service log, engineer management, assist servers, a customer's screen.
    /// </summary>
    public class CloudJobTests : CloudTestBase
    {
        [Fact]
        public void CloudLogin_EngineerLogin_Logout()
        {
            Assert.Equal(EErrorCode.Success, LoginCloud());
            Assert.Equal("Cloud User", Mh.CloudUser.UserName);

            CzRamsLoginResponse eng = LoginEngineer();
            Assert.Equal(0, eng.ErrorCode);
            Assert.Equal("Administrator", eng.Data.User.UserName);
            Assert.Contains(5, eng.Data.User.Permits);
            Assert.Equal(0, Mh.GetEngineerList().Result.ErrorCode);

            // After logout the engineer list fails, which shows the token was revoked rather than
            // only dropped on the client.
            Assert.Equal(0, Mh.RaLogout().Result.ErrorCode);
            Assert.NotEqual(0, Mh.GetEngineerList().Result.ErrorCode);
        }

        [Fact]
        public void CloudScreens_ListLogInToScreen_AndReadItsLayout()
        {
            using var device = StandInHost.StartDevice();
            Uri dev = new Uri(device.Url);
            // Makes the cloud report this device's host and port as the screen's address, so the
            // login below reaches the running device.
            Cloud.State.SetDevice(dev.Host, dev.Port);
            LoginCloud();

            CzCloudGetScreenListResponse list = Mh.GetScreenList().Result;
            Assert.Equal(0, list.ErrorCode);
            CmScreenStatusDto scr = list.Data.GroupList.SelectMany(g => g.ScreenList).First();
            // as MainMenuVm.UpdateScreenList: log in to the chosen screen's address
            var con = new JalnoRoSign().GetScreenConnection();
            con.SetConnection(scr.HttpRequestIp, scr.HttpRequestPort);
            JalnoRoLoginResult login = Mh.AccountLogin(con.BaseUrl, con.Account, Mh.CloudUser.UserName, con.Password).Result;
            Assert.Equal(0, login.ErrorCode);

            CzCloudGetScreenLayoutResponse layout = Mh.GetScreenLayoutSetting(Convert.ToInt32(scr.ScreenId)).Result;
            Assert.Equal(0, layout.ErrorCode);
            Assert.Equal(4, layout.Data.Config.ScreenLdus[0].LduPorts[0].ComponentList[0].ModuleList.Count);
            Assert.Equal(EErrorCode.Success, new JalnoRoSign().ReadScreenStructure(layout.Data.Config));
        }

        [Fact]
        public void ConfigRules_NewSaveScopeDelete()
        {
            LoginCloud();
            // OperType 1 adds a rule, 2 saves it and 3 deletes it; ScreenIds is a JSON array in a
            // string, while the rule lists its screens as string ids.
            var add = new ConfigRuleParam { OperType = 1, ConfigType = 1, RuleName = "night", ConfigJson = SerializerHelper.SerializeToString(new CzWarningConfig()), ScreenIds = "[1]" };
            Assert.Equal(EErrorCode.Success, Mh.ManageConfigRule(add).Result);

            var query = new CzCloudQueryConfigRuleParam { ConfigType = 1, PageNo = 1, PageRow = 10 };
            CmConfigRuleDto rule = Mh.QueryConfigRuleList(query).Result.Data.RuleList.Single();
            Assert.Equal("night", rule.RuleName);
            Assert.Equal("1", rule.Screens.Single().ItemId);

            // the screens offered to this rule include its own
            Assert.Contains(Mh.GetConfigAvailableScreens(1, rule.RuleId).Result.Data.ItemList, i => i.ItemId == "1");

            var save = new ConfigRuleParam { OperType = 2, RuleId = rule.RuleId, ConfigType = 1, RuleName = "day", ConfigJson = rule.ConfigJson, ScreenIds = "[1]" };
            Assert.Equal(EErrorCode.Success, Mh.ManageConfigRule(save).Result);
            // The scope call replaces the screen set, so [1,2] gives exactly "1" and "2"
            // afterwards.
            Assert.Equal(EErrorCode.Success, Mh.SetConfigSreensScope(new ConfigRuleScreenParam { RuleId = rule.RuleId, ScreenIds = "[1,2]" }).Result);
            rule = Mh.QueryConfigRuleList(query).Result.Data.RuleList.Single();
            Assert.Equal("day", rule.RuleName);
            Assert.Equal(new[] { "1", "2" }, rule.Screens.Select(s => s.ItemId));

            // send: each screen of the rule gets its config (ConfigListPageVm.GetConfigParams, ProgressDialogVm.DoMultiChangeSetting)
            using (var device = StandInHost.StartDevice())
            {
                Uri dev = new Uri(device.Url);
                Cloud.State.SetDevice(dev.Host, dev.Port);
                var screens = Mh.GetScreenList().Result.Data.GroupList.SelectMany(g => g.ScreenList).ToList();
                // Logs in to each screen of the rule at its own address and sends it the rule's
                // config, failing the test on the first screen that does not answer 0.
                foreach (DataItemDto item in rule.Screens)
                {
                    CmScreenStatusDto s = screens.Single(x => x.ScreenId == item.ItemId);
                    string url = MainHttpMethod.GetBaseUrl(s.HttpRequestIp, s.HttpRequestPort, false);
                    string token = Mh.AccountLogin(url, "admin", Mh.CloudUser.UserName, JalnoRoConst.KeyPwd).Result.ReturnData.Token;
                    var cfg = SerializerHelper.DeserializeToObject<CzWarningConfig>(rule.ConfigJson);
                    Assert.Equal(0, Mh.SetWarningSetting(url, token, cfg).Result.ErrorCode);
                }
            }

            Assert.Equal(EErrorCode.Success, Mh.ManageConfigRule(new ConfigRuleParam { OperType = 3, RuleId = rule.RuleId, ConfigType = 1 }).Result);
            Assert.Empty(Mh.QueryConfigRuleList(query).Result.Data.RuleList);
        }

        [Fact]
        public void CloudTemplates_UploadListDelete()
        {
            LoginCloud();
            var param = new CmAddTemplateParam
            {
                Items = new List<AddMagerTemplateItem> { new AddMagerTemplateItem { TemplateName = "Wall 4x2", PreviewData = "", MagerJson = "{\"TileConfig\":{}}" } }
            };
            CzCloudAddTemplateResponse added = Mh.AddMagerTemplate(param).Result;
            Assert.Equal(0, added.ErrorCode);
            Assert.Equal(0, added.Data.Results[0]);

            CmMagerTemplateDto tpl = Mh.GetMagerTemplateList(new CzCloudQueryScreenParam()).Result.Data.Templates.Single();
            Assert.Equal("Wall 4x2", tpl.TemplateName);
            Assert.Equal("{\"TileConfig\":{}}", tpl.MagerJson);

            // OpenTemplateVm shows cloud ids as "T{id}" and deletes by ConvertHelper.GetIntegerId
            int id = ConvertHelper.GetIntegerId(string.Format("T{0:D}", tpl.TemplateId));
            Assert.Equal(EErrorCode.Success, Mh.RemoveMagerTemplate(id).Result);
            Assert.Empty(Mh.GetMagerTemplateList(new CzCloudQueryScreenParam()).Result.Data.Templates);
        }

        [Fact]
        public void UpdateCheck_AndDownload_GiveTheServedFile()
        {
            // Registers a release for resource type 3 whose archive holds one text file, so the
            // download can be checked byte for byte after extraction.
            Cloud.State.AddVersion(3, "2.1.0.0", CloudState.MakeTarGz("jalnoRoUpgradeTool.txt", "tool 2.1"));
            CmGetSystemVersionsResponse versions = Mh.GetSystemVersions().Result;
            Assert.Equal(0, versions.ErrorCode);
            Assert.Equal("2.1.0.0", versions.Data.Single(v => v.ResourceType == 3).VersionNo);

            // A fresh folder per run under the temp path; the finally block deletes it with its
            // contents even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string tar = Path.Combine(dir, "upgrade.tar");
            try
            {
                Assert.Equal(EErrorCode.Success, Mh.DownloadUpdateFile(tar, 3, "2.1.0.0").Result);
                Assert.True(FileZipHelper.ExtractTarGz(tar, Path.Combine(dir, "extract")));
                Assert.Equal("tool 2.1", File.ReadAllText(Path.Combine(dir, "extract", "jalnoRoUpgradeTool.txt")));
                // a version that is not released is not downloaded
                Assert.NotEqual(EErrorCode.Success, Mh.DownloadUpdateFile(Path.Combine(dir, "x.tar"), 3, "9.9.9.9").Result);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Appointments_ListAcceptRefuseFinishAssign()
        {
            LoginEngineer();
            // PageRow 0 asks for every record in one page, here limited to status 1.
            CzRamsGetAppointmentListResponse list = Mh.GetCustomerAppointList(new CzRamsQueryAppointmentsParam { PageNo = 1, PageRow = 0, Status = "1" }).Result;
            Assert.Equal(0, list.ErrorCode);
            Assert.NotEmpty(list.Data.Records);

            // as AppointmentListVm: accept (assigned to me), decline (handed back with a reason), finish
            Assert.Equal(0, Update("1", 2, Mh.TechniqueUser.UserId, null));
            Assert.Equal(0, Update("3", 1, string.Empty, "no time"));
            Assert.Equal(0, Update("4", 5, null, null));
            // Read back as (Status, ProgressUser): taking the record sets the handler's name,
            // handing it back clears it to null.
            Assert.Equal((2, "Administrator"), Appointment("1"));
            Assert.Equal((1, (string)null), Appointment("3"));
            Assert.Equal(5, Appointment("4").Item1);

            // assign to an engineer of the list, then re-assign to me
            AssignEngineerDto eng = Mh.GetAssignEngineerList("One", DateTime.Now.ToString("yyyy-MM-dd")).Result.Data.EgineerList.First(e => e.UserName == "Engineer One");
            Assert.Equal(0, Update("2", 2, eng.UserId, null));
            Assert.Equal((2, "Engineer One"), Appointment("2"));
            // Assigning again overwrites the earlier handler, so the record ends with the
            // logged-in engineer.
            Assert.Equal(0, Update("2", 2, Mh.TechniqueUser.UserId, null));
            Assert.Equal((2, "Administrator"), Appointment("2"));

            // search options of the list
            Assert.Equal(new[] { "Org A", "Org B" }, Mh.GetDataTextList(JalnoRoConst.KRamsDataKeyOrg).Result.Data.ItemList.Select(i => i.ItemName));
        }

        [Fact]
        public void ServiceLog_HoldsTheTakenAppointments()
        {
            LoginEngineer();
            var query = new CzRamsQueryAppointmentsParam { PageNo = 1, PageRow = 0 };
            // With a fresh host, only appointment 3 has been taken, so the service log holds just
            // that one.
            Assert.Equal(new[] { "3" }, Mh.GetAppiontHistory(query).Result.Data.Records.Select(r => r.Id));
            // The result is not checked here; the following query shows whether the taking was
            // stored.
            Mh.UpdateAppointmentStatus(new CzRamsUpdateAppointmentParam { Id = "5", Status = 5, HandlerId = Mh.TechniqueUser.UserId }).Wait();
            query.HandlerId = Mh.TechniqueUser.UserId;
            CzRamsGetAppointmentListResponse log = Mh.GetAppiontHistory(query).Result;
            Assert.Equal(0, log.ErrorCode);
            Assert.Equal("5", log.Data.Records.Single().Id);
            // the organisation filter is applied by the server, so the total counts only that organisation
            query.HandlerId = null;
            query.ApplyOrg = "Org B";
            Assert.Equal(0, Mh.GetAppiontHistory(query).Result.Data.Total);
        }

        [Fact]
        public void Engineers_ListAddEditDeleteChangePassword()
        {
            LoginEngineer();
            // The seeded data has two engineers.
            Assert.Equal(2, Mh.GetEngineerList().Result.Data.Records.Count);

            var add = new AddEngineerParam { UserName = "New Man", UserRole = 2, Account = "newman", Title = "Tech", Enable = 1, PagePermits = new List<int> { 1 }, Social = "" };
            Assert.Equal(0, Mh.AddEngineerInfo(add).Result.ErrorCode);
            CzRamsUserDto user = Mh.GetEngineerList().Result.Data.Records.Single(u => u.Account == "newman");
            Assert.Equal(new[] { 1 }, user.Permits);

            var edit = new EditEngineerParam { UserId = user.UserId, UserName = "New Man", UserRole = 2, Title = "Senior", Enable = 1, PagePermits = new List<int> { 1, 3 }, Social = "", FromManage = true };
            Assert.Equal(0, Mh.EditEngineerInfo(edit).Result.ErrorCode);
            user = Mh.GetEngineerList().Result.Data.Records.Single(u => u.Account == "newman");
            Assert.Equal("Senior", user.Title);
            Assert.Equal(new[] { 1, 3 }, user.Permits);

            // change password as EngineerManage.btnClick_Password does (Base64 passwords)
            var pwd = new EditEngineerParam { UserId = user.UserId, UserName = user.UserName, OldPassword = Base64("newman"), Password = Base64("s3cret") };
            Assert.Equal(0, Mh.EditEngineerInfo(pwd).Result.ErrorCode);

            // delete = Enable 3
            var del = new EditEngineerParam { UserId = user.UserId, UserName = user.UserName, Title = "Senior", Enable = 3, FromManage = true };
            Assert.Equal(0, Mh.EditEngineerInfo(del).Result.ErrorCode);
            Assert.DoesNotContain(Mh.GetEngineerList().Result.Data.Records, u => u.Account == "newman");
        }

        [Fact]
        public void AssistServers_SpeedTest_AndRequestUpload()
        {
            LoginEngineer();
            CzTcpConnectResponse tcp = Mh.TestUrlConnect(Cloud.BaseUrl).Result;
            Assert.Equal(0, tcp.ErrorCode);
            CzRamsTestSpeedResponse down = Mh.TestRemoteServerDownload(Cloud.BaseUrl).Result;
            Assert.Equal(0, down.ErrorCode);
            Assert.True(down.Speed > 0);
            // A url with nothing listening must give a non-zero code rather than throw.
            Assert.NotEqual(0, Mh.TestUrlConnect(StandInHost.FreeUrl()).Result.ErrorCode);

            // the records of an assisted session, drained from the queue as MainMenuVm.UploadRequests does
            Mh.RemoteRequestQue.Enqueue(new CzRamsRequestParam { AppointId = "1", RequestCmd = "GET_FAN_INFO", ReturnCode = 0, Progress = 5 });
            var records = new List<CzRamsRequestParam>();
            // The count is taken once, so only the records queued at that moment are drained;
            // anything queued during the loop stays for the next upload.
            int count = Mh.RemoteRequestQue.Count;
            for (int i = 0; i < count; i++)
            {
                records.Add(Mh.RemoteRequestQue.Dequeue());
            }
            Assert.Equal(0, Mh.UploadAssistRequestMethod(records).Result.ErrorCode);
            Assert.Contains(Cloud.State.AssistRecords, r => r.AppointId == "1" && r.RequestCmd == "GET_FAN_INFO" && r.Progress == 5);
        }

        [Fact]
        public void ConnectToCustomerScreen_ThroughTheRelay()
        {
            using (var device = StandInHost.StartDevice())
            {
                Uri dev = new Uri(device.Url);
                Cloud.State.SetDevice(dev.Host, dev.Port);
                LoginEngineer();

                // as ConnectRemoteVm.DoConnectSign: relay address from the cloud, then a timed login through it
                CzRamsGetSignNpsClientResult res = Mh.GetCustomerSignConnection(new[] { Cloud.BaseUrl, string.Empty }, new CzRamsSignClientParam { RecordId = "1" }).Result;
                Assert.Equal(0, res.ErrorCode);
                var sign = new CzConnectInfo((byte)3) { AppointId = "1" };
                // Each relay entry from the cloud is added to the connection before the main url,
                // then a test login runs through them.
                foreach (var item in res.ClientList)
                {
                    sign.SetAstConnection(item.FromUrl, item.ServerIp);
                }
                sign.SetMainConnection(Mh.RemoteAstBaseUrl);
                JalnoRoLoginResult login = Mh.AccountTestLogin(sign).Result;
                Assert.Equal(0, login.ErrorCode);
                Assert.False(string.IsNullOrEmpty(login.ReturnData.Token));

                // An unknown record id and a single base url must give an error code.
                Assert.NotEqual(0, Mh.GetCustomerSignConnection(new[] { Cloud.BaseUrl }, new CzRamsSignClientParam { RecordId = "99" }).Result.ErrorCode);
            }
        }

        /// <summary>
        /// Reads every record in one page and picks the id; Single throws if the record is missing
        /// or repeated.
        /// </summary>
        private static (int, string) Appointment(string id)
        {
            CzRamsAppointmentSignDto rec = Mh.GetCustomerAppointList(new CzRamsQueryAppointmentsParam { PageNo = 1, PageRow = 0 }).Result.Data.Records.Single(r => r.Id == id);
            return (rec.Status, rec.ProgressUser);
        }

        /// <summary>
        /// Returns only the reply's ErrorCode, so callers assert 0 for success.
        /// </summary>
        private static int Update(string id, int status, string handlerId, string remark)
        {
            var param = new CzRamsUpdateAppointmentParam { Id = id, Status = status, HandlerId = handlerId, Remark = remark };
            return Mh.UpdateAppointmentStatus(param).Result.ErrorCode;
        }

        /// <summary>
        /// Encodes as UTF-8 bytes in Base64, the form the engineer password fields are sent in.
        /// </summary>
        internal static string Base64(string s)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }
    }
}
