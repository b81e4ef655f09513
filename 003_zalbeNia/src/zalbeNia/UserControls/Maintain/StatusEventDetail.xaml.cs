/*
 * Page that shows status event details bound to a new StatusEventDetailVm; the return button
 * invokes BackHome with false and does nothing when no delegate is assigned.
 */
using jalnoRo.ScreenModel;
using zalbeNia.ViewModel.ControlVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using zalbeNia.UserControls.MultiManage;
using zalbeNia.Common;

namespace zalbeNia.UserControls.Maintain
{
    /// <summary>
    /// StatusEventDetail.xaml 的交互逻辑
    /// </summary>
    public partial class StatusEventDetail : Page
    {
        /// <summary>
        /// Assigned by the host; the null-conditional call makes it optional.
        /// </summary>
        public GobackHome BackHome;

        private StatusEventDetailVm _viewModel;


        public StatusEventDetail()
        {
            InitializeComponent();
            _viewModel = new StatusEventDetailVm();

            DataContext = _viewModel;
        }

        private void BtnClick_Return(object sender, RoutedEventArgs e)
        {
            BackHome?.Invoke(false);
        }
    }
}
