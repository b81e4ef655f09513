/*
 * A popup that, when AutoClose is on, closes itself once the pointer is no longer over its
 * content. A single DispatcherTimer is armed when the popup opens or when AutoClose turns on. On
 * each tick, after CloseDelay milliseconds, the popup stays open while the mouse is over Child.
 * Otherwise the timer stops and IsOpen is set to false.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 弹出框：AutoClose 为 true 时，鼠标不在弹出内容上 CloseDelay 毫秒后自动关闭
    /// </summary>
    public class PopupEx : Popup
    {
        /// <summary>
        /// Created once per instance and reused, it repeats every Interval until a tick stops it,
        /// so the mouse check runs again each period.
        /// </summary>
        private readonly DispatcherTimer _closeTimer;

        /// <summary>
        /// Defaults to false, and changes go through OnAutoCloseChanged, so toggling it arms or
        /// stops the timer at once, even while the popup is open.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register(nameof(AutoClose), typeof(bool), typeof(PopupEx), new PropertyMetadata(false, OnAutoCloseChanged));

        /// <summary>
        /// Read only when the timer is armed, so a new value applies from the next StartClose and
        /// not mid-countdown.
        /// </summary>
        public static readonly DependencyProperty CloseDelayProperty =
            DependencyProperty.Register(nameof(CloseDelay), typeof(int), typeof(PopupEx), new PropertyMetadata(1000));

        /// <summary>
        /// 是否自动关闭
        /// </summary>
        public bool AutoClose
        {
            get => (bool)GetValue(AutoCloseProperty);
            set => SetValue(AutoCloseProperty, value);
        }

        /// <summary>
        /// 自动关闭的延时（毫秒）
        /// </summary>
        public int CloseDelay
        {
            get => (int)GetValue(CloseDelayProperty);
            set => SetValue(CloseDelayProperty, value);
        }

        public PopupEx()
        {
            _closeTimer = new DispatcherTimer();
            _closeTimer.Tick += CloseTimer_Tick;
        }

        private static void OnAutoCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popup = (PopupEx)d;
            if ((bool)e.NewValue)
            {
                popup.StartClose();
            }
            else
            {
                popup._closeTimer.Stop();
            }
        }

        private void StartClose()
        {
            // Stopping before setting Interval restarts the countdown from now instead of
            // continuing an earlier one.
            _closeTimer.Stop();
            // Negative delays clamp to zero: a CloseDelay of -500 gives a zero interval, so the
            // first tick is due at once.
            _closeTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(0, CloseDelay));
            _closeTimer.Start();
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            if (AutoClose)
            {
                StartClose();
            }
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            // Covers a tick that arrives after AutoClose was cleared.
            if (!AutoClose)
            {
                _closeTimer.Stop();
                return;
            }
            // 鼠标仍在弹出内容上：继续等待
            if (Child != null && Child.IsMouseOver)
            {
                return;
            }
            // Stopping here means a later OnOpened starts a fresh countdown.
            _closeTimer.Stop();
            IsOpen = false;
        }
    }
}
