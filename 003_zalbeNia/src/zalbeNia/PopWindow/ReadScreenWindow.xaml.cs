/*
 * A window with no behaviour beyond loading its markup.
 */
using System.Windows;
using Panuon.WPF.UI;

namespace zalbeNia.PopWindow
{
    public partial class ReadScreenWindow : WindowX
    {
        public ReadScreenWindow()
        {
            InitializeComponent();
        }
    }
}
