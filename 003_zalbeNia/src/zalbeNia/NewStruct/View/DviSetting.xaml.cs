/*
 * Draws a grid of DVI rectangles on a canvas scaled to fit the scroll area, and lets the user drag
 * LDU items onto them. The view model raises RedrawEvent and ResetBtnEvent, which rebuild the
 * rectangles and move the add and delete buttons; resizing the scroll viewer also redraws.
 * DrawScreen calls ResizeCanvas first because ResizeCanvas sets the shared scalePercent field, and
 * every width, height, offset and button margin is multiplied by it. Dragging starts from an LDU
 * cell that is not yet in a DVI. Drag-over highlights the rectangle under the pointer, and a drop
 * records an undo entry, links the LDU to that DVI and adds it to the DVI's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zalbeNia.Common;
using zalbeNia.NewStruct.Control;
using zalbeNia.NewStruct.ViewModel;

namespace zalbeNia.NewStruct.View
{
    /// <summary>
    /// DviSetting.xaml 的交互逻辑
    /// </summary>
    public partial class DviSetting : UserControl
    {
        private DviSettingVm _viewModel;
        /// <summary>
        /// Only ResizeCanvas sets this: 100 when the scroll area is 60 or less wide, otherwise
        /// scale×100 clamped to 20..1000. It stays 0 until ResizeCanvas first sees a positive
        /// screen size, so rectangles drawn before then have zero size.
        /// </summary>
        private double scalePercent; // 画布缩放比例， 以100为基础值

        /// <summary>
        /// Bounds for scalePercent used by ResizeCanvas; 1000 pairs with scale 10 and 20 with scale
        /// 0.2.
        /// </summary>
        private const double canvasMaxScale = 1000;
        private const double canvasMinScale = 20;

        public DviSetting()
        {
            InitializeComponent();
            _viewModel = new DviSettingVm();
            // The view model reaches the canvas only through these two events, and the control
            // keeps no other link to it.
            _viewModel.RedrawEvent += DrawScreen;
            _viewModel.ResetBtnEvent += ResetBtnLocation;
            DataContext = _viewModel;
        }

        // 鼠标滚轮事件
        private void Border_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        #region 拖拽

        // ldu圆角的格子
        private void Ldu_Drop(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                var item = grid.DataContext as LduItemDto;
                // Only LDUs whose DviId is not positive can be dragged. DoDragDrop stores the item
                // under its own type, which is the key EhDrop looks up.
                if (!item.IsInDvi)
                {
                    DataObject dataObject = new DataObject(typeof(LduItemDto), item);
                    DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Link);
                }
            }
        }

        // 放置容器时
        private void EhDragOver(object sender, DragEventArgs e)
        {
            // The pointer position is taken relative to mainCv, the same space as
            // Canvas.GetLeft/GetTop, so it can be compared with each rectangle's bounds.
            Point point = e.GetPosition(mainCv);
            try
            {
                foreach (var child in mainCv.Children)
                {
                    DviRectControl rectControl = child as DviRectControl;
                    if (rectControl != null)
                    {
                        double left = Canvas.GetLeft(rectControl);
                        double top = Canvas.GetTop(rectControl);
                        double right = left + rectControl.Width;
                        double bottom = top + rectControl.Height;
                        // Edges are inclusive, so a point exactly on a shared border highlights
                        // both neighbouring rectangles; every other rectangle is reset to the
                        // canvas colour.
                        if (point.X >= left && point.X <= right && point.Y >= top && point.Y <= bottom)
                        {
                            rectControl.Background = CzControlPaintingHelper.KFocusackground;
                        }
                        else
                        {
                            rectControl.Background = CzControlPaintingHelper.KCanvasBackground;
                        }
                    }
                }
                e.Handled  = true;
            }
            catch (Exception)
            {
            }
        }

        // 放置dvi时
        private void EhDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(LduItemDto)))
                {
                    var item = (LduItemDto)e.Data.GetData(typeof(LduItemDto));
                    // Nothing happens unless the payload is an LduItemDto and the event source is
                    // a DviRectControl, so a drop on empty canvas changes no data.
                    DviRectControl rectControl = e.Source as DviRectControl;
                    if (rectControl != null)
                    {
                        // The undo entry is added before the LDU is changed.
                        _viewModel.AddRevokeOper(jalnoRo.Common.EnumFiles.EDviOperType.AddLduLink);
                        var dvi = rectControl.DataContext as DviItemDto;
                        // Setting DviId also raises IsInDvi, so the same LDU can no longer start a
                        // drag.
                        item.DviId = dvi.Id;
                        dvi.LduList.Add(item);
                        // Clears the highlight that EhDragOver left on the target.
                        rectControl.Background = CzControlPaintingHelper.KCanvasBackground;
                    }
                }
            }
            catch (Exception)
            {
            }

        }


        #endregion

        #region 方法

        /// <summary>
        /// Rebuilds every rectangle from _viewModel.DviList each time instead of updating the
        /// existing ones, then moves all four buttons to match the new scale.
        /// </summary>
        private void DrawScreen()
        {
            ResizeCanvas();
            // 清屏
            mainCv.Children.Clear();

            // 构建矩形
            foreach (var item in _viewModel.DviList)
            {
                DviRectControl rectControl = new DviRectControl();
                // The rectangle reports an LDU id, and the view model removes that binding.
                rectControl.DeleteEvent += (lduId) =>
                {
                    _viewModel.RemoveLduBinding(lduId);
                };
                // Example: CvDviWidth 100 at scalePercent 150 gives a width of 150.
                rectControl.Width = _viewModel.CvDviWidth * scalePercent / 100;
                rectControl.Height = _viewModel.CvDviHeight * scalePercent / 100;
                rectControl.DataContext = item;
                // ColNo and RowNo count from 1, so column 3 with a scaled width of 150 sits at
                // left 300.
                double left = (item.ColNo - 1) * _viewModel.CvDviWidth * scalePercent / 100;
                double top = (item.RowNo - 1) * _viewModel.CvDviHeight * scalePercent / 100;
                mainCv.Children.Add(rectControl);
                Canvas.SetTop(rectControl, top);
                Canvas.SetLeft(rectControl, left);
            }

            // 重置添加和删除按钮位置
            double buttonLeft = _viewModel.CanvasWidth - _viewModel.CvDviWidth * scalePercent / 200;
            // The add button sits half a scaled DVI width in from the canvas edge, and the delete
            // button sits one and a half widths in. For example, CanvasWidth 600, CvDviWidth 100
            // and scalePercent 100 put them at 550 and 450.
            HorAddBtn.Margin = new Thickness(buttonLeft, 0, 0, 0);
            buttonLeft = _viewModel.CanvasWidth - 3 * _viewModel.CvDviWidth * scalePercent / 200;
            HorDelBtn.Margin = new Thickness(buttonLeft, 0, 0, 0);

            // Same layout on the vertical axis, using heights.
            double buttonTop = _viewModel.CanvasHeight - _viewModel.CvDviHeight * scalePercent / 200;
            VerAddBtn.Margin = new Thickness(0, buttonTop, 0, 0);
            buttonTop = _viewModel.CanvasHeight - 3 * _viewModel.CvDviHeight * scalePercent / 200;
            VerDelBtn.Margin = new Thickness(0, buttonTop, 0, 0);
        }

        // 重置添加按钮位置
        private void ResetBtnLocation()
        {
            // Moves only the two add buttons, using the scalePercent left by the last ResizeCanvas
            // without recomputing it.
            double buttonLeft = _viewModel.CanvasWidth - _viewModel.CvDviWidth * scalePercent / 200;
            HorAddBtn.Margin = new Thickness(buttonLeft, 0, 0, 0);
            double buttonTop = _viewModel.CanvasHeight - _viewModel.CvDviHeight * scalePercent / 200;
            VerAddBtn.Margin = new Thickness(0, buttonTop, 0, 0);
        }

        /// <summary>
        /// Fits the screen into the scroll area, keeping 60 units of margin, and writes the
        /// resulting canvas size back to the view model.
        /// </summary>
        private void ResizeCanvas()
        {
            // If either screen dimension is not positive, the canvas size and scalePercent are
            // left unchanged.
            if (_viewModel.ScreenWidth > 0 && _viewModel.ScreenHeight > 0)
            {
                scalePercent = 100;
                double scale = 1;
                // While the scroll area is 60 or less wide, for example before layout, the scale
                // stays at 1.
                if (cvScroll.ActualWidth > 60)
                {
                    // Example: a 1060×760 scroll area and a 2000×1400 screen give 0.5 on both
                    // axes, so the scale is 0.5.
                    double scaleW = (cvScroll.ActualWidth - 60) / _viewModel.ScreenWidth;
                    double scaleH = (cvScroll.ActualHeight - 60) / _viewModel.ScreenHeight;
                    scale = Math.Min(scaleW, scaleH);
                    // The scale is not allowed to drop below the smaller of the two factors that
                    // would make a DVI 120 wide or 100 high. For example, a 200×100 DVI gives 0.6
                    // and 1.0, so a fitted 0.5 is raised to 0.6.
                    double maxDviScale1 = 120 / _viewModel.CvDviWidth;//120为固定dvi最小宽度，加上左右间隔10
                    double maxDviScale2 = 100 / _viewModel.CvDviHeight;
                    double minDviScale = Math.Min(maxDviScale1, maxDviScale2); // 控制dvi的缩放比例
                    scale = Math.Max(scale, minDviScale);
                    scalePercent = scale * scalePercent;
                    // When clamped, scale is reset too, so the canvas size and the rectangle sizes
                    // stay consistent.
                    if (scalePercent > canvasMaxScale)
                    {
                        scale = 10;
                        scalePercent = canvasMaxScale;
                    }
                    else if (scalePercent < canvasMinScale)
                    {
                        scale = 0.2;
                        scalePercent = canvasMinScale;
                    }
                }
                _viewModel.CanvasWidth = _viewModel.ScreenWidth * scale;
                _viewModel.CanvasHeight = _viewModel.ScreenHeight * scale;
            }
        }

        private void Scr_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips drawing while the scroll viewer has no height.
            if (cvScroll.ActualHeight > 0)
            {
                DrawScreen();
            }
        }

        private void Int_KeyInput(object sender, KeyEventArgs e)
        {
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        #endregion

        #region 点击

        private void SetLduInfo_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double-click on an element bound to an LduItemDto opens the
            // editor.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var org = e.OriginalSource as FrameworkElement;
                if (org != null)
                {
                    var data = org.DataContext as LduItemDto;
                    if (data == null)
                    {
                        return;
                    }
                    LduNetworkWindow window = new LduNetworkWindow()
                    {
                        Owner = _viewModel.WindowX,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    // LduNetworkWindow creates its own LduInfoVm as DataContext, and it is filled
                    // here before the dialog is shown.
                    var tempVm = window.DataContext as LduInfoVm;
                    tempVm.ItemInfo = data;
                    tempVm.InEdit = true;
                    // The IP control is prefilled only when the LDU already has an address.
                    if (!string.IsNullOrEmpty(data.ConnectIp))
                    {
                        tempVm.ConnectIp.SetAddress(data.ConnectIp);
                    }
                    var ret = window.ShowDialog();
                    // ShowDialog returns true only after LduNetworkWindow accepts a valid IP.
                    // Cancel or closing gives false or null, and GetValueOrDefault treats both as
                    // no change.
                    if (ret.GetValueOrDefault())
                    {
                        data.Name = tempVm.ItemInfo.Name;
                        data.Port = tempVm.ItemInfo.Port;
                        data.PortCount = tempVm.ItemInfo.PortCount;
                        data.ConnectIp = tempVm.ItemInfo.ConnectIp;
                    }
                }
            }
        }
        #endregion
    }
}
