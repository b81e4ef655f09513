/*
 * Draws the signal lines of one port as polylines: main lines solid, backup lines dashed, and
 * thicker when highlighted. The port number is written next to the start of the first visible
 * line. SetLinkLine replaces the line data, and RefreshLine sets highlight and visibility; both
 * request a repaint. Nothing is drawn until RefreshLine has been called with show set to true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 一个端口的信号线（LDU端口 → 各Hub）
    /// </summary>
    public class SignalLineControl : FrameworkElement
    {
        private List<PortLinkLineVM> _lines = new List<PortLinkLineVM>();
        private bool _show;
        private bool _highlight;

        /// <summary>
        /// 端口号（线号）
        /// </summary>
        public int LineNumber { get; set; }

        public SignalLineControl()
        {
            // Hit testing is off, so clicks pass through the lines to the elements underneath.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// 设置连线数据
        /// </summary>
        public void SetLinkLine(List<PortLinkLineVM> lines)
        {
            // A null list is stored as an empty one, so OnRender can enumerate it without a null
            // check.
            _lines = lines ?? new List<PortLinkLineVM>();
            InvalidateVisual();
        }

        /// <summary>
        /// 刷新连线
        /// </summary>
        /// <param name="highlight">是否加粗突出</param>
        /// <param name="show">是否显示</param>
        public void RefreshLine(bool highlight, bool show)
        {
            _highlight = highlight;
            _show = show;
            Visibility = show ? Visibility.Visible : Visibility.Hidden;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!_show)
            {
                return;
            }
            // Both pens share one thickness: 3 when highlighted and 1.5 otherwise.
            double thickness = _highlight ? 3 : 1.5;
            var mainPen = new Pen(CzControlPaintingHelper.KLineBrush, thickness);
            var backupPen = new Pen(CzControlPaintingHelper.KLineBrush, thickness) { DashStyle = DashStyles.Dash };
            foreach (var line in _lines.Where(t => t.IsVisible && t.Points != null && t.Points.Count > 1))
            {
                var pen = line.IsBackupLine ? backupPen : mainPen;
                for (int i = 1; i < line.Points.Count; i++)
                {
                    dc.DrawLine(pen, line.Points[i - 1], line.Points[i]);
                }
            }
            // The label goes 2 units right of and below the first point of the first visible line
            // that has any point. It is skipped when LineNumber is 0 or less.
            var first = _lines.FirstOrDefault(t => t.IsVisible && t.Points != null && t.Points.Count > 0);
            if (first != null && LineNumber > 0)
            {
                var ft = DrawHelper.Text(this, LineNumber.ToString(), 10, CzControlPaintingHelper.KLineBrush);
                dc.DrawText(ft, new Point(first.Points[0].X + 2, first.Points[0].Y + 2));
            }
        }
    }
}
