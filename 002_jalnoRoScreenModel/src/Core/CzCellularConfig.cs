/*
 * Copies the four GSM login fields from a CzCellularInfo into this partial config class; a null
 * source leaves the config unchanged.
 */
namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    public partial class CzCellularConfig
    {
        /// <summary>
        /// 从蜂窝网络状态复制配置
        /// </summary>
        public void Convert(CzCellularInfo info)
        {
            if (info == null)
            {
                return;
            }
            GsmUser = info.GsmUser;
            Password = info.Password;
            GsmNumber = info.GsmNumber;
            GsmApn = info.GsmApn;
        }
    }
}
