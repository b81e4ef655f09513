/*
 * Defines a WPF user control carrying two dependency properties, a border thickness of 1 on every
 * side and a title height of 60 by default; the wrappers only read and write the dependency
 * property store.
 */
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.NewStruct
{
    /// <summary>
    /// DVIControl.xaml 的交互逻辑
    /// </summary>
    public partial class DVIControl : UserControl
    {
        public DVIControl()
        {
            InitializeComponent();
        }


        public System.Windows.Thickness RectBorderThickness
        {
            get { return (System.Windows.Thickness)GetValue(RectBorderThicknessProperty); }
            set { SetValue(RectBorderThicknessProperty, value); }
        }
        /// <summary>
        /// Each instance starts with this Thickness of 1 on all four sides until a local value,
        /// style or binding replaces it.
        /// </summary>
        public static readonly DependencyProperty RectBorderThicknessProperty =DependencyProperty.Register("RectBorderThickness",typeof(System.Windows.Thickness),typeof(DVIControl), new PropertyMetadata(new System.Windows.Thickness(1)));
        public double TitleHeight
        {
            get => (double)GetValue(TitleHeightProperty);
            set => SetValue(TitleHeightProperty, value);
        }
        public static readonly DependencyProperty TitleHeightProperty =  DependencyProperty.Register(
                "TitleHeight",typeof(double),typeof(DVIControl),new PropertyMetadata(60d));


    }
}
