/*
 * Each public method sends one device command over HTTP to the screen connection of a JalnoRoSign
 * and returns the device's answer together with an error code. They all follow one pattern. First
 * they resolve the sign: from MagerScreenManage, unless a caller-supplied sign is accepted and
 * given. Then they read its CzConnectInfo and loop up to TryTimes attempts, each of which builds
 * the URL, sends a POST or GET, marks the connection URL as ok or failed, and parses the reply.
 * Only transport failures and exceptions lead to another attempt; any parsed reply ends the loop.
 * After the loop, connections whose RequestMode is 3 get the final code pushed onto
 * RemoteRequestQue.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        #region 亮度歌曲车型外部文字

        /// <summary>
        /// 配置屏幕显示
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetDisplayConfigResult> SetDisplayConfig(CzDisplayConfig param)
        {
            //命令611： 设置屏幕显示
            JalnoRoGetDisplayConfigResult rst = new JalnoRoGetDisplayConfigResult { ReturnData = new CzDisplayConfig() };
            // The sign is looked up on every call, so the command goes to whichever screen is
            // current at that moment.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            // With no current sign the method returns KeyNotExistInCache before any request is
            // made. Nothing is queued in that case, because no connection is known yet.
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            // TryTimes caps the number of attempts. If it is zero or less, the loop body never
            // runs and rst is returned with the ErrorCode it was created with and an empty
            // CzDisplayConfig, though the queue step below still runs.
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The URL is rebuilt inside the loop, so each attempt reads BaseUrl and
                    // ApiToken afresh and picks up any change made to them between attempts.
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_SetDisplayConfig)}&key={curConnect.ApiToken}";
                    // Unlike the other commands in this file, this POST passes longOT as an extra
                    // argument after the empty string.
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                      param, string.Empty, longOT).ConfigureAwait(false);
                    // A transport failure is one of the three ways to get another attempt.
                    // SetUrlFail records it on the connection, RequestFail is kept in case this
                    // was the last pass, and continue skips the trailing break.
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzDisplayConfig retV;
                    // ParseReposoneContent turns the reply body into an int code and fills retV. 0
                    // means success, and any other value is kept as the result code as it stands.
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        // ReturnData is replaced only on success, so on any failure the caller
                        // still gets the empty CzDisplayConfig created at the start rather than
                        // null.
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        // The expired-session branch does not continue. Execution therefore falls
                        // to the break after the catch blocks, and this call returns
                        // UserHasLoggedOutOrExpired; the cleared token only shows up in the URL of
                        // a later request.
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // An authentication exception is retried like a transport failure. If it
                    // happens on the last pass, AuthenticationFailed is what the caller receives.
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and retried as well. This catch has to stay
                    // after the JalnoRoAuthException one, because the compiler rejects a general
                    // catch placed before a more specific one.
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<SetDisplayConfig>", ex);
                    continue;
                }
                // Reached only when the try block finished without continue, that is, after a
                // reply was parsed, so a parsed failure code is never retried. For example, with
                // TryTimes 3, a failed transport, then an auth exception, then a reply parsed as 0
                // gives ErrorCode 0. Had the third pass thrown instead, ConfigMagerHttpFail would
                // be returned.
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                // The entry carries the code left by the last attempt, so failed commands are
                // queued as well as successful ones.
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_SetDisplayConfig.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        /// <summary>
        /// 配置oled密码
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> SetOledPassword(JalnoRoSetOledPwdParam param)
        {
            //命令617： 设置oled密码
            EErrorCode rst = EErrorCode.Success;
            // Same sign lookup as SetDisplayConfig, but the result here is a bare EErrorCode
            // rather than a result object with data.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            // Since rst starts as Success, a TryTimes of zero or less returns Success without
            // sending anything.
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_SetOledPwd)}&key={curConnect.ApiToken}";
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                      param, string.Empty).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst = EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    // This command does not go through ParseReposoneContent. The body is
                    // deserialized straight into JalnoRoStrResult, and its ErrorCode is mapped to
                    // EErrorCode by hand below.
                    JalnoRoStrResult retV = response.ReturnData.DeserializeToObject<JalnoRoStrResult>();
                    if (retV == null)
                    {
                        // A body that cannot be deserialized ends the loop with
                        // DeserializationFail instead of being retried.
                        rst = EErrorCode.DeserializationFail;
                        break;
                    }
                    else if (retV.ErrorCode == 0)
                    {
                        rst = EErrorCode.Success;
                        break;
                    }
                    else
                    {
                        // Every non-zero device code becomes OtherFailed except 255, which is
                        // mapped to UserHasLoggedOutOrExpired and also clears the cached token. In
                        // both cases the trailing break stops the loop.
                        rst = EErrorCode.OtherFailed;
                        if (retV.ErrorCode == 255)
                        {
                            rst = EErrorCode.UserHasLoggedOutOrExpired;
                            curConnect.ApiToken = string.Empty;
                            //这里不需要重新登陆，会自动登陆
                        }
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // As in the other commands, an authentication exception sets the code and
                    // moves on to the next attempt.
                    rst = EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<SetOledPassword>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                // The queue stores a plain int, so the enum result is cast for ReturnCode.
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_SetOledPwd.ToString(),
                    ReturnCode = (int)rst
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        #endregion 亮度歌曲车型外部文字

        #region 地理位置信息

        /// <summary>
        /// 获取地理位置
        /// </summary>
        /// <param name="sign"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetGpsInfoResult> GetGpsInfo(JalnoRoSign sign = null)
        {
            //命令618： 获取GPS信息
            JalnoRoGetGpsInfoResult rst = new JalnoRoGetGpsInfoResult { ReturnData = new CzGpsConfig() };
            // A caller may pass a specific sign. Only when it is null does the method fall back to
            // the current one, which lets the GPS data of a screen other than the selected one be
            // read.
            if (sign == null) sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_GetGpsInfo)}&key={curConnect.ApiToken}";
                    // This query is a GET with no body. GetAsync receives JalnoRoResult as its
                    // type argument, while response.ReturnData is still parsed into CzGpsConfig
                    // below.
                    CzHttpResponseResult response = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        // A transport failure is reported here as OtherFailed, not RequestFail as
                        // in the POST commands, so a caller testing for RequestFail will not see
                        // it from this method.
                        rst.ErrorCode = (int)EErrorCode.OtherFailed;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzGpsConfig retV;
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        // On success the parsed GPS config replaces the empty placeholder; on
                        // every other path the placeholder is returned.
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<GetNps>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                // The entry uses the connection of the sign actually used, whether it was passed
                // in or taken from MagerScreenManage.
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_GetGpsInfo.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        /// <summary>
        /// 设置gps模式
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetGpsInfoResult> SetGpsMode(CzGpsMode param)
        {
            //命令619： 设置GPS模式
            JalnoRoGetGpsInfoResult rst = new JalnoRoGetGpsInfoResult { ReturnData = new CzGpsConfig() };
            // Always uses the current sign; unlike GetGpsInfo there is no sign parameter.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The CzGpsMode argument is posted as the body, and the reply is parsed as a
                    // full CzGpsConfig, which is why the result type is the same as GetGpsInfo's.
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_SetGpsMode)}&key={curConnect.ApiToken}";
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                      param, string.Empty).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzGpsConfig retV;
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    // Success stores the parsed config and leaves the loop; any other parsed code
                    // also leaves it through the break after the catch blocks.
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<SetGps>", ex);
                    continue;
                }
                // Without this break a parsed failure would start another attempt; with it, only
                // the continue statements above lead to a retry.
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_SetGpsMode.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        #endregion 地理位置信息

        #region 广告系统相关

        /// <summary>
        /// 设置广告配置
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetLduSettingResult> SetLduSetting(CzLduConfig param)
        {
            //命令622： 设置广告设置
            JalnoRoGetLduSettingResult rst = new JalnoRoGetLduSettingResult { ReturnData = new CzLduConfig() };
            // Same current-sign lookup and early KeyNotExistInCache return as the other setters.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_SetLduSetting)}&key={curConnect.ApiToken}";
                    // The whole CzLduConfig is posted as the body. The reply is parsed back into a
                    // CzLduConfig and returned as ReturnData only when the parsed code is 0.
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                       param, string.Empty).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzLduConfig retV;
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        // The token is emptied and the call ends with UserHasLoggedOutOrExpired,
                        // since control then reaches the trailing break.
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<SetLduSetting>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                // Queued under E_SetLduSetting with the final code, including RequestFail or
                // ConfigMagerHttpFail when every attempt failed.
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_SetLduSetting.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        /// <summary>
        /// 获取广告配置
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetLduSettingResult> GetLduSetting()
        {
            //命令623： 获取广告设置
            JalnoRoGetLduSettingResult rst = new JalnoRoGetLduSettingResult { ReturnData = new CzLduConfig() };
            // The read and write of the LDU settings share JalnoRoGetLduSettingResult, so both
            // hand back a CzLduConfig placeholder when they fail.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_GetLduSetting)}&key={curConnect.ApiToken}";
                    // GET request whose type argument is JalnoRoStrResult, unlike the
                    // JalnoRoResult used by the other GET queries here; the parsing below still
                    // targets CzLduConfig.
                    CzHttpResponseResult response = await HttpOperation.Instance.GetAsync<JalnoRoStrResult>(url).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        // In contrast to GetGpsInfo, this GET reports a transport failure as
                        // RequestFail.
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzLduConfig retV;
                    // The code from ParseReposoneContent decides everything that follows: 0 stores
                    // retV, the logged-out code clears the token, and any other value is simply
                    // returned.
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<GetLduSetting>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_GetLduSetting.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        /// <summary>
        /// 获取邮件配置
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetEmailSettingResult> GetEmailSetting(JalnoRoSign sign = null)
        {
            //命令625： 获取邮件配置
            JalnoRoGetEmailSettingResult rst = new JalnoRoGetEmailSettingResult { ReturnData = new CzEmailSetting() };
            // Optional sign, as in GetGpsInfo. An explicit sign lets the email settings of a
            // screen other than the current one be read.
            if (sign == null) sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_GetEmailSetting)}&key={curConnect.ApiToken}";
                    // GET with no body; the reply is parsed into CzEmailSetting below.
                    CzHttpResponseResult response = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzEmailSetting retV;
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        // Only a zero code replaces the empty CzEmailSetting placeholder.
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<GetEmailSetting>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_GetEmailSetting.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        /// <summary>
        /// Posts a CzEmailSetting and returns the parsed email setting in the same result type as
        /// GetEmailSetting, with the same retry, token and queue handling as the other setters.
        /// </summary>
        public async Task<JalnoRoGetEmailSettingResult> SetEmailSetting(CzEmailSetting param)
        {
            //命令624： 设置邮件配置
            JalnoRoGetEmailSettingResult rst = new JalnoRoGetEmailSettingResult { ReturnData = new CzEmailSetting() };
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.KeyNotExistInCache;
                return rst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // Same /api/advance endpoint as the other setters; only the cmd value differs.
                    string url = $"{curConnect.BaseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_SetEmailSetting)}&key={curConnect.ApiToken}";
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                      param, string.Empty).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.RequestFail;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzEmailSetting retV;
                    // The reply is parsed into a CzEmailSetting; a non-zero code is passed back to
                    // the caller as it stands.
                    rst.ErrorCode = ParseReposoneContent(response.ReturnData, out retV);
                    if (rst.ErrorCode == 0)
                    {
                        rst.ReturnData = retV;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<SetEmailSetting>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_SetEmailSetting.ToString(),
                    ReturnCode = rst.ErrorCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return rst;
        }

        #endregion 广告系统相关

        #region 状态事件

        /// <summary>
        /// 获取状态事件日志
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoQueryLogsResult> GetStatusEventLog(JalnoRoGetStatusEventListParam param)
        {
            //命令102： 获取状态事件日志
            //配合 103 使用，例如设备状态事件日志
            JalnoRoQueryLogsResult returnRst = new JalnoRoQueryLogsResult { RtnCode = EErrorCode.OtherFailed };
            // Unlike the other methods, the result holds an EErrorCode in RtnCode and starts at
            // OtherFailed. A TryTimes of zero or less therefore returns OtherFailed without a
            // request.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                returnRst.RtnCode = EErrorCode.KeyNotExistInCache;
                return returnRst;
            }
            CzConnectInfo curConnect = sign.GetScreenConnection();
            int tryTimes = curConnect.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // This command is sent to /api/log rather than /api/advance, with param posted
                    // as the body.
                    string url = $"{curConnect.BaseUrl}/api/log?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.E_GetStatusEventLog)}&key={curConnect.ApiToken}";
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url,
                      param, string.Empty).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        curConnect.SetUrlFail();
                        // A transport failure maps to OtherFailed here, the same value the result
                        // started with.
                        returnRst.RtnCode = EErrorCode.OtherFailed;
                        continue;
                    }
                    else curConnect.SetUrlOk();
                    CzStatusEventLogResponseData retV;
                    // The int from ParseReposoneContent is cast straight to EErrorCode. A code
                    // with no matching member is kept as a raw numeric enum value, not rejected.
                    returnRst.RtnCode = (EErrorCode)ParseReposoneContent(response.ReturnData, out retV);
                    if (returnRst.RtnCode == EErrorCode.Success)
                    {
                        // LogList is created only on success, so every other path leaves it as the
                        // result object was constructed.
                        returnRst.LogList = new List<jalnoRoLogsDto>();
                        // TotalNum is taken from the reply rather than counted, so it need not
                        // match the number of entries mapped below.
                        returnRst.TotalNum = retV.TotalNum;
                        if (retV.LogList != null && retV.LogList.Count > 0)
                        {
                            // Each entry is copied field by field, with some names changed:
                            // BeginTimeStamp becomes StartTs, LastTimeStamp becomes LastTs and
                            // Suggest becomes Suggestion. The time strings are copied unchanged.
                            foreach (var item in retV.LogList)
                            {
                                string start_t = item.StartTime;
                                string last_t = item.LastTime;
                                returnRst.LogList.Add(new jalnoRoLogsDto
                                {
                                    EventName = item.EventName,
                                    EventLevel = item.EventLevel,
                                    StartTime = start_t,
                                    LastTime = last_t,
                                    StartTs = item.BeginTimeStamp,
                                    LastTs = item.LastTimeStamp,
                                    HappendDescription = item.HappendDescription,
                                    LastDescription = item.LastDescription,
                                    Description = item.Description,
                                    Status = item.Status,
                                    DeviceName = item.DeviceName,
                                    DeviceType = item.DeviceType,
                                    ComponentType = item.ComponentType,
                                    Component = item.Component,
                                    Position = item.Position,
                                    Suggestion = item.Suggest
                                });
                            }
                        }
                        // Only ItemValue of each option item is kept. Status, Levels, Events and
                        // Components are appended to but never created here, so they rely on the
                        // result object providing them, and a value repeated in the reply is
                        // appended twice.
                        if (retV.StatusItems != null && retV.StatusItems.Count > 0)
                        {
                            foreach (var item in retV.StatusItems)
                            {
                                returnRst.Status.Add(item.ItemValue);
                            }
                        }
                        if (retV.LevelItems != null && retV.LevelItems.Count > 0)
                        {
                            foreach (var item in retV.LevelItems)
                            {
                                returnRst.Levels.Add(item.ItemValue);
                            }
                        }
                        if (retV.EventItems != null && retV.EventItems.Count > 0)
                        {
                            foreach (var item in retV.EventItems)
                            {
                                returnRst.Events.Add(item.ItemValue);
                            }
                        }
                        if (retV.ComponentItems != null && retV.ComponentItems.Count > 0)
                        {
                            foreach (var item in retV.ComponentItems)
                            {
                                returnRst.Components.Add(item.ItemValue);
                            }
                        }
                        break;
                    }
                    else if (returnRst.RtnCode == EErrorCode.UserHasLoggedOutOrExpired)
                    {
                        // Clearing the token also ends the loop through the trailing break, so the
                        // caller receives UserHasLoggedOutOrExpired in RtnCode.
                        curConnect.ApiToken = string.Empty;
                        //这里不需要重新登陆，会自动登陆
                    }
                }
                catch (JalnoRoAuthException)
                {
                    returnRst.RtnCode = EErrorCode.AuthenticationFailed; //设置错误码返回
                    continue;
                }
                catch (Exception ex)
                {
                    returnRst.RtnCode = EErrorCode.ConfigMagerHttpFail;
                    //记录日志
                    LogHelper.Error("<GetEventLog>", ex);
                    continue;
                }
                break;
            }
            //记入队列（若是云端模式）
            if (curConnect.RequestMode == 3)
            {
                // ReturnCode is RtnCode cast back to int, recorded under E_GetEventLog.
                CzRamsRequestParam que_pm = new CzRamsRequestParam
                {
                    AppointId = curConnect.AppointId,
                    RequestCmd = EMagerRequest.E_GetEventLog.ToString(),
                    ReturnCode = (int)returnRst.RtnCode
                };
                RemoteRequestQue.Enqueue(que_pm);
            }
            return returnRst;
        }

        #endregion 状态事件
    }
}
