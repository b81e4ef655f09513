using System.Windows.Controls;
using jalnoRo.Common.EnumFiles;
using zalbeNia.UserControls.MultiManage;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 告警规则：在给定的Frame中切换规则列表页和规则详情页
    /// </summary>
    public class WarningRuleVm : ViewModelBase
    {
        private readonly Frame _mainFrame;
        private readonly ConfigRuleListPage _listPage;

        public WarningRuleVm(Frame mainConfig)
        {
            _mainFrame = mainConfig;
            _listPage = new ConfigRuleListPage(1);
            _listPage.ShowDetail = ShowDetail;
            _mainFrame.Navigate(_listPage);
        }

        /// <summary>
        /// 新增/编辑/查看规则
        /// </summary>
        private void ShowDetail(int configType, EOperationType operType, ConfigRuleItemDto item)
        {
            var page = new WarningRulePage();
            if (item != null)
            {
                (page.DataContext as WarningRulePageVm).SetConfigData(operType, item.GetData());
            }
            page.BackHome = BackHome;
            _mainFrame.Navigate(page);
        }

        /// <summary>
        /// 返回列表页并刷新
        /// </summary>
        private void BackHome(bool refresh)
        {
            _mainFrame.Navigate(_listPage);
            (_listPage.DataContext as ConfigListPageVm).QueryData((_listPage.DataContext as ConfigListPageVm).CurrentIndex);
            (_listPage.DataContext as ConfigListPageVm).RefreshData();
        }
    }

    /// <summary>
    /// 高级规则（亮度/开关调度）：在给定的Frame中切换规则列表页和规则详情页
    /// </summary>
    public class AdvanceRuleVm : ViewModelBase
    {
        private readonly Frame _mainFrame;
        private readonly ConfigRuleListPage _listPage;

        public AdvanceRuleVm(Frame mainConfig)
        {
            _mainFrame = mainConfig;
            _listPage = new ConfigRuleListPage((int)EConfigType.RulePara);
            _listPage.ShowDetail = ShowDetail;
            _mainFrame.Navigate(_listPage);
        }

        /// <summary>
        /// 新增/编辑/查看规则
        /// </summary>
        private void ShowDetail(int configType, EOperationType operType, ConfigRuleItemDto item)
        {
            var page = new AdvanceRulePage();
            if (item != null)
            {
                (page.DataContext as AdvanceRulePageVm).SetConfigData(operType, item.GetData());
            }
            page.BackHome = BackHome;
            _mainFrame.Navigate(page);
        }

        /// <summary>
        /// 返回列表页并刷新
        /// </summary>
        private void BackHome(bool refresh)
        {
            _mainFrame.Navigate(_listPage);
            (_listPage.DataContext as ConfigListPageVm).QueryData((_listPage.DataContext as ConfigListPageVm).CurrentIndex);
            (_listPage.DataContext as ConfigListPageVm).RefreshData();
        }
    }
}
