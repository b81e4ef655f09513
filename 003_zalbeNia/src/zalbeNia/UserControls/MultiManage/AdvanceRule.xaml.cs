/*
 * Shows the advanced-rule menu page by binding it to an AdvanceRuleVm built from the mainConfig
 * inherited from MenuPageControl.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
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
    /// AdvanceRule.xaml 的交互逻辑
    /// </summary>
    public partial class AdvanceRule : MenuPageControl
    {
        private AdvanceRuleVm _viewModel;

        public AdvanceRule()
        {
            InitializeComponent();
            // The view model is built from the base class's mainConfig before it becomes the
            // DataContext, so the XAML bindings only ever see this instance.
            _viewModel = new AdvanceRuleVm(mainConfig);

            this.DataContext = _viewModel;
        }

        public override EErrorCode RefreshData()
        {
            // Nothing is reloaded here; callers that refresh through the MenuPageControl override
            // always get None back.
            return EErrorCode.None;
        }
    }
}
