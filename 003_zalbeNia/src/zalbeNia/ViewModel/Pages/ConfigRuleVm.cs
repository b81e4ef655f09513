/*
 * Hosts a rule list page and its detail pages in one Frame. The base constructor creates the list
 * page for a config type, gives it ShowDetail as a callback and navigates to it at once. Each
 * subclass builds the detail page for its rule kind, loads the selected item when one is given,
 * and hands over BackHome so the detail page can return. BackHome navigates back to the same list
 * page instance and re-queries its current page.
 */
using System.Windows.Controls;
using jalnoRo.Common.EnumFiles;
using zalbeNia.UserControls.MultiManage;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 规则页：在给定的Frame中切换规则列表页和规则详情页
    /// </summary>
    public abstract class RuleFrameVm : ViewModelBase
    {
        protected readonly Frame _mainFrame;
        protected readonly ConfigRuleListPage _listPage;

        protected RuleFrameVm(Frame mainConfig, int configType)
        {
            _mainFrame = mainConfig;
            _listPage = new ConfigRuleListPage(configType);
            // The delegate binds to the subclass override, so opening an item from the list shows
            // that subclass's detail page.
            _listPage.ShowDetail = ShowDetail;
            // This one list page instance is reused on every return, so its paging state is kept.
            _mainFrame.Navigate(_listPage);
        }

        /// <summary>
        /// 新增/编辑/查看规则
        /// </summary>
        protected abstract void ShowDetail(int configType, EOperationType operType, ConfigRuleItemDto item);

        /// <summary>
        /// 返回列表页并刷新
        /// </summary>
        protected void BackHome(bool refresh)
        {
            // The list page's DataContext must be a ConfigListPageVm; the list re-queries at its
            // current page and then refreshes its view.
            _mainFrame.Navigate(_listPage);
            (_listPage.DataContext as ConfigListPageVm).QueryData((_listPage.DataContext as ConfigListPageVm).CurrentIndex);
            (_listPage.DataContext as ConfigListPageVm).RefreshData();
        }
    }

    /// <summary>
    /// 告警规则
    /// </summary>
    public class WarningRuleVm : RuleFrameVm
    {
        /// <summary>
        /// Passes config type 1 to the base list page.
        /// </summary>
        public WarningRuleVm(Frame mainConfig) : base(mainConfig, 1)
        {
        }

        /// <summary>
        /// 新增/编辑/查看规则
        /// </summary>
        protected override void ShowDetail(int configType, EOperationType operType, ConfigRuleItemDto item)
        {
            var page = new WarningRulePage();
            // A null item means a new rule, so SetConfigData is not called and the page keeps its
            // own defaults.
            if (item != null)
            {
                (page.DataContext as WarningRulePageVm).SetConfigData(operType, item.GetData());
            }
            page.BackHome = BackHome;
            _mainFrame.Navigate(page);
        }
    }

    /// <summary>
    /// 高级规则（亮度/开关调度）
    /// </summary>
    public class AdvanceRuleVm : RuleFrameVm
    {
        /// <summary>
        /// Uses EConfigType.RulePara as the list page's config type.
        /// </summary>
        public AdvanceRuleVm(Frame mainConfig) : base(mainConfig, (int)EConfigType.RulePara)
        {
        }

        /// <summary>
        /// 新增/编辑/查看规则
        /// </summary>
        protected override void ShowDetail(int configType, EOperationType operType, ConfigRuleItemDto item)
        {
            // Same flow as the warning rule page, but with AdvanceRulePage and its view model.
            var page = new AdvanceRulePage();
            if (item != null)
            {
                (page.DataContext as AdvanceRulePageVm).SetConfigData(operType, item.GetData());
            }
            page.BackHome = BackHome;
            _mainFrame.Navigate(page);
        }
    }
}
