/*
 * Calls a remote-assist HTTP service and probes how reachable and fast its servers are. Most
 * methods build a URL from RemoteAstBaseUrl or a base URL the caller passes in. They send a GET or
 * POST through HttpOperation.Instance with RamsApiToken, deserialize the JSON reply and return a
 * response object. Its ErrorCode is 0 on success, a ConvertHelper-mapped code when the server
 * reports an error, or a local CzErrorCode when the transport fails or an exception occurs.
 * RamsApiToken fetches and caches a token on its first read, so the first request of any method
 * can block. Exceptions are logged through LogHelper and returned as error codes rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        #region Http Request

        //获取预约工程师list
        public async System.Threading.Tasks.Task<CzRamsGetAssignEngineerListResponse> GetAssignEngineerList(string keyword,string appTime)
        {
            // Starts as success (0); every exit path below either replaces this object with the
            // server's reply or overwrites ErrorCode.
            var rst = new CzRamsGetAssignEngineerListResponse();
            rst.ErrorCode = (int)0;
            try
            {

                // A null or empty keyword becomes an empty Keyword value, while appTime is
                // inserted as given; PageNo is fixed at 1 and PageRow at 0.
                var url = $@"{RemoteAstBaseUrl}/assist/GetAssignEngineerList?PageNo=1&&PageRow=0&&Keyword={(string.IsNullOrEmpty(keyword) ? "" : keyword)}&&ApTime={appTime}";
                // Reading RamsApiToken here can trigger a token fetch on first use; a
                // JalnoRoAuthException from it is caught below and reported as ErrorException.
                var jsonResult = await HttpOperation.Instance.GetAsync<CzRamsQueryAppointmentsParam>(url, null, RamsApiToken).ConfigureAwait(false);
                if (jsonResult.Success)
                {
                    var ramsResponse = SerializerHelper.DeserializeToObject<CzRamsGetAssignEngineerListResponse>(jsonResult.ReturnData);
                    // Only a non-null reply carrying CodeOk is returned as is, so its data reaches
                    // the caller unchanged.
                    if (ramsResponse != null && ramsResponse.ErrorCode == (int)CzMsgCode.CodeOk)
                    {
                        rst = ramsResponse;
                        return rst;
                    }
                    // Maps the server's code to a local one; if deserialization gave null, reading
                    // ErrorCode throws and the catch reports ErrorException instead.
                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(ramsResponse.ErrorCode);
                    return rst;
                }
                // Reached only when the HTTP call itself did not succeed.
                rst.ErrorCode = (int)CzErrorCode.NetWorkException;
                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<GetAssignEngineerList>", ex);
            }
            return rst;
        }

        //呼叫客户连接
        public async System.Threading.Tasks.Task<CzRamsGetSignNpsClientResult> GetCustomerSignConnection(string[] loginUrls,CzRamsSignClientParam param)
        {
            // Collects one ClientList entry per non-empty URL, in input order, whether or not that
            // URL succeeded; failed entries carry only FromUrl.
            var rst = new CzRamsGetSignNpsClientResult();
            rst.ErrorCode = (int)0;
            try
            {
                // Set once any URL yields a connection, and it decides the final ErrorCode after
                // the loop.
                bool isSuccess = false;//是否成功了一次
                // One-based position in loginUrls, counted even for empty entries, so the first
                // slot is always checked against the main server flag and the second against the
                // backup flag.
                int num = 0;
                foreach (var raUrl in loginUrls)
                {
                    num++;
                    if (!string.IsNullOrEmpty(raUrl))
                    {

                        // The first URL is treated as the main server: when it is flagged
                        // unavailable, no request is sent and a placeholder entry records the
                        // skip.
                        if (num == 1 && !MagerScreenManage.Instance.IsMainAvailable)
                        {
                            var signNPSclient = new CzRamsSignNpsClientExt();
                            signNPSclient.FromUrl = raUrl;
                            rst.ClientList.Add(signNPSclient);
                            rst.ErrorCode = (int)CzErrorCode.ServicesUnAvailabl;
                            continue;
                        }
                        // The same rule applies to the second URL against the backup availability
                        // flag; third and later URLs are always tried.
                        if (num == 2 && !MagerScreenManage.Instance.IsBackAvailable)
                        {
                            var signNPSclient = new CzRamsSignNpsClientExt();
                            signNPSclient.FromUrl = raUrl;
                            rst.ClientList.Add(signNPSclient);
                            rst.ErrorCode = (int)CzErrorCode.ServicesUnAvailabl;
                            continue;
                        }

                        // RecordId is the only part of param that is sent, placed in the request
                        // path.
                        var url = $@"{raUrl}/assist/GetClientConnection/{param.RecordId}";
                        var jsonResult = await HttpOperation.Instance.GetAsync<CzRamsSignClientParam>(url, null, RamsApiToken).ConfigureAwait(false);
                        if (jsonResult.Success == false)
                        {
                            // A transport failure leaves a FromUrl-only entry and a
                            // ServicesUnAvailabl code, then moves on to the next URL.
                            var signNPSclient = new CzRamsSignNpsClientExt();
                            signNPSclient.FromUrl = raUrl;
                            rst.ClientList.Add(signNPSclient);
                            rst.ErrorCode = (int)CzErrorCode.ServicesUnAvailabl;continue;
                        }
                        var ramsResponse = SerializerHelper.DeserializeToObject<CzRamsGetSignNpsClientResponse>(jsonResult.ReturnData);
                        if (ramsResponse != null && ramsResponse.ErrorCode == (int)CzMsgCode.CodeOk)
                        {
                            var signNPSclient = new CzRamsSignNpsClientExt();
                            // Only successful entries get ServerIp, built from the IP and port the
                            // server reports.
                            signNPSclient.ServerIp = new CzConnectIp { Ip = ramsResponse.Data.ServerIp, Port = ramsResponse.Data.Port };
                            signNPSclient.FromUrl = raUrl;
                            isSuccess = true;
                            rst.ClientList.Add(signNPSclient);


                        }
                        else
                        {
                            var signNPSclient = new CzRamsSignNpsClientExt();
                            signNPSclient.FromUrl = raUrl;
                            rst.ClientList.Add(signNPSclient);
                            // A null deserialization result throws when ErrorCode is read here,
                            // which ends the whole loop in the catch.
                            rst.ErrorCode = (int)ConvertHelper.FromServerCode(ramsResponse.ErrorCode); continue;
                        }
                    }
                }
                // Any single success resets ErrorCode to 0 even if other URLs failed; otherwise
                // the code from the last failing URL stands. Example: main flagged unavailable and
                // backup answering CodeOk gives two entries and ErrorCode 0; an empty array gives
                // no entries and ErrorCode 0.
                if (isSuccess)
                {
                    rst.ErrorCode = 0;
                }

                return rst;
            }
            catch (Exception ex)
            {
                // A null loginUrls array also ends up here, since foreach throws on it.
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<GetAppointList>", ex);
            }
            return rst;
        }

        //QueryDataList
        public async System.Threading.Tasks.Task<CzRamsGetDataTextResponse> GetDataTextList(string dataKey)
        {
            var rst = new CzRamsGetDataTextResponse();
            rst.ErrorCode = (int)0;
            try
            {

                var url = $@"{RemoteAstBaseUrl}/assist/QueryDataList/{dataKey}";
                // There is no jsonResult.Success check in this method; ReturnData is deserialized
                // whatever the transport outcome.
                var jsonResult = await HttpOperation.Instance.GetAsync<CzRamsSignClientParam>(url, null, RamsApiToken).ConfigureAwait(false);
                var ramsResponse = SerializerHelper.DeserializeToObject<CzRamsGetDataTextResponse>(jsonResult.ReturnData);
                if (ramsResponse != null && ramsResponse.ErrorCode == (int)CzMsgCode.CodeOk)
                {
                    rst = ramsResponse;
                    return rst;
                }
                // As in the other methods, a null reply throws here and is reported by the catch
                // as ErrorException.
                rst.ErrorCode = (int)ConvertHelper.FromServerCode(ramsResponse.ErrorCode);
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<GetDataTextList>", ex);
            }
            return rst;
        }





        #endregion  

        #region  更新预约状态  编辑工程师信息  添加工程师信息

        public async System.Threading.Tasks.Task<CzCloudResponse> UpdateAppointmentStatus(CzRamsUpdateAppointmentParam param)
        {
            var rst = new CzCloudResponse()
            {
                ErrorCode = (int)0
            };
            try
            {

                var url = $@"{RemoteAstBaseUrl}/assist/EditAppointmentStatus";
                // param is serialized as the POST body; as in GetDataTextList, deserialization is
                // not gated on jsonResult.Success.
                var jsonResult = await HttpOperation.Instance.PostAsync(url, param, RamsApiToken).ConfigureAwait(false);
                var respone = SerializerHelper.DeserializeToObject<CzCloudResponse>(jsonResult.ReturnData);
                if (respone != null && respone.ErrorCode == (int)CzMsgCode.CodeOk)
                {
                    rst = respone;
                    return rst;
                }
                // A null reply throws on this read and the catch turns it into ErrorException.
                rst.ErrorCode = (int)ConvertHelper.FromServerCode(respone.ErrorCode);

            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<UpdateAppointmentStatus>", ex);
            }

            return rst;
        }

        public async System.Threading.Tasks.Task<CzCloudResponse> AddEngineerInfo(AddEngineerParam param)
        {
            var rst = new CzCloudResponse()
            {
                ErrorCode = (int)0
            };
            try
            {
                var url = $@"{RemoteAstBaseUrl}/assist/AddEngineerInfo";
                // param is posted as the request body; the reply is only parsed when the call
                // reports success.
                var jsonResult = await HttpOperation.Instance.PostAsync(url, param, RamsApiToken).ConfigureAwait(false);
                if (jsonResult.Success) {
                    var respone = SerializerHelper.DeserializeToObject<CzCloudResponse>(jsonResult.ReturnData);
                    if (respone != null && respone.ErrorCode == (int)CzMsgCode.CodeOk)
                    {
                        rst = respone;
                        return rst;
                    }
                    // A null reply throws on this read and ends in the catch as ErrorException.
                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(respone.ErrorCode);
                    return rst;
                }
                // A failed POST reports UploadRequestFail here, not NetWorkException as the GET
                // methods do.
                rst.ErrorCode = (int)CzErrorCode.UploadRequestFail;

            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<UpdateAppointmentStatus>", ex);
            }

            return rst;
        }


        public async System.Threading.Tasks.Task<CzCloudResponse> EditEngineerInfo(EditEngineerParam param)
        {
            var rst = new CzCloudResponse()
            {
                ErrorCode = (int)0
            };
            try
            {
                var url = $@"{RemoteAstBaseUrl}/assist/EditEngineerInfo";

                // Same flow as AddEngineerInfo: post param, parse only on transport success,
                // otherwise report UploadRequestFail.
                var jsonResult = await HttpOperation.Instance.PostAsync(url, param, RamsApiToken).ConfigureAwait(false);
                if (jsonResult.Success)
                {
                    var respone = SerializerHelper.DeserializeToObject<CzCloudResponse>(jsonResult.ReturnData);
                    if (respone != null && respone.ErrorCode == (int)CzMsgCode.CodeOk)
                    {
                        rst = respone;
                        return rst;
                    }
                    // A null reply throws on this read and ends in the catch as ErrorException.
                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(respone.ErrorCode);
                    return rst;
                }
                rst.ErrorCode = (int)CzErrorCode.UploadRequestFail;

            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<UpdateAppointmentStatus>", ex);
            }

            return rst;
        }
        #endregion

        #region 获取AccessToken  TestUrlConnect



        public string RamsApiToken
        {
            get
            {
                // Lazy fetch: only an empty cached value triggers GetAccessToken, so the call
                // repeats only after the setter clears the token.
                if (string.IsNullOrEmpty(ramsApiToken))
                {
                    var getTokenRst = GetAccessToken();

                    // Blocks the calling thread until the token request completes, even when the
                    // property is read from the async methods above.
                    getTokenRst.Wait();
                    var rsTmp = getTokenRst.Result;
                    // Any nonzero code aborts with JalnoRoAuthException and leaves the cache
                    // empty, so the next read tries again.
                    if(rsTmp.ErrorCode!=0)
                    {
                        throw new JalnoRoAuthException("Key error");
                    }
                    ramsApiToken = rsTmp.Data.Token;

                }
                return ramsApiToken;
            }
            // Assigning null or empty forces a new fetch on the next read.
            set { ramsApiToken = value; }
        }




        /// <summary>
        /// 测试URL是否通畅
        /// </summary>
        /// <param name="assistUrl"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<CzTcpConnectResponse> TestUrlConnect(string assistUrl)
        {
            CzTcpConnectResponse rst = new CzTcpConnectResponse();
            // Starts as a failure, so any exception, including a malformed URL rejected by the Uri
            // constructor, leaves ServerNetInaccessible.
            rst.ErrorCode= (int)CzErrorCode.ServerNetInaccessible;
            try
            {
                // Only Host and Port are used; a URL without an explicit port gets its scheme's
                // default, such as 80 for http.
                var uriTmp = new Uri(assistUrl);
                Stopwatch stopwatch = new Stopwatch();
                // The 2000 ms timeouts govern socket reads and writes, not ConnectAsync, and this
                // method sends and receives no data.
                using (var tcpClient = new TcpClient { NoDelay = true, ReceiveTimeout = 2000, SendTimeout = 2000 })
                {
                    stopwatch.Start();
                    await tcpClient.ConnectAsync(uriTmp.Host, uriTmp.Port).ConfigureAwait(false);
                    stopwatch.Stop();
                    rst.ErrorCode = 0;
                    // The elapsed time covers only the TCP handshake, not any HTTP exchange.
                    rst.ResponseMiliSecond = stopwatch.ElapsedMilliseconds;
                    return rst;
                }
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ServerNetInaccessible;
                LogHelper.Error("<TestConnect>", ex);
            }

            return rst;

        }



        public async System.Threading.Tasks.Task<CzRamsTestSpeedResponse> TestRemoteServerDownload(string assistUrl)
        {
            CzRamsTestSpeedResponse rst = new CzRamsTestSpeedResponse();
            rst.ErrorCode = 0;
            try
            {
                var url = $@"{assistUrl}/App/TestDown";
                // A new client is created for each call with a 5-second timeout; a timeout or a
                // non-success status throws into the catch.
                var httpClient = new HttpClient(new HttpClientHandler()
                {

                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                })
                { Timeout = TimeSpan.FromSeconds(5) };
                var stopwatch = Stopwatch.StartNew();
                // GetAsync buffers the whole body by default before returning, so the timing
                // covers the full download.
                var responseMessage = await httpClient.GetAsync(url).ConfigureAwait(false);
                responseMessage.EnsureSuccessStatusCode();
                stopwatch.Stop();

                // Speed is in bytes per second from Content-Length: 500000 bytes in 250 ms gives
                // 500000 / 0.25 = 2000000. With no Content-Length the nullable result is null, and
                // casting it to int throws; the catch reports that as ServerNetInaccessible.
                rst.Speed = (int)(responseMessage.Content.Headers.ContentLength / (stopwatch.ElapsedMilliseconds / 1000.0));
                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ServerNetInaccessible;
                LogHelper.Error("<TestDown>", ex);
            }
            return rst;
        }

        /// <summary>
        /// Synchronous multipart upload of a local file, timed from request setup to the end of the
        /// reply.
        /// </summary>
        public CzRamsTestSpeedResponse TestRemoteServerUpload(string assistUrl)
        {
            CzRamsTestSpeedResponse rst = new CzRamsTestSpeedResponse();
            rst.ErrorCode = 0;
            try
            {
                // The payload file is Resource/test.html under the application base directory.
                var filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "test.html");

                var url = $@"{assistUrl}/App/TestUp";
                var stopwatch = Stopwatch.StartNew();
                // The boundary is a fixed dash prefix plus the current tick count in hex, so it
                // differs between calls.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                //ascii字节数组
                var beginBoundaryByte = Encoding.UTF8.GetBytes("\r\n" + "--" + boundary + "\r\n");
                var lastBoundarybyteArray = Encoding.UTF8.GetBytes("\r\n" + "--" + boundary + "--\r\n");
                // sentLength counts body bytes only: the closing boundary here, plus the opening
                // boundary, part header and file bytes when the file exists; HTTP headers are not
                // included.
                long sentLength = lastBoundarybyteArray.Length;

                byte[] resquestBytesBuilder = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");

                HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webrequest.Timeout = 5000;
                webrequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
                webrequest.Method = "POST";
                webrequest.KeepAlive = true;
                webrequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                //请求主体数据写入
                var requstStream = webrequest.GetRequestStream();
                // Without the file the body holds only the closing boundary, and speed is computed
                // from that small length.
                if (System.IO.File.Exists(filePath))
                {
                    byte[] productImgBytes = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + "\r\n" + "Content-Type: application/octet-stream" + "\r\n\r\n", "file1", System.IO.Path.GetFileName(filePath)));
                    //图片请求字符串
                    requstStream.Write(beginBoundaryByte, 0, beginBoundaryByte.Length);
                    requstStream.Write(productImgBytes, 0, productImgBytes.Length);
                    //图片
                    var imageFile = System.IO.File.ReadAllBytes(filePath);
                    requstStream.Write(imageFile, 0, imageFile.Length);
                    sentLength += beginBoundaryByte.Length + productImgBytes.Length + imageFile.Length;
                }

                //写入结束分隔符
                requstStream.Write(lastBoundarybyteArray, 0, lastBoundarybyteArray.Length);
                // The body is complete before the response is requested below.
                requstStream.Close();


                // An error status from the server makes GetResponse throw, which the catch reports
                // as ServerNetInaccessible.
                using (var streamReader = new System.IO.StreamReader(webrequest.GetResponse().GetResponseStream()))
                {
                    // Reading the whole reply makes the timing include the server's processing and
                    // response.
                    streamReader.ReadToEnd();
                }
                stopwatch.Stop();

                // Example: 120000 counted bytes over 600 ms gives 120000 / 0.6 = 200000 bytes per
                // second.
                rst.Speed = (int)(sentLength / (stopwatch.ElapsedMilliseconds / 1000.0));
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ServerNetInaccessible;
                LogHelper.Error("<TestUpload>", ex);
            }
            return rst;
        }





        #endregion


        #region 上传用户申请
        public async System.Threading.Tasks.Task<CzCloudResponse> UploadAssistRequestMethod(List<CzRamsRequestParam> requestParam)
        {
            var rst = new CzCloudResponse()
            {
                ErrorCode = (int)0
            };
            try
            {
                CzRemoteUploadRequestParam paramTmp = new CzRemoteUploadRequestParam();
                // The list is posted as the Records property of a wrapper object rather than on
                // its own.
                paramTmp.Records = requestParam;

                var url = $@"{RemoteAstBaseUrl}/assist/UploadAppointmentAssists";
                var jsonResult = await HttpOperation.Instance.PostAsync(url, paramTmp, RamsApiToken).ConfigureAwait(false);
                if (jsonResult.Success)
                {
                    var respone = SerializerHelper.DeserializeToObject<CzCloudResponse>(jsonResult.ReturnData);
                    if (respone != null && respone.ErrorCode == (int)CzMsgCode.CodeOk)
                    {
                        rst = respone;
                        return rst;
                    }
                    else
                    {
                        // A null reply throws on this read and the catch reports ErrorException.
                        rst.ErrorCode = (int)ConvertHelper.FromServerCode(respone.ErrorCode);
                    }
                    return rst;
                }
                // UploadRequestFail marks a POST that did not succeed at the transport level.
                rst.ErrorCode = (int)CzErrorCode.UploadRequestFail;

            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)CzErrorCode.ErrorException;
                LogHelper.Error("<UploadAssistRequestMethod>", ex);
            }

            return rst;
        }
        #endregion


        #region TCP  Command 请求


        #region  NAS响应的解析通过MSG1020000005解析
        /// <summary>
        /// Private holder for an error code, a message and a MAC value; ErrorMsg defaults to empty
        /// rather than null.
        /// </summary>
        private class LDUMacResult
        {
            public int ErrorCode { get; set; }
            public string ErrorMsg { get; set; } = string.Empty;
            public string Mac { get; set; }
        }


        /// <summary>
        /// Private holder grouping an endpoint's IP, port, MAC and token.
        /// </summary>
        private class LDUInfo
        {
            public string Ip { get; set; }
            public string Mac { get; set; }
            public string Token { get; set; }
            public int Port { get; set; }
        }

        #endregion

        /// <summary>
        /// Public nested result pairing an error code with a message that defaults to empty rather
        /// than null.
        /// </summary>
        public class ReqResult
        {
            public int ErrorCode { get; set; }
            public string ErrorMsg { get; set; } = string.Empty;
        }
        #endregion
        #region 通知杲连接工程师
        /// <summary>
        /// Delegate signature for handlers that receive a total module count.
        /// </summary>
        public delegate void QueryComponentStatus(int totalModule);
        #endregion
    }






}
