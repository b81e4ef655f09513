/*
 * A binding converter that turns a string into a float, or into a double when the parameter is
 * "double". Null or unparsable input gives zero. ConvertBack returns the value's ToString text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace zalbeNia
{
    public class StringToFloatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The parameter is cast to string, so a non-string parameter throws. TryParse is
                // called without the supplied culture, so it uses the current thread culture.
                if (parameter != null && (string)parameter == "double")
                    return double.TryParse((string)value, out double d) ? d : 0.0;
                else
                    return float.TryParse((string)value, out float f) ? f : 0.0F;
            }
            else
            {
                return 0.0F;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text =  value.ToString();
            return text;
        }
    }
}
