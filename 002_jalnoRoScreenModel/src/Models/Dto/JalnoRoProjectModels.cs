/*
 * Plain data classes for projects, templates, the screen configuration, the program and user
 * settings, and the controller status holder. JalnoRoProject and JalnoRoTemplate carry the same
 * fields as the two database tables, under PascalCase names. JalnoRoJsonModel starts with non-null
 * Metadata, NetworkConfig and PowerConfig; every other section stays null until it is filled, so
 * readers must check those. JalnoRoMainSystemInfo is a partial class whose setters,
 * SetInformation, SetSystemNetwork and SetSystemStatus, keep its lists and Status consistent.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models
{
    /// <summary>
    /// 工程
    /// </summary>
    public class JalnoRoProject
    {
        /// <summary>
        /// Kept as a string to match the text key of TB_MAGER_PROJECT.
        /// </summary>
        public string Id { get; set; }
        public string ProjectName { get; set; }
        public string TemplateName { get; set; }
        public string TemplateId { get; set; }
        public int ModuleType { get; set; }
        public string DeviceIp { get; set; }
        public string ScreenJson { get; set; }
        public string PreviewData { get; set; }
    }

    /// <summary>
    /// 模板
    /// </summary>
    public class JalnoRoTemplate
    {
        /// <summary>
        /// Kept as a string to match the text key of TB_DISPLAY_TEMPLATE.
        /// </summary>
        public string Id { get; set; }
        public int ModuleType { get; set; }
        public string TemplateName { get; set; }
        public string ScreenJson { get; set; }
        public string PreviewData { get; set; }
    }

    /// <summary>
    /// 屏幕配置文件内容(工程/模板的ScreenJson)
    /// </summary>
    public class JalnoRoJsonModel
    {
        /// <summary>
        /// The initializer means a JSON document that omits Metadata still yields an object. An
        /// explicit null in the JSON replaces it with null.
        /// </summary>
        public MetaDataInfo Metadata { get; set; } = new MetaDataInfo();
        public CzScreenLayoutConfig TileConfig { get; set; }
        public CzWarningConfig WarningConfig { get; set; }
        public CzCloudConfig CloudConfig { get; set; }
        /// <summary>
        /// Non-null by default for the same reason as Metadata, so NetworkConfig needs no check
        /// unless the JSON sets it to null.
        /// </summary>
        public CzNetworkConfig NetworkConfig { get; set; } = new CzNetworkConfig();
        public CzCellularInfo GsmInfo { get; set; }
        public CzNpsConfig NpsConfig { get; set; }
        public CzGpsConfig GpsConfig { get; set; }
        public JalnoRoFanConfig FanConfig { get; set; }
        public CzEmailSetting MailConfig { get; set; }
        public CzChromaticConfig ChromaticConfig { get; set; }
        public CzBrightConfig BrightConfig { get; set; }
        /// <summary>
        /// An int, so it is 0 rather than null when unset.
        /// </summary>
        public int MaxBrightLevel { get; set; }
        public CzPowerConfig PowerConfig { get; set; } = new CzPowerConfig();
        public CzDisplayConfig DisplayConfig { get; set; }
        /// <summary>
        /// 连接的屏幕地址
        /// </summary>
        public string ConnectIp { get; set; }
        /// <summary>
        /// Also 0 when unset; nothing here checks it against ConnectIp.
        /// </summary>
        public int ConnectPort { get; set; }
        /// <summary>
        /// 来源模板
        /// </summary>
        public string TemplateId { get; set; }
        public string TemplateName { get; set; }

        /// <summary>
        /// 设置编辑器元数据
        /// </summary>
        public void SetMetaData(MetaDataInfo metaData)
        {
            // Accepts null, which replaces the default instance.
            this.Metadata = metaData;
        }
    }

    /// <summary>
    /// 程序配置 prjConfig.json
    /// </summary>
    public class CzProjectConfig
    {
        /// <summary>
        /// 远程协助主服务地址
        /// </summary>
        public string RemoteAstBaseUrl { get; set; }
        /// <summary>
        /// 远程协助备份服务地址
        /// </summary>
        public string RemoteAstBackupUrl { get; set; }
        /// <summary>
        /// 云管理服务地址
        /// </summary>
        public string CloudMsBaseUrl { get; set; }
        /// <summary>
        /// 自动升级服务地址
        /// </summary>
        public string AutoUpgradeUrl { get; set; }
        /// <summary>
        /// 可选帧率
        /// </summary>
        public int[] FpsOptions { get; set; }
        /// <summary>
        /// 图纸
        /// </summary>
        public List<CzPaperInfo> PaperList { get; set; } = new List<CzPaperInfo>();
    }

    /// <summary>
    /// 图纸
    /// </summary>
    public class CzPaperInfo
    {
        /// <summary>
        /// Holds names and paths only; nothing here checks or resolves them.
        /// </summary>
        public string Name { get; set; }
        public string FilePath { get; set; }
        public string PdfFile { get; set; }
        /// <summary>
        /// 安装说明图片目录
        /// </summary>
        public string Instructions { get; set; }
    }

    /// <summary>
    /// 用户配置 userConfig.json
    /// </summary>
    public class JalnoRoUserConfig
    {
        public string UsedIp { get; set; }
        public string UsedAccount { get; set; }
        public string LastReadIp { get; set; }
        /// <summary>
        /// 忽略升级的日期 yyyy-MM-dd
        /// </summary>
        public string UpdateIgnore { get; set; }
    }

    /// <summary>
    /// 主控系统信息
    /// </summary>
    public partial class JalnoRoMainSystemInfo
    {
        /// <summary>
        /// 系统信息
        /// </summary>
        public GetSystemInfoResponseData SystemInfo { get; set; }
        /// <summary>
        /// 系统基础信息
        /// </summary>
        public GetSystemBaseInfoResponseData BaseInfo { get; set; }
        /// <summary>
        /// 系统状态
        /// </summary>
        public GetSystemStatusReponseData SystemStatus { get; set; }
        /// <summary>
        /// 网络信息
        /// </summary>
        public CzNetworkIndex Network { get; set; }
        /// <summary>
        /// 发送卡状态
        /// </summary>
        public EErrorStatus Status { get; set; }
        /// <summary>
        /// 发送卡故障
        /// </summary>
        public List<CzAbnormalItemDto> ErrorList { get; set; } = new List<CzAbnormalItemDto>();
        /// <summary>
        /// 发送卡预警
        /// </summary>
        public List<CzAbnormalItemDto> WarnList { get; set; } = new List<CzAbnormalItemDto>();
    }
}
