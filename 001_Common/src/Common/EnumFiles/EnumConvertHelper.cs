/*
 * Returns an enum value's Description text, or its name when it has none.
 */
using System;
using System.Reflection;

namespace jalnoRo.Common
{
    public static partial class EnumConvertHelper
    {
        public static string GetDescription(this Enum val)
        {
            // The field is looked up by ToString's name, which is one of any aliases sharing the
            // value.
            var attribute = Attribute.GetCustomAttribute(val.GetType().GetField(val.ToString()), typeof(System.ComponentModel.DescriptionAttribute));
            if (attribute != null)
            {
                return ((System.ComponentModel.DescriptionAttribute)attribute).Description;
            }

            return val.ToString();
        }
    }
}
