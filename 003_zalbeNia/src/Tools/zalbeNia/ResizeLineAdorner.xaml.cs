/*
 * A resize adorner with just two corner thumbs. Their drag handlers pick, from the signs of the
 * adorned container's Scale, which edges move and whether each drag delta is negated.
 * ArrangeOverride places the thumbs and the Container panel, swapping or moving them when Scale.X
 * or Scale.Y is below 1. The drag handlers and ArrangeOverride must agree on which corner each
 * thumb occupies.
 */
using Panuon.WPF;
using RichCanvas;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace zalbeNia
{
    public class ResizeLineAdorner:ResizeAdorner
    {
        /// <summary>
        /// Only the top-left and bottom-right thumbs are created, so this adorner resizes through
        /// two diagonal corners alone.
        /// </summary>
        public ResizeLineAdorner(UIElement adornedElement):base(adornedElement)
        {
            AddTopLeftThumb();
            AddBottomRightThumb();
        }
        /// <summary>
        /// Four branches cover Scale.Y and Scale.X each being below 1 or not. When both are below
        /// 1, or neither is, width and height get the negated deltas and Top stays. In the two
        /// mixed cases, width gets the negated horizontal delta, height gets the raw vertical
        /// delta, and Top moves by that same vertical delta.
        /// </summary>
        protected override void BottomRightThumbDrag(object sender, DragDeltaEventArgs e)
        {
            var thumb= (Thumb)sender;           
            var deltaHorizontal = e.HorizontalChange;
            var deltaVertical = e.VerticalChange;
            if (ItemContainer.Scale.Y < 1)
            {
                if (ItemContainer.Scale.X < 1)
                {
                    UpdateWidth(-deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(-deltaVertical, thumb.DesiredSize.Height);
                    
                }
                else
                {
                    UpdateWidth(-deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(deltaVertical, thumb.DesiredSize.Height);
                    UpdateTop(deltaVertical, thumb.DesiredSize.Height);
                }

            }
            else
            {
                if (ItemContainer.Scale.X < 1)
                {
                    UpdateWidth(-deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(deltaVertical, thumb.DesiredSize.Height);
                    UpdateTop(deltaVertical, thumb.DesiredSize.Height);
                }
                else
                {
                    UpdateHeight(-deltaVertical, thumb.DesiredSize.Height);
                    UpdateWidth(-deltaHorizontal, thumb.DesiredSize.Width);
                }
            }
            
        }
        /// <summary>
        /// When Scale.X and Scale.Y are both below 1, or both not, all four of width, height, top
        /// and left move with the raw deltas. In the mixed cases only width and left take the raw
        /// horizontal delta, and height takes the negated vertical delta while Top stays.
        /// </summary>
        protected override void TopLeftThumbDrag(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            var deltaHorizontal= e.HorizontalChange;
            var deltaVertical = e.VerticalChange;
            
            if (ItemContainer.Scale.Y< 1)
            {
                if (ItemContainer.Scale.X < 1)
                {
                    UpdateWidth(deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(deltaVertical, thumb.DesiredSize.Width);
                    UpdateTop(deltaVertical, thumb.DesiredSize.Width);
                    UpdateLeft(deltaHorizontal, thumb.DesiredSize.Width);
                   
                }
                else
                {
                    UpdateWidth(deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateLeft(deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(-deltaVertical, thumb.DesiredSize.Height);
                }
                
            }
            else
            {
                if (ItemContainer.Scale.X < 1)
                {
                    UpdateWidth(deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateLeft(deltaHorizontal, thumb.DesiredSize.Width);                    
                    UpdateHeight(-deltaVertical, thumb.DesiredSize.Height);
                }
                else
                {
                    UpdateWidth(deltaHorizontal, thumb.DesiredSize.Width);
                    UpdateHeight(deltaVertical, thumb.DesiredSize.Width);
                    UpdateTop(deltaVertical, thumb.DesiredSize.Width);
                    UpdateLeft(deltaHorizontal, thumb.DesiredSize.Width);                   
                }                
            }          
        }

        /// <summary>
        /// Thumbs are a fixed 10x10. With Scale.X below 1 the two thumbs trade corners, so the
        /// bottom-right thumb sits at the origin. For a 200x100 child, the far thumb goes at (190,
        /// 90).
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The cast throws InvalidCastException unless the adorned element is a
            // RichItemContainer.
            var child = (RichItemContainer)AdornedElement;
            var desiredSize = new Size(10, 10);
            if (child.Scale.X < 1)
            {
                _bottomRightThumb.Arrange(new Rect(new Point(0, 0), desiredSize));
                _topLeftThumb.Arrange(new Rect(new Point(child.Width - desiredSize.Width, child.Height - desiredSize.Height), desiredSize));
            }
            else
            {
                _topLeftThumb.Arrange(new Rect(new Point(0, 0), desiredSize));
                _bottomRightThumb.Arrange(new Rect(new Point(child.Width - desiredSize.Width, child.Height - desiredSize.Height), desiredSize));
            }
            // The 60x20 Container is centred horizontally at x = Width / 2 - 30. A 200-wide child
            // gives x = 70.
            var gSize = new Size(60, 20);
            

            // With Scale.Y below 1 the Container sits exactly its own height above the element at
            // y = -20. Otherwise it sits just below, at y = Height.
            if (child.Scale.Y < 1)
            {
                
                Container.Arrange(new Rect(new Point(child.Width / 2.0-30, -20), gSize)); 
                
            }
            else
            {
                Container.Arrange(new Rect(new Point(child.Width / 2.0-30, child.Height), gSize));
            }          
            return finalSize;

        }
    }
}
