/*
 * Wraps a JalnoRoHubDto as a read-only report row. Each bound property reads or formats one hub
 * field at the moment it is read, so the row shows the wrapped object's current values. IsChosed
 * is the only property with its own state and change notification. Status and NetState build
 * resource keys from hub values and return localized text.
 */
using jalnoRo.ScreenModel.Models;

namespace zalbeNia.ViewModel.Dtos
{
    public class HubReportDto : NotifyPropertyBase
    {
        #region Fields and Properties
        /// <summary>
        /// The wrapped hub; GetDtoData returns this same reference.
        /// </summary>
        private JalnoRoHubDto _hub;
        private bool _isSelected;
        #endregion

        #region Constructors
        public HubReportDto(JalnoRoHubDto hub)
        {
            _hub = hub;
        }
        public JalnoRoHubDto GetDtoData()
        {
            return _hub;
        }
        #endregion

        #region Binding Elements
        public string Address
        {
            // Port 2 and Position 5 give "port-2-hub-5".
            get { return $"port-{_hub.Port}-hub-{_hub.Position}"; }
        }
        public string Status
        {
            // The resource key is ENUM_OvStatus_ followed by HubStatus in string form.
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_OvStatus_{_hub.HubStatus}"); }
        }
        public string MainBoardType
        {
            get { return _hub.MainboardType; }
        }
        public string CpuVer
        {
            get { return _hub.CpuVersion; }
        }
        public string FpgaVer
        {
            get { return _hub.FpgaVersion; }
        }
        public string Voltage1
        {
            // Formatted to two decimals with a V suffix, so 5 becomes "5.00V"; Voltage2 below
            // follows the same rule.
            get { return $"{_hub.PowVoltage1:F2}V"; }
        }
        public string Voltage2
        {
            get { return $"{_hub.PowVoltage2:F2}V"; }
        }
        public string Temp
        {
            get { return _hub.Temperature; }
        }
        public string NetState
        {
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_NetMode_{_hub.LinkStatus}"); }
        }
        public string Ethernet
        {
            get { return _hub.EthStatus; }
        }
        public string RunTime
        {
            // String interpolation turns RunTime into text whatever its type.
            get { return $"{_hub.RunTime}"; }
        }
        public string SN
        {
            get { return _hub.SN; }
        }
        /// <summary>
        /// Selection flag for the report grid; it notifies so bound checkboxes stay in sync.
        /// </summary>
        public bool IsChosed
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsChosed));
            }
        }
        #endregion
    }
}
