/*
 * Makes the canvas report a desired size just large enough to hold every child, so an enclosing
 * scroll or zoom host knows how far the drawing extends. A plain Canvas reports a size of zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 可缩放画布：尺寸包含所有子元素，便于外层滚动/缩放
    /// </summary>
    public class ScaleCanvas : Canvas
    {
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }
                double left = GetLeft(child);
                double top = GetTop(child);
                // A child with no Canvas.Left or Canvas.Top set reads as NaN and is treated as
                // placed at 0.
                left = double.IsNaN(left) ? 0 : left;
                top = double.IsNaN(top) ? 0 : top;
                width = Math.Max(width, left + child.DesiredSize.Width);
                height = Math.Max(height, top + child.DesiredSize.Height);
            }
            return new Size(width, height);
        }
    }
}
