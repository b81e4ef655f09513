/*
 * Shows the warning-rule menu page by binding it to a WarningRuleVm built from the mainConfig
 * inherited from MenuPageControl.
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
using System.Windows.Controls.Primitives;

namespace zalbeNia.UserControls.MultiManage
{
    /// <summary>
    /// WarningRule.xaml 的交互逻辑
    /// </summary>
    public partial class WarningRule : MenuPageControl
    {
        private WarningRuleVm _viewModel;

        public WarningRule()
        {
            InitializeComponent();
            // The view model is built from the base class's mainConfig before it becomes the
            // DataContext the XAML binds to.
            _viewModel = new WarningRuleVm(mainConfig);
            this.DataContext = _viewModel;

        }

        public override EErrorCode RefreshData()
        {
            // Nothing is reloaded here; refreshing through the base type always reports None.
            return EErrorCode.None;
        }
    }
}
