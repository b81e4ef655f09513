/*
 * Refreshes parts of the current screen's stored configuration and sends layout and mapping-plan
 * commands to the screen over HTTP, reporting every outcome as an EErrorCode value instead of
 * throwing. The synchronous Refresh methods get fetch tasks for the sign returned by
 * MagerScreenManage.Instance.GetCurrentSign, block until those tasks finish, and copy each
 * successful ReturnData into that sign's screen config. The async methods build a URL of the form
 * BaseUrl/api/layoutSetting?cmd=command&key=ApiToken and send it through HttpOperation.Instance.
 * They then unwrap a JalnoRoStrResult envelope whose ReturnData is itself a JSON string, and
 * deserialize that string into the typed result. The two layout methods retry up to the
 * connection's TryTimes, mark the URL as ok or failed, and in request mode 3 push their final code
 * onto RemoteRequestQue.
 */
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using EErrorCode = jalnoRo.Common.EnumFiles.EErrorCode;
using EMagerRequest = jalnoRo.Common.EnumFiles.EMagerRequest;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 数据通讯
    /// </summary>
    public partial class MainHttpMethod
    {
        /// <summary>
        /// Fetches the warning settings of the current sign and stores them in that sign's screen
        /// config, blocking the calling thread until the fetch ends. If no sign is current, nothing
        /// is fetched and Succ is returned. A JalnoRoAuthException maps to DtvRequestIllegal and
        /// any other exception maps to MagerRamsIdWrong; both are logged.
        /// </summary>
        public EErrorCode RefreshWarningSetting()
        {
            EErrorCode ret = EErrorCode.Succ;
            try
            {
                JalnoRoSign magerSign = MagerScreenManage.Instance.GetCurrentSign();
                if (magerSign != null)
                {
                    Task<JalnoRoGetWarningSettingResult> warningTask = GetWarningSetting(magerSign);
                    warningTask.Wait();
                    var warningSettingResult = warningTask.Result;
                    if (warningSettingResult.ErrorCode != (int)EErrorCode.Succ)
                    {
                        // The server's numeric code is cast directly to EErrorCode, so the caller
                        // sees the screen's own code and WarningConfig keeps its previous value.
                        ret = (EErrorCode)warningSettingResult.ErrorCode;
                        return ret;
                    }

                    if (warningSettingResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        // The whole WarningConfig object is replaced by the returned data, not
                        // merged field by field.
                        magerSign.GetScreenConfig().WarningConfig = warningSettingResult.ReturnData;
                    }
                }
                ret = EErrorCode.Succ;
            }
            catch (JalnoRoAuthException ex0)
            {
                ret = EErrorCode.DtvRequestIllegal;
                LogHelper.Error("<RefreshScreenAllStatus>", ex0);
            }
            catch (Exception ex)
            {
                ret = EErrorCode.MagerRamsIdWrong;
                LogHelper.Error("<RefreshScreenAllStatus>", ex);
            }          
            return ret;
        }

        /// <summary>
        /// Refreshes one group of system settings chosen by settingType, or most groups at once,
        /// and blocks until the fetches finish. A value of 1 fetches only system info. Values 2 to
        /// 7 fetch cloud, connection, NPS, GPS, fan and email settings in that order. A value of 0
        /// fetches those six but not system info. Any other value queues no task, so WaitAll on an
        /// empty array returns at once and Succ comes back with nothing changed. A sub-request that
        /// reports an error is skipped and does not affect the returned code.
        /// </summary>
        public EErrorCode RefreshSystemSetting(int settingType, out CzCellularInfo gsmInfo)
        {
            EErrorCode ret = EErrorCode.Succ;
            // gsmInfo gets a fresh object first so the caller receives a non-null value even when
            // connection settings are not fetched or fail. Only a successful connection result
            // replaces it.
            gsmInfo = new CzCellularInfo();
            try
            {
                JalnoRoSign magerSign = MagerScreenManage.Instance.GetCurrentSign();
                if (magerSign != null)
                {
                    // Tasks with different result types share one list as plain Task, and the
                    // result type is recovered by pattern matching after the waits.
                    List<Task> taskList = new List<Task>();
                    if (settingType == 1)
                    {
                        Task<JalnoRoGetSystemInfoResult> systemInfoTask = GetSystemInfo();
                        taskList.Add(systemInfoTask);
                    }

                    if (settingType == 2 || settingType == 0)
                    {
                        Task<JalnoRoGetCloudConfigResult> cloudSetTask = GetCloudMonitor(magerSign);
                        taskList.Add(cloudSetTask);
                    }

                    if (settingType == 3 || settingType == 0)
                    {
                        Task<JalnoRoGetConnectionResult> connSetTask = GetConnectSetting(magerSign);
                        taskList.Add(connSetTask);
                    }

                    if (settingType == 4 || settingType == 0)
                    {
                        Task<JalnoRoGetNpsConfigResult> npsSetTask = GetNpsConnect(magerSign);
                        taskList.Add(npsSetTask);
                    }

                    if (settingType == 5 || settingType == 0)
                    {
                        Task<JalnoRoGetGpsInfoResult> gpsInfoTask = GetGpsInfo(magerSign);
                        taskList.Add(gpsInfoTask);
                    }

                    if (settingType == 6 || settingType == 0)
                    {
                        Task<JalnoRoGetFanConfigResult> fanConfigTask = GetFanConfig(magerSign);
                        taskList.Add(fanConfigTask);
                    }

                    if (settingType == 7 || settingType == 0)
                    {
                        Task<JalnoRoGetEmailSettingResult> emailInfoTask = GetEmailSetting(magerSign);
                        taskList.Add(emailInfoTask);
                    }

                    // Only settingType 0 can put more than two tasks in the list, and it always
                    // puts six. This branch therefore waits for the first two before waiting for
                    // the other four. Example: for 0, Take(2) gives cloud and connection, and
                    // Skip(2) gives NPS, GPS, fan and email. Every other type waits on its single
                    // task in one call.
                    if (settingType == 0 && taskList.Count > 2)
                    {
                        Task.WaitAll(taskList.Take(2).ToArray());
                        Task.WaitAll(taskList.Skip(2).ToArray());
                    }
                    else
                    {
                        Task.WaitAll(taskList.ToArray());
                    }                  

                    // The config is fetched once and each successful result below is written into
                    // it. Because each result type is added at most once, each branch runs at most
                    // once.
                    JalnoRoJsonModel magerConfig = magerSign.GetScreenConfig();
                    foreach (var item in taskList)
                    {
                        // Pattern matching on the task's generic result type decides which part of
                        // the config a result updates, so the order of the list does not matter
                        // here.
                        if (item is Task<JalnoRoGetSystemInfoResult> systemInfoTask)
                        {
                            var systemInfoResult = systemInfoTask.Result;
                            if (systemInfoResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                MagerScreenManage.Instance.GetCurrentSign().GetMainSystemInfo().SetInformation(systemInfoResult.ReturnData);
                            }
                        }
                        else if (item is Task<JalnoRoGetCloudConfigResult> cloudSetTask)
                        {
                            var cloudSetResult = cloudSetTask.Result;
                            if (cloudSetResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                magerConfig.CloudConfig = cloudSetResult.ReturnData;
                            }
                        }
                        else if (item is Task<JalnoRoGetConnectionResult> connSetTask)
                        {
                            var connSetResult = connSetTask.Result;
                            if (connSetResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                // The connection result is copied field by field into the existing
                                // NetworkConfig instead of replacing that object. The cellular
                                // part goes through Convert rather than plain assignment.
                                CzNetworkIndex networkIndex = connSetResult.ReturnData;
                                CzNetworkConfig networkConfig = magerConfig.NetworkConfig;
                                networkConfig.Internet = networkIndex.Internet;
                                networkConfig.NetList = networkIndex.NetList;
                                networkConfig.WifiLan = networkIndex.WifiLan;
                                networkConfig.WifiHot = networkIndex.WifiHot;
                                networkConfig.Cellular.Convert(networkIndex.Cellular);
                                networkConfig.Router = networkIndex.Router;
                                // The same Cellular object from the response becomes both the
                                // config's GsmInfo and the out value handed to the caller.
                                gsmInfo = magerConfig.GsmInfo = networkIndex.Cellular;
                            }
                        }
                        else if (item is Task<JalnoRoGetNpsConfigResult> npsSetTask)
                        {
                            var npsConnectResult = npsSetTask.Result;
                            if (npsConnectResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                magerConfig.NpsConfig = npsConnectResult.ReturnData;
                            }
                        }
                        else if (item is Task<JalnoRoGetGpsInfoResult> gpsInfoTask)
                        {
                            var gpsInfoResult = gpsInfoTask.Result;
                            if (gpsInfoResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                magerConfig.GpsConfig = gpsInfoResult.ReturnData;
                            }
                        }
                        else if (item is Task<JalnoRoGetFanConfigResult> fanConfigTask)
                        {
                            var fanConfigResult = fanConfigTask.Result;
                            if (fanConfigResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                magerConfig.FanConfig = fanConfigResult.ReturnData;
                            }
                        }
                        else if (item is Task<JalnoRoGetEmailSettingResult> emailInfoTask)
                        {
                            var emaliSettingResult = emailInfoTask.Result;
                            if (emaliSettingResult.ErrorCode == (int)EErrorCode.Succ)
                            {
                                magerConfig.MailConfig = emaliSettingResult.ReturnData;
                            }
                        }
                    }
                }
                // This line is also reached when no sign is current or when sub-requests failed,
                // so Succ here only means that no exception occurred.
                ret = EErrorCode.Succ;
            }
            catch (JalnoRoAuthException ex0)
            {
                // Task.WaitAll reports faulted tasks as an AggregateException, which lands in the
                // general catch below and maps to MagerRamsIdWrong.
                ret = EErrorCode.DtvRequestIllegal;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex0);
            }
            catch (Exception ex)
            {
                ret = EErrorCode.MagerRamsIdWrong;
                LogHelper.Error("<RefreshHubTileStatusInfo>", ex);
            }
            return ret;
        }

        /// <summary>
        /// Reads the original chromaticity (first page, six rows) and the target chromaticity for
        /// targetParam, waits for both together, and then replaces the current screen config's
        /// ChromaticConfig with a new object. The original result is checked first, so when both
        /// requests fail, the original's code is returned. This method does not look up the current
        /// sign, and every exception, whatever its type, maps to MagerRamsIdWrong.
        /// </summary>
        public EErrorCode RefreshChromaticSetting(JalnoRoGetChromaticityParam targetParam)
        {
            EErrorCode ret = EErrorCode.Succ;
            try
            {
                JalnoRoQueryPageListParam param = new JalnoRoQueryPageListParam() { PageNo = 1, RowNums = 6 };
                Task<JalnoRoGetOriginalChromaticityResult> originalTask = GetOriginalChromaticity(param);
                Task<JalnoRoGetTargetChromaticityResult> targetTask = GetTargetChromaticity(targetParam);
                Task.WaitAll(originalTask, targetTask);
                JalnoRoGetTargetChromaticityResult targetResult= targetTask.Result;
                JalnoRoGetOriginalChromaticityResult originalResult = originalTask.Result;
                if (originalResult.ErrorCode!=(int)EErrorCode.Succ)
                {
                    ret = (EErrorCode)originalResult.ErrorCode;
                    return ret;
                }
                if (targetResult.ErrorCode != (int)EErrorCode.Succ)
                {
                    ret = (EErrorCode)targetResult.ErrorCode;
                    return ret;
                }

                // A new config is built on each call, so a field whose module list came back empty
                // stays at its default instead of keeping the earlier value.
                CzChromaticConfig newConfig = new CzChromaticConfig();
                // Only index 0 of each ModuleList is used. Original comes from the original list,
                // while ControlIndex and ChromaticList come from the target list.
                if (originalResult.ReturnData.ModuleList.Count > 0)
                {
                    CzModuleOriginalChrome moduleOrigialChrome = originalResult.ReturnData.ModuleList[0];
                    newConfig.Original = moduleOrigialChrome.Chrome;
                }

                if (targetResult.ReturnData.ModuleList.Count > 0)
                {
                    CzModuleTargetChrome moduleTargetChrome = targetResult.ReturnData.ModuleList[0];
                    newConfig.ControlIndex = moduleTargetChrome.ControlIndex;
                    newConfig.ChromaticList = moduleTargetChrome.ChromeList;
                }
                // The assignment happens only after both codes are Succ, so a failed refresh
                // leaves the previous ChromaticConfig in place.
                MagerScreenManage.Instance.GetCurrentScreenConfig().ChromaticConfig = newConfig;
                ret = EErrorCode.Succ;
            }
            catch (Exception ex)
            {
                ret = EErrorCode.MagerRamsIdWrong;
                LogHelper.Error("<RefreshScreenAllStatus>", ex);
            }
            return ret;
        }

        /// <summary>
        /// 模组布局
        /// </summary>
        public async Task<JalnoRoGetLayoutSettingResult> GetLayoutSetting(JalnoRoSign sign = null)
        {
            // The result starts as NetworkOperationFailed, so running out of attempts, or a
            // TryTimes of zero or less, returns that code.
            JalnoRoGetLayoutSettingResult ret = new JalnoRoGetLayoutSettingResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
            // The optional sign falls back to the current one. Only when that is also missing does
            // the method return MagerRamsIdIllegal, before it touches the connection or the queue.
            if (sign == null)
            {
                sign = MagerScreenManage.Instance.GetCurrentSign();
            }
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            CzConnectInfo conn = sign.GetScreenConnection();
            // The connection sets the number of attempts. Only transport failures and exceptions
            // lead to another attempt; any parsed server reply ends the loop.
            int tryTimes = conn.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The URL is rebuilt on each attempt, so it uses whatever BaseUrl and ApiToken
                    // the connection holds at that moment.
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdGetScreenLayout), conn.ApiToken);
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.PostAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        // SetUrlFail and SetUrlOk record the outcome of each attempt on the shared
                        // connection object.
                        conn.SetUrlFail();
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        continue;
                    }

                    conn.SetUrlOk();
                    // The HTTP body is an envelope whose ReturnData is a JSON string. A body that
                    // does not deserialize ends the method at once with NetworkDataSerializExcept,
                    // with no retry and no queue entry.
                    JalnoRoStrResult strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpResult.ReturnData);
                    if (strResult == null)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkDataSerializExcept;
                        return ret;
                    }
                    if (strResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        // A substring test picks the payload format. Text containing lduSetting is
                        // read as CzScreenLayoutInfo; anything else is read as
                        // CzScreenOldLayoutInfo and converted with ReadOldLayoutInfo.
                        if (strResult.ReturnData.Contains("lduSetting"))
                        {
                            CzScreenLayoutInfo layoutResult = SerializerHelper.DeserializeToObject<CzScreenLayoutInfo>(strResult.ReturnData);
                            if (layoutResult != null)
                            {
                                // A zero-width DviRect is filled from the Screen rectangle when
                                // Screen is present. Example: a width of 0 with Screen at 0,0 and
                                // size 1920 by 1080 gives a DviRect of 0,0,1920,1080. A non-zero
                                // width is kept as received.
                                if (layoutResult.Layout.DviRect.Width == 0)
                                {
                                    if (layoutResult.Layout.Screen!=null)
                                    {
                                        layoutResult.Layout.DviRect.PosX= layoutResult.Layout.Screen.ScreenX;
                                        layoutResult.Layout.DviRect.PosY = layoutResult.Layout.Screen.ScreenY;
                                        layoutResult.Layout.DviRect.Width = layoutResult.Layout.Screen.ScreenWidth;
                                        layoutResult.Layout.DviRect.Height = layoutResult.Layout.Screen.ScreenHeight;
                                    }                                
                                }
                                ret.ReturnData = layoutResult;
                            }
                            // This branch reports Succ even when the layout text deserializes to
                            // null; in that case ReturnData stays unset.
                            ret.ErrorCode = (int)EErrorCode.Succ;
                        }
                        else
                        {                           
                            CzScreenOldLayoutInfo oldLayout= SerializerHelper.DeserializeToObject<CzScreenOldLayoutInfo>(strResult.ReturnData); 
                            // Old-format data counts only when both the object and its Layout are
                            // non-null. Otherwise the code is MagerRamsResultEmpty.
                            if (oldLayout!=null&& oldLayout.Layout != null)
                            {                               
                                CzScreenLayoutInfo newLayout = new CzScreenLayoutInfo();
                                newLayout.ReadOldLayoutInfo(oldLayout); 
                                ret.ReturnData = newLayout;
                                ret.ErrorCode = (int)EErrorCode.Succ;
                            }
                            else
                            {
                                ret.ErrorCode = (int)EErrorCode.MagerRamsResultEmpty;
                            }                               
                        }
                        // Every Succ envelope ends the loop here, whichever format branch set the
                        // code.
                        break;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.First)
                    {
                        // The First code from the server is reported as MagerRamsTokenInvalid, and
                        // the stored ApiToken is cleared before the loop ends.
                        ret.ErrorCode = (int)EErrorCode.MagerRamsTokenInvalid;
                        conn.ApiToken = string.Empty;
                        break;
                    }
                    else
                    {
                        // Any other server code is recorded as NetworkOperationFailed. After
                        // leaving the try, it reaches the break below, so it is not retried.
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    // Exceptions, unlike server error codes, move on to the next attempt. Only the
                    // general exception case is logged.
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    LogHelper.Error("<GetBrightnessData>", ex);
                    continue;
                }

                // Execution arrives here when the try completes normally with an unhandled server
                // code, and this ends the loop without another attempt.
                break;
            }

            // In request mode 3, the command name, the final code (success or failure) and the
            // connection's AppointId are pushed onto RemoteRequestQue.
            if (conn.RequestMode == 3)
            {
                CzRamsRequestParam mRequest = new CzRamsRequestParam();
                mRequest.AppointId = conn.AppointId;
                mRequest.RequestCmd = EMagerRequest.magerHttpCmdGetScreenLayout.ToString();
                mRequest.ReturnCode = ret.ErrorCode;
                RemoteRequestQue.Enqueue(mRequest);
            }

            return ret;
        }

        /// <summary>
        /// 还原布局
        /// </summary>
        public async Task<JalnoRoGetLayoutSettingResult> RestoreLayoutSetting()
        {
            // Sends the reset-layout command and returns the layout the screen reports. The retry
            // loop, URL handling and mode 3 queueing match GetLayoutSetting, but
            // ParseReposoneContent parses the reply and returns the code and the layout together.
            // A MagerRamsTokenInvalid code clears the stored ApiToken. That code and any other
            // non-success code then reach the break after the try, so only transport failures and
            // exceptions are retried.
            JalnoRoGetLayoutSettingResult ret = new JalnoRoGetLayoutSettingResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;

            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            CzConnectInfo conn = sign.GetScreenConnection();
            int tryTimes = conn.TryTimes;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdResetLayoutSetting), conn.ApiToken);
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.PostAsync<JalnoRoResult>(url).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        conn.SetUrlFail();
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        continue;
                    }

                    conn.SetUrlOk();
                    CzScreenLayoutInfo layout;
                    // ret.ErrorCode takes whatever code the parser returns, so deserialization and
                    // token errors reach the caller as the parser reports them.
                    ret.ErrorCode = ParseReposoneContent(httpResult.ReturnData, out layout);
                    if (ret.ErrorCode == (int)EErrorCode.Succ)
                    {
                        ret.ReturnData = layout;
                        break;
                    }
                    else if (ret.ErrorCode == (int)EErrorCode.MagerRamsTokenInvalid)
                    {
                        conn.ApiToken = string.Empty;
                    }                  
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    LogHelper.Error("<GetBrightnessData>", ex);
                    continue;
                }

                break;
            }

            // No path returns early once the sign is found, so every call that reaches the
            // connection is queued in mode 3.
            if (conn.RequestMode == 3)
            {
                CzRamsRequestParam mRequest = new CzRamsRequestParam();
                mRequest.AppointId = conn.AppointId;
                mRequest.RequestCmd = EMagerRequest.magerHttpCmdResetLayoutSetting.ToString();
                mRequest.ReturnCode = ret.ErrorCode;
                RemoteRequestQue.Enqueue(mRequest);
            }
            return ret;
        }       

        /// <summary>
        /// 创建模组映射
        /// </summary>
        public async Task<JalnoRoGetProgressResult> CreateMappingPlan(JalnoRoCreateMappingPlanProgressParam param)
        {
            // Sends param to start a layout mapping plan and returns the progress data from the
            // reply. tryTimes is fixed at 1, so continue and break both end the loop after a
            // single attempt. Transport and envelope failures return at once without marking the
            // connection, and nothing is queued.
            JalnoRoGetProgressResult ret = new JalnoRoGetProgressResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
            // ReturnData starts as an empty progress object, so a failed call still hands back a
            // non-null ReturnData. On success it is replaced by the deserialized data, which may
            // itself be null.
            ret.ReturnData = new CzGetDiagnosisProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            int tryTimes = 1;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    // The connection is read inside the loop, so BaseUrl and ApiToken are used as
                    // they stand when the request is built.
                    CzConnectInfo conn = sign.GetScreenConnection();
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdCreateLayoutMappingPlan), conn.ApiToken);
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.PostAsync(url, param).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        return ret;
                    }

                    JalnoRoStrResult strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpResult.ReturnData);
                    if (strResult == null)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkDataSerializExcept;
                        return ret;
                    }
                    if (strResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        CzGetDiagnosisProgressResponseData ProgressResponse = SerializerHelper.DeserializeToObject<CzGetDiagnosisProgressResponseData>(strResult.ReturnData);
                        ret.ReturnData = ProgressResponse;
                        ret.ErrorCode = (int)EErrorCode.Succ;
                        break;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.First)
                    {
                        // The First code becomes MagerRamsTokenInvalid, and the continue that
                        // follows ends the single-pass loop.
                        ret.ErrorCode = (int)EErrorCode.MagerRamsTokenInvalid;
                        continue;
                    }
                    else
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    // A general exception is logged and then reaches the break below, while an
                    // authentication exception leaves through continue. Either way only one
                    // attempt is made.
                    LogHelper.Error("<GetMappingPlanProgress>", ex);
                }
                break;
            }
            return ret;
        }

        /// <summary>
        /// Reads the screen's current layout mapping plan with a single attempt. A Succ envelope
        /// yields Succ even when the inner text deserializes to null, which leaves ReturnData
        /// unset. The First code is reported as MagerRamsTokenInvalid and clears the stored
        /// ApiToken before the loop ends.
        /// </summary>
        public async Task<JalnoRoGetMappingPlanResult> ReadMappingPlan()
        {
            JalnoRoGetMappingPlanResult ret = new JalnoRoGetMappingPlanResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            int tryTimes = 1;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    CzConnectInfo conn = sign.GetScreenConnection();
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdGetLayoutMappingPlan), conn.ApiToken);
                    // This request uses GetAsync instead of PostAsync and sends no body, unlike
                    // the other requests in this file.
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.GetAsync<JalnoRoStrResult>(url).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        return ret;
                    }

                    JalnoRoStrResult strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpResult.ReturnData);
                    if (strResult == null)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkDataSerializExcept;
                        return ret;
                    }
                    if (strResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        var mapResponse = SerializerHelper.DeserializeToObject<CzScreenLayoutMappingPlanResponse>(strResult.ReturnData);
                        if (mapResponse != null)
                        {
                            ret.ReturnData = mapResponse;
                        }
                        ret.ErrorCode = (int)EErrorCode.Succ;
                        break;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.First)
                    {
                        ret.ErrorCode = (int)EErrorCode.MagerRamsTokenInvalid;
                        conn.ApiToken = string.Empty;
                        continue;
                    }
                    else
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    LogHelper.Error("<ReadMappingPlan>", ex);
                }

                break;
            }

            return ret;
        }

        /// <summary>
        /// Writes param as the screen's layout mapping plan and returns the plan carried by the
        /// reply. It follows the same single-attempt flow and reply handling as ReadMappingPlan,
        /// but sends a POST with the write command.
        /// </summary>
        public async Task<JalnoRoGetMappingPlanResult> SendMappingPlan(JalnoRoMapingPlanParam param)
        {
            JalnoRoGetMappingPlanResult ret = new JalnoRoGetMappingPlanResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;

            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            int tryTimes = 1;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    CzConnectInfo conn = sign.GetScreenConnection();
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdWriteLayoutMappingPlan), conn.ApiToken);
                    // The parameter object is the request body. The reply is parsed into the same
                    // CzScreenLayoutMappingPlanResponse type that ReadMappingPlan returns.
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.PostAsync(url, param).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        return ret;
                    }

                    JalnoRoStrResult strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpResult.ReturnData);
                    if (strResult == null)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkDataSerializExcept;
                        return ret;
                    }

                    if (strResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        var mapResponse = SerializerHelper.DeserializeToObject<CzScreenLayoutMappingPlanResponse>(strResult.ReturnData);
                        if (mapResponse != null)
                        {
                            ret.ReturnData = mapResponse;
                        }
                        ret.ErrorCode = (int)EErrorCode.Succ;
                        break;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.First)
                    {
                        ret.ErrorCode = (int)EErrorCode.MagerRamsTokenInvalid;
                        conn.ApiToken = string.Empty;
                        continue;
                    }
                    else
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    LogHelper.Error("<SendMappingPlan>", ex);
                }

                break;
            }

            return ret;
        }

        /// <summary>
        /// Queries the progress of a mapping plan for param. It uses the same single-attempt flow,
        /// preset empty ReturnData and progress response type as CreateMappingPlan, and differs
        /// only in the command sent.
        /// </summary>
        public async Task<JalnoRoGetProgressResult> GetMappingPlanProgress(JalnoRoGetMappingPlanProgressParam param)
        {
            JalnoRoGetProgressResult ret = new JalnoRoGetProgressResult();
            ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
            ret.ReturnData = new CzGetDiagnosisProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                ret.ErrorCode = (int)EErrorCode.MagerRamsIdIllegal;
                return ret;
            }

            int tryTimes = 1;
            for (int i = 0; i < tryTimes; i++)
            {
                try
                {
                    CzConnectInfo conn = sign.GetScreenConnection();
                    string url = string.Format("{0}/api/layoutSetting?cmd={1}&key={2}", conn.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.magerHttpCmdGetLayoutMapProgress), conn.ApiToken);
                    CzHttpResponseResult httpResult = await HttpOperation.Instance.PostAsync(url, param).ConfigureAwait(false);
                    if (httpResult.Success == false)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                        return ret;
                    }

                    JalnoRoStrResult strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(httpResult.ReturnData);
                    if (strResult == null)
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkDataSerializExcept;
                        return ret;
                    }
                    if (strResult.ErrorCode == (int)EErrorCode.Succ)
                    {
                        // On success the deserialized progress data replaces the preset empty
                        // object, so ReturnData can be null if the text does not deserialize.
                        CzGetDiagnosisProgressResponseData ProgressResponse = SerializerHelper.DeserializeToObject<CzGetDiagnosisProgressResponseData>(strResult.ReturnData);
                        ret.ReturnData = ProgressResponse;
                        ret.ErrorCode = (int)EErrorCode.Succ;
                        break;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.First)
                    {
                        ret.ErrorCode = (int)EErrorCode.MagerRamsTokenInvalid;
                        continue;
                    }
                    else
                    {
                        ret.ErrorCode = (int)EErrorCode.NetworkOperationFailed;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    ret.ErrorCode = (int)EErrorCode.DtvRequestIllegal;
                    continue;
                }
                catch (Exception ex)
                {
                    ret.ErrorCode = (int)EErrorCode.MagerRamsIdWrong;
                    LogHelper.Error("<GetMappingPlanProgress>", ex);
                }
                break;
            }
            return ret;
        }        
    }
}
