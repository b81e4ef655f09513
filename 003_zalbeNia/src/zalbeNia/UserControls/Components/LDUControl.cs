/*
 * Draws one LDU as a bordered rectangle with its title centred and PortCount port dots spread
 * along the longer side. Set the size properties first, then call DrawLDU. DrawLDU copies
 * RectWidth and RectHeight into Width and Height, records whether to show the box, and requests a
 * repaint. OnRender paints only while the box is shown and both sizes are positive.
 */
using System;
using System.Windows;
using System.Windows.Media;
using zalbeNia.Common;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 屏体布局图中的LDU：标题 + 沿长边均分的端口
    /// </summary>
    public class LDUControl : FrameworkElement
    {
        /// <summary>
        /// Set only by DrawLDU; while it is false OnRender draws nothing, even if the element is
        /// laid out.
        /// </summary>
        private bool _show;

        public int LduId { get; set; }

        /// <summary>
        /// 端口数量
        /// </summary>
        public int PortCount { get; set; }

        /// <summary>
        /// 是否备份LDU
        /// </summary>
        public bool IsBackup { get; set; }

        public string TitleName { get; set; }

        /// <summary>
        /// 在画布上的位置
        /// </summary>
        public double PosX { get; set; }
        public double PosY { get; set; }

        /// <summary>
        /// 矩形尺寸
        /// </summary>
        public int RectWidth { get; set; }
        public int RectHeight { get; set; }

        /// <summary>
        /// 绘制或隐藏LDU
        /// </summary>
        public void DrawLDU(bool show)
        {
            _show = show;
            Width = Math.Max(0, RectWidth);
            Height = Math.Max(0, RectHeight);
            Visibility = show ? Visibility.Visible : Visibility.Hidden;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!_show || RectWidth <= 0 || RectHeight <= 0)
            {
                return;
            }
            var rect = new Rect(0, 0, RectWidth, RectHeight);
            var border = new Pen(CzControlPaintingHelper.KBorderBackground, 1);
            if (IsBackup)
            {
                // A dashed border marks a backup LDU; its fill, title and ports are drawn as for a
                // main one.
                border.DashStyle = DashStyles.Dash;
            }
            dc.DrawRectangle(CzControlPaintingHelper.KCanvasBackground, border, rect);

            // The longer side sets the orientation, and a square counts as horizontal. The title
            // size is a quarter of the short side, with a minimum of 8.
            bool horizontal = RectWidth >= RectHeight;
            double shortSide = horizontal ? RectHeight : RectWidth;
            DrawHelper.CenterText(dc, this, TitleName, rect, Math.Max(8, shortSide / 4), CzControlPaintingHelper.KControlTextForeground);

            // 端口位置与连线计算一致：长边 (PortCount + 1) 等分
            if (PortCount <= 0)
            {
                return;
            }
            // Example: RectWidth 100, RectHeight 40 and PortCount 4 give step Floor(100 / 5) = 20,
            // so the dots sit at x 20, 40, 60 and 80. The radius is max(2, min(20, 40) / 6) ≈
            // 3.33, and y = 40 − 3.33 − 1 keeps each dot against the bottom edge.
            double step = Math.Floor((horizontal ? RectWidth : RectHeight) / (PortCount + 1.0));
            double r = Math.Max(2, Math.Min(step, shortSide) / 6);
            for (int i = 1; i <= PortCount; i++)
            {
                var center = horizontal ? new Point(step * i, RectHeight - r - 1) : new Point(RectWidth - r - 1, step * i);
                dc.DrawEllipse(CzControlPaintingHelper.KLineBrush, null, center, r, r);
            }
        }
    }
}
