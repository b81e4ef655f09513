/*
 * Sends maintenance commands to the screen currently selected in MagerScreenManage, and reads back
 * pixel-check results and module task progress. The commands are mainboard and module tests,
 * module calibration switching, hub and tile upgrade and clone, and module version repair. Each
 * command method takes the current sign's connection and makes up to TryTimes attempts, building
 * its URL from BaseUrl, a command string and ApiToken. It marks the URL failed or OK after each
 * attempt and clears ApiToken when the reply says the token expired. When the connection's
 * RequestMode is 3, the command name and final code are queued on RemoteRequestQue.
 * GetAllPixelCheckResult reads the bad-pixel and bad-module tables in pages of 100 rows, fetching
 * every page after the first concurrently.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// Http操作对象
    /// </summary>
    public partial class MainHttpMethod
    {
        #region 结果查询接口

        /// <summary>
        /// 获取坏点和坏模组结果
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoPixelCheckAllErrorResult> GetAllPixelCheckResult()
        {
            // The result starts as Fail with a non-null ReturnData and empty lists. ReturnData is
            // never set to null afterwards, so callers can read it even when both queries fail or
            // an exception is caught.
            JalnoRoPixelCheckAllErrorResult rst = new JalnoRoPixelCheckAllErrorResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            rst.ReturnData = new CzGetPixelCheckAllErrorResponseData();
            rst.ReturnData.ModuleList = new List<CzPixelErrorModuleTable>();
            rst.ReturnData.PixelList = new List<CzPixelErrorTable>();

            // First-page query, page 1 with 100 rows. The same object is reused for the first
            // bad-module query below.
            JalnoRoQueryPageListParam pageParam = new JalnoRoQueryPageListParam();
            pageParam.PageNo = 1;
            pageParam.RowNums = 100;
            try
            {
                //坏点列表
                JalnoRoPixelCheckErrorResult tableRst = await GetPixelCheckErrorTable(pageParam).ConfigureAwait(false);
                // A failed pixel query leaves the pixel fields at their defaults, but the method
                // still goes on to query the module table.
                if (tableRst.ErrorCode == (int)EErrorCode.Success)
                {
                    // Success is set by whichever table query succeeds. A Success result means at
                    // least one first page came back, not that both did.
                    rst.ErrorCode = (int)EErrorCode.Success;
                    //总行列数
                    rst.ReturnData.TotalHeight = tableRst.ReturnData.TotalHeight;
                    rst.ReturnData.TotalWidth = tableRst.ReturnData.TotalWidth;
                    // TotalRow is the server's total count of bad-pixel rows over all pages. It is
                    // compared with the rows on page 1 to decide whether more pages must be
                    // fetched.
                    rst.ReturnData.TotalPixel = tableRst.ReturnData.TotalRow;
                    rst.ReturnData.PixelList = new List<CzPixelErrorTable>();
                    rst.ReturnData.PixelList.AddRange(tableRst.ReturnData.ErrorList);
                    // More pages are needed only when the reported total exceeds what page 1
                    // returned.
                    if (rst.ReturnData.TotalPixel > rst.ReturnData.PixelList.Count)
                    {
                        //还有后续的表格
                        int taskCount = (int)Math.Ceiling((double)rst.ReturnData.TotalPixel / (double)100) - 1;
                        Task<JalnoRoPixelCheckErrorResult>[] taskAry = new Task<JalnoRoPixelCheckErrorResult>[taskCount];
                        for (int i = 0; i < taskCount; i++)
                        {
                            JalnoRoQueryPageListParam queryParam = new JalnoRoQueryPageListParam();
                            // Pages are numbered from 2 because page 1 came from the first query.
                            queryParam.PageNo = 2 + i;
                            queryParam.RowNums = 100;
                            // Every remaining page request is started before any of them is
                            // awaited, so the pages load concurrently.
                            taskAry[i] = GetPixelCheckErrorTable(queryParam);
                        }
                        // WaitAll blocks until all page tasks finish. If any task faulted it
                        // throws an AggregateException, which the outer catch turns into
                        // Exception; the module query is then skipped and only page 1's pixels are
                        // returned.
                        Task.WaitAll(taskAry);
                        // Results are appended in array order, that is page order, not completion
                        // order.
                        foreach (Task<JalnoRoPixelCheckErrorResult> task in taskAry)
                        {
                            JalnoRoPixelCheckErrorResult temp = task.Result;
                            // A failed page is skipped without changing ErrorCode. In that case
                            // PixelList can hold fewer rows than TotalPixel.
                            if (temp.ErrorCode == (int)EErrorCode.Success)
                            {
                                rst.ReturnData.PixelList.AddRange(temp.ReturnData.ErrorList);
                            }
                        }
                    }
                }

                //坏模组列表
                JalnoRoPixelCheckModuleErrorResult moduleRst = await GetPixelCheckModuleErrorTable(pageParam).ConfigureAwait(false);
                // The bad-module table follows the same paging scheme, starting again from page 1
                // with 100 rows.
                if (moduleRst.ErrorCode == (int)EErrorCode.Success)
                {
                    // This also turns a failed pixel query into an overall Success when the module
                    // query succeeds.
                    rst.ErrorCode = (int)EErrorCode.Success;
                    //总行列数
                    rst.ReturnData.ModuleHeight = moduleRst.ReturnData.ModuleHeight;
                    rst.ReturnData.ModuleWidth = moduleRst.ReturnData.ModuleWidth;
                    // TotalModule comes from the module table's TotalRow and drives the extra-page
                    // count the same way.
                    rst.ReturnData.TotalModule = moduleRst.ReturnData.TotalRow;
                    rst.ReturnData.ModuleList = new List<CzPixelErrorModuleTable>();
                    rst.ReturnData.ModuleList.AddRange(moduleRst.ReturnData.ErrorList);
                    if (rst.ReturnData.TotalModule > rst.ReturnData.ModuleList.Count)
                    {
                        //还有后续的表格
                        int taskCount = (int)Math.Ceiling((double)rst.ReturnData.TotalModule / (double)100) - 1;
                        Task<JalnoRoPixelCheckModuleErrorResult>[] taskAry = new Task<JalnoRoPixelCheckModuleErrorResult>[taskCount];
                        for (int i = 0; i < taskCount; i++)
                        {
                            JalnoRoQueryPageListParam queryParam = new JalnoRoQueryPageListParam();
                            queryParam.PageNo = 2 + i;
                            queryParam.RowNums = 100;
                            taskAry[i] = GetPixelCheckModuleErrorTable(queryParam);
                        }
                        // As above, a faulted page task makes WaitAll throw, and the outer catch
                        // handles it.
                        Task.WaitAll(taskAry);
                        foreach (Task<JalnoRoPixelCheckModuleErrorResult> task in taskAry)
                        {
                            JalnoRoPixelCheckModuleErrorResult temp = task.Result;
                            // Failed module pages are dropped silently, just like failed pixel
                            // pages.
                            if (temp.ErrorCode == (int)EErrorCode.Success)
                            {
                                rst.ReturnData.ModuleList.AddRange(temp.ReturnData.ErrorList);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exception replaces any Success already set. Rows gathered before the throw stay
                // in the returned lists.
                rst.ErrorCode = (int)EErrorCode.Exception;
                LogHelper.Error("<GetAllPixelCheckResult>", e);
            }
            return rst;
        }

        #endregion

        /// <summary>
        /// 主板测试
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoMainboardTest(JalnoRoMainboardTestParam param)
        {
            // Starts as Success and each attempt overwrites it. If TryTimes is zero or less the
            // loop never runs, so Success is returned (and reported when RequestMode is 3) without
            // any request being sent.
            EErrorCode rst = EErrorCode.Success;
            // With no current sign the method returns NoScreen at once, before any request or
            // queue entry.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoScreen;
                return rst;
            }
            // The connection supplies the URL, token, attempt count and request mode. Its URL
            // state and ApiToken are changed by this method.
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The URL is rebuilt on each attempt, so it picks up whatever ApiToken holds
                    // at that moment.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.MainboardTest), con.ApiToken);
                    // Posts param as the body, using the class's longOT value as the last
                    // argument.
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoMainboardTestParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    // A transport-level failure marks the URL failed and moves on to the next
                    // attempt.
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst = EErrorCode.NetworkError;
                        continue;
                    }
                    // The server answered, so the URL is marked OK before the body is parsed.
                    con.SetUrlOk();
                    JalnoRoStrResult result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(response.ReturnData);
                    // An unreadable body gives DataError. Control then falls through to the break,
                    // so it is not retried.
                    if (result == null)
                    {
                        rst = EErrorCode.DataError;
                    }
                    else if (result.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst = EErrorCode.Success;
                    }
                    else if (result.ErrorCode == 255)
                    {
                        rst = EErrorCode.TokenExpired;
                        con.ApiToken = string.Empty;
                    }
                    else
                    {
                        rst = EErrorCode.Fail;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst = EErrorCode.Exception;
                    LogHelper.Error("<DoMainboardTest>", e);
                    continue;
                }
                // Every parsed reply (success, failure, data error or expired token) ends the
                // loop. Only network errors and exceptions use up further attempts.
                break;
            }
            // In request mode 3 the final code is queued with the appointment id and command name,
            // whether the command succeeded or not.
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.MainboardTest.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 模组测试
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoModuleTest(JalnoRoTileTestParam param)
        {
            // Same flow as DoMainboardTest, using the TileTest command, its own log tag and its
            // own queued report.
            EErrorCode rst = EErrorCode.Success;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.TileTest), con.ApiToken);
                    // The tile test parameters are posted as the body, with the same timeout value
                    // as the other commands.
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoTileTestParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst = EErrorCode.NetworkError;
                        continue;
                    }
                    con.SetUrlOk();
                    JalnoRoStrResult result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(response.ReturnData);
                    if (result == null)
                    {
                        rst = EErrorCode.DataError;
                    }
                    else if (result.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst = EErrorCode.Success;
                    }
                    else if (result.ErrorCode == 255)
                    {
                        rst = EErrorCode.TokenExpired;
                        con.ApiToken = string.Empty;
                    }
                    else
                    {
                        rst = EErrorCode.Fail;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst = EErrorCode.Exception;
                    LogHelper.Error("<DoTileTest>", e);
                    continue;
                }
                // Only network errors and exceptions reach another attempt; every parsed reply
                // stops here.
                break;
            }
            // The report is queued under the TileTest command name.
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.TileTest.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 模组校正切换
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> SwitchModuleCalibrate(JalnoRoModuleCalibrateParam param)
        {
            // ReturnData starts non-null, so callers get an empty progress object when no attempt
            // succeeds.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ModuleCalibrate), con.ApiToken);
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoModuleCalibrateParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.NetworkError;
                        continue;
                    }
                    con.SetUrlOk();
                    CzGetTaskProgressResponseData data;
                    // ParseReposoneContent returns the reply's code and fills data. Its return
                    // value is stored directly as the result's ErrorCode.
                    rst.ErrorCode = this.ParseReposoneContent<CzGetTaskProgressResponseData>(response.ReturnData, out data);
                    // Only on Success is the parsed progress data copied into the result and the
                    // loop left early.
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    // An expired token is cleared. The loop then reaches the break below, so any
                    // non-success parsed reply ends the attempts.
                    if (rst.ErrorCode == (int)EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // Auth exceptions and other exceptions both consume an attempt and retry, as
                    // in the test commands.
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<SwitchModuleCalibrate>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.ModuleCalibrate.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // Progress 5 is attached to the queued report only on success. Otherwise the
                // report carries only the return code.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// Hub板升级
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="hubList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoHubUpgrade(string filePath, List<CzHubPos> hubList, out long taskId, out int progress)
        {
            // Starts as Fail, so a run with no attempts returns Fail. Unlike the async commands,
            // this method is synchronous and returns its task id and progress through out
            // parameters.
            EErrorCode rst = EErrorCode.Fail;
            // Out parameters must be set before any return, so they are zeroed first. A NoScreen
            // return therefore gives taskId 0 and progress 0.
            taskId = 0L;
            progress = 0;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // Calls the overload that takes the base URL and token. Each attempt
                    // overwrites taskId and progress, so the caller sees the values from the last
                    // attempt.
                    rst = DoHubUpgrade(con.BaseUrl, con.ApiToken, filePath, hubList, out taskId, out progress);
                    // A NetworkError from the overload marks the URL failed and retries. Every
                    // other code marks the URL OK and ends the loop.
                    if (rst == EErrorCode.NetworkError)
                    {
                        con.SetUrlFail();
                        continue;
                    }
                    con.SetUrlOk();
                    // An expired token is cleared on the connection, and the method returns
                    // TokenExpired without retrying.
                    if (rst == EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (Exception e)
                {
                    rst = EErrorCode.Exception;
                    LogHelper.Error("<DoHubUpgrade>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.HubUpgrade.ToString(),
                    ReturnCode = (int)rst
                };
                // The queued upgrade report gets Progress 5 only when the upgrade call succeeded.
                if (rst == EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// Hub板克隆
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoHubClone(JalnoRoHubCloneParam param)
        {
            // Same parse-and-retry flow as SwitchModuleCalibrate, posting the hub clone parameters
            // under the HubClone command.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.HubClone), con.ApiToken);
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoHubCloneParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.NetworkError;
                        continue;
                    }
                    con.SetUrlOk();
                    CzGetTaskProgressResponseData data;
                    // On success the parsed progress data becomes the returned ReturnData. On any
                    // other code the empty default is kept.
                    rst.ErrorCode = this.ParseReposoneContent<CzGetTaskProgressResponseData>(response.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    // The token is cleared and the loop stops; a new token is not fetched within
                    // this call.
                    if (rst.ErrorCode == (int)EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<DoHubClone>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.HubClone.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // Progress 5 is sent only for a successful clone request.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 模组升级
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="tileList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoTileUpgrade(string filePath, List<CzTilePos> tileList, out long taskId, out int progress)
        {
            // Mirrors DoHubUpgrade but passes tile positions to DoModuleUpgrade and reports under
            // the TileUpgrade command.
            EErrorCode rst = EErrorCode.Fail;
            taskId = 0L;
            progress = 0;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // taskId and progress are taken from the last attempt that ran. They stay 0 if
                    // every attempt threw before the call returned.
                    rst = DoModuleUpgrade(con.BaseUrl, con.ApiToken, filePath, tileList, out taskId, out progress);
                    if (rst == EErrorCode.NetworkError)
                    {
                        con.SetUrlFail();
                        continue;
                    }
                    // Any code other than NetworkError, including failures, ends the loop after
                    // the URL is marked OK.
                    con.SetUrlOk();
                    if (rst == EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (Exception e)
                {
                    rst = EErrorCode.Exception;
                    LogHelper.Error("<DoTileUpgrade>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.TileUpgrade.ToString(),
                    ReturnCode = (int)rst
                };
                // Progress 5 is added to the report only on success.
                if (rst == EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 模组克隆
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoTileClone(JalnoRoTileCloneParam param)
        {
            // Same flow as DoHubClone, for tiles, under the TileClone command.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.TileClone), con.ApiToken);
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoTileCloneParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.NetworkError;
                        continue;
                    }
                    con.SetUrlOk();
                    CzGetTaskProgressResponseData data;
                    // The parsed code replaces ErrorCode, so the Fail default only survives when
                    // no attempt reached the parse.
                    rst.ErrorCode = this.ParseReposoneContent<CzGetTaskProgressResponseData>(response.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    // As in the other clone method, an expired token is cleared and the loop ends.
                    if (rst.ErrorCode == (int)EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<DoTileClone>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.TileClone.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // Progress 5 accompanies only a successful clone report.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 模组版本修复
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoModuleVersionRepair()
        {
            // Version repair takes no parameters from the caller; otherwise it follows the same
            // parse-and-retry flow as the clone methods.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.ModuleVersionRepair), con.ApiToken);
                    // Posts a null body. The type argument only fixes the generic parameter of
                    // PostAsync.
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync<JalnoRoResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.NetworkError;
                        continue;
                    }
                    con.SetUrlOk();
                    CzGetTaskProgressResponseData data;
                    // A successful reply gives the repair task's progress data, which is returned
                    // to the caller.
                    rst.ErrorCode = this.ParseReposoneContent<CzGetTaskProgressResponseData>(response.ReturnData, out data);
                    if (rst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.ReturnData = data;
                        break;
                    }
                    // As in the other commands, the cleared token leaves ApiToken empty for later
                    // requests on this connection.
                    if (rst.ErrorCode == (int)EErrorCode.TokenExpired)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthFail;
                    continue;
                }
                catch (Exception e)
                {
                    rst.ErrorCode = (int)EErrorCode.Exception;
                    LogHelper.Error("<DoModuleVersionRepair>", e);
                    continue;
                }
                break;
            }
            if (con.RequestMode == 3)
            {
                CzRamsRequestParam requestParam = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.ModuleVersionRepair.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // The repair report is queued with Progress 5 only on success.
                if (rst.ErrorCode == (int)EErrorCode.Success)
                {
                    requestParam.Progress = 5;
                }
                RemoteRequestQue.Enqueue(requestParam);
            }
            return rst;
        }

        /// <summary>
        /// 获取模组任务进度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public JalnoRoDoTaskResult GetModuleTaskProgress(JalnoRoGetProgressParam param)
        {
            // Unlike the command methods, ReturnData is not initialised here. The method reports
            // nothing to RemoteRequestQue.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.Fail;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.NoScreen;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                // Delegates each attempt to GetModuleProgress, passing the connection's current
                // URL and token.
                Task<JalnoRoDoTaskResult> task = GetModuleProgress(con.BaseUrl, con.ApiToken, param);
                // Wait blocks the calling thread until the progress request finishes. A faulted
                // task makes Wait throw an AggregateException, and with no catch here it reaches
                // the caller.
                task.Wait();
                // The whole result is replaced on each attempt, so the last attempt's code and
                // data are returned.
                rst = task.Result;
                // Only NetworkError retries. Any other code marks the URL OK and ends the loop,
                // after clearing the token if it expired.
                if (rst.ErrorCode == (int)EErrorCode.NetworkError)
                {
                    con.SetUrlFail();
                    continue;
                }
                con.SetUrlOk();
                if (rst.ErrorCode == (int)EErrorCode.TokenExpired)
                {
                    con.ApiToken = string.Empty;
                }
                break;
            }
            return rst;
        }
    }
}
