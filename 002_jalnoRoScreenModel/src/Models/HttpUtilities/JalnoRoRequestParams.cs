/*
 * Request bodies sent to the device. Paged log and report queries extend a PageNo and RowNums base
 * with their own search object. CzTilePos, CzHubPos and CzFanPos address one module, hub or fan,
 * and the test and calibration requests carry lists of module positions extended with a test type
 * or an enable flag. Mainboard tests carry one pattern model per test kind, and login takes its
 * four strings through the constructor.
 */
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.HttpUtilities
{
    /// <summary>
    /// 分页查询
    /// </summary>
    public class JalnoRoQueryPageListParam
    {
        public int PageNo { get; set; }
        /// <summary>
        /// Page size; together with PageNo it picks which slice of the list comes back.
        /// </summary>
        public int RowNums { get; set; }
    }

    /// <summary>
    /// 状态事件日志查询
    /// </summary>
    public class JalnoRoGetStatusEventListParam : JalnoRoQueryPageListParam
    {
        /// <summary>
        /// Search has no initializer and stays null unless set.
        /// </summary>
        public JalnoRoStatusSearchParam Search { get; set; }
    }

    /// <summary>
    /// 控制事件日志查询
    /// </summary>
    public class JalnoRoGetControlEventListParam : JalnoRoQueryPageListParam
    {
        public JalnoRoControlEventSearchParam Search { get; set; }
    }

    /// <summary>
    /// 诊断报告列表查询
    /// </summary>
    public class JalnoRoGetDiagnosisListParam : JalnoRoQueryPageListParam
    {
        public JalnoRoDiagnosisSearchParam Search { get; set; }
    }

    /// <summary>
    /// 目标色度查询
    /// </summary>
    public class JalnoRoGetChromaticityParam
    {
        /// <summary>
        /// Named PortNo and ModuleId here but Port and TileNum in CzTilePos; property names become
        /// JSON keys, so the two shapes are not interchangeable.
        /// </summary>
        public int PortNo { get; set; }
        public int HubId { get; set; }
        public int ModuleId { get; set; }
    }

    /// <summary>
    /// 模组位置
    /// </summary>
    public class CzTilePos
    {
        public int Port { get; set; }
        public int HubId { get; set; }
        public int TileNum { get; set; }
    }

    /// <summary>
    /// Hub位置
    /// </summary>
    public class CzHubPos
    {
        public int Port { get; set; }
        public int HubId { get; set; }
    }

    /// <summary>
    /// 风扇位置
    /// </summary>
    public class CzFanPos
    {
        public int Port { get; set; }
        public int FanId { get; set; }
    }

    /// <summary>
    /// 模组测试项
    /// </summary>
    public class JalnoRoModuleTestItem : CzTilePos
    {
        public int TestType { get; set; }
    }

    /// <summary>
    /// 模组测试
    /// </summary>
    public class JalnoRoTileTestParam
    {
        /// <summary>
        /// One request can address many modules, each with its own TestType.
        /// </summary>
        public List<JalnoRoModuleTestItem> TileList { get; set; }
    }

    /// <summary>
    /// 模组校正开关项
    /// </summary>
    public class JalnoRoModuleCalibrateItem : CzTilePos
    {
        public int Enable { get; set; }
    }

    /// <summary>
    /// 模组校正开关
    /// </summary>
    public class JalnoRoModuleCalibrateParam
    {
        public List<JalnoRoModuleCalibrateItem> TileList { get; set; }
    }

    /// <summary>
    /// 主板测试画面
    /// </summary>
    public class ScreenNormalTestModel
    {
        public int Mode { get; set; }
        public int RedValue { get; set; }
        public int GreenValue { get; set; }
        public int BlueValue { get; set; }
        public int Level { get; set; }
    }

    /// <summary>
    /// 主板测试
    /// </summary>
    public class JalnoRoMainboardTestParam
    {
        /// <summary>
        /// Carries three pattern models side by side; TestType is a separate int, and nothing here
        /// ties it to which model must be filled.
        /// </summary>
        public int TestType { get; set; }
        public ScreenNormalTestModel NormalTest { get; set; }
        public ScreenNormalTestModel ScanTest { get; set; }
        public ScreenNormalTestModel ShadeTest { get; set; }
    }

    /// <summary>
    /// 登录
    /// </summary>
    public class JalnoRoLoginParam
    {
        public string Account { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }
        public string Terminal { get; set; }

        /// <summary>
        /// The only constructor, so every instance is built with all four values and there is no
        /// parameterless form.
        /// </summary>
        public JalnoRoLoginParam(string account, string password, string userName, string terminal)
        {
            Account = account;
            Password = password;
            UserName = userName;
            Terminal = terminal;
        }
    }

    /// <summary>
    /// 系统时间设置(setTime)
    /// </summary>
    public class CzTimeConfig : JalnoRoSetTimeParam
    {
    }
}
