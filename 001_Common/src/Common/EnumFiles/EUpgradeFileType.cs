namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 所有檔案類別的enum
	/// </summary>
	public enum EUpgradeFileType
	{
        /// <summary>
        /// cpu.bin 檔案類別
        /// </summary>
        ECpu = 1,
        /// <summary>
        /// fpg.bin 檔案類別
        /// </summary>
        EFpga = 2,
        /// <summary>
        /// Gamma 檔案類別
        /// </summary>
        EGamma = 3,
        /// <summary>
        /// Configuration.dcp 檔案類別
        /// </summary>
        EConfig = 4,
        /// <summary>
        /// 驅動 IC 檔案類別
        /// </summary>
        EDrive = 5,
        /// <summary>
        /// 亮度 Gamma 檔案類別
        /// </summary>
        EBright = 6,
        /// <summary>
        /// 模組軟體 檔案類別
        /// </summary>
        EModule = 7,
        /// <summary>
        /// 模組統計值 檔案類別
        /// </summary>
        EStatist = 8,
        /// <summary>
        /// 模組壞點點位 檔案類別
        /// </summary>
        EPixel = 9,
        /// <summary>
        /// 模組燒寫讀訊息 檔案類別
        /// </summary>
        EInfor = 10,
        /// <summary>
        /// 全部 檔案類別
        /// </summary>
        EAll = 11,
        /// <summary>
        /// Hub更新 檔案類別
        /// </summary>
        EOrg = 15,
        /// <summary>
        /// Fan更新 檔案類別
        /// </summary>
        EDst = 16
    }
}
