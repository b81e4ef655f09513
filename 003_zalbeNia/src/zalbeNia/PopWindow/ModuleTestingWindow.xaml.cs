/*
 * Shows the module test view. The view model's trees are loaded with -1 and an empty position, and
 * the stop and tile-test buttons call into it behind a pending box and warn on any failure code.
 */
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using zalbeNia.ViewModel;
using zalbeNia.Common;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.PopWindow
{
    public partial class ModuleTestingWindow : WindowX
    {
        private ModuleTestVm _viewModel;

        public ModuleTestingWindow()
        {
            InitializeComponent();

            _viewModel = new ModuleTestVm();
            _viewModel.InitModuleTrees(-1, string.Empty);

            this.DataContext = _viewModel;
        }

        private void BtnClick_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnClick_StopTest(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.SUCCESS;
            // rst is checked right after this call, so the check relies on the callback having run
            // by the time PendingBox returns.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.StopTest();
            });

            if (rst != EErrorCode.SUCCESS)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_TileTest(object sender, RoutedEventArgs e)
        {
            // The test type comes from the clicked button's Tag, and 0 is passed to ConvertHelper
            // as the default.
            var testType = ConvertHelper.ToInt32((sender as Button).Tag, 0);

            var rst = EErrorCode.SUCCESS;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.TileTest(testType);
            });

            if (rst != EErrorCode.SUCCESS)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
    }
}
