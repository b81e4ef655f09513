/*
 * Reads and changes a sign's brightness, clock, timezone table, power schedule, cloud and
 * network-management settings and display configuration over HTTP. Each public method picks a
 * sign, either the one passed to the getters that accept one or else the current sign from
 * MagerScreenManage, and takes its CzConnectInfo. It then sends one advance-API command, whose cmd
 * and key query values come from the request enum and the connection's ApiToken, for up to
 * TryTimes attempts. Request outcomes update that shared connection through SetUrlFail or
 * SetUrlOk, and an Unauthorized reply clears its ApiToken; ParseReposoneContent turns each reply
 * into an error code and a typed payload. When the connection is in RAMS mode, a
 * CzRamsRequestParam holding the command name and the final code is queued on RemoteRequestQue
 * after the loop.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using Newtonsoft.Json;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        /// <summary>
        /// 取得亮度資料
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetBrightnessResult> GetBrightnessData(JalnoRoSign sign = null)
        {
            // Starts at UnknownError so that a path that never assigns a code reports a failure.
            // For example, a TryTimes of zero skips the loop entirely and returns this value.
            JalnoRoGetBrightnessResult rst = new JalnoRoGetBrightnessResult();
            rst.ErrorCode = (int)EErrorCode.UnknownError;
            // A caller may target a specific sign. Only when none is given does the method fall
            // back to the sign MagerScreenManage currently holds.
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }

            // Checked again because the current sign may itself be null. Returning here also skips
            // the RAMS step at the end, so no remote record is queued for this case.
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            // The connection object is state shared with every other method here. Its URL health,
            // token and retry count are read and written across attempts.
            CzConnectInfo con = sign.GetScreenConnection();

            // TryTimes caps the attempts. With 3, a request that fails at the HTTP level twice and
            // then succeeds is sent three times and returns the parsed data; three HTTP failures
            // return UrlFail.
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The URL is rebuilt inside the loop, so each attempt reads the connection's
                    // ApiToken at the moment it runs, and that token travels as the key query
                    // value.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetBrightnessConfig.ToCmdStr()}&key={con.ApiToken}";
                    // Sent as a POST with no body, while the other getters in this class use
                    // GetAsync. ConfigureAwait(false) lets the rest of the method resume without
                    // the caller's synchronization context.
                    var rstPost = await HttpOperation.Instance.PostAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    // An unsuccessful HTTP result is the one non-exception case that tries again:
                    // the code becomes UrlFail and the loop continues. If every attempt ends this
                    // way, UrlFail is returned.
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    // Reached only after a successful HTTP exchange. The connection is marked
                    // healthy even if the body then turns out to carry an error code.
                    con.SetUrlOk();

                    CzBrightConfig returnPara;
                    // ParseReposoneContent yields the code and the typed payload. Code 0 means
                    // success, and only then is the payload copied into the result and the loop
                    // left.
                    rst.ErrorCode = this.ParseReposoneContent<CzBrightConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        // Clearing the token means later requests on this connection send an empty
                        // key. Control then falls through to the break after the catch blocks, so
                        // this call ends with Unauthorized and does not make another attempt.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // Authentication exceptions lead to another attempt, like URL failures. If
                    // every attempt throws one, HTTPAuthError is what the caller gets.
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged with the method tag and followed by another
                    // attempt. The code set by the last attempt is the one returned.
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetBrightnessData>", ex);
                    continue;
                }
                // Reached only when the try block ended without continue or break, that is after a
                // nonzero parse code. Such a code ends the loop at once, without using the
                // remaining attempts.
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // In RAMS mode the final code of this call is recorded against the connection's
                // AppointId, whether it is a success or a failure. The command is named with the
                // enum's ToString, not the ToCmdStr form used in the URL.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetBrightnessConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                // The entry is only queued here; nothing in this method sends or waits on it.
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        /// <summary>
        /// 設定自動亮度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public JalnoRoGetBrightnessResult SetBrightness(CzBrightConfig param)
        {
            // Hands each attempt to the SetBrightness overload that takes the base URL, token and
            // settings. This method handles only the retry loop, the URL health and the RAMS
            // record.
            JalnoRoGetBrightnessResult rst = new JalnoRoGetBrightnessResult();
            rst.ErrorCode = (int)EErrorCode.UnknownError;
            
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                // Base URL and token are read from the connection again on every attempt.
                var task = SetBrightness(con.BaseUrl, con.ApiToken, param);
                // Wait blocks the calling thread until the overload completes. If that task
                // faults, Wait throws an AggregateException, which is not caught here, so it
                // reaches the caller and the RAMS record is skipped.
                task.Wait();

                rst = task.Result;
                // Only UrlFail leads to another attempt. Any other code, auth and parse failures
                // included, counts as a working URL and ends the loop. An Unauthorized reply is
                // therefore returned after one attempt, and the token is not cleared by this
                // method.
                if (rst.ErrorCode == (int)EErrorCode.UrlFail)
                {
                    con.SetUrlFail();
                    rst.ErrorCode = (int)EErrorCode.UrlFail;
                }
                else
                {
                    con.SetUrlOk();
                    break;
                }
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // Records SetBrightnessConfig with the final code. If all attempts hit URL
                // failures, UrlFail is what gets recorded.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.SetBrightnessConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }
        


        /// <summary>
        /// 取得螢幕時間
        /// </summary>
        /// <returns>The system time.</returns>
        public async Task<JalnoRoGetTimeResult> GetSystemTime()
        {
            // Unlike GetBrightnessData, this method pre-fills ReturnData with an empty
            // GetTimeResponseData. Callers reading it after a failure get that placeholder object
            // rather than nothing.
            JalnoRoGetTimeResult rst = new JalnoRoGetTimeResult();
            rst.ErrorCode = (int)EErrorCode.UnknownError;
            rst.ReturnData = new GetTimeResponseData();

            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The same advance endpoint, selected by the GetSystemTime command string.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetSystemTime.ToCmdStr()}&key={con.ApiToken}";
                    // Sent as a GET, with the command and the key carried only in the query
                    // string.
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    GetTimeResponseData returnPara;
                    // On code 0 the parsed time replaces the empty placeholder. Any other code
                    // leaves the placeholder in ReturnData.
                    rst.ErrorCode = this.ParseReposoneContent<GetTimeResponseData>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        // The cleared token affects later calls. This call then leaves the loop
                        // through the break below and returns Unauthorized.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetSystemTime>", ex);
                    continue;
                }

                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // Queued on failure too, carrying the failing code.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetSystemTime.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        /// <summary>
        /// 取得服務時間區間表
        /// </summary>
        /// <returns>The time of server.</returns>
        public async Task<JalnoRoGetTimezoneTableResult> GetTimezoneTable()
        {
            // Starts at UnknownError with an empty response object. A result that never gets a
            // specific code therefore reads as a failure.
            JalnoRoGetTimezoneTableResult rst = new JalnoRoGetTimezoneTableResult();
            rst.ErrorCode = (int)EErrorCode.UnknownError;
            rst.ReturnData = new JalnoRoGetTimezoneTableResponseData();

            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetTimezoneTable.ToCmdStr()}&key={con.ApiToken}";
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        // Unlike the other methods here, an HTTP-level failure is reported as
                        // UnknownError rather than UrlFail, so callers checking for UrlFail never
                        // see it from this method. The connection is still marked failed.
                        rst.ErrorCode = (int)EErrorCode.UnknownError;
                        continue;
                    }
                    con.SetUrlOk();

                    JalnoRoGetTimezoneTableResponseData returnPara;
                    // Only code 0 puts the parsed table into the result. Any other code leaves the
                    // empty placeholder in ReturnData.
                    rst.ErrorCode = this.ParseReposoneContent<JalnoRoGetTimezoneTableResponseData>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        // Later calls on this connection then go out with an empty key, and this
                        // call ends at the break below.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetTimezoneTable>", ex);
                    continue;
                }
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // The last code is queued here, so a run of URL failures is recorded as
                // UnknownError.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetTimezoneTable.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }


        /// <summary>
        /// 設置螢幕時間
        /// </summary>
        /// <returns>The system time.</returns>
        public async Task<EErrorCode> SetSystemTime(CzTimeConfig param)
        {
            // Returns a bare EErrorCode rather than a result wrapper. The response parsed below is
            // discarded and only its code is kept.
            EErrorCode rst = EErrorCode.Success;
            
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.SetSystemTime.ToCmdStr()}&key={con.ApiToken}";
                    // The time settings are sent as the POST body. The reply's ReturnData is then
                    // parsed the same way as in the getters.
                    var rstPost = await HttpOperation.Instance.PostAsync<CzTimeConfig>(url, param).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst = EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    GetTimeResponseData returnPara;
                    // The parser's int code is cast to EErrorCode. An int with no matching enum
                    // member still casts and is returned as that number.
                    rst =(EErrorCode)this.ParseReposoneContent<GetTimeResponseData>(rstPost.ReturnData, out returnPara);
                    // There is no separate success branch. Whether the code is 0 or any other
                    // parse code, control reaches the break after the catch blocks and the loop
                    // ends.
                    if (rst == EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.OtherException;
                    LogHelper.Error("<SetSystemTime>", ex);
                    continue;
                }
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // The enum is cast back to int for the queued record.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.SetSystemTime.ToString(),
                    ReturnCode = (int)rst
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }


        /// <summary>
        /// 設定電源排程
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public JalnoRoGetPowerScheduleResult SetPowerSchedule(JalnoRoSetPowerScheduleParam param)
        {
            // Follows the same pattern as the synchronous SetBrightness. Each attempt goes through
            // the SetPowerSchedule overload that takes the base URL, token and schedule.
            JalnoRoGetPowerScheduleResult rst = new JalnoRoGetPowerScheduleResult();
            rst.ErrorCode = (int)EErrorCode.UnknownError;
            

            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                // Blocks on the overload's task. A fault there surfaces from Wait as an
                // AggregateException that this method does not catch.
                var task = SetPowerSchedule(con.BaseUrl, con.ApiToken, param);
                task.Wait();

                rst = task.Result;
                // Any code other than UrlFail, success or not, marks the URL as working and stops
                // the loop. If all attempts fail at the URL level, UrlFail is returned.
                if (rst.ErrorCode == (int)EErrorCode.UrlFail)
                {
                    con.SetUrlFail();
                    rst.ErrorCode = (int)EErrorCode.UrlFail;
                }
                else
                {
                    con.SetUrlOk();
                    break;
                }
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // Recorded as SetPowerSchedule with the code the loop left behind.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.SetPowerSchedule.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        /// <summary>
        /// 取得電源排程
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetPowerScheduleResult> GetPowerSchedule(JalnoRoSign sign=null)
        {
            // ErrorCode is not set here, only ReturnData. If the loop never runs, the code is
            // whatever JalnoRoGetPowerScheduleResult starts with.
            JalnoRoGetPowerScheduleResult rst = new JalnoRoGetPowerScheduleResult();
            rst.ReturnData = new SchedulePowerResponseData();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }

            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();

            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // A GET with the GetPowerSchedule command and the current key.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetPowerSchedule.ToCmdStr()}&key={con.ApiToken}";
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    SchedulePowerResponseData returnPara;
                    // The parsed schedule replaces the empty SchedulePowerResponseData only on
                    // code 0.
                    rst.ErrorCode = this.ParseReposoneContent<SchedulePowerResponseData>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetPowerSchedule>", ex);
                    continue;
                }
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetPowerSchedule.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        /// <summary>
        /// 取得雲端連線資料
        /// </summary>
        /// <returns>The cloud monitor.</returns>
        public async Task<JalnoRoGetCloudConfigResult> GetCloudMonitor(JalnoRoSign sign=null)
        {
            // Takes an optional sign, like GetBrightnessData and GetPowerSchedule, so it can read
            // a sign other than the current one.
            JalnoRoGetCloudConfigResult rst = new JalnoRoGetCloudConfigResult();
            rst.ReturnData = new CzCloudConfig();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }

            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();

            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // Rebuilt on each attempt, so a token cleared by an earlier Unauthorized reply
                    // in another call goes out as an empty key.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetCloudMonitor.ToCmdStr()}&key={con.ApiToken}";
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    CzCloudConfig returnPara;
                    // Code 0 swaps the placeholder CzCloudConfig for the parsed one. Other codes
                    // keep the placeholder and end the loop at the break below.
                    rst.ErrorCode = this.ParseReposoneContent<CzCloudConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetCloudMonitor>", ex);
                    continue;
                }

                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // Recorded as GetCloudMonitor with the final code.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetCloudMonitor.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }


        /// <summary>
        /// 修改雲端連線資料
        /// </summary>
        /// <returns>The cloud monitor.</returns>
        public async Task<JalnoRoGetCloudConfigResult> SetCloudMonitor(CzCloudConfig param)
        {
            // Writes cloud settings to the current sign only; there is no sign parameter.
            JalnoRoGetCloudConfigResult rst = new JalnoRoGetCloudConfigResult();
            rst.ReturnData = new CzCloudConfig();
            
            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.SetCloudMonitor.ToCmdStr()}&key={con.ApiToken}";
                    // The new CzCloudConfig is posted as the body. On success, the configuration
                    // parsed from the reply is returned, not the one that was sent.
                    var rstPost = await HttpOperation.Instance.PostAsync<CzCloudConfig>(url, param).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    CzCloudConfig returnPara;
                    // The reply is parsed as the same CzCloudConfig type that was sent.
                    rst.ErrorCode = this.ParseReposoneContent<CzCloudConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        // After this, the loop exits with Unauthorized, and later calls send an
                        // empty key.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<SetCloudMonitor>", ex);
                    continue;
                }
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.SetCloudMonitor.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        /// <summary>
        /// 取得網管通訊設定
        /// </summary>
        /// <returns>The nps connect.</returns>
        public async Task<JalnoRoGetNpsConfigResult> GetNpsConnect(JalnoRoSign sign=null)
        {
            // Starts with an empty CzNpsConfig so ReturnData is never the placeholder's absence,
            // even on failure.
            JalnoRoGetNpsConfigResult rst = new JalnoRoGetNpsConfigResult();
            rst.ReturnData = new CzNpsConfig();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }

            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();

            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // GetNpsConfig names the command both in this URL and in the RAMS record
                    // below.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.GetNpsConfig.ToCmdStr()}&key={con.ApiToken}";
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    CzNpsConfig returnPara;
                    // Code 0 stores the parsed settings. Other codes keep the empty placeholder.
                    rst.ErrorCode = this.ParseReposoneContent<CzNpsConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    // The log tag is <GetNps>, not the method name.
                    LogHelper.Error("<GetNps>", ex);
                    continue;
                }

                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.GetNpsConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }


        /// <summary>
        /// 修改網管通訊設定
        /// </summary>
        /// <returns>The nps connect.</returns>
        public async Task<JalnoRoGetNpsConfigResult> SetNpsConnect(CzNpsConfig param)  
        {
            // Writes to the current sign only, with the same retry and token handling as
            // SetCloudMonitor.
            JalnoRoGetNpsConfigResult rst = new JalnoRoGetNpsConfigResult();
            rst.ReturnData = new CzNpsConfig();

            var sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.SetNpsConfig.ToCmdStr()}&key={con.ApiToken}";
                    // The settings are the POST body, and the reply is parsed back into a
                    // CzNpsConfig.
                    var rstPost = await HttpOperation.Instance.PostAsync<CzNpsConfig>(url, param).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    CzNpsConfig returnPara;
                    // The returned settings come from the reply. On a nonzero code the empty
                    // placeholder is returned instead.
                    rst.ErrorCode = this.ParseReposoneContent<CzNpsConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    // The log tag is <SetNps>, not the method name.
                    LogHelper.Error("<SetNps>", ex);
                    continue;
                }
                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.SetNpsConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            return rst;
        }

        

        /// <summary>
        /// 取得顯示設定
        /// </summary>
        /// <returns>The display config.</returns>
        public async Task<JalnoRoGetDisplayConfigResult> GetDisplayConfig(JalnoRoSign sign=null)
        {
            // The command sent here is Capture, and its reply is parsed as a CzDisplayConfig.
            JalnoRoGetDisplayConfigResult rst = new JalnoRoGetDisplayConfigResult();
            rst.ReturnData = new CzDisplayConfig();
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }

            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.InvalidScreenSetting;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            
            int tryTimes = con.TryTimes;
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    // Same URL shape as the other getters, with Capture as the command.
                    string url = $"{con.BaseUrl}/api/advance?cmd={ EMagerRequest.Capture.ToCmdStr()}&key={con.ApiToken}";
                    // Among these methods, only this GetAsync call passes extra arguments: null,
                    // an empty string and longOT.
                    var rstPost = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                    if (!rstPost.Success)
                    {
                        con.SetUrlFail();

                        rst.ErrorCode = (int)EErrorCode.UrlFail;
                        continue;
                    }
                    con.SetUrlOk();

                    CzDisplayConfig returnPara;
                    // Code 0 stores the parsed display configuration. Any other code leaves the
                    // empty CzDisplayConfig and ends the loop.
                    rst.ErrorCode = this.ParseReposoneContent<CzDisplayConfig>(rstPost.ReturnData, out returnPara);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = returnPara;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.Unauthorized)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HTTPAuthError;
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.OtherException;
                    LogHelper.Error("<GetDisplayConfig>", ex);
                    continue;
                }

                break;
            }

            //註銷遠端連結
            if (con.RequestMode == (int)EMagerResquestMode.RamsMode)
            {
                // Recorded as Capture, matching the command that was sent.
                CzRamsRequestParam cr = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.Capture.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                this.RemoteRequestQue.Enqueue(cr);
            }
            // The result always carries a CzDisplayConfig object: the parsed one on success, the
            // placeholder otherwise.
            return rst;
        }

    }
}
