/*
 * Lets the user confirm a switch of the remote-assistance server held by ServerSwitchVm, and
 * applies it only through the OK button.
 */
using System.Windows;
using Panuon.WPF.UI;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 远程协助服务器切换（主/备用）
    /// </summary>
    public partial class ServerSwitchWindow : WindowX
    {
        private ServerSwitchVm _viewModel;

        public ServerSwitchWindow()
        {
            InitializeComponent();

            _viewModel = new ServerSwitchVm();
            this.DataContext = _viewModel;
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            // The switch runs only on OK; closing through BtnClick_Close leaves DialogResult
            // unset, so a caller of ShowDialog gets false.
            _viewModel.Switch();
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
