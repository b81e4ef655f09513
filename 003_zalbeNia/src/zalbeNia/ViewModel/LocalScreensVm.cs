/*
 * Keeps four plain screen-status counters. Clear sets all of them to zero, and none of them raises
 * a change notification when assigned.
 */
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace zalbeNia.ViewModel.ControlVM
{
    public class LocalScreenVm : NotifyPropertyBase
    {
        public int NormalCount { get; set; }
        public int RiskCount { get; set; }
        public int ErrorCount { get; set; }
        public int OfflineCount { get; set; }
        public void Clear()
        {
            NormalCount = 0;
            RiskCount = 0;
            ErrorCount = 0;
            OfflineCount = 0;
        }
    }
}
