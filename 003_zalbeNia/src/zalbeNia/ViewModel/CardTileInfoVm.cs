/*
 * Holds the text shown on one card tile: title, card number, outputs, voltage, temperature,
 * description and suggestion. Every property is a string backed by its own field. Each setter
 * raises a change notification, so a bound view updates as soon as a value is assigned; no value
 * is validated or converted here.
 */
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using System.Runtime.CompilerServices;
using System.Security.Policy;

namespace zalbeNia.ViewModel.ControlVM
{
    public class CardTileInfoVm : NotifyPropertyBase
    {
        private string _title;
        private string _recvNum;
        private string _outputs;
        private string _voltage;
        private string _temp;
        private string _describe;
        private string _suggest;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Exposed as CardNum but stored in _recvNum.
        /// </summary>
        public string CardNum
        {
            get { return _recvNum; }
            set { _recvNum = value; OnPropertyChanged(); }
        }
        public string Outputs
        {
            get { return _outputs; }
            set { _outputs = value; OnPropertyChanged(); }
        }
        public string Voltage
        {
            get { return _voltage; }
            set { _voltage = value; OnPropertyChanged(); }
        }
        public string Temp
        {
            get { return _temp; }
            set { _temp = value; OnPropertyChanged(); }
        }

        public string Desc
        {
            get { return _describe; }
            set { _describe = value; OnPropertyChanged(); }
        }

        public string Suggest
        {
            get { return _suggest; }
            set { _suggest = value; OnPropertyChanged(); }
        }
    }
}
