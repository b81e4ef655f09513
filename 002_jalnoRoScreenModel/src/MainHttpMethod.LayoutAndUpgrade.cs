/*
 * Configures and upgrades networked devices reached by IP and port, through HTTP calls whose
 * replies come as a JSON envelope whose ReturnData is itself JSON. SendLayoutSetting works in two
 * phases. First it walks every layout port, logs in to each device it needs, reads its MAC and
 * rewrites global port numbers into per-device ones. Then it sends the device list, the layout and
 * an optional save to each device it contacted. A dictionary keyed by IP, built by GetLDUMac
 * during the first phase, holds each device's MAC, login token and port, and decides which devices
 * the second phase reaches. Each synchronous upgrade wrapper hashes a local file, uploads it, then
 * blocks on an async request that starts the device task.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        /// <summary>
        /// Gives a device's MAC, logging in and reading system info only on a cache miss. On a miss
        /// the MAC is also written into the passed LduNetwork, and the IP, MAC, token and port are
        /// added to macMap. The key is the IP alone, so a second LduNetwork with the same IP but
        /// another port hits the entry made for the first one.
        /// </summary>
        private static async Task<LDUMacResult> GetLDUMac(LduNetwork ldu, Dictionary<string, LDUInfo> macMap)
        {
            // A cache hit skips the network entirely and returns the MAC stored for that IP, with
            // error code 0.
            if (macMap.ContainsKey(ldu.IpAddress))
            {
                return new LDUMacResult() { ErrorCode = 0, Mac = macMap[ldu.IpAddress].Mac };
            }

            // The new connection object supplies BaseUrl, Account and Password for this device's
            // login. SetConnection must run first so BaseUrl points at this IP and port.
            CzConnectInfo defCon = new CzConnectInfo(1);
            defCon.SetConnection(ldu.IpAddress, ldu.Port);
            // The token returned here is used at once for GetSystemInfo and is later reused by
            // SendLayoutSetting when it sends settings to the same IP.
            JalnoRoLoginResult token = await Instance.AccountLogin(defCon.BaseUrl, defCon.Account, Instance.CloudUser.UserName, defCon.Password);
            // Nothing is cached on failure, so a later call for the same IP retries the login.
            if (token.ErrorCode != 0) return new LDUMacResult() { ErrorCode = token.ErrorCode, ErrorMsg = "LDU Login Error, LDU IP : " + ldu.IpAddress };

            JalnoRoGetSystemInfoResult t = await Instance.GetSystemInfo(defCon.BaseUrl, token.ReturnData.Token);
            if (t.ErrorCode != 0) return new LDUMacResult() { ErrorCode = t.ErrorCode, ErrorMsg = $"LDU Get System Info Error, LDU IP : {ldu.IpAddress}:{ldu.Port}" };

            ldu.Mac = t.ReturnData.MacAddr;
            // Add is reached only after the ContainsKey check above failed, so the key is absent
            // at this point.
            macMap.Add(ldu.IpAddress, new LDUInfo() { Ip = ldu.IpAddress, Mac = ldu.Mac, Token = token.ReturnData.Token, Port = ldu.Port });
            return new LDUMacResult() { ErrorCode = 0, Mac = macMap[ldu.IpAddress].Mac };
        }

        /// <summary>
        /// Reads a device's status with a GET to /api/status. The reply is parsed in two stages:
        /// the body becomes a JalnoRoStrResult, and that result's ReturnData string becomes
        /// GetSystemInfoResponseData.
        /// </summary>
        public async Task<JalnoRoGetSystemInfoResult> GetSystemInfo(string host, string token)
        {
            #region 构造返回值
            JalnoRoGetSystemInfoResult rst = new JalnoRoGetSystemInfoResult();
            // Preset so that any path that does not set a code still reports RequestError.
            rst.ErrorCode = (int)EErrorCode.RequestError;
            #endregion
            try
            {
                string url = $"{host}/api/status?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.GetSystemInfo)}&key={token}";
                var magerRst = (await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, default(JalnoRoResult)).ConfigureAwait(false));
                // A transport-level failure is reported as HttpReqError, kept apart from errors
                // the device itself returns.
                if (magerRst.Success == false)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpReqError;
                    return rst;
                }
                //解析返回的json数据看magerRst.Content
                JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(magerRst.ReturnData);
                // Success requires both a parsed envelope and an envelope code equal to
                // EErrorCode.Success. Only then is the inner payload parsed.
                if (res != null && (EErrorCode)res.ErrorCode == EErrorCode.Success)
                {
                    GetSystemInfoResponseData temp = SerializerHelper.DeserializeToObject<GetSystemInfoResponseData>(res.ReturnData);
                    if (temp != null)
                    {
                        rst.ReturnData = temp;
                        rst.ErrorCode = (int)EErrorCode.Success;
                    }
                    else
                    {
                        // The envelope reported success, but its payload did not deserialize into
                        // GetSystemInfoResponseData.
                        rst.ErrorCode = (int)EErrorCode.HttpResultTransferError;
                    }
                }
                else
                {
                    // The device error code 255 is reported as HttpTokenExpired. Every other
                    // device error becomes RequestError.
                    if (res.ErrorCode == 255)
                    {
                        rst.ErrorCode = (int)EErrorCode.HttpTokenExpired;
                    }
                    else
                    {
                        rst.ErrorCode = (int)EErrorCode.RequestError;
                    }
                }
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.UnknownMagerError;
                LogHelper.Error("<GetSystemInfo>", ex);
            }
            return rst;
        }

        /// <summary>
        /// 设置设备布局
        /// </summary>
        /// <param name="config"></param>
        /// <param name="DVISetting"></param>
        /// <param name="save">是否保存至FLASH</param>
        /// <returns></returns>
        public async Task<ReqResult> SendLayoutSetting(CzScreenLayoutConfig config, MagerProDviSetting DVISetting, bool save = false)
        {
            // Phase one below rewrites config in place. Port numbers on entry must be global
            // one-based indexes into the port map, and on exit they are local to the owning
            // device. Calling this twice on the same config therefore converts numbers that are
            // already local.
            string errorMsg = string.Empty;

            // portMap is indexed by the zero-based global port index and yields the LduNetwork
            // that owns that port.
            var portMap = DVISetting.GetPortIpMap();
            // macMap lives for this call only. It is filled while ports are checked and then
            // drives the sending loop, so only devices looked up here receive settings.
            Dictionary<string, LDUInfo> macMap = new Dictionary<string, LDUInfo>();

            // 确保所有用到的LDU都有MAC
            foreach (CzLduInfo ldu in config.ScreenLdus)
            {
                // The MAC is fetched once per CzLduInfo, from the device that owns its first
                // listed port. That MAC becomes ldu.LduMac.
                bool getLDUMac = false;
                foreach (var port in ldu.LduPorts)
                {
                    int portIdx = port.PortNo - 1;
                    // The owning network must be read with the global index before PortNo is
                    // rewritten below.
                    LduNetwork lduInfo = portMap[portIdx];

                    if (!getLDUMac)
                    {
                        LDUMacResult ldumacRst = await GetLDUMac(lduInfo, macMap);
                        if (ldumacRst.ErrorCode != 0)
                        {
                            errorMsg = ldumacRst.ErrorMsg;
                            return new ReqResult { ErrorCode = ldumacRst.ErrorCode, ErrorMsg = errorMsg };
                        }

                        ldu.LduMac = ldumacRst.Mac;
                        getLDUMac = true;
                    }

                    // Converts the global port number into one relative to the owning device. For
                    // example, if GetLDUBeginIdx returns 8 and PortNo was 11, then portIdx is 10
                    // and PortNo becomes 10 - 8 + 1 = 3.
                    port.PortNo = portIdx - MagerProDviSetting.GetLDUBeginIdx(portMap, lduInfo) + 1;

                    // 创建背板配置
                    if (ldu.LduSetting.IsBackup == 0)
                    {
                        // A port already flagged as a backup keeps no target port and no MAC.
                        if (port.BackupInfo.IsBackup == 1)
                        {
                            port.BackupInfo.PortNo = 0;
                            port.BackupInfo.BackupMac = string.Empty;
                            continue;
                        }
                        else
                        {
                            // Backup PortNo 0 means no backup target, so the port is left as is.
                            if (port.BackupInfo.PortNo == 0)
                            {
                                continue;
                            }

                            // The backup target is also a global one-based port. It is made local
                            // to the device that owns the target port, which may differ from this
                            // port's device.
                            int dstPort = port.BackupInfo.PortNo - 1;
                            LduNetwork dstLDU = portMap[dstPort];
                            // The target is on this same device, so only a local port number is
                            // stored and BackupMac stays empty.
                            if (dstLDU == lduInfo)
                            {
                                port.BackupInfo.PortNo = dstPort - MagerProDviSetting.GetLDUBeginIdx(portMap, lduInfo) + 1;
                                port.BackupInfo.BackupMac = string.Empty;
                                continue;
                            }

                            // The target sits on another device. Its port is made local to that
                            // device, and that device's MAC is fetched, which also adds it to
                            // macMap so it receives settings later.
                            port.BackupInfo.PortNo = dstPort - MagerProDviSetting.GetLDUBeginIdx(portMap, dstLDU) + 1;
                            LDUMacResult macRst = await GetLDUMac(dstLDU, macMap);
                            if (macRst.ErrorCode != 0)
                            {
                                errorMsg = macRst.ErrorMsg;
                                return new ReqResult { ErrorCode = macRst.ErrorCode, ErrorMsg = errorMsg };
                            }
                            port.BackupInfo.BackupMac = macRst.Mac;
                            // A lookup that succeeded but produced an empty MAC still aborts the
                            // whole call, with RequestError.
                            if (string.IsNullOrEmpty(port.BackupInfo.BackupMac))
                            {
                                errorMsg = "Backup LDU Get MAC Error, LDU IP : " + dstLDU.IpAddress;
                                return new ReqResult { ErrorCode = (int)EErrorCode.RequestError, ErrorMsg = errorMsg };
                            }
                        }
                    }
                    else
                    {
                        // Ports of an LDU whose setting has IsBackup nonzero are all flagged as
                        // backups with the target cleared.
                        port.BackupInfo.IsBackup = 1;
                        port.BackupInfo.PortNo = 0;
                        port.BackupInfo.BackupMac = string.Empty;
                    }
                }
            }

            // 避免报错, 写一下文件方便测试
            try
            {
                // Writes the rewritten config as indented JSON to NewStruct/SendData.json,
                // relative to the working directory. Any exception is swallowed so the send still
                // goes ahead.
                File.WriteAllText("NewStruct/SendData.json", JsonConvert.SerializeObject(config, Formatting.Indented));
            }
            catch (Exception)
            {
            }

            // The device list covers every LDU network of every DVI setting, not just those used
            // by the layout. The same list is sent to each contacted device.
            CzLduConfig dviConfig = new CzLduConfig();
            dviConfig.LduList = new List<JalnoRoLduSetting>();
            foreach (var setting in DVISetting.DviSettings)
            {
                foreach (var ip in setting.LDUNetworks)
                {
                    JalnoRoLduSetting ldu = new JalnoRoLduSetting();
                    ldu.Ip = ip.IpAddress;
                    ldu.Mac = ip.Mac;
                    ldu.Name = ip.Name;

                    dviConfig.LduList.Add(ldu);
                }
            }

            // For each cached IP, the stored token is reused and three steps run in order: device
            // settings, then layout, then the optional save. The first failure returns at once, so
            // devices handled earlier keep what they already received.
            foreach (var lduInfo in macMap)
            {
                CzConnectInfo con = new CzConnectInfo(1);
                con.SetConnection(lduInfo.Key, lduInfo.Value.Port);
                // ApiToken is set from the token that GetLDUMac cached, so no second login happens
                // here.
                con.ApiToken = lduInfo.Value.Token;

                JalnoRoGetLduSettingResult res = await Instance.SetLduSetting2(dviConfig, con.BaseUrl, con.ApiToken);
                if (res.ErrorCode != 0)
                {
                    return new ReqResult { ErrorCode = res.ErrorCode, ErrorMsg = $"Send LDU Setting Error, LDU IP : {lduInfo.Key}" };
                }

                // Calls the host-based overload, which sends the whole layout config to this
                // device.
                EErrorCode layoutRet = await Instance.SendLayoutSetting(con.BaseUrl, con.ApiToken, config);
                if (layoutRet != EErrorCode.Success)
                {
                    return new ReqResult { ErrorCode = (int)layoutRet, ErrorMsg = $"Send LDU Layout Error, LDU IP : " + lduInfo.Key };
                }
                if (save)
                {
                    // Runs only when save is true, and only after the layout was accepted by this
                    // device.
                    var saveRes = await Instance.SaveCurrentLayoutSetting(con.BaseUrl, con.ApiToken);
                    if (saveRes.ErrorCode != 0)
                    {
                        return new ReqResult { ErrorCode = saveRes.ErrorCode, ErrorMsg = $"Save LDU Layout Error, LDU IP : " + lduInfo.Key };
                    }
                }
            }

            // Reached only when every contacted device accepted each step. If macMap is empty
            // nothing is sent and this still reports 0.
            return new ReqResult() { ErrorCode = 0 };
        }

        /// <summary>
        /// 设置Ldu信号
        /// </summary>
        /// <param name="param"></param>
        /// <param name="baseUrl"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetLduSettingResult> SetLduSetting2(CzLduConfig param, string baseUrl, string token)
        {
            #region 构造返回值
            // ReturnData starts as an empty config so callers see a non-null value on failure
            // paths.
            JalnoRoGetLduSettingResult rst = new JalnoRoGetLduSettingResult();
            rst.ReturnData = new CzLduConfig();
            #endregion
            var i = 0;
            // The loop body runs at most once, because every path inside ends in break or return.
            while (i < 1)
            {
                try
                {
                    string url = $"{baseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.SetLduSetting)}&key={token}";
                    // Posts the device list as the request body. Transport failure here maps to
                    // RequestError rather than HttpReqError.
                    var magerRst = (await HttpOperation.Instance.PostAsync<CzLduConfig>(url, param).ConfigureAwait(false));
                    if (magerRst.Success == false)
                    {
                        rst.ErrorCode = (int)EErrorCode.RequestError;
                        return rst;
                    }
                    //解析返回的json数据看magerRst.Content
                    JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(magerRst.ReturnData);
                    // An unparseable envelope returns HttpResultTransferError at once.
                    if (res == null)
                    {
                        rst.ErrorCode = (int)EErrorCode.HttpResultTransferError;
                        return rst;
                    }

                    if ((EErrorCode)res.ErrorCode == EErrorCode.Success)
                    {
                        // On success ReturnData is replaced with the config parsed from the
                        // device's reply.
                        rst.ReturnData = SerializerHelper.DeserializeToObject<CzLduConfig>(res.ReturnData);
                        rst.ErrorCode = (int)EErrorCode.Success;
                        break;
                    }
                    else
                    {
                        // The device error code 255 maps to HttpTokenExpired and returns at once.
                        // Other device errors fall through to RequestError.
                        if (res.ErrorCode == 255)
                        {
                            rst.ErrorCode = (int)EErrorCode.HttpTokenExpired;
                            return rst;
                        }

                        rst.ErrorCode = (int)EErrorCode.RequestError;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    // Exceptions are turned into error codes, and the trailing break then ends the
                    // single pass.
                    rst.ErrorCode = (int)EErrorCode.HttpTokenError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknownMagerError;
                    LogHelper.Error("<SetGps>", ex);
                }
                break;
            }
            return rst;
        }

        /// <summary>
        /// 发送布局设置
        /// </summary>
        /// <param name="host"></param>
        /// <param name="apiToken"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public async Task<EErrorCode> SendLayoutSetting(string host, string apiToken, CzScreenLayoutConfig config)
        {
            // Sends one layout to one device and returns a plain EErrorCode instead of a result
            // object.
            EErrorCode rst = EErrorCode.Success;
            try
            {
                // Works on a clone so the version stamp does not change the caller's config, which
                // SendLayoutSetting sends unchanged to each device in turn.
                CzScreenLayoutConfig temp = SerializerHelper.Clone(config);
                // The stamp combines MagerScreenManage.Instance.Version with the current local
                // time in ISO form, so each device receives the time of its own send.
                temp.MagerVersion = $"MagerPro v{MagerScreenManage.Instance.Version} {ConvertHelper.ToIsoDateString(DateTime.Now)}";

                string layoutSettingUrl = $"{host}/api/layoutSetting?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.SetLayoutSetting)}&key={apiToken}";
                // Passes longerOT as the last argument, as the upgrade requests do, unlike the
                // shorter calls in this file.
                var ret = (await HttpOperation.Instance.PostAsync<CzScreenLayoutConfig>(layoutSettingUrl, temp, string.Empty, longerOT).ConfigureAwait(false));
                if (ret.Success == false)
                {
                    rst = EErrorCode.RequestError;
                    return rst;
                }
                JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(ret.ReturnData);
                // A reply that does not parse returns HttpResultTransferError.
                if (res == null)
                {
                    rst = EErrorCode.HttpResultTransferError;
                    return rst;
                }
                // Only device code 0 counts as success. Every other code, 255 included, becomes
                // RequestError, so this method never reports HttpTokenExpired.
                rst = res.ErrorCode == 0 ? EErrorCode.Success : EErrorCode.RequestError;
            }
            catch (JalnoRoAuthException)
            {
                rst = EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                rst = EErrorCode.UnknownMagerError;
                LogHelper.Error("<SendLayoutSetting>", ex);
            }

            return rst;
        }

        /// <summary>
        /// 保存布局设置
        /// </summary>
        /// <param name="host"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetLayoutSettingResult> SaveCurrentLayoutSetting(string host, string token)
        {
            #region 构造返回值
            // Preset so that any path that does not set a code still reports RequestError.
            JalnoRoGetLayoutSettingResult rst = new JalnoRoGetLayoutSettingResult();
            rst.ErrorCode = (int)EErrorCode.RequestError;
            #endregion
            var i = 0;
            // The loop body runs once: success breaks, early failures return, and the trailing
            // break ends the exception paths.
            while (i < 1)
            {
                try
                {
                    string layoutSettingUrl = $"{host}/api/layoutSetting?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.SaveLayoutSetting)}&key={token}";
                    // Posts with no body. The command in the query string alone tells the device
                    // to save its current layout.
                    var ret = (await HttpOperation.Instance.PostAsync<JalnoRoResult>(layoutSettingUrl, default(JalnoRoResult)).ConfigureAwait(false));
                    if (ret.Success == false)
                    {
                        rst.ErrorCode = (int)EErrorCode.RequestError;
                        return rst;
                    }
                    JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(ret.ReturnData);
                    if (res == null)
                    {
                        rst.ErrorCode = (int)EErrorCode.HttpResultTransferError;
                        return rst;
                    }
                    // A device code of 0 counts as success even when the payload does not parse.
                    // In that case ReturnData stays unset.
                    if (res.ErrorCode == 0)
                    {
                        CzScreenLayoutInfo tempLayout = SerializerHelper.DeserializeToObject<CzScreenLayoutInfo>(res.ReturnData);
                        if (tempLayout != null)
                        {
                            rst.ReturnData = tempLayout;
                            rst.ReturnData.MagerVersion = tempLayout.MagerVersion;
                        }
                        rst.ErrorCode = (int)EErrorCode.Success;
                        break;
                    }
                    else
                    {
                        // The device error code 255 maps to HttpTokenExpired and returns at once.
                        // Other device errors become RequestError.
                        if (res.ErrorCode == 255)
                        {
                            rst.ErrorCode = (int)EErrorCode.HttpTokenExpired;
                            return rst;
                        }

                        rst.ErrorCode = (int)EErrorCode.RequestError;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpTokenError;
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.UnknownMagerError;
                    LogHelper.Error("<GetBrightnessData>", ex);
                }
                break;
            }
            return rst;
        }

        /// <summary>
        /// 背板升级
        /// </summary>
        /// <param name="baseUrl">背板地址</param>
        /// <param name="token">token</param>
        /// <param name="filePath"></param>
        /// <param name="hubList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoHubUpgrade(string baseUrl, string token, string filePath, List<CzHubPos> hubList, out long taskId, out int progress)
        {
            // Blocking hub upgrade. It hashes the file, uploads it, then starts the device task.
            // taskId and progress stay 0 unless every step succeeds.
            EErrorCode res = EErrorCode.Success;
            taskId = 0;
            progress = 0;
            try
            {
                // The MD5 is computed from the local file, then passed to the upload and put in
                // the upgrade request.
                string md5 = Md5Helper.GetMD5WithFilePath(filePath);
                string tempFilePath;
                // The upload returns a device-side path in tempFilePath. The upgrade request
                // refers to that path, not to the file contents, so the upload must succeed first.
                res = UploadTemporaryFile(baseUrl, token, filePath, Path.GetFileName(filePath), md5, out tempFilePath);
                if (res != EErrorCode.Success)
                {
                    return res;
                }

                //构造请求对象
                JalnoRoHubUpgradeParam param = new JalnoRoHubUpgradeParam();
                param.FilePath = tempFilePath;
                param.MD5Code = md5;
                param.HubList = hubList;
                Task<JalnoRoDoTaskResult> task = DoHubUpgrade(baseUrl, token, param);
                // Blocks the calling thread on the async overload. The awaited call inside that
                // overload uses ConfigureAwait(false), so its continuation does not post back to a
                // captured context.
                task.Wait();
                // The result's int code is cast back to EErrorCode. The task id and progress are
                // read only on success.
                res = (EErrorCode)task.Result.ErrorCode;
                if (res == EErrorCode.Success)
                {
                    taskId = task.Result.ReturnData.TaskId;
                    progress = task.Result.ReturnData.Progress;
                }
            }
            catch (JalnoRoAuthException)
            {
                res = EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                res = EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoHubUpgrade>", ex);
            }
            return res;
        }

        /// <summary>
        /// 模块升级
        /// </summary>
        /// <param name="baseUrl">背板地址</param>
        /// <param name="token">token</param>
        /// <param name="filePath"></param>
        /// <param name="tileList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoModuleUpgrade(string baseUrl, string token, string filePath, List<CzTilePos> tileList, out long taskId, out int progress)
        {
            // Blocking tile upgrade. It follows the hub steps: hash, upload, start the device
            // task, and fill taskId and progress only on success.
            EErrorCode res = EErrorCode.Success;
            taskId = 0;
            progress = 0;
            try
            {
                string md5 = Md5Helper.GetMD5WithFilePath(filePath);
                string tempFilePath;
                // Uploads under the file's own name. A failure returns the upload's code, with
                // taskId and progress left at 0.
                res = UploadTemporaryFile(baseUrl, token, filePath, System.IO.Path.GetFileName(filePath), md5, out tempFilePath);
                if (res != EErrorCode.Success)
                {
                    return res;
                }

                //构造请求对象
                JalnoRoTileUpgradeParam param = new JalnoRoTileUpgradeParam();
                param.FilePath = tempFilePath;
                param.MD5Code = md5;
                param.TileList = tileList;
                // Blocks on the async tile upgrade, so this call returns only after the device has
                // answered the start request.
                Task<JalnoRoDoTaskResult> task = DoModuleUpgrade(baseUrl, token, param);
                task.Wait();
                res = (EErrorCode)task.Result.ErrorCode;
                if (res == EErrorCode.Success)
                {
                    taskId = task.Result.ReturnData.TaskId;
                    progress = task.Result.ReturnData.Progress;
                }
            }
            catch (JalnoRoAuthException)
            {
                res = EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                res = EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoModuleUpgrade>", ex);
            }
            return res;
        }

        /// <summary>
        /// Tile升级
        /// </summary>
        /// <param name="baseUrl">背板地址</param>
        /// <param name="token">token</param>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoModuleUpgrade(string baseUrl, string token, JalnoRoTileUpgradeParam param)
        {
            #region 构造返回值
            // Posts a tile upgrade request to /api/maintenance. Preset values mean a non-null,
            // empty ReturnData and RequestError unless the device reports success.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.RequestError;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            #endregion
            try
            {
                string doTaskUrl = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.DoModuleUpgrade)}&key={token}";
                // Uses the longer timeout value. Transport failure maps to HttpReqError.
                var magerRst = (await HttpOperation.Instance.PostAsync<JalnoRoTileUpgradeParam>(doTaskUrl, param, string.Empty, longerOT).ConfigureAwait(false));
                if (magerRst.Success == false)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpReqError;
                    return rst;
                }
                //解析返回的json数据看magerRst.Content
                JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(magerRst.ReturnData);
                if (res == null)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpResultTransferError;
                    return rst;
                }
                // On success the reply's payload supplies TaskId and Progress, which the blocking
                // wrapper copies into its out parameters.
                if ((EErrorCode)res.ErrorCode == EErrorCode.Success)
                {
                    rst.ReturnData = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(res.ReturnData);
                    rst.ErrorCode = (int)EErrorCode.Success;
                }
                else
                {
                    // The device error code 255 maps to HttpTokenExpired. Other device errors
                    // become RequestError.
                    if (res.ErrorCode == 255)
                    {
                        rst.ErrorCode = (int)EErrorCode.HttpTokenExpired;
                    }
                    else
                    {
                        rst.ErrorCode = (int)EErrorCode.RequestError;
                    }
                }
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoTileUpgrade>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Hub升级
        /// </summary>
        /// <param name="baseUrl">背板地址</param>
        /// <param name="token">token</param>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> DoHubUpgrade(string baseUrl, string token, JalnoRoHubUpgradeParam param)
        {
            #region 构造返回值
            // Hub counterpart of the tile request, with the same presets, the longer timeout and
            // the same mapping of error codes.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.RequestError;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            #endregion
            try
            {
                string doTaskUrl = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.DoHubUpgrade)}&key={token}";
                var magerRst = (await HttpOperation.Instance.PostAsync<JalnoRoHubUpgradeParam>(doTaskUrl, param, string.Empty, longerOT).ConfigureAwait(false));
                if (magerRst.Success == false)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpReqError;
                    return rst;
                }
                //解析返回的json数据看magerRst.Content
                JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(magerRst.ReturnData);
                if (res == null)
                {
                    rst.ErrorCode = (int)EErrorCode.HttpResultTransferError;
                    return rst;
                }
                // res is known to be non-null here, so this branch depends only on the device
                // code.
                if (res != null && (EErrorCode)res.ErrorCode == EErrorCode.Success)
                {
                    rst.ReturnData = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(res.ReturnData);
                    rst.ErrorCode = (int)EErrorCode.Success;
                }
                else
                {
                    // The device error code 255 maps to HttpTokenExpired. Other device errors
                    // become RequestError.
                    if (res.ErrorCode == 255)
                    {
                        rst.ErrorCode = (int)EErrorCode.HttpTokenExpired;
                    }
                    else
                    {
                        rst.ErrorCode = (int)EErrorCode.RequestError;
                    }
                }
            }
            catch (JalnoRoAuthException)
            {
                rst.ErrorCode = (int)EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoHubUpgrade>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Tile复位
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="token"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoTileReset(string baseUrl, string token, JalnoRoTileResetParam param)
        {
            // Sends a tile reset and reports only a code, with no payload kept from the reply. The
            // preset Success is overwritten on every path that reaches the device.
            EErrorCode rst = EErrorCode.Success;
            try
            {
                string doTaskUrl = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest.DoTileReset)}&key={token}";
                // Uses longOT, not the longerOT used by the upgrade requests.
                var magerRst = (await HttpOperation.Instance.PostAsync<JalnoRoTileResetParam>(doTaskUrl, param, string.Empty, longOT).ConfigureAwait(false));
                if (magerRst.Success == false)
                {
                    rst = EErrorCode.HttpReqError;
                    return rst;
                }
                //解析返回的json数据看magerRst.Content
                JalnoRoStrResult res = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(magerRst.ReturnData);
                if (res == null)
                {
                    rst = EErrorCode.HttpResultTransferError;
                    return rst;
                }
                // res is non-null here. Device code Success gives Success, 255 gives
                // HttpTokenExpired, and anything else gives RequestError.
                if (res != null && (EErrorCode)res.ErrorCode == EErrorCode.Success)
                {
                    rst = EErrorCode.Success;
                }
                else
                {
                    if (res.ErrorCode == 255)
                    {
                        rst = EErrorCode.HttpTokenExpired;
                    }
                    else
                    {
                        rst = EErrorCode.RequestError;
                    }
                }
            }
            catch (JalnoRoAuthException)
            {
                rst = EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                rst = EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoTileReset>", ex);
            }
            return rst;
        }

        /// <summary>
        /// 风扇升级
        /// </summary>
        /// <param name="baseUrl">背板地址</param>
        /// <param name="token">token</param>
        /// <param name="filePath"></param>
        /// <param name="fanList"></param>
        /// <param name="taskId"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public EErrorCode DoFanUpgrade(string baseUrl, string token, string filePath, List<CzFanPos> fanList, out long taskId, out int progress)
        {
            // Blocking fan upgrade that follows the hub and tile steps: hash, upload, start the
            // task, and fill taskId and progress only on success.
            EErrorCode res = EErrorCode.Success;
            taskId = 0;
            progress = 0;
            try
            {
                string md5 = Md5Helper.GetMD5WithFilePath(filePath);
                string tempFilePath;
                // A failed upload returns its code at once, leaving taskId and progress at 0.
                res = UploadTemporaryFile(baseUrl, token, filePath, System.IO.Path.GetFileName(filePath), md5, out tempFilePath);
                if (res != EErrorCode.Success)
                {
                    return res;
                }

                //构造请求对象
                JalnoRoFanUpgradeParam param = new JalnoRoFanUpgradeParam();
                param.FilePath = tempFilePath;
                param.MD5Code = md5;
                param.FanList = fanList;
                // Blocks until the async fan request returns. Its ErrorCode is read as an
                // EErrorCode, as in the hub and tile wrappers.
                Task<JalnoRoDoTaskResult> task = DoFanUpgrade(baseUrl, token, param);
                task.Wait();
                res = (EErrorCode)task.Result.ErrorCode;
                if (res == EErrorCode.Success)
                {
                    // TaskId and Progress come from the reply payload and are copied only when the
                    // code is Success.
                    taskId = task.Result.ReturnData.TaskId;
                    progress = task.Result.ReturnData.Progress;
                }
            }
            catch (JalnoRoAuthException)
            {
                res = EErrorCode.HttpTokenError;
            }
            catch (Exception ex)
            {
                res = EErrorCode.UnknownMagerError;
                LogHelper.Error("<DoFanUpgrade>", ex);
            }
            return res;
        }
    }
}
