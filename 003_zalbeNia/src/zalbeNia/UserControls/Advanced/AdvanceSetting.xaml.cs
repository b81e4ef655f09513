/*
 * Code-behind for an advanced settings panel, with all state kept in one AdvanceSettingVm that
 * serves as the DataContext. Button handlers load, read and send settings; the send path branches
 * on SettingType (1–4), and type 4 first asks for a colour option and then runs a progress dialog.
 * Other handlers edit rows of a stepped AD table by passing each control's Tag to the view model
 * as a row index. The rest draws a chromaticity diagram on canvasCIE: an original (black) and a
 * target (gray) triangle, draggable R/G/B vertex thumbs and a white-point thumb. Drags and
 * direction buttons write coordinates back to the view model, and the view model's DrawTriangle
 * event triggers a full redraw.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Advance;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.UserControls.Advanced
{
    /// <summary>
    /// AdvanceSetting.xaml 的交互逻辑
    /// </summary>
    public partial class AdvanceSetting
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler; the control holds no other
        /// state except the two drawing sizes below.
        /// </summary>
        AdvanceSettingVm _viewModel;

        /// <summary>
        /// Used as each thumb's width and height in pixels. Placement subtracts radius / 2 from a
        /// point so the thumb is centred on it, and dragging adds radius / 2 back to recover the
        /// centre.
        /// </summary>
        private double radius = 8.0;
        /// <summary>
        /// Pixel length that one unit of chromaticity covers on both axes, used with fixed offsets
        /// of 40 (x) and 23 (y). For example, x = 0.64 maps to 0.64 * 333 + 40 = 253.12, and y =
        /// 0.33 maps to 333 - 109.89 - 23 = 200.11.
        /// </summary>
        private double rectWidth = 333;

        public AdvanceSetting()
        {
            InitializeComponent();

            _viewModel = new AdvanceSettingVm();
            // Whenever the view model raises DrawTriangle, the diagram is queued for a full redraw
            // on the dispatcher.
            _viewModel.DrawTriangle += RefreshTriangle;
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Loads data through InitData and returns its code unchanged. RefreshControl is queued
        /// only on success, so it runs after the current dispatcher work instead of inside this
        /// call.
        /// </summary>
        public override EErrorCode RefreshData()
        {
            var rst = _viewModel.InitData();
            if (EErrorCode.Sys_Success == rst)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _viewModel.RefreshControl();
                }));
            }
            return rst;
        }

        #region 事件处理
        void BtnClick_EditMode(object sender, RoutedEventArgs e)
        {
            _viewModel.ChangeEdit();
        }

        /// <summary>
        /// Sends the current settings. For SettingType 4 a ColourOptionWindow must be confirmed
        /// first, and cancelling it returns without sending anything. A failure builds a warning
        /// for the active type, while success either runs the chromatic progress dialog (type 4) or
        /// shows a success message and refreshes.
        /// </summary>
        void BtnClick_SendSystemSetting(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Sys_Success;

            //色域设置屏幕，打开显示数据的弹窗，并打开数据确认提示
            if (_viewModel.SettingType == 4)
            {
                var stWindow = new ColourOptionWindow()
                {
                    Owner = Window.GetWindow(this)
                };
                if (stWindow.ShowDialog() == true)
                {
                    _viewModel.SendChromaticOption = stWindow.GetOption();
                }
                else return;
            }

            // rst starts as Sys_Success and is overwritten inside the lambda. The check below
            // reads whatever value rst holds when PendingBox returns.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SetAdanceSetting();
            });

            if (rst != EErrorCode.Sys_Success)
            {
                var sb = new StringBuilder();
                // Each line reads "label:error text", and the error text is looked up under the
                // resource key EErrorCode_ plus the code's name. A SettingType outside 1–4 leaves
                // the warning text empty.
                if (_viewModel.SettingType == 1)
                {
                    sb.AppendFormat("{0}:{1}", ResourceHelper.GetString("Key_亮度高级设置"), ResourceHelper.GetString($"EErrorCode_{rst}")).AppendLine();
                }

                if (_viewModel.SettingType == 2)
                {
                    sb.AppendFormat("{0}:{1}", ResourceHelper.GetString("Key_开关调度"), ResourceHelper.GetString($"EErrorCode_{rst}")).AppendLine();
                }
                if (_viewModel.SettingType == 3)
                {
                    sb.AppendFormat("{0}:{1}", ResourceHelper.GetString("Key_显示设置"), ResourceHelper.GetString($"EErrorCode_{rst}")).AppendLine();
                }
                if (_viewModel.SettingType == 4)
                {
                    sb.AppendFormat("{0}:{1}", ResourceHelper.GetString("Key_色域设置"), ResourceHelper.GetString($"EErrorCode_{rst}")).AppendLine();
                }

                MsgBoxHelper.WarningBox(sender, sb.ToString());
            }
            else
            {
                //色域设置屏幕，发送增益请求指令
                if (_viewModel.SettingType == 4)
                {
                    // The progress window is modal and is given the SetProductChromaticOption
                    // process together with the request list the view model holds after the send.
                    var prWindow = new ProcessWindow();
                    var vm = new ProgressDialogVm(EProcessType.SetProductChromaticOption, _viewModel.ChromaticRequests);
                    prWindow.DataContext = vm;
                    prWindow.Owner = Window.GetWindow(this);
                    prWindow.ShowDialog();
                }
                else
                {
                    MsgBoxHelper.InfoBox(sender, EMessageCode.Info_SETTING_SUCCESS);
                    // Refresh is queued only after the success box, so the controls show the
                    // values as they stand after sending.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.RefreshControl();
                    }));
                }
            }
        }

        /// <summary>
        /// Events before IsLoaded are ignored, which skips selection changes raised while bindings
        /// first populate. The ComboBox Tag is the row index, and the chosen option's OptionValue
        /// is the new value.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (IsLoaded)
            {
                if (e.AddedItems.Count > 0)
                {
                    var temp = e.AddedItems[0] as CmbBindingModel;
                    int value = (int)temp.OptionValue;

                    if (sender is ComboBox cmb)
                    {
                        int index = ConvertHelper.ToInt32(cmb.Tag);

                        // ChangeADStep returns a selection index to force back onto the combo box;
                        // a negative result leaves the user's choice as it is.
                        int adIndex = _viewModel.ChangeADStep(index, value);
                        if (adIndex >= 0)
                        {
                            cmb.SelectedIndex = adIndex;
                        }
                    }
                }
            }
        }

        private void AD_KeyDown(object sender, KeyEventArgs e)
        {
            InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        /// <summary>
        /// Restores a box from the view model, using the box's Tag as the row index, for example
        /// after invalid input.
        /// </summary>
        private void ADText_Reset(object sender, RoutedEventArgs e)
        {
            if (sender is NumericBox nub)
            {
                int index = ConvertHelper.ToInt32(nub.Tag);

                int num = _viewModel.GetEndADValue(index);

                nub.Value = num;
            }
        }

        /// <summary>
        /// Same pattern as ADText_Reset, but restores the percentage value of the row.
        /// </summary>
        private void PerText_Reset(object sender, RoutedEventArgs e)
        {
            if (sender is NumericBox nub)
            {
                int index = ConvertHelper.ToInt32(nub.Tag);

                int per = _viewModel.GetPercentValue(index);

                nub.Value = per;
            }
        }

        private void BtnClick_ReadSetting(object sender, RoutedEventArgs e)
        {
            // FetchData runs inside the pending box, and RefreshControl is then queued on the
            // dispatcher so the controls are rebuilt from the fetched data.
            MsgBoxHelper.PendingBox(sender, () =>
            {
                _viewModel.FetchData();
            });

            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.RefreshControl();
            }));
        }

        #region 增加移除色阶
        private void BtnClick_NewAdItem(object sender, RoutedEventArgs e)
        {
            _viewModel.NewAdItem();

            // New rows are appended, so scrolling to the end brings the added row into view.
            scrAd.ScrollToEnd();
        }

        private void BtnClick_RemoveStep(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // Each row's remove button inherits the row's CzAdTableItemDto as its DataContext,
                // and that item's Index identifies the step to drop.
                if (btn.DataContext is CzAdTableItemDto item)
                {
                    _viewModel.RemoveAdStep(item.Index);
                }
            }
        }
        #endregion

        /// <summary>
        /// Guarded by IsLoaded like the combo box handler. The double from the numeric box is
        /// converted to int before becoming the row's start AD value.
        /// </summary>
        private void AdStep_Change(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                if (sender is NumericBox nub)
                {
                    int index = ConvertHelper.ToInt32(nub.Tag);
                    _viewModel.ChangeStartAD(index, ConvertHelper.ToInt32(e.NewValue));
                }
            }
        }

        /// <summary>
        /// Raises a new MouseWheel event from the same element, with the same device, timestamp and
        /// delta, so the wheel movement is also routed as a bubbling event from this element.
        /// </summary>
        private void Lv_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is UIElement uie)
            {
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                uie.RaiseEvent(eventArg);
            }
        }

        private void BtnClick_ChangeCCMode(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // Tag values below 4 pick a target tab: advanced colour is switched on, the view
                // model changes tab, and the diagram is redrawn for it. Any value of 4 or more
                // collapses the colour expander and switches advanced colour off.
                _viewModel.TarTabIndex = ConvertHelper.ToInt32(btn.Tag);
                if (_viewModel.TarTabIndex < 4)
                {
                    _viewModel.HasColourAdvanced = true;

                    _viewModel.ChangeTarCvTab();

                    DrawTriangle();
                }
                else
                {
                    expCC.IsExpanded = false;
                    _viewModel.HasColourAdvanced = false;
                }
            }
        }

        #endregion

        #region 绘制色域图
        private void RefreshTriangle(object sender, EventArgs e)
        {
            // Queued rather than drawn inline, so the redraw runs on the UI dispatcher after the
            // work that raised the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DrawTriangle();
            }));
        }

        /// <summary>
        /// Full redraw. Every child except Image elements (the background diagram) is removed,
        /// walking backwards so removals don't shift indexes still to be visited. The original
        /// triangle is drawn before the target one, and the white-point thumb is added last.
        /// </summary>
        private void DrawTriangle()
        {
            //删除除底图外的元素
            for (int i = canvasCIE.Children.Count - 1; i >= 0; i--)
            {
                //保持底图
                if (!(canvasCIE.Children[i] is Image))
                {
                    canvasCIE.Children.RemoveAt(i);
                }
            }

            //OriR
            var pointR = GetDisplayDiagramCoordinates(_viewModel.OriRCx, _viewModel.OriRCy);
            //OriG
            var pointG = GetDisplayDiagramCoordinates(_viewModel.OriGCx, _viewModel.OriGCy);
            //OriB
            var pointB = GetDisplayDiagramCoordinates(_viewModel.OriBCx, _viewModel.OriBCy);
            //绘制原始色域三角形
            DrawTriangle(pointR, pointG, pointB, Brushes.Black, EDrawChromaticTriangle.Ori);

            //TarR
            pointR = GetDisplayDiagramCoordinates(_viewModel.TarRCx, _viewModel.TarRCy);
            //TarG
            pointG = GetDisplayDiagramCoordinates(_viewModel.TarGCx, _viewModel.TarGCy);
            //TarB
            pointB = GetDisplayDiagramCoordinates(_viewModel.TarBCx, _viewModel.TarBCy);
            //绘制目标色域三角形
            DrawTriangle(pointR, pointG, pointB, Brushes.Gray, EDrawChromaticTriangle.Tar);

            // RbgIndex 0 marks the white point. Polar_DragMove treats index 0 as the white point
            // and writes it to the target values only.
            ChromaticTriData triData = new ChromaticTriData(EDrawChromaticTriangle.Tar, 0);
            //TarW
            var pointW = GetDisplayDiagramCoordinates(_viewModel.TarWCx, _viewModel.TarWCy);
            var rbgThumb = new Thumb()
            {
                Cursor = Cursors.SizeAll,
                Width = radius,
                Height = radius,
                Tag = triData
            };
            rbgThumb.Template = new ControlTemplate(typeof(Thumb))
            {
                VisualTree = GetFactory(Brushes.White)
            };
            rbgThumb.Cursor = Cursors.SizeAll;

            rbgThumb.DragDelta += this.Polar_DragMove;
            canvasCIE.Children.Add(rbgThumb);
            // Positions the top-left corner half a thumb up and left of the point, so the thumb's
            // centre sits on the white point.
            Canvas.SetLeft(rbgThumb, pointW.X - radius / 2);
            Canvas.SetTop(rbgThumb, pointW.Y - radius / 2);
        }

        //绘制色域三角形
        private void DrawTriangle(Point pointR, Point pointG, Point pointB, Brush ccBrush, EDrawChromaticTriangle tri)
        {
            // Index 0 on the polygon's tag lets DrawMovePolygon find the polygon by TriType alone.
            // Points are added in R, G, B order, so vertex RbgIndex n is stored at point n - 1.
            var polygon = new Polygon()
            {
                Stroke = ccBrush,
                Tag = new ChromaticTriData(tri, 0),
                StrokeThickness = 1,
            };
            polygon.Points.Add(pointR);
            polygon.Points.Add(pointG);
            polygon.Points.Add(pointB);
            canvasCIE.Children.Add(polygon);

            // Dark red, green and blue brushes mark the vertices, and new brushes are made on
            // every call.
            Brush rightBrushR = new SolidColorBrush(Color.FromRgb(157, 0, 0));
            Brush rightBrushG = new SolidColorBrush(Color.FromRgb(0, 157, 0));
            Brush rightBrushB = new SolidColorBrush(Color.FromRgb(0, 0, 157));

            // RbgIndex values 1, 2 and 3 line up with polygon points 0, 1 and 2 through the n - 1
            // rule.
            var rbgThumbR = CreateThumb(Cursors.SizeAll, rightBrushR, new ChromaticTriData(tri, 1));
            var rbgThumbG = CreateThumb(Cursors.SizeAll, rightBrushG, new ChromaticTriData(tri, 2));
            var rbgThumbB = CreateThumb(Cursors.SizeAll, rightBrushB, new ChromaticTriData(tri, 3));

            canvasCIE.Children.Add(rbgThumbR);
            Canvas.SetLeft(rbgThumbR, pointR.X - radius / 2);
            Canvas.SetTop(rbgThumbR, pointR.Y - radius / 2);

            canvasCIE.Children.Add(rbgThumbG);
            Canvas.SetLeft(rbgThumbG, pointG.X - radius / 2);
            Canvas.SetTop(rbgThumbG, pointG.Y - radius / 2);

            canvasCIE.Children.Add(rbgThumbB);
            Canvas.SetLeft(rbgThumbB, pointB.X - radius / 2);
            Canvas.SetTop(rbgThumbB, pointB.Y - radius / 2);
        }

        //创建色域顶点Thumb模型
        private Thumb CreateThumb(Cursor cursor, Brush ccBrush, ChromaticTriData triData)
        {
            var rbgThumb = new Thumb()
            {
                Cursor = cursor,
                Width = radius,
                Height = radius,
                Tag = triData,
            };
            rbgThumb.Template = new ControlTemplate(typeof(Thumb))
            {
                VisualTree = GetFactory(ccBrush)
            };

            rbgThumb.DragDelta += this.Polar_DragMove;
            return rbgThumb;
        }

        //色域图拉动
        private void Polar_DragMove(object sender, DragDeltaEventArgs e)
        {
            // Outside edit mode the drag is ignored and the thumb stays where it is, so the view
            // model is never touched.
            if (!_viewModel.InEdit)
            {
                return;
            }

            var thumb = sender as Thumb;

            //这里用绝对坐标值来记录top和left值，以下是上下左右移动当top和left的处理方法:
            double left = Canvas.GetLeft(thumb);
            double top = Canvas.GetTop(thumb);

            // Each axis is updated only when it changed, and the thumb's top-left is clamped to
            // top 10–310 and left 40–310. For example, top 305 with a change of +12 becomes 317,
            // which is clamped to 310.
            if (e.VerticalChange != 0)
            {
                top += e.VerticalChange;

                if (top < 10)
                {
                    top = 10;
                }
                else if (top > 310)
                {
                    top = 310;
                }

                Canvas.SetTop(thumb, top);
            }

            if (e.HorizontalChange != 0)
            {
                left += e.HorizontalChange;

                if (left < 40)
                {
                    left = 40;
                }
                else if (left > 310)
                {
                    left = 310;
                }

                Canvas.SetLeft(thumb, left);
            }

            // 重绘多边形
            var triData = thumb.Tag as ChromaticTriData;
            if (triData != null)
            {
                // The centre point is rebuilt from the clamped top-left, converted back to
                // chromaticity text with four decimals, and then applied: the white point updates
                // only target values, while a vertex moves its polygon point and then updates the
                // original or target values by TriType.
                var endPoint = new Point(left + radius / 2, top + radius / 2);
                GetOriginCoordinate(endPoint, out string x, out string y);
                if (triData.RbgIndex == 0)
                {
                    _viewModel.SetTargetCCValue(triData.RbgIndex, 1, x);
                    _viewModel.SetTargetCCValue(triData.RbgIndex, 2, y);
                }
                else
                {
                    DrawMovePolygon(triData, endPoint);

                    // 修改ViewModel对应的值
                    if (triData.TriType == EDrawChromaticTriangle.Ori)
                    {
                        _viewModel.SetOriginalCCValue(triData.RbgIndex, 1, x);
                        _viewModel.SetOriginalCCValue(triData.RbgIndex, 2, y);

                    }
                    else if (triData.TriType == EDrawChromaticTriangle.Tar)
                    {
                        _viewModel.SetTargetCCValue(triData.RbgIndex, 1, x);
                        _viewModel.SetTargetCCValue(triData.RbgIndex, 2, y);
                    }

                }
            }
        }

        /// <summary>
        /// 获取模板对象
        /// </summary>
        private FrameworkElementFactory GetFactory(Brush back)
        {
            // The thumb template is just an ellipse filled with the given brush, so the thumb
            // shows as a coloured dot.
            FrameworkElementFactory ellipse = new FrameworkElementFactory(typeof(System.Windows.Shapes.Ellipse));
            ellipse.SetValue(System.Windows.Shapes.Ellipse.FillProperty, back);
            return ellipse;
        }

        //拉动控制点位置时，绘制连接的多边形
        private void DrawMovePolygon(ChromaticTriData tri, Point endPoint)
        {
            // Finds every polygon whose tag has the dragged thumb's TriType and rebuilds its point
            // list, putting endPoint at index RbgIndex - 1. For example, dragging green (RbgIndex
            // 2) replaces point 1 and keeps points 0 and 2.
            int childCount = canvasCIE.Children.Count;

            for (int childIndex = 0; childIndex < childCount; childIndex++)
            {
                if (canvasCIE.Children[childIndex] is Polygon polygon)
                {
                    if (polygon.Tag is ChromaticTriData child)
                    {
                        if (child.TriType == tri.TriType)
                        {
                            var tempList = polygon.Points.ToList();
                            int movePointIndex = tri.RbgIndex - 1;
                            polygon.Points.Clear();
                            for (int index = 0; index < tempList.Count; index++)
                            {
                                if (index == movePointIndex)
                                {
                                    polygon.Points.Add(new Point(endPoint.X, endPoint.Y));
                                }
                                else
                                {
                                    polygon.Points.Add(tempList[index]);
                                }
                            }
                            polygon.InvalidateVisual();
                        }
                    }
                }
            }
        }

        // 得到点对应的画布上的显示坐标
        private Point GetDisplayDiagramCoordinates(string x, string y)
        {
            // Maps chromaticity text to canvas pixels: x * rectWidth + 40, and rectWidth - y *
            // rectWidth - 23, so larger y is drawn higher. Text that double.Parse can't read
            // throws a FormatException.
            double originX = double.Parse(x) * rectWidth + 40;
            double originY = rectWidth - double.Parse(y) * rectWidth - 23;
            return new Point(originX, originY);
        }

        // 得到点对应的文本映射色域表上的坐标
        private void GetOriginCoordinate(Point curPoint, out string x, out string y)
        {
            x = y = String.Empty;

            // Inverse of GetDisplayDiagramCoordinates. Using the figures above, (253.12 - 40) /
            // 333 = 0.64 and (333 - 23 - 200.11) / 333 = 0.33, which are formatted to four
            // decimals such as "0.6400".
            double originX = (curPoint.X - 40) / rectWidth;
            double originY = (rectWidth - 23 - curPoint.Y) / rectWidth;
            x = originX.ToString("F4");
            y = originY.ToString("F4");
        }

        //其他坐标修改
        private void BtnClick_ChangeOriTab(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // The Tag chooses which original point the direction buttons edit, and index 0
                // also turns on ShowOriLv.
                _viewModel.OriRgbIndex = ConvertHelper.ToInt32(btn.Tag);
                _viewModel.ShowOriLv = _viewModel.OriRgbIndex == 0;
            }
        }

        private void BtnClick_ChangeTarTab(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // Same as the original tab handler, applied to the target point and ShowTarLv.
                _viewModel.TarRgbIndex = ConvertHelper.ToInt32(btn.Tag);
                _viewModel.ShowTarLv = _viewModel.TarRgbIndex == 0;
            }
        }

        //原始色域坐标点位增减
        private void BtnClick_OriDir(object sender, RoutedEventArgs e)
        {
            // The Tag gives a direction from 1 to 8. Cases 1 and 2 move component 2 up or down
            // (or, for index 0, move component 0 by ±50); 3 and 4 move component 1 down or up; 5–8
            // move both diagonally. Any other Tag changes nothing but still triggers a redraw.
            if (!(sender is Button btn)) return;
            int dir = ConvertHelper.ToInt32(btn.Tag);

            // OriChromaticStep values 3, 2 and 1 give steps of 0.002, 0.005 and 0.01, and any
            // other value keeps 0.002. For example, step 2 with direction 6 adds 0.005 to both
            // components.
            double offset = 0.002;
            if (_viewModel.OriChromaticStep == 3)
            {
                offset = 0.002;
            }
            else if (_viewModel.OriChromaticStep == 2)
            {
                offset = 0.005;
            }
            else if (_viewModel.OriChromaticStep == 1)
            {
                offset = 0.01;
            }

            switch (dir)
            {
                case 1:
                    if (_viewModel.OriRgbIndex == 0)
                    {
                        _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 0, 50);
                    }
                    else
                    {
                        _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, offset);
                    }
                    break;
                case 2:
                    if (_viewModel.OriRgbIndex == 0)
                    {
                        _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 0, -50);
                    }
                    else
                    {
                        _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, -1 * offset);
                    }
                    break;
                case 3:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, -1 * offset);
                    break;
                case 4:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, offset);
                    break;
                case 5:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, -1 * offset);
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, offset);
                    break;
                case 6:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, offset);
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, offset);
                    break;
                case 7:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, -1 * offset);
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, -1 * offset);
                    break;
                case 8:
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 1, offset);
                    _viewModel.CalculateOriginalCCValue(_viewModel.OriRgbIndex, 2, -1 * offset);
                    break;
            }
            // The diagram is redrawn from the updated view model values, because buttons change
            // coordinates without moving any thumb.
            DrawTriangle();
        }

        //目标色域坐标点位增减
        private void BtnClick_TarDir(object sender, RoutedEventArgs e)
        {
            // Mirrors BtnClick_OriDir for the target point, using TarChromaticStep and
            // CalculateTargetCCValue with the same direction and step tables.
            if (!(sender is Button btn)) return;
            int dir = ConvertHelper.ToInt32(btn.Tag);

            double offset = 0.002;
            if (_viewModel.TarChromaticStep == 3)
            {
                offset = 0.002;
            }
            else if (_viewModel.TarChromaticStep == 2)
            {
                offset = 0.005;
            }
            else if (_viewModel.TarChromaticStep == 1)
            {
                offset = 0.01;
            }

            switch (dir)
            {
                case 1:
                    if (_viewModel.TarRgbIndex == 0)
                    {
                        _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 0, 50);
                    }
                    else
                    {
                        _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, offset);
                    }
                    break;
                case 2:
                    if (_viewModel.TarRgbIndex == 0)
                    {
                        _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 0, -50);
                    }
                    else
                    {
                        _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, -1 * offset);
                    }
                    break;
                case 3:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, -1 * offset);
                    break;
                case 4:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, offset);
                    break;
                case 5:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, -1 * offset);
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, offset);
                    break;
                case 6:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, offset);
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, offset);
                    break;
                case 7:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, -1 * offset);
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, -1 * offset);
                    break;
                case 8:
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 1, offset);
                    _viewModel.CalculateTargetCCValue(_viewModel.TarRgbIndex, 2, -1 * offset);
                    break;
            }

            // Redraws both triangles and the white point from the view model after the target
            // values change.
            DrawTriangle();
        }
        #endregion

        //色域三角形及顶点标记数据
        private class ChromaticTriData
        {
            /// <summary>
            /// Ori or Tar tells which triangle a polygon or thumb belongs to. RbgIndex 0 marks a
            /// polygon or the white point, and 1–3 mark the R, G and B vertices.
            /// </summary>
            public EDrawChromaticTriangle TriType;
            public int RbgIndex;

            public ChromaticTriData(EDrawChromaticTriangle triType, int rbgIndex)
            {
                TriType = triType;
                RbgIndex = rbgIndex;
            }
        }
    }
}
