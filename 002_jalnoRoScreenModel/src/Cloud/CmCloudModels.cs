/*
 * Request and reply types for the cloud: login, grouped screen lists and layouts, configuration
 * rules, templates, upgrade parameters for several screens, and published versions. Each *Response
 * class inherits ErrorCode from CzCloudResponse and adds a Data property whose shape depends on
 * the call. Most list properties start as empty lists, so a new instance gives an empty list
 * rather than null. CmAddTemplateParam.Items, the upgrade lists and the version list have no
 * initializer.
 */
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    #region 云端登录

    public class CzCloudLoginResponse : CzCloudResponse
    {
        /// <summary>
        /// Uses the same token-and-user shape as the remote assistance login.
        /// </summary>
        public UserLoginResponseData Data { get; set; }
    }

    #endregion

    #region 屏幕列表 布局

    /// <summary>
    /// 云端屏幕分组
    /// </summary>
    public class CmGroupDeviceStatusDto
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// The initializer lets a group with no screens be iterated without a null check.
        /// </summary>
        public List<CmScreenStatusDto> ScreenList { get; set; } = new List<CmScreenStatusDto>();
    }

    /// <summary>
    /// 云端屏幕(Status 1正常 2预警 3故障 4离线)
    /// </summary>
    public class CmScreenStatusDto
    {
        public string ScreenId { get; set; }
        public string ScreenName { get; set; }
        /// <summary>
        /// This is a plain int; the numbers 1 to 4 in the class comment are the same as in
        /// EMagerDeviceStatus.
        /// </summary>
        public int Status { get; set; }
        public string HttpRequestIp { get; set; }
        public int HttpRequestPort { get; set; }
    }

    public class CzCloudScreenListData
    {
        public List<CmGroupDeviceStatusDto> GroupList { get; set; } = new List<CmGroupDeviceStatusDto>();
    }

    public class CzCloudGetScreenListResponse : CzCloudResponse
    {
        public CzCloudScreenListData Data { get; set; }
    }

    public class CzCloudScreenLayoutData
    {
        /// <summary>
        /// Carries the layout in the CzScreenLayoutConfig shape from the JsonConfigs namespace.
        /// </summary>
        public CzScreenLayoutConfig Config { get; set; }
    }

    public class CzCloudGetScreenLayoutResponse : CzCloudResponse
    {
        public CzCloudScreenLayoutData Data { get; set; }
    }

    #endregion

    #region 配置规则

    /// <summary>
    /// 配置规则(ConfigType 1预警 2高级)
    /// </summary>
    public class CmConfigRuleDto
    {
        public string RuleId { get; set; }
        public string RuleName { get; set; }
        /// <summary>
        /// A byte, unlike the int status fields here; 1 and 2 select the rule kind named in the
        /// class comment.
        /// </summary>
        public byte ConfigType { get; set; }
        /// <summary>
        /// The rule body is held as JSON text. For advanced rules, CmAdvanceConfig describes its
        /// content.
        /// </summary>
        public string ConfigJson { get; set; }
        public int DistributeStatus { get; set; }
        public string Operator { get; set; }
        /// <summary>
        /// Kept as text, not as DateTime, so it is not parsed when the reply is read.
        /// </summary>
        public string UpdateTime { get; set; }
        /// <summary>
        /// The screens the rule applies to, as id and name pairs.
        /// </summary>
        public List<DataItemDto> Screens { get; set; } = new List<DataItemDto>();
    }

    /// <summary>
    /// 高级规则内容
    /// </summary>
    public class CmAdvanceConfig
    {
        public CzBrightConfig Bright { get; set; }
        public CzPowerConfig PowerSchedule { get; set; }
    }

    public class CzCloudQueryConfigRuleParam
    {
        public byte ConfigType { get; set; }
        /// <summary>
        /// PageNo chooses the page and PageRow sets how many rules it holds.
        /// </summary>
        public int PageNo { get; set; }
        public int PageRow { get; set; }
        public string Keyword { get; set; }
    }

    public class CzCloudConfigRuleListData
    {
        /// <summary>
        /// Total is sent apart from RuleList, so the count does not depend on the page size.
        /// </summary>
        public int Total { get; set; }
        public List<CmConfigRuleDto> RuleList { get; set; } = new List<CmConfigRuleDto>();
    }

    public class CzCloudQueryConfigRuleResponse : CzCloudResponse
    {
        public CzCloudConfigRuleListData Data { get; set; }
    }

    /// <summary>
    /// 规则管理(OperType 1新增 2修改 3删除；ScreenIds为屏幕Id的JSON数组)
    /// </summary>
    public class ConfigRuleParam
    {
        public int OperType { get; set; }
        public string RuleId { get; set; }
        public byte ConfigType { get; set; }
        public string RuleName { get; set; }
        public string ConfigJson { get; set; }
        /// <summary>
        /// A string holding a JSON array, not a list, so callers must serialize the ids before
        /// setting it.
        /// </summary>
        public string ScreenIds { get; set; }
    }

    /// <summary>
    /// 规则适用范围
    /// </summary>
    public class ConfigRuleScreenParam
    {
        public string RuleId { get; set; }
        /// <summary>
        /// Same encoding as ConfigRuleParam.ScreenIds.
        /// </summary>
        public string ScreenIds { get; set; }
    }

    public class CzCloudGetDataItemListResponse : CzCloudResponse
    {
        public CzCloudDataItemListData Data { get; set; }
    }

    #endregion

    #region 云端模板

    public class CzCloudQueryScreenParam
    {
        public string Keyword { get; set; }
    }

    public class CmMagerTemplateDto
    {
        /// <summary>
        /// An int id, while the rule and screen ids in this file are strings.
        /// </summary>
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        /// <summary>
        /// The template body and its preview travel as strings inside the JSON.
        /// </summary>
        public string MagerJson { get; set; }
        public string PreviewData { get; set; }
    }

    public class CzCloudTemplateListData
    {
        public List<CmMagerTemplateDto> Templates { get; set; } = new List<CmMagerTemplateDto>();
    }

    public class CzCloudGetTemplateListResponse : CzCloudResponse
    {
        public CzCloudTemplateListData Data { get; set; }
    }

    public class AddMagerTemplateItem
    {
        public string TemplateName { get; set; }
        public string PreviewData { get; set; }
        public string MagerJson { get; set; }
    }

    public class CmAddTemplateParam
    {
        /// <summary>
        /// Not initialized, so it is null until set; one request can carry several templates.
        /// </summary>
        public List<AddMagerTemplateItem> Items { get; set; }
    }

    public class CzCloudAddTemplateData
    {
        /// <summary>
        /// 每项结果，0成功
        /// </summary>
        public List<int> Results { get; set; } = new List<int>();
    }

    public class CzCloudAddTemplateResponse : CzCloudResponse
    {
        public CzCloudAddTemplateData Data { get; set; }
    }

    #endregion

    #region 多屏升级参数

    public class CmModuleUpgradeParam
    {
        /// <summary>
        /// Lower-case property names, unlike the other types in this file.
        /// </summary>
        public string filePath { get; set; }
        public List<CzTilePos> moduleList { get; set; }
    }

    public class CmHubUpgradeParam
    {
        public string filePath { get; set; }
        /// <summary>
        /// Hubs to upgrade, given by position, with the same file path field as
        /// CmModuleUpgradeParam.
        /// </summary>
        public List<CzHubPos> hubList { get; set; }
    }

    #endregion

    #region 软件更新

    /// <summary>
    /// 发布版本(ResourceType 见 EUpdateResource)
    /// </summary>
    public class CmSystemVersionDto
    {
        public int ResourceType { get; set; }
        public string VersionNo { get; set; }
    }

    public class CmGetSystemVersionsResponse : CzCloudResponse
    {
        /// <summary>
        /// Data is the version list itself, not a wrapper object, and has no initializer.
        /// </summary>
        public List<CmSystemVersionDto> Data { get; set; }
    }

    #endregion
}
