/*
 * View model for the LDU dialog. OnAddLduCommand puts the LDU being added into ItemInfo, turns on
 * InEdit, and reads the entered MAC, address, port and name back from ItemInfo after the dialog
 * closes with OK.
 */
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using System.Text;

namespace zalbeNia.NewStruct.ViewModel
{
    public class LduInfoVm : ViewModelBase
    {
        private LduItemDto _itemDto;

        private IPBoxVM _ip;

        private bool _inEdit;

        private string _title;

        public LduItemDto ItemInfo
        {
            get => _itemDto;
            set
            {
                _itemDto = value;
                OnPropertyChanged(nameof(ItemInfo));
            }
        }

        public IPBoxVM ConnectIp
        {
            get => _ip;
            set
            {
                _ip = value;
                OnPropertyChanged(nameof(ConnectIp));
            }
        }

        public bool InEdit
        {
            get => _inEdit;
            set
            {
                _inEdit = value;
                OnPropertyChanged(nameof(InEdit));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public LduInfoVm()
        {
            // The defaults give an empty LDU, an empty IP box and a localized title, so the dialog
            // can bind before a caller replaces ItemInfo.
            ItemInfo = new LduItemDto();
            ConnectIp = new IPBoxVM();
            Title = ResourceHelper.GetString("Key_LDU信息");
        }
    }
}
