using System.Collections.Generic;
using System.Linq;
using jalnoRo.ScreenModel;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// The rules the device jobs rest on: key expiry and re-login, login failure, retries on a silent device, paging, bad replies.
    /// </summary>
    public class DeviceErrorTests : DeviceTestBase
    {
        [Fact]
        public void Expired_key_leads_to_a_new_login_and_the_call_succeeds()
        {
            // a call the device refuses for its key drops the key; the next call logs in again and succeeds
            string first = Con.ApiToken;
            Device.ExpireKeys();
            // Only the first call after the keys expire fails; it drops the key, so the second
            // call logs in again and succeeds with a new ApiToken.
            Assert.Equal((int)EErrorCode.TokenInvalid, Mh.GetBrightnessData().Result.ErrorCode);
            Assert.Equal(0, Mh.GetBrightnessData().Result.ErrorCode);
            string second = Con.ApiToken;
            Assert.NotEqual(first, second);

            Device.ExpireKeys();
            Assert.Equal((int)EErrorCode.TokenInvalid, Mh.GetModuleInfoList(null, null).Result.ErrorCode);
            // The paged module list recovers the same way, and once logged in it returns all 64
            // modules.
            Assert.Equal(64, Mh.GetModuleInfoList(null, null).Result.ReturnData.InfoList.Count);
            Assert.NotEqual(second, Con.ApiToken);
        }

        [Fact]
        public void Wrong_password_gives_the_login_failure_code()
        {
            JalnoRoLoginResult login = Mh.AccountLogin(Con.BaseUrl, Con.Account, "", "wrong").Result;
            Assert.Equal((int)EErrorCode.AccountOrPasswordInvalid, login.ErrorCode);

            Con.Password = "wrong";
            // With a wrong stored password, reading the connection's key throws
            // JalnoRoAuthException rather than giving an empty key.
            Assert.Throws<JalnoRoAuthException>(() => Con.ApiToken);
        }

        [Fact]
        public void Device_that_does_not_answer_gives_the_network_failure_code_after_the_retries()
        {
            // A key is held before the device is disposed, so the calls below fail at sending,
            // after their retries, and not at login.
            Assert.NotEmpty(Con.ApiToken);
            Device.Dispose();
            JalnoRoQueryControlLogsResult logs = Mh.GetControlEventLog(new JalnoRoGetControlEventListParam { PageNo = 1, RowNums = 10 }).Result;
            Assert.Equal(EErrorCode.EC_Send_Error, logs.RtnCode);
            // The list call reports the failure as ErrorCode 7, while the event-log call reports
            // it in RtnCode as EC_Send_Error.
            Assert.Equal(7, Mh.GetModuleInfoList(null, null).Result.ErrorCode);
        }

        [Fact]
        public void Paging_reads_every_row_of_a_list_longer_than_one_page()
        {
            List<int> fetched = new List<int>();
            JalnoRoGetModuleInfoResult modules = Mh.GetModuleInfoList(n => fetched.Add(n), null).Result;
            Assert.Equal(0, modules.ErrorCode);
            Assert.Equal(64, modules.ReturnData.TotalNum);
            // Distinct (Port, HubId, ModuleId) triples show that no module was read twice across
            // pages and that none is missing from the 64.
            Assert.Equal(64, modules.ReturnData.InfoList.Select(m => (m.Port, m.HubId, m.ModuleId)).Distinct().Count());
            Assert.Contains(50, fetched);
        }

        [Fact]
        public void Reply_without_its_payload_gives_the_parse_failure_code()
        {
            // This host answers every request with the same body, a reply whose ErrorCode is 0 but
            // which carries no ReturnData.
            using (StandInHost.Serve(n => "{\"ErrorCode\":0}", out string url))
            {
                System.Uri uri = new System.Uri(url);
                Con.SetConnection(uri.Host, uri.Port);
                // Setting the key by hand means no login is tried against this host, whose only
                // reply holds no token.
                Con.ApiToken = "key";
                // An ErrorCode of 0 is not enough; a reply with no payload becomes EC_NOT_TYPE.
                Assert.Equal((int)EErrorCode.EC_NOT_TYPE, Mh.GetBrightnessData().Result.ErrorCode);
            }
        }
    }
}
