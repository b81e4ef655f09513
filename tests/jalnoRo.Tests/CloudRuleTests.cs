using System.Collections.Generic;
using System.Linq;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// Rules the cloud jobs rest on: passwords are checked, an expired token is refused until the program
    /// logs in again, appointments come in pages.
    /// </summary>
    public class CloudRuleTests : CloudTestBase
    {
        [Fact]
        public void WrongPasswords_AreRefused()
        {
            Assert.Equal(EErrorCode.PasswordNotMatch, LoginCloud("user", "654321"));
            Assert.False(Mh.CloudUser.IsLogin);
            Assert.Equal((int)EErrorCode.KRaLoginFail, LoginEngineer("admin", "wrong").ErrorCode);

            // an engineer's own password change needs the old password
            LoginEngineer();
            var change = new EditEngineerParam { UserId = "2", UserName = "Engineer One", OldPassword = CloudJobTests.Base64("bad"), Password = CloudJobTests.Base64("new1") };
            Assert.Equal((int)EErrorCode.PasswordNotMatch, Mh.EditEngineerInfo(change).Result.ErrorCode);
            change.OldPassword = CloudJobTests.Base64("123456");
            Assert.Equal(0, Mh.EditEngineerInfo(change).Result.ErrorCode);
            Assert.Equal((int)EErrorCode.KRaLoginFail, LoginEngineer("engineer", "123456").ErrorCode);
            Assert.Equal(0, LoginEngineer("engineer", "new1").ErrorCode);
        }

        [Fact]
        public void ExpiredCloudToken_IsRefused_UntilLoggedInAgain()
        {
            LoginCloud();
            Cloud.State.ExpireTokens();
            // the cloud-management calls report the refusal; the user logs in again
            Assert.Equal((int)EErrorCode.CommunicateFail, Mh.GetScreenList().Result.ErrorCode);
            Assert.Equal(EErrorCode.Success, LoginCloud());
            Assert.Equal(0, Mh.GetScreenList().Result.ErrorCode);
        }

        [Fact]
        public void ExpiredRamsToken_IsRefused_AndAClearedTokenLogsInAgain()
        {
            LoginEngineer();
            Cloud.State.ExpireTokens();
            Assert.Equal((int)EErrorCode.CommunicateFail, Mh.GetEngineerList().Result.ErrorCode);

            // CloudAccountLoginVm.ChangeAddr clears the token: the next call logs in with the stored account
            Mh.RamsApiToken = string.Empty;
            CzRamsGetEngineerListResponse list = Mh.GetEngineerList().Result;
            Assert.Equal(0, list.ErrorCode);
            Assert.Equal(2, list.Data.Records.Count);
        }

        [Fact]
        public void Appointments_ComeInPages()
        {
            LoginEngineer();
            var seen = new List<string>();
            for (int page = 1; page <= 3; page++)
            {
                var res = Mh.GetCustomerAppointList(new CzRamsQueryAppointmentsParam { PageNo = page, PageRow = 2 }).Result;
                Assert.Equal(5, res.Data.Total);
                Assert.Equal(page < 3 ? 2 : 1, res.Data.Records.Count);
                seen.AddRange(res.Data.Records.Select(r => r.Id));
            }
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, seen.OrderBy(s => s));
            Assert.Empty(Mh.GetCustomerAppointList(new CzRamsQueryAppointmentsParam { PageNo = 4, PageRow = 2 }).Result.Data.Records);
            // MainMenuVm.QueryAssistData asks one row of the calling ones to know whether any calls
            var calling = Mh.GetCustomerAppointList(new CzRamsQueryAppointmentsParam { PageNo = 1, PageRow = 1, Status = "3" }).Result;
            Assert.Equal(2, calling.Data.Total);
            Assert.Single(calling.Data.Records);
        }
    }
}
