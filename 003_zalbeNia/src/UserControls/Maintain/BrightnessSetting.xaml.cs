/*
 * Hosts the screen brightness page: the constructor binds a new ScreenBrightnessVm as DataContext,
 * RefreshData reloads its options, and the handlers pass Setting clicks, edit-mode toggles and
 * combo box picks on to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using zalbeNia.ViewModel;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using jalnoRo.Common;

namespace zalbeNia.UserControls.Maintain
{
    /// <summary>
    /// BrightnessSetting.xaml 的交互逻辑
    /// </summary>
    public partial class BrightnessSetting: MenuPageControl
    {
        private ScreenBrightnessVm _viewModel;

        public BrightnessSetting()
        {
            InitializeComponent();
            _viewModel = new ScreenBrightnessVm();
            this.DataContext = _viewModel;
        }

        public override EErrorCode RefreshData()
        {
            var rst = EErrorCode.Success;

            _viewModel.InitOptions();
            
            return rst;
        }

        private void BtnClick_Setting(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                // rst is read only after PendingBox returns, so it stays Success unless this
                // action has stored a failure by then.
                rst = _viewModel.SetBrightValue();
            }, EPendingCode.Setting);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void BtnClick_EditMode(object sender, RoutedEventArgs e)
        {
            _viewModel.ChangeEdit();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded skips selection changes raised while the control is still being built, and
            // an empty AddedItems, as when a selection is cleared, is ignored.
            if (this.IsLoaded && e.AddedItems.Count > 0)
            {
                int linkTypeValue = (int)((e.AddedItems[0] as CmbBindingModel).OptionValue);
                if (sender is ComboBox cmbSender)
                {
                    // The combo box Tag identifies the entry and falls back to 0 when it can't be
                    // converted; a non-negative index from ChangeADStep replaces the user's pick,
                    // which in WPF raises SelectionChanged again whenever the index differs.
                    int id = ConvertHelper.ToInt32(cmbSender.Tag, 0);
                    int linkTypeIndex = _viewModel.ChangeADStep(id, linkTypeValue);
                    if (linkTypeIndex >= 0)
                    {
                        cmbSender.SelectedIndex = linkTypeIndex;
                    }
                }
            }
        }


    }
}
