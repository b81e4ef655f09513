/*
 * Code-behind for a warning settings page: it sets a WarningSettingVm as the DataContext and
 * passes button clicks on to it. Loading, reading and sending do the view-model work first, some
 * of it inside MsgBoxHelper.PendingBox. Loading and reading then queue RefreshControl on the
 * Dispatcher, so the controls update after the current dispatcher work. Result codes from the view
 * model decide between a warning box and an info box. Row buttons find their item through their
 * DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.Advance;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.UserControls.Advanced
{
    /// <summary>
    /// WarningSetting.xaml 的交互逻辑
    /// </summary>
    public partial class WarningSetting : MenuPageControl
    {
        private WarningSettingVm _viewModel = new WarningSettingVm();
        public WarningSetting()
        {
            InitializeComponent();
            _viewModel = new WarningSettingVm();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// This always returns Ok. InitData runs synchronously, but RefreshControl is only queued,
        /// so it runs after this method returns.
        /// </summary>
        public override EErrorCode RefreshData()
        {
            EErrorCode error = EErrorCode.Ok;
            _viewModel.InitData();

            void action()
            {
                _viewModel.RefreshControl();
            }

            this.Dispatcher.BeginInvoke((Action)action);

            return error;
        }

        private void BtnClick_EditMode(object sender, RoutedEventArgs e)
        {
            _viewModel.ChangeEdit();
        }

        private void BtnClick_SendSystemSetting(object sender, RoutedEventArgs e)
        {
            EErrorCode rst = EErrorCode.Ok;
            // rst is set only inside the lambda, so the check below sees the send result only if
            // PendingBox runs the lambda before it returns.
            MsgBoxHelper.PendingBox(sender, () => { rst = _viewModel.SetWarningSetting(); });
            if (rst != EErrorCode.Ok)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            MsgBoxHelper.InfoBox(sender);
        }

        private void IntBox_KeyDown(object sender, KeyEventArgs e)
        {
            zalbeNia.Common.InputHelper.PositiveIntBoxKeyDown(sender, e);
        }
        private void AllIntBox_KeyDown(object sender, KeyEventArgs e)
        {
            zalbeNia.Common.InputHelper.MinusIntBoxKeyDown(sender, e);
        }

        private void DoubleBox_KeyDown(object sender, KeyEventArgs e)
        {
            zalbeNia.Common.InputHelper.DoubleBoxKeyDown(sender, e);
        }

        private void BtnClick_ReadSetting(object sender, RoutedEventArgs e)
        {
            void action()
            {
                _viewModel.FetchData();
            }
            MsgBoxHelper.PendingBox(sender, action);
            void action2()
            {
                _viewModel.RefreshControl();
            }

            this.Dispatcher.BeginInvoke((Action)action2);
        }

        private void BtnClick_NewAdItem(object sender, RoutedEventArgs e)
        {
            // On success the list scrolls to the end so the newly added item is in view.
            var rst = _viewModel.NewFanItem();
            if (rst != EErrorCode.Ok)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            scrAd.ScrollToEnd();
        }

        private void BtnClick_RemoveStep(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // Each row button's DataContext is its CzFanWarningDto. Clicks from anything else
                // are ignored, and the item is removed by its Index.
                var config = button.DataContext as CzFanWarningDto;
                if (config != null)
                {
                    _viewModel.RemoveFanItem(config.Index);
                }
            }
        }

        private void Lv_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // This copies the wheel event as a plain MouseWheelEvent and raises it on the sender.
            // The original event is left unhandled.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var parent = sender as UIElement;
            if (parent != null)
            {
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
