/*
 * One numbered row pairing a temperature with a fan speed. Each property raises a change notice
 * when set.
 */
using zalbeNia.Common;
using System;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzFanWarningDto:NotifyPropertyBase
    {
        private int _index;
        private int _temp;
        private int _speed;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
                // SortNo is derived from the index, so it must be announced when the index
                // changes.
                OnPropertyChanged("SortNo");
            }
        }

        public string SortNo
        {
            // One-based label: index 0 shows "1:" and index 4 shows "5:".
            get { return (_index+1).ToString()+":"; }
        }

        public int Temperature
        {
            get { return _temp; }
            set
            {
                _temp = value;
                OnPropertyChanged("Temperature");
            }
        }

        public int Speed {
            get { return _speed; }
            set
            {
                _speed = value;
                OnPropertyChanged("Speed");
            }
        }
    }
}
