/*
 * Edits brightness settings through BrightSettingVM, whose options are initialised before binding.
 * AD table rows are added, removed or retyped in the view model from row buttons and combo boxes.
 * The setting button sends the values and reports either success or the error code.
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
    /// 亮度高级设置（手动 / 自动AD表 / 定时）
    /// </summary>
    public partial class BrightSettingWindow : WindowX
    {
        private BrightSettingVM _viewModel;

        public BrightSettingWindow()
        {
            InitializeComponent();

            _viewModel = new BrightSettingVM();
            _viewModel.InitOptions();
            this.DataContext = _viewModel;
        }

        private void BtnClick_Setting(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SetBrightValue();
            }, EPendingCode.Setting);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            MsgBoxHelper.InfoBox(sender, EMessageCode.Info_SETTING_SUCCESS);
        }

        private void BtnClick_NewAdItem(object sender, RoutedEventArgs e)
        {
            _viewModel.NewAdItem();
        }

        private void BtnClick_RemoveStep(object sender, RoutedEventArgs e)
        {
            // The row index comes from the button's Tag. A missing or non-numeric Tag gives -1,
            // which the range check below rejects, as it does any index at or past
            // AdTableItem.Count.
            int step = ConvertHelper.ToInt32((sender as Button)?.Tag, -1);
            if (step >= 0 && step < _viewModel.AdTableItem.Count)
            {
                _viewModel.RemoveAdStep(step);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded keeps selection changes raised before the window has loaded, such as those
            // from initial binding, out of the view model. An empty AddedItems means a deselection
            // and is ignored.
            if (this.IsLoaded && e.AddedItems.Count > 0)
            {
                int linkTypeValue = (int)((e.AddedItems[0] as CmbBindingModel).OptionValue);
                if (sender is ComboBox cmbSender)
                {
                    int id = ConvertHelper.ToInt32(cmbSender.Tag, 0);
                    // A non-negative return is the index the combo box should show. If it differs
                    // from the current one, setting it raises this handler again for that item.
                    int linkTypeIndex = _viewModel.ChangeADStep(id, linkTypeValue);
                    if (linkTypeIndex >= 0)
                    {
                        cmbSender.SelectedIndex = linkTypeIndex;
                    }
                }
            }
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
