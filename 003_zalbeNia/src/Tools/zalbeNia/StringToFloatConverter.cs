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
                if (parameter != null && (string)parameter == "double")
                    return double.Parse((string)value);
                else
                    return float.Parse((string)value);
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
