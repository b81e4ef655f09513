/*
 * Hosts a tabbed device report page whose DeviceReportVm holds the active TabIndex: 1 is the hub
 * list, 2 the tile list, 3 the fan list and 4 the check report list. RefreshData resets to tab 1,
 * and each button switches tabs by setting TabIndex and then calling the matching Skip method.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.MenuItem;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.UserControls.Check
{
    /// <summary>
    /// ReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportView : MenuPageControl
    {
        DeviceReportVm _viewModel;

        public ReportView()
        {
            InitializeComponent();
            _viewModel = new DeviceReportVm();
            DataContext = _viewModel;
        }
        public override EErrorCode RefreshData()
        {
            EErrorCode rst = EErrorCode.NoError;
            _viewModel.TabIndex = 1;
            // The fan lookup runs on a worker task; HasFan and the hub list are then set on the UI
            // thread, and RefreshData returns NoError without waiting for either.
            Task.Run(() =>
            {
                var hasFan = _viewModel.GetHasFan();
                Dispatcher.Invoke(() =>
                {
                    _viewModel.HasFan = hasFan;
                    _viewModel.SkipToHubList();
                });
            });
            return rst;
        }
        private void BtnClick_Reports(object sender, RoutedEventArgs e)
        {
            // Each tab button returns early when its tab is already active, so clicking it again
            // does not reload the list.
            if (_viewModel.TabIndex == 4)
            {
                return;
            }
            _viewModel.TabIndex = 4;
            _viewModel.SkipToCheckReportList();
        }
        private void BtnClick_Details(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.TabIndex == 2)
            {
                return;
            }
            _viewModel.TabIndex = 2;
            _viewModel.SkipToTileList();
        }
        private void BtnClick_Hubs(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.TabIndex == 1)
            {
                return;
            }
            _viewModel.TabIndex = 1;
            _viewModel.SkipToHubList();
        }
        private void Report_Load(Object sender, RoutedEventArgs e)
        {

        }
        private void Loads_Completed(Object sender, EventArgs e)
        {

        }

        private void BtnClick_Fans(object sender, RoutedEventArgs e)
        {
            if (_viewModel.TabIndex == 3)
            {
                return;
            }
            _viewModel.TabIndex = 3;
            _viewModel.SkipToFanList();
        }
    }
}
