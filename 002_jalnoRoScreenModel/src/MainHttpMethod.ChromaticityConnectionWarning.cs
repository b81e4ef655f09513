/*
 * Sends one command at a time to the screen behind the current sign and turns the reply into a
 * result object or an EErrorCode. Every method resolves a JalnoRoSign, takes its CzConnectInfo,
 * and builds a URL from BaseUrl, the command number passed through ToCmdStr and ApiToken. It then
 * makes up to TryTimes attempts, calling SetUrlFail when the transport fails and SetUrlOk when a
 * reply arrives. A token error clears conn.ApiToken on that shared connection object, so later
 * requests on it send an empty key. In RemoteAgent mode every method except GetOledUpgradeProgress
 * ends by putting a CzRamsRequestParam, holding the command name and final code, on
 * RemoteRequestQue.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.DbModels;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        #region CM调校

        /// <summary>
        /// 获得校正参数
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetOriginalChromaticityResult> GetOriginalChromaticity(JalnoRoQueryPageListParam param)
        {
            JalnoRoGetOriginalChromaticityResult rst = new JalnoRoGetOriginalChromaticityResult();

            // An empty data object is put in place up front, so a caller gets a non-null
            // ReturnData even when there is no sign or every attempt fails; it is replaced only on
            // an Ok parse.
            rst.ReturnData = new CzGetOriginalChromaticityData();

            // With no current sign the method returns NoMatchSign at once, before any request and
            // without queuing a remote-agent record.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            // TryTimes bounds the attempts. If it is zero or negative the loop never runs and
            // ErrorCode keeps whatever value it had when the result was built.
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    // The URL is rebuilt on every pass so each attempt reads conn.ApiToken as it
                    // stands at that moment, including a value cleared by an earlier token error
                    // on this connection.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmGetOrigialChromaticity).ToCmdStr(), conn.ApiToken);
                    // The request body is the caller's paging parameter, posted as is, together
                    // with longOT; the progress and FTP calls below use the shorter overload
                    // without it.
                    var httpRst = await HttpOperation.Instance.PostAsync<JalnoRoQueryPageListParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        // A failed transport marks the URL as failed and retries. If every attempt
                        // fails this way, ConnectionFail is what the caller sees.
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzGetOriginalChromaticityData data = null;
                    // ParseReposoneContent turns the raw reply into both the returned code and the
                    // typed data; data is used only when the code is Ok.
                    rst.ErrorCode = ParseReposoneContent<CzGetOriginalChromaticityData>(httpRst.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        // Clearing the token is the only reaction to a token error here. Control
                        // then falls through to the break below, so the same call is not retried
                        // with the cleared key.
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // An auth exception records AuthFail and tries again. After the last attempt
                    // AuthFail is the returned code.
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and reported as InvalidParam, then retried, so
                    // a persistent fault costs TryTimes attempts.
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<GetOriginalChromaticity>", ex);
                    continue;
                }
                // Reached for every parsed reply that is not Ok, token errors included. Only
                // transport failures and exceptions therefore lead to another attempt; a
                // device-side error code ends the loop at once.
                break;
            }
            // The remote-agent record is queued after the loop whatever the outcome, carrying the
            // final ErrorCode, so failures are reported as well as successes.
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param1 = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmGetOrigialChromaticity.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param1);
            }
            return rst;
        }

        /// <summary>
        /// Same attempt loop and reporting as GetOriginalChromaticity, but it posts a
        /// JalnoRoGetChromaticityParam under the CmGetTargetChromaticity command and fills a
        /// CzGetTargetChromaticityData.
        /// </summary>
        public async Task<JalnoRoGetTargetChromaticityResult> GetTargetChromaticity(JalnoRoGetChromaticityParam param)
        {
            JalnoRoGetTargetChromaticityResult rst = new JalnoRoGetTargetChromaticityResult();
            rst.ReturnData = new CzGetTargetChromaticityData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmGetTargetChromaticity).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.PostAsync<JalnoRoGetChromaticityParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzGetTargetChromaticityData data = null;
                    // As above, a non-Ok code other than a token error is kept in rst.ErrorCode
                    // and the loop stops at the break that follows the try block.
                    rst.ErrorCode = ParseReposoneContent<CzGetTargetChromaticityData>(httpRst.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<GetTargetChromaticity>", ex);
                    continue;
                }
                break;
            }
            // The queued record uses the enum name of CmGetTargetChromaticity as RequestCmd, not
            // the numeric command string put into the URL.
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param1 = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmGetTargetChromaticity.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param1);
            }
            return rst;
        }

        /// <summary>
        /// Synchronous two-step operation: upload the file, then ask the device to start the
        /// upgrade with the uploaded path and its MD5. taskId and progress are out values that are
        /// non-zero only when both steps succeed.
        /// </summary>
        public EErrorCode DoOledUpgrade(string filePath, out long taskId, out int progress)
        {
            EErrorCode rst = EErrorCode.Ok;
            taskId = 0;
            progress = 0;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                // The MD5 is recomputed from the local file on every attempt, and the same hash is
                // sent with the upload and with the upgrade request so both steps refer to the
                // same content.
                string md5Hash = Md5Helper.GetMD5WithFilePath(filePath);
                string magerPath;
                // UploadTemporaryFile returns a code and, through magerPath, the path that is sent
                // as FilePath in the upgrade request.
                rst = UploadTemporaryFile(conn.BaseUrl, conn.ApiToken, filePath, Path.GetFileName(filePath), md5Hash, out magerPath);
                // Only ConnectionFail from the upload restarts the whole attempt. Any other non-Ok
                // code marks the URL as reachable and stops, because the device answered.
                if (rst == EErrorCode.ConnectionFail)
                {
                    conn.SetUrlFail();
                    continue;
                }
                else
                {
                    conn.SetUrlOk();
                    if (rst != EErrorCode.Ok)
                    {
                        break;
                    }
                }
                JalnoRoOledUpgradeParam param = new JalnoRoOledUpgradeParam();
                param.FilePath = magerPath;
                param.MD5Code = md5Hash;
                // The async DoOledUpgrade overload is blocked on with Wait, so this method holds
                // the calling thread for the whole upload and request.
                var r = DoOledUpgrade(conn.BaseUrl, conn.ApiToken, param);
                r.Wait();
                rst = (EErrorCode)r.Result.ErrorCode;
                // The upgrade step uses the same rule as the upload: ConnectionFail repeats both
                // steps from the start, including a new upload, while any other failure stops the
                // loop.
                if (rst == EErrorCode.ConnectionFail)
                {
                    conn.SetUrlFail();
                    continue;
                }
                else
                {
                    conn.SetUrlOk();
                    if (rst != EErrorCode.Ok)
                    {
                        break;
                    }
                }
                // Reached only when both steps returned Ok. taskId from here is what
                // GetOledUpgradeProgress is later asked about through its parameter.
                taskId = r.Result.ReturnData.TaskId;
                progress = r.Result.ReturnData.Progress;
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                // The record is reported under CmHubUpgrade, not under a separate OLED command
                // name.
                CzRamsRequestParam param = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmHubUpgrade.ToString(),
                    ReturnCode = (int)rst
                };
                // Only a successful start sets Progress on the queued record; a failure sends the
                // code with Progress left unset.
                if(rst == EErrorCode.Ok)
                {
                    param.Progress = 5;
                }
                RemoteRequestQue.Enqueue(param);
            }
            return rst;
        }

        /// <summary>
        /// Polls the device for the state of a running upgrade task. It returns OpfailDevtelUpgrade
        /// if no attempt is made, and it is the only method here that queues nothing for the remote
        /// agent.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> GetOledUpgradeProgress(JalnoRoGetProgressParam param)
        {
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.OpfailDevtelUpgrade;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmDevUpgradeProgress).ToCmdStr(), conn.ApiToken);
                    // The call uses the PostAsync overload without the extra header and longOT
                    // arguments.
                    var httpRst = await HttpOperation.Instance.PostAsync<JalnoRoGetProgressParam>(url, param).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzGetTaskProgressResponseData data = null;
                    rst.ErrorCode = ParseReposoneContent<CzGetTaskProgressResponseData>(httpRst.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // Unlike the other methods, neither catch block here has continue. Exceptions
                    // fall through to the break below, so an exception ends polling after one
                    // attempt while a transport failure still retries.
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    // The log tag names GetHubProgress, which is what to search for in logs for
                    // errors from this method.
                    LogHelper.Error("<GetHubProgress>", ex);
                }
                // Any non-Ok parse, an exception or an Ok result all stop here; only a transport
                // failure loops back.
                break;
            }
            return rst;
        }
        #endregion

        #region 通讯、系统
        /// <summary>
        /// An explicit sign lets a caller query a screen other than the current one. When none is
        /// given, the current sign is used, and only a null from both gives NoMatchSign.
        /// </summary>
        public async Task<JalnoRoGetConnectionResult> GetConnectSetting(JalnoRoSign sign = null)
        {
            JalnoRoGetConnectionResult rst = new JalnoRoGetConnectionResult();
            // OpfailScreenDevCmd is the code returned when TryTimes allows no attempt.
            rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
            rst.ReturnData = new CzNetworkIndex();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if(sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();

            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/connection?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmGetConnection).ToCmdStr(), conn.ApiToken);
                    // A GET on the connection endpoint with no body; all parameters travel in the
                    // query string.
                    var httpRst = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzNetworkIndex data = null;
                    rst.ErrorCode = ParseReposoneContent<CzNetworkIndex>(httpRst.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<GetConnectSetting>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmGetConnection.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param);
            }
            return rst;
        }
        /// <summary>
        /// Posts a CzNetworkConfig and expects the device to answer with the resulting
        /// CzNetworkIndex. ReturnData is not pre-filled here, so it is only assigned on an Ok
        /// parse.
        /// </summary>
        public async Task<JalnoRoGetConnectionResult> SetConnectSetting(CzNetworkConfig param)
        {
            JalnoRoGetConnectionResult rst = new JalnoRoGetConnectionResult();
            rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/connection?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmSetConnection).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.PostAsync<CzNetworkConfig>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        // A transport failure is recorded as OpfailScreenDevCmd here rather than
                        // ConnectionFail, so a caller cannot tell an unreachable device from a
                        // device-side failure by this code alone.
                        rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzNetworkIndex ci = null;
                    // On Ok the parsed CzNetworkIndex becomes ReturnData. The caller can compare
                    // it with what was posted to see what the device actually applied.
                    rst.ErrorCode = ParseReposoneContent<CzNetworkIndex>(httpRst.ReturnData, out ci);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = ci;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<SetConnectSetting>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param1 = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmSetConnection.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param1);
            }
            return rst;
        }

        /// <summary>
        /// Reads the FTP connection settings with a GET, using the shorter GetAsync overload
        /// without the timeout-style longOT argument.
        /// </summary>
        public async Task<JalnoRoGetFtpSettingResult> GetFtpSetting()
        {
            JalnoRoGetFtpSettingResult rst = new JalnoRoGetFtpSettingResult();
            rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
            rst.ReturnData = new GetFtpSettingResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/connection?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmGetFtpConnection).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    GetFtpSettingResponseData data = null;
                    rst.ErrorCode = ParseReposoneContent<GetFtpSettingResponseData>(httpRst.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<GetFtpSetting>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmGetFtpConnection.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param);
            }
            return rst;
        }

        /// <summary>
        /// Returns a bare EErrorCode instead of a result object and reads the reply as a
        /// JalnoRoStrResult directly, not through ParseReposoneContent.
        /// </summary>
        public async Task<EErrorCode> SetFtpSetting(JalnoRoSetFtpSettingParam param)
        {
            EErrorCode rst = EErrorCode.Ok;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/connection?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmSetFtpConnection).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.PostAsync<JalnoRoSetFtpSettingParam>(url, param).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst = EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    // The body is deserialized into JalnoRoStrResult and only its ErrorCode is
                    // inspected; any string payload it carries is dropped.
                    JalnoRoStrResult result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpRst.ReturnData);
                    if (result != null && result.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst = EErrorCode.Ok;
                        break;
                    }
                    else if (result.ErrorCode == 255)
                    {
                        rst = EErrorCode.TokenerrorOrTimeout;
                        conn.ApiToken = string.Empty;
                        break;
                    }
                    else
                    {
                        // Every other device code becomes OpfailScreenDevCmd. Control then reaches
                        // the break after the try block, so it is not retried either.
                        rst = EErrorCode.OpfailScreenDevCmd;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.InvalidParam;
                    LogHelper.Error("<SetFtpSetting>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param1 = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmSetFtpConnection.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(param1);
            }
            return rst;
        }

        /// <summary>
        /// Same handling as SetFtpSetting, but posted to the advance endpoint under
        /// CmSetSystemInfo.
        /// </summary>
        public async Task<EErrorCode> SetSystemInfo(JalnoRoSetSystemInfoParam param)
        {
            EErrorCode rst = EErrorCode.Ok;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/advance?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmSetSystemInfo).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.PostAsync<JalnoRoSetSystemInfoParam>(url, param).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst = EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    JalnoRoStrResult result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpRst.ReturnData);
                    // Ok is the only code that counts as success; 255 and any other code end the
                    // loop as the branches below show.
                    if (result != null && result.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst = EErrorCode.Ok;
                        break;
                    }
                    else if (result.ErrorCode == 255)
                    {
                        rst = EErrorCode.TokenerrorOrTimeout;
                        conn.ApiToken = string.Empty;
                        break;
                    }
                    else
                    {
                        rst = EErrorCode.OpfailScreenDevCmd;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.InvalidParam;
                    LogHelper.Error("<SetSystemInfo>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param1 = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmSetSystemInfo.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(param1);
            }
            return rst;
        }


        /// <summary>
        /// Like GetConnectSetting, it accepts an optional sign and falls back to the current one,
        /// then reads the CzWarningConfig from the advance endpoint with a GET.
        /// </summary>
        public async Task<JalnoRoGetWarningSettingResult> GetWarningSetting(JalnoRoSign sign = null)
        {
            JalnoRoGetWarningSettingResult rst = new JalnoRoGetWarningSettingResult();
            rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
            rst.ReturnData = new CzWarningConfig();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                try
                {
                    string url = string.Format("{0}/api/advance?cmd={1}&key={2}", conn.BaseUrl, ((int)EMagerRequest.CmGetWarningConfig).ToCmdStr(), conn.ApiToken);
                    var httpRst = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!httpRst.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                        continue;
                    }
                    conn.SetUrlOk();
                    CzWarningConfig ci = null;
                    // On Ok the parsed configuration replaces the empty CzWarningConfig set up
                    // before the loop.
                    rst.ErrorCode = ParseReposoneContent<CzWarningConfig>(httpRst.ReturnData, out ci);
                    if (rst.ErrorCode == (int)EErrorCode.Ok)
                    {
                        rst.ReturnData = ci;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenerrorOrTimeout)
                    {
                        conn.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.InvalidParam;
                    LogHelper.Error("<GetWarningSetting>", ex);
                    continue;
                }
                break;
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmGetWarningConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(param);
            }
            return rst;
        }

        /// <summary>
        /// Synchronous wrapper around the async SetWarningSetting overload taking a base URL, token
        /// and config; it blocks on each attempt with Wait.
        /// </summary>
        public JalnoRoGetWarningSettingResult SetWarningSetting(CzWarningConfig warning)
        {
            JalnoRoGetWarningSettingResult rst = new JalnoRoGetWarningSettingResult();
            rst.ErrorCode = (int)EErrorCode.OpfailScreenDevCmd;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoMatchSign;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int n = 0; n < tryTimes; n++)
            {
                var r = SetWarningSetting(conn.BaseUrl, conn.ApiToken, warning);
                r.Wait();
                // rst is replaced by the overload's whole result, so ReturnData and ErrorCode both
                // come from the last attempt.
                rst = r.Result;

                // Only ConnectionFail retries. Any other code, including a failure or a token
                // error, marks the URL as reachable and ends the loop. This wrapper does not clear
                // ApiToken itself.
                if (rst.ErrorCode == (int)EErrorCode.ConnectionFail)
                {
                    conn.SetUrlFail();
                    rst.ErrorCode = (int)EErrorCode.ConnectionFail;
                }
                else
                {
                    conn.SetUrlOk();
                    break;
                }
            }
            if (conn.RequestMode == (byte)ERemoteMode.RemoteAgent)
            {
                CzRamsRequestParam param = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.CmSetWarningConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // The queued record carries whatever code the last attempt produced,
                // ConnectionFail included when every attempt failed.
                RemoteRequestQue.Enqueue(param);
            }
            return rst;
        }
        #endregion
    }
}
