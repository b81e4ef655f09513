/*
 * Keeps a text box and a double Value in step in both directions: typing valid invariant-culture
 * text sets Value, and setting Value rewrites the text. Coercion clamps Value to the
 * Minimum..Maximum range, and every change raises the bubbling ValueChanged routed event. The
 * _syncing flag stops each direction from triggering the other. Losing focus rewrites the text
 * from Value, so input that cannot be parsed is discarded.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 数字输入框：Value 与文字同步，值变化时触发 ValueChanged
    /// </summary>
    public class NumericBox : TextBox
    {
        /// <summary>
        /// True while one side is being written from the other. OnValueChanged and OnTextChanged
        /// check it so that neither update starts the other again.
        /// </summary>
        private bool _syncing;

        /// <summary>
        /// Binds two-way by default, so a bound view-model property receives the values the user
        /// types.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(NumericBox),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericBox), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericBox), new PropertyMetadata(double.MaxValue));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(NumericBox));

        /// <summary>
        /// 数值
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// 数值变化
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public NumericBox()
        {
            Text = "0";
        }

        /// <summary>
        /// Clamps to the range: with Minimum 0 and Maximum 100, 150 becomes 100 and −5 becomes 0.
        /// Changing Minimum or Maximum does not coerce the current Value again here.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (NumericBox)d;
            double v = (double)baseValue;
            return Math.Min(box.Maximum, Math.Max(box.Minimum, v));
        }

        /// <summary>
        /// When the change came from typing, the text is left as typed, so "1.50" is not rewritten
        /// to "1.5" during the edit. The event is raised in both cases.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericBox)d;
            if (!box._syncing)
            {
                box._syncing = true;
                box.Text = ((double)e.NewValue).ToString(CultureInfo.InvariantCulture);
                box._syncing = false;
            }
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_syncing)
            {
                return;
            }
            // Text that does not parse, such as an empty box or "1,5", leaves Value unchanged. If
            // a typed value is clamped, the box keeps showing the typed number until it loses
            // focus.
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                _syncing = true;
                Value = v;
                _syncing = false;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // 非法输入时恢复为当前值
            Text = Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
