/*
 * Wraps the cloud-management and upgrade HTTP endpoints into typed calls on MainHttpMethod. Nearly
 * every call goes through CloudRequest, which picks GET or POST, deserializes the {ErrorCode,
 * Data} reply and turns transport failures, server error codes and exceptions into an EErrorCode
 * value stored in ErrorCode. Each call builds its URL from CloudMsBaseUrl or UpgradeBaseUrl, so
 * those must be set first. Every cloud call except CloudLogin sends CloudUser.UserToken, and
 * nothing here stores the login reply into CloudUser, so the caller has to do that before the
 * other calls can succeed.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace jalnoRo.ScreenModel
{
    public partial class MainHttpMethod
    {
        #region 云端管理

        /// <summary>
        /// 云端用户登录
        /// </summary>
        public Task<CzCloudLoginResponse> CloudLogin(string account, string pwd)
        {
            // The password is sent as Base64 of its UTF-8 bytes, with null treated as empty; for
            // example "ab" becomes bytes 0x61 0x62 and is sent as "YWI=".
            var param = new CzCloudLoginParam()
            {
                Account = account,
                Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(pwd ?? string.Empty))
            };
            // Login is a POST with an empty token, because no user token exists yet at this point.
            return CloudRequest<CzCloudLoginResponse>($@"{CloudMsBaseUrl}/Cloud/UserLogin", param, true, string.Empty, "<CloudLogin>");
        }

        /// <summary>
        /// 获取云端屏幕列表(按分组)
        /// </summary>
        public Task<CzCloudGetScreenListResponse> GetScreenList()
        {
            return CloudRequest<CzCloudGetScreenListResponse>($@"{CloudMsBaseUrl}/Cloud/GetScreenList", null, false, CloudUser.UserToken, "<GetScreenList>");
        }

        /// <summary>
        /// 获取云端屏幕的布局设置
        /// </summary>
        public Task<CzCloudGetScreenLayoutResponse> GetScreenLayoutSetting(int screenId)
        {
            return CloudRequest<CzCloudGetScreenLayoutResponse>($@"{CloudMsBaseUrl}/Cloud/GetScreenLayoutSetting/{screenId}", null, false, CloudUser.UserToken, "<GetScreenLayoutSetting>");
        }

        /// <summary>
        /// 查询配置规则(分页)
        /// </summary>
        public Task<CzCloudQueryConfigRuleResponse> QueryConfigRuleList(CzCloudQueryConfigRuleParam param)
        {
            // The paging values travel in the param object; with isPost false it is handed to
            // GetAsync.
            return CloudRequest<CzCloudQueryConfigRuleResponse>($@"{CloudMsBaseUrl}/Cloud/QueryConfigRuleList", param, false, CloudUser.UserToken, "<QueryConfigRuleList>");
        }

        /// <summary>
        /// 新增/修改/删除配置规则
        /// </summary>
        public async Task<EErrorCode> ManageConfigRule(ConfigRuleParam param)
        {
            // CloudRequest has already mapped a server error through ConvertHelper.FromServerCode,
            // so this cast yields a local EErrorCode and not the raw server value.
            var rst = await CloudRequest<CzCloudResponse>($@"{CloudMsBaseUrl}/Cloud/ManageConfigRule", param, true, CloudUser.UserToken, "<ManageConfigRule>").ConfigureAwait(false);
            return (EErrorCode)rst.ErrorCode;
        }

        /// <summary>
        /// 获取规则可选的屏幕(未被同类其他规则占用)
        /// </summary>
        public Task<CzCloudGetDataItemListResponse> GetConfigAvailableScreens(byte configType, string ruleId)
        {
            // ruleId is percent-escaped so that characters such as '&' or '=' cannot split the
            // query string; null is sent as an empty RuleId.
            var url = $@"{CloudMsBaseUrl}/Cloud/GetConfigAvailableScreens?ConfigType={configType}&RuleId={Uri.EscapeDataString(ruleId ?? string.Empty)}";
            return CloudRequest<CzCloudGetDataItemListResponse>(url, null, false, CloudUser.UserToken, "<GetConfigAvailableScreens>");
        }

        /// <summary>
        /// 设置规则适用的屏幕
        /// </summary>
        public async Task<EErrorCode> SetConfigSreensScope(ConfigRuleScreenParam param)
        {
            var rst = await CloudRequest<CzCloudResponse>($@"{CloudMsBaseUrl}/Cloud/SetConfigScreensScope", param, true, CloudUser.UserToken, "<SetConfigSreensScope>").ConfigureAwait(false);
            return (EErrorCode)rst.ErrorCode;
        }

        /// <summary>
        /// 获取云端模板
        /// </summary>
        public Task<CzCloudGetTemplateListResponse> GetMagerTemplateList(CzCloudQueryScreenParam param)
        {
            return CloudRequest<CzCloudGetTemplateListResponse>($@"{CloudMsBaseUrl}/Cloud/GetMagerTemplateList", param, false, CloudUser.UserToken, "<GetMagerTemplateList>");
        }

        /// <summary>
        /// 上传模板到云端
        /// </summary>
        public Task<CzCloudAddTemplateResponse> AddMagerTemplate(CmAddTemplateParam param)
        {
            return CloudRequest<CzCloudAddTemplateResponse>($@"{CloudMsBaseUrl}/Cloud/AddMagerTemplate", param, true, CloudUser.UserToken, "<AddMagerTemplate>");
        }

        /// <summary>
        /// 删除云端模板
        /// </summary>
        public async Task<EErrorCode> RemoveMagerTemplate(int templateId)
        {
            var rst = await CloudRequest<CzCloudResponse>($@"{CloudMsBaseUrl}/Cloud/RemoveMagerTemplate/{templateId}", null, true, CloudUser.UserToken, "<RemoveMagerTemplate>").ConfigureAwait(false);
            return (EErrorCode)rst.ErrorCode;
        }

        #endregion

        #region 软件更新

        /// <summary>
        /// 获取已发布的版本
        /// </summary>
        public Task<CmGetSystemVersionsResponse> GetSystemVersions()
        {
            return CloudRequest<CmGetSystemVersionsResponse>($@"{UpgradeBaseUrl}/Update/GetSystemVersions", null, false, UpgradeToken, "<GetSystemVersions>");
        }

        /// <summary>
        /// 下载更新文件到本地
        /// </summary>
        public async Task<EErrorCode> DownloadUpdateFile(string savePath, int resourceType, string version)
        {
            EErrorCode rst = EErrorCode.Success;
            try
            {
                // The version is escaped for the same reason as the rule id above; for example
                // "1.2 beta" is sent as "1.2%20beta".
                var url = $@"{UpgradeBaseUrl}/Update/DownloadFile?ResourceType={resourceType}&VersionNo={Uri.EscapeDataString(version ?? string.Empty)}";
                // It cannot be cancelled and reports no progress, so it runs until HttpOperation
                // finishes or fails.
                var response = await HttpOperation.Instance.DownloadFileAsync(url, UpgradeToken, savePath, CancellationToken.None, null).ConfigureAwait(false);
                if (!response.Success)
                {
                    // A reply that is not successful is reported only as CommunicateFail, without
                    // details; exceptions take the catch below instead.
                    rst = EErrorCode.CommunicateFail;
                }
            }
            catch (Exception ex)
            {
                rst = EErrorCode.Exception;
                LogHelper.Error("<DownloadUpdateFile>", ex);
            }
            return rst;
        }

        #endregion

        /// <summary>
        /// 云端请求，应答 {ErrorCode, Data}
        /// </summary>
        private async Task<T> CloudRequest<T>(string url, object param, bool isPost, string token, string tag) where T : CzCloudResponse, new()
        {
            // The result starts as Success on a new T, so any path that does not replace it
            // returns an empty Data with only ErrorCode set.
            T rst = new T();
            rst.ErrorCode = (int)EErrorCode.Success;
            try
            {
                // isPost selects the verb; the same param object goes to either PostAsync or
                // GetAsync.
                var jsonResult = isPost
                    ? await HttpOperation.Instance.PostAsync(url, param, token).ConfigureAwait(false)
                    : await HttpOperation.Instance.GetAsync(url, param, token).ConfigureAwait(false);
                if (jsonResult.Success)
                {
                    var response = SerializerHelper.DeserializeToObject<T>(jsonResult.ReturnData);
                    if (response != null && response.ErrorCode == (int)EErrorCode.Success)
                    {
                        // Only a successful reply is handed back as is, with its Data filled in.
                        rst = response;
                        return rst;
                    }
                    // A server error is translated into the local code on the new T, so the caller
                    // gets no Data from a failed reply.
                    rst.ErrorCode = (int)ConvertHelper.FromServerCode(response.ErrorCode);
                    return rst;
                }
                // The HTTP layer reported failure, which covers an unreachable server and a bad
                // status.
                rst.ErrorCode = (int)EErrorCode.CommunicateFail;
            }
            catch (Exception ex)
            {
                rst.ErrorCode = (int)EErrorCode.Exception;
                // tag names the calling method in the log, since all cloud calls share this one
                // handler.
                LogHelper.Error(tag, ex);
            }
            return rst;
        }
    }
}
