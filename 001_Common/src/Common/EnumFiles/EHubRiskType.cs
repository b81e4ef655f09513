/*
 * Numbers Hub risk kinds 1 to 20 with no gaps: version error and offline first, then network,
 * temperature, voltage and fan entries, then the Hub_Risk_ group from 11.
 */
namespace jalnoRo.Common.EnumFiles
{
    /// <summary>
    /// Hub風險類別
    /// </summary>
    public enum EHubRiskType
    {
        /// <summary>
        /// 版本錯誤
        /// </summary>
        VersionError = 1,
        /// <summary>
        /// 離線
        /// </summary>
        Offline = 2,
        /// <summary>
        /// Network, temperature and voltage each take a consecutive pair with the milder one first,
        /// e.g. TempWarning 5 and TempCritical 6.
        /// </summary>
        NetworkWarning = 3,
        NetworkError = 4,
        TempWarning = 5,
        TempCritical = 6,
        VoltageWarning = 7,
        VoltageCritical = 8,
        FanDisconect = 9,
        FanStatusError = 10,
        // 風險提示（Hub 警告位）
        Hub_Risk_LargerBandwidth = 11,
        Hub_Risk_ZeroDetectIC = 12,
        Hub_Risk_LossDetectIc = 13,
        Hub_Risk_LessOutFrq = 14,
        Hub_Risk_SameCfgC = 15,
        Hub_Risk_SameCTemp = 16,
        Hub_Risk_LessPowerCable = 17,
        Hub_Risk_TempSenorErr = 18,
        Hub_Risk_TocErr = 19,
        Hub_Risk_DetectIc_TooMore = 20
    }
}
