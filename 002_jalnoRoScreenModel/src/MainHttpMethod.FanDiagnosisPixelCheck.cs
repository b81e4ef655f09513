/*
 * Sends fan, diagnosis and dead-pixel test commands to a connected screen over HTTP and wraps each
 * reply in a result carrying an EErrorCode value. Each method resolves the connection from
 * MagerScreenManage.Instance (GetHasFans can also be handed a sign), builds a URL from the
 * connection's BaseUrl, a command string and its ApiToken, and counts attempts against
 * conn.TryTimes. Replies go through ParseReposoneContent except in DoPixelCheck, and a
 * token-invalid reply clears ApiToken on the shared connection object. In UDP_HTTP mode every
 * method but GetPixelCheckProgress pushes a CzRamsRequestParam with its command and final code
 * onto RemoteRequestQue. The first GetFanInfoList overload pages through all fans, reporting row
 * counts through a callback and percent progress through that queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// http method class
    /// </summary>
    public partial class MainHttpMethod
    {
        /// <summary>
        /// query fan result
        /// </summary>
        /// <param name="cb">query cancel callback</param>
        /// <param name="token">query cancel token</param>
        /// <returns></returns>
        public async Task<JalnoRoGetFanInfoResult> GetFanInfoList(QueryComponentStatus cb, CancellationToken? token = null)
        {
            #region param init

            // Pages through the fan list until a page comes back empty, the collected count
            // reaches TotalNum, or page 9999 has been read; e.g. TotalNum 120 takes pages 1 to 3
            // with 50, 50 and 20 rows. The assembled list is attached only on success; a failing
            // page returns at once with its code and no InfoList, so rows gathered earlier are
            // dropped.
            var rst = new JalnoRoGetFanInfoResult();
            // ConfirmError is the starting code, so it is what the caller sees if TryTimes is zero
            // and no attempt runs.
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            rst.ReturnData = new GetFanInfoResponseData();
            // A null sign means no screen is connected; the method returns LoseConnection without
            // sending anything or writing to RemoteRequestQue.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }

            // conn is shared connection state: BaseUrl, ApiToken, TryTimes, RequestMode and
            // AppointId are read from it, and ApiToken is cleared on it when the screen reports
            // the token invalid.
            CzConnectInfo conn = sign.GetScreenConnection();
            JalnoRoQueryPageListParam param = new JalnoRoQueryPageListParam();
            // Page size is fixed at 50 and PageNo advances by one after every successful page, so
            // the 10000 guard in the loop condition caps the fetch at 9999 pages, or 499,950 rows.
            param.RowNums = 50;
            param.PageNo = 1;

            List<CzFanBody> fanList = new List<CzFanBody>();
            // fetchRows is the running count of received rows; it feeds both the callback and the
            // percent progress, and progress keeps its last value when a page adds nothing.
            int fetchRows = 0;
            int progress = 0;
            bool stopFetch = false;
            // tryTimes bounds the attempts for one page, not for the whole fetch; the inner
            // counter restarts on every page.
            int tryTimes = conn.TryTimes;

            #endregion

            //分页获取风机信息
            do
            {
                // Retry loop for a single page: only a thrown exception leads to another attempt,
                // since every other outcome, a failed transport included, ends with break.
                for (int i = 0; i < tryTimes; i++)
                {
                    try
                    {
                        // cb gets the running row count before every attempt; because of
                        // ConfigureAwait(false) below, calls after the first awaited request may
                        // arrive on a thread-pool thread, so UI handlers need to marshal.
                        cb?.Invoke(fetchRows);
                        // Cancellation is checked only between attempts; the token is never passed
                        // to PostAsync, so a request already in flight runs to completion.
                        if (token != null && token.GetValueOrDefault().IsCancellationRequested)
                        {
                            // Leaving the retry loop with ConfirmError makes the check after it
                            // return at once, so a cancelled fetch comes back without InfoList.
                            rst.ErrorCode = (int)EErrorCode.ConfirmError;
                            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
                            {
                                // In UDP_HTTP mode the cancellation is reported to the remote
                                // queue with ConfirmError as its return code.
                                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                                {
                                    AppointId = conn.AppointId,
                                    RequestCmd = EMagerRequest.GET_FAN_INFO.ToString(),
                                    ReturnCode = (int)rst.ErrorCode
                                };
                                RemoteRequestQue.Enqueue(ramsParam);
                            }
                            break;
                        }

                        //发送请求
                        string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_FAN_INFO), conn.ApiToken);
                        // param, with the current PageNo and RowNums, is handed to PostAsync while
                        // the command string and ApiToken ride in the query string.
                        var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                        // Unlike the other methods in this class, a transport failure here neither
                        // calls SetUrlFail nor retries; it ends the page with ConfirmError, which
                        // then stops the whole fetch.
                        if (!t.Success)
                        {
                            rst.ErrorCode = (int)EErrorCode.ConfirmError;
                            break;
                        }
                        GetFanInfoResponseData result = null;
                        // ParseReposoneContent yields the code for the reply and, on success, the
                        // typed payload through result.
                        rst.ErrorCode = ParseReposoneContent<GetFanInfoResponseData>(t.ReturnData, out result);
                        if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                        {
                            // TotalNum is copied from every successful page, so the returned value
                            // is the one from the last page read.
                            rst.ReturnData.TotalNum = result.TotalNum;
                            // A missing list leaves stopFetch false and the code at
                            // ConfirmSuccess, so the outer loop goes on to request the next page.
                            if (result == null || result.InfoList == null) break;

                            //获取结果
                            rst.ErrorCode = (int)EErrorCode.ConfirmSuccess;
                            if (result.InfoList.Count > 0)
                            {
                                fetchRows += result.InfoList.Count;
                                fanList.AddRange(result.InfoList);
                                // Percent of TotalNum fetched, computed in double and truncated by
                                // the cast: with TotalNum 120, 50 rows give 41, 100 rows give 83
                                // and 120 rows give 100.
                                progress = (int)(fetchRows * 100 / (result.TotalNum * 1.0));
                                // Stopping on the page that reaches TotalNum avoids one more
                                // request that would only return an empty page.
                                if (fanList.Count >= result.TotalNum)
                                    stopFetch = true;
                                break;
                            }
                            // An empty page also ends the fetch, which is how paging stops when
                            // the screen returns fewer rows than TotalNum announced.
                            stopFetch = true;
                        }
                        else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                        {
                            // Clearing the token on the shared connection means later requests
                            // send an empty key; this method gets no new token itself, and the
                            // break below ends the page with TokenInvalide.
                            conn.ApiToken = string.Empty;
                        }
                        break;
                    }
                    catch (JalnoRoAuthException)
                    {
                        // Exceptions do not break, so another attempt at the same page follows;
                        // after the last attempt the exception's code is what the page reports.
                        rst.ErrorCode = (int)EErrorCode.AuthError;
                    }
                    catch (Exception ex)
                    {
                        rst.ErrorCode = (int)EErrorCode.UnknowError;
                        LogHelper.Error($"<GetFanInfoList>", ex);
                    }
                }

                // One remote record is queued per page in UDP_HTTP mode, carrying that page's
                // final code.
                if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
                {
                    CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                    {
                        AppointId = conn.AppointId,
                        RequestCmd = EMagerRequest.GET_FAN_INFO.ToString(),
                        ReturnCode = (int)rst.ErrorCode
                    };
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        // Remote progress never drops below 5: an empty first page with progress 0
                        // is sent as 5, while 41 is sent as 41.
                        ramsParam.Progress = progress < 5 ? 5 : progress;
                    }
                    RemoteRequestQue.Enqueue(ramsParam);
                }
                // Any code other than ConfirmSuccess ends the method here, before PageNo advances.
                if (rst.ErrorCode != (int)EErrorCode.ConfirmSuccess)
                    return rst;

                param.PageNo += 1;
                // cb is called again after each successful page so the caller sees the new running
                // total.
                cb?.Invoke(fetchRows);
            } while (!stopFetch && param.PageNo < 10000);

            // fanList is attached only here, so every earlier return leaves InfoList unset.
            if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess) rst.ReturnData.InfoList = fanList;
            return rst;
        }

        /// <summary>
        /// query fan result
        /// </summary>
        /// <param name="param">query param</param>
        /// <returns></returns>
        public async Task<JalnoRoGetFanInfoResult> GetFanInfoList(JalnoRoQueryPageListParam param)
        {
            #region param init

            // Fetches a single page chosen by the caller's param, with no callback, cancellation
            // or progress; only InfoList is copied from the reply, so TotalNum is not filled in.
            var rst = new JalnoRoGetFanInfoResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            rst.ReturnData = new GetFanInfoResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }

            CzConnectInfo conn = sign.GetScreenConnection();
            // tryTimes is the total number of requests allowed, not extra attempts after the
            // first: a TryTimes of 3 permits three requests.
            int tryTimes = conn.TryTimes;

            #endregion

            //分页获取风机信息
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_FAN_INFO), conn.ApiToken);
                    var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                    // A failed transport marks the URL as failed on the connection and retries; if
                    // every attempt fails this way the code stays EventProcessTimeout.
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    // A transport success resets the connection's URL status before parsing, even
                    // when the reply then carries an error code.
                    conn.SetUrlOk();
                    GetFanInfoResponseData result = null;
                    rst.ErrorCode = ParseReposoneContent<GetFanInfoResponseData>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        rst.ReturnData.InfoList = result.InfoList;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    // Any other parsed code, TokenInvalide included, ends the attempts without
                    // retrying, because a reply did arrive.
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    // Auth and other exceptions fall through to the next attempt; the code from
                    // the last one is returned.
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetFanInfoList>", ex);
                }
            }

            // Only the final code is reported to RemoteRequestQue, once per call and without
            // progress.
            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.GET_FAN_INFO.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }

        /// <summary>
        /// query is have connect fans
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoHasFanResult> GetHasFans(JalnoRoSign sign = null)
        {
            #region param init

            // Asks the screen with a GET on the advance endpoint whether fans are enabled; when
            // Enable is 1 it also stores the reported port fan layout on the sign's screen info.
            var rst = new JalnoRoHasFanResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            rst.ReturnData = new HasFanInfoResponse();
            // A caller-supplied sign is used as given, so this can query a screen other than the
            // current one; only null falls back to the current sign.
            if (sign == null) sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }

            CzConnectInfo conn = sign.GetScreenConnection();

            #endregion

            int tryTimes = conn.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/advance?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.HASFAN), conn.ApiToken);
                    // No request data is sent; the reply's ReturnData is parsed below as
                    // JalnoRoFanConfig.
                    var t = await HttpOperation.Instance.GetAsync<JalnoRoStrResult>(url, null, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    JalnoRoFanConfig config = null;
                    rst.ErrorCode = ParseReposoneContent<JalnoRoFanConfig>(t.ReturnData, out config);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        // FanEnble is true only for an Enable value of exactly 1; any other value,
                        // such as 0 or 2, reports fans as disabled and leaves the stored fan list
                        // untouched.
                        rst.ReturnData.FanEnble = config.Enable == 1;
                        if (config.Enable == 1)
                        {
                            // SetFanList writes to shared screen state, so code reading the screen
                            // info sees the new port fans only after a successful call that found
                            // fans enabled.
                            sign.GetScreenInfo().SetFanList(config.PortFans);
                            break;
                        }
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetFanInfoList>", ex);
                }
            }

            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.HASFAN.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }

        /// <summary>
        /// get query diagnosis 
        /// </summary>
        /// <param name="param">diagnosis param</param>
        /// <returns></returns>
        public async Task<JalnoRoGetDiagnosisReportListResult> GetDiagnosisReportList(JalnoRoGetDiagnosisListParam param)
        {
            #region param init

            // Posts the caller's list query for the diagnosis table and returns the parsed
            // payload; ReturnData is assigned only when a reply parses successfully.
            var rst = new JalnoRoGetDiagnosisReportListResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;

            #endregion

            // Same retry rule as the single-page queries: transport failures and exceptions lead
            // to another attempt, and any parsed reply ends the loop.
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_DIAG_TABLE), conn.ApiToken);
                    var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzGetDiagnosisReportListResponseData result = null;
                    rst.ErrorCode = ParseReposoneContent<CzGetDiagnosisReportListResponseData>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        // The parsed payload becomes ReturnData as a whole, with nothing merged
                        // from earlier attempts.
                        rst.ReturnData = result;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetDiagnosisReportList>", ex);
                }
            }

            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.GET_DIAG_TABLE.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }

        /// <summary>
        /// get query diagnosis 
        /// </summary>
        /// <param name="param">diagnosis param</param>
        /// <returns></returns>
        public async Task<JalnoRoGetDiagnosisReportResult> GetDiagnosisReport(JalnoRoGetSystemDiagnosisParam param)
        {
            #region param init

            // Requests one diagnosis report for the given param and returns it as
            // CzCheckReportInfo; as with the report list, ReturnData is set only on success.
            var rst = new JalnoRoGetDiagnosisReportResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            // retryTimes counts every request, the first included, so TryTimes of 1 means a single
            // attempt with no retry.
            int retryTimes = conn.TryTimes;

            #endregion

            for (int i = 0; i < retryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_DIAGNOSIS), conn.ApiToken);
                    var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzCheckReportInfo result = null;
                    rst.ErrorCode = ParseReposoneContent<CzCheckReportInfo>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        rst.ReturnData = result;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetDiagnosisReportList>", ex);
                }
            }

            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.GET_DIAGNOSIS.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }

        /// <summary>
        /// do pixel check
        /// </summary>
        /// <returns></returns>
        public async Task<EErrorCode> DoPixelCheck()
        {
            // Starts the dead-pixel test and returns a bare EErrorCode rather than a result
            // object; ret is overwritten by the outcome of each attempt.
            EErrorCode ret = EErrorCode.ConfirmSuccess;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret = EErrorCode.LoseConnection;
                return ret;
            }

            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = $"{conn.BaseUrl}/api/status?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.START_DEAD_PIXE_TEST)}&key={conn.ApiToken}";
                    // The start command is posted with a null body and with longOT passed to
                    // PostAsync as its extra argument.
                    var t = await HttpOperation.Instance.PostAsync<JalnoRoResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        ret = EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    // This reply is deserialized directly as JalnoRoStrResult instead of going
                    // through ParseReposoneContent, so the mapping is done here: null gives
                    // JsonInvalide, ConfirmSuccess passes through, 255 becomes TokenInvalide and
                    // any other code ConfirmError.
                    var rst = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(t.ReturnData);
                    if (rst == null)
                    {
                        ret = EErrorCode.JsonInvalide;
                        break;
                    }
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        ret = EErrorCode.ConfirmSuccess;
                        break;
                    }
                    else if (rst.ErrorCode == 255)
                    {
                        // A 255 reply clears the shared token, as the TokenInvalide branches
                        // elsewhere in this class do, and ends the attempts.
                        ret = EErrorCode.TokenInvalide;
                        conn.ApiToken = string.Empty;
                        break;
                    }
                    else
                    {
                        // Any other code is reduced to ConfirmError, so the screen's own value is
                        // not returned to the caller.
                        ret = EErrorCode.ConfirmError;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    ret = EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    ret = EErrorCode.UnknowError;
                    LogHelper.Error($"<DoPixelCheck>", ex);
                }
            }

            //返回remote 输出
            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.START_DEAD_PIXE_TEST.ToString(),
                    ReturnCode = (int)ret,
                };
                // A successful start is queued remotely with Progress 5, the same floor the paged
                // fan fetch sends.
                if (ret == EErrorCode.ConfirmSuccess) ramsParam.Progress = 5;
                RemoteRequestQue.Enqueue(ramsParam);
            }

            return ret;
        }

        /// <summary>
        /// get pixel check process
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoPixelCheckProcessResult> GetPixelCheckProgress()
        {
            #region param init

            // Polls the pixel test state with a GET and returns the parsed progress data; it
            // queues nothing on RemoteRequestQue, even in UDP_HTTP mode.
            var rst = new JalnoRoPixelCheckProcessResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            // ReturnData is created up front so callers get an object even when no reply parses; a
            // successful reply replaces it.
            rst.ReturnData = new CzGetPixelCheckProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;

            #endregion

            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.MUR_PIXEL_TEST), conn.ApiToken);
                    var t = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, null, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzGetPixelCheckProgressResponseData result = null;
                    rst.ErrorCode = ParseReposoneContent<CzGetPixelCheckProgressResponseData>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        rst.ReturnData = result;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetPixelCheckProgress>", ex);
                }
            }
            // The code from the last attempt is returned; EventProcessTimeout means that attempt
            // failed at the transport level.
            return rst;
        }

        /// <summary>
        /// get pixel table error
        /// </summary>
        /// <param name="param">page query param</param>
        /// <returns></returns>
        public async Task<JalnoRoPixelCheckErrorResult> GetPixelCheckErrorTable(JalnoRoQueryPageListParam param)
        {
            #region param init

            // Fetches one page of the pixel-check error table, with PageNo and RowNums in param
            // choosing the page as in the fan list query.
            var rst = new JalnoRoPixelCheckErrorResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            rst.ReturnData = new CzGetPixelCheckErrorResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;

            #endregion

            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_PIXEL_TABLE), conn.ApiToken);
                    var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.EventProcessTimeout;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzGetPixelCheckErrorResponseData result = null;
                    rst.ErrorCode = ParseReposoneContent<CzGetPixelCheckErrorResponseData>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        // A successful reply replaces the pre-created ReturnData entirely, so
                        // every field comes from the screen's payload.
                        rst.ReturnData = result;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetPixelCheckErrorTable>", ex);
                }
            }

            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.GET_PIXEL_TABLE.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }

        /// <summary>
        /// get pixel table error
        /// </summary>
        /// <param name="param">page query param</param>
        /// <returns></returns>
        public async Task<JalnoRoPixelCheckModuleErrorResult> GetPixelCheckModuleErrorTable(JalnoRoQueryPageListParam param)
        {
            #region param init

            // The same page query as the error table, but for the per-module table and its own
            // response type.
            var rst = new JalnoRoPixelCheckModuleErrorResult();
            rst.ErrorCode = (int)EErrorCode.ConfirmError;
            rst.ReturnData = new CzGetPixelCheckModuleErrorResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.LoseConnection;
                return rst;
            }
            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;

            #endregion

            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    //发送请求
                    string url = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.GET_PIXEL_MODULE_TABLE), conn.ApiToken);
                    var t = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                    if (!t.Success)
                    {
                        conn.SetUrlFail();
                        // A transport failure is recorded as ConfirmError here rather than
                        // EventProcessTimeout, so when every attempt fails the caller receives the
                        // same code as for a rejected request.
                        rst.ErrorCode = (int)EErrorCode.ConfirmError;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzGetPixelCheckModuleErrorResponseData result = null;
                    rst.ErrorCode = ParseReposoneContent<CzGetPixelCheckModuleErrorResponseData>(t.ReturnData, out result);
                    if (rst.ErrorCode == (int)EErrorCode.ConfirmSuccess)
                    {
                        rst.ReturnData = result;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.TokenInvalide)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknowError;
                    LogHelper.Error($"<GetPixelCheckModuleErrorTable>", ex);
                }
            }

            if (conn.RequestMode == (int)ERequestType.UDP_HTTP)
            {
                CzRamsRequestParam ramsParam = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.GET_PIXEL_MODULE_TABLE.ToString(),
                    ReturnCode = (int)rst.ErrorCode
                };
                // Reported remotely under GET_PIXEL_MODULE_TABLE with the final code once the
                // attempts are over.
                RemoteRequestQue.Enqueue(ramsParam);
            }
            return rst;
        }
    }
}
