// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): Carousel, shows one item at a time.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Shows the item at CurrentIndex, with previous/next buttons that step through the items.
    /// </summary>
    [TemplatePart(Name = PreviousPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = NextPartName, Type = typeof(ButtonBase))]
    public class Carousel : ItemsControl
    {
        private const string PreviousPartName = "PART_Previous";
        private const string NextPartName = "PART_Next";

        static Carousel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Carousel), new FrameworkPropertyMetadata(typeof(Carousel)));
        }

        public static readonly DependencyProperty CurrentIndexProperty =
            DependencyProperty.Register(nameof(CurrentIndex), typeof(int), typeof(Carousel),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Carousel)d).UpdateCurrentItem()));

        public int CurrentIndex
        {
            get { return (int)GetValue(CurrentIndexProperty); }
            set { SetValue(CurrentIndexProperty, value); }
        }

        private static readonly DependencyPropertyKey CurrentItemPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(CurrentItem), typeof(object), typeof(Carousel), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentItemProperty = CurrentItemPropertyKey.DependencyProperty;

        /// <summary>The item at CurrentIndex (null when out of range).</summary>
        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild(PreviousPartName) is ButtonBase previous)
            {
                previous.Click += (s, e) => Step(-1);
            }
            if (GetTemplateChild(NextPartName) is ButtonBase next)
            {
                next.Click += (s, e) => Step(1);
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateCurrentItem();
        }

        private void Step(int offset)
        {
            if (Items.Count == 0)
            {
                return;
            }
            CurrentIndex = ((CurrentIndex + offset) % Items.Count + Items.Count) % Items.Count;
        }

        private void UpdateCurrentItem()
        {
            var index = CurrentIndex;
            SetValue(CurrentItemPropertyKey, index >= 0 && index < Items.Count ? Items[index] : null);
        }
    }
}
