/*
 * Shows hub details bound to a HubInfoVm supplied by the caller, and the close button only closes
 * the window.
 */
using System.Windows;

using Panuon.WPF.UI;

using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    public partial class HubInfoWindow : WindowX
    {
        private HubInfoVm _viewModel;

        public HubInfoWindow(HubInfoVm hubVm)
        {
            InitializeComponent();

            _viewModel = hubVm;

            this.DataContext = _viewModel;
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
