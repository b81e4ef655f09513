/*
 * WPF binding converter that turns a Base64 string, with or without a data: URI prefix, into a
 * frozen BitmapImage. It returns null for anything it cannot decode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace zalbeNia.Common
{
    /// <summary>
    /// Base64 图片字符串转为图片源（预览图）
    /// </summary>
    public class Base64ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null through the as cast and fails this check, so the
            // binding receives null.
            if (!Base64Utility.IsBase64(value as string, out byte[] data))
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image no longer needs the
                // MemoryStream. Freeze then makes it read-only and usable from any thread.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                // Bytes that are valid Base64 but not a decodable image end up here and also give
                // null.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a binding that writes back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
