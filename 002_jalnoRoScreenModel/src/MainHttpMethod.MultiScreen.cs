/*
 * Sends maintenance and settings commands to a device's HTTP API and turns each reply into a
 * result object carrying an error code. Every method builds a URL from baseUrl, a command string
 * from EnumConvertHelper.ToCmdStr and the token as the key query parameter, then posts through the
 * shared HttpOperation.Instance. The reply is a JalnoRoStrResult envelope whose ReturnData string
 * is deserialized a second time into the payload type. A success code from the server passes
 * through, 255 becomes NeedAuth and any other code becomes RequestFail. The upgrade, reset and
 * restore methods settle their outcome by calling CheckLoginSuccess and return the token it
 * yields, so callers must use the returned token from then on.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        /// <summary>
        /// Starts a fan upgrade and returns the server's task progress data. A failed transport
        /// maps to RequestFail here, where the progress queries report ConnectFail, so for this
        /// command the two cases share one code.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> DoFanUpgrade(string baseUrl, string token, JalnoRoFanUpgradeParam param)
        {
            // Starting values: RequestFail until a branch proves otherwise, and an empty progress
            // object, so every failure path still hands the caller a non-null ReturnData.
            var rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            rst.ReturnData = new CzGetTaskProgressResponseData();
            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._426_DO_FAN_UPGRADE)}&key={token}";

                // longerOT is passed as the fourth argument, while the progress queries below call
                // the three-argument form.
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty,longerOT).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                    return rst;
                }

                // First decoding step: the envelope's ErrorCode is the server's verdict and its
                // ReturnData is a further serialized string. A null envelope means the body could
                // not be parsed.
                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.ErrorCode = (int)(EErrorCode.ResultSerializerFail);
                }
                else if (strResult.ErrorCode == 0)
                {
                    // Second decoding step: the envelope's string payload becomes the progress
                    // object and replaces the empty default.
                    rst.ReturnData = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(strResult.ReturnData);
                    rst.ErrorCode = strResult.ErrorCode; ;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // Only server code 255 is translated to NeedAuth. For example, an envelope
                    // with ErrorCode 255 yields NeedAuth, while one with ErrorCode 3 falls to the
                    // next branch and yields RequestFail.
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                // Auth exceptions raised during the call are reported as AuthGetFail without
                // logging. All other exceptions are logged below.
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                // Reached only for unexpected exceptions; control then falls through to the final
                // return with UnknownError and the empty progress object.
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<DoFanUpgrade>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Queries hub upgrade progress with the same envelope handling as DoFanUpgrade, except
        /// that a failed transport is reported as ConnectFail.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> GetHubProgress(string baseUrl, string token, JalnoRoGetProgressParam param)
        {
            var rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            rst.ReturnData = new CzGetTaskProgressResponseData();
            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._409_HUB_UPGRADE_GET_PROGRESS)}&key={token}";
                // The three-argument PostAsync is used, without the longerOT argument the start
                // commands pass.
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    rst.ErrorCode = (int)(EErrorCode.ConnectFail);
                    return rst;
                }

                // Envelope first; its ReturnData is decoded only when the server code is 0.
                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.ErrorCode = (int)(EErrorCode.ResultSerializerFail);
                }
                else if (strResult.ErrorCode == 0)
                {
                    // The progress payload is decoded from the envelope's inner string and
                    // replaces the empty default.
                    var data = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(strResult.ReturnData);
                    rst.ReturnData = data;
                    rst.ErrorCode = strResult.ErrorCode; ;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // Code 255 maps to NeedAuth, so the caller can tell an expired key apart from
                    // a generic failure.
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                // Same exception mapping as the other methods: auth problems return AuthGetFail
                // without logging.
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<GetHubProgress>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Queries progress through the title-upgrade progress command. The structure and code
        /// mapping match GetHubProgress, differing only in the command sent.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> GetModuleProgress(string baseUrl, string token, JalnoRoGetProgressParam param)
        {
            var rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            rst.ReturnData = new CzGetTaskProgressResponseData();
            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._406_TITLE_UPGRADE_GET_PROGRESS)}&key={token}";
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    // Transport failure is reported as ConnectFail, separate from the RequestFail
                    // used for a rejected command.
                    rst.ErrorCode = (int)(EErrorCode.ConnectFail);
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.ErrorCode = (int)(EErrorCode.ResultSerializerFail);
                }
                else if (strResult.ErrorCode == 0)
                {
                    // Same two-step decoding: envelope, then the progress object inside its
                    // ReturnData string.
                    var data = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(strResult.ReturnData);
                    rst.ReturnData = data;
                    rst.ErrorCode = strResult.ErrorCode;
                }
                else if (strResult.ErrorCode == 255)
                {
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<GetTileProgress>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Queries the fan-upgrade progress command. It returns the same
        /// CzGetTaskProgressResponseData shape that DoFanUpgrade fills.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> GetFanProgress(string baseUrl, string token, JalnoRoGetProgressParam param)
        {
            var rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            rst.ReturnData = new CzGetTaskProgressResponseData();
            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._428_GET_FAN_UPGRADE_PROGRESS)}&key={token}";
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    rst.ErrorCode = (int)(EErrorCode.ConnectFail);
                    return rst;
                }

                // A null envelope leaves the empty default ReturnData in place and reports
                // ResultSerializerFail.
                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.ErrorCode = (int)(EErrorCode.ResultSerializerFail);
                }
                else if (strResult.ErrorCode == 0)
                {
                    var data = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(strResult.ReturnData);
                    rst.ReturnData = data;
                    rst.ErrorCode = strResult.ErrorCode;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // Code 255 becomes NeedAuth; every other nonzero code becomes RequestFail.
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<GetFanProgress>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Uploads filePath in chunks, asks the device to upgrade from the uploaded server path,
        /// then waits until a login succeeds again and returns the new token in rst.Token. cb
        /// receives upload progress and also a 99 percent step if the upgrade request times out.
        /// ctk is checked once after the upload and is handed to CheckLoginSuccess.
        /// </summary>
        public async Task<CzMainboadResetResult> DoSystemUpgrade(string baseUrl, string token, string filePath, CancellationToken ctk, EventHandler<System.Net.Http.Handlers.HttpProgressEventArgs> cb)
        {
            // Token starts as the caller's token and is replaced only when CheckLoginSuccess
            // succeeds.
            var rst = new CzMainboadResetResult();
            rst.Token = token;
            rst.RtnCode = EErrorCode.Success;

            try
            {
                // The local file's MD5 is computed up front and passed with the chunks to
                // UploadTemporaryFileChunk.
                var md5 = Md5Helper.GetMD5WithFilePath(filePath);
                var upRtn = UploadTemporaryFileChunk(baseUrl, token, filePath, md5, ctk, cb);
                if(upRtn.ErrorCode != (int)EErrorCode.Success)
                {
                    // The upload's int code is cast straight to EErrorCode, so the caller sees the
                    // specific upload failure rather than a generic code.
                    rst.RtnCode = (EErrorCode)upRtn.ErrorCode;
                    return rst;
                }
                // The upload reply carries an UploadResponseData whose FilePath is the server-side
                // location the upgrade command must name, not the local filePath.
                var mcuUploadRst = SerializerHelper.DeserializeToObject<UploadResponseData>(upRtn.ReturnData);
                var param = new JalnoRoSystemUpgradeParam();
                if(mcuUploadRst != null)
                {
                    param.FilePath = mcuUploadRst.FilePath;
                }
                else
                {
                    rst.RtnCode = EErrorCode.FileUpLoadFail;
                    return rst;
                }
                // Cancellation is checked only here, between the upload and the upgrade command.
                // Once the command has been sent, this method no longer stops on ctk except
                // through what CheckLoginSuccess does with it.
                if (ctk.IsCancellationRequested)
                {
                    rst.RtnCode = EErrorCode.TaskCancelByUser;
                    return rst;
                }

                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._411_SYSTEM_UPGRADE)}&key={token}";
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty, longerOT).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    // A timeout is not treated as failure. The method reports 99 percent and lets
                    // CheckLoginSuccess decide the result; any other transport failure becomes
                    // ConnectFail.
                    if(rtn.IsOverTime)
                    {
                        // The arguments are progress percentage 99, user token "upgrade", and zero
                        // bytes transferred out of zero total.
                        cb?.Invoke(this, new System.Net.Http.Handlers.HttpProgressEventArgs(99, "upgrade", 0, 0));
                        var loginRst = await CheckLoginSuccess(baseUrl, ctk, cb, longOT);
                        if(loginRst.ErrorCode == (int)EErrorCode.Success)
                        {
                            rst.RtnCode = EErrorCode.Success;
                            rst.Token = loginRst.ReturnData.Token;
                        }
                        else
                        {
                            // The login check's own error code is passed through, whereas
                            // DoSystemUpgradeOld collapses any login failure to RequestFail.
                            rst.RtnCode = (EErrorCode)loginRst.ErrorCode;
                        }
                        return rst;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.ConnectFail;
                    }
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.RtnCode = EErrorCode.ResultSerializerFail;
                }
                else if (strResult.ErrorCode == (int)EErrorCode.Success)
                {
                    // Fixed 30 000 ms pause before the login check after the server accepts the
                    // upgrade. This delay is not given ctk, so cancelling does not shorten it.
                    await Task.Delay(30000);
                    var loginRst = await CheckLoginSuccess(baseUrl, ctk, cb, longOT);
                    if (loginRst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.RtnCode = EErrorCode.Success;
                        // The token returned by the successful login replaces the one the caller
                        // passed in.
                        rst.Token = loginRst.ReturnData.Token;
                    }
                    else
                    {
                        rst.RtnCode = (EErrorCode)loginRst.ErrorCode;
                    }
                    return rst;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // 255 maps to NeedAuth, as in the task methods; note the comparison above uses
                    // EErrorCode.Success rather than the literal 0.
                    rst.RtnCode = EErrorCode.NeedAuth;
                }
                else
                {
                    rst.RtnCode = EErrorCode.RequestFail;
                }
                return rst;
            }
            catch(JalnoRoAuthException ex)
            {
                // Auth exceptions from any step, upload included, end here as AuthGetFail.
                rst.RtnCode = EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions, such as a failure while hashing the file, are logged and
                // reported as UnknownError.
                rst.RtnCode = EErrorCode.UnknownError;

                LogHelper.Error("<DoSystemUpgrade>", ex);
            }

            return rst;
        }



        /// <summary>
        /// Counterpart of DoSystemUpgrade that uploads the whole file through UploadTemporaryFile.
        /// It reports no progress, takes no cancellation token and reports any failed login check
        /// as RequestFail.
        /// </summary>
        public async Task<CzMainboadResetResult> DoSystemUpgradeOld(string baseUrl, string token, string filePath)
        {
            var rst = new CzMainboadResetResult();
            rst.Token = token;
            rst.RtnCode = EErrorCode.Success;

            try
            {
                var md5 = Md5Helper.GetMD5WithFilePath(filePath);
                string useFilePath;
                // UploadTemporaryFile returns its status directly and writes the server-side path
                // to useFilePath. It runs before the first await, so the whole upload completes on
                // the caller's thread.
                rst.RtnCode = UploadTemporaryFile(baseUrl, token, filePath, Path.GetFileName(filePath), md5, out useFilePath);
                if (rst.RtnCode != EErrorCode.Success)
                {
                    return rst;
                }
                var param = new JalnoRoSystemUpgradeParam();
                param.FilePath = useFilePath;

                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._411_SYSTEM_UPGRADE)}&key={token}";
                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty, longerOT).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    if (rtn.IsOverTime)
                    {
                        // On timeout the outcome rests on the two-argument CheckLoginSuccess, with
                        // longOT as the last argument.
                        var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                        if (loginRst.ErrorCode == (int)EErrorCode.Success)
                        {
                            rst.RtnCode = EErrorCode.Success;
                            rst.Token = loginRst.ReturnData.Token;
                        }
                        else
                        {
                            // Whatever code the login check produced, failure is reported
                            // uniformly as RequestFail.
                            rst.RtnCode = EErrorCode.RequestFail;
                        }
                        return rst;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.ConnectFail;
                    }
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.RtnCode = EErrorCode.ResultSerializerFail;
                }
                else if (strResult.ErrorCode == (int)EErrorCode.Success)
                {
                    // Same fixed 30 000 ms wait as DoSystemUpgrade before confirming by login.
                    await Task.Delay(30000);
                    var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                    if (loginRst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.RtnCode = EErrorCode.Success;
                        rst.Token = loginRst.ReturnData.Token;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.RequestFail;
                    }
                    return rst;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // Code 255 becomes NeedAuth, and the caller's original token is left in
                    // rst.Token.
                    rst.RtnCode = EErrorCode.NeedAuth;
                }
                else
                {
                    rst.RtnCode = EErrorCode.RequestFail;
                }
                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                rst.RtnCode = EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.RtnCode = EErrorCode.UnknownError;

                LogHelper.Error("<DoSystemUpgrade>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Sends the reset command with no body. Like the upgrade methods, it settles both a
        /// success reply and a timed-out request through CheckLoginSuccess and returns the token
        /// from that login.
        /// </summary>
        public async Task<CzMainboadResetResult> DoSystemReset(string baseUrl, string token)
        {
            var rst = new CzMainboadResetResult();
            rst.Token = token;
            rst.RtnCode = EErrorCode.Success;

            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._412_SYSTEM_RESET)}&key={token}";

                // Posts a null body and passes longOT, where the upgrade commands pass longerOT.
                var rtn = await HttpOperation.Instance.PostAsync<JalnoRoStrResult>(url, null, string.Empty, longOT).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    // Timeout again leads to a login check instead of an error; any other
                    // transport failure is ConnectFail.
                    if (rtn.IsOverTime)
                    {
                        var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                        if (loginRst.ErrorCode == (int)EErrorCode.Success)
                        {
                            rst.RtnCode = EErrorCode.Success;
                            rst.Token = loginRst.ReturnData.Token;
                        }
                        else
                        {
                            rst.RtnCode = EErrorCode.RequestFail;
                        }
                        return rst;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.ConnectFail;
                    }
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.RtnCode = EErrorCode.ResultSerializerFail;
                }
                else if (strResult.ErrorCode == (int)EErrorCode.Success)
                {
                    // Waits 30 000 ms after the reset is accepted, then confirms through a fresh
                    // login.
                    await Task.Delay(30000);
                    var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                    if (loginRst.ErrorCode == (int)EErrorCode.Success)
                    {
                        rst.RtnCode = EErrorCode.Success;
                        // New token from the login replaces the caller's token.
                        rst.Token = loginRst.ReturnData.Token;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.RequestFail;
                    }
                    return rst;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // 255 becomes NeedAuth and the method returns through the shared return below.
                    rst.RtnCode = EErrorCode.NeedAuth;
                }
                else
                {
                    rst.RtnCode = EErrorCode.RequestFail;
                }

                return rst;
            }

            catch (JalnoRoAuthException ex)
            {
                rst.RtnCode = EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.RtnCode = EErrorCode.UnknownError;

                LogHelper.Error("<DoSystemReset>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Uploads localPath, then sends the restore command naming the uploaded server path. The
        /// outcome is settled through CheckLoginSuccess in the same way as DoSystemReset.
        /// </summary>
        public async Task<CzMainboadResetResult> DoSystemRestore(string baseUrl, string token, string localPath)
        {
            var rst = new CzMainboadResetResult();
            rst.Token = token;
            rst.RtnCode = EErrorCode.Success;

            try
            {
                var param = new JalnoRoSystemUpgradeParam();
                var md5 = Md5Helper.GetMD5WithFilePath(localPath);
                string useFile;
                // Upload status becomes the result code directly. On any failure the method
                // returns before the restore command is sent.
                rst.RtnCode = UploadTemporaryFile(baseUrl, token, localPath, Path.GetFileName(localPath), md5, out useFile);
                if (rst.RtnCode != EErrorCode.Success)
                {
                    return rst;
                }
                param.FilePath = useFile;

                // With retryCount 1 the loop body runs once. Every branch but NeedAuth returns
                // from inside it; NeedAuth leaves the loop and returns through the statement after
                // it.
                var retryCount = 1;
                for (var i = 0; i < retryCount; i++)
                {
                    var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._415_SYSTEM_RESTORE)}&key={token}";

                    // The restore command is posted with longOT as its fourth argument.
                    var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty, longOT).ConfigureAwait(false);
                    if (!rtn.Success)
                    {
                        if (rtn.IsOverTime)
                        {
                            var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                            if (loginRst.ErrorCode == (int)EErrorCode.Success)
                            {
                                rst.RtnCode = EErrorCode.Success;
                                rst.Token = loginRst.ReturnData.Token;
                            }
                            else
                            {
                                rst.RtnCode = EErrorCode.RequestFail;
                            }
                            return rst;
                        }
                        // Here a non-timeout transport failure is reported as RequestFail, not the
                        // ConnectFail used by DoSystemReset.
                        rst.RtnCode = EErrorCode.RequestFail;
                        return rst;
                    }

                    var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                    if (strResult == null)
                    {
                        rst.RtnCode = EErrorCode.ResultSerializerFail;
                        return rst;
                    }
                    else if (strResult.ErrorCode == (int)EErrorCode.Success)
                    {
                        // 30 000 ms wait before the login check, matching the reset and upgrade
                        // paths.
                        await Task.Delay(30000);
                        var loginRst = await CheckLoginSuccess(baseUrl, longOT);
                        if (loginRst.ErrorCode == (int)EErrorCode.Success)
                        {
                            rst.RtnCode = EErrorCode.Success;
                            rst.Token = loginRst.ReturnData.Token;
                        }
                        else
                        {
                            rst.RtnCode = EErrorCode.RequestFail;
                        }
                        return rst;
                    }
                    else if (strResult.ErrorCode == 255)
                    {
                        // NeedAuth is the only branch that does not return inside the loop.
                        rst.RtnCode = EErrorCode.NeedAuth;
                    }
                    else
                    {
                        rst.RtnCode = EErrorCode.RequestFail;
                        return rst;
                    }
                }
                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                rst.RtnCode = EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.RtnCode = EErrorCode.UnknownError;

                LogHelper.Error("<DoSystemRestore>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Starts the OLED upgrade with longerOT and returns the server's progress data. It has the
        /// same shape as DoFanUpgrade, except that a failed transport is ConnectFail.
        /// </summary>
        public async Task<JalnoRoDoTaskResult> DoOledUpgrade(string baseUrl, string token, JalnoRoOledUpgradeParam param)
        {
            var rst = new JalnoRoDoTaskResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            rst.ReturnData = new CzGetTaskProgressResponseData();
            try
            {
                var url = $"{baseUrl}/api/maintenance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._440_UPGRADE_OLED)}&key={token}";

                var rtn = await HttpOperation.Instance.PostAsync(url, param, string.Empty, longerOT).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    rst.ErrorCode = (int)(EErrorCode.ConnectFail);
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                if (strResult == null)
                {
                    rst.ErrorCode = (int)(EErrorCode.ResultSerializerFail);
                }
                else if (strResult.ErrorCode == 0)
                {
                    // The progress object is decoded from the envelope's inner string and replaces
                    // the empty default.
                    rst.ReturnData = SerializerHelper.DeserializeToObject<CzGetTaskProgressResponseData>(strResult.ReturnData);
                    rst.ErrorCode = strResult.ErrorCode; ;
                }
                else if (strResult.ErrorCode == 255)
                {
                    // 255 maps to NeedAuth; other nonzero codes map to RequestFail below.
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<DoOledUpgrade>", ex);
            }

            return rst;
        }

        /// <summary>
        /// Posts the warning configuration to the advance endpoint rather than maintenance. On
        /// success it returns the configuration the server sends back, decoded from the envelope.
        /// </summary>
        public async Task<JalnoRoGetWarningSettingResult> SetWarningSetting(string baseUrl, string token, CzWarningConfig warning)
        {
            var rst = new JalnoRoGetWarningSettingResult();
            rst.ErrorCode = (int)(EErrorCode.RequestFail);
            // Success is the starting code, and each path through the try or the catches sets its
            // own code before returning.
            rst.ErrorCode = (int)EErrorCode.Success;
            try
            {
                var url = $"{baseUrl}/api/advance?cmd={EnumConvertHelper.ToCmdStr(EMagerRequest._607_SET_WARNING_CONFIG)}&key={token}";
                var rtn = await HttpOperation.Instance.PostAsync(url, warning, string.Empty).ConfigureAwait(false);
                if (!rtn.Success)
                {
                    rst.ErrorCode = (int)(EErrorCode.ConnectFail);
                    return rst;
                }

                var strResult = SerializerHelper.DeserializeToObject<JalnoRoStrResult>(rtn.ReturnData);
                // Success needs a non-null envelope whose code equals EErrorCode.Success.
                if (strResult != null && strResult.ErrorCode == (int)EErrorCode.Success)
                {
                    // ReturnData holds the configuration as returned by the server, which may
                    // differ from the warning object that was sent.
                    rst.ReturnData = SerializerHelper.DeserializeToObject<CzWarningConfig>(strResult.ReturnData);
                    rst.ErrorCode = (int)EErrorCode.Success;
                }
                else if (strResult.ErrorCode == 255)
                {
                    rst.ErrorCode = (int)EErrorCode.NeedAuth;
                }
                else
                {
                    rst.ErrorCode = (int)(EErrorCode.RequestFail);
                }

                return rst;
            }
            catch (JalnoRoAuthException ex)
            {
                // Auth exceptions become AuthGetFail without logging.
                rst.ErrorCode = (int)EErrorCode.AuthGetFail;

                return rst;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged with the method tag and reported as UnknownError.
                rst.ErrorCode = (int)(EErrorCode.UnknownError);

                LogHelper.Error("<SetWarningSetting>", ex);
            }

            return rst;
        }
    }
}
