// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): FormGroup, a labelled form field with a message.
using System.Windows;
using System.Windows.Controls;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Header above the field's content and a message under it, shown in red when ValidateResult is Error.
    /// </summary>
    public class FormGroup : HeaderedContentControl
    {
        static FormGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormGroup), new FrameworkPropertyMetadata(typeof(FormGroup)));
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(FormGroup), new PropertyMetadata(null));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty ValidateResultProperty =
            DependencyProperty.Register(nameof(ValidateResult), typeof(ValidateResult), typeof(FormGroup), new PropertyMetadata(ValidateResult.Default));

        public ValidateResult ValidateResult
        {
            get { return (ValidateResult)GetValue(ValidateResultProperty); }
            set { SetValue(ValidateResultProperty, value); }
        }
    }
}
