/*
 * Wraps one fan record as a bindable row that turns its raw numeric fields into display strings:
 * hex versions, volts, localized status text and an OK/Err pair. SetData copies fresh readings
 * into the wrapped record and raises a change notification for each display property built from
 * them. The selection flag is separate, view-side state that SetData does not touch.
 */
using jalnoRo.ScreenModel.Models;
using System.Text;

namespace zalbeNia.ViewModel.Dtos
{
    public class FanReportDto : NotifyPropertyBase
    {
        #region Fields and Properties
        /// <summary>
        /// The wrapped record. GetDtoData returns this same reference, and SetData writes into it
        /// rather than replacing it, so anyone holding the reference sees the copied values.
        /// </summary>
        private jalnoRo.ScreenModel.Models.JalnoRoFanDto _fan;
        private bool _isSelected;
        #endregion

        #region Constructors
        public FanReportDto()
        {
            // Starts with an empty record so SetData always has an object to write into.
            _fan = new JalnoRoFanDto();
            _isSelected = false;
        }
        public FanReportDto(jalnoRo.ScreenModel.Models.JalnoRoFanDto fan)
        {
            // The caller's record is kept by reference, not copied.
            _fan = fan;
        }
        public jalnoRo.ScreenModel.Models.JalnoRoFanDto GetDtoData()
        {
            return _fan;
        }
        /// <summary>
        /// Each field copy is followed by a notification for the display property that reads it.
        /// Port and FanId are not copied, so Address keeps showing the original location.
        /// </summary>
        public void SetData(jalnoRo.ScreenModel.Models.JalnoRoFanDto fan)
        {
            _fan.HardwareVersion = fan.HardwareVersion;
            OnPropertyChanged(nameof(MainBoardType));
            _fan.CpuVersion = fan.CpuVersion;
            OnPropertyChanged(nameof(CpuVer));
            _fan.FpgaVersion = fan.FpgaVersion;
            OnPropertyChanged(nameof(FpgaVer));
            _fan.SN = fan.SN;
            OnPropertyChanged(nameof(SN));
            _fan.Voltage1 = fan.Voltage1;
            OnPropertyChanged(nameof(Voltage1));
            _fan.Voltage2 = fan.Voltage2;
            OnPropertyChanged(nameof(Voltage2));
            _fan.EthernetStatus = fan.EthernetStatus;
            OnPropertyChanged(nameof(Ethernet));
            _fan.LinkStatus = fan.LinkStatus;
            OnPropertyChanged(nameof(NetState));
            _fan.RunTime = fan.RunTime;
            OnPropertyChanged(nameof(RunTime));
            _fan.PhyCheckErrorNum = fan.PhyCheckErrorNum;
            OnPropertyChanged(nameof(P1RxErr));
            _fan.PhyResetTime = fan.PhyResetTime;
            OnPropertyChanged(nameof(P2RxErr));
            _fan.PhyResetNum = fan.PhyResetNum;
            OnPropertyChanged(nameof(PhyReset));
            _fan.Temp = fan.Temp;
            OnPropertyChanged(nameof(Temp));
            _fan.BlowerStatus = fan.BlowerStatus;
            OnPropertyChanged(nameof(BlowerStatus));
        }
        #endregion

        #region Binding Elements
        public string Address
        {
            // D2 pads the fan id to two digits, so Port 3 and FanId 7 give "port-3-fan-07".
            get { return $"port-{_fan.Port}-fan-{_fan.FanId:D2}"; }
        }
        public string MainBoardType
        {
            // X4 gives at least four uppercase hex digits, so 255 becomes "0x00FF".
            get { return $"0x{_fan.HardwareVersion:X4}"; }
        }
        public string CpuVer
        {
            get { return $"0x{_fan.CpuVersion:X4}"; }
        }
        public string FpgaVer
        {
            get { return $"0x{_fan.FpgaVersion:X4}"; }
        }
        public string Voltage1
        {
            // The raw value is divided by 1000 and shown with two decimals, so 12050 becomes
            // "12.05V".
            get { return $"{(_fan.Voltage1 / 1000.0):F2}V"; }
        }
        public string Voltage2
        {
            get { return $"{(_fan.Voltage2 / 1000.0):F2}V"; }
        }
        public string RunTime
        {
            get { return jalnoRo.Common.ConvertHelper.GetRunTimeUnit(_fan.RunTime); }
        }
        public string NetState
        {
            // The resource key is built from the raw status value, so status 1 looks up
            // "ENUM_NetMode_1".
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_NetMode_{_fan.LinkStatus}"); }
        }
        public string Ethernet
        {
            // Bit 0 sets the first half and bit 1 the second: 0b01 gives "OK/Err", 0b10 gives
            // "Err/OK" and 0b11 gives "OK/OK".
            get { return $"{((_fan.EthernetStatus & 0b0000_0001) > 0?"OK":"Err")}/{((_fan.EthernetStatus & 0b0000_0010) > 0 ? "OK" : "Err")}"; }
        }
        public string BlowerStatus
        {
            get { return zalbeNia.Common.ResourceHelper.GetString($"ENUM_SwitchStatus_{_fan.BlowerStatus}"); }
        }
        public string Temp
        {
            get { return _fan.Temp.ToString(); }
        }
        public string PhyReset
        {
            // "D" writes the count as a plain integer with no group separators.
            get { return _fan.PhyResetNum.ToString("D"); }
        }
        public string P1RxErr
        {
            get { return _fan.PhyCheckErrorNum.ToString("D"); }
        }
        public string P2RxErr
        {
            get { return _fan.PhyResetTime.ToString("D"); }
        }
        public string SN
        {
            get { return $"0x{_fan.SN:X4}"; }
        }
        /// <summary>
        /// Row selection state, raised on every set, even when the value is unchanged.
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
