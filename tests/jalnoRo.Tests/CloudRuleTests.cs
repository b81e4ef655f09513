using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// Rules the cloud jobs rest on: passwords are checked, a cleared RAMS token logs in again with the stored account.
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
            // Old and new passwords go Base64-encoded; "bad" is not the current password, so the
            // change is refused.
            var change = new EditEngineerParam { UserId = "2", UserName = "Engineer One", OldPassword = CloudJobTests.Base64("bad"), Password = CloudJobTests.Base64("new1") };
            Assert.Equal((int)EErrorCode.PasswordNotMatch, Mh.EditEngineerInfo(change).Result.ErrorCode);
            change.OldPassword = CloudJobTests.Base64("123456");
            Assert.Equal(0, Mh.EditEngineerInfo(change).Result.ErrorCode);
            // After the change only the new password logs in; the old one fails with KRaLoginFail.
            Assert.Equal((int)EErrorCode.KRaLoginFail, LoginEngineer("engineer", "123456").ErrorCode);
            Assert.Equal(0, LoginEngineer("engineer", "new1").ErrorCode);
        }

        [Fact]
        public void ExpiredRamsToken_IsRefused_AndAClearedTokenLogsInAgain()
        {
            LoginEngineer();
            // With the token expired the call fails with CommunicateFail and is not retried with a
            // new login.
            Cloud.State.ExpireTokens();
            Assert.Equal((int)EErrorCode.CommunicateFail, Mh.GetEngineerList().Result.ErrorCode);

            // CloudAccountLoginVm.ChangeAddr clears the token: the next call logs in with the stored account
            Mh.RamsApiToken = string.Empty;
            // Only an empty token makes the call log in with the stored account; the expired one
            // above did not.
            CzRamsGetEngineerListResponse list = Mh.GetEngineerList().Result;
            Assert.Equal(0, list.ErrorCode);
            Assert.Equal(2, list.Data.Records.Count);
        }
    }
}
