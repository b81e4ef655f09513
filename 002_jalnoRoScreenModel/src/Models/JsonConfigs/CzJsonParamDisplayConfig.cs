using Newtonsoft.Json;
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 汇聚器显示参数配置
    /// </summary>
    public class CzDisplayConfig
    {
        /// <summary>
        /// 端口亮度使能开关
        /// </summary>
        [JsonProperty("portBright")]
        public List<CzPortLcInfo> PortBright { get; set; }

        /// <summary>
        /// 接口调节开关
        /// </summary>
        [JsonProperty("adjust")]
        public List<CzPortAdjustment> PortAdjustment { get; set; }

        /// <summary>
        /// gamma:端口对应使用哪个gamma
        /// </summary>
        [JsonProperty("gamma")]
        public List<CzPortGamma> PortGamma { get; set; }
    }
    /// <summary>
    /// 端口亮度开关
    /// </summary>
    public class CzPortLcInfo
    {
        /// <summary>
        /// 接口序号，从0开始
        /// </summary>
        [JsonProperty("index")]
        public int PortIdx { get; set; }

        /// <summary>
        /// 光敏传感器的数组
        /// </summary>
        [JsonProperty("lightSensor")]
        public List<CzLightSenorInfo> LcInfo { get; set; }
    }
    /// <summary>
    /// 端口光敏传感器开关INDEX
    /// </summary>
    public class CzLightSenorInfo
    {
        /// <summary>
        /// 光敏传感器的索引
        /// </summary>
        [JsonProperty("index")]
        public int LcIdx { get; set; }
    }
    /// <summary>
    /// 端口接口调节
    /// </summary>
    public class CzPortAdjustment
    {
        /// <summary>
        /// 接口序号，从0开始
        /// </summary>
        [JsonProperty("index")]
        public int PortIdx { get; set; }

        /// <summary>
        /// 0-关闭，1-打开调节
        /// </summary>
        [JsonProperty("enable")]
        public byte Enable { get; set; }
    }
    /// <summary>
    /// 端口Gamma调节
    /// </summary>
    public class CzPortGamma
    {
        /// <summary>
        /// 接口序号，从0开始
        /// </summary>
        [JsonProperty("index")]
        public int PortIdx { get; set; }

        /// <summary>
        /// 使用第几号gamma表（16选1）
        /// </summary>
        [JsonProperty("gammaIndex")]
        public int GammaIdx { get; set; }
    }
}
