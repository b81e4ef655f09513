/*
 * Dialog for editing an LDU's network data through its own LduInfoVm, which callers take from
 * DataContext and fill before ShowDialog. OK validates the IP control: a valid address is written
 * into ItemInfo.ConnectIp and DialogResult becomes true, otherwise a warning appears and the
 * window stays open. Cancel closes without setting DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using zalbeNia.NewStruct.ViewModel;
using zalbeNia.Common;
using zalbeNia.NewStruct.Control;

namespace zalbeNia.NewStruct.View
{
    /// <summary>
    /// LduNetworkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LduNetworkWindow : WindowX
    {
        private LduInfoVm _viewModel;

        public LduNetworkWindow()
        {
            this.InitializeComponent();
            _viewModel = new LduInfoVm();
            this.DataContext = _viewModel;
        }

        private void Btnclk_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btnclk_Ok(object sender, RoutedEventArgs e)
        {
            _viewModel.ConnectIp.ValidateAddress();
            if (_viewModel.ConnectIp.IsAdressValid)
            {
                _viewModel.ItemInfo.ConnectIp = _viewModel.ConnectIp.AddressText;
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MsgBoxHelper.WarningBox(sender, jalnoRo.Common.EnumFiles.EErrorCode.LduIpError);
            }
        }
    }
}
