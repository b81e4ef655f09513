using System;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using Newtonsoft.Json;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// Rules every device request rests on: failed requests are retried, an assisted session falls over to the
    /// reachable relay, a request that times out reads as "device rebooting".
    /// </summary>
    public class HttpCoreTests : DeviceTestBase
    {
        private static string Envelope(int code, object data)
        {
            // ReturnData is serialized on its own first, so the envelope carries it as a JSON
            // string rather than a nested object.
            return JsonConvert.SerializeObject(new { ErrorCode = code, ReturnData = JsonConvert.SerializeObject(data) });
        }

        [Fact]
        public async Task Login_RetriesFailedRequests()
        {
            int logins = 0;
            // Replies 1 and 2 are null, so they go out as HTTP 500; only the third call returns
            // the token. logins keeps the number of the last call served.
            using (StandInHost.Serve(n => { logins = n; return n < 3 ? null : Envelope(0, new { Token = "abc" }); }, out string url))
            {
                var rst = await Mh.AccountLogin(url, "admin", "", "pwd");
                Assert.Equal(0, rst.ErrorCode);
                Assert.Equal("abc", rst.ReturnData.Token);
                // Exactly 3 means two failures were retried and nothing was sent after the
                // success.
                Assert.Equal(3, logins);
            }
        }

        [Fact]
        public async Task AssistSession_LogsInThroughTheReachableRelay_AndAFailedRelayIsLeftForTheOther()
        {
            Uri dev = new Uri(Device.Url);
            Uri dead = new Uri(StandInHost.FreeUrl());
            CzConnectInfo con = new CzConnectInfo((byte)3);
            con.Account = Device.Options.Account;
            con.Password = Device.Options.Password;
            // Nothing listens on the "main" address, so only "back", the device itself, can
            // answer.
            con.SetAstConnection("main", new CzConnectIp { Ip = dead.Host, Port = dead.Port });
            con.SetAstConnection("back", new CzConnectIp { Ip = dev.Host, Port = dev.Port });
            con.SetMainConnection("main");

            var login = await Mh.AccountTestLogin(con);
            Assert.Equal(0, login.ErrorCode);
            // BaseUrl has no trailing slash, hence TrimEnd when comparing with the device URL.
            Assert.Equal(Device.Url.TrimEnd('/'), con.BaseUrl);
            con.ApiToken = login.ReturnData.Token;

            // the session falls back to the dead relay: the request fails there and is retried on the other one
            con.SetMainConnection("main");
            Sign.SetConnection(con);
            var layout = await Mh.GetLayoutSetting(Sign);
            Assert.Equal(0, layout.ErrorCode);
            Assert.Equal(Device.Url.TrimEnd('/'), con.BaseUrl);
        }

        [Fact]
        public async Task SystemReset_ThatTimesOutIsReadAsARebootAndGivesTheNewKey()
        {
            int oldOT = Mh.longOT;
            // The shortened timeout must be outlasted by the 3-second stall of the first reply. Mh
            // is a shared singleton, so the old value is put back in finally.
            Mh.longOT = 1;
            try
            {
                // 1st request = systemReset: the device does not answer in time; then it accepts the login again
                using (StandInHost.Serve(n =>
                {
                    if (n == 1)
                    {
                        // Each request runs on its own task in Serve, so this stall does not hold
                        // up the login that follows.
                        Thread.Sleep(3000);
                    }
                    return Envelope(0, new { Token = "after-reboot" });
                }, out string url))
                {
                    var rst = await Mh.DoSystemReset(url, "old");
                    Assert.Equal(EErrorCode.Success, rst.RtnCode);
                    Assert.Equal("after-reboot", rst.Token);
                }
            }
            finally
            {
                Mh.longOT = oldOT;
            }
        }
    }
}
