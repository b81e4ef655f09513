namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 主機板測試類別
	/// </summary>
	public enum EMainboardTestType
	{
        /// <summary>
        /// 清除測試
        /// </summary>
        Clear = 0,
        /// <summary>
        /// 一般測試
        /// </summary>
        NormalTest = 1,
        /// <summary>
        /// 掃描測試
        /// </summary>
        ScanTest = 2,
        /// <summary>
        /// 灰階測試
        /// </summary>
        ShadeTest = 3,
        /// <summary>
        /// 按鍵異常測試
        /// </summary>
        KeyAbnormalTest = 4,
        /// <summary>
        /// 電子偵測
        /// </summary>
        ElectronicDetect = 5
    }
}
