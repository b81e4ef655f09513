/*
 * Wraps HttpClient for JSON POST, query-string GET, file download and multipart upload, and
 * reports each outcome as a CzHttpResponseResult instead of throwing. PostAsync and GetAsync build
 * a request and pass it to SendAsync. SendAsync attaches an optional Bearer token, applies a
 * per-call timeout through a CancellationTokenSource and reads the body as text on one shared
 * client. Download and upload build a new client per call, with a ProgressMessageHandler placed in
 * front of the decompressing handler so a callback can follow the transfer. Errors are logged
 * through LogHelper and come back as Success false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// HTTP请求结果
    /// </summary>
    public class CzHttpResponseResult
    {
        /// <summary>
        /// 请求成功(HTTP 2xx 且无异常)
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// 返回的原始内容
        /// </summary>
        public string ReturnData { get; set; }
        /// <summary>
        /// 请求超时
        /// </summary>
        public bool IsOverTime { get; set; }
    }

    /// <summary>
    /// HTTP请求操作(单例)
    /// </summary>
    public class HttpOperation
    {
        /// <summary>
        /// Built eagerly; its single HttpClient is shared by every PostAsync and GetAsync call for
        /// the life of the process.
        /// </summary>
        private static readonly HttpOperation instance = new HttpOperation();

        /// <summary>
        /// 默认超时时间(秒)
        /// </summary>
        public const int KDefaultTimeout = 10;

        /// <summary>
        /// Its Timeout is infinite, so the limit for each request comes only from the
        /// CancellationTokenSource created in SendAsync.
        /// </summary>
        private readonly HttpClient client;

        public static HttpOperation Instance
        {
            get { return instance; }
        }

        private HttpOperation()
        {
            // The shared client has no progress stage; its pipeline is only the decompressing
            // handler.
            this.client = CreateClient(null);
        }

        /// <summary>
        /// Builds a client that decompresses gzip and deflate responses. When a progress handler is
        /// supplied, it becomes the outermost handler and wraps the decompressing one.
        /// </summary>
        private static HttpClient CreateClient(ProgressMessageHandler progress)
        {
            HttpClientHandler handler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            HttpMessageHandler root = handler;
            if (progress != null)
            {
                progress.InnerHandler = handler;
                root = progress;
            }
            // An infinite Timeout turns off HttpClient's built-in 100-second limit. Transfers are
            // then bounded only by the caller's CancellationToken, and short calls by SendAsync's
            // timer.
            return new HttpClient(root) { Timeout = Timeout.InfiniteTimeSpan };
        }

        /// <summary>
        /// POST请求，参数以JSON发送
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="param">参数，null时不带内容</param>
        /// <param name="token">云端令牌(Bearer)，设备请求传空</param>
        /// <param name="longOT">超时(秒)，0为默认</param>
        public async Task<CzHttpResponseResult> PostAsync<T>(string url, T param = default(T), string token = "", int longOT = 0)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            // A null param still sends an empty body typed as JSON. For a value-type T the default
            // 0 is not null, so it is serialized as the body "0".
            string body = param == null ? string.Empty : JsonConvert.SerializeObject(param);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            // SendAsync disposes the request, so the request must not be reused after this call.
            return await SendAsync(request, token, longOT).ConfigureAwait(false);
        }

        /// <summary>
        /// GET请求，参数以查询字符串发送
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="param">参数，null时不带参数</param>
        /// <param name="token">云端令牌(Bearer)，设备请求传空</param>
        /// <param name="longOT">超时(秒)，0为默认</param>
        public async Task<CzHttpResponseResult> GetAsync<T>(string url, T param = default(T), string token = "", int longOT = 0)
        {
            string query = ToQueryString(param);
            if (!string.IsNullOrEmpty(query))
            {
                // Joins with & when the URL already has a query: "/api/x?a=1" plus "b=2" gives
                // "/api/x?a=1&b=2"; otherwise ? is used.
                url += (url.Contains("?") ? "&" : "?") + query;
            }
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            return await SendAsync(request, token, longOT).ConfigureAwait(false);
        }

        /// <summary>
        /// 下载文件到本地
        /// </summary>
        public async Task<CzHttpResponseResult> DownloadFileAsync(string url, string token, string savePath, CancellationToken ct, EventHandler<HttpProgressEventArgs> cb)
        {
            // Success stays false unless the whole body has been written to disk.
            CzHttpResponseResult rst = new CzHttpResponseResult();
            // A separate handler for each call keeps the callback tied to this one transfer.
            ProgressMessageHandler progress = new ProgressMessageHandler();
            if (cb != null)
            {
                progress.HttpReceiveProgress += cb;
            }
            try
            {
                // Disposing the client also disposes its handler chain, including the progress
                // handler.
                using (HttpClient http = CreateClient(progress))
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    SetToken(request, token);
                    // ResponseHeadersRead returns as soon as the headers arrive, so the body
                    // streams to disk instead of being buffered in memory first.
                    using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            // On a non-2xx status the error body becomes ReturnData and the file
                            // system is not touched.
                            rst.ReturnData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            return rst;
                        }
                        // Resolving to a full path first gives a real directory even when savePath
                        // is a bare file name relative to the working directory.
                        FileHelper.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
                        // FileMode.Create truncates any file already at savePath.
                        using (Stream src = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                        {
                            // Uses an 81920-byte buffer; ct can stop the copy partway, and that
                            // cancellation ends up in the catch below.
                            await src.CopyToAsync(fs, 81920, ct).ConfigureAwait(false);
                        }
                        rst.Success = true;
                        // On success ReturnData holds the save path, not response content.
                        rst.ReturnData = savePath;
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation, network errors and file errors all end here; IsOverTime is never
                // set on this path.
                rst.Success = false;
                LogHelper.Error("<DownloadFileAsync> " + url, ex);
            }
            return rst;
        }

        /// <summary>
        /// 上传文件(multipart)，带进度
        /// </summary>
        public async Task<CzHttpResponseResult> UploadFileAsync(string url, string token, string filePath, CancellationToken ct, EventHandler<HttpProgressEventArgs> cb)
        {
            // Success reflects only the HTTP status, or false if anything throws.
            CzHttpResponseResult rst = new CzHttpResponseResult();
            ProgressMessageHandler progress = new ProgressMessageHandler();
            if (cb != null)
            {
                // Reports bytes sent rather than received, because the upload body is what moves.
                progress.HttpSendProgress += cb;
            }
            try
            {
                // The file is opened before any request is made, so a missing file goes straight
                // to the catch without network traffic.
                using (HttpClient http = CreateClient(progress))
                using (FileStream fs = File.OpenRead(filePath))
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    SetToken(request, token);
                    MultipartFormDataContent content = new MultipartFormDataContent();
                    StreamContent fileContent = new StreamContent(fs);
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    // The file is sent in form field "file1" under its own file name, typed
                    // application/octet-stream.
                    content.Add(fileContent, "file1", Path.GetFileName(filePath));
                    request.Content = content;
                    using (HttpResponseMessage response = await http.SendAsync(request, ct).ConfigureAwait(false))
                    {
                        // The body is returned for success and error statuses alike.
                        rst.ReturnData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        rst.Success = response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                rst.Success = false;
                LogHelper.Error("<UploadFileAsync> " + url, ex);
            }
            return rst;
        }

        /// <summary>
        /// 上传文件(multipart)，同步
        /// </summary>
        public CzHttpResponseResult SendHttpRequest(string url, string token, string filePath)
        {
            // Blocks the calling thread until the upload ends, with no cancellation and no
            // progress callback. Every await inside uses ConfigureAwait(false), so the
            // continuations do not need the blocked caller's synchronization context.
            return UploadFileAsync(url, token, filePath, CancellationToken.None, null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends a prepared request on the shared client with a limit of seconds, or
        /// KDefaultTimeout when seconds is zero or negative: longOT 0 gives 10 s and longOT 30
        /// gives 30 s.
        /// </summary>
        private async Task<CzHttpResponseResult> SendAsync(HttpRequestMessage request, string token, int seconds)
        {
            CzHttpResponseResult rst = new CzHttpResponseResult();
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds > 0 ? seconds : KDefaultTimeout)))
            {
                try
                {
                    // The token is attached here rather than by the callers, so PostAsync and
                    // GetAsync share one place for it.
                    SetToken(request, token);
                    using (HttpResponseMessage response = await this.client.SendAsync(request, cts.Token).ConfigureAwait(false))
                    {
                        rst.ReturnData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        rst.Success = response.IsSuccessStatusCode;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // This token source cancels only on its timer, so IsOverTime is true exactly
                    // when that timer fired.
                    rst.IsOverTime = cts.IsCancellationRequested;
                    LogHelper.Error("<HttpOperation> timeout " + request.RequestUri, ex);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("<HttpOperation> " + request.RequestUri, ex);
                }
                finally
                {
                    // The request is disposed whatever the outcome, so ownership passes to this
                    // method.
                    request.Dispose();
                }
            }
            return rst;
        }

        /// <summary>
        /// A null or empty token leaves the request without an Authorization header.
        /// </summary>
        private static void SetToken(HttpRequestMessage request, string token)
        {
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        /// <summary>
        /// Serializes param to JSON and turns each non-null property into name=value. Scalars use
        /// invariant-culture text, nested objects and arrays use compact JSON, and names and values
        /// are both percent-encoded. Example: { Id = 5, Name = "a b", Tag = null } gives
        /// "Id=5&amp;Name=a%20b".
        /// </summary>
        private static string ToQueryString(object param)
        {
            if (param == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (JProperty prop in JObject.FromObject(param).Properties())
            {
                if (prop.Value.Type == JTokenType.Null)
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                // Invariant culture keeps numbers independent of the machine's locale, so 1.5
                // stays "1.5" rather than "1,5".
                string value = prop.Value is JValue jv ? Convert.ToString(jv.Value, System.Globalization.CultureInfo.InvariantCulture) : prop.Value.ToString(Formatting.None);
                sb.Append(Uri.EscapeDataString(prop.Name)).Append('=').Append(Uri.EscapeDataString(value));
            }
            return sb.ToString();
        }
    }
}
