// Stand-in for VM.Start.Common.Helper (outside helper library of an unknown vendor, not served here): ImageTool.
using System.IO;
using System.Windows.Media.Imaging;

namespace VM.Start.Common.Helper
{
    /// <summary>Converts images between WPF and System.Drawing.</summary>
    public static class ImageTool
    {
        /// <summary>A System.Drawing copy of a WPF bitmap (through PNG, so transparency is kept).</summary>
        public static System.Drawing.Bitmap BitmapImageToBitmap(BitmapImage bitmapImage)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);
                stream.Position = 0;
                using (var decoded = new System.Drawing.Bitmap(stream))
                {
                    return new System.Drawing.Bitmap(decoded);
                }
            }
        }
    }
}
