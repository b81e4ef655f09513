/*
 * Turns four button clicks into tab selections on a ModuleStateVM taken from the DataContext:
 * normal list selects 1, warning 2, error 3 and off 4. Clicks do nothing until the DataContext is
 * a ModuleStateVM.
 */
using zalbeNia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// BoxListControl.xaml 的交互逻辑
    /// </summary>
    public partial class BoxListControl : UserControl
    {
        /// <summary>
        /// Refreshed on each DataContext change and null when the context is missing or of another
        /// type, which is why every handler checks it first.
        /// </summary>
        private ModuleStateVM _viewModel;
        public BoxListControl()
        {
            InitializeComponent();
        }

        private void BtnClk_NormalList(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.StatusTabIndex = 1;
            }
        }

        private void BtnClk_ErrorList(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.StatusTabIndex = 3;
            }
        }
        /// <summary>
        /// Warning maps to 2 and error to 3, so the index order differs from the order of the
        /// handlers above.
        /// </summary>
        private void BtnClk_WarningList(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.StatusTabIndex = 2;
            }
        }
        private void BtnClk_OffList(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.StatusTabIndex = 4;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = this.DataContext as ModuleStateVM;
        }
    }
}
