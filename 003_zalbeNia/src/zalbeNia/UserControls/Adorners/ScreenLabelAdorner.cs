/*
 * Shows content over a WPF element through a ContentPresenter, which is the adorner's only visual
 * child. Code with internal access supplies that content through Container, and each arrange pass
 * stretches the presenter over the whole adorner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace zalbeNia.UserControls.Adorners
{
    public class ScreenLabelAdorner : Adorner
    {
        VisualCollection _visualCollection;
        internal ContentPresenter Container { get; set; }
        protected Image ItemContainer
        {
            // This is a direct cast, so reading it throws InvalidCastException when the adorned
            // element is not an Image.
            get { return (Image)AdornedElement; }
        }

        public ScreenLabelAdorner(UIElement adornedElement) : base(adornedElement)
        {
            Container = new ContentPresenter();
            _visualCollection = new VisualCollection(this);
            _visualCollection.Add(Container);
        }

        protected override int VisualChildrenCount
        {
            get { return _visualCollection.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter is given the full final rectangle, so its content lays out over the
            // entire adorned area.
            Container.Arrange(new Rect(finalSize));
            return base.ArrangeOverride(finalSize);
        }

        private bool IsValid(double width, double height)
        {
            return (width != 0) && (height != 0)
                   && !Double.IsNaN(height) && !Double.IsNaN(width);
        }
    }
}
