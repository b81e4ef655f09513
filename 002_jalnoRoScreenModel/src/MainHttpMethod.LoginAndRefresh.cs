/*
 * Wraps the screen controller's HTTP API for a screen manager: setting brightness and power
 * schedules, uploading temporary files, logging in, probing assist servers for the fastest one,
 * and pulling status and configuration of the current sign into its model. Each call builds a URL
 * from a base address and a command string from EnumConvertHelper, usually adding the token as the
 * key parameter, and posts through the HttpOperation singleton. It then folds the transport
 * result, the outer JalnoRoStrResult envelope and the inner payload into one EErrorCode. Across
 * these methods JalnoRoAuthException becomes AccountOrPasswordInvalid, and other exceptions become
 * ProgramError with a log entry. The Refresh methods block on async getters and write only
 * successful results into the sign returned by MagerScreenManage, so a failed read leaves the
 * earlier model values in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using jalnoRo.Common;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Diagnostics;
using System.Text;
using jalnoRo.ScreenModel.Models;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.ScreenModel.Models.Screen;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.Screen.IControlConfig;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        #region 逻辑操作
        /// <summary>
        /// Posts a brightness config and returns the config the server sends back. A transport
        /// failure gives NetError and an unparseable envelope gives ParseResponseFail. A server
        /// code of 0 gives Success even when the inner payload does not parse, and in that case
        /// ReturnData keeps its initial value.
        /// </summary>
        public async Task<JalnoRoGetBrightnessResult> SetBrightness(string baseUrl,string token,CzBrightConfig param)
        {
            JalnoRoGetBrightnessResult rst = new JalnoRoGetBrightnessResult {ErrorCode = (int)EErrorCode.RetryRequest};
            try
            {
                string exeLaterHashUrl = string.Format("{0}/api/advance?cmd={1}&key={2}", baseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.RefreshScreenBrightness), token);
                CzHttpResponseResult actResult = await HttpOperation.Instance.PostAsync(exeLaterHashUrl, param).ConfigureAwait(false);
                if (!actResult.Success)
                {
                    rst.ErrorCode = (int)EErrorCode.NetError;
                    return rst;
                }
                JalnoRoStrResult actResp = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(actResult.ReturnData);
                if (actResp == null)
                {
                    rst.ErrorCode = (int)EErrorCode.ParseResponseFail;
                    return rst;
                }
                if (actResp.ErrorCode == 0)
                {
                    // The envelope's ReturnData is itself a JSON string, so the config is
                    // deserialized a second time from it.
                    CzBrightConfig data = SerializerHelper.DeserializeToObject<CzBrightConfig>(actResp.ReturnData);
                    if (data != null)
                    {
                        rst.ReturnData = data;
                    }
                    rst.ErrorCode = (int)EErrorCode.Success;
                }
                else if (actResp.ErrorCode == (int)EErrorCode.OtherError)
                {
                    // The server's OtherError is reported to the caller as TokenInvalid; every
                    // other nonzero server code becomes RetryRequest.
                    rst.ErrorCode = (int)EErrorCode.TokenInvalid;
                }
                else
                {
                    rst.ErrorCode = (int)EErrorCode.RetryRequest;
                }
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.AccountOrPasswordInvalid;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.ProgramError;
                LogHelper.Error("<SetBrightnessData>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Unlike SetBrightness, the envelope and payload are decoded by ParseReposoneContent, and
        /// its return code becomes the result code unchanged. ReturnData is set only when that code
        /// is Success.
        /// </summary>
        public async Task<JalnoRoGetPowerScheduleResult> SetPowerSchedule(string baseUrl, string token, JalnoRoSetPowerScheduleParam param)
        {
            JalnoRoGetPowerScheduleResult rst = new JalnoRoGetPowerScheduleResult { ErrorCode = (int)EErrorCode.Success };
            try
            {
                string exeLaterHashUrl = string.Format("{0}/api/advance?cmd={1}&key={2}", baseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.SetScreenPowerSetting), token);
                CzHttpResponseResult actResult = await HttpOperation.Instance.PostAsync(exeLaterHashUrl, param).ConfigureAwait(false);
                if (!actResult.Success)
                {
                    rst.ErrorCode = (int)EErrorCode.NetError;
                    return rst;
                }
                SchedulePowerResponseData reqResult;
                rst.ErrorCode = ParseReposoneContent(actResult.ReturnData, out reqResult);
                if (rst.ErrorCode == (int)EErrorCode.Success)
                    rst.ReturnData = reqResult;
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.AccountOrPasswordInvalid;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.ProgramError;
                LogHelper.Error("<SetPowerSchedule>", ex);
            }
            return rst;
        }


        /// <summary>
        /// Synchronous upload that returns the code and hands the server-side path back through
        /// serverPath. serverPath stays empty on every failure, and also when a successful reply
        /// carries no parsable payload.
        /// </summary>
        public EErrorCode UploadTemporaryFile(string baseUrl, string token, string filePath, string fileName, string md5Code, out string serverPath)
        { 
            EErrorCode rst = EErrorCode.Success;
            serverPath = string.Empty;
            try
            {
                string url = string.Format("{0}/api/file?cmd={1}&key={2}", baseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.UploadTemporaryFile), token);
                CzHttpResponseResult actResult = HttpOperation.Instance.SendHttpRequest(url, string.Empty, filePath);
                if (!actResult.Success)
                {
                    // A transport failure maps to RetryRequest here, not to NetError as in the
                    // setters above.
                    rst = EErrorCode.RetryRequest;
                    return rst;
                }
                JalnoRoStrResult serverResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(actResult.ReturnData);
                if (serverResult == null)
                {
                    rst = EErrorCode.ParseResponseFail;
                    return rst;
                }
                if (serverResult.ErrorCode == (int) EErrorCode.Success)
                {
                    UploadResponseData data = SerializerHelper.DeserializeToObject<UploadResponseData>(serverResult.ReturnData);
                    if (data != null)
                    {
                        serverPath = data.FilePath;
                    }
                }
                else if (serverResult.ErrorCode == (int) EErrorCode.OtherError)
                {
                    rst = EErrorCode.TokenInvalid;
                }
                else
                {
                    rst = EErrorCode.RetryRequest;
                }
            }
            catch (JalnoRoAuthException)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<UploadTemporaryFile>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Async variant of UploadTemporaryFile. It hands the cancellation token and the progress
        /// callback to UploadFileAsync and returns the server path in ReturnData, which stays an
        /// empty string when no path comes back.
        /// </summary>
        public async Task<JalnoRoStrResult> UploadTemporaryFilePro(string baseUrl, string token, string filePath, string fileName, string md5Code, CancellationToken ctk, EventHandler<HttpProgressEventArgs> cb)
        {
            JalnoRoStrResult rst = new JalnoRoStrResult { ReturnData = string.Empty, };
            string serverPath = string.Empty;
            try
            {
                string url = string.Format("{0}/api/file?cmd={1}&key={2}", baseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.UploadTemporaryFile), token);
                // The token is passed twice: in the URL key and as an argument to UploadFileAsync.
                CzHttpResponseResult actResult = await HttpOperation.Instance.UploadFileAsync(url, token, filePath, ctk, cb).ConfigureAwait(false);
                if (!actResult.Success)
                {
                    rst.ErrorCode = (int) EErrorCode.RetryRequest;
                    return rst;
                }

                JalnoRoStrResult serverResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(actResult.ReturnData);
                if (serverResult == null)
                {
                    rst.ErrorCode = (int)EErrorCode.ParseResponseFail;
                    return rst;
                }
                if (serverResult.ErrorCode == (int) EErrorCode.Success)
                {
                    rst.ErrorCode = (int) EErrorCode.Success;
                    UploadResponseData data = SerializerHelper.DeserializeToObject<UploadResponseData>(serverResult.ReturnData);
                    if (data != null)
                    {
                        serverPath = data.FilePath;
                        rst.ReturnData = serverPath;
                    }
                }
                else if (serverResult.ErrorCode == (int) EErrorCode.OtherError)
                {
                    rst.ErrorCode = (int)EErrorCode.TokenInvalid;
                }
                else
                {
                    rst.ErrorCode = (int)EErrorCode.RetryRequest;
                }
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.AccountOrPasswordInvalid;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.ProgramError;
                LogHelper.Error("<UploadTemporaryFile>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Logs in against con.BaseUrl, making up to con.TryTimes attempts. After each transport
        /// outcome it marks the URL on con as failed or working.
        /// </summary>
        public async Task<JalnoRoLoginResult> AccountLogin(CzConnectInfo con)
        {
            JalnoRoLoginResult rst = new JalnoRoLoginResult
            {
                ErrorCode = (int)EErrorCode.Success,
            };
            // Only transport failures and exceptions retry; a reply that parses ends the loop,
            // either at the break on Success or at the final break. Example: with TryTimes 3, two
            // unreachable attempts and a good third reply make three posts and return the login
            // data. With TryTimes 0, no request is sent and Success is returned without data.
            for (int i = (int)con.TryTimes; i > 0; i--)
            {
                try
                {
                    string exeLaterHashUrl = string.Format("{0}/api/userManage?cmd={1}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.AccountLogin));
                    JalnoRoLoginParam param = new JalnoRoLoginParam(con.Account, con.Password, con.UserName, Terminal);
                    int secs = 5;  //登录超时判断时间短一点
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync(exeLaterHashUrl, param, string.Empty, secs).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        // A transport failure is reported as AccountOrPasswordInvalid rather than
                        // NetError, so that is the code the caller sees after the last failed
                        // attempt.
                        rst.ErrorCode = (int) EErrorCode.AccountOrPasswordInvalid;
                        continue;
                    }
                    con.SetUrlOk();
                    LoginResponseData data;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode != (int)EErrorCode.AccountOrPasswordInvalid)
                    {
                        // Any non-success parse result other than AccountOrPasswordInvalid is
                        // folded into AccountOrPasswordInvalid.
                        rst.ErrorCode = (int)EErrorCode.AccountOrPasswordInvalid;
                    }
                }
                catch (Exception ex)
                {
                    // An exception also retries, and leaves ProgramError as the result if it
                    // happened on the last attempt.
                    rst.ErrorCode = (int)EErrorCode.ProgramError;
                    LogHelper.Error("<RefreshScreenAllStatus>", ex);
                    continue;
                }
                // Reached only when the reply parsed but was not Success, so a rejected login is
                // not retried.
                break;
            }

            // In Ras forwarding mode the final code, whatever it is, is queued on RemoteRequestQue
            // together with the appointment id for reporting.
            if (con.RequestMode == (int) ERequestForwardMode.Ras)
            {
                CzRamsRequestParam reportPara = new CzRamsRequestParam
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.AccountLogin.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(reportPara);
            }
            return rst;
        }
        /// <summary>
        /// Tries the login against every assist connection of con and times each successful one. It
        /// makes the one with the lowest nonnegative score the main connection through
        /// SetMainConnection, and returns that score and a token in ReturnData.
        /// </summary>
        public async Task<JalnoRoLoginResult> AccountTestLogin(CzConnectInfo con)
        {
            JalnoRoLoginResult rst = new JalnoRoLoginResult
            {
                ErrorCode = (int)EErrorCode.Success,
            };
            JalnoRoLoginParam param = new JalnoRoLoginParam(con.Account, con.Password, con.UserName, Terminal);
            // The request body is serialized once and reused for every server.
            string reqJson = SerializerHelper.SerializeToString(param, false);
            List<CzAssistConnect> asstList = con.GetAssistConnections();
            int loginTimeout = 5;   //登录超时判断时间
            List<KeyValuePair<string, int>> speedDict = new List<KeyValuePair<string, int>>();
            LoginResponseData loginData = new LoginResponseData();
            for (var index = 0; index < asstList.Count; index++)
            {
                string baseUrl = string.Empty;
                CzAssistConnect assist = asstList[index];
                if (assist.Host != null)
                {
                    baseUrl = string.Format("http://{0}:{1}", assist.Host.Ip, assist.Host.Port);
                }
                else
                {
                    // An assist without a host is recorded with score -1, which keeps it out of
                    // the choice below.
                    speedDict.Add(new KeyValuePair<string, int>(assist.ServerKey, -1));
                    continue;
                }
                string exeLaterHashUrl = string.Format("{0}/api/userManage?cmd={1}", baseUrl,EnumConvertHelper.ToCmdStr(EMagerRequest.AccountLogin));
                int speed = -1;
                try
                {
                    // Each server gets its own HttpClient with gzip and deflate decoding and a
                    // timeout of loginTimeout seconds, so each server's attempt is bounded by that
                    // timeout.
                    HttpClientHandler handler = new HttpClientHandler()
                    {
                        AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                    };
                    HttpClient client = new HttpClient(handler);
                    client.Timeout = TimeSpan.FromSeconds(loginTimeout);
                    StringContent content = new StringContent(reqJson, Encoding.UTF8, "application/json");
                    // PostAsync with default options buffers the whole reply body, so the
                    // stopwatch covers both the request and the download of the reply.
                    Stopwatch stopWatch = Stopwatch.StartNew(); //创建秒表对象      
                    var ret = client.PostAsync(exeLaterHashUrl, content).ConfigureAwait(false);
                    var response = await ret;
                    // A non-2xx status throws here and is handled like any other exception: the
                    // score stays -1 and the assist's Failtime goes up by one.
                    response.EnsureSuccessStatusCode();
                    stopWatch.Stop();
                    string returnData = await response.Content.ReadAsStringAsync();
                    LoginResponseData data;
                    rst.ErrorCode = ParseReposoneContent(returnData, out data);
                    // The score is milliseconds per 32 bytes of reply, and lower is faster.
                    // Example: 200 ms for a 640-byte body gives 640/32 = 20 and 200/20 = 10.
                    var downLoadRate = (double)(stopWatch.ElapsedMilliseconds / (response.Content.Headers.ContentLength/ 32.0));
                    
                    // A reply that arrives but does not parse to Success keeps score -1 without
                    // counting a failure. Each success overwrites loginData.Token, so the returned
                    // token comes from the last successful server in list order.
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        speed = (int)downLoadRate;
                        loginData.Token = data.Token;
                    }
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ProgramError;
                    LogHelper.Error("<RefreshScreenAllStatus>", ex);
                    speed = -1;
                    assist.Failtime++;
                }
                speedDict.Add(new KeyValuePair<string, int>(assist.ServerKey, speed));
            }
            // Sorting puts nonnegative scores first and then orders them ascending, so scores [-1,
            // 12, 7] pick 7. The per-server error codes are replaced here, by Success or, when no
            // server scored, by AssistServiceAllOffLine.
            if (speedDict.Any(t=>t.Value>= 0))
            {
                var chosen =
                    speedDict.OrderByDescending(t => t.Value >= 0).ThenBy(t => t.Value).FirstOrDefault();
                loginData.LoginSpeed = chosen.Value;
                con.SetMainConnection(chosen.Key);
                rst.ReturnData = loginData;
                rst.ErrorCode = (int)EErrorCode.Success;
            }
            else
            {
                rst.ErrorCode = (int)EErrorCode.AssistServiceAllOffLine;
            }
            return rst;
        }

        /// <summary>
        /// Polls the login endpoint for up to times rounds (60 by default) until any reply arrives.
        /// The first reply returns at once with its parsed code, whether that code is Success or
        /// not.
        /// </summary>
        private async Task<JalnoRoLoginResult> CheckLoginSuccess(CzConnectInfo con,int times=60)
        {
            JalnoRoLoginResult rst = new JalnoRoLoginResult
            {
                ErrorCode = (int)EErrorCode.Success,
            };
            int retry = times;
            for (int i = 0; i < retry; i++)
            {
                try
                {
                    string exeLaterHashUrl = string.Format("{0}/api/userManage?cmd={1}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.AccountLogin));
                    JalnoRoLoginParam param = new JalnoRoLoginParam(con.Account, con.Password, con.UserName, Terminal);
                    int secs = 5;  
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync(exeLaterHashUrl, param, string.Empty, secs).ConfigureAwait(false);
                    if (result.Success)
                    {
                        LoginResponseData data;
                        rst.ErrorCode = ParseReposoneContent(result.ReturnData, out data);
                        if (rst.ErrorCode == (int)EErrorCode.Success)
                            rst.ReturnData = data;
                        return rst;
                    }
                    rst.ErrorCode = (int)EErrorCode.NetError;
                    // A failure that was not a timeout waits five seconds before the next round,
                    // while a timeout has already used about five seconds. Each round therefore
                    // takes roughly five seconds, and the default 60 rounds bound the wait near
                    // five minutes.
                    if (!result.IsOverTime)
                    {
                        await Task.Delay(5000);
                    }
                    continue;
                }
                catch(Exception ex)
                {
                    // An exception retries at once without the delay, and leaves ProgramError as
                    // the result if it happened in the last round.
                    rst.ErrorCode = (int)EErrorCode.ProgramError;
                    LogHelper.Error("<RefreshScreenAllStatus>", ex);
                    continue;
                }
            }
            // After all rounds fail, the code from the last round is returned: NetError or
            // ProgramError.
            return rst;
        }
        

        /// <summary>
        /// 刷新系统基本信息
        /// </summary>
        public EErrorCode RefreshBaseInfo(bool isFirstTime, QueryComponentStatus cb,CancellationToken? token)
        {
            // With no current sign, nothing is read and Success is returned.
            EErrorCode rst = EErrorCode.Success;
            try
            {
                JalnoRoSign currentSign = MagerScreenManage.Instance.GetCurrentSign();
                if (currentSign != null)
                {
                    // On the first refresh, the full system information is read on its own before
                    // the parallel batch, and progress 10 is reported. A failed read is ignored at
                    // this step.
                    if (isFirstTime)
                    {
                        Task<JalnoRoGetSystemInfoResult> readSystemInfo = GetSystemInfo(currentSign);
                        readSystemInfo.Wait();
                        JalnoRoGetSystemInfoResult infoResult = readSystemInfo.Result;
                        if (infoResult.ErrorCode == (int)EErrorCode.Success)
                        {
                            currentSign.GetMainSystemInfo().SetInformation(infoResult.ReturnData);
                        }
                        cb?.Invoke(10);
                    }
                    // A cancellation seen before the batch returns RetryRequest without starting
                    // any of the four reads.
                    if(token?.IsCancellationRequested ?? false)
                    {
                        rst = EErrorCode.RetryRequest;
                        return rst;
                    }
                    // The four reads start together and run concurrently, and all of them must
                    // finish before any result is used.
                    Task<JalnoRoGetSystemBaseInfoResult> readBase = GetSystemBasicInfo(currentSign);
                    Task<JalnoRoGetSystemStatusResult> syStatus = GetSystemStatus(currentSign);
                    Task<JalnoRoGetBrightnessResult> readBrightnessConfig = GetBrightnessData(currentSign);
                    Task<JalnoRoGetConnectionResult> readConnection = GetConnectSetting(currentSign);
                    Task[] readTaskArray = new Task[]
                    {
                        readBase,
                        syStatus,
                        readBrightnessConfig,
                        readConnection,
                    };
                    // With a token, WaitAll throws OperationCanceledException on cancellation,
                    // which the general catch turns into ProgramError. A task that fails is
                    // rethrown by Wait and WaitAll wrapped in AggregateException, which also lands
                    // in the general catch.
                    if (token.HasValue)
                        Task.WaitAll(readTaskArray, token.Value);
                    else
                        Task.WaitAll(readTaskArray);
                    // Progress 90 is reported once all four reads are done, even if some of them
                    // failed.
                    cb?.Invoke(90);
                    var sysInformation = readBase.Result;
                    var systemStatus =  syStatus.Result;
                    var brightConfig = readBrightnessConfig.Result;
                    var networkConfig = readConnection.Result;
                    // Only the basic info decides the result: on its failure its code is returned
                    // and the other three results are dropped. The other three are applied one by
                    // one, and a failure of any of them leaves that part of the model unchanged.
                    if (sysInformation.ErrorCode != (int)EErrorCode.Success)
                    {
                        rst = (EErrorCode)sysInformation.ErrorCode;
                        return rst;
                    }
                    if (sysInformation.ErrorCode == (int)EErrorCode.Success)
                    {
                        currentSign.GetMainSystemInfo().SetInformation(sysInformation.ReturnData);
                    }
                    if (networkConfig.ErrorCode == (int)EErrorCode.Success)
                    {
                        currentSign.GetMainSystemInfo().SetSystemNetwork(networkConfig.ReturnData);
                    }
                    if (systemStatus.ErrorCode == (int)EErrorCode.Success)
                    {
                        currentSign.GetMainSystemInfo().SetSystemStatus(systemStatus.ReturnData);
                    }
                    if (brightConfig.ErrorCode == (int)EErrorCode.Success && brightConfig.ReturnData != null)
                    {
                        // Brightness is stored only when a payload came back, and its
                        // MaxBrightLevel is copied into the screen config at the same time.
                        currentSign.GetScreenConfig().BrightConfig = brightConfig.ReturnData;
                        currentSign.GetScreenConfig().MaxBrightLevel = brightConfig.ReturnData.MaxBrightLevel;
                    }
                }
            }
            catch (JalnoRoAuthException ex)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
                LogHelper.Error("<RefreshBaseInfo>", ex);
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<RefreshBaseInfo>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Reads the module list for the current sign, passing the progress callback and token on
        /// to GetModuleInfoList. The sign's module list is replaced only on success; otherwise the
        /// getter's code is returned.
        /// </summary>
        public EErrorCode RefreshTileStatusInfo(QueryComponentStatus cb, CancellationToken? token)
        {
            var rst = EErrorCode.Success;
            try
            {
                var currentSign = MagerScreenManage.Instance.GetCurrentSign();
                if (currentSign != null)
                {

                    Task<JalnoRoGetModuleInfoResult> readModuleInfo = GetModuleInfoList(cb, token);
                    // Blocking wait: if the task fails, its exception arrives wrapped in
                    // AggregateException and becomes ProgramError.
                    readModuleInfo.Wait();

                    JalnoRoGetModuleInfoResult result = readModuleInfo.Result;
                    if (result.ErrorCode != (int)EErrorCode.Success)
                    {
                        rst = (EErrorCode)result.ErrorCode;
                        return rst;
                    }
                    currentSign.GetScreenInfo().SetModuleList(result.ReturnData.InfoList);
                }
                // Also reached when no sign is current, so that case reports Success without
                // reading anything.
                rst = EErrorCode.Success;
            }
            catch (JalnoRoAuthException ex)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Same flow as RefreshTileStatusInfo, but for the hub list: the callback and token go to
        /// GetHubInfoList, and SetHubList runs only on success.
        /// </summary>
        public EErrorCode RefreshHubStatusInfo(QueryComponentStatus cb, CancellationToken? token)
        {
            var rst = EErrorCode.Success;
            try
            {
                var currentSign = MagerScreenManage.Instance.GetCurrentSign();
                if (currentSign != null)
                {

                    Task<JalnoRoGetHubInfoResult> readHubInfo = GetHubInfoList(cb, token);
                    readHubInfo.Wait();

                    JalnoRoGetHubInfoResult result = readHubInfo.Result;
                    if (result.ErrorCode != (int)EErrorCode.Success)
                    {
                        rst = (EErrorCode)result.ErrorCode;
                        return rst;
                    }
                    if (result.ErrorCode == (int)EErrorCode.Success)
                    {
                        currentSign.GetScreenInfo().SetHubList(result.ReturnData.InfoList);
                    }
                }
                // Also reached when no sign is current, so that case reports Success.
                rst = EErrorCode.Success;
            }
            catch (JalnoRoAuthException ex)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Same flow as RefreshTileStatusInfo, but for the fan list: the callback and token go to
        /// GetFanInfoList, and SetFanList runs only on success.
        /// </summary>
        public EErrorCode RefreshFanStatusInfo(QueryComponentStatus cb, CancellationToken? token)
        {
            var rst = EErrorCode.Success;
            try
            {
                var currentSign = MagerScreenManage.Instance.GetCurrentSign();
                if (currentSign != null)
                {

                    Task<JalnoRoGetFanInfoResult> readData = GetFanInfoList(cb, token);
                    readData.Wait();

                    JalnoRoGetFanInfoResult result = readData.Result;
                    if (result.ErrorCode != (int)EErrorCode.Success)
                    {
                        rst = (EErrorCode)result.ErrorCode;
                        return rst;
                    }
                    if (result.ErrorCode == (int)EErrorCode.Success)
                    {
                        currentSign.GetScreenInfo().SetFanList(result.ReturnData.InfoList);
                    }
                }
                // Also reached when no sign is current, so that case reports Success.
                rst = EErrorCode.Success;
            }
            catch (JalnoRoAuthException ex)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Reads brightness, power schedule and display config concurrently for the current sign,
        /// with no cancellation or progress reporting. Each read that succeeded with a payload is
        /// applied independently of the others.
        /// </summary>
        public EErrorCode RefreshAdvanceSetting()
        {
            var rst = EErrorCode.Success;

            try
            {
                var currentSign = MagerScreenManage.Instance.GetCurrentSign();
                if (currentSign != null)
                {
                    Task<JalnoRoGetBrightnessResult> readBrightness = GetBrightnessData(currentSign);
                    Task<JalnoRoGetPowerScheduleResult> readPowerSchedule = GetPowerSchedule(currentSign);
                    Task<JalnoRoGetDisplayConfigResult> readDisplayConfig = GetDisplayConfig(currentSign);

                    // No token is passed, so this blocks until all three reads finish; a task that
                    // fails surfaces as AggregateException and becomes ProgramError.
                    Task.WaitAll(new Task[] { readBrightness,readPowerSchedule, readDisplayConfig });

                    var brightResult = readBrightness.Result;
                    var powerResult = readPowerSchedule.Result;
                    var displayResult = readDisplayConfig.Result;
                    if (brightResult.ErrorCode == (int)EErrorCode.Success && brightResult.ReturnData != null)
                    {
                        currentSign.GetScreenConfig().BrightConfig = brightResult.ReturnData;
                        currentSign.GetScreenConfig().MaxBrightLevel = brightResult.ReturnData.MaxBrightLevel;
                    }
                    if (powerResult.ErrorCode == (int)EErrorCode.Success && powerResult.ReturnData != null)
                    {
                        // Only the Schedules of the power config are replaced; the rest of
                        // PowerConfig keeps its current values.
                        currentSign.GetScreenConfig().PowerConfig.Schedules = powerResult.ReturnData.Schedules;
                    }
                    if (displayResult.ErrorCode == (int) EErrorCode.Success && displayResult.ReturnData != null)
                    {
                        currentSign.GetScreenConfig().DisplayConfig = displayResult.ReturnData;
                    }
                    // Success is returned even if all three reads failed, because their codes only
                    // decide what gets stored.
                    rst = EErrorCode.Success;
                }
                else
                {
                    // Unlike the other refresh methods, a missing current sign is reported as an
                    // error here.
                    rst = EErrorCode.ScreenNotExistError;
                }
            }
            catch (JalnoRoAuthException ex)
            {
                rst = EErrorCode.AccountOrPasswordInvalid;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            catch (Exception ex)
            {
                rst = EErrorCode.ProgramError;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            return rst;
        }
        #endregion
    }
}
