/*
 * Describes one sign that can be switched to: its label, key, connection status and appointment
 * id, plus a tree view model for a pop-up menu. Only DstTree raises a change notice; the other
 * properties are plain auto-properties.
 */
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.ViewModel.Dtos
{
    //可切换对象
    public class AssistSignDto: NotifyPropertyBase
    {
       

        public string SignLabel { get; set; }
        public int ConnectStatus { get; set; }
        public string SignKey { get; set; }
        public string AppointId { get; set; }

        private PopMenuTreeVm _dstTree;
        public PopMenuTreeVm DstTree
        {
            get { return _dstTree; }
            set
            {
                _dstTree = value;
                OnPropertyChanged("DstTree");
            }
        }


        public  AssistSignDto()
        {
            DstTree = new PopMenuTreeVm();
        }
    }
}
