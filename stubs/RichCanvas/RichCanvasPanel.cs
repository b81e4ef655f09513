// Stand-in for RichCanvas (outside WPF library, not served here): the items panel of RichItemsControl.
using System.Windows;
using System.Windows.Controls;

namespace RichCanvas
{
    /// <summary>A Canvas that asks for the size its children cover, so that the canvas can scroll.</summary>
    public class RichCanvasPanel : Canvas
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
                double left = GetLeft(child), top = GetTop(child);
                width = System.Math.Max(width, (double.IsNaN(left) ? 0 : left) + child.DesiredSize.Width);
                height = System.Math.Max(height, (double.IsNaN(top) ? 0 : top) + child.DesiredSize.Height);
            }
            return new Size(width, height);
        }
    }
}
