/*
 * Draws one hub's module layout from a ScreenHubVm data context. It paints the hub background,
 * then each module filled with its colour and labelled with text chosen by the hub's TextType bit
 * flags, then the hub's wiring polylines, then a border that turns red when HubStatus is 0. It
 * listens to PropertyChanged on the hub and on every module in its ModuleList, and subscribes
 * again when ModuleList is replaced. Each notification resizes the control to the hub and queues a
 * repaint, moved to the UI thread when raised elsewhere.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 一个Hub（箱体）的模块拼点框图：模块填色、卡片文字、模块连线（DataContext：ScreenHubVm）
    /// </summary>
    public class ScreenHubModuleControl : FrameworkElement
    {
        /// <summary>
        /// Hub标题（L{Ldu}P{Port}H{Hub}），同时是 ScreenBodyVm.HubVmDict 的键
        /// </summary>
        public string HubTitle { get; set; }

        public ScreenHubModuleControl()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private ScreenHubVm Hub => DataContext as ScreenHubVm;

        /// <summary>
        /// Detaches from the old hub and its modules before attaching to the new one, so changes on
        /// a hub that has been swapped out no longer redraw this control.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ScreenHubVm oldHub)
            {
                oldHub.PropertyChanged -= Hub_PropertyChanged;
                Watch(oldHub, false);
            }
            if (e.NewValue is ScreenHubVm hub)
            {
                hub.PropertyChanged += Hub_PropertyChanged;
                Watch(hub, true);
            }
            Refresh();
        }

        /// <summary>
        /// 模块颜色/文字变化时也重绘
        /// </summary>
        private void Watch(ScreenHubVm hub, bool on)
        {
            // Removing the handler before adding it keeps at most one handler per module, even
            // when Watch runs again on the same list.
            if (hub.ModuleList == null)
            {
                return;
            }
            foreach (var module in hub.ModuleList)
            {
                module.PropertyChanged -= Hub_PropertyChanged;
                if (on)
                {
                    module.PropertyChanged += Hub_PropertyChanged;
                }
            }
        }

        private void Hub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A replaced ModuleList brings new module objects, and they must be subscribed for
            // their own colour or text changes to repaint.
            if (sender is ScreenHubVm hub && e.PropertyName == nameof(ScreenHubVm.ModuleList))
            {
                Watch(hub, true);
            }
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new System.Action(Refresh));
                return;
            }
            Refresh();
        }

        private void Refresh()
        {
            var hub = Hub;
            if (hub != null)
            {
                // The control's size follows the hub, so the layout gives it the hub's dimensions.
                Width = hub.Width;
                Height = hub.Height;
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var hub = Hub;
            if (hub == null)
            {
                return;
            }
            var hubRect = new Rect(0, 0, hub.Width, hub.Height);
            dc.DrawRectangle(new SolidColorBrush(hub.FillColor), null, hubRect);

            int textType = hub.TextType;
            if (hub.ModuleList != null)
            {
                // Draws from a copy of the module list taken when the loop starts.
                foreach (var module in hub.ModuleList.ToList())
                {
                    // 网格（模块边框）按 ShowTile 绘制
                    var rect = new Rect(module.PosX, module.PosY, module.Width, module.Height);
                    dc.DrawRectangle(new SolidColorBrush(module.FillColor), hub.ShowTile ? CzControlPaintingHelper.KBorderPen : null, rect);
                    string text = ModuleText(module, textType);
                    if (!string.IsNullOrEmpty(text))
                    {
                        // The text size is a sixth of the module's smaller side, with a minimum of
                        // 6. A 48x36 module gets size 6, and a 90x60 module gets 10.
                        double size = System.Math.Max(6, System.Math.Min(module.Width, module.Height) / 6.0);
                        DrawHelper.CenterText(dc, this, text, rect, size, new SolidColorBrush(module.FrontColor));
                    }
                }
            }

            if (hub.LineData != null)
            {
                var linePen = new Pen(CzControlPaintingHelper.KLineBrush, 1.5);
                // Lines with fewer than two points are skipped. Each remaining polyline is drawn
                // as segments between consecutive points.
                foreach (var line in hub.LineData.Where(t => t.IsVisible && t.Points.Count > 1))
                {
                    for (int i = 1; i < line.Points.Count; i++)
                    {
                        dc.DrawLine(linePen, line.Points[i - 1], line.Points[i]);
                    }
                }
            }

            // 状态0：报警标红
            var border = hub.HubStatus == 0 ? new Pen(CzControlPaintingHelper.KErrorForeground, 2) : new Pen(CzControlPaintingHelper.KBorderBackground, 1.5);
            // The border is drawn last, so it sits above the modules and the lines.
            dc.DrawRectangle(null, border, hubRect);
        }

        /// <summary>
        /// 按显示类型组合卡片文字
        /// </summary>
        private static string ModuleText(LedModuleVm module, int textType)
        {
            // Each selected flag adds its part on a new line. The temperature, voltage and pixel
            // parts are added only when they are not empty. Trimming '\n' removes the leading
            // break when the title flag is off: with the title and temperature flags, "A1" and
            // "35C" give "A1\n35C", and with the temperature flag alone the result is "35C".
            var sb = new StringBuilder();
            if ((textType & (int)CzModuleDesc.CardNum) > 0)
            {
                sb.Append(module.Title);
            }
            if ((textType & (int)CzModuleDesc.ModuleTempDesc) > 0 && !string.IsNullOrEmpty(module.TempDesc))
            {
                sb.Append('\n').Append(module.TempDesc);
            }
            if ((textType & (int)CzModuleDesc.SignalVoltageDesc) > 0 && !string.IsNullOrEmpty(module.VoltDesc))
            {
                sb.Append('\n').Append(module.VoltDesc);
            }
            if ((textType & (int)CzModuleDesc.PixelErrorDesc) > 0 && !string.IsNullOrEmpty(module.PixelDesc))
            {
                sb.Append('\n').Append(module.PixelDesc);
            }
            return sb.ToString().Trim('\n');
        }
    }
}
