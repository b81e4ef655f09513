/*
 * Code-behind for a warning rule page bound to a WarningRulePageVm. Save writes the configuration
 * behind a pending box, and Return leaves through the BackHome delegate, asking first if there are
 * unsaved edits. The key handlers filter integer text boxes through InputHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.UserControls.MultiManage
{
    /// <summary>
    /// WarningRulePage.xaml 的交互逻辑
    /// </summary>
    public partial class WarningRulePage : Page
    {
        /// <summary>
        /// Callback the host sets to navigate away; it is invoked with false on return and skipped
        /// when null.
        /// </summary>
        public GobackHome BackHome;

        private WarningRulePageVm _viewModel;

        public WarningRulePage()
        {
            InitializeComponent();

            _viewModel = new WarningRulePageVm();
            this.DataContext = _viewModel;
        }

        private void BtnClick_Save(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;

            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SaveConfig();
            }, EPendingCode.Setting);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_Return(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked only when the view model reports modifications, and any answer
            // other than OK keeps the user on the page.
            if (_viewModel.HasDataModify())
            {
                if (MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.ModifyQuestion) != MessageBoxResult.OK)
                {
                    return;
                }
            }

            BackHome?.Invoke(false);
        }

        private void AllIntBox_KeyDown(object sender, KeyEventArgs e)
        {
            InputHelper.MinusIntBoxKeyDown(sender, e);
        }

        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        
    }
}
