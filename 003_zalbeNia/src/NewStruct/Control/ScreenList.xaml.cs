using System.Windows.Controls;

namespace zalbeNia.NewStruct.Control
{
    /// <summary>
    /// Interaction logic for ScreenList.xaml
    /// </summary>
    public partial class ScreenList : UserControl
    {
        public ScreenList()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
