using System;

namespace zalbeNia.Common
{
    /// <summary>
    /// 工程师权限（PagePermits）
    /// </summary>
    public enum ScreenAuthorityType
    {
        /// <summary>故障处理</summary>
        Fault_Process = 1,
        /// <summary>故障分派</summary>
        Fault_Assign = 2,
        /// <summary>服务日志</summary>
        Log = 3,
        /// <summary>工程师查看</summary>
        Engineer_View = 4,
        /// <summary>工程师管理</summary>
        Engineer_Manage = 5,
    }

    /// <summary>
    /// 用户角色
    /// </summary>
    public enum UserRoleType
    {
        /// <summary>超级管理员</summary>
        SuperAdmin = 1,
    }

    /// <summary>
    /// 远程协助预约状态
    /// </summary>
    public enum AssistStatus
    {
        /// <summary>已预约（待分派）</summary>
        Appoint = 1,
        /// <summary>已分派（待处理）</summary>
        Browse = 2,
        /// <summary>处理中</summary>
        Operating = 4,
        /// <summary>已解决</summary>
        Fixed = 5,
    }

    /// <summary>
    /// 风扇状态刷新方式
    /// </summary>
    public enum FanRefreshType
    {
        /// <summary>全部刷新</summary>
        CheckAll = 0,
        /// <summary>刷新选中</summary>
        CheckSelected = 1,
    }

    /// <summary>
    /// DVI显示模式
    /// </summary>
    public static class DviDisplayMode
    {
        /// <summary>拼接</summary>
        public const int Concatenation = 0;
        /// <summary>复制</summary>
        public const int Repeat = 1;
    }

    /// <summary>
    /// LDU连接状态
    /// </summary>
    public static class DeviceConnectStatus
    {
        /// <summary>未连接</summary>
        public const int DisConnect = 0;
    }

    /// <summary>
    /// 模组卡片显示内容（可组合）
    /// </summary>
    [Flags]
    public enum CzModuleDesc
    {
        /// <summary>不显示</summary>
        DefaultDesc = 0,
        /// <summary>卡片编号</summary>
        CardNum = 1,
        /// <summary>模组温度</summary>
        ModuleTempDesc = 2,
        /// <summary>信号电压</summary>
        SignalVoltageDesc = 4,
        /// <summary>像点异常</summary>
        PixelErrorDesc = 8,
    }
}

namespace zalbeNia
{
    /// <summary>
    /// 接口返回状态
    /// </summary>
    public enum ErrorState
    {
        SUCCESS = 0,
    }
}
