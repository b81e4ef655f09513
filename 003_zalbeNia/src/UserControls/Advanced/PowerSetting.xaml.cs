/*
 * Hosts a power schedule page whose bindings all go to one PowerScheduleVm; a page refresh reloads
 * the schedule, and the two buttons either toggle editing or send the schedule behind a pending
 * box.
 */
using System.Windows;
using System.Windows.Controls;

using zalbeNia.ViewModel;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;

namespace zalbeNia.UserControls.Advanced
{
    /// <summary>
    /// PowerSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSetting : MenuPageControl
    {
        private PowerScheduleVm _viewModel;

        public PowerSetting()
        {
            InitializeComponent();

            _viewModel = new PowerScheduleVm();
            this.DataContext = _viewModel;
        }

        public override EErrorCode RefreshData()
        {
            EErrorCode rst = EErrorCode.Success;

            // The returned code is always Success, whatever the reload does.
            this._viewModel.RefreshPowerSchedule();

            return rst;
        }

        private void BtnClick_SendPowerSch(object sender, RoutedEventArgs e)
        {
            // Only toggles the view model's edit state; nothing is sent from this handler.
            _viewModel.ChangeEdit();
        }
        private void BtnClick_EditMode(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Success;

            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.ChangePowerSchedule();

            }, EPendingCode.ScheduleWaiting);

            // rst stays Success unless the action assigned it, so a warning appears only for a
            // non-success code from ChangePowerSchedule.
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }
    }
}
