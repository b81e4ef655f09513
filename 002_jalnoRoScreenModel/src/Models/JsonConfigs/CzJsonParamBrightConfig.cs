using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 汇聚器亮度配置
    /// </summary>
    public class CzBrightConfig
    {
        /// <summary>
        /// 亮度配置模式
        /// </summary>
        [JsonProperty("briMode")]
        public int BrightMode { get; set; }

        /// <summary>
        /// 亮度总等级
        /// </summary>
        [JsonProperty("maxBriLevel")]
        public int MaxBrightLevel { get; set; }

        /// <summary>
        /// 屏体亮度调节
        /// </summary>
        [JsonProperty("bri")]
        public int Brightness { get; set; }

        /// <summary>
        /// 定时亮度表
        /// </summary>
        [JsonProperty("schTab")]
        public List<CzBrightScheduleItem> BrightSchedules { get; set; }

        /// <summary>
        /// AD采集的亮度
        /// </summary>
        [JsonProperty("ADTab")]
        public List<CzBrightADItem> BrightADTables { get; set; }

        /// <summary>
        /// 亮度范围控制表, 15<=briLimit<=255
        /// </summary>
        [JsonProperty("briLimit")]
        public CzBrightLimit BrightLimit { get; set; }

        /// <summary>
        /// 色温调节
        /// </summary>
        [JsonProperty("colorTemp")]
        public CzColorTemp ColorTemperature { get; set; }

        /// <summary>
        /// Creates every list and nested object so a new config serializes with empty arrays and
        /// zero-valued objects instead of nulls. With Newtonsoft's default creation handling,
        /// deserialization fills these same instances and appends array items to the empty lists,
        /// so the result matches the JSON. A JSON null still replaces them.
        /// </summary>
        public CzBrightConfig()
        {
            BrightSchedules = new List<CzBrightScheduleItem>();
            BrightADTables = new List<CzBrightADItem>();
            // Red, Green and Blue all start at 0.
            ColorTemperature = new CzColorTemp();
            // Both bounds start at 0 until the caller sets them.
            BrightLimit = new CzBrightLimit();
        }
    }

    /// <summary>
    /// 定时调节屏体亮度表
    /// </summary>
    public class CzBrightScheduleItem
    {
        /// <summary>
        /// 序号[1,30]
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// 启用状态，0关闭、1启用
        /// </summary>
        [JsonProperty("status")]
        public byte Enable { get; set; }

        /// <summary>
        /// 屏幕亮度百分比 [0%,100%]
        /// </summary>
        [JsonProperty("bri")]
        public int Brightness { get; set; }

        /// <summary>
        /// 屏幕亮度模式（0自动模式, 1固定模式, 2定时模式)
        /// </summary>
        [JsonProperty("briMode")]
        public int BrightMode { get; set; }

        /// <summary>
        /// 亮度调节的开始时间，格式HHMM(小时分钟)
        /// </summary>
        [JsonProperty("startTime")]
        public string StartTime { get; set; }

        /// <summary>
        /// 亮度调节的结束时间，格式HHMM(小时分钟)
        /// </summary>
        [JsonProperty("finishTime")]
        public string FinishTime { get; set; }
    }
    /// <summary>
    /// 亮度调节采集的AD值
    /// </summary>
    public class CzBrightADItem
    {
        /// <summary>
        /// 环境亮度AD值的下限值
        /// </summary>
        [JsonProperty("lowerAD")]
        public int MinAdValue { get; set; }

        /// <summary>
        /// 环境亮度AD值的上限值
        /// </summary>
        [JsonProperty("upperAD")]
        public int MaxAdValue { get; set; }

        /// <summary>
        /// 屏幕亮度百分比 [0%,100%]
        /// </summary>
        [JsonProperty("bri")]
        public int Brightness { get; set; }
    }
    /// <summary>
    /// 亮度范围控制表
    /// </summary>
    public class CzBrightLimit
    {
        /// <summary>
        /// 最小亮度值
        /// </summary>
        [JsonProperty("minBri")]
        public int MinBrightLimit { get; set; }

        /// <summary>
        /// 最大亮度值
        /// </summary>
        [JsonProperty("maxBri")]
        public int MaxBrightLimit { get; set; }
    }
    /// <summary>
    /// 色温调节
    /// </summary>
    public class CzColorTemp
    {
        /// <summary>
        /// 红色分量 0-255
        /// </summary>
        [JsonProperty("R")]
        public int Red { get; set; }

        /// <summary>
        /// 绿色分量 0-255
        /// </summary>
        [JsonProperty("G")]
        public int Green { get; set; }

        /// <summary>
        /// 蓝色分量 0-255
        /// </summary>
        [JsonProperty("B")]
        public int Blue { get; set; }
    }

    /// <summary>
    /// 系统亮度调节信息配置
    /// </summary>
    public class CzSystemBrightInfo
    {
        /// <summary>
        /// 汇聚器亮度调节等级
        /// </summary>        
        [JsonProperty("bri")]
        public int Brightness { get; set; }

        /// <summary>
        /// 亮度配置模式
        /// </summary>
        [JsonProperty("briMode")]
        public int BrightMode { get; set; }

        /// <summary>
        /// 亮度总等级
        /// </summary>
        [JsonProperty("maxBriLevel")]
        public int BrightLevel { get; set; }
    }
}
