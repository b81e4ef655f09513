/*
 * Custom-drawn box for one DVI with no template. OnRender paints the background, the border, the
 * DVI name, and one row per bound LDU with a "×" at the right edge. It redraws when the
 * DataContext, its LduList or Background changes. Releasing the left button over a "×" removes
 * that LDU from the list and raises DeleteEvent with its Id.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using zalbeNia.Common;
using zalbeNia.NewStruct.ViewModel;

namespace zalbeNia.NewStruct.Control
{
    /// <summary>
    /// DVI设置画布中的一个DVI矩形：名称 + 已绑定的LDU（点“×”解除绑定）（DataContext：DviItemDto）
    /// </summary>
    public class DviRectControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Height of the title band and of each LDU row. Rows start at RowHeight + 4, and both
        /// drawing and hit testing depend on this value.
        /// </summary>
        private const double RowHeight = 22;

        /// <summary>
        /// 解除LDU绑定（参数：LDU Id）
        /// </summary>
        public event Action<int> DeleteEvent;

        public DviRectControl()
        {
            Background = CzControlPaintingHelper.KCanvasBackground;
            DataContextChanged += OnDataContextChanged;
        }

        private DviItemDto Dvi => DataContext as DviItemDto;

        /// <summary>
        /// The handler moves from the old DTO's list to the new one, so a replaced DTO no longer
        /// triggers redraws of this control.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DviItemDto oldDvi)
            {
                oldDvi.LduList.CollectionChanged -= LduList_CollectionChanged;
            }
            if (e.NewValue is DviItemDto dvi)
            {
                dvi.LduList.CollectionChanged += LduList_CollectionChanged;
            }
            InvalidateVisual();
        }

        private void LduList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// OnRender paints Background itself, so a new brush needs a repaint.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == BackgroundProperty)
            {
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var rect = new Rect(0, 0, ActualWidth, ActualHeight);
            dc.DrawRectangle(Background, CzControlPaintingHelper.KBorderPen, rect);
            var dvi = Dvi;
            if (dvi == null)
            {
                return;
            }
            var title = Txt.Text(this, dvi.Name, 13, CzControlPaintingHelper.KControlTextForeground);
            dc.DrawText(title, new Point(6, 4));
            double y = RowHeight + 4;
            // Each row takes RowHeight; for example, the third LDU is drawn at y = 26 + 2 × 22 =
            // 70.
            foreach (var ldu in dvi.LduList.ToList())
            {
                var name = Txt.Text(this, ldu.LduName, 12, CzControlPaintingHelper.KControlTextForeground);
                dc.DrawText(name, new Point(10, y + 3));
                var del = Txt.Text(this, "×", 14, CzControlPaintingHelper.KErrorForeground);
                dc.DrawText(del, new Point(ActualWidth - 20, y + 1));
                y += RowHeight;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var dvi = Dvi;
            if (dvi == null)
            {
                return;
            }
            var pt = e.GetPosition(this);
            // Only releases within 24 px of the right edge, the "×" column, count.
            if (pt.X < ActualWidth - 24)
            {
                return;
            }
            // Row index comes from the y position. For example, y = 50 gives floor((50 - 26) / 22)
            // = 1, the second LDU; clicks on the title give a negative index and are ignored.
            int index = (int)Math.Floor((pt.Y - RowHeight - 4) / RowHeight);
            if (index < 0 || index >= dvi.LduList.Count)
            {
                return;
            }
            var ldu = dvi.LduList[index];
            // Removing the item raises CollectionChanged, which redraws the control, before the
            // event reports the Id.
            dvi.LduList.RemoveAt(index);
            DeleteEvent?.Invoke(ldu.Id);
            e.Handled = true;
        }

        private static class Txt
        {
            /// <summary>
            /// Null text draws as empty; PixelsPerDip from the visual sizes the text for the
            /// current DPI.
            /// </summary>
            public static FormattedText Text(Visual visual, string text, double size, Brush brush)
            {
                return new FormattedText(text ?? string.Empty, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    CzControlPaintingHelper.KYHTypeface, size, brush, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
            }
        }
    }
}
