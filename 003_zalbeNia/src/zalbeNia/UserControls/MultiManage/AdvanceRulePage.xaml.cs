/*
 * Code-behind for the advanced-rule edit page, which passes button, combo box and numeric box
 * events to AdvanceRulePageVm. Each row control carries its row index in Tag, and the handlers use
 * that index to ask the view model for a new step selection or a reset value. Save and Return
 * share the view model's change tracking: Return asks before throwing away unsaved edits, then
 * signals the host through BackHome.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalbeNia.UserControls.MultiManage
{
    /// <summary>
    /// AdvanceRulePage.xaml 的交互逻辑
    /// </summary>
    public partial class AdvanceRulePage:Page
    {
        private AdvanceRulePageVm _viewModel;

        /// <summary>
        /// Called with false when the user leaves the page; if no handler is attached, Return does
        /// nothing further.
        /// </summary>
        public GobackHome BackHome;

        public AdvanceRulePage()
        {
            InitializeComponent();
            _viewModel = new AdvanceRulePageVm();

            this.DataContext = _viewModel;
        }

        private void BtnClick_Save(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.None;

            // rst is assigned inside the lambda and read afterwards, so only a non-None result
            // from SaveConfig raises a warning.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SaveConfig();
            });

            if ( rst != EErrorCode.None )
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_Return(object sender, RoutedEventArgs e)
        {
            // The user is asked only when there are unsaved changes, and any answer other than OK
            // keeps them on the page.
            if ( _viewModel.HasDataModify() &&
                 MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.DataNoStoreConfirm)
                 != MessageBoxResult.OK )
            {
                return;
            }

            BackHome?.Invoke(false);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection events raised before the page is loaded, and events with no newly
            // added item.
            if ( IsLoaded && e.AddedItems.Count > 0 )
            {
                int oradType = (int)(e.AddedItems[0] as CmbBindingModel).OptionValue;

                if ( sender is ComboBox cmbBox )
                {
                    int index = ConvertHelper.ToInt32(cmbBox.Tag);
                    // Tag holds the row index, so a Tag of "2" changes the step of row 2; a
                    // negative return means the box keeps the user's choice.
                    int selectIdx = _viewModel.ChangeADStep(index, oradType);
                    if ( selectIdx >= 0 )
                    {
                        cmbBox.SelectedIndex = selectIdx;
                    }
                }
            }
        }


        private void AD_KeyDown(object sender, KeyEventArgs e)
        {
            // Key filtering for the AD boxes is the shared positive-integer rule.
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        private void ADText_Reset(object sender, RoutedEventArgs e)
        {
            if ( sender is NumericBox text )
            {
                int index = ConvertHelper.ToInt32(text.Tag);
                // The reset value comes from the view model for the row named by Tag, not from a
                // constant.
                int clearValue = _viewModel.GetEndADValue(index);

                text.Value = clearValue;
            }
        }

        private void PerText_Reset(object sender, RoutedEventArgs e)
        {
            if ( sender is NumericBox text )
            {
                int index = ConvertHelper.ToInt32(text.Tag);
                // Uses the same Tag-as-row-index scheme as ADText_Reset, but takes the row's
                // percent value.
                int clearValue = _viewModel.GetPercentValue(index);

                text.Value = clearValue;
            }
        }
    }
}
