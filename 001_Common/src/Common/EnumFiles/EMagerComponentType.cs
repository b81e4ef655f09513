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
        Module = 3
    }
}
