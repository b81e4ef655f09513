/*
 * Shows modal message boxes, a bottom-right notice, a check-box confirmation and a wait window,
 * taking captions and texts from ResourceHelper. Every UI call goes through OnUi, which runs it on
 * the application dispatcher and blocks a background caller until it returns. GetOwner turns the
 * sender, a window or any element, into the window the box should belong to. The wait window runs
 * on its own STA thread with its own dispatcher, so it keeps animating while the calling thread is
 * busy; the caller must Close the handler it gets, or use the Action overloads.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using Panuon.WPF.UI;
using Panuon.WPF.UI.Configurations;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using zalbeNia.PopWindow;

namespace zalbeNia.Common
{
    /// <summary>
    /// 消息框：警告、提示、确认、等待、通知
    /// </summary>
    public static class MsgBoxHelper
    {
        #region 警告/提示/确认

        /// <summary>
        /// 错误码警告
        /// </summary>
        public static void WarningBox(object sender, EErrorCode code)
        {
            // The resource key is built from the enum member name, so a member named Timeout reads
            // "EErrorCode_Timeout"; a missing key shows the key text itself.
            WarningBox(sender, ResourceHelper.GetString($"EErrorCode_{code}"));
        }

        /// <summary>
        /// 文字警告
        /// </summary>
        public static void WarningBox(object sender, string message)
        {
            OnUi(() => Show(sender, message, ResourceHelper.GetString("Key_警告"), MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        /// <summary>
        /// 消息提示
        /// </summary>
        public static void InfoBox(object sender, EMessageCode code = EMessageCode.Info_SETTING_SUCCESS)
        {
            OnUi(() => Show(sender, MessageText(code), ResourceHelper.GetString("Key_提示"), MessageBoxButton.OK, MessageBoxImage.Information));
        }

        /// <summary>
        /// 确认（确定/取消）
        /// </summary>
        public static MessageBoxResult ConfirmBox(object sender, EMessageCode code)
        {
            return OnUi(() => Show(sender, MessageText(code), ResourceHelper.GetString("Key_确认"), MessageBoxButton.OKCancel, MessageBoxImage.Question));
        }

        /// <summary>
        /// 询问（确定/取消）
        /// </summary>
        public static MessageBoxResult QuestionBox(object sender, EMessageCode code)
        {
            return OnUi(() => Show(sender, MessageText(code), ResourceHelper.GetString("Key_提示"), MessageBoxButton.OKCancel, MessageBoxImage.Question));
        }

        /// <summary>
        /// 带勾选项的确认：确定→OK；勾选后取消→No；取消→Cancel
        /// </summary>
        public static MessageBoxResult SelectedConfirmBox(Window owner, string checkText, string message)
        {
            // ShowDialog returning true gives OK. Otherwise the tick state on the content picks No
            // over Cancel, so cancelling with the box ticked returns No.
            return OnUi(() =>
            {
                var setting = new MessageBoxXSetting
                {
                    OKButtonContent = ResourceHelper.GetString("Key_确定"),
                    CancelButtonContent = ResourceHelper.GetString("Key_取消"),
                    ContentTemplate = CheckBoxContentTemplate(),
                };
                var win = new MessageCheckBoxWindow(message, new[] { checkText }, ResourceHelper.GetString("Key_提示"),
                    MessageBoxButton.OKCancel, MessageBoxIcon.Question, owner, setting);
                win.SizeToContent = SizeToContent.WidthAndHeight;
                win.ResizeMode = ResizeMode.NoResize;
                if (win.ShowDialog() == true)
                {
                    return MessageBoxResult.OK;
                }
                // If the content is not a MessageCheckBoxContent, the tick cannot be read and the
                // result is Cancel.
                var content = win.Content as MessageCheckBoxContent;
                return content != null && content.IsCheck ? MessageBoxResult.No : MessageBoxResult.Cancel;
            });
        }

        /// <summary>
        /// 通知（右下角显示，数秒后自动关闭）
        /// </summary>
        public static void ShowNoticeBox(object sender, EMessageCode code)
        {
            OnUi(() =>
            {
                var owner = GetOwner(sender);
                var area = SystemParameters.WorkArea;
                // Topmost with ShowActivated false keeps the notice above other windows without
                // taking focus from the current one.
                var win = new Window
                {
                    Title = ResourceHelper.GetString("Key_提示"),
                    WindowStyle = WindowStyle.ToolWindow,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    Topmost = true,
                    ShowActivated = false,
                    Content = new TextBlock { Text = MessageText(code), Margin = new Thickness(20), MaxWidth = 360, TextWrapping = TextWrapping.Wrap },
                };
                // An owner is attached only when it is visible, because WPF refuses an owner
                // window that has not been shown.
                if (owner != null && owner.IsVisible)
                {
                    win.Owner = owner;
                }
                // Position is set in Loaded because ActualWidth and ActualHeight are only known
                // after layout. For example, a 1920x1040 work area and a 300x80 window give Left
                // 1610 and Top 950.
                win.Loaded += (s, e) =>
                {
                    win.Left = area.Right - win.ActualWidth - 10;
                    win.Top = area.Bottom - win.ActualHeight - 10;
                };
                // The timer ticks on this UI dispatcher and closes the window after five seconds;
                // it stops itself first so Tick fires only once.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    win.Close();
                };
                win.Show();
                timer.Start();
            });
        }

        #endregion

        #region 等待框

        /// <summary>
        /// 等待框（调用者处理完后 Close）
        /// </summary>
        public static IPendingHandler PendingBox(object sender)
        {
            return PendingBox(sender, ResourceHelper.GetString("EPendingCode_Loading"));
        }

        /// <summary>
        /// 等待框（调用者处理完后 Close）
        /// </summary>
        public static IPendingHandler PendingBox(object sender, EPendingCode code)
        {
            return PendingBox(sender, ResourceHelper.GetString($"EPendingCode_{code}"));
        }

        /// <summary>
        /// 显示等待框并执行，执行完毕后关闭
        /// </summary>
        public static void PendingBox(object sender, Action action)
        {
            RunPending(PendingBox(sender), action);
        }

        /// <summary>
        /// 显示等待框并执行，执行完毕后关闭
        /// </summary>
        public static void PendingBox(object sender, Action action, EPendingCode code)
        {
            RunPending(PendingBox(sender, code), action);
        }

        /// <summary>
        /// finally closes the wait window even when the action throws; the exception still reaches
        /// the caller.
        /// </summary>
        private static void RunPending(IPendingHandler handler, Action action)
        {
            try
            {
                action?.Invoke();
            }
            finally
            {
                handler.Close();
            }
        }

        private static IPendingHandler PendingBox(object sender, string message)
        {
            // Owner geometry is read on the UI thread. A missing, hidden or minimized owner yields
            // null, which centres the wait window on the screen instead.
            Rect? ownerRect = OnUi(() =>
            {
                var owner = GetOwner(sender);
                if (owner != null && owner.IsVisible && owner.WindowState != WindowState.Minimized)
                {
                    return (Rect?)new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
                }
                return null;
            });
            return new PendingHandler(message, ownerRect);
        }

        /// <summary>
        /// 等待框：在独立的UI线程中显示，调用线程忙碌时仍可刷新
        /// </summary>
        private class PendingHandler : IPendingHandler
        {
            /// <summary>
            /// _lock guards _win and _closed, which both the wait thread and the caller of Close
            /// touch. _closed may become true before the window exists.
            /// </summary>
            private readonly object _lock = new object();
            private Window _win;
            private bool _closed;

            public PendingHandler(string message, Rect? ownerRect)
            {
                // ready lets the constructor return once the window is shown or skipped, waiting
                // at most 3000 ms. After that the constructor returns anyway, and the lock handles
                // a window that arrives late.
                var ready = new ManualResetEventSlim(false);
                var thread = new Thread(() =>
                {
                    var win = new Window
                    {
                        WindowStyle = WindowStyle.None,
                        ResizeMode = ResizeMode.NoResize,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ShowInTaskbar = false,
                        Topmost = true,
                        WindowStartupLocation = ownerRect == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.Manual,
                        Content = new StackPanel
                        {
                            Margin = new Thickness(24, 16, 24, 16),
                            Children =
                            {
                                new TextBlock { Text = message, Margin = new Thickness(0, 0, 0, 10), HorizontalAlignment = HorizontalAlignment.Center },
                                new ProgressBar { IsIndeterminate = true, Width = 200, Height = 6 },
                            }
                        },
                    };
                    // Centring happens in Loaded using the owner rectangle captured earlier. For
                    // example, owner Left 100 and Width 800 with a 300-wide window give Left 100 +
                    // (800 - 300) / 2 = 350.
                    if (ownerRect is Rect r)
                    {
                        win.Loaded += (s, e) =>
                        {
                            win.Left = r.Left + (r.Width - win.ActualWidth) / 2;
                            win.Top = r.Top + (r.Height - win.ActualHeight) / 2;
                        };
                    }
                    // Closing the window shuts down this thread's dispatcher, which ends
                    // Dispatcher.Run and lets the thread finish.
                    win.Closed += (s, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    bool shown = false;
                    // If Close already ran, the window is never shown and Dispatcher.Run is
                    // skipped, so the thread ends at once.
                    lock (_lock)
                    {
                        _win = win;
                        if (!_closed)
                        {
                            win.Show();
                            shown = true;
                        }
                    }
                    ready.Set();
                    if (shown)
                    {
                        Dispatcher.Run();
                    }
                });
                // WPF windows need an STA thread. IsBackground keeps this thread from holding the
                // process open.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.Wait(3000);
            }

            /// <summary>
            /// Only the first call acts; later calls return at once. The window is closed through
            /// its own thread's dispatcher, since only that thread may touch it. If the window does
            /// not exist yet, setting _closed keeps it from ever being shown.
            /// </summary>
            public void Close()
            {
                lock (_lock)
                {
                    if (_closed)
                    {
                        return;
                    }
                    _closed = true;
                    var win = _win;
                    if (win != null)
                    {
                        win.Dispatcher.BeginInvoke(new Action(() => win.Close()));
                    }
                }
            }
        }

        #endregion

        #region 内部

        private static string MessageText(EMessageCode code)
        {
            // This key uses the numeric value, unlike error and pending codes, which use the
            // member name; a member with value 12 reads "EMessageCode_12".
            return ResourceHelper.GetString("EMessageCode_" + ((int)code).ToString());
        }

        private static MessageBoxResult Show(object sender, string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // A visible owner makes the box modal to that window; otherwise the box is shown
            // without an owner.
            var owner = GetOwner(sender);
            if (owner != null && owner.IsVisible)
            {
                return MessageBox.Show(owner, message, caption, button, image);
            }
            return MessageBox.Show(message, caption, button, image);
        }

        /// <summary>
        /// 由sender（窗口、控件）找到所属窗口
        /// </summary>
        private static Window GetOwner(object sender)
        {
            // Lookup order: the sender itself if it is a window, then the window hosting the
            // element, then the application's active window, then MainWindow. The result is null
            // when there is no Application or none of these is found.
            if (sender is Window w)
            {
                return w;
            }
            if (sender is DependencyObject d)
            {
                var win = Window.GetWindow(d);
                if (win != null)
                {
                    return win;
                }
            }
            var app = Application.Current;
            if (app == null)
            {
                return null;
            }
            return app.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? app.MainWindow;
        }

        private static void OnUi(Action action)
        {
            OnUi(() => { action(); return true; });
        }

        private static T OnUi<T>(Func<T> func)
        {
            // With no application dispatcher, or when already on the UI thread, the function runs
            // inline. Otherwise Invoke runs it on the UI thread and blocks until it returns.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return func();
            }
            return dispatcher.Invoke(func);
        }

        /// <summary>
        /// 勾选确认框的内容模板：消息、勾选项、确定/取消
        /// </summary>
        private static DataTemplate CheckBoxContentTemplate()
        {
            // The template is parsed from XAML on every call. It binds Message, ChoiceText0 and
            // IsCheck of the data it is given, with IsCheck two-way so the tick is written back.
            string xaml =
                "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                "<StackPanel Margin=\"20,16,20,0\" MinWidth=\"280\">" +
                "<TextBlock Text=\"{Binding Message}\" TextWrapping=\"Wrap\" MaxWidth=\"420\" />" +
                "<CheckBox Content=\"{Binding ChoiceText0}\" IsChecked=\"{Binding IsCheck, Mode=TwoWay}\" Margin=\"0,12,0,0\" />" +
                "</StackPanel></DataTemplate>";
            return (DataTemplate)XamlReader.Parse(xaml);
        }

        #endregion
    }
}
