/*
 * Carries a success flag, a message and an error code; a new instance reads as success with no
 * message.
 */
using jalnoRo.Common.EnumFiles;

namespace jalnoRo.Common
{
    public class BResult
    {
        public bool Success { get; set; } = true;
        public string Msg { get; set; } = string.Empty;
        public EErrorCode ErrorCode { get; set; } = EErrorCode.Default;
    }
}
