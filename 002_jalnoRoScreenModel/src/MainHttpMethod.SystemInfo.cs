/*
 * Reads layout settings, machine status, base info, system info, and hub and module lists from the
 * screen controller tied to a JalnoRoSign, and returns each as a result object whose ErrorCode
 * carries the outcome. Each method gets the sign's screen connection and builds a URL from its
 * BaseUrl, a command string from EnumConvertHelper and its ApiToken. It then sends the request
 * through HttpOperation, usually retrying up to conn.TryTimes times on transport failures and
 * exceptions. Transport success or failure is recorded on the connection through SetUrlOk or
 * SetUrlFail, and response bodies are turned into typed data by ParseReposoneContent. When the
 * connection's RequestMode is 3, most methods enqueue a CzRamsRequestParam on RemoteRequestQue
 * with the command name and final code, and the paging list methods enqueue one per page.
 */
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        /// <summary>
        /// 保存当前LayoutSetting
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetLayoutSettingResult> SaveCurrentLayoutSetting()
        {
            // ErrorCode starts at 3, so any path that leaves the loop without setting a code
            // returns 3.
            var rst = new JalnoRoGetLayoutSettingResult();
            rst.ErrorCode = 3;
            // This method always uses the current sign from MagerScreenManage and returns code 10
            // when there is none.
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            // The loop runs a single pass, so the continue in the 255 branch ends it and returns
            // code 13 with the token already cleared.
            for (var i = 0; i < 1; i++)
            {
                try
                {
                    var conn = sign.GetScreenConnection();
                    var requestUrl = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_SET_LAYOUT_SETTING), conn.ApiToken);
                    // Sent as a POST with no body, and the command and key travel in the query
                    // string.
                    var tmpResult = await HttpOperation.Instance.PostAsync<JalnoRoResult>(requestUrl).ConfigureAwait(false);
                    // A transport failure returns 3 at once, without calling SetUrlFail or
                    // retrying as the other methods do.
                    if (!tmpResult.Success)
                    {
                        rst.ErrorCode = 3;
                        return rst;
                    }
                    // The reply is decoded in two stages: the outer JalnoRoStrResult carries a
                    // device error code and a ReturnData string, which is itself decoded into
                    // CzScreenLayoutInfo below.
                    var ret = tmpResult.ReturnData.DeserializeToObject<JalnoRoStrResult>();
                    if (ret == null)
                    {
                        // Code 5 means the outer envelope could not be decoded into a
                        // JalnoRoStrResult.
                        rst.ErrorCode = 5;
                        return rst;
                    }
                    if (ret.ErrorCode == 0)
                    {
                        var layOutSetting = ret.ReturnData.DeserializeToObject<CzScreenLayoutInfo>();
                        // If the inner layout JSON decodes to null, ReturnData stays unset but
                        // ErrorCode is still 0, so callers must check ReturnData as well as the
                        // code.
                        if (layOutSetting != null)
                        {
                            rst.ReturnData = layOutSetting;
                            rst.ReturnData.MagerVersion = layOutSetting.MagerVersion;
                        }
                        rst.ErrorCode = 0;
                        break;
                    }
                    // A device code of 255 is mapped to 13 and the stored ApiToken is emptied,
                    // which matches how the other methods react to a parse result of 13.
                    if (ret.ErrorCode == 255)
                    {
                        rst.ErrorCode = 13;
                        conn.ApiToken = string.Empty;
                        continue;
                    }
                    // Any other nonzero device code is reported as the generic code 3.
                    rst.ErrorCode = 3;
                    break;//error
                }
                catch (JalnoRoAuthException)
                {
                    // An authentication exception ends the call with code 12 and is not retried
                    // here.
                    rst.ErrorCode = 12;
                    break;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetBrightnessData>", ex);
                    break;
                }
            }
            return rst;
        }

        /// <summary>
        /// 获取机器当前状态
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetSystemStatusResult> GetSystemStatus(JalnoRoSign sign)
        {
            var rst = new JalnoRoGetSystemStatusResult();
            rst.ErrorCode = 3;
            // Unlike the optional-sign methods below, sign is used directly, so the caller must
            // pass a non-null sign.
            var conn = sign.GetScreenConnection();
            // TryTimes caps the attempts: with TryTimes 3, two transport failures and then a
            // success end with code 0, while three failures end with 7. With TryTimes 0 the loop
            // never runs and 3 is returned.
            var tryTimes = conn.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_SYSTEM_STATUS), conn.ApiToken);
                    // longOT is a member of this class passed through to HttpOperation.
                    // GetSystemInfo is the one method here that omits it.
                    var tmpResult = await HttpOperation.Instance.GetAsync<JalnoRoResult>(requestUrl, longOT: longOT).ConfigureAwait(false);
                    if (!tmpResult.Success)
                    {
                        // SetUrlFail is called on every failed attempt before retrying, so the
                        // connection sees each failure.
                        conn.SetUrlFail();
                        rst.ErrorCode = 7;
                        continue;
                    }
                    conn.SetUrlOk();
                    // ParseReposoneContent returns the code and fills data through the out
                    // parameter. data is used only when the code is 0.
                    rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetSystemStatusReponseData data);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    // Code 13 from the parser clears the stored token, so later requests on this
                    // connection are built with an empty key.
                    if (rst.ErrorCode == 13)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    // Any nonzero parse code ends the loop at once. Only transport failures and
                    // exceptions lead to another attempt.
                    break;

                }
                catch (JalnoRoAuthException)
                {
                    // Here authentication exceptions are retried, and the last attempt's code
                    // stays in rst when the retries run out.
                    rst.ErrorCode = 12;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetSystemStatus>", ex);
                    continue;
                }
            }
            // In request mode 3 the final code is reported on RemoteRequestQue after the retries,
            // whether the call succeeded or failed. The early return for a missing sign in the
            // methods below skips this report.
            if (conn.RequestMode == 3)
            {
                var paramData = new CzRamsRequestParam
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.ACT_SYSTEM_STATUS.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(paramData);
            }
            return rst;
        }

        /// <summary>
        /// 获取机器的基本信息
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetSystemBaseInfoResult> GetSystemBasicInfo(JalnoRoSign sign = null)
        {
            var rst = new JalnoRoGetSystemBaseInfoResult();
            rst.ErrorCode = 3;
            // When sign is omitted, the current sign from MagerScreenManage is used. If that is
            // also null, code 10 is returned before any request is made.
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // Same status endpoint as GetSystemStatus, only the command string differs, so
                    // the device picks the payload from cmd.
                    var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_GET_BASE_INFO), conn.ApiToken);
                    var tmpResult = await HttpOperation.Instance.GetAsync<JalnoRoResult>(requestUrl, longOT: longOT).ConfigureAwait(false);
                    if (!tmpResult.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = 7;
                        continue;
                    }
                    conn.SetUrlOk();
                    // The parsed data goes into a GetSystemBaseInfoResponseData object, and the
                    // retry and token handling below follow GetSystemStatus.
                    rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetSystemBaseInfoResponseData data);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    if (rst.ErrorCode == 13)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;

                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = 12;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetSystemBasicInfo>", ex);
                    continue;
                }
            }
            if (conn.RequestMode == 3)
            {
                var paramData = new CzRamsRequestParam
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.ACT_GET_BASE_INFO.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(paramData);
            }
            return rst;
        }

        /// <summary>
        /// 获取机器的系统信息
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetSystemInfoResult> GetSystemInfo(JalnoRoSign sign = null)
        {
            var rst = new JalnoRoGetSystemInfoResult();
            rst.ErrorCode = 3;
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_SYSTEM_INFO), conn.ApiToken);
                    // No longOT argument here, so HttpOperation's default for that parameter
                    // applies.
                    var tmpResult = await HttpOperation.Instance.GetAsync<JalnoRoResult>(requestUrl).ConfigureAwait(false);
                    if (!tmpResult.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = 7;
                        continue;
                    }
                    conn.SetUrlOk();
                    rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetSystemInfoResponseData data);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    if (rst.ErrorCode == 13)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;

                }
                catch (JalnoRoAuthException)
                {
                    // Unlike GetSystemStatus and GetSystemBasicInfo, an authentication exception
                    // or any other exception stops the loop here instead of trying again.
                    rst.ErrorCode = 12;
                    break;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetSystemInfo>", ex);
                    break;
                }
            }
            if (conn.RequestMode == 3)
            {
                var paramData = new CzRamsRequestParam
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.ACT_SYSTEM_INFO.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(paramData);
            }
            return rst;
        }

        /// <summary>
        /// 获取hub列表
        /// </summary>
        /// <param name="cb"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetHubInfoResult> GetHubInfoList(QueryComponentStatus cb, CancellationToken? token = null)
        {
            var rst = new JalnoRoGetHubInfoResult();
            rst.ErrorCode = 3;
            // ReturnData is created up front, so even failed results carry a non-null object, with
            // TotalNum set once any page has parsed.
            rst.ReturnData = new GetHubInfoResponseData();
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            // Pages of 80 rows are requested, starting from page 1, and the same parameter object
            // is reused with PageNo advanced after each page.
            var paramData = new JalnoRoQueryPageListParam();
            paramData.RowNums = 80;
            paramData.PageNo = 1;
            var hubList = new System.Collections.Generic.List<CzHubBody>();
            var fetchRows = 0;
            // progress is a whole-number percentage of TotalNum. It is sent only in the
            // request-mode-3 reports.
            int progress = 0;
            bool stopFetch = false;
            do
            {
                // The callback receives the running row count before each page is requested.
                cb?.Invoke(fetchRows);
                // A null token means the walk is never cancelled. Cancellation is checked only
                // between pages, so a request already in progress always completes.
                if (token?.IsCancellationRequested ?? false)
                {
                    // On cancellation the code is set back to 3, so the collected rows are not
                    // attached below and the caller gets code 3.
                    rst.ErrorCode = 3;
                    if (conn.RequestMode == 3)
                    {
                        var paramData2 = new CzRamsRequestParam
                        {
                            AppointId = conn.AppointId,
                            RequestCmd = EMagerRequest.ACT_GET_HUB_INFO.ToString(),
                            ReturnCode = rst.ErrorCode
                        };
                        RemoteRequestQue.Enqueue(paramData2);
                    }
                    break;
                }
                for (var i = 0; i < tryTimes; i++)
                {
                    try
                    {
                        var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_GET_HUB_INFO), conn.ApiToken);
                        // The page parameters are posted as the request body, while command and
                        // key stay in the query string.
                        var tmpResult = await HttpOperation.Instance.PostAsync<JalnoRoQueryPageListParam>(requestUrl, paramData).ConfigureAwait(false);
                        if (!tmpResult.Success)
                        {
                            conn.SetUrlFail();
                            rst.ErrorCode = 7;
                            continue;
                        }
                        conn.SetUrlOk();
                        rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetHubInfoResponseData oneData);
                        if (rst.ErrorCode == 0)
                        {
                            // TotalNum is copied on every successful page, so the result holds the
                            // value from the latest page.
                            rst.ReturnData.TotalNum = oneData.TotalNum;
                            if (oneData == null || oneData.InfoList == null)
                            {
                                break;
                            }
                            rst.ErrorCode = 0;
                            if (oneData.InfoList.Count > 0)
                            {
                                fetchRows += oneData.InfoList.Count;
                                hubList.AddRange(oneData.InfoList);
                                // Example with TotalNum 200: pages of 80, 80 and 40 rows bring
                                // fetchRows to 80, 160 and 200, and progress to 40, 80 and 100.
                                // The division is done in double and then truncated.
                                progress = (int)(fetchRows * 100 / (oneData.TotalNum * 1d));
                                // While fewer rows than TotalNum are held, only the retry loop is
                                // left and the outer loop asks for the next page. Reaching
                                // TotalNum stops the walk.
                                if (hubList.Count < oneData.TotalNum)
                                {
                                    break;
                                }
                                stopFetch = true;
                                break;
                            }
                            // An empty page also ends the walk, which covers a TotalNum larger
                            // than the rows the device actually returns.
                            stopFetch = true;
                            break;
                        }
                        if (rst.ErrorCode == 13)
                        {
                            conn.ApiToken = string.Empty;
                        }
                        break;
                    }
                    catch (JalnoRoAuthException)
                    {
                        rst.ErrorCode = 12;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        rst.ErrorCode = 2;
                        LogHelper.Error("<GetHubInfoList>", ex);
                        continue;
                    }
                }
                if (conn.RequestMode == 3)
                {
                    var paramData2 = new CzRamsRequestParam
                    {
                        AppointId = conn.AppointId,
                        RequestCmd = EMagerRequest.ACT_GET_HUB_INFO.ToString(),
                        ReturnCode = rst.ErrorCode
                    };
                    if (rst.ErrorCode == 0)
                    {
                        // Progress in the report never goes below 5, so a page giving 2% is
                        // reported as 5. Failed pages are reported without a Progress value.
                        paramData2.Progress = progress < 5 ? 5 : progress;
                    }
                    RemoteRequestQue.Enqueue(paramData2);
                }
                // If any page still fails after its retries, the method returns at once and the
                // rows collected so far are not attached.
                if (rst.ErrorCode != 0)
                {
                    return rst;
                }
                paramData.PageNo++;
                cb?.Invoke(fetchRows);
            } while (!stopFetch && paramData.PageNo < 1000);
            if (rst.ErrorCode == 0)
            {
                // The collected list replaces InfoList only when the walk ends successfully.
                rst.ReturnData.InfoList = hubList;
            }
            return rst;
        }

        /// <summary>
        /// 获取所有的hub
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetHubInfoResult> GetHubInfoList(JalnoRoQueryPageListParam param)
        {
            var rst = new JalnoRoGetHubInfoResult();
            rst.ErrorCode = 3;
            rst.ReturnData = new GetHubInfoResponseData();
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_GET_HUB_INFO), conn.ApiToken);
                    // The caller's paging parameters are posted unchanged, so this overload
                    // returns exactly one page.
                    var tmpResult = await HttpOperation.Instance.PostAsync<JalnoRoQueryPageListParam>(requestUrl, param).ConfigureAwait(false);
                    if (!tmpResult.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = 7;
                        continue;
                    }
                    conn.SetUrlOk();
                    rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetHubInfoResponseData dataObj);
                    if (rst.ErrorCode == 0)
                    {
                        // Only InfoList is copied from the parsed page. TotalNum stays at its
                        // default in this overload.
                        rst.ReturnData.InfoList = dataObj.InfoList;
                        break;
                    }
                    if (rst.ErrorCode == 13)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = 12;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetHubInfoList>", ex);
                    continue;
                }
            }
            if (conn.RequestMode == 3)
            {
                var paramData = new CzRamsRequestParam
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.ACT_GET_HUB_INFO.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(paramData);
            }
            return rst;
        }

        /// <summary>
        /// 获取Module列表
        /// </summary>
        /// <param name="cb"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetModuleInfoResult> GetModuleInfoList(QueryComponentStatus cb, CancellationToken? token = null)
        {
            var rst = new JalnoRoGetModuleInfoResult();
            rst.ErrorCode = 3;
            rst.ReturnData = new GetModuleInfoResponseData();
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            var paramData = new JalnoRoQueryPageListParam();
            // Same paging walk as GetHubInfoList, but with 50 rows per page and the module
            // command.
            paramData.RowNums = 50;
            paramData.PageNo = 1;
            var moduleList = new System.Collections.Generic.List<CzModuleBody>();
            var fetchRows = 0;
            int progress = 0;
            bool stopFetch = false;
            do
            {
                cb?.Invoke(fetchRows);
                if (token?.IsCancellationRequested ?? false)
                {
                    rst.ErrorCode = 3;
                    if (conn.RequestMode == 3)
                    {
                        var paramData2 = new CzRamsRequestParam
                        {
                            AppointId = conn.AppointId,
                            RequestCmd = EMagerRequest.ACT_GET_MODULE_INFO.ToString(),
                            ReturnCode = rst.ErrorCode
                        };
                        RemoteRequestQue.Enqueue(paramData2);
                    }
                    break;
                }
                for (var i = 0; i < tryTimes; i++)
                {
                    try
                    {
                        var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_GET_MODULE_INFO), conn.ApiToken);
                        var tmpResult = await HttpOperation.Instance.PostAsync<JalnoRoQueryPageListParam>(requestUrl, paramData).ConfigureAwait(false);
                        if (!tmpResult.Success)
                        {
                            conn.SetUrlFail();
                            rst.ErrorCode = 7;
                            continue;
                        }
                        conn.SetUrlOk();
                        rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetModuleInfoResponseData oneData);
                        if (rst.ErrorCode == 0)
                        {
                            rst.ReturnData.TotalNum = oneData.TotalNum;
                            if (oneData == null || oneData.InfoList == null)
                            {
                                break;
                            }
                            rst.ErrorCode = 0;
                            if (oneData.InfoList.Count > 0)
                            {
                                fetchRows += oneData.InfoList.Count;
                                moduleList.AddRange(oneData.InfoList);
                                // Example with TotalNum 120: pages of 50, 50 and 20 give progress
                                // 41, 83 and 100. The walk stops once moduleList.Count reaches
                                // 120.
                                progress = (int)(fetchRows * 100 / (oneData.TotalNum * 1d));
                                if (moduleList.Count < oneData.TotalNum)
                                {
                                    break;
                                }
                                stopFetch = true;
                                break;
                            }
                            stopFetch = true;
                            break;
                        }
                        if (rst.ErrorCode == 13)
                        {
                            conn.ApiToken = string.Empty;
                        }
                        break;
                    }
                    catch (JalnoRoAuthException)
                    {
                        rst.ErrorCode = 12;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        rst.ErrorCode = 2;
                        LogHelper.Error("<GetTileInfoList>", ex);
                        continue;
                    }
                }
                if (conn.RequestMode == 3)
                {
                    var paramData2 = new CzRamsRequestParam
                    {
                        AppointId = conn.AppointId,
                        RequestCmd = EMagerRequest.ACT_GET_MODULE_INFO.ToString(),
                        ReturnCode = rst.ErrorCode
                    };
                    if (rst.ErrorCode == 0)
                    {
                        // The same 5% floor applies to module progress reports.
                        paramData2.Progress = progress < 5 ? 5 : progress;
                    }
                    RemoteRequestQue.Enqueue(paramData2);
                }
                if (rst.ErrorCode != 0)
                {
                    return rst;
                }
                paramData.PageNo++;
                cb?.Invoke(fetchRows);
            } while (!stopFetch && paramData.PageNo < 10000);
            if (rst.ErrorCode == 0)
            {
                // Cancellation or a failed page leaves InfoList unset. The callback's last count
                // can still be used to see how far the walk got.
                rst.ReturnData.InfoList = moduleList;
            }
            return rst;
        }

        /// <summary>
        /// 获取Module列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetModuleInfoResult> GetModuleInfoList(JalnoRoQueryPageListParam param)
        {
            var rst = new JalnoRoGetModuleInfoResult();
            rst.ErrorCode = 3;
            rst.ReturnData = new GetModuleInfoResponseData();
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = 10;
                return rst;
            }
            var conn = sign.GetScreenConnection();
            var tryTimes = conn.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    var requestUrl = string.Format("{0}/api/status?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ACT_GET_MODULE_INFO), conn.ApiToken);
                    // Single-page module query. Paging is the caller's job, and as in the hub
                    // overload only InfoList is copied into the result.
                    var tmpResult = await HttpOperation.Instance.PostAsync<JalnoRoQueryPageListParam>(requestUrl, param).ConfigureAwait(false);
                    if (!tmpResult.Success)
                    {
                        conn.SetUrlFail();
                        rst.ErrorCode = 7;
                        continue;
                    }
                    conn.SetUrlOk();
                    rst.ErrorCode = this.ParseReposoneContent(tmpResult.ReturnData, out GetModuleInfoResponseData dataObj);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData.InfoList = dataObj.InfoList;
                        break;
                    }
                    if (rst.ErrorCode == 13)
                    {
                        conn.ApiToken = string.Empty;
                    }
                    break;
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = 12;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = 2;
                    LogHelper.Error("<GetModuleInfoList>", ex);
                    continue;
                }
            }
            // As in the other single-request methods, one report is queued after the retries
            // carrying the final code.
            if (conn.RequestMode == 3)
            {
                var paramData = new CzRamsRequestParam
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.ACT_GET_MODULE_INFO.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(paramData);
            }
            return rst;
        }
    }
}
