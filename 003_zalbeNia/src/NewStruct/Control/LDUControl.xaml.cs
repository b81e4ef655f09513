/*
 * Defines a second WPF user control with the same pair of dependency properties, registered
 * against its own type so their defaults and values are kept separate from any other control's.
 */
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.NewStruct
{
    /// <summary>
    /// LDUControl.xaml 的交互逻辑
    /// </summary>
    public partial class LDUControl : UserControl
    {
        public LDUControl()
        {
            InitializeComponent();
        }


        public System.Windows.Thickness RectBorderThickness
        {
            get { return (System.Windows.Thickness)GetValue(RectBorderThicknessProperty); }
            set { SetValue(RectBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty RectBorderThicknessProperty =
            DependencyProperty.Register("RectBorderThickness", typeof(System.Windows.Thickness), typeof(LDUControl),
                new PropertyMetadata(new System.Windows.Thickness(1)));

        public double TitleHeight
        {
            get => (double)GetValue(TitleHeightProperty);
            set => SetValue(TitleHeightProperty, value);
        }
        /// <summary>
        /// The default is the double literal 60d because the metadata value must match the
        /// registered type; an int 60 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty TitleHeightProperty =
            DependencyProperty.Register(
                "TitleHeight", typeof(double), typeof(LDUControl), new PropertyMetadata(60d));
    }
}
