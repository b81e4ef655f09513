/*
 * Hosts the upgrade view for one module. The constructor hands the port and position to a new
 * SingleUpgradeVm and binds it, and the exit button only closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using zalbeNia.Common;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;


namespace zalbeNia.PopWindow
{
    public partial class SingleUpgradeWindow : WindowX
    {
        private SingleUpgradeVm _viewModel;

        public SingleUpgradeWindow(int port, int pos)
        {
            InitializeComponent();

            _viewModel = new SingleUpgradeVm(port, pos);

            this.DataContext = _viewModel;
        }

        private void BtnClick_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
