/*
 * Carries out log-related commands on the current screen connection and logs an engineer into a
 * remote assist service, then runs requests against that service. The screen methods share one
 * pattern. Each takes the connection from the current sign and retries up to its TryTimes. After
 * each HTTP result it marks the URL as failed or OK and maps the reply to an EErrorCode. In Ams
 * request mode it queues a record in RemoteRequestQue. The assist methods rely on
 * RemoteAssistLogin having stored RemoteAstBaseUrl, RamsApiToken and the account, which later
 * calls then reuse.
 */
namespace jalnoRo.ScreenModel
{
    using jalnoRo.Common;
    using jalnoRo.Common.EnumFiles;
    using jalnoRo.ScreenModel.Models;
    using jalnoRo.ScreenModel.Models.HttpUtilities;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Handlers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class MainHttpMethod
    {
        /// <summary>
        /// Fetches one page of control event logs and the level and event filter values that come
        /// with it. It retries only while the transport fails. A parsed reply, an auth error or a
        /// JalnoRoAuthException all reach the closing break and end the loop, while an unexpected
        /// exception logs and stops at once.
        /// </summary>
        public async Task<JalnoRoQueryControlLogsResult> GetControlEventLog(JalnoRoGetControlEventListParam param)
        {
            JalnoRoQueryControlLogsResult rst = new JalnoRoQueryControlLogsResult();
            // Starts from EC_Connect_Error, so a TryTimes of zero or less skips the loop and
            // returns that code.
            rst.RtnCode = EErrorCode.EC_Connect_Error;
            JalnoRoSign mager = MagerScreenManage.Instance.GetCurrentSign();
            // With no current sign there is no connection to use, so it returns EC_NOT_FIND before
            // any request and before queuing a remote record.
            if (mager == null)
            {
                rst.RtnCode = EErrorCode.EC_NOT_FIND;
                return rst;
            }

            CzConnectInfo con = mager.GetScreenConnection();
            int tryTime = con.TryTimes;
            for (int i = 0; i < tryTime; i++)
            {
                try
                {
                    // Paging goes in the query string as row and page. The whole param object is
                    // also posted as the body.
                    string url = string.Format("{0}/api/log?cmd={1}&key={2}&row={3}&page={4}", con.BaseUrl,
                        EnumConvertHelper.ToCmdStr(EMagerRequest.MonitorGetCtrLog), con.ApiToken, param.RowNums, param.PageNo);
                    CzHttpResponseResult response = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);

                    // Only a transport failure leads to the next try. SetUrlFail lets the
                    // connection record the bad URL before the loop tries again.
                    if (!response.Success)
                    {
                        con.SetUrlFail();
                        rst.RtnCode = EErrorCode.EC_Send_Error;
                        continue;
                    }

                    con.SetUrlOk();
                    CzControlEventLogResponseData data;
                    // The reply is an envelope whose inner data is parsed as
                    // CzControlEventLogResponseData. The int result is cast back to EErrorCode, so
                    // EC_OK, EC_AUTHERR, EC_NOT_TYPE, EC_Connect_Error or EC_Error can come back.
                    rst.RtnCode = (EErrorCode)this.ParseReposoneContent(response.ReturnData, out data);
                    if (rst.RtnCode == EErrorCode.EC_OK)
                    {
                        rst.TotalNum = data.TotalNum;
                        // LogList is rebuilt here, so a successful reply with no entries still
                        // gives an empty list rather than null.
                        rst.LogList = new List<jalnoRoControlLogsDto>();

                        if (data.LogList != null && data.LogList.Count > 0)
                        {
                            foreach (CzControlLogInfo log in data.LogList)
                            {
                                string time = log.StartTime;
                                rst.LogList.Add(new jalnoRoControlLogsDto()
                                {
                                    EventName = log.EventName,
                                    EventLevel = log.EventLevel,
                                    StartTime = time,
                                    Description = log.Description,
                                    Terminal = log.Terminal,
                                    FromIp = log.FromIp,
                                    Account = log.Account,
                                });
                            }
                        }

                        // Only ItemValue of each level and event item is kept. Levels and Events
                        // are used without being created here, so the result type has to supply
                        // them.
                        if (data.LevelItems != null && data.LevelItems.Count > 0)
                        {
                            foreach (JalnoRoStatusSearchItem item in data.LevelItems)
                            {
                                rst.Levels.Add(item.ItemValue);
                            }
                        }

                        if (data.EventItems != null && data.EventItems.Count > 0)
                        {
                            foreach (JalnoRoStatusSearchItem item in data.EventItems)
                            {
                                rst.Events.Add(item.ItemValue);
                            }
                        }
                        // Leaves the loop as soon as one reply parses successfully.
                        break;
                    }
                    else if (rst.RtnCode == EErrorCode.EC_AUTHERR)
                    {
                        // Clearing the token after an auth error means the next request has no
                        // valid key until something sets a new one. The loop then ends at the
                        // closing break and returns EC_AUTHERR.
                        con.ApiToken = string.Empty;
                    }
                }
                catch (JalnoRoAuthException)
                {
                    rst.RtnCode = EErrorCode.EC_NO_AUTH;
                }
                catch (Exception ex)
                {
                    rst.RtnCode = EErrorCode.EC_Error;
                    LogHelper.Error("<GetEventLog>", ex);
                    break;
                }

                // Reached after any outcome other than a send failure, so only transport failures
                // are retried.
                break;
            }

            // In Ams mode every outcome is queued with the command name and final code, including
            // failures. The early return for a missing sign is the only path that skips this.
            if (con.RequestMode == EMagerCloudMode.Ams)
            {
                var request = new CzRamsRequestParam()
                {
                    AppointId = con.AppointId,
                    RequestCmd = EMagerRequest.MonitorGetCtrLog.ToString(),
                    ReturnCode = (int)rst.RtnCode,
                };

                RemoteRequestQue.Enqueue(request);
            }

            return rst;
        }

        /// <summary>
        /// 下载事件日志
        /// </summary>
        /// <param name="savePath">保存到本地的路径</param>
        /// <param name="token"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        public async Task<EErrorCode> DownloadEventLog(string savePath, CancellationToken token, EventHandler<HttpProgressEventArgs> cb)
        {
            // Asks the device for the event log file's location, then downloads that file to
            // savePath. It reports fixed progress steps of 5 and 20 before handing the callback to
            // the download itself.
            EErrorCode rst = EErrorCode.EC_Connect_Error;
            JalnoRoSign mager = MagerScreenManage.Instance.GetCurrentSign();
            if (mager == null)
            {
                rst = EErrorCode.EC_NOT_FIND;
                return rst;
            }

            CzConnectInfo conn = mager.GetScreenConnection();
            int tryTime = conn.TryTimes;
            for (int i = 0; i < tryTime; i++)
            {
                try
                {
                    // Cancellation is checked at the top of every try, so a token cancelled before
                    // the call returns EC_Cancel without any request.
                    if (token.IsCancellationRequested)
                    {
                        rst = EErrorCode.EC_Cancel;
                        break;
                    }

                    if (cb != null)
                    {
                        // The progress values are fixed milestones, 5 before the request and 20
                        // after a good reply. The download call drives the rest through the same
                        // callback.
                        cb.Invoke(this, new HttpProgressEventArgs(5, "path", 0, 0));
                    }

                    string url = string.Format("{0}/api/log?cmd={1}&key={2}", conn.BaseUrl,
                        EnumConvertHelper.ToCmdStr(EMagerRequest.MonitorLoadCtrLog), conn.ApiToken);
                    CzHttpResponseResult response = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, null).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        conn.SetUrlFail();
                        rst = EErrorCode.EC_Send_Error;
                        continue;
                    }

                    if (cb != null)
                    {
                        cb.Invoke(this, new HttpProgressEventArgs(20, "path", 0, 0));
                    }

                    conn.SetUrlOk();
                    // The reply is a JalnoRoStrResult envelope whose ReturnData holds a second
                    // JSON document, parsed further down.
                    var fileInfo = response.ReturnData.DeserializeToObject<JalnoRoStrResult>();
                    if (fileInfo == null)
                    {
                        rst = EErrorCode.EC_Connect_Error;
                        break;
                    }

                    if (fileInfo.ErrorCode != 0)
                    {
                        // Server code 255 stands for an auth failure here as in
                        // ParseReposoneContent. The token is cleared and the loop stops, with no
                        // retry.
                        if (fileInfo.ErrorCode == 255)
                        {
                            rst = EErrorCode.EC_AUTHERR;
                            conn.ApiToken = string.Empty;
                            break;
                        }

                        rst = EErrorCode.EC_Connect_Error;
                        break;
                    }

                    // Checked again between the query and the download, so a cancel that arrives
                    // during the first request stops before any file is written.
                    if (token.IsCancellationRequested)
                    {
                        rst = EErrorCode.EC_Cancel;
                        break;
                    }

                    var eventLogInfo = fileInfo.ReturnData.DeserializeToObject<EventLogResponseData>();
                    if (eventLogInfo != null)
                    {
                        // FilePath from the device is joined to the connection's base URL with a
                        // slash, so it is taken as a path relative to that base.
                        url = string.Format("{0}/{1}", conn.BaseUrl, eventLogInfo.FilePath);
                        // The cancellation token and the progress callback pass through, so the
                        // download can be cancelled and can report progress past the 20 step.
                        var re = await HttpOperation.Instance.DownloadFileAsync(url, string.Empty, savePath, token, cb).ConfigureAwait(false);
                        if (!re.Success)
                        {
                            rst = EErrorCode.EC_Connect_Error;
                            break;
                        }

                        rst = EErrorCode.EC_OK;
                        break;
                    }

                    // An inner payload that does not parse leaves EC_Connect_Error and reaches the
                    // closing break, so it is not retried.
                    rst = EErrorCode.EC_Connect_Error;
                }
                catch (JalnoRoAuthException)
                {
                    // Unlike GetControlEventLog, both catch blocks continue, so auth and
                    // unexpected exceptions are retried until TryTimes runs out.
                    rst = EErrorCode.EC_NO_AUTH;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.EC_Error;
                    LogHelper.Error("<GetEventLog>", ex);
                    continue;
                }

                break;
            }

            if (conn.RequestMode == EMagerCloudMode.Ams)
            {
                var request = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.MonitorLoadCtrLog.ToString(),
                    ReturnCode = (int)rst,
                };

                RemoteRequestQue.Enqueue(request);
            }

            return rst;
        }

        /// <summary>
        /// Sends the clear-log command to the current screen and reports the device's answer. It
        /// follows the same retry and Ams queuing pattern as the other log commands.
        /// </summary>
        public async Task<EErrorCode> ClearEventLog()
        {
            EErrorCode rst = EErrorCode.EC_Connect_Error;
            JalnoRoSign mager = MagerScreenManage.Instance.GetCurrentSign();
            if (mager == null)
            {
                rst = EErrorCode.EC_NOT_FIND;
                return rst;
            }

            CzConnectInfo conn = mager.GetScreenConnection();
            int tryTime = conn.TryTimes;
            for (int i = 0; i < tryTime; i++)
            {
                try
                {
                    string url = string.Format("{0}/api/log?cmd={1}&key={2}", conn.BaseUrl,
                        EnumConvertHelper.ToCmdStr(EMagerRequest.MonitorClearCtrLog), conn.ApiToken);
                    CzHttpResponseResult response = await HttpOperation.Instance.GetAsync<JalnoRoResult>(url, null).ConfigureAwait(false);
                    if (!response.Success)
                    {
                        conn.SetUrlFail();
                        rst = EErrorCode.EC_Send_Error;
                        continue;
                    }

                    conn.SetUrlOk();
                    var result = response.ReturnData.DeserializeToObject<JalnoRoStrResult>();
                    // This returns straight away rather than breaking out of the loop, so in Ams
                    // mode no remote request record is queued when the reply cannot be parsed.
                    if (result == null)
                    {
                        rst = EErrorCode.EC_Connect_Error;
                        return rst;
                    }

                    if (result.ErrorCode != 0)
                    {
                        if (result.ErrorCode == 255)
                        {
                            rst = EErrorCode.EC_AUTHERR;
                            conn.ApiToken = string.Empty;
                            break;
                        }

                        rst = EErrorCode.EC_Connect_Error;
                        break;
                    }

                    // A success sets EC_OK and falls through to the break after the try, which
                    // ends the loop.
                    rst = EErrorCode.EC_OK;
                }
                catch (JalnoRoAuthException)
                {
                    rst = EErrorCode.EC_NO_AUTH;
                    continue;
                }
                catch (Exception ex)
                {
                    rst = EErrorCode.EC_Error;
                    LogHelper.Error("<DeleteLog>", ex);
                    continue;
                }

                break;
            }

            if (conn.RequestMode == EMagerCloudMode.Ams)
            {
                var request = new CzRamsRequestParam()
                {
                    AppointId = conn.AppointId,
                    RequestCmd = EMagerRequest.MonitorClearCtrLog.ToString(),
                    ReturnCode = (int)rst,
                };

                RemoteRequestQue.Enqueue(request);
            }

            return rst;
        }

        /// <summary>
        /// 上传临时文件
        /// </summary>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="fileName">服务器上的文件名，可以自己取</param>
        /// <param name="md5Code">文件MD5</param>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public EErrorCode UploadTemporaryFile(string filePath, string fileName, string md5Code, out string serverPath)
        {
            // Unlike the other screen methods, a missing sign returns EC_Connect_Error here, not
            // EC_NOT_FIND, and serverPath stays empty.
            EErrorCode rst = EErrorCode.EC_Connect_Error;
            serverPath = string.Empty;
            JalnoRoSign mager = MagerScreenManage.Instance.GetCurrentSign();
            if (mager == null)
            {
                return rst;
            }

            CzConnectInfo conn = mager.GetScreenConnection();
            int tryTime = conn.TryTimes;
            for (int i = 0; i < tryTime; i++)
            {
                try
                {
                    // The work is done by the overload that takes a base URL and token. This
                    // wrapper only picks the connection, retries and marks the URL.
                    rst = UploadTemporaryFile(conn.BaseUrl, conn.ApiToken, filePath, fileName, md5Code, out serverPath);
                    // Only EC_Send_Error counts as a transport failure worth retrying. Any other
                    // code, success or not, marks the URL as OK and ends the loop.
                    if (rst == EErrorCode.EC_Send_Error)
                    {
                        conn.SetUrlFail();
                        continue;
                    }
                    else
                    {
                        conn.SetUrlOk();
                        break;
                    }
                }
                catch (JalnoRoAuthException ex)
                {
                    // Both exception types are logged and retried. rst then keeps the value from
                    // the last call that returned, or EC_Connect_Error if none did.
                    LogHelper.Error("<UploadTemporaryFile>", ex);
                    continue;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("<UploadTemporaryFile>", ex);
                    continue;
                }
            }

            return rst;
        }

        /// <summary>
        /// 上传临时文件
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="token"></param>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="md5Code">文件MD5</param>
        /// <param name="ctsToken"></param>
        /// <param name="sendCb"></param>
        /// <returns></returns>
        public JalnoRoStrResult UploadTemporaryFileChunk(string baseUrl, string token, string filePath, string md5Code, CancellationToken ctsToken, EventHandler<HttpProgressEventArgs> sendCb)
        {
            // Uploads a local file in 1 MiB pieces, one multipart POST per piece. Every piece
            // carries its index, the piece count, the piece size, the MD5 and one shared
            // timestamp. It returns the server's reply to the last piece, or an error result with
            // EC_Connect_Error, EC_Cancel or EC_Error in ErrorCode.
            JalnoRoStrResult fileResult = new JalnoRoStrResult();
            fileResult.ErrorCode = (int)EErrorCode.EC_Connect_Error;
            if (!File.Exists(filePath))
            {
                // A missing file returns the EC_Connect_Error result before any request is made.
                return fileResult;
            }

            // 1048576 bytes is 1 MiB, so the buffer, the chunkMaxSize query value and the slice
            // arithmetic all use one size.
            int chunkSize = 1048576;
            try
            {
                byte[] readbuffer = new byte[chunkSize];
                // Taken once, so every piece of one upload sends the same dateTime, which the
                // server can pair with md5.
                string timeStr = ConvertHelper.ToIsoDateString(DateTime.Now);
                using (System.IO.Stream fs = System.IO.File.OpenRead(filePath))
                {
                    //获取文件的数据块大小  
                    int sliceCount = (int)Math.Ceiling(fs.Length / (chunkSize * 1.0));
                    // The boundary comes from the current tick count in hex and is shared by all
                    // pieces. Start and end markers are built once from it.
                    string formdataBoundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                    byte[] formdataBoundaryStart = System.Text.Encoding.UTF8.GetBytes("\r\n--" + formdataBoundary + "\r\n");
                    byte[] formdataBoundaryEnd = System.Text.Encoding.UTF8.GetBytes("\r\n--" + formdataBoundary + "--\r\n");
                    // Pieces are numbered from 1 to sliceCount. For a 2.5 MiB file sliceCount is
                    // ceil(2.5) = 3. An empty file gives 0, the loop never runs, and the
                    // EC_Connect_Error result is returned.
                    for (int i = 1; i <= sliceCount; i++)
                    {
                        if (ctsToken.IsCancellationRequested)
                        {
                            fileResult.ErrorCode = (int)EErrorCode.EC_Cancel;
                            return fileResult;
                        }

                        //Report progress for the listeners  
                        if (sendCb != null)
                        {
                            // Progress is raised before each piece is sent, using integer
                            // division. For 3 pieces it reports 33, 66 and 100, so 100 appears
                            // before the last piece has been sent.
                            sendCb(this, new HttpProgressEventArgs((i * 100 / sliceCount), "upload", 0, 0));
                        }

                        // chunkIndex is the 1-based piece number and chunkRow is the total piece
                        // count. Both go in the query string, not the form body.
                        System.Net.HttpWebRequest wr = (HttpWebRequest)System.Net.WebRequest.Create(string.Format("{0}/api/file?cmd={1}&key={2}&chunkIndex={3}&chunkRow={4}&chunkMaxSize={5}&md5={6}&dateTime={7}", baseUrl,
                            EnumConvertHelper.ToCmdStr(EMagerRequest.FileDeliverTemporaryFile), token, i, sliceCount, chunkSize, md5Code, timeStr));
                        //文件块按照1m 分割  
                        wr.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        // Each piece gets its own 30 second timeout, so a large file is not
                        // limited to 30 seconds overall.
                        wr.Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
                        wr.ContentType = "multipart/form-data; boundary=" +
                         formdataBoundary;
                        wr.Method = "POST";
                        wr.KeepAlive = true;
                        wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        // The request stream is opened before the file is read. A zero-byte read
                        // then breaks out with EC_Connect_Error and nothing is written to this
                        // request.
                        System.IO.Stream rs = wr.GetRequestStream();
                        int size = fs.Read(readbuffer, 0, readbuffer.Length);
                        //文件读取错误  
                        if (size <= 0)
                        {
                            fileResult.ErrorCode = (int)EErrorCode.EC_Connect_Error;
                            break;
                        }

                        string formitem = string.Format(
                          "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                          "Content-Type: application/octet-stream\r\n\r\n",
                          "file1",  //文件ID  
                          Path.GetFileName(filePath)  //文件名  
                          );
                        byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                        rs.Write(formdataBoundaryStart, 0, formdataBoundaryStart.Length);
                        rs.Write(formitembytes, 0, formitembytes.Length); //开始文件头  
                        // Only the bytes actually read are sent. The last piece of a 2.5 MiB file
                        // carries 524288 bytes, not a full buffer.
                        rs.Write(readbuffer, 0, size);  //写入字节，不论当前 文件总长度，缓存中有多少就传多少，写入当前 文件读取的程度值  
                        rs.Write(formdataBoundaryEnd, 0, formdataBoundaryEnd.Length);
                        rs.Close();
                        System.Net.HttpWebResponse wresp = wr.GetResponse() as System.Net.HttpWebResponse;
                        using (StreamReader sr = new StreamReader(wresp.GetResponseStream()))
                        {
                            var result = sr.ReadToEnd().DeserializeToObject<JalnoRoStrResult>();
                            // A piece fails if its reply has a non-zero ErrorCode or an empty
                            // ReturnData. That ends the whole upload at once and drops earlier
                            // successes.
                            if (result.ErrorCode != 0 || string.IsNullOrEmpty(result.ReturnData))
                            {
                                fileResult.ErrorCode = (int)EErrorCode.EC_Connect_Error;
                                return fileResult;
                            }

                            // Replies to earlier pieces are only checked. The final reply becomes
                            // the method's result, and its ReturnData is what the caller receives.
                            if (i == sliceCount)
                            {
                                fileResult = result;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, from file I/O, the web request or parsing, is reported as
                // EC_Error without logging.
                fileResult.ErrorCode = (int)EErrorCode.EC_Error;
            }

            return fileResult;
        }

        /// <summary>
        /// Unwraps the server's two-level JSON reply. The outer JalnoRoStrResult carries ErrorCode
        /// and a ReturnData string, and on EC_OK that string is parsed again as T. Server code 255
        /// maps to EC_AUTHERR. Other non-OK codes give EC_Connect_Error, and an inner payload that
        /// does not parse gives EC_NOT_TYPE.
        /// </summary>
        private int ParseReposoneContent<T>(string respData, out T outputData)
        {
            int rst = (int)EErrorCode.EC_Connect_Error;
            // outputData is reset first, so callers see default(T) whenever the result is not
            // EC_OK.
            outputData = default(T);
            try
            {
                var returnResult = respData.DeserializeToObject<JalnoRoStrResult>();
                if (returnResult != null && returnResult.ErrorCode == (int)EErrorCode.EC_OK)
                {
                    var result = returnResult.ReturnData.DeserializeToObject<T>();
                    if (result != null)
                    {
                        outputData = result;
                        rst = (int)EErrorCode.EC_OK;
                    }
                    else
                    {
                        rst = (int)EErrorCode.EC_NOT_TYPE;
                    }
                }
                else if (returnResult.ErrorCode == 255)
                {
                    rst = (int)EErrorCode.EC_AUTHERR;
                }
                else
                {
                    rst = (int)EErrorCode.EC_Connect_Error;
                }
            }
            catch (Exception ex)
            {
                rst = (int)EErrorCode.EC_Error;
                // Exceptions are logged and returned as EC_Error instead of thrown, so callers
                // branch only on the returned code.
                LogHelper.Error("<ParseReposoneContent>", ex);
            }

            return rst;
        }

        /// <summary>
        /// 远程请求队列
        /// </summary>
        public QueueLength<CzRamsRequestParam> RemoteRequestQue { get; set; }

        /// <summary>
        /// Logs in again with the stored account and password at RemoteAstBaseUrl, so it only works
        /// after RemoteAssistLogin has stored them. On success the whole server response, token
        /// included, is returned. Any other reply gives EC_Send_Error.
        /// </summary>
        public async Task<CzRamsGetTokenResponse> GetAccessToken()
        {
            CzRamsGetTokenResponse rst = new CzRamsGetTokenResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/Assist/EnginLogin", RemoteAstBaseUrl);
                // The password is sent as Base64 of its UTF-8 bytes, the same form
                // RemoteAssistLogin uses.
                CzRamsLoginParam param = new CzRamsLoginParam(RemoteAstAccount, Convert.ToBase64String(Encoding.UTF8.GetBytes(RemoteAstPwd)));

                var response = await HttpOperation.Instance.PostAsync(url, param, "").ConfigureAwait(false);
                var tk = response.ReturnData.DeserializeToObject<CzRamsGetTokenResponse>();
                if (tk != null && tk.ErrorCode == (int)EErrorCode.EC_OK)
                {
                    rst = tk;
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_Send_Error;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<GetAppointList>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Tries each login URL in order and stops at the first one that answers. An answer that
        /// rejects the login still stops the loop, with EC_NOT_ASSIST, and later URLs are not
        /// tried. On success it stores the URL, token, account and password for the later assist
        /// calls.
        /// </summary>
        public async Task<CzRamsLoginResponse> RemoteAssistLogin(string[] loginUrls, string account, string pwd)
        {
            CzRamsLoginResponse rst = new CzRamsLoginResponse();
            rst.ErrorCode = (int)EErrorCode.EC_Connect_Error;
            foreach (var raUrl in loginUrls)
            {
                if (string.IsNullOrEmpty(raUrl))
                {
                    // Empty entries are skipped. A list with only empty entries returns the
                    // starting EC_Connect_Error.
                    continue;
                }

                try
                {
                    string url = string.Format("{0}/Assist/EnginLogin", raUrl);
                    CzRamsLoginParam param = new CzRamsLoginParam(account, Convert.ToBase64String(Encoding.UTF8.GetBytes(pwd)));
                    var response = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);

                    if (!response.Success)
                    {
                        rst.ErrorCode = (int)EErrorCode.EC_Send_Error;
                        continue;
                    }

                    // The base URL is stored as soon as a server answers, before the login result
                    // is checked. A rejected login still changes where later assist calls go.
                    RemoteAstBaseUrl = raUrl;
                    var tk = response.ReturnData.DeserializeToObject<CzRamsGetTokenResponse>();
                    if (tk != null && tk.ErrorCode == (int)EErrorCode.EC_OK)
                    {
                        rst.Data = new CzRamsUserLoginResponseData();
                        rst.Data.Authorization = new JwtAuthorizationDto()
                        {
                            Token = tk.Data.Token,
                        };

                        // The token, account and password must be stored before GetEngineerInfo,
                        // because that call reads RemoteAstBaseUrl and RamsApiToken from these
                        // fields.
                        RamsApiToken = tk.Data.Token;
                        RemoteAstAccount = account;
                        RemoteAstPwd = pwd;
                        var userInfo = await GetEngineerInfo();
                        // Failing to fetch the engineer's details does not fail the login. User is
                        // just left unset and the code is still EC_OK.
                        if (userInfo.ErrorCode == (int)EErrorCode.EC_OK)
                        {
                            rst.Data.User = userInfo.Data.User;
                        }

                        rst.ErrorCode = (int)EErrorCode.EC_OK;
                        break;
                    }
                    else
                    {
                        rst.ErrorCode = (int)EErrorCode.EC_NOT_ASSIST;
                    }
                }
                catch (Exception ex)
                {
                    rst.ErrorCode = (int)EErrorCode.EC_Error;
                    LogHelper.Error("<RefreshScreenAllStatus>", ex);
                    // An exception moves on to the next URL. A send failure does the same through
                    // its own continue, while every other outcome reaches the break below.
                    continue;
                }
                break;
            }

            return rst;
        }

        /// <summary>
        /// Reads the logged-in engineer's details with the stored token. A reachable server that
        /// returns a non-OK or unreadable body gives EC_NOT_ASSIST.
        /// </summary>
        public async Task<CzRamsUserResponse> GetEngineerInfo()
        {
            CzRamsUserResponse rst = new CzRamsUserResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/Assist/GetEngineerInfo", RemoteAstBaseUrl);
                var response = await HttpOperation.Instance.GetAsync<CzRamsLoginParam>(url, null, RamsApiToken).ConfigureAwait(false);
                var user = response.ReturnData.DeserializeToObject<CzRamsUserResponse>();
                if (user != null && user.ErrorCode == (int)EErrorCode.EC_OK)
                {
                    rst = user;
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_NOT_ASSIST;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<RefreshScreenAllStatus>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Logs the engineer out at the stored base URL with the stored token. The stored token and
        /// credentials are left unchanged.
        /// </summary>
        public async Task<CzCloudResponse> RaLogout()
        {
            CzCloudResponse rst = new CzCloudResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/Assist/EnginLogout", RemoteAstBaseUrl);
                // The body passed is null, so the request carries only the URL and the bearer
                // token.
                var response = await HttpOperation.Instance.PostAsync<CzCloudLoginParam>(url, null, RamsApiToken).ConfigureAwait(false);
                var outStatus = response.ReturnData.DeserializeToObject<CzCloudResponse>();
                if (outStatus != null && outStatus.ErrorCode == (int)EErrorCode.EC_OK)
                {
                    rst = outStatus;
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_NOT_ASSIST;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<RefreshScreenAllStatus>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Queries appointments with param as the query data. It returns the server response on
        /// success. A non-OK server code is converted through ConvertHelper.FromServerCode, and a
        /// transport failure gives EC_Send_Error.
        /// </summary>
        public async Task<CzRamsGetAppointmentListResponse> GetCustomerAppointList(CzRamsQueryAppointmentsParam param)
        {
            CzRamsGetAppointmentListResponse rst = new CzRamsGetAppointmentListResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/assist/QueryAppointmentList", RemoteAstBaseUrl);
                var response = await HttpOperation.Instance.GetAsync(url, param, RamsApiToken).ConfigureAwait(false);
                if (response.Success)
                {
                    var userlist = response.ReturnData.DeserializeToObject<CzRamsGetAppointmentListResponse>();
                    if (userlist != null && userlist.ErrorCode == (int)EErrorCode.EC_OK)
                    {
                        rst = userlist;
                        return rst;
                    }

                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(userlist.ErrorCode);
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_Send_Error;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<GetAppointList>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Same pattern as GetCustomerAppointList but against GetAppiontHistory, including the
        /// server code conversion on failure.
        /// </summary>
        public async Task<CzRamsGetAppointmentListResponse> GetAppiontHistory(CzRamsQueryAppointmentsParam param)
        {
            CzRamsGetAppointmentListResponse rst = new CzRamsGetAppointmentListResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/assist/GetAppiontHistory", RemoteAstBaseUrl);
                var response = await HttpOperation.Instance.GetAsync(url, param, RamsApiToken).ConfigureAwait(false);
                if (response.Success)
                {
                    var userlist = response.ReturnData.DeserializeToObject<CzRamsGetAppointmentListResponse>();
                    if (userlist != null && userlist.ErrorCode == (int)EErrorCode.EC_OK)
                    {
                        rst = userlist;
                        return rst;
                    }

                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(userlist.ErrorCode);
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_Send_Error;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<GetAppiontHistory>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Asks for the engineer list with fixed paging values in the URL instead of a param
        /// object. Result handling matches the appointment queries.
        /// </summary>
        public async Task<CzRamsGetEngineerListResponse> GetEngineerList()
        {
            CzRamsGetEngineerListResponse rst = new CzRamsGetEngineerListResponse();
            rst.ErrorCode = 0;
            try
            {
                string url = string.Format("{0}/assist/QueryEngineerList?PageNo=1&&PageRow=0", RemoteAstBaseUrl);
                var response = await HttpOperation.Instance.GetAsync<CzRamsQueryAppointmentsParam>(url, null, RamsApiToken).ConfigureAwait(false);
                if (response.Success)
                {
                    var userlist = response.ReturnData.DeserializeToObject<CzRamsGetEngineerListResponse>();
                    if (userlist != null && userlist.ErrorCode == (int)EErrorCode.EC_OK)
                    {
                        rst = userlist;
                        return rst;
                    }

                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(userlist.ErrorCode);
                    return rst;
                }

                rst.ErrorCode = (int)EErrorCode.EC_Send_Error;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.EC_Error;
                LogHelper.Error("<GetEngineerList>", ex);
            }
            return rst;
        }
    }
}
