// Stand-in for RichCanvas (outside WPF library, not served here): RichItemsControl, a zoomable, scrollable canvas of selectable items.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RichCanvas
{
    /// <summary>
    /// Lays its items out on a canvas in RichItemContainers. Ctrl+wheel zooms (Scale within MinScale..MaxScale), the wheel
    /// scrolls (by ScrollFactor; TranslateOffset follows the scroll position and Scrolling is raised), a click selects an item
    /// into SelectedItems (Ctrl adds when CanSelectMultipleItems), and with SelectionEnabled a drag on the empty canvas
    /// selects the items inside the drawn rectangle.
    /// </summary>
    [TemplatePart(Name = ScrollViewerPartName, Type = typeof(ScrollViewer))]
    [TemplatePart(Name = HostPartName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = SelectionRectanglePartName, Type = typeof(Rectangle))]
    public class RichItemsControl : ItemsControl
    {
        private const string ScrollViewerPartName = "PART_ScrollViewer";
        private const string HostPartName = "PART_Host";
        private const string SelectionRectanglePartName = "PART_SelectionRectangle";
        private const double ZoomStep = 1.1;

        private ScrollViewer _scrollViewer;
        private FrameworkElement _host;
        private Rectangle _selectionRectangle;
        private Point? _selectionStart;

        static RichItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichItemsControl), new FrameworkPropertyMetadata(typeof(RichItemsControl)));
        }

        #region Properties

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(RichItemsControl),
                new PropertyMetadata(null, OnSelectedItemsChanged));

        /// <summary>The list the selected items are kept in (the caller's own list, bound in).</summary>
        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register(nameof(Scale), typeof(double), typeof(RichItemsControl),
                new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public static readonly DependencyProperty MinScaleProperty =
            DependencyProperty.Register(nameof(MinScale), typeof(double), typeof(RichItemsControl), new PropertyMetadata(0.1));

        public double MinScale
        {
            get { return (double)GetValue(MinScaleProperty); }
            set { SetValue(MinScaleProperty, value); }
        }

        public static readonly DependencyProperty MaxScaleProperty =
            DependencyProperty.Register(nameof(MaxScale), typeof(double), typeof(RichItemsControl), new PropertyMetadata(10d));

        public double MaxScale
        {
            get { return (double)GetValue(MaxScaleProperty); }
            set { SetValue(MaxScaleProperty, value); }
        }

        public static readonly DependencyProperty ScrollFactorProperty =
            DependencyProperty.Register(nameof(ScrollFactor), typeof(double), typeof(RichItemsControl), new PropertyMetadata(1d));

        /// <summary>How far one wheel notch scrolls (below 1 slower, above 1 faster).</summary>
        public double ScrollFactor
        {
            get { return (double)GetValue(ScrollFactorProperty); }
            set { SetValue(ScrollFactorProperty, value); }
        }

        public static readonly DependencyProperty TranslateOffsetProperty =
            DependencyProperty.Register(nameof(TranslateOffset), typeof(Point), typeof(RichItemsControl),
                new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTranslateOffsetChanged));

        /// <summary>Scroll position of the canvas.</summary>
        public Point TranslateOffset
        {
            get { return (Point)GetValue(TranslateOffsetProperty); }
            set { SetValue(TranslateOffsetProperty, value); }
        }

        public static readonly DependencyProperty CanSelectMultipleItemsProperty =
            DependencyProperty.Register(nameof(CanSelectMultipleItems), typeof(bool), typeof(RichItemsControl), new PropertyMetadata(false));

        public bool CanSelectMultipleItems
        {
            get { return (bool)GetValue(CanSelectMultipleItemsProperty); }
            set { SetValue(CanSelectMultipleItemsProperty, value); }
        }

        public static readonly DependencyProperty SelectionEnabledProperty =
            DependencyProperty.Register(nameof(SelectionEnabled), typeof(bool), typeof(RichItemsControl), new PropertyMetadata(false));

        /// <summary>A drag on the empty canvas draws a rectangle that selects the items inside it.</summary>
        public bool SelectionEnabled
        {
            get { return (bool)GetValue(SelectionEnabledProperty); }
            set { SetValue(SelectionEnabledProperty, value); }
        }

        public static readonly RoutedEvent ScrollingEvent =
            EventManager.RegisterRoutedEvent(nameof(Scrolling), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RichItemsControl));

        public event RoutedEventHandler Scrolling
        {
            add { AddHandler(ScrollingEvent, value); }
            remove { RemoveHandler(ScrollingEvent, value); }
        }

        #endregion

        #region Containers

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RichItemContainer;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RichItemContainer();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (RichItemContainer)element;
            Canvas.SetLeft(container, container.Left);
            Canvas.SetTop(container, container.Top);
            container.IsSelected = SelectedItems != null && SelectedItems.Contains(item);
        }

        #endregion

        #region Template, zoom and scroll

        public override void OnApplyTemplate()
        {
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
            base.OnApplyTemplate();
            _scrollViewer = GetTemplateChild(ScrollViewerPartName) as ScrollViewer;
            _host = GetTemplateChild(HostPartName) as FrameworkElement;
            _selectionRectangle = GetTemplateChild(SelectionRectanglePartName) as Rectangle;
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange == 0 && e.VerticalChange == 0)
            {
                return;
            }
            TranslateOffset = new Point(_scrollViewer.HorizontalOffset, _scrollViewer.VerticalOffset);
            RaiseEvent(new RoutedEventArgs(ScrollingEvent, this));
        }

        private static void OnTranslateOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RichItemsControl)d;
            var offset = (Point)e.NewValue;
            if (control._scrollViewer == null)
            {
                return;
            }
            if (control._scrollViewer.HorizontalOffset != offset.X)
            {
                control._scrollViewer.ScrollToHorizontalOffset(offset.X);
            }
            if (control._scrollViewer.VerticalOffset != offset.Y)
            {
                control._scrollViewer.ScrollToVerticalOffset(offset.Y);
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                var scale = e.Delta > 0 ? Scale * ZoomStep : Scale / ZoomStep;
                Scale = System.Math.Max(MinScale, System.Math.Min(MaxScale, scale));
                e.Handled = true;
            }
            else if (_scrollViewer != null)
            {
                var step = -e.Delta * ScrollFactor;
                if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                {
                    _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + step);
                }
                else
                {
                    _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + step);
                }
                e.Handled = true;
            }
        }

        #endregion

        #region Selection

        /// <summary>Selects the item of a clicked container: alone, or added/removed with Ctrl when several may be selected.</summary>
        internal void SelectContainer(RichItemContainer container, bool toggle)
        {
            var list = SelectedItems;
            var item = ItemContainerGenerator.ItemFromContainer(container);
            if (list == null || item == DependencyProperty.UnsetValue)
            {
                container.IsSelected = true;
                return;
            }
            if (toggle && CanSelectMultipleItems)
            {
                if (list.Contains(item))
                {
                    list.Remove(item);
                }
                else
                {
                    list.Add(item);
                }
            }
            else if (!list.Contains(item))
            {
                list.Clear();
                list.Add(item);
            }
            SyncContainers();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || _host == null)
            {
                return;
            }
            SelectedItems?.Clear();
            SyncContainers();
            if (SelectionEnabled && CaptureMouse())
            {
                _selectionStart = e.GetPosition(_host);
                UpdateSelectionRectangle(new Rect(_selectionStart.Value, _selectionStart.Value));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_selectionStart.HasValue)
            {
                UpdateSelectionRectangle(new Rect(_selectionStart.Value, e.GetPosition(_host)));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!_selectionStart.HasValue)
            {
                return;
            }
            var area = new Rect(_selectionStart.Value, e.GetPosition(_host));
            _selectionStart = null;
            ReleaseMouseCapture();
            UpdateSelectionRectangle(Rect.Empty);

            var list = SelectedItems;
            foreach (var item in Items)
            {
                if (!(ItemContainerGenerator.ContainerFromItem(item) is RichItemContainer container) || !container.IsSelectable)
                {
                    continue;
                }
                var bounds = new Rect(container.Left, container.Top, container.ActualWidth, container.ActualHeight);
                if (area.IntersectsWith(bounds))
                {
                    if (list != null)
                    {
                        if (!list.Contains(item))
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        container.IsSelected = true;
                    }
                    if (!CanSelectMultipleItems)
                    {
                        break;
                    }
                }
            }
            SyncContainers();
            e.Handled = true;
        }

        private void UpdateSelectionRectangle(Rect area)
        {
            if (_selectionRectangle == null)
            {
                return;
            }
            if (area.IsEmpty)
            {
                _selectionRectangle.Visibility = Visibility.Collapsed;
                return;
            }
            Canvas.SetLeft(_selectionRectangle, area.X);
            Canvas.SetTop(_selectionRectangle, area.Y);
            _selectionRectangle.Width = area.Width;
            _selectionRectangle.Height = area.Height;
            _selectionRectangle.Visibility = Visibility.Visible;
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RichItemsControl)d;
            if (e.OldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= control.SelectedItems_CollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += control.SelectedItems_CollectionChanged;
            }
            control.SyncContainers();
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncContainers();
        }

        /// <summary>Marks each container selected exactly when its item is in SelectedItems.</summary>
        private void SyncContainers()
        {
            var list = SelectedItems;
            if (list == null)
            {
                return;
            }
            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is RichItemContainer container)
                {
                    container.IsSelected = list.Contains(item);
                }
            }
        }

        #endregion
    }
}
