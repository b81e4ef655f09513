// Stand-in for VM.Start.Common.Helper (outside helper library of an unknown vendor, not served here): WPFCursorTool.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Input;

namespace VM.Start.Common.Helper
{
    /// <summary>Makes mouse cursors from pictures.</summary>
    public static class WPFCursorTool
    {
        /// <summary>
        /// A Width x Height cursor showing ImageBgType with Text written under it (wrapped at MaxTextWidth, in FontSize points)
        /// inside a one-pixel BorderColor frame; its hot spot is the top left corner.
        /// </summary>
        public static Cursor CreateCursor(int Width, int Height, float FontSize, Bitmap ImageBgType, int MaxTextWidth, string Text, Color BorderColor)
        {
            using (var picture = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(picture))
                using (var font = new Font(SystemFonts.DefaultFont.FontFamily, FontSize, GraphicsUnit.Point))
                using (var border = new Pen(BorderColor))
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.Clear(Color.Transparent);

                    var textWidth = System.Math.Min(MaxTextWidth, Width - 2);
                    var textSize = string.IsNullOrEmpty(Text) ? SizeF.Empty : graphics.MeasureString(Text, font, textWidth);
                    var imageArea = new RectangleF(1, 1, Width - 2, System.Math.Max(1, Height - 2 - textSize.Height));
                    if (ImageBgType != null)
                    {
                        var scale = System.Math.Min(imageArea.Width / ImageBgType.Width, imageArea.Height / ImageBgType.Height);
                        var w = ImageBgType.Width * scale;
                        var h = ImageBgType.Height * scale;
                        graphics.DrawImage(ImageBgType, imageArea.X + (imageArea.Width - w) / 2, imageArea.Y + (imageArea.Height - h) / 2, w, h);
                    }
                    if (!string.IsNullOrEmpty(Text))
                    {
                        var textArea = new RectangleF((Width - textWidth) / 2f, imageArea.Bottom, textWidth, textSize.Height);
                        using (var format = new StringFormat { Alignment = StringAlignment.Center })
                        {
                            graphics.DrawString(Text, font, Brushes.Black, textArea, format);
                        }
                    }
                    graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
                }
                return new Cursor(new MemoryStream(ToCurFile(picture)));
            }
        }

        /// <summary>A .cur file holding the picture as a 32-bit image with an empty AND mask.</summary>
        private static byte[] ToCurFile(Bitmap picture)
        {
            int width = picture.Width, height = picture.Height;
            int maskStride = (width + 31) / 32 * 4;
            int imageBytes = 40 + width * height * 4 + maskStride * height;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                //ICONDIR: reserved, type 2 = cursor, one image
                writer.Write((short)0);
                writer.Write((short)2);
                writer.Write((short)1);
                //ICONDIRENTRY: size (0 = 256), colours, reserved, hot spot x/y, data size, data offset
                writer.Write((byte)(width >= 256 ? 0 : width));
                writer.Write((byte)(height >= 256 ? 0 : height));
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((short)0);
                writer.Write((short)0);
                writer.Write(imageBytes);
                writer.Write(6 + 16);
                //BITMAPINFOHEADER (height counts the XOR and the AND mask)
                writer.Write(40);
                writer.Write(width);
                writer.Write(height * 2);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(0);
                writer.Write(width * height * 4 + maskStride * height);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                //pixels, bottom row first, BGRA
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var c = picture.GetPixel(x, y);
                        writer.Write(c.B);
                        writer.Write(c.G);
                        writer.Write(c.R);
                        writer.Write(c.A);
                    }
                }
                //AND mask: all clear, the alpha channel decides
                writer.Write(new byte[maskStride * height]);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
