/*
 * Editable settings for one display port. Each property raises a change notice when set, so bound
 * controls refresh.
 */
namespace zalbeNia.ViewModel.Dtos
{
    public class CzDisplayPortDto:NotifyPropertyBase
    {
        private int _portNo;
        /// <summary>
        /// GammaIdx and SelectGammaIdx are stored separately, and setting one does not update the
        /// other.
        /// </summary>
        private int _gammaIdx;
        private bool _isEnable;
        private string _lightSenorIdx;
        private CmbBindingModel _selectGammaIdx;

        public int PortNo
        {
            get
            {
                return _portNo;
            }
            set
            {
                _portNo = value;
                OnPropertyChanged("PortNo");
            }
        }

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        public int GammaIdx
        {
            get
            {
                return _gammaIdx;
            }
            set
            {
                _gammaIdx = value;
                OnPropertyChanged("GammaIdx");
            }
        }

        public string LightSenorText
        {
            get { return _lightSenorIdx; }
            set
            {
                _lightSenorIdx = value;
                OnPropertyChanged("LightSenorText");
            }
        }

        public CmbBindingModel SelectGammaIdx
       {
            get
            {
                return _selectGammaIdx;
            }
            set
            {
                _selectGammaIdx = value;
                OnPropertyChanged("SelectGammaIdx");
            }
        }
    }
}
