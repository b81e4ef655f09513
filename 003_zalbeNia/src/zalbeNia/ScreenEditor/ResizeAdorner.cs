/*
 * Adorner for a RichItemContainer on the canvas. It can show thumbs on the top-left and
 * bottom-right corners and a size label centred under the item. The base constructor adds only the
 * label; a derived class calls AddTopLeftThumb or AddBottomRightThumb to create each thumb. Each
 * thumb's drag handler changes the container's Width, Height, Left and Top directly. All children
 * live in one VisualCollection, which the adorner reports as its visual children.
 */
using RichCanvas;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace zalbeNia
{
    /// <summary>
    /// 画布项的缩放装饰：左上/右下拖拽点 + 尺寸标签
    /// </summary>
    public class ResizeAdorner : Adorner
    {
        private readonly VisualCollection _visuals;
        protected Thumb _topLeftThumb;
        protected Thumb _bottomRightThumb;

        /// <summary>
        /// 尺寸标签
        /// </summary>
        protected ContentPresenter Container { get; }

        /// <summary>
        /// 被装饰的画布项
        /// </summary>
        protected RichItemContainer ItemContainer => (RichItemContainer)AdornedElement;

        /// <summary>
        /// The element must be a RichItemContainer, because ItemContainer casts to that type
        /// whenever a thumb is dragged.
        /// </summary>
        public ResizeAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _visuals = new VisualCollection(this);
            Container = new ContentPresenter();
            _visuals.Add(Container);
        }

        protected void AddTopLeftThumb()
        {
            _topLeftThumb = CreateThumb(Cursors.SizeNWSE);
            _topLeftThumb.DragDelta += TopLeftThumbDrag;
        }

        protected void AddBottomRightThumb()
        {
            _bottomRightThumb = CreateThumb(Cursors.SizeNWSE);
            _bottomRightThumb.DragDelta += BottomRightThumbDrag;
        }

        private Thumb CreateThumb(Cursor cursor)
        {
            // Each thumb is 10 x 10 and goes into _visuals so that it is rendered and hit-tested.
            var thumb = new Thumb { Width = 10, Height = 10, Cursor = cursor, Background = Brushes.White };
            _visuals.Add(thumb);
            return thumb;
        }

        protected virtual void TopLeftThumbDrag(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            // Dragging this corner moves the left and top edges with the pointer: width and height
            // shrink by the drag amount while Left and Top shift by it, with the thumb's
            // DesiredSize as the smallest size allowed.
            UpdateWidth(e.HorizontalChange, thumb.DesiredSize.Width);
            UpdateLeft(e.HorizontalChange, thumb.DesiredSize.Width);
            UpdateHeight(e.VerticalChange, thumb.DesiredSize.Height);
            UpdateTop(e.VerticalChange, thumb.DesiredSize.Height);
        }

        protected virtual void BottomRightThumbDrag(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            // The changes are negated because UpdateWidth subtracts its offset: with width 100,
            // dragging 20 to the right passes -20 and the width becomes 120.
            UpdateWidth(-e.HorizontalChange, thumb.DesiredSize.Width);
            UpdateHeight(-e.VerticalChange, thumb.DesiredSize.Height);
        }

        /// <summary>
        /// 宽度减少 offset（不小于 min）
        /// </summary>
        protected void UpdateWidth(double offset, double min)
        {
            var c = ItemContainer;
            // An unset Width is NaN, so the rendered ActualWidth is the starting value; a result
            // below min is ignored and the size stays as it was.
            double width = (double.IsNaN(c.Width) ? c.ActualWidth : c.Width) - offset;
            if (width >= min)
            {
                c.Width = width;
            }
        }

        protected void UpdateHeight(double offset, double min)
        {
            var c = ItemContainer;
            double height = (double.IsNaN(c.Height) ? c.ActualHeight : c.Height) - offset;
            if (height >= min)
            {
                c.Height = height;
            }
        }

        /// <summary>
        /// 左边移动 offset（移动后宽度不小于 min）
        /// </summary>
        protected void UpdateLeft(double offset, double min)
        {
            var c = ItemContainer;
            double width = double.IsNaN(c.Width) ? c.ActualWidth : c.Width;
            // Moving the edge outward (a negative offset) is always allowed; moving it inward is
            // allowed only while the remaining width still reaches min.
            if (width - offset >= min || offset < 0)
            {
                c.Left += offset;
            }
        }

        protected void UpdateTop(double offset, double min)
        {
            var c = ItemContainer;
            double height = double.IsNaN(c.Height) ? c.ActualHeight : c.Height;
            if (height - offset >= min || offset < 0)
            {
                c.Top += offset;
            }
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];

        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = new Size(10, 10);
            // Each thumb is centred on its corner, half outside the item; a thumb that was never
            // created is skipped.
            _topLeftThumb?.Arrange(new Rect(new Point(-size.Width / 2, -size.Height / 2), size));
            _bottomRightThumb?.Arrange(new Rect(new Point(finalSize.Width - size.Width / 2, finalSize.Height - size.Height / 2), size));
            // The 60 x 20 label sits just below the item, centred horizontally.
            Container.Arrange(new Rect(new Point(finalSize.Width / 2 - 30, finalSize.Height), new Size(60, 20)));
            return finalSize;
        }
    }
}
