/*
 * Numbers the assistance states 1 to 6, with Pending first and Cancel last.
 */
namespace jalnoRo.Common.EnumFiles
{
    /// <summary>
    /// 遠助狀態
    /// </summary>
    public enum EAssistStatus
    {
        Pending= 1,
        Acknowledged= 2,
        Connecting= 3,
        Connected=4,
        Finish=5,
        Cancel=6
    }
}
