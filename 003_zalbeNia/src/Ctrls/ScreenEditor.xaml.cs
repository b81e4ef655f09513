/*
 * Hosts the screen editor's two canvases and the list that new screens are dragged from. Dragging
 * a list item works the same way as in the module editor, but the whole ItemVm goes to NewScreen.
 * Dragging an LDUPortLink container runs Started, Delta and Completed in that order. Started
 * snapshots the link's polyline points, resets the running vertical offset and group-selects the
 * link. Delta passes that offset and snapshot to DragMove, and Completed, unless cancelled, passes
 * the final vertical change to UpdatePortPos.
 */
using RichCanvas;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace zalbeNia
{
    /// <summary>
    /// ScreenEditor.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenEditor : UserControl
    {
        private ScreenEditorVm m_vm;
        /// <summary>
        /// 拖拽模块时鼠标样式
        /// </summary>
        private Cursor m_DragCursor;
        public ScreenEditor()
        {
            InitializeComponent();
            this.DataContextChanged += ModuleEdit_DataContextChanged;
            this.Loaded += ScreenEditor_Loaded;
        }

        private void ScreenEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Load runs only if the DataContext was already a ScreenEditorVm when the control
            // loaded; a view model assigned later is not loaded by this handler.
            if (m_vm == null) return;
            m_vm.Load();
        }

        private void ModuleEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_vm = this.DataContext as ScreenEditorVm;
            if (m_vm == null) { return; }//如果不是设计时类型不对

            //绑定ViewModel的选中状态

            BindingOperations.SetBinding(this.canvas1, RichItemsControl.SelectedItemsProperty,
                                           new Binding("SelectedItems") { Source = m_vm.CanvasVm });

            // canvas2 binds to the same source as canvas1, so both canvases share one selection.
            BindingOperations.SetBinding(this.canvas2, RichItemsControl.SelectedItemsProperty,
                               new Binding("SelectedItems") { Source = m_vm.CanvasVm });
        }

        private void RichItemsControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat"))
            {
                ItemVm vm = e.Data.GetData("myFormat") as ItemVm;
                // Passes the whole dragged ItemVm; nothing happens while the DataContext is not a
                // ScreenEditorVm.
                m_vm?.NewScreen(vm);
            }
        }

        private void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            // Keeps the custom cursor, built when the press started the drag, shown instead of the
            // default drag cursors.
            Mouse.SetCursor(m_DragCursor);
            e.Handled = true;
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var lv = (ListView)sender;
                lv.Focus();
                Point pos = e.GetPosition(lv);
                HitTestResult result = VisualTreeHelper.HitTest(lv, pos);
                if (result == null)
                {
                    return;
                }
                ListViewItem lvi = VM.Start.Common.Helper.WPFElementTool.FindVisualParent<ListViewItem>(result.VisualHit);
                if (lvi != null)
                {
                    lvi.IsSelected = true;
                    var vm = lv.SelectedItem as ItemVm;
                    if(vm != null)
                    {
                        //数据封存，打包发送
                        DataObject data = new DataObject("myFormat", vm);

                        m_DragCursor = VM.Start.Common.Helper.WPFCursorTool.CreateCursor(
                            Width: 200,
                            Height: 200,
                            FontSize: 12f,
                            ImageBgType: VM.Start.Common.Helper.ImageTool.BitmapImageToBitmap(new BitmapImage(new Uri(vm.ImagePath, UriKind.RelativeOrAbsolute))),
                            MaxTextWidth: 64,
                            Text: vm.Description,
                            BorderColor: System.Drawing.Color.Black
                            );

                        DragDrop.DoDragDrop(lv, data, DragDropEffects.Copy);
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        private void RichItemContainer_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var item = sender as RichItemContainer;

            //某个拖拽操作的完成，可能来自拖拽点，也可能来自拖拽线，增加保护措施，防止异常
            if (!e.Canceled)
            {
                // Other container types fall through this shared handler without effect; only port
                // links get a final position update.
                if (item.DataContext is LDUPortLink)
                {
                    LDUPortLink vm = item.DataContext as LDUPortLink;
                    m_vm.UpdatePortPos(vm, e.VerticalChange);
                }
            }
        }

        /// <summary>
        /// Snapshot taken in DragStarted and read in DragDelta, so Started must run before the
        /// first Delta.
        /// </summary>
        PointCollection m_oldPoints;
        private void RichItemContainer_DragDelta(object sender, DragDeltaEventArgs e)
        {
            LDUPortLink vm = (sender as RichItemContainer).DataContext as LDUPortLink;
            if (vm != null)
            {
                // Reported vertical changes are summed, so DragMove always gets the total offset
                // since the drag began together with the original points. Example: deltas 3, 4 and
                // -2 give VChange 3, 7 and then 5.
                VChange += e.VerticalChange;
                m_vm.DragMove(vm, VChange, m_oldPoints);
            }
        }

        double VChange = 0;

        private void RichItemContainer_DragStarted(object sender, DragStartedEventArgs e)
        {
            LDUPortLink vm = (sender as RichItemContainer).DataContext as LDUPortLink;
            if (vm != null)
            {
                // Copying into a new PointCollection keeps the snapshot independent of later
                // changes to PolylinePoints.
                m_oldPoints = new PointCollection(vm.PortLink.PolylinePoints);
                VChange = 0;
                m_vm.GroupSelect(vm);
            }
        }

        private void canvas1_Scrolling(object sender, RoutedEventArgs e)
        {

        }
    }
}
