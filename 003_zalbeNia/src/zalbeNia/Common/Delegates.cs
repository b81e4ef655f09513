using jalnoRo.Common.EnumFiles;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia
{
    /// <summary>
    /// 返回上一页（refresh：是否刷新列表）
    /// </summary>
    public delegate void GobackHome(bool refresh);

    /// <summary>
    /// 查看状态日志详情
    /// </summary>
    public delegate void ViewDetailEventLog(LogItemDto log);

    /// <summary>
    /// 查看/新增/编辑配置规则
    /// </summary>
    public delegate void ViewDetailPage(int configType, EOperationType operType, ConfigRuleItemDto item);

    /// <summary>
    /// 全选/取消全选
    /// </summary>
    public delegate void CheckAllHandler(bool isChecked);
}
