/*
 * JSON model of the screen layout. It covers the display and DVI rectangles, frame rate, screen
 * type, every LDU with its ports, the components on each port and the modules inside each
 * component, plus editor metadata. Newtonsoft.Json maps it by property names, and the lduSetting
 * key is pinned by an attribute. Collections and nested objects are created by initializers, so
 * JSON that leaves them out still yields empty ones. CzPortLineInfo and MetaDataInfo deep-copy
 * themselves through a JSON round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 屏幕布局(readLayoutSetting)
    /// </summary>
    public partial class CzScreenLayoutInfo
    {
        /// <summary>
        /// 布局
        /// </summary>
        public CzScreenLayoutConfig Layout { get; set; }

        /// <summary>
        /// 写入布局的软件版本(发送时写在 Layout.MagerVersion)
        /// </summary>
        public string MagerVersion { get => magerVersion ?? Layout?.MagerVersion; set => magerVersion = value; }
        /// <summary>
        /// Backing field for MagerVersion. Null means fall back to Layout.MagerVersion, so setting
        /// null brings the fallback back, and a set never writes into Layout. Example: field null
        /// and Layout.MagerVersion "A" gives "A"; field "B" gives "B" whatever Layout holds; field
        /// and Layout both null gives null.
        /// </summary>
        private string magerVersion;
    }

    /// <summary>
    /// 旧格式的屏幕布局(无lduSetting)
    /// </summary>
    public class CzScreenOldLayoutInfo
    {
        /// <summary>
        /// Holds only Layout. When an LDU's JSON has no lduSetting key, that LDU keeps the
        /// initializer's CzLduSetting, with IsBackup and IsMaster at 0.
        /// </summary>
        public CzScreenLayoutConfig Layout { get; set; }
    }

    /// <summary>
    /// 屏幕布局配置
    /// </summary>
    public class CzScreenLayoutConfig
    {
        /// <summary>
        /// DVI区域
        /// </summary>
        public CzRectInfo DviRect { get; set; } = new CzRectInfo();

        /// <summary>
        /// 屏幕区域
        /// </summary>
        public CzScreenRectInfo Screen { get; set; } = new CzScreenRectInfo();

        /// <summary>
        /// 帧率
        /// </summary>
        public int Fps { get; set; }

        /// <summary>
        /// 屏幕类型(EMagerModelType)
        /// </summary>
        public int ScreenType { get; set; }

        /// <summary>
        /// 所有LDU
        /// </summary>
        public List<CzLduInfo> ScreenLdus { get; set; } = new List<CzLduInfo>();

        /// <summary>
        /// 编辑器元数据
        /// </summary>
        public MetaDataInfo Metadata { get; set; } = new MetaDataInfo();

        /// <summary>
        /// 写入布局的软件版本
        /// </summary>
        public string MagerVersion { get; set; }
    }

    /// <summary>
    /// 矩形区域
    /// </summary>
    public class CzRectInfo
    {
        /// <summary>
        /// Pixel rectangle given as top-left position and size. Nothing enforces a non-negative
        /// width or height.
        /// </summary>
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// 屏幕区域
    /// </summary>
    public class CzScreenRectInfo
    {
        /// <summary>
        /// Same four values as CzRectInfo but under Screen-prefixed names, so the JSON keys differ
        /// and the two types cannot stand in for each other in serialized form.
        /// </summary>
        public int ScreenX { get; set; }
        public int ScreenY { get; set; }
        public int ScreenWidth { get; set; }
        public int ScreenHeight { get; set; }
    }

    /// <summary>
    /// LDU布局
    /// </summary>
    public class CzLduInfo
    {
        /// <summary>
        /// An LDU is identified by its MAC string, with its rectangle as four ints. The MAC is not
        /// format-checked here.
        /// </summary>
        public string LduMac { get; set; }
        public int LduX { get; set; }
        public int LduY { get; set; }
        public int LduWidth { get; set; }
        public int LduHeight { get; set; }

        /// <summary>
        /// LDU主备设置
        /// </summary>
        [JsonProperty("lduSetting")]
        public CzLduSetting LduSetting { get; set; } = new CzLduSetting();

        public List<CzPortLineInfo> LduPorts { get; set; } = new List<CzPortLineInfo>();
    }

    /// <summary>
    /// LDU主备设置
    /// </summary>
    public class CzLduSetting
    {
        /// <summary>
        /// Master and backup flags are ints, unlike LduNetwork.IsMain, which is a bool.
        /// </summary>
        public int IsBackup { get; set; }
        public int IsMaster { get; set; }
    }

    /// <summary>
    /// 端口(网线)布局
    /// </summary>
    public class CzPortLineInfo : ICloneable
    {
        public int PortNo { get; set; }
        public int PortX { get; set; }
        public int PortY { get; set; }
        public int PortWidth { get; set; }
        public int PortHeight { get; set; }
        public int TileHeight { get; set; }
        public int Rotation { get; set; }
        /// <summary>
        /// BackupInfo and ComponentList start non-null, so a new port can be filled in place. Clone
        /// gives both back as fresh instances.
        /// </summary>
        public CzPortBackup BackupInfo { get; set; } = new CzPortBackup();
        public List<CzComponentInfo> ComponentList { get; set; } = new List<CzComponentInfo>();

        public object Clone()
        {
            // Deep copy by serializing to JSON and reading it back. Every public get/set property
            // becomes a new object, including BackupInfo and each component's module list, so
            // edits to the clone never reach the original. Each call costs a full serialize and
            // parse, and anything Newtonsoft would not write is not copied.
            return JsonConvert.DeserializeObject<CzPortLineInfo>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// 端口备份
    /// </summary>
    public class CzPortBackup
    {
        public int IsBackup { get; set; }
        public int PortNo { get; set; }
        public string BackupMac { get; set; }
    }

    /// <summary>
    /// 端口上的组件(Hub/风扇)
    /// </summary>
    public class CzComponentInfo
    {
        /// <summary>
        /// CmpType is a free string with no fixed set of values in this class. A component is
        /// placed by PosX/PosY and sized by its hub, port-hub and module sizes and counts.
        /// </summary>
        public string CmpType { get; set; }
        public int CmpAddr { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int HubWidth { get; set; }
        public int HubHeight { get; set; }
        public int PortHubWidth { get; set; }
        public int PortHubHeight { get; set; }
        public int PortHubXCount { get; set; }
        public int PortHubYCount { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int ModuleXCount { get; set; }
        public int ModuleYCount { get; set; }
        public int ModDirection { get; set; }
        public int ModuleAlign { get; set; }
        public string Coodinate { get; set; }
        public List<CzModuleConfigInfo> ModuleList { get; set; } = new List<CzModuleConfigInfo>();
    }

    /// <summary>
    /// 组件内的模组
    /// </summary>
    public class CzModuleConfigInfo
    {
        /// <summary>
        /// InUsed is an int flag. ModuleId and PortHubId are not checked for uniqueness here.
        /// </summary>
        public int ModuleId { get; set; }
        public int PortHubId { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int InUsed { get; set; }
        public string Coodinate { get; set; }
    }

    /// <summary>
    /// 编辑器元数据
    /// </summary>
    public class MetaDataInfo : ICloneable
    {
        /// <summary>
        /// 编辑器版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// DVI设置
        /// </summary>
        public MagerProDviSetting DviSetting { get; set; }

        /// <summary>
        /// 拆分屏，Key:屏幕编号
        /// </summary>
        public Dictionary<int, ScreenLayoutInfo> ScreenList { get; set; } = new Dictionary<int, ScreenLayoutInfo>();

        public object Clone()
        {
            // Same JSON round-trip deep copy. The int dictionary keys are written as strings and
            // parsed back to int.
            return JsonConvert.DeserializeObject<MetaDataInfo>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// 拆分屏的编辑数据
    /// </summary>
    public class ScreenLayoutInfo
    {
        /// <summary>
        /// Typed object, so under default Newtonsoft settings a complex value comes back from
        /// deserialization, or from MetaDataInfo.Clone, as a JSON token such as JObject and not as
        /// the type first assigned.
        /// </summary>
        public object Data { get; set; }
    }

    /// <summary>
    /// DVI设置
    /// </summary>
    public partial class MagerProDviSetting
    {
        /// <summary>
        /// 显示模式 0:拼接 1:复制
        /// </summary>
        public int DisplayMode { get; set; }
        /// <summary>
        /// No initializer, so DviSettings is null on a new instance.
        /// </summary>
        public List<CzDviSetting> DviSettings { get; set; }
    }

    /// <summary>
    /// 单个DVI
    /// </summary>
    public class CzDviSetting
    {
        /// <summary>
        /// Each DVI carries its own size and Fps. LDUNetworks has no initializer and stays null
        /// until set.
        /// </summary>
        public int DviId { get; set; }
        public string Name { get; set; }
        public int RowNo { get; set; }
        public int ColNo { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Fps { get; set; }
        public List<LduNetwork> LDUNetworks { get; set; }
    }

    /// <summary>
    /// LDU网络
    /// </summary>
    public class LduNetwork
    {
        /// <summary>
        /// IsMain is a bool here while CzLduSetting uses int flags, so the two serialize
        /// differently: true/false against 1/0.
        /// </summary>
        public int LduId { get; set; }
        public string Name { get; set; }
        public string Mac { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public int PortCount { get; set; }
        public bool IsMain { get; set; }
    }
}
