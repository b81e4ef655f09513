/*
 * Draws a line segment with a triangular arrow head placed at its midpoint. X1, Y1, X2, Y2 and
 * ArrowSize share one change callback that rebuilds the arrow head polygon and moves it on the
 * canvas. The Loaded handler runs the same routine once, so the head is placed even if none of
 * those values ever leaves its default. Stroke and StrokeThickness have no callback, so setting
 * them never moves the head.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace zalbeNia
{
    public partial class ArrowLine : UserControl
    {
        public static readonly DependencyProperty ArrowAngleProperty =
            DependencyProperty.Register("ArrowAngle", typeof(double), typeof(ArrowLine));

        /// <summary>
        /// Each endpoint coordinate defaults to 0.0 and sends every change through
        /// OnLinePropertyChanged, so the arrow head follows the line as it is edited.
        /// </summary>
        public static readonly DependencyProperty X1Property =
            DependencyProperty.Register("X1", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(0.0, OnLinePropertyChanged));

        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register("Y1", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(0.0, OnLinePropertyChanged));

        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register("X2", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(0.0, OnLinePropertyChanged));

        public static readonly DependencyProperty Y2Property =
            DependencyProperty.Register("Y2", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(0.0, OnLinePropertyChanged));

        /// <summary>
        /// Defaults to 1.0 with no change callback, so a new thickness never triggers
        /// UpdateArrowPosition.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(1.0, null));

        // 新增线段颜色属性
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ArrowLine),
                                        new PropertyMetadata(Brushes.Black));

        // 新增箭头尺寸属性
        public static readonly DependencyProperty ArrowSizeProperty =
            DependencyProperty.Register("ArrowSize", typeof(double), typeof(ArrowLine),
                                        new PropertyMetadata(10.0, OnLinePropertyChanged));

        public ArrowLine()
        {
            InitializeComponent();
            // Property callbacks fire only when a value changes, so a line left at its defaults
            // would never get arrow head points without this Loaded pass.
            Loaded += ArrowLine_Loaded;
        }

        private void ArrowLine_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateArrowPosition();
        }

        public double ArrowAngle
        {
            get => (double)GetValue(ArrowAngleProperty);
            set => SetValue(ArrowAngleProperty, value);
        }

        public double X1
        {
            get => (double)GetValue(X1Property);
            set => SetValue(X1Property, value);
        }

        public double Y1
        {
            get => (double)GetValue(Y1Property);
            set => SetValue(Y1Property, value);
        }

        public double X2
        {
            get => (double)GetValue(X2Property);
            set => SetValue(X2Property, value);
        }

        public double Y2
        {
            get => (double)GetValue(Y2Property);
            set => SetValue(Y2Property, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double ArrowSize
        {
            get => (double)GetValue(ArrowSizeProperty);
            set => SetValue(ArrowSizeProperty, value);
        }

        /// <summary>
        /// This static callback is shared by the geometry properties; the as-cast with a
        /// null-conditional call does nothing for any object that is not an ArrowLine.
        /// </summary>
        private static void OnLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ArrowLine)?.UpdateArrowPosition();
        }

        private void UpdateArrowPosition()
        {
            // 计算线段中点
            double midX = (X1 + X2) / 2;
            double midY = (Y1 + Y2) / 2;

            // 箭头尺寸
            double size = ArrowSize;

            // A new collection is built on each call. The triangle always points toward positive
            // X, with its tip at (size, size/2), and is not rotated to follow the line.
            arrowHead.Points = new PointCollection
            {
                new Point(0, 0),
                new Point(size, size / 2),
                new Point(0, size)
            };

            // Subtracting half the size centres the head's size-by-size box on the midpoint.
            // Example: X1=0, Y1=0, X2=100, Y2=40 and ArrowSize=10 give midpoint (50, 20), so Left
            // is 45 and Top is 15.
            arrowHead.SetValue(Canvas.LeftProperty, midX - size / 2);
            arrowHead.SetValue(Canvas.TopProperty, midY - size / 2);
        }
    }
}
