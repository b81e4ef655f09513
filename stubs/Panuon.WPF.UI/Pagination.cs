// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): Pagination, a page switcher.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Panuon.WPF;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Previous/next buttons around "current / total"; changing CurrentPage raises CurrentPageChanged.
    /// </summary>
    [TemplatePart(Name = PreviousPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = NextPartName, Type = typeof(ButtonBase))]
    public class Pagination : Control
    {
        private const string PreviousPartName = "PART_Previous";
        private const string NextPartName = "PART_Next";

        private ButtonBase _previousButton;
        private ButtonBase _nextButton;
        private bool _turningPage;

        static Pagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pagination), new FrameworkPropertyMetadata(typeof(Pagination)));
        }

        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register(nameof(CurrentPage), typeof(int), typeof(Pagination),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentPageChanged));

        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public static readonly DependencyProperty TotalPageProperty =
            DependencyProperty.Register(nameof(TotalPage), typeof(int), typeof(Pagination),
                new PropertyMetadata(1, (d, e) => ((Pagination)d).UpdateButtons()));

        public int TotalPage
        {
            get { return (int)GetValue(TotalPageProperty); }
            set { SetValue(TotalPageProperty, value); }
        }

        public static readonly RoutedEvent CurrentPageChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(CurrentPageChanged), RoutingStrategy.Bubble,
                typeof(SelectedValueChangedRoutedEventHandler<int>), typeof(Pagination));

        public event SelectedValueChangedRoutedEventHandler<int> CurrentPageChanged
        {
            add { AddHandler(CurrentPageChangedEvent, value); }
            remove { RemoveHandler(CurrentPageChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_previousButton != null)
            {
                _previousButton.Click -= PreviousButton_Click;
            }
            if (_nextButton != null)
            {
                _nextButton.Click -= NextButton_Click;
            }
            base.OnApplyTemplate();
            _previousButton = GetTemplateChild(PreviousPartName) as ButtonBase;
            _nextButton = GetTemplateChild(NextPartName) as ButtonBase;
            if (_previousButton != null)
            {
                _previousButton.Click += PreviousButton_Click;
            }
            if (_nextButton != null)
            {
                _nextButton.Click += NextButton_Click;
            }
            UpdateButtons();
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage > 1)
            {
                TurnPage(CurrentPage - 1);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                TurnPage(CurrentPage + 1);
            }
        }

        /// <summary>
        /// Sets the page from a button and raises CurrentPageChanged once the binding has passed the new page on,
        /// so that handlers reading the bound value see it.
        /// </summary>
        private void TurnPage(int page)
        {
            var oldPage = CurrentPage;
            _turningPage = true;
            try
            {
                SetCurrentValue(CurrentPageProperty, page);
            }
            finally
            {
                _turningPage = false;
            }
            RaiseEvent(new SelectedValueChangedRoutedEventArgs<int>(CurrentPageChangedEvent, oldPage, CurrentPage));
        }

        private void UpdateButtons()
        {
            if (_previousButton != null)
            {
                _previousButton.IsEnabled = CurrentPage > 1;
            }
            if (_nextButton != null)
            {
                _nextButton.IsEnabled = CurrentPage < TotalPage;
            }
        }

        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pagination = (Pagination)d;
            pagination.UpdateButtons();
            if (pagination._turningPage)
            {
                return;
            }
            pagination.RaiseEvent(new SelectedValueChangedRoutedEventArgs<int>(CurrentPageChangedEvent, (int)e.OldValue, (int)e.NewValue));
        }
    }
}
