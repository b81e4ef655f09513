/*
 * Collects new-project data through NewProjectVm and saves it. On success the window closes with
 * DialogResult true; otherwise it stays open and shows the error code.
 */
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// NewProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewProjectWindow : WindowX
    {
        NewProjectVm _viewModel;
        public NewProjectWindow()
        {
            InitializeComponent();

            _viewModel = new NewProjectVm();
            this.DataContext = _viewModel;
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btnclk_Save(object sender, RoutedEventArgs e)
        {
            EErrorCode rstSave = EErrorCode.NULL;
            // 保存
            rstSave = _viewModel.SaveProject();

            // On success the info box comes first. DialogResult is then set to true so the caller
            // of ShowDialog sees a saved project, and the window closes.
            if (rstSave == EErrorCode.NULL)
            {
                // 提示
                MsgBoxHelper.InfoBox(sender, EMessageCode.NewProjectSuccess);
                // 关闭窗体
                DialogResult = true;
                this.Close();
            }
            else
            {
                // The window stays open, so saving can be retried.
                MsgBoxHelper.WarningBox(sender, rstSave);
            }
        }
    }
}
