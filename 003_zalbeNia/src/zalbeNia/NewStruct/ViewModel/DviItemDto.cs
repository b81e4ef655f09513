/*
 * One DVI cell at a row and column of the canvas grid, with the LDUs linked to it. Only LduList
 * notifies bound views of changes; the plain properties do not.
 */
using zalbeNia.ViewModel;
using System.Collections.ObjectModel;

namespace zalbeNia.NewStruct.ViewModel
{
    /// <summary>
    /// Dvi内存
    /// </summary>
    public class DviItemDto : NotifyPropertyBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ColNo { get; set; }
        public int RowNo { get; set; }

        public ObservableCollection<LduItemDto> LduList { get; set; } = new ObservableCollection<LduItemDto>();
    }
}
