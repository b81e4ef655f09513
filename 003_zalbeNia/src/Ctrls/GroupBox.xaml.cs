/*
 * Content control that carries a Title string dependency property, null by default, next to its
 * content; the class itself only stores and exposes that value.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia
{
    public partial class GroupBox : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(GroupBox), new PropertyMetadata(null));

        public GroupBox()
        {
            InitializeComponent();
        }
      
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
