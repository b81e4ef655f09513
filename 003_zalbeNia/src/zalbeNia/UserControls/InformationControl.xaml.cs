/*
 * Opens the moreInfo popup beside a hovered image and turns its AutoClose back on when the pointer
 * leaves.
 */
using zalbeNia.ViewModel;
using System.Net.WebSockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// InformationControl.xaml 的交互逻辑
    /// </summary>
    public partial class InformationControl : UserControl
    {
        ClientWebSocket cln;
        System.Threading.CancellationTokenSource canToken;

        private BasicInfoVM _viewModel;
        public InformationControl()
        {
            InitializeComponent();
        }

        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup is not closed here; only AutoClose, which MouseEnter switched off, is
            // switched back on.
            moreInfo.AutoClose = true;
        }

        private void image_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup is anchored to the image that raised the event and placed on its left, 15
            // units further out, with its width copied from mainInfo's current rendered width.
            moreInfo.PlacementTarget = (Image)sender;
            moreInfo.Placement = PlacementMode.Left;
            moreInfo.VerticalOffset = 0;
            moreInfo.HorizontalOffset = -15;
            moreInfo.StaysOpen = true;
            moreInfo.Height = 500;
            moreInfo.Width = mainInfo.ActualWidth;
            moreInfo.CloseDelay = 2000;
            // AutoClose is held off while the pointer is over the image, and MouseLeave turns it
            // on again.
            moreInfo.AutoClose = false;
            moreInfo.IsOpen = true;
        }
    }
}
