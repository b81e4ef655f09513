// Stand-in for RichCanvas (outside WPF library, not served here): RichItemContainer, the container of one item on the canvas.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace RichCanvas
{
    /// <summary>
    /// Holds one item of a RichItemsControl at (Left, Top). A click selects it; a mouse drag raises
    /// DragStarted/DragDelta/DragCompleted and, when IsDraggable, moves it. Scale mirrors or stretches it.
    /// </summary>
    public class RichItemContainer : ContentControl
    {
        private Point _dragStart;
        private Point _dragLast;
        private bool _isDragging;

        static RichItemContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichItemContainer), new FrameworkPropertyMetadata(typeof(RichItemContainer)));
        }

        public static readonly DependencyProperty TopProperty =
            DependencyProperty.Register(nameof(Top), typeof(double), typeof(RichItemContainer),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => Canvas.SetTop((UIElement)d, (double)e.NewValue)));

        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.Register(nameof(Left), typeof(double), typeof(RichItemContainer),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => Canvas.SetLeft((UIElement)d, (double)e.NewValue)));

        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register(nameof(Scale), typeof(Point), typeof(RichItemContainer),
                new FrameworkPropertyMetadata(new Point(1, 1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScaleChanged));

        /// <summary>Scale of the item along X and Y (a negative value mirrors it).</summary>
        public Point Scale
        {
            get { return (Point)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RichItemContainer),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.Register(nameof(IsSelectable), typeof(bool), typeof(RichItemContainer), new PropertyMetadata(true));

        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.Register(nameof(IsDraggable), typeof(bool), typeof(RichItemContainer), new PropertyMetadata(true));

        public bool IsDraggable
        {
            get { return (bool)GetValue(IsDraggableProperty); }
            set { SetValue(IsDraggableProperty, value); }
        }

        public static readonly RoutedEvent DragStartedEvent = Thumb.DragStartedEvent.AddOwner(typeof(RichItemContainer));

        public event DragStartedEventHandler DragStarted
        {
            add { AddHandler(DragStartedEvent, value); }
            remove { RemoveHandler(DragStartedEvent, value); }
        }

        public static readonly RoutedEvent DragDeltaEvent = Thumb.DragDeltaEvent.AddOwner(typeof(RichItemContainer));

        public event DragDeltaEventHandler DragDelta
        {
            add { AddHandler(DragDeltaEvent, value); }
            remove { RemoveHandler(DragDeltaEvent, value); }
        }

        public static readonly RoutedEvent DragCompletedEvent = Thumb.DragCompletedEvent.AddOwner(typeof(RichItemContainer));

        public event DragCompletedEventHandler DragCompleted
        {
            add { AddHandler(DragCompletedEvent, value); }
            remove { RemoveHandler(DragCompletedEvent, value); }
        }

        /// <summary>The RichItemsControl this container belongs to.</summary>
        private RichItemsControl Host
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as RichItemsControl; }
        }

        private IInputElement DragSpace
        {
            get { return (IInputElement)VisualTreeHelper.GetParent(this) ?? this; }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (IsSelectable)
            {
                Host?.SelectContainer(this, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            }
            _dragStart = _dragLast = e.GetPosition(DragSpace);
            _isDragging = CaptureMouse();
            if (_isDragging)
            {
                var position = e.GetPosition(this);
                RaiseEvent(new DragStartedEventArgs(position.X, position.Y));
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_isDragging)
            {
                return;
            }
            var position = e.GetPosition(DragSpace);
            var delta = position - _dragLast;
            _dragLast = position;
            if (IsDraggable)
            {
                Left += delta.X;
                Top += delta.Y;
            }
            RaiseEvent(new DragDeltaEventArgs(delta.X, delta.Y));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            EndDrag(false);
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            EndDrag(true);
        }

        private void EndDrag(bool canceled)
        {
            if (!_isDragging)
            {
                return;
            }
            _isDragging = false;
            var total = _dragLast - _dragStart;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            RaiseEvent(new DragCompletedEventArgs(total.X, total.Y, canceled));
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (RichItemContainer)d;
            var scale = (Point)e.NewValue;
            container.RenderTransformOrigin = new Point(0.5, 0.5);
            container.RenderTransform = new ScaleTransform(scale.X, scale.Y);
        }
    }
}
