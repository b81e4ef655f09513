// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): WindowX, the window class zalbeNia's windows derive from.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// A plain WPF window. Set up with WindowXModalDialog it shows dialog buttons under its content;
    /// with InteropOwnersMask its owner is greyed out while it is open.
    /// </summary>
    [TemplatePart(Name = ButtonPanelPartName, Type = typeof(Panel))]
    public class WindowX : Window
    {
        private const string ButtonPanelPartName = "PART_ButtonPanel";

        private Panel _buttonPanel;
        private Adorner _ownerMask;

        static WindowX()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowX), new FrameworkPropertyMetadata(typeof(WindowX)));
        }

        public WindowX()
        {
            Loaded += (s, e) => ShowOwnerMask();
        }

        public static readonly DependencyProperty InteropOwnersMaskProperty =
            DependencyProperty.Register(nameof(InteropOwnersMask), typeof(bool), typeof(WindowX), new PropertyMetadata(false));

        /// <summary>Grey out the owner window while this window is open.</summary>
        public bool InteropOwnersMask
        {
            get { return (bool)GetValue(InteropOwnersMaskProperty); }
            set { SetValue(InteropOwnersMaskProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _buttonPanel = GetTemplateChild(ButtonPanelPartName) as Panel;
            UpdateDialogButtons();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            HideOwnerMask();
            base.OnClosed(e);
        }

        /// <summary>Rebuilds the dialog buttons from the WindowXModalDialog settings (none when Buttons was never set).</summary>
        internal void UpdateDialogButtons()
        {
            if (_buttonPanel == null)
            {
                return;
            }
            _buttonPanel.Children.Clear();
            if (ReadLocalValue(WindowXModalDialog.ButtonsProperty) == DependencyProperty.UnsetValue)
            {
                return;
            }

            var buttons = new List<Button>();
            switch (WindowXModalDialog.GetButtons(this))
            {
                case MessageBoxButton.OK:
                    buttons.Add(CreateButton(WindowXModalDialog.GetOKButtonContent(this) ?? "OK", true, DefaultButton.YesOK));
                    break;
                case MessageBoxButton.OKCancel:
                    buttons.Add(CreateButton(WindowXModalDialog.GetOKButtonContent(this) ?? "OK", true, DefaultButton.YesOK));
                    buttons.Add(CreateButton(WindowXModalDialog.GetCancelButtonContent(this) ?? "Cancel", false, DefaultButton.Cancel));
                    break;
                case MessageBoxButton.YesNo:
                    buttons.Add(CreateButton(WindowXModalDialog.GetYesButtonContent(this) ?? "Yes", true, DefaultButton.YesOK));
                    buttons.Add(CreateButton(WindowXModalDialog.GetNoButtonContent(this) ?? "No", false, DefaultButton.No));
                    break;
                case MessageBoxButton.YesNoCancel:
                    buttons.Add(CreateButton(WindowXModalDialog.GetYesButtonContent(this) ?? "Yes", true, DefaultButton.YesOK));
                    buttons.Add(CreateButton(WindowXModalDialog.GetNoButtonContent(this) ?? "No", false, DefaultButton.No));
                    buttons.Add(CreateButton(WindowXModalDialog.GetCancelButtonContent(this) ?? "Cancel", false, DefaultButton.Cancel));
                    break;
            }
            if (WindowXModalDialog.GetInverseButtonsSequence(this))
            {
                buttons.Reverse();
            }
            foreach (var button in buttons)
            {
                _buttonPanel.Children.Add(button);
            }
        }

        private Button CreateButton(object content, bool accept, DefaultButton which)
        {
            var button = new Button
            {
                Content = content,
                MinWidth = 75,
                Margin = new Thickness(5, 10, 5, 10),
                IsDefault = WindowXModalDialog.GetDefaultButton(this) == which,
                IsCancel = which == DefaultButton.Cancel,
            };
            var style = WindowXModalDialog.GetButtonStyle(this);
            if (style != null)
            {
                button.Style = style;
            }
            button.Click += (s, e) => CloseWith(accept);
            return button;
        }

        private void CloseWith(bool accept)
        {
            try
            {
                DialogResult = accept;
            }
            catch (System.InvalidOperationException)
            {
                //not shown as a dialog
                Close();
            }
        }

        private void ShowOwnerMask()
        {
            if (!InteropOwnersMask || _ownerMask != null || !(Owner?.Content is UIElement ownerContent))
            {
                return;
            }
            var layer = AdornerLayer.GetAdornerLayer(ownerContent);
            if (layer == null)
            {
                return;
            }
            _ownerMask = new MaskAdorner(ownerContent);
            layer.Add(_ownerMask);
        }

        private void HideOwnerMask()
        {
            if (_ownerMask == null)
            {
                return;
            }
            AdornerLayer.GetAdornerLayer(_ownerMask.AdornedElement)?.Remove(_ownerMask);
            _ownerMask = null;
        }

        /// <summary>Translucent cover over the owner's content.</summary>
        private class MaskAdorner : Adorner
        {
            private static readonly Brush MaskBrush = CreateMaskBrush();

            public MaskAdorner(UIElement adornedElement) : base(adornedElement)
            {
                IsHitTestVisible = true;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(MaskBrush, null, new Rect(AdornedElement.RenderSize));
            }

            private static Brush CreateMaskBrush()
            {
                var brush = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0));
                brush.Freeze();
                return brush;
            }
        }
    }
}
