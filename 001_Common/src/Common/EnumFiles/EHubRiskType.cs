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
        NetworkWarning = 3,
        NetworkError = 4,
        TempWarning = 5,
        TempCritical = 6,
        VoltageWarning = 7,
        VoltageCritical = 8,
        FanDisconect = 9,
        FanStatusError = 10,
    }
}
