/*
 * Runs maintenance and advance commands against the screen connection of the current sign:
 * component status queries, progress polling, tile reset, fan upgrade, clone and configuration,
 * and system upgrade and reset. Each public method gets the current sign from MagerScreenManage
 * and takes its CzConnectInfo. It then repeats its request up to TryTimes, calling SetUrlFail on a
 * failed transport and SetUrlOk on a reply. The connection's ApiToken is shared state: a
 * TokenInvalid reply clears it, a successful upgrade or reset replaces it, and every later URL is
 * built from whatever value it holds. After the loop, most methods enqueue a CzRamsRequestParam
 * with the final code when RequestMode equals 3.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.IManger;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System;
using System.Collections.Generic;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {

        /// <summary>
        /// 获取留机状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> GetHubStatus(JalnoRoGetHubStatusParam param)
        {
            // The result starts as Failed with an empty response object. If TryTimes is zero or
            // negative the loop never runs, and the caller still gets Failed with a non-null
            // ReturnData.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            // The current sign is read once per call. With no sign the method returns NotFoundSign
            // at once, with no request and no queue record.
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            // This connection object is changed in place: its URL state and ApiToken are updated
            // here, so every later call on the same sign sees those changes.
            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            // Only a failed transport or a thrown exception leads to another attempt. Any parsed
            // reply ends the loop, through the success break or the break at the bottom. For
            // example, with TryTimes 3 and two failed posts before a good reply, SetUrlFail runs
            // twice, SetUrlOk once, and the parsed code is returned.
            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    // The URL is rebuilt on every attempt from the connection's current BaseUrl
                    // and ApiToken. With base B, command text C and token T it reads
                    // B/api/maintenance?cmd=C&key=T.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_HUB_STATUS), curConnection.ApiToken);
                    // longOT is passed as the timeout argument. A Success of false is reported as
                    // Timeout, whatever the underlying cause was.
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoGetHubStatusParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        // The failure is recorded on the connection before the next attempt. If
                        // this was the last attempt, Timeout is the code returned.
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    CzGetTaskProgressResponseData responseValue;
                    // ParseReposoneContent turns the reply body into an error code and a typed
                    // value. ReturnData is replaced only on Success, so on any other code the
                    // caller keeps the empty object set at the start.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        // Clearing the token does not trigger a retry in this call, because
                        // control falls through to the break below. The next request on this
                        // connection sends an empty key.
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // An auth exception becomes AuthError and another attempt is made. If it
                    // happens on the last attempt, AuthError is returned.
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged under this method's tag and retried. Only the
                    // code from the final attempt survives.
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<GetHubStatus>", ex);
                    continue;
                }
                // This is reached only when a reply parsed to a code other than Success, so a
                // server-side error is not retried.
                break;
            }
            // The record is queued after the loop whatever the outcome, carrying the final code
            // and the connection's AppointId.
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.GET_HUB_STATUS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 获取风机状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> GetFanStatus(JalnoRoGetFanStatusParam param)
        {
            // Follows the same attempt, parse and queue flow as the hub status query, but posts a
            // JalnoRoGetFanStatusParam with the GET_FAN_STATUS command.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    // The token is read again on each attempt, so a token cleared by an earlier
                    // call shows up here as an empty key.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_FAN_STATUS), curConnection.ApiToken);
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoGetFanStatusParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        // A failed transport leaves ReturnData as the empty object and moves on to
                        // the next attempt.
                        continue;
                    }
                    curConnection.SetUrlOk();
                    CzGetTaskProgressResponseData responseValue;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<GetFanStatus>", ex);
                    continue;
                }
                // Ends the loop for any non-success reply, including TokenInvalid after the token
                // is cleared.
                break;
            }
            // A record is queued only when the loop has run to its end; the early no-sign return
            // queues nothing.
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.GET_FAN_STATUS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 获取模块状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> GetModuleStatus(JalnoRoGetModuleStatusParam param)
        {
            // Follows the same flow as the hub and fan status queries, posting a
            // JalnoRoGetModuleStatusParam with the GET_MODULE_STATUS command.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    // Like the other status queries, this uses the maintenance path and the longOT
                    // timeout.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_MODULE_STATUS), curConnection.ApiToken);
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoGetModuleStatusParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    CzGetTaskProgressResponseData responseValue;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<GetModuleStatus>", ex);
                    continue;
                }
                // Ends the loop once a reply has parsed to a code other than Success.
                break;
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.GET_MODULE_STATUS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 获取状态进度
        /// </summary>
        /// <param name="cmpType"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> GetComponentStatusProgress(EMagerComponentType cmpType, JalnoRoGetProgressParam param)
        {
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            // Hub values are preset so that a component type outside the three cases below still
            // sends the hub progress command and queues the hub request name.
            string cmd = EnumConvertHelper.ToCmdStr(EMagerRequest.GET_HUB_STATUS_PROGRESS);
            string requestName = EMagerRequest.GET_HUB_STATUS_PROGRESS.ToString();
            switch (cmpType)
            {
                case EMagerComponentType.HUB:
                    cmd = EnumConvertHelper.ToCmdStr(EMagerRequest.GET_HUB_STATUS_PROGRESS);
                    requestName = EMagerRequest.GET_HUB_STATUS_PROGRESS.ToString();
                    break;
                case EMagerComponentType.FAN:
                    cmd = EnumConvertHelper.ToCmdStr(EMagerRequest.GET_FAN_STATUS_PROGRESS);
                    requestName = EMagerRequest.GET_FAN_STATUS_PROGRESS.ToString();
                    break;
                case EMagerComponentType.MODULE:
                    // The module type maps to the tile progress command rather than a module
                    // status progress command.
                    cmd = EnumConvertHelper.ToCmdStr(EMagerRequest.GET_MODULE_TILE_PROGRESS);
                    requestName = EMagerRequest.GET_MODULE_TILE_PROGRESS.ToString();
                    break;
            }
            // The sign lookup comes after command selection, but a missing sign still returns
            // NotFoundSign before any request.
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", curConnection.BaseUrl, cmd, curConnection.ApiToken);
                    // This post omits the longOT argument that the status and clone calls pass, so
                    // it runs with whatever timeout PostAsync uses when none is given.
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoGetProgressParam>(url, param, string.Empty).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    CzGetTaskProgressResponseData responseValue;
                    // The parsed CzGetTaskProgressResponseData becomes ReturnData only when the
                    // code is Success.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<GetComponentStatusProgress>", ex);
                    continue;
                }
                break;
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = requestName,
                    ReturnCode = rst.ErrorCode,
                };
                // Only a successful reply marks the queued record as Executing. For other codes
                // Progress stays at whatever CzRamsRequestParam gives it by default.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    record.Progress = (int)ETaskProgress.Executing;
                }
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 获取留机升级进度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public JalnoRoDoTaskResult GetHubProgress(JalnoRoGetProgressParam param)
        {
            // ErrorCode is not preset to Failed here. If TryTimes is zero or negative, the caller
            // gets the newly constructed result unchanged.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                // The overload takes the base URL and token explicitly. Wait blocks the calling
                // thread, and a faulted task makes Wait throw an AggregateException that nothing
                // here catches, so it reaches the caller.
                Task<JalnoRoDoTaskResult> t = GetHubProgress(curConnection.BaseUrl, curConnection.ApiToken, param);
                t.Wait();
                rst = t.Result;
                // Only a Timeout code is retried. Every other code, including errors, ends the
                // loop after SetUrlOk.
                if (rst.ErrorCode == (int)EErrorCode.Timeout)
                {
                    curConnection.SetUrlFail();
                    continue;
                }
                else
                {
                    curConnection.SetUrlOk();
                    // Both branches break. The TokenInvalid branch also clears the stored token so
                    // that later calls send an empty key. No queue record is made by this method.
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                        break;
                    }
                    break;
                }
            }
            return rst;
        }
        /// <summary>
        /// 瓦片复位
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public EErrorCode DoModuleReset(JalnoRoTileResetParam param)
        {
            // The code starts as Failed, which is what is returned if the loop never runs.
            EErrorCode rst = EErrorCode.Failed;
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst = EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                // Each attempt blocks on the DoTileReset overload. Exceptions from it propagate
                // out of Wait, because there is no try block here.
                Task<EErrorCode> t = DoTileReset(curConnection.BaseUrl, curConnection.ApiToken, param);
                t.Wait();
                rst = t.Result;
                // Timeout marks the URL failed and retries. Any other code marks it ok and ends
                // the loop, clearing the token first when the code is TokenInvalid.
                if (rst == EErrorCode.Timeout)
                {
                    curConnection.SetUrlFail();
                    continue;
                }
                else
                {
                    curConnection.SetUrlOk();
                    if (rst == EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                        break;
                    }
                    break;
                }
            }
            // The queued request name is DO_TIME_RESET as written, and the final code is stored as
            // its integer value.
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_TIME_RESET.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 风机升级
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fanList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoFanUpgrade(string filePath,List<CzFanPos> fanList, out long taskId, out int progress)
        {
            EErrorCode rst = EErrorCode.Failed;
            // The out values are zeroed first, so the no-sign return and a loop that never runs
            // both hand back zero task id and zero progress.
            taskId = 0;
            progress = 0;
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst = EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                // The synchronous overload rewrites taskId and progress on every attempt, so the
                // caller sees the values from the last attempt only.
                rst = DoFanUpgrade(curConnection.BaseUrl, curConnection.ApiToken, filePath,fanList, out taskId, out progress);
                // The same rule as the other blocking wrappers applies: only Timeout is retried,
                // and every other code ends the loop after SetUrlOk.
                if (rst == EErrorCode.Timeout)
                {
                    curConnection.SetUrlFail();
                    continue;
                }
                else
                {
                    curConnection.SetUrlOk();
                    if (rst == EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                        break;
                    }
                    break;
                }
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_GET_FAN_CONFIGS.ToString(),
                    ReturnCode = (int)rst,
                };
                if (rst == EErrorCode.Success)
                {
                    // On success the queued progress is raised to at least Executing. A progress
                    // below Executing's value is replaced by it, and a higher one is kept as
                    // reported.
                    record.Progress = progress < (int)ETaskProgress.Executing ? (int)ETaskProgress.Executing : progress;
                }
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 风机克隆
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoFanClone(JalnoRoFanCloneParam param)
        {
            // Uses the same awaited attempt loop as the status queries, posting a
            // JalnoRoFanCloneParam with the DO_FANS_CLONE command and the longOT timeout.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.DO_FANS_CLONE), curConnection.ApiToken);
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoFanCloneParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    CzGetTaskProgressResponseData responseValue;
                    // A successful parse stores the progress data returned for the clone task in
                    // ReturnData.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        // The token is cleared, and the break at the bottom of the loop then ends
                        // the attempts.
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<DoFanClone>", ex);
                    continue;
                }
                break;
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_FANS_CLONE.ToString(),
                    ReturnCode = rst.ErrorCode,
                };
                // As with the progress query, only a successful clone marks the queued record as
                // Executing.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    record.Progress = (int)ETaskProgress.Executing;
                }
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 获取任务进度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public JalnoRoDoTaskResult GetFanProgress(JalnoRoGetProgressParam param)
        {
            // Unlike the hub progress wrapper, this one presets Failed, so a loop that never runs
            // returns Failed.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                // Blocks on the URL-and-token overload. Each attempt replaces rst completely, so
                // the last attempt's result is the one returned.
                Task<JalnoRoDoTaskResult> t = GetFanProgress(curConnection.BaseUrl, curConnection.ApiToken, param);
                t.Wait();
                rst = t.Result;
                if (rst.ErrorCode == (int)EErrorCode.Timeout)
                {
                    curConnection.SetUrlFail();
                    continue;
                }
                else
                {
                    curConnection.SetUrlOk();
                    // TokenInvalid clears the token before the shared break, so the next call
                    // sends an empty key. Like the hub progress wrapper, this queues no record.
                    if (rst.ErrorCode == (int) EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                        break;
                    }
                    break;
                }
            }
            return rst;
        }
        /// <summary>
        /// 获取风机配置
        /// </summary>
        /// <param name="sign">选择标牌,当本参数为Null时,用当前标牌</param>
        /// <returns></returns>
        public async Task<JalnoRoGetFanConfigResult> GetFanConfig(JalnoRoSign sign = null)
        {
            // ErrorCode is not preset here, so a loop that never runs returns the constructor's
            // default code with an empty config.
            JalnoRoGetFanConfigResult rst = new JalnoRoGetFanConfigResult();
            rst.ReturnData = new JalnoRoFanConfig();
            // A caller-supplied sign takes precedence. The current sign is used only when the
            // argument is null, and NotFoundSign is returned only when both are null.
            if(sign==null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            // The retry and token state used and changed are those of the chosen sign's
            // connection, which need not be the current sign's.
            CzConnectInfo curConnection = sign.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    // This uses the advance path instead of maintenance, and a GET with a null
                    // body and no longOT argument.
                    string url = string.Format("{0}/api/advance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.DO_GET_FAN_CONFIGS), curConnection.ApiToken);
                    CzHttpResponseResult result = await HttpOperation.Instance.GetAsync<JalnoRoStrResult>(url, null, string.Empty).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    JalnoRoFanConfig responseValue;
                    // The reply is parsed into a JalnoRoFanConfig, which replaces the empty config
                    // only on Success.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<GetFanConfig>", ex);
                    continue;
                }
                break;
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_GET_FAN_CONFIGS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 设置风机参数
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetFanConfigResult> SetFanConfig(JalnoRoFanConfig param)
        {
            // The settings call follows the same loop as the fan config read but posts the new
            // settings. Since it always targets the current sign, it has no sign parameter.
            JalnoRoGetFanConfigResult rst = new JalnoRoGetFanConfigResult();
            rst.ErrorCode = (int)EErrorCode.Failed;
            rst.ReturnData = new JalnoRoFanConfig();
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst.ErrorCode = (int)EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    string url = string.Format("{0}/api/advance?cmd={1}&key={2}", curConnection.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.DO_SET_FAN_CONFIGS), curConnection.ApiToken);
                    // The whole JalnoRoFanConfig is posted with the longOT timeout.
                    CzHttpResponseResult result = await HttpOperation.Instance.PostAsync<JalnoRoFanConfig>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (result.Success == false)
                    {
                        curConnection.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.Timeout;
                        continue;
                    }
                    curConnection.SetUrlOk();
                    JalnoRoFanConfig responseValue;
                    // On success, ReturnData holds the config as parsed from the reply, not the
                    // one the caller passed in.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out responseValue);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = responseValue;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.TokenInvalid)
                    {
                        curConnection.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<SetFanConfig>", ex);
                    continue;
                }
                break;
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_SET_FAN_CONFIGS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 软件升级
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="ctk"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoSystemUpgrade(string filePath, CancellationToken ctk, EventHandler<HttpProgressEventArgs> cb)
        {
            // The code starts as Failed, which is returned if TryTimes is zero or negative.
            EErrorCode rst = EErrorCode.Failed;
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                rst = EErrorCode.NotFoundSign;
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                // The overload receives the cancellation token and the progress callback
                // unchanged. There is no try block, so any exception from it leaves this method
                // and skips the queue record.
                CzMainboadResetResult t = await DoSystemUpgrade(curConnection.BaseUrl, curConnection.ApiToken, filePath, ctk, cb);
                rst = t.RtnCode;
                // Timeout is the only code that touches URL state here and the only one that
                // causes another attempt.
                if (rst == EErrorCode.Timeout)
                {
                    curConnection.SetUrlFail();
                    continue;
                }
                else if (rst == EErrorCode.Success)
                {
                    // A successful upgrade replaces the stored token with the one returned, and
                    // every later request is built with it.
                    curConnection.ApiToken = t.Token;
                    break;
                }
                else
                {
                    // Every other code ends the loop without retrying and without changing the
                    // token.
                    break;
                }
            }
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_SYSTEM_UPGRADE.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }
        /// <summary>
        /// 软件复位
        /// </summary>
        /// <returns></returns>
        public EErrorCode DoSystemReset()
        {
            // Failed is also the code returned when there is no current sign. That early return
            // queues no record.
            EErrorCode rst = EErrorCode.Failed;
            JalnoRoSign item = MagerScreenManage.Instance.GetCurrentSign();
            if (item == null)
            {
                return rst;
            }

            CzConnectInfo curConnection = item.GetScreenConnection();
            int tryTimes = curConnection.TryTimes;

            for (int retry = 0; retry < tryTimes; retry++)
            {
                try
                {
                    // Wait sits inside the try block, so a faulted reset task is caught by the
                    // handlers below and retried.
                    Task<CzMainboadResetResult> t = DoSystemReset(curConnection.BaseUrl, curConnection.ApiToken);
                    t.Wait();
                    CzMainboadResetResult result = t.Result;
                    rst = result.RtnCode;
                    // Timeout marks the URL failed and tries again. Any other code marks it ok
                    // before the token check.
                    if (rst == EErrorCode.Timeout)
                    {
                        curConnection.SetUrlFail();
                        continue;
                    }
                    else
                    {
                        curConnection.SetUrlOk();
                    }
                    if (rst==EErrorCode.Success)
                    {
                        // Only a successful reset replaces the stored token, using the one carried
                        // in the reset result.
                        curConnection.ApiToken = result.Token;
                    }                    
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.AuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.Exception;
                    LogHelper.Error("<DoSystemReset>", ex);
                    continue;
                }
                // Any code other than Timeout that comes back without an exception ends the loop,
                // including error codes.
                break;
            }
            // The queued record stores the final enum code as an integer under the DO_SYSTEM_RESET
            // request name.
            if (curConnection.RequestMode == 3)
            {
                var record = new CzRamsRequestParam()
                {
                    AppointId = curConnection.AppointId,
                    RequestCmd = EMagerRequest.DO_SYSTEM_RESET.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(record);
            }
            return rst;
        }

    }
}
