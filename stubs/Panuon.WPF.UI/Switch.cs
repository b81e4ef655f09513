// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): Switch, an on/off toggle.
using System.Windows.Controls.Primitives;

namespace Panuon.WPF.UI
{
    /// <summary>An on/off toggle: a stock ToggleButton (Click, IsChecked, Tag).</summary>
    public class Switch : ToggleButton
    {
    }
}
