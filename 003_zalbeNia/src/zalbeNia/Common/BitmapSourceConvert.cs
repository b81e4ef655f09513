/*
 * Converts an OpenCV Mat to a frozen WPF BitmapImage by encoding it to BMP bytes in memory and
 * decoding those bytes. It returns null for a null or empty Mat and on any failure.
 */
using jalnoRo.Common;
using OpenCvSharp;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace zalbeNia.Common
{
    /// <summary>
    /// OpenCV 图像转 WPF 图像
    /// </summary>
    public static class BitmapSourceConvert
    {
        /// <summary>
        /// Mat 转 BitmapImage（视频帧显示用）
        /// </summary>
        public static BitmapImage MatToBitmapImage(Mat mat)
        {
            if (mat == null || mat.Empty())
            {
                return null;
            }
            try
            {
                Cv2.ImEncode(".bmp", mat, out byte[] data);
                var image = new BitmapImage();
                using (var ms = new MemoryStream(data))
                {
                    image.BeginInit();
                    // OnLoad is needed because the using block disposes the stream right after
                    // EndInit. Freeze afterwards lets the image be used on other threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();
                }
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into null, so callers get the same result for a
                // failed frame as for an empty one.
                LogHelper.Error(ex);
                return null;
            }
        }
    }
}
