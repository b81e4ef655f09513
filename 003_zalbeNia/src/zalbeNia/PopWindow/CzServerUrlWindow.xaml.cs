/*
 * Edits the cloud server address using the same view model as the cloud login window. ChangeAddr
 * saves it, and the window closes with a true result only when that returns Success; otherwise it
 * shows the error and stays open.
 */
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 云服务器地址设置（写入 prjConfig.json）
    /// </summary>
    public partial class CzServerUrlWindow : WindowX
    {
        private CloudAccountLoginVm _viewModel;

        public CzServerUrlWindow()
        {
            InitializeComponent();

            _viewModel = new CloudAccountLoginVm();
            this.DataContext = _viewModel;
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            var rst = _viewModel.ChangeAddr();
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
