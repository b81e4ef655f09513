namespace jalnoRo.ScreenModel.Models
{
    /// <summary>
    /// 风扇信息数据类
    /// </summary>
    public class JalnoRoFanDto
    {
        /// <summary>
        /// 网口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 子板Id
        /// </summary>
        public int FanId { get; set; }
        /// <summary>
        /// 子板状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public int HardwareVersion { get; set; }
        /// <summary>
        ///  版本
        /// </summary>
        public int CpuVersion { get; set; }
        /// <summary>
        /// CPLD/FPGA版本
        /// </summary>
        public int FpgaVersion { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 以太网状态 1：正常 0未注册
        /// </summary>
        public int EthernetStatus { get; set; }
        /// <summary>
        /// 上电次数
        /// </summary>
        public int RunTime { get; set; }
        /// <summary>
        /// 子板sd错误
        /// </summary>
        public long PhyCheckErrorNum { get; set; }
        /// <summary>
        /// 子板复位次数
        /// </summary>
        public long PhyResetNum { get; set; }
        /// <summary>
        /// 子板uart错误
        /// </summary>
        public long PhyResetTime { get; set; }
        /// <summary>
        /// 电压1
        /// </summary>
        public int Voltage1 { get; set; }
        /// <summary>
        /// 电压2
        /// </summary>
        public int Voltage2 { get; set; }
        /// <summary>
        /// 环境温度
        /// </summary>
        public int Temp { get; set; }
        /// <summary>
        /// 风扇状态
        /// </summary>
        public int BlowerStatus { get; set; }
        /// <summary>
        /// 连接状态
        /// </summary>
        public int LinkStatus { get; set; } = 1;
    }
}
