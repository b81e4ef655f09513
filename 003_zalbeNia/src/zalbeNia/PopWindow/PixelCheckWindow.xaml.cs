/*
 * Runs a pixel check on the screen and draws the result as an image. A query runs when the window
 * first renders and on refresh. A check sends the command, waits in a ProcessWindow, and queries
 * again if that succeeds. Every successful query and each zoom step raises the view model's
 * DrawEvent, which this window handles by rebuilding the drawing from ScreenDrawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 像点检测：下发检测、显示异常模块与异常像点
    /// </summary>
    public partial class PixelCheckWindow : WindowX
    {
        private PixelCheckVm _viewModel;

        public PixelCheckWindow()
        {
            InitializeComponent();

            _viewModel = new PixelCheckVm();
            _viewModel.DrawEvent += (s, e) => DrawScreen();
            this.DataContext = _viewModel;
        }

        private void WinContentRendered(object sender, EventArgs e)
        {
            QueryResult(this);
        }

        private void BtnClick_Refresh(object sender, RoutedEventArgs e)
        {
            QueryResult(sender);
        }

        private void BtnClick_Check(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.DoPixelCheck();
            }, EPendingCode.Setting);
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }

            ProcessWindow processDlg = new ProcessWindow();
            processDlg.DataContext = new ProgressDialogVm(new List<long>(), EProcessType.PixelCheck);
            processDlg.Owner = this;
            // Results are queried again only when the progress dialog returns true; a cancel or
            // failure leaves the previous drawing.
            if (processDlg.ShowDialog() == true)
            {
                QueryResult(sender);
            }
        }

        private void BtnClick_Bigger(object sender, RoutedEventArgs e)
        {
            // Doubles the ratio and redraws at once; Smaller halves it the same way.
            _viewModel.RejustRadio(_viewModel.Ratio * 2);
            _viewModel.DrawEvent?.Invoke(this, EventArgs.Empty);
        }

        private void BtnClick_Smaller(object sender, RoutedEventArgs e)
        {
            _viewModel.RejustRadio(_viewModel.Ratio / 2);
            _viewModel.DrawEvent?.Invoke(this, EventArgs.Empty);
        }

        private void QueryResult(object sender)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.QueryData();
            }, EPendingCode.Querying);
            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                return;
            }
            // Controls are updated before drawing. On failure neither runs and the old picture
            // stays.
            _viewModel.UpdateControls();
            _viewModel.DrawEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 按 ScreenDrawing 绘制屏体：模块网格、异常模块、异常像点
        /// </summary>
        private void DrawScreen()
        {
            var drawing = _viewModel.ScreenDrawing;
            var group = new DrawingGroup();
            using (var dc = group.Open())
            {
                double dot = drawing.DotSize;
                // The outline is at least 1 by 1, so an empty or unsized drawing still shows a
                // frame.
                var outline = new Rect(0, 0, Math.Max(1, drawing.ActualWidth), Math.Max(1, drawing.ActualHeight));
                dc.DrawRectangle(CzControlPaintingHelper.KCanvasBackground, new Pen(Brushes.Gray, 1), outline);
                var gridPen = new Pen(Brushes.DimGray, 0.5);
                // A zero or negative module size would stop the loop from advancing, so the guard
                // skips the grid. Lines fall at each multiple strictly inside the area: a width of
                // 320 with modules 64 wide gives lines at 64, 128, 192 and 256.
                if (drawing.ModuleWidth > 0)
                {
                    for (double x = drawing.ModuleWidth; x < drawing.ActualWidth; x += drawing.ModuleWidth)
                    {
                        dc.DrawLine(gridPen, new Point(x, 0), new Point(x, drawing.ActualHeight));
                    }
                }
                if (drawing.ModuleHeight > 0)
                {
                    for (double y = drawing.ModuleHeight; y < drawing.ActualHeight; y += drawing.ModuleHeight)
                    {
                        dc.DrawLine(gridPen, new Point(0, y), new Point(drawing.ActualWidth, y));
                    }
                }
                // Alpha 0x60 keeps the module fill translucent, so the grid lines beneath stay
                // visible.
                var moduleBrush = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xA5, 0x00));
                foreach (var mod in drawing.ModuleDrawing)
                {
                    // Positions are in dots and scaled by DotSize, while the size is ModuleWidth
                    // by ModuleHeight as given. With DotSize 2, a module at PosX 64 starts at x
                    // 128.
                    dc.DrawRectangle(moduleBrush, null, new Rect(mod.PosX * dot, mod.PosY * dot, drawing.ModuleWidth, drawing.ModuleHeight));
                }
                // Pixels are drawn after modules, so each red dot-sized square sits on top of its
                // module's fill.
                foreach (var pix in drawing.PixelDrawing)
                {
                    dc.DrawRectangle(Brushes.Red, null, new Rect(pix.PosX * dot, pix.PosY * dot, dot, dot));
                }
            }
            // A new DrawingImage replaces the old source on every redraw.
            imgScreen.Source = new DrawingImage(group);
        }
    }
}
