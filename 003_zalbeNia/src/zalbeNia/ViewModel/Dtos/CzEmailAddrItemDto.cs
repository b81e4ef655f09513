/*
 * One numbered row in a list of mail addresses. Index drives both the one-based label and whether
 * the row can be edited.
 */
using System;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzEmailAddrItemDto:NotifyPropertyBase
    {
        private int _index;
        private string _mailAddr;

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
                OnPropertyChanged("SortNo");
                // DataEdit depends on the index, so it is announced too.
                OnPropertyChanged("DataEdit");
            }
        }

        public string SortNo
        {
            get { return string.Format("{0}:",_index+1); }
        }

        public bool DataEdit {
            get {
                // False for index 0 or below, which is the first row. For example, index 2 gives
                // SortNo "3:" and DataEdit true.
                return _index > 0;
            }
        }

        public string MailAddr
        {
            get
            {
                return _mailAddr;
            }
            set {
                _mailAddr = value;
                OnPropertyChanged("MailAddr");
            }
        }
    }
}
