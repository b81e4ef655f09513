/*
 * Each public method here sends one maintenance or display command to the screen that
 * MagerScreenManage currently selects, and turns the reply into an error code or a result object.
 * They share one pattern: get the current sign and its CzConnectInfo, build a URL from BaseUrl,
 * the command string and ApiToken, then make up to TryTimes attempts. A transport failure calls
 * SetUrlFail and tries again, and a reply calls SetUrlOk before it is parsed. When the
 * connection's RequestMode marks a central-control customer query, every method except the
 * progress query queues a CzRamsRequestParam history record on RemoteRequestQue. DoSystemBackup
 * runs GetBackupPath and then downloads the file, and DoSystemRestore may first upload a local
 * file before it asks for the restore.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        /// <summary>
        /// 系统备份的文件列表
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoGetSystenBackupListResult> GetSystemBackupList()
        {
            // The result starts as 未知异常, so if TryTimes is zero or less and no attempt runs, that
            // is the code returned.
            JalnoRoGetSystenBackupListResult rst = new JalnoRoGetSystenBackupListResult();
            rst.ErrorCode = (int)EErrorCode.未知异常;
            // Without a current sign there is no connection to use, so the method returns 无法连接到屏幕
            // at once and queues no history record.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.无法连接到屏幕;
                return rst;
            }

            // TryTimes limits the attempts; with 3, at most three GET requests are made. Only
            // transport failures and exceptions reach the next attempt, and any parsed reply ends
            // the loop.
            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    // The URL is built inside the loop, so each attempt uses the BaseUrl and
                    // ApiToken the connection holds at that moment.
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.获取系统备份文件列表), con.ApiToken);
                    var result = await HttpOperation.Instance.GetAsync<JalnoRoStrResult>(url, null, string.Empty, 0).ConfigureAwait(false);

                    if (!result.Success)
                    {
                        // After a transport failure the connection is marked failed and the loop
                        // retries. If every attempt fails this way, the returned code stays 连接超时.
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.连接超时;//连接不上
                        continue;
                    }


                    // The request reached the screen, so the connection is marked good before the
                    // body is parsed.
                    con.SetUrlOk();

                    //结果解析
                    JalnoRoGetSystemBackupListResponseData tt;
                    // ParseReposoneContent both gives the error code and fills tt. tt is copied
                    // into the result only when the code is 成功.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out tt);


                    if (rst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst.ReturnData = tt;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.未授权)
                    {
                        // An unauthorised reply clears the stored token. The code then reaches the
                        // break after the try block, so this call does not retry and returns 未授权.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //api令牌失效，需要重新登录
                    rst.ErrorCode = (int)EErrorCode.无法登录屏幕;
                    // An auth exception records 无法登录屏幕 and moves to the next attempt, which builds
                    // its URL again from the current token.
                    continue;
                }
                catch (Exception err)
                {
                    rst.ErrorCode = (int)EErrorCode.处理失败;
                    LogHelper.Error("<GetSystemBackupList>", err);
                    // Other exceptions are logged and retried. If the last attempt throws, 处理失败 is
                    // what gets returned.
                    continue;
                }
                //如果没有异常获得正确的返回则跳出循环
                break;
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                // The history record carries the appointment id, the command name and the final
                // error code. It is queued after the loop, so it shows only the last attempt's
                // outcome.
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.获取系统备份文件列表.ToString(),
                    ReturnCode = rst.ErrorCode,
                };

                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 进行系统备份
        /// </summary>
        /// <param name="savePath">备份数据存储路径</param>
        /// <param name="token"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoSystemBackup(string savePath, CancellationToken token, EventHandler<HttpProgressEventArgs> cb)
        {
            // The code starts at 成功 and each exit from the loop overwrites it with the outcome of
            // the last attempt.
            EErrorCode rst = EErrorCode.成功;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.无法连接到屏幕;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    // Cancellation is checked before the backup request and again before the
                    // download, so a cancel between steps ends with 用户取消操作.
                    if (token.IsCancellationRequested)
                    { rst = EErrorCode.用户取消操作; break; }
                    // Fixed progress values of 5 and then 20 are reported around the backup-path
                    // request, labelled "path". Byte counts are zero because nothing has been
                    // downloaded yet.
                    cb?.Invoke(this, new HttpProgressEventArgs(5, "path", 0L, 0L));
                    // GetBackupPath catches every exception on its own, so an auth failure in its
                    // POST comes back as 处理失败, not as a JalnoRoAuthException. It then ends the
                    // loop through the branch below.
                    var backuppathPost = await GetBackupPath(con);

                    cb?.Invoke(this, new HttpProgressEventArgs(20, "path", 0L, 0L));
                    // Only 连接超时 from GetBackupPath is retried. Any other code that is not 成功 is
                    // passed to the caller unchanged and stops the loop.
                    if (backuppathPost.ErrorCode == (int)EErrorCode.连接超时)
                    {
                        rst = EErrorCode.连接超时;
                        con.SetUrlFail();
                        continue;
                    }
                    else if (backuppathPost.ErrorCode != (int)EErrorCode.成功)
                    {
                        rst = (EErrorCode)backuppathPost.ErrorCode;
                        break;
                    }


                    if (token.IsCancellationRequested)
                    { rst = EErrorCode.用户取消操作; break; }
                    // ReturnData of the server's reply is deserialized a second time as
                    // BackupFileResponseData. If that gives null, the result is 未知异常 and no retry
                    // follows.
                    BackupFileResponseData bfrd = SerializerHelper.DeserializeToObject<BackupFileResponseData>(backuppathPost.ReturnData);
                    if (bfrd != null)
                    {
                        // The download URL joins BaseUrl and the returned FilePath with a slash. A
                        // BaseUrl B and a FilePath P give "B/P".
                        string url = string.Format("{0}/{1}", con.BaseUrl, bfrd.FilePath);

                        // The cancellation token and the progress callback are passed on, so the
                        // download itself reports progress and can be cancelled.
                        var downloadResult = await HttpOperation.Instance.DownloadFileAsync(url, string.Empty, savePath, token, cb).ConfigureAwait(false);
                        if (!downloadResult.Success)
                        {
                            rst = EErrorCode.未知异常;
                        }
                        else
                        {
                            rst = EErrorCode.成功;
                        }
                        // The loop ends whatever the download outcome, so a failed download is
                        // reported as 未知异常 and not tried again.
                        break;
                    }
                    else
                    {
                        rst = EErrorCode.未知异常;
                        break;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst = EErrorCode.无法登录屏幕;
                    // An auth exception from the steps after GetBackupPath, such as the download,
                    // records 无法登录屏幕 and retries the whole sequence from the backup request.
                    continue;
                }
                catch (Exception err)
                {
                    rst = EErrorCode.处理失败;
                    LogHelper.Error("<DoSystemBackup>", err);
                    continue;
                }
                //达到正确的效果后退出
                break;
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.进行系统备份.ToString(),
                    ReturnCode = (int)rst,
                };

                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }


        /// <summary>
        /// 获取系统备份文件
        /// </summary>
        /// <returns></returns>
        private async Task<JalnoRoStrResult> GetBackupPath(CzConnectInfo con)
        {
            // The return value starts as 未知异常 and is replaced by a more specific code on each
            // failure path.
            JalnoRoStrResult backupFilePost = new JalnoRoStrResult();

            backupFilePost.ErrorCode = (int)EErrorCode.未知异常;
            try
            {
                // The backup command is sent as a POST with no body. The longerOT timeout is used
                // because the screen creates the backup before it replies.
                string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.进行系统备份), con.ApiToken);
                var backuppathPost = await HttpOperation.Instance.PostAsync<JalnoRoStrResult>(url, null, string.Empty, longerOT).ConfigureAwait(false);

                // Any unsuccessful transport result is reported as 连接超时, the one code
                // DoSystemBackup retries on.
                if (!backuppathPost.Success)
                {
                    backupFilePost.ErrorCode = (int)EErrorCode.连接超时;
                    return backupFilePost;
                }

                // The response body is itself a JalnoRoStrResult. A body that cannot be
                // deserialized is reported as 没有找到上传的文件.
                var result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(backuppathPost.ReturnData);
                if (result == null)
                {
                    backupFilePost.ErrorCode = (int)EErrorCode.没有找到上传的文件;
                    return backupFilePost;
                }

                // The server's own result is returned as it stands. DoSystemBackup compares its
                // ErrorCode with EErrorCode values, and its ReturnData holds the serialized file
                // path.
                return result;
            }
            catch (Exception err)
            {
                // This catch also takes auth exceptions, which all become 处理失败 and are logged
                // under the DoSystemBackup tag.
                backupFilePost.ErrorCode = (int)EErrorCode.处理失败;
                LogHelper.Error("<DoSystemBackup>", err);
            }
            finally
            {
                // The finally block runs on every exit, including the early returns inside try, so
                // a collection is forced after each backup-path request.
                GC.Collect();
            }
            return backupFilePost;

        }

        /// <summary>
        /// 系统恢复
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DoSystemRestore(string localPath, string serverPath)
        {
            EErrorCode rst = EErrorCode.成功;
            JalnoRoSystemUpgradeParam param = new JalnoRoSystemUpgradeParam();
            // A server path takes priority. The local file is used only when serverPath is null or
            // empty, and with neither set the method returns 没有找到上传的文件.
            if (!string.IsNullOrEmpty(serverPath))
            {
                param.FilePath = serverPath;
            }
            else if (!string.IsNullOrEmpty(localPath))
            {
                //先上传文件，拿到替换的路径后再调用恢复方法
                string md5 = Md5Helper.GetMD5WithFilePath(localPath);
                
                // The local file is uploaded with its MD5 before the current sign is checked, so
                // the upload happens even when the later sign check fails. Its remote path becomes
                // the restore target.
                rst = UploadTemporaryFile(localPath, Path.GetFileName(localPath), md5, out string remotePath);
                if (rst != EErrorCode.成功) { return rst; }
                param.FilePath = remotePath;
            }
            else
            {
                return EErrorCode.没有找到上传的文件;
            }
            // A missing sign returns before the loop, so no history record is queued for this
            // case.
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.无法连接到屏幕;
                return rst;
            }


            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            // This loop has no try/catch, so any exception from the request or from parsing
            // reaches the caller, and no history record is queued.
            for (int i = 0; i < times; i++)
            {
                string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.进行系统恢复), con.ApiToken);

                // The restore request uses a timeout argument of 0 and carries the file path in
                // param.
                var backuppathPost = await HttpOperation.Instance.PostAsync<JalnoRoSystemUpgradeParam>(url, param, string.Empty, 0).ConfigureAwait(false);
                if (!backuppathPost.Success)
                {
                    // A timed-out request is not retried. The method checks login with longOT
                    // instead; if login succeeds, the restore counts as 成功 and the fresh token
                    // replaces the old one, otherwise the result is 未知异常.
                    if (backuppathPost.IsOverTime)
                    {
                        var loginrst = await CheckLoginSuccess(con, longOT);
                        if (loginrst.ErrorCode == (int)EErrorCode.成功)
                        {
                            rst = EErrorCode.成功;
                            //替换令牌
                            con.ApiToken = loginrst.ReturnData.Token;
                            break;
                        }
                        else
                        {
                            rst = EErrorCode.未知异常;
                            break;
                        }
                    }
                    else
                    {
                        // Only non-timeout transport failures are retried, each with the
                        // connection marked failed.
                        con.SetUrlFail();
                        rst = EErrorCode.连接超时;
                        continue;
                    }
                }

                con.SetUrlOk();
                // A body that cannot be deserialized gives 没有找到上传的文件 and ends the loop.
                JalnoRoStrResult result = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(backuppathPost.ReturnData);
                if (result == null)
                {
                    rst = EErrorCode.没有找到上传的文件;
                    break;
                }

                // The server's code is compared with ECommError here, not EErrorCode, because it
                // is the screen's own status value.
                if (result.ErrorCode == (int)ECommError.成功)
                {
                    // After an accepted restore the method waits 30 × 1000 = 30000 ms before
                    // checking login again. The new token from that login replaces ApiToken.
                    await Task.Delay(30 * 1000);
                    var loginrst = await CheckLoginSuccess(con, longOT);
                    if (loginrst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst = EErrorCode.成功;
                        //替换令牌
                        con.ApiToken = loginrst.ReturnData.Token;
                        break;
                    }
                    else
                    {
                        rst = EErrorCode.未知异常;
                        break;
                    }
                }
                else
                {
                    // An expired token clears ApiToken and returns 未授权, and every other server
                    // error becomes 未知异常. Both stop the loop.
                    if (result.ErrorCode == (int)ECommError.令牌失效)
                    {
                        //api令牌失效，需要重新登录
                        rst = EErrorCode.未授权;
                        con.ApiToken = string.Empty;
                    }
                    else
                    {
                        rst = EErrorCode.未知异常;
                    }
                    break;
                }
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.进行系统恢复.ToString(),
                    ReturnCode = (int)rst,
                };

                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 系统诊断
        /// </summary>
        /// <returns></returns>
        public async Task<JalnoRoDoDiagnosisResult> DoSystemDiagnosis()
        {
            // The result starts as 未知异常, so that code is returned when no attempt runs.
            JalnoRoDoDiagnosisResult rst = new JalnoRoDoDiagnosisResult();
            rst.ErrorCode = (int)EErrorCode.未知异常;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.无法连接到屏幕;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.进行本地系统诊断), con.ApiToken);
                    // Diagnosis starts with a bodyless POST using the longOT timeout. The reply is
                    // parsed into a CzDoDiagnosisProgressResponseData.
                    var result = await HttpOperation.Instance.PostAsync<JalnoRoStrResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.连接超时;
                        continue;
                    }

                    con.SetUrlOk();

                    CzDoDiagnosisProgressResponseData tt;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out tt);

                    if (rst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst.ReturnData = tt;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.未授权)
                    {
                        // The token is cleared on 未授权. The loop then ends through the trailing
                        // break, as in the other parsed-reply paths.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.ErrorCode = (int)EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst.ErrorCode = (int)EErrorCode.处理失败;
                    LogHelper.Error("<DoSystemReset>", err);
                    continue;
                }
                //如果没有异常获得正确的返回则跳出循环
                break;
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.进行本地系统诊断.ToString(),
                    ReturnCode = rst.ErrorCode,
                };
                // A successful start is recorded in the history with a progress of 5. Failed
                // starts carry no progress value.
                if (rst.ErrorCode == (int)EErrorCode.成功)
                {
                    rp.Progress = 5;
                }
                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 获取系统诊断进度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoGetProgressResult> GetSystemDiagnosisProgess(JalnoRoGetSystemDiagnosisParam param)
        {
            // Like the other result-object methods, this one returns 未知异常 when no attempt runs.
            JalnoRoGetProgressResult rst = new JalnoRoGetProgressResult();
            rst.ErrorCode = (int)EErrorCode.未知异常;

            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.无法连接到屏幕;
                return rst;
            }


            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.获取系统诊断进度), con.ApiToken);
                    // The diagnosis parameter is posted as the body so the screen can find the
                    // diagnosis whose progress is asked for.
                    var result = await HttpOperation.Instance.PostAsync<JalnoRoGetSystemDiagnosisParam>(url, param, string.Empty, longOT).ConfigureAwait(false);

                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.连接超时;
                        continue;
                    }
                    con.SetUrlOk();
                    CzGetDiagnosisProgressResponseData tt;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out tt);

                    if (rst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst.ReturnData = tt;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.未授权)
                    {
                        // An unauthorised reply clears the token and ends the loop without a
                        // retry.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst.ErrorCode = (int)EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst.ErrorCode = (int)EErrorCode.处理失败;
                    LogHelper.Error("<GetSystemDiagnosisProgess>", err);
                    continue;
                }
                //如果没有异常获得正确的返回则跳出循环
                break;
            }
            // This progress query queues no history record, unlike the other commands here.
            return rst;
        }

        /// <summary>
        /// 删除系统诊断报告
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DeleteSystemDiagnosisReport(JalnoRoGetSystemDiagnosisParam param)
        {
            // The code starts at 成功 and is overwritten by each attempt's outcome.
            EErrorCode rst = EErrorCode.成功;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.无法连接到屏幕;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.进行系统诊断结果删除), con.ApiToken);
                    // The same diagnosis parameter type used for the progress query is posted here
                    // to say which report to delete.
                    var result = await HttpOperation.Instance.PostAsync<JalnoRoGetSystemDiagnosisParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst = EErrorCode.连接超时;
                        continue;
                    }

                    con.SetUrlOk();
                    // The reply is read directly as a JalnoRoStrResult and its ErrorCode is
                    // checked against ECommError. A body that cannot be deserialized gives
                    // 没有找到上传的文件.
                    JalnoRoStrResult tt = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(result.ReturnData);
                    if (tt == null)
                    {
                        rst = EErrorCode.没有找到上传的文件;
                        break;
                    }
                    else if (tt.ErrorCode == (int)ECommError.成功)
                    {
                        rst = EErrorCode.成功;
                        break;
                    }
                    else
                    {

                        // Server errors default to 未知异常. An expired token turns that into 未授权 and
                        // clears ApiToken. Either way control reaches the break below, so there is
                        // no retry.
                        rst = EErrorCode.未知异常;
                        if (tt.ErrorCode == (int)ECommError.令牌失效)
                        {
                            rst = EErrorCode.未授权;
                            con.ApiToken = string.Empty;
                        }
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst = EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst = EErrorCode.处理失败;
                    LogHelper.Error("<DeleteSystemDiagnosisReport>", err);
                    continue;
                }
                // A reply that was deserialized always ends the loop here, so only transport
                // failures and exceptions lead to another attempt.
                break;
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.进行系统诊断结果删除.ToString(),
                    ReturnCode = (int)rst,
                };

                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 设置对比屏幕显示方式
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<EErrorCode> SetDisplayMode(CzDisplayModeParam param)
        {
            EErrorCode rst = EErrorCode.成功;
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst = EErrorCode.无法连接到屏幕;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    // Unlike the other commands, this one goes to the display endpoint instead of
                    // maintenance, with the same cmd and key query parameters.
                    string url = string.Format("{0}/api/display?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.设置校正屏幕显示模式), con.ApiToken);
                    var result = await HttpOperation.Instance.PostAsync<CzDisplayModeParam>(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst = EErrorCode.连接超时;
                        continue;
                    }

                    con.SetUrlOk();
                    // The reply is handled exactly as in DeleteSystemDiagnosisReport: null gives
                    // 没有找到上传的文件, an expired token gives 未授权 and clears the token, and other errors
                    // give 未知异常.
                    JalnoRoStrResult tt = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(result.ReturnData);
                    if (tt == null)
                    {
                        rst = EErrorCode.没有找到上传的文件;
                        break;
                    }
                    else if (tt.ErrorCode == (int)ECommError.成功)
                    {
                        rst = EErrorCode.成功;
                        break;
                    }
                    else
                    {

                        rst = EErrorCode.未知异常;
                        if (tt.ErrorCode == (int)ECommError.令牌失效)
                        {
                            rst = EErrorCode.未授权;
                            con.ApiToken = string.Empty;
                        }
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst = EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst = EErrorCode.处理失败;
                    LogHelper.Error("<DeleteSystemDiagnosisReport>", err);
                    continue;
                }
                break;
            }
            //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.设置校正屏幕显示模式.ToString(),
                    ReturnCode = (int)rst,
                };

                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 设置原始色度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> SetOriginalChromaticity(JalnoRoSetOriginalChromaticityParam param)
        {
            // ReturnData is set to an empty CzGetTaskProgressResponseData first, so every failure
            // path still returns a non-null data object. Only a 成功 parse replaces it.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.未知异常;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.无法连接到屏幕;
                return rst;
            }
            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.设置原始色度), con.ApiToken);
                    // The chromaticity parameters are posted with a timeout argument of 0, and the
                    // reply is parsed as task progress data.
                    var result = await HttpOperation.Instance.PostAsync<JalnoRoSetOriginalChromaticityParam>(url, param, string.Empty, 0).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.连接超时;
                        continue;
                    }
                    con.SetUrlOk();

                    CzGetTaskProgressResponseData tt;
                    // Any parsed code other than 成功 leaves the empty ReturnData in place and ends
                    // the loop after the 未授权 token check.
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out tt);
                    if (rst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst.ReturnData = tt;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.未授权)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst.ErrorCode = (int)EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst.ErrorCode = (int)EErrorCode.处理失败;
                    LogHelper.Error("<SetOriginalChromaticity>", err);
                    continue;
                }
                break;
            }
             //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.设置原始色度.ToString(),
                    ReturnCode = rst.ErrorCode,
                };
                // As with diagnosis, a successful request is recorded in the history with a
                // progress of 5.
                if (rst.ErrorCode == (int)EErrorCode.成功)
                {
                    rp.Progress = 5;
                }
                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }

        /// <summary>
        /// 设置目标色度
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task<JalnoRoDoTaskResult> SetTargetChromaticity(JalnoRoSetTargetChromaticityParam param)
        {
            // This mirrors SetOriginalChromaticity: it starts as 未知异常 with an empty progress
            // object, so callers always receive a non-null ReturnData.
            JalnoRoDoTaskResult rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)EErrorCode.未知异常;
            rst.ReturnData = new CzGetTaskProgressResponseData();
            JalnoRoSign sign = MagerScreenManage.Instance.GetCurrentSign();
            if (sign == null)
            {
                rst.ErrorCode = (int)EErrorCode.无法连接到屏幕;
                return rst;
            }

            CzConnectInfo con = sign.GetScreenConnection();
            int times = con.TryTimes;
            for (int i = 0; i < times; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/maintenance?cmd={1}&key={2}", con.BaseUrl, EnumConvertHelper.ToCmdStr(EMagerRequest.设置目标色度), con.ApiToken);
                    // The target parameters go to the 设置目标色度 command with a timeout argument of 0.
                    var result = await HttpOperation.Instance.PostAsync<JalnoRoSetTargetChromaticityParam>(url, param, string.Empty, 0).ConfigureAwait(false);
                    if (!result.Success)
                    {
                        con.SetUrlFail();
                        rst.ErrorCode = (int)EErrorCode.连接超时;
                        continue;
                    }

                    con.SetUrlOk();
                    CzGetTaskProgressResponseData tt;
                    rst.ErrorCode = ParseReposoneContent(result.ReturnData, out tt);
                    if (rst.ErrorCode == (int)EErrorCode.成功)
                    {
                        rst.ReturnData = tt;
                        break;
                    }
                    else if (rst.ErrorCode == (int)EErrorCode.未授权)
                    {
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    //简单的忽易对原始值不影响的操作就可以重试
                    //api令牌失效，需要重新登录
                    rst.ErrorCode = (int)EErrorCode.无法登录屏幕;
                    continue;
                }
                catch (Exception err)
                {
                    rst.ErrorCode = (int)EErrorCode.处理失败;
                    LogHelper.Error("<SetTargetChromaticity>", err);
                    continue;
                }
                break;
            }
             //保存执行历史
            if (con.RequestMode == (int)ERequestMode.中控的客户查询请求)
            {
                CzRamsRequestParam rp = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.设置目标色度.ToString(),
                    ReturnCode = rst.ErrorCode,
                };
                // A progress of 5 is recorded only when the request succeeded. Otherwise the
                // record carries just the error code.
                if (rst.ErrorCode == (int)EErrorCode.成功)
                {
                    rp.Progress = 5;
                }
                this.RemoteRequestQue.Enqueue(rp);
            }
            return rst;
        }
    }
}
