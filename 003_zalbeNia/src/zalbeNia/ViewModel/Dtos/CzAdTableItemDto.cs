/*
 * One editable row of a table holding start, end, maximum and value numbers, each raising a change
 * notice when set. Index drives the one-based row label SortNo.
 */
using zalbeNia.Common;
using System;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzAdTableItemDto:NotifyPropertyBase
    {
        private int _index;
        private int _startAd;
        private int _endAd;
        private int _maxAd;
        private int _adValue;

        public CzAdTableItemDto(int adStep,int adValue=100)
        {
            int step;
            // Start, end and maximum all start at adStep, and AdValue defaults to 100. For
            // example, new CzAdTableItemDto(64) gives 64, 64, 64 and 100.
            EndAd = step = MaxAd = adStep;
            StartAd = step;
            AdValue = adValue;
        }

        public int Index
        {
            get {
                return _index;
            }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
                // SortNo is computed from the index, so it must be announced too; index 0 shows
                // "1:".
                OnPropertyChanged("SortNo");
            }
        }

        public string SortNo {
            get { return string.Format("{0}:",_index+1); }
        }

        public int StartAd
        {
            get {return _startAd; }
            set
            {
                _startAd = value;
                OnPropertyChanged("StartAd");
            }
        }

        public int EndAd
        {
            get { return _endAd; }
            set
            {
                _endAd = value;
                OnPropertyChanged("EndAd");
            }
        }

        public int MaxAd {
            get { return _maxAd; }
            set
            {
                _maxAd = value;
                OnPropertyChanged("MaxAd");
            }
        }

        public int AdValue
        {
            get { return _adValue; }
            set
            {
                _adValue = value;
                OnPropertyChanged("AdValue");
            }
        }
    }
}
