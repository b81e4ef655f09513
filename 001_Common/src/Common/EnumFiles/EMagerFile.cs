/*
 * Numbers four Mager file kinds, Czp 1 through Pdf 4.
 */
namespace jalnoRo.Common.EnumFiles
{
    /// <summary>
    /// Mager檔案類型
    /// </summary>
    public enum EMagerFile
    {
        Czp = 1,
        HubSys = 2,
        PortSys = 3,
        Pdf = 4
    }
}
