namespace jalnoRo.Common.EnumFiles
{
    /// <summary>
    /// 屏幕來源常數（與 CzConnectInfo.RequestMode 比較）
    /// </summary>
    public static class EMagerCloudMode
    {
        /// <summary>
        /// 經遠程協助轉發
        /// </summary>
        public const int Ams = 3;
    }
}
