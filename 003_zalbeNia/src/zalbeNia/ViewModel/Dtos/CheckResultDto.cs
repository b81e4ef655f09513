/*
 * Carries the outcome of an upgrade check as plain settable values: an error code, a version
 * string and a flag.
 */
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.Dtos
{
    public class CheckUpgradeResult
    {
        public EErrorCode RstCode { get; set; }
        public string ServerVersion { get; set; }
        public bool HasNew { get;set;  }
    }
}
