/*
 * Holds one report entry: a group flag and name, plus name and value string lists that are created
 * empty so callers can add to them without null checks.
 */
using System.Collections.ObjectModel;

namespace zalbeNia.ViewModel.ControlVM
{
    public class CzCheckReportItemVm : NotifyPropertyBase
    {
        public bool HasGroup { get; set; }
        public string GroupName { get; set; }
        public ObservableCollection<string> DataNameList { get; set; }
        public ObservableCollection<string> DataValueList { get; set; }
        public CzCheckReportItemVm()
        {
            DataNameList = new ObservableCollection<string>();
            DataValueList = new ObservableCollection<string>();
        }
    }
}
