/*
 * Defines the request bodies sent to a device API and the fixed-layout structs of a binary project
 * file. Each param class is plain data: a caller fills it and serializes it with Newtonsoft.Json,
 * and each JsonProperty attribute sets the JSON key in place of the C# name. Lists that default to
 * null serialize as JSON null unless the serializer ignores nulls, while the search params create
 * empty lists so they go out as []. The structs have no StructLayout attribute, so C# lays them
 * out sequentially, and each ByValArray field is stored inline as exactly SizeConst elements.
 */
using jalnoRo.DbModel;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// Sends one file, identified by path and MD5 text, to the tiles in TileList. The hub and fan
    /// upgrade params below have the same shape with different list keys.
    /// </summary>
    public class JalnoRoTileUpgradeParam
    {
        [JsonProperty("path")]
        public string FilePath { get; set; } = null;
        [JsonProperty("md5")]
        public string MD5Code { get; set; } = null;
        [JsonProperty("moduleList")]
        public List<CzTilePos> TileList { get; set; } = null;
    }

    public class JalnoRoHubUpgradeParam
    {
        [JsonProperty("path")]
        public string FilePath { get; set; } = null;
        [JsonProperty("md5")]
        public string MD5Code { get; set; } = null;
        [JsonProperty("hubList")]
        public List<CzHubPos> HubList { get; set; } = null;
    }

    public class JalnoRoFanUpgradeParam
    {
        [JsonProperty("path")]
        public string FilePath { get; set; } = null;
        [JsonProperty("md5")]
        public string MD5Code { get; set; } = null;
        [JsonProperty("fanList")]
        public List<CzFanPos> FanList { get; set; } = null;
    }

    /// <summary>
    /// Describes a copy from one source tile to a list of destination tiles. FileType is sent as a
    /// bare integer; this class puts no limits on its value.
    /// </summary>
    public class JalnoRoTileCloneParam
    {
        [JsonProperty("type")]
        public int FileType { get; set; }
        [JsonProperty("srcModule")]
        public CzTilePos SourceTile { get; set; } = null;
        [JsonProperty("destModuleList")]
        public List<CzTilePos> DestinateTiles { get; set; } = null;
    }

    public class JalnoRoTileResetParam
    {
        [JsonProperty("moduleList")]
        public List<CzTilePos> TileList { get; set; } = null;
    }

    /// <summary>
    /// The progress query sends its id under "taskId", while the mapping-plan progress query below
    /// sends the same kind of value under "id". Keep the two keys distinct when editing either
    /// class.
    /// </summary>
    public class JalnoRoGetProgressParam
    {
        [JsonProperty("taskId")]
        public long TaskId { get; set; } = 0;
    }

    public class JalnoRoGetMappingPlanProgressParam
    {
        [JsonProperty("id")]
        public long TaskId { get; set; } = 0;
    }

    public class JalnoRoCreateMappingPlanProgressParam
    {
        [JsonProperty("port")]
        public List<JalnoRoMappingPortParam> Ports { get; set; } = null;
    }

    /// <summary>
    /// Only the port number is serialized, under the key "id", so each element of Ports becomes an
    /// object like {"id":2}.
    /// </summary>
    public class JalnoRoMappingPortParam
    {
        [JsonProperty("id")]
        public int PortNo { get; set; } = 0;
    }

    public class JalnoRoGetSystemDiagnosisParam
    {
        [JsonProperty("id")]
        public long ReportId { get; set; } = 0;
    }

    public class JalnoRoHubCloneParam
    {
        [JsonProperty("type")]
        public int FileType { get; set; }
        [JsonProperty("srcHub")]
        public CzHubPos SourceHub { get; set; } = null;
        [JsonProperty("destHubList")]
        public List<CzHubPos> DestinateHubs { get; set; } = null;
    }

    public class JalnoRoFanCloneParam
    {
        [JsonProperty("type")]
        public int FileType { get; set; }
        [JsonProperty("srcFan")]
        public CzFanPos SourceFan { get; set; } = null;
        [JsonProperty("destFanList")]
        public List<CzFanPos> DestinateFans { get; set; } = null;
    }

    public class JalnoRoSystemUpgradeParam
    {
        [JsonProperty("filePath")]public string FilePath { get; set; } = null;
    }

    public class JalnoRoOledUpgradeParam
    {
        [JsonProperty("filePath")]
        public string FilePath { get; set; } = null;
        [JsonProperty("md5")]
        public string MD5Code { get; set; } = null;
    }

    public class JalnoRoSetOledPwdParam
    {
        [JsonProperty("password")]
        public string Password { get; set; } = null;
    }

    public class JalnoRoSetSystemInfoParam
    {
        [JsonProperty("signName")]
        public string SignName { get; set; } = null;
    }

    /// <summary>
    /// The property FtpEnable is written under the key "sftpMode", so the C# name and the wire name
    /// differ.
    /// </summary>
    public class JalnoRoSetFtpSettingParam
    {
        [JsonProperty("sftpMode")]
        public int FtpEnable { get; set; } = 0;
    }

    /// <summary>
    /// ISOTime is a string that is written as given, with no date parsing or formatting here, and
    /// NtpServer stays null unless set. Mode is a non-nullable int, so it is always written, as 0
    /// when left unset.
    /// </summary>
    public class JalnoRoSetTimeParam
    {
        [JsonProperty("mode")]
        public int Mode { get; set; }
        [JsonProperty("dt")]
        public string ISOTime { get; set; } = null;
        [JsonProperty("ntpServer")]
        public string NtpServer { get; set; } = null;
    }

    public class JalnoRoSetPowerScheduleParam
    {
        [JsonProperty("powerScheduleList")]
        public List<CzSchedulePowerRule> Schedules { get; set; } = null;
    }

    /// <summary>
    /// SearchText starts as an empty list, but DateRange is never created. An unset range therefore
    /// serializes as "dt":null rather than as an object.
    /// </summary>
    public class JalnoRoDiagnosisSearchParam
    {
        [JsonProperty("dt")]
        public JalnoRoStatusSearchTime DateRange { get; set; }
        [JsonProperty("text")]
        public List<JalnoRoStatusSearchText> SearchText { get; set; } = new List<JalnoRoStatusSearchText>();
    }

    /// <summary>
    /// The constructor creates empty filter lists but leaves DateRange null, unlike
    /// JalnoRoStatusSearchParam. When Newtonsoft deserializes into this type with default settings,
    /// it reuses the lists created here and appends the incoming items to them.
    /// </summary>
    public class JalnoRoControlEventSearchParam
    {
        [JsonProperty("dt")]
        public JalnoRoStatusSearchTime DateRange { get; set; }
        [JsonProperty("level")]
        public List<JalnoRoStatusSearchItem> Level { get; set; }
        [JsonProperty("event")]
        public List<JalnoRoStatusSearchItem> Event { get; set; }
        [JsonProperty("text")]
        public List<JalnoRoStatusSearchText> SearchText { get; set; }

        public JalnoRoControlEventSearchParam()
        {
            Level = new List<JalnoRoStatusSearchItem>();
            Event = new List<JalnoRoStatusSearchItem>();
            SearchText = new List<JalnoRoStatusSearchText>();
        }
    }

    public class JalnoRoStatusSearchParam
    {
        [JsonProperty("dt")]
        public JalnoRoStatusSearchTime DateRange { get; set; }
        [JsonProperty("level")]
        public List<JalnoRoStatusSearchItem> Level { get; set; }
        [JsonProperty("componentType")]
        public List<JalnoRoStatusSearchItem> Component { get; set; }
        [JsonProperty("event")]
        public List<JalnoRoStatusSearchItem> Event { get; set; }
        [JsonProperty("status")]
        public List<JalnoRoStatusSearchItem> Status { get; set; }
        [JsonProperty("text")]
        public List<JalnoRoStatusSearchText> SearchText { get; set; }

        /// <summary>
        /// Every member is created here, including DateRange, so a fresh instance serializes a "dt"
        /// object whose startDt and endDt are null. Every list is written as [].
        /// </summary>
        public JalnoRoStatusSearchParam()
        {
            DateRange = new JalnoRoStatusSearchTime();
            Level = new List<JalnoRoStatusSearchItem>();
            Component = new List<JalnoRoStatusSearchItem>();
            Event = new List<JalnoRoStatusSearchItem>();
            Status = new List<JalnoRoStatusSearchItem>();
            SearchText = new List<JalnoRoStatusSearchText>();
        }
    }

    public class JalnoRoStatusSearchTime
    {
        [JsonProperty("startDt")]public string StartTime { get; set; } = null;
        [JsonProperty("endDt")]public string EndTime { get; set; } = null;
    }

    public class JalnoRoStatusSearchItem
    {
        [JsonProperty("type")]
        public string ItemValue { get; set; } = null;
    }

    /// <summary>
    /// The value is written under the JSON key "string", so each element becomes an object like
    /// {"string":"..."}.
    /// </summary>
    public class JalnoRoStatusSearchText
    {
        [JsonProperty("string")]
        public string ItemValue { get; set; } = null;
    }

    public class JalnoRoMapingPlanParam
    {
        [JsonProperty("port")]
        public List<JalnoRoPortMappingPlan> Ports { get; set; } = null;
    }

    public class JalnoRoSetOriginalChromaticityParam
    {
        [JsonProperty("moduleList")]
        public List<CzModuleOriginalChromeParam> ModuleList { get; set; }
    }

    /// <summary>
    /// Adds the single "saveOriginalToModule" key to whatever the base class serializes. It is a
    /// byte, so it is written as a number from 0 to 255.
    /// </summary>
    public class CzModuleOriginalChromeParam : CzModuleOriginalChrome
    {
        [JsonProperty("saveOriginalToModule")]
        public byte SaveValueToModule { get; set; }
    }

    public class JalnoRoSetTargetChromaticityParam
    {
        [JsonProperty("moduleList")]
        public List<CzModuleTargetChromeParam> ModuleList { get; set; } = null;
    }

    /// <summary>
    /// Like the class above, but the added key is "saveTargetToModule", and it starts at 0 when not
    /// set.
    /// </summary>
    public class CzModuleTargetChromeParam : CzModuleTargetChrome
    {
        [JsonProperty("saveTargetToModule")]
        public byte SaveValueToModule { get; set; } = (byte)0;
    }

    public class JalnoRoGetHubStatusParam
    {
        [JsonProperty("hubList")]
        public List<CzHubPos> Hubs { get; set; } = null;

        /// <summary>
        /// The hub, fan and module status params share this same default type value, so it is sent
        /// unless a caller assigns another.
        /// </summary>
        [JsonProperty("type")]
        public int FileType { get; set; } = 1048704;
    }

    public class JalnoRoGetFanStatusParam
    {
        [JsonProperty("fanList")]
        public List<CzFanPos> Fans { get; set; } = null;

        [JsonProperty("type")]
        public int FileType { get; set; } = 1048704;
    }

    public class JalnoRoGetModuleStatusParam
    {
        [JsonProperty("moduleList")]
        public List<CzTilePos> Modules { get; set; } = null;

        [JsonProperty("type")]
        public int FileType { get; set; } = 1048704;
    }

    public class CzDisplayModeParam
    {
        [JsonProperty("displayMode")]
        public int DisplayMode { get; set; } = 0;
    }

    #region ==============屏幕控制定时=================
    /// <summary>
    /// 定时结构体
    /// </summary>
    public struct CzBrightScheduleStruct
    {
        /// <summary>
        /// Packs one schedule entry into single bytes, with the on and off times each split into an
        /// hour byte and a minute byte. Seven bytes plus the 8-byte Rev array give 15 bytes with no
        /// padding, since every field is byte-aligned.
        /// </summary>
        public byte NO;
        public byte Enabled;
        public byte bon_hour;
        public byte bon_min;
        public byte boff_hour;
        public byte boff_min;
        public byte Value;   //亮度 0~255
        /// <summary>
        /// Rev must be allocated with exactly 8 elements before marshaling, because a length
        /// different from SizeConst makes marshaling fail.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Rev;
    }
    #endregion

    #region ==========屏幕参数、测试图结构==============
    /// <summary>
    /// Laid out sequentially, this header takes 32 bytes. The eight UInt16 fields fill offsets
    /// 0–15, DataSize takes 16–19, CPUType and FPGAType take 20 and 21, BoardTypeMain takes 22–23,
    /// and Rev takes 24–31.
    /// </summary>
    public struct CzCpkFileHead
    {
        public UInt16 ID;
        public UInt16 HeadSize;
        public UInt16 Version;
        public UInt16 FileType;
        public UInt16 Crcsum;//整条数据校验和
        public UInt16 CreateDate;
        public UInt16 CreateTime;
        public UInt16 Rev1;
        public UInt32 DataSize;
        public Byte CPUType;//发送卡主类型 0xFF代表InControl
        public Byte FPGAType;
        public UInt16 BoardTypeMain;//低字节 后面见定义 [FPGA,CPUType]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] Rev;
    };

    public struct CzProjectStruct
    {
        /// <summary>
        /// The embedded 32-byte header is the first member, so the project layout begins with it.
        /// Because it is private, code that builds the struct directly cannot set it, and it stays
        /// all zero unless it is filled by marshaling from bytes.
        /// </summary>
        private CzCpkFileHead FH;
        public UInt32 nType;//0x1 101R ,0x2 102P (老协议)
        public Int32 nWidth;//分辨率
        public Int32 nHeight;
        public Int32 nX;//帧位置
        public Int32 nY;
        public Byte nMaxBrightness;//兼容旧软件百分比，切换图片时读取
        public Byte nMinBrightness;
        public Byte nGammaIndex;
        public Byte nTempIndex;
        public Byte nSignalInPos;
        public Byte nSignalDir;
        public UInt16 nTotalTiles;       //中间无冗余/无黑边 的单元板总数 [切换图片时读取]
        /// <summary>
        /// The three colour arrays each need exactly 6 elements allocated before the struct is
        /// marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] nTempR;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] nTempG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] nTempB;
        public byte nBrightPrecent;
        public Byte nRotate;
        public Byte nIsBackUp;//0：无备份   AA55:有备份模块
        /// <summary>
        /// The type is signed, so values range from -128 to 127.
        /// </summary>
        public SByte nBlackLevel; //级联数据，同InControl发送定义
        public UInt16 TileW;//分辨率
        public UInt16 TileH;//分辨率
        public UInt16 modW;//分辨率
        public UInt16 modH;//分辨率
        public Byte modNX;
        public Byte modNY;
        /// <summary>
        /// Stored inline as 8 schedule entries of 15 bytes each, 120 bytes in all. Every element's
        /// own Rev array must also be allocated with 8 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public CzBrightScheduleStruct[] BrightShedule;    //亮度定时数组
        public UInt16 CustomBright100;  //自定义屏幕亮度模式 下面100%最大亮度值
        public UInt16 CustomBright50;   //自定义屏幕亮度模式 下面50%最大亮度值
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public Byte[] CustomUnits; //三种模式 网口Bitmap:IP 24字节 ;RRU:前12字节有效
        public UInt16 Uni;                          //后台上报的Uni值，是相对于InControl的起始位置0~15
        public UInt16 Channel;                      //和InControl的Channel号一致 范围：511 ~ 4096
        public UInt32 BackupLDUIP;                  //两路备份是 只有InControl的IP
        public Byte BackupLDUPort;                  //两路备份是 只有Channel号
        public Byte HasBackup;                      //如果是两路备份是 不为0=存在关联的LDU
        public Byte combiExist; //我们的项目文件全都保存在CardA中，在InControl中该为logic 或者非0x00 即为联动模式，CardB直接复制CardA
        public Byte combiType;  //本项目文件可以组建成几种形状 1-4
        public UInt16 combiUni; //起始绝对Uni值
        public UInt16 combiChannel;
        public UInt16 combiX;   //显示区域在大屏的位置
        public UInt16 combiY;
        public UInt16 combiW;   //显示区域的宽度
        public UInt16 combiH;   //显示区域的高度 
        public Byte SpotLightBri; //播放聚光灯
        public Byte combiShowMode;      //显示模式 100x100或者自动铺满
        public Byte chromaticityIndex;  //当前使用的色温矩阵索引
        public Byte nRev1;
        public UInt16 offsetXSect;      // 当前屏幕的横坐标        
        public UInt16 offsetYSect;      // 当前屏幕的纵坐标
        public UInt32 hubNum;
        public byte useHubCfgFlag;      //1使用hub配置节点信息
        /// <summary>
        /// This trailing array also has to be created with exactly 27 bytes, or marshaling of the
        /// whole struct fails.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
        public byte[] nRev2;
    };

    /// <summary>
    /// Takes 16 bytes with no padding: four UInt16 fields occupy 0–7, the four bytes occupy 8–11,
    /// and Rev occupies 12–15.
    /// </summary>
    public struct CzTileDataStruct
    {
        public UInt16 nX;//帧位置
        public UInt16 nY;
        public UInt16 nStartBri;
        public UInt16 nBriStep;
        /// <summary>
        /// Following the existing bit layout, the mask is read as value &gt;&gt; 5 and the gamma as
        /// value &amp; 0x1F. For example, mask 2 with gamma 5 packs to (2 &lt;&lt; 5) | 5 = 0x45.
        /// </summary>
        public Byte GammaAndMask;    //自动设置Gamma [MaskSel(3bit) | GammaSel(5bit)]
        public Byte ColorR;//染色系数
        public Byte ColorG;
        public Byte ColorB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Rev;
    };
    #endregion
}
