namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 顯示元件風險類別
	/// </summary>
	public enum ETileRiskType
	{
        /// <summary>
        /// 版本錯誤
        /// </summary>
        VersionError = 1,
        /// <summary>
        /// 檔案錯誤
        /// </summary>
        FileError = 2,
        /// <summary>
        /// 大小錯誤
        /// </summary>
        SizeError = 3,
        /// <summary>
        /// 離線
        /// </summary>
        Offline = 4,
        /// <summary>
        /// 網路錯誤
        /// </summary>
        NetworkError = 5,
        /// <summary>
        /// 進水
        /// </summary>
        InWater = 6,
        /// <summary>
        /// 模組錯誤
        /// </summary>
        ModuleError = 7,
        /// <summary>
        /// 播放錯誤
        /// </summary>
        PlayError = 8,
        /// <summary>
        /// 資料錯誤
        /// </summary>
        DataError = 9,
        /// <summary>
        /// 資料臨界
        /// </summary>
        DataCritical = 10,
        /// <summary>
        /// 溫度警告
        /// </summary>
        TempWarning = 11,
        /// <summary>
        /// 溫度臨界
        /// </summary>
        TempCritical = 12,
        /// <summary>
        /// 電壓警告
        /// </summary>
        VoltageWarning = 13,
        /// <summary>
        /// 電壓臨界
        /// </summary>
        VoltageCritical = 14,
        /// <summary>
        /// 壞點警示
        /// </summary>
        PixelWarning = 15,
        /// <summary>
        /// 壞點錯誤
        /// </summary>
        PixelError = 16
    }
}
