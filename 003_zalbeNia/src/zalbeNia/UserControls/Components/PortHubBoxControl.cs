/*
 * Paints every hub box of the whole screen as a gray bordered rectangle with its coordinate text,
 * using positions from a ScreenHubsVm data context. It subscribes to PropertyChanged on the
 * current view model and moves that subscription when the data context changes. Any property
 * change queues a repaint on the dispatcher, and a change to the RenderControl flag also forces a
 * repaint.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// 整屏的端口盒（箱体）图层（DataContext：ScreenHubsVm）
    /// </summary>
    public class PortHubBoxControl : FrameworkElement
    {
        /// <summary>
        /// 重绘标记（绑定 ScreenHubsVm.RedrawBox）
        /// </summary>
        public static readonly DependencyProperty RenderControlProperty =
            DependencyProperty.Register("RenderControl", typeof(bool), typeof(PortHubBoxControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool RenderControl
        {
            get => (bool)GetValue(RenderControlProperty);
            set => SetValue(RenderControlProperty, value);
        }

        public PortHubBoxControl()
        {
            // Unsubscribing from the old view model stops a replaced view model from repainting
            // this control.
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is ScreenHubsVm oldVm)
                {
                    oldVm.PropertyChanged -= Vm_PropertyChanged;
                }
                if (e.NewValue is ScreenHubsVm vm)
                {
                    vm.PropertyChanged += Vm_PropertyChanged;
                }
                InvalidateVisual();
            };
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the repaint on the UI thread, so changes raised on other threads
            // can trigger it.
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!(DataContext is ScreenHubsVm vm) || !vm.IsVisible || vm.HubList == null)
            {
                return;
            }
            var fill = new SolidColorBrush(CzControlPaintingHelper.KGrayColor);
            foreach (var box in vm.HubList)
            {
                var rect = new Rect(box.PosX, box.PosY, box.Width, box.Height);
                dc.DrawRectangle(fill, CzControlPaintingHelper.KBorderPen, rect);
                // The text size is Height / 2.5, with a minimum of 6. A box 20 high gets size 8,
                // and a box 10 high gets 6.
                if (!string.IsNullOrEmpty(box.Coordinate) && box.Height > 0)
                {
                    DrawHelper.CenterText(dc, this, box.Coordinate, rect, System.Math.Max(6, box.Height / 2.5), CzControlPaintingHelper.KControlTextForeground);
                }
            }
        }
    }
}
