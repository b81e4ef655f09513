/*
 * Builds text in the shared typeface for the screen drawing controls and draws it centred in a
 * rectangle; CenterText uses Text to measure the string before placing it.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using zalbeNia.Common;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 屏体绘制控件共用的文字绘制
    /// </summary>
    internal static class DrawHelper
    {
        public static FormattedText Text(Visual visual, string text, double size, Brush brush)
        {
            // A null text becomes empty and a size of zero or less is raised to 1, because
            // FormattedText only accepts a positive size. The DPI of the given visual keeps the
            // text sharp on scaled displays.
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                CzControlPaintingHelper.KYHTypeface, size <= 0 ? 1 : size, brush, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
        }

        public static void CenterText(DrawingContext dc, Visual visual, string text, Rect rect, double size, Brush brush)
        {
            var ft = Text(visual, text, size, brush);
            dc.DrawText(ft, new Point(rect.X + (rect.Width - ft.Width) / 2, rect.Y + (rect.Height - ft.Height) / 2));
        }
    }
}
