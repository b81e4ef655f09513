// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): settings of a message box window.
using System.Windows;

namespace Panuon.WPF.UI.Configurations
{
    /// <summary>Look and buttons of a message box window.</summary>
    public class MessageBoxXSetting
    {
        public object OKButtonContent { get; set; }

        public object CancelButtonContent { get; set; }

        public object YesButtonContent { get; set; }

        public object NoButtonContent { get; set; }

        public Style ButtonStyle { get; set; }

        public Style WindowXStyle { get; set; }

        public DataTemplate ContentTemplate { get; set; }

        public bool InverseButtonsSequence { get; set; }

        public bool InteropOwnersMask { get; set; }
    }
}
