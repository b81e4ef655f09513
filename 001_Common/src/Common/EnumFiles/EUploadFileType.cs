namespace jalnoRo.Common.EnumFiles
{
	/// <summary>
	/// 上傳檔案類型
	/// </summary>
	public enum EUploadFileType
	{
        /// <summary>
        /// 系統升級
        /// </summary>
        SystemUpgrade = 1,
        /// <summary>
        /// 系統還原
        /// </summary>
        SystemRestore = 2,
        /// <summary>
        /// Oled韌體升級
        /// </summary>
        OledUpgrade = 3,
        /// <summary>
        /// MainSys is 1 and OledFile is 3; nothing aliases SystemRestore (2).
        /// </summary>
        MainSys = SystemUpgrade,
        OledFile = OledUpgrade
    }
}
