/*
 * Wraps a JalnoRoModuleDto as a read-only report row, in the same shape as the hub report row.
 * Every bound property reads the module at the moment it is read. Status and NetState are
 * localized through resource keys, and IsChosed holds the row's selection state with change
 * notification.
 */
using jalnoRo.ScreenModel.Models;

namespace zalbeNia.ViewModel.Dtos
{
    public class TileReportDto : NotifyPropertyBase
    {
        #region Fields and Properties
        /// <summary>
        /// The wrapped module; GetDtoData returns this same reference.
        /// </summary>
        private JalnoRoModuleDto _tile;
        private bool _isSelected;
        #endregion

        #region Constructors
        public TileReportDto(JalnoRoModuleDto tile)
        {
            _tile = tile;
        }
        public JalnoRoModuleDto GetDtoData()
        {
            return _tile;
        }
        #endregion

        #region Binding Elements
        public string Address
        {
            // Port 1 and Position 7 give "port-1-module-7".
            get { return $"port-{_tile.Port}-module-{_tile.Position}"; }
        }
        public string Status
        {
            // Uses the same ENUM_OvStatus_ key family as hubs, keyed by the module's Status.
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_OvStatus_{_tile.Status}"); }
        }
        public string CpuVer
        {
            get { return _tile.CpuVersion; }
        }
        public string FpgaVer
        {
            get { return _tile.FpgaVersion; }
        }
        /// <summary>
        /// Voltage and the fields after it pass through as the module's own strings, unlike the hub
        /// row, which formats its voltages.
        /// </summary>
        public string Voltage
        {
            get { return _tile.Voltage; }
        }
        public string Temp
        {
            get { return _tile.Temperature; }
        }
        public string PixelError
        {
            get { return _tile.PixelError; }
        }
        public string NetState
        {
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_NetMode_{_tile.LinkStatus}"); }
        }
        public string Ethernet
        {
            get { return _tile.EthStatus; }
        }
        public string RunTime
        {
            get { return _tile.Runtime; }
        }
        public string SN
        {
            get { return _tile.SN; }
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
