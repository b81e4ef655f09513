/*
 * Overlays a name on an adorned element through one ContentPresenter, built from the given data
 * template, which is the adorner's only visual child. The content is the hub title when the
 * element is a ScreenHubModuleControl, and the element's Name otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 模块/箱体名称的装饰层（模板：TitleAdornerTemplate）
    /// </summary>
    public class TileNameAdorner : Adorner
    {
        private readonly VisualCollection _visuals;

        internal ContentPresenter Container { get; }

        public TileNameAdorner(UIElement adornedElement, DataTemplate template) : base(adornedElement)
        {
            IsHitTestVisible = false;
            Container = new ContentPresenter
            {
                ContentTemplate = template,
                Content = adornedElement is ScreenHubModuleControl hub ? hub.HubTitle : (adornedElement as FrameworkElement)?.Name,
            };
            _visuals = new VisualCollection(this) { Container };
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index) => _visuals[index];

        protected override Size MeasureOverride(Size constraint)
        {
            Container.Measure(constraint);
            // The adorner takes the adorned element's rendered size, and ArrangeOverride stretches
            // the presenter over that whole area.
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Container.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
