/*
 * Numbers three component kinds (Hub 1, Fan 2, Module 3) plus alias names. Each alias carries its
 * component's Description, so GetDescription returns Hub, Fan or Module whichever name ToString
 * picks.
 */
using System.ComponentModel;
using System.Reflection;

namespace jalnoRo.Common.EnumFiles
{
    public enum EMagerComponentType
    {
        [Description("Hub")]
        Hub = 1,
        [Description("Fan")]
        Fan = 2,
        [Description("Module")]
        Module = 3,
        // 別名：各呼叫處的名稱（同一元件同一值）
        [Description("Hub")]
        HUB = Hub,
        [Description("Hub")]
        Tiler = Hub,
        [Description("Hub")]
        EHubType = Hub,
        [Description("Hub")]
        HT_MagerPro = Hub,
        [Description("Fan")]
        FAN = Fan,
        [Description("Fan")]
        Fanner = Fan,
        [Description("Fan")]
        Egramer = Fan,
        [Description("Fan")]
        EFanType = Fan,
        [Description("Module")]
        MODULE = Module,
        [Description("Module")]
        ModuleStatusCheck = Module
    }
}
