// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): Spin, a busy indicator.
using System.Windows;
using System.Windows.Controls;

namespace Panuon.WPF.UI
{
    /// <summary>A turning ring that shows work in progress (template in Themes/Generic.xaml).</summary>
    public class Spin : Control
    {
        static Spin()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spin), new FrameworkPropertyMetadata(typeof(Spin)));
        }
    }
}
