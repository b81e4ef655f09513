/*
 * Code-behind for a canvas view that draws a screen layout from NewStructVm and keeps its module
 * status up to date. The constructor binds the view model, subscribes DrawScreen and
 * UpdateLduStatus to its events, and creates the status worker. DrawScreen clears the canvas,
 * re-adds hubs, modules, a hub box and lines with a margin offset, and then fits the drawing
 * through ResizeCanvas. Mouse-wheel zoom and ResizeCanvas share scalePercent. On Loaded, local
 * data is read and then the first background status update is started.
 */
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.NewStruct.ViewModel;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace zalbeNia.UserControls.Maintain
{
    /// <summary>
    /// Interaction logic for NewStruct.xaml
    /// </summary>
    public partial class NewStruct : MenuPageControl
    {
        private NewStructVm _viewModel;
        /// <summary>
        /// Created by InitWorker in the constructor, so it is non-null before Loaded or any
        /// UpdateLduEvent reaches UpdateLduStatus.
        /// </summary>
        private BackgroundWorker _updateLduWorker = null;

        /// <summary>
        /// Current zoom in percent, where 100 is 1:1; ResizeCanvas resets it on every redraw, and
        /// each wheel step multiplies it.
        /// </summary>
        double scalePercent = 100.0;
        //越大，拖得越远
        private const double canvasMaxScale = 350.0;
        /// <summary>
        /// Zoom limits in percent; a wheel step that would leave the 5–350 range is ignored, not
        /// clamped.
        /// </summary>
        private const double canvasMinScale = 5.0;
        private const int canvasMargin = 10;
        /// <summary>
        /// Offset added to every element's left and top so the drawing does not touch the canvas
        /// edge.
        /// </summary>
        private const int canvasMarginLeft = 5;

        public NewStruct()
        {
            InitializeComponent();
            _viewModel = new NewStructVm();
            // 手动创建委托并订阅
            _viewModel.DrawScreenEvent += DrawScreen;
            _viewModel.UpdateLduEvent += UpdateLduStatus;
            this.DataContext = _viewModel;

            InitWorker();
        }

        #region  拖拽
        private void Border_Leave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        #endregion 拖拽

        #region  Canvas滚轮事件
        private void Border_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A zero delta would divide by zero in the sign computation below.
            if (e.Delta == 0)
            {
                return;
            }
            var canvasLocation = e.GetPosition(outside);

            // Integer division turns the delta into ±1, so each notch changes zoom by 5% of its
            // current value: Delta 120 gives 1.05, taking 100% to 105%, and Delta -120 gives 0.95.
            var zoomPercentChange = e.Delta / Math.Abs(e.Delta) * 0.05 + 1;
            var scaleNew = scalePercent * zoomPercentChange;
            // An out-of-range step leaves both the zoom and e.Handled untouched; for example, at
            // 5% a step down gives 4.75 and is rejected.
            if (scaleNew < canvasMinScale || scaleNew > canvasMaxScale)
            {
                return;
            }
            scalePercent = scaleNew;
            ScaleTransform scale = new ScaleTransform(scaleNew / 100, scaleNew / 100, 0, 0);

            // As a LayoutTransform, the scale changes the canvas's measured size; each step
            // replaces the previous transform with the new absolute scale.
            mainCv.LayoutTransform = scale;
            e.Handled = true;
        }
        #endregion  Canvas滚轮事件

        public override EErrorCode RefreshData()
        {
            return _viewModel.RefreshScreen();
        }

        #region  重绘图形尝试

        /// <summary>
        /// Replaces the RenderTransform group's children with one uniform scale that fits the
        /// drawing into the canvas; the cast requires RenderTransform to be a TransformGroup.
        /// Example: a canvas of 800×600 and a drawing of 1590×290 with margin 10 give scaleX 0.5
        /// and scaleY 2, so the scale is 0.5 and scalePercent is 50. If any size is not positive,
        /// the group is left empty and scalePercent stays 100.
        /// </summary>
        private void ResizeCanvas(double shapeWidth, double shapeHeight, double margin)
        {
            TransformGroup transforms = (TransformGroup)mainCv.RenderTransform;
            transforms.Children.Clear();
            scalePercent = 100.0;

            if (shapeWidth > 0 && shapeHeight > 0 && mainCv.ActualWidth > 0 && mainCv.ActualHeight > 0)
            {
                double scaleX = mainCv.ActualWidth / (shapeWidth + margin);
                double scaleY = mainCv.ActualHeight / (shapeHeight + margin);
                double scale = Math.Min(scaleX, scaleY);
                scalePercent = scale * scalePercent;
                // Clamped to the same range as wheel zoom; 3.5 equals canvasMaxScale / 100.
                if (scalePercent > canvasMaxScale)
                {
                    scale = 3.5;
                    scalePercent = canvasMaxScale;
                }
                else if (scalePercent < canvasMinScale)
                {
                    scale = canvasMinScale / 100;
                    scalePercent = canvasMinScale;
                }
                transforms.Children.Add(new ScaleTransform(scale, scale, 0, 0));
            }
        }

        /// <summary>
        /// Rebuilds the whole canvas and is raised through DrawScreenEvent. Children added later
        /// paint on top, so the lines end up above hubs and modules.
        /// </summary>
        public void DrawScreen()
        {
            _viewModel.DrawScreenStructData();

            Point offset = new Point(canvasMarginLeft, canvasMarginLeft);
            var screenBodyVm = _viewModel.GetScreenBody();
            if (screenBodyVm == null)
            {
                // With no body, the canvas keeps its previous children, because the clear comes
                // after this check.
                return;
            }
            var adorn = AdornerLayer.GetAdornerLayer(this.mainCv);
            mainCv.Children.Clear();
            //1、合计端口 HUb 2、显示模块 3、业务连线
            if (screenBodyVm.HubList.Count > 0)
            {
                foreach (var item in screenBodyVm.HubList)
                {
                    mainCv.Children.Add(item);
                    // Hub positions come from the view-model dictionary keyed by title; a title
                    // with no entry throws KeyNotFoundException.
                    var hubVm = screenBodyVm.HubVmDict[item.HubTitle];
                    Canvas.SetLeft(item, hubVm.PosX + offset.X);
                    Canvas.SetTop(item, hubVm.PosY + offset.Y);
                }
            }
            if (screenBodyVm.LduList.Count > 0)
            {
                foreach (var item in screenBodyVm.LduList)
                {
                    mainCv.Children.Add(item);
                    Canvas.SetLeft(item, item.PosX + offset.X);
                    Canvas.SetTop(item, item.PosY + offset.Y);
                    item.DrawLDU(true);
                }
            }

            // A fresh hub box is created on each redraw, bound to ScreenHubs, with RenderControl
            // following RedrawBox; Z-index 99 lifts it above children with a lower Z-index.
            var control = new Components.PortHubBoxControl();
            control.DataContext = screenBodyVm.ScreenHubs;
            control.SetBinding(Components.PortHubBoxControl.RenderControlProperty, "RedrawBox");
            mainCv.Children.Add(control);

            Canvas.SetLeft(control, offset.X);
            Canvas.SetTop(control, offset.Y);
            Panel.SetZIndex(control, 99);

            if (screenBodyVm.LineList.Count > 0)
            {
                foreach (var item in screenBodyVm.LineList)
                {
                    mainCv.Children.Add(item);
                    // Lines get only the margin offset, so their own geometry supplies the
                    // positions.
                    Canvas.SetLeft(item, offset.X);
                    Canvas.SetTop(item, offset.Y);
                    item.RefreshLine(false, true);
                }
            }

            // Fitting uses mainCv.ActualWidth/ActualHeight, so before the first layout pass these
            // are 0 and no fit scale is added.
            ResizeCanvas(screenBodyVm.ScrWidth, screenBodyVm.ScrHeight, canvasMargin); //由于采用每个模块独自附加的方式
        }

        #endregion  重绘图形尝试

        private void SetMainLdu_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // OriginalSource is the innermost element clicked; a click whose DataContext is
                // not an LduItemDto is ignored.
                var ele = e.OriginalSource as FrameworkElement;
                if (ele!=null)
                {
                    var ldu = ele.DataContext as LduItemDto;
                    if (ldu == null)
                    {
                        return;
                    }
                    var id = ldu.Id;
                    _viewModel.SetMainLdu(id);
                }
            }
        }

        private void MenuPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Local data is loaded before the first status update starts.
            _viewModel.LoadLoacalData();
            this.UpdateLduStatus();
        }


        #region  定时更新屏幕状态

        public void UpdateLduStatus()
        {
            // RunWorkerAsync throws on a busy worker, so a request that arrives while an update
            // runs is dropped, not queued.
            if (!_updateLduWorker.IsBusy)
            {
                _updateLduWorker.RunWorkerAsync();
            }
        }

        private void InitWorker()
        {
            _updateLduWorker = new BackgroundWorker();
            _updateLduWorker.WorkerReportsProgress = false;
            //可取消  
            _updateLduWorker.WorkerSupportsCancellation = true;
            _updateLduWorker.DoWork += new DoWorkEventHandler(BgWorker_DoWork);
            _updateLduWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorker_RunWorkerCompleted);
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so the view model's status update executes off the UI
            // thread.
            _viewModel.UpdateLduStatus();
        }

        /// <summary>
        /// Nothing follows completion; another update starts only when UpdateLduStatus is called
        /// again.
        /// </summary>
        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion  定时更新屏幕状态
    }
}
