// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): attached settings of a WindowX used as a modal dialog.
using System.Windows;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Attached settings that make a WindowX show a row of dialog buttons (OK/Cancel/Yes/No) under its content.
    /// </summary>
    public static class WindowXModalDialog
    {
        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.RegisterAttached("Buttons", typeof(MessageBoxButton), typeof(WindowXModalDialog),
                new PropertyMetadata(MessageBoxButton.OK, OnDialogPropertyChanged));

        public static readonly DependencyProperty OKButtonContentProperty =
            DependencyProperty.RegisterAttached("OKButtonContent", typeof(object), typeof(WindowXModalDialog),
                new PropertyMetadata(null, OnDialogPropertyChanged));

        public static readonly DependencyProperty CancelButtonContentProperty =
            DependencyProperty.RegisterAttached("CancelButtonContent", typeof(object), typeof(WindowXModalDialog),
                new PropertyMetadata(null, OnDialogPropertyChanged));

        public static readonly DependencyProperty YesButtonContentProperty =
            DependencyProperty.RegisterAttached("YesButtonContent", typeof(object), typeof(WindowXModalDialog),
                new PropertyMetadata(null, OnDialogPropertyChanged));

        public static readonly DependencyProperty NoButtonContentProperty =
            DependencyProperty.RegisterAttached("NoButtonContent", typeof(object), typeof(WindowXModalDialog),
                new PropertyMetadata(null, OnDialogPropertyChanged));

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.RegisterAttached("ButtonStyle", typeof(Style), typeof(WindowXModalDialog),
                new PropertyMetadata(null, OnDialogPropertyChanged));

        public static readonly DependencyProperty InverseButtonsSequenceProperty =
            DependencyProperty.RegisterAttached("InverseButtonsSequence", typeof(bool), typeof(WindowXModalDialog),
                new PropertyMetadata(false, OnDialogPropertyChanged));

        public static readonly DependencyProperty DefaultButtonProperty =
            DependencyProperty.RegisterAttached("DefaultButton", typeof(DefaultButton), typeof(WindowXModalDialog),
                new PropertyMetadata(DefaultButton.YesOK, OnDialogPropertyChanged));

        public static MessageBoxButton GetButtons(DependencyObject obj) => (MessageBoxButton)obj.GetValue(ButtonsProperty);
        public static void SetButtons(DependencyObject obj, MessageBoxButton value) => obj.SetValue(ButtonsProperty, value);

        public static object GetOKButtonContent(DependencyObject obj) => obj.GetValue(OKButtonContentProperty);
        public static void SetOKButtonContent(DependencyObject obj, object value) => obj.SetValue(OKButtonContentProperty, value);

        public static object GetCancelButtonContent(DependencyObject obj) => obj.GetValue(CancelButtonContentProperty);
        public static void SetCancelButtonContent(DependencyObject obj, object value) => obj.SetValue(CancelButtonContentProperty, value);

        public static object GetYesButtonContent(DependencyObject obj) => obj.GetValue(YesButtonContentProperty);
        public static void SetYesButtonContent(DependencyObject obj, object value) => obj.SetValue(YesButtonContentProperty, value);

        public static object GetNoButtonContent(DependencyObject obj) => obj.GetValue(NoButtonContentProperty);
        public static void SetNoButtonContent(DependencyObject obj, object value) => obj.SetValue(NoButtonContentProperty, value);

        public static Style GetButtonStyle(DependencyObject obj) => (Style)obj.GetValue(ButtonStyleProperty);
        public static void SetButtonStyle(DependencyObject obj, Style value) => obj.SetValue(ButtonStyleProperty, value);

        public static bool GetInverseButtonsSequence(DependencyObject obj) => (bool)obj.GetValue(InverseButtonsSequenceProperty);
        public static void SetInverseButtonsSequence(DependencyObject obj, bool value) => obj.SetValue(InverseButtonsSequenceProperty, value);

        public static DefaultButton GetDefaultButton(DependencyObject obj) => (DefaultButton)obj.GetValue(DefaultButtonProperty);
        public static void SetDefaultButton(DependencyObject obj, DefaultButton value) => obj.SetValue(DefaultButtonProperty, value);

        private static void OnDialogPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WindowX)?.UpdateDialogButtons();
        }
    }
}
