/*
 * Keeps a PieChartVm's PieRadius tied to the control's height. The radius is the height minus 90,
 * truncated to an int and capped at 150, and it is recalculated whenever the view model or the
 * size changes.
 */
using zalbeNia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// CircleChartControl.xaml 的交互逻辑
    /// </summary>
    public partial class CircleChartControl : UserControl
    {
        private PieChartVm _viewModel;
        public CircleChartControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = this.DataContext as PieChartVm;
            // ActualHeight is zero before layout, so the radius is skipped here and set later by
            // SizeChanged.
            if (_viewModel != null && this.ActualHeight > 0)
            {
                // Example: a height of 200.5 gives 110, while a height of 300 gives 210, which the
                // next check lowers to 150.
                _viewModel.PieRadius = (int)(this.ActualHeight - 90);
                if (_viewModel.PieRadius > 150)
                {
                    _viewModel.PieRadius = 150;
                }
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_viewModel != null && this.ActualHeight > 0)
            {
                _viewModel.PieRadius = (int)(this.ActualHeight - 90);
                if (_viewModel.PieRadius > 150)
                {
                    _viewModel.PieRadius = 150;
                }
            }
        }
    }
}
