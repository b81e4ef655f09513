/*
 * Lets the user drag a module template from a list onto a canvas to create a screen. Pressing a
 * list entry selects it, builds a cursor from the item's image and description, and starts a copy
 * drag that carries the ItemVm under the format name myFormat. A drop passes the item's column,
 * row and module sizes to NewScreen. Once the DataContext is a ModuleEditVm, the canvas selection
 * is bound to its CanvasVm.
 */
using RichCanvas;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;

namespace zalbeNia
{
    /// <summary>
    /// ModuleEdit.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleEdit : UserControl
    {
        /// <summary>
        /// 拖拽模块时鼠标样式
        /// </summary>
        private Cursor m_DragCursor;
        private ModuleEditVm m_vm;

        public ModuleEdit()
        {
            InitializeComponent();
            this.DataContextChanged += ModuleEdit_DataContextChanged;
        }

        /// <summary>
        /// Runs on every DataContext change, so the canvas SelectedItems binding is recreated
        /// against each new view model's CanvasVm.
        /// </summary>
        private void ModuleEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_vm = this.DataContext as ModuleEditVm;
            if (m_vm == null) { return; }//如果不是设计时类型不对

            //绑定ViewModel的选中状态

            BindingOperations.SetBinding(this.canvas1, RichItemsControl.SelectedItemsProperty,
                                           new Binding("SelectedItems") { Source = m_vm.CanvasVm });
        }

        private void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Turning off default cursors and handling the event keeps the system drag cursor from
            // replacing m_DragCursor, which was built before the drag began.
            e.UseDefaultCursors = false;
            Mouse.SetCursor(m_DragCursor);
            e.Handled = true;
        }

        private void RichItemsControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat"))
            {
                ItemVm vm = e.Data.GetData("myFormat") as ItemVm;
                m_vm?.NewScreen(vm.Cols, vm.Rows, vm.ModuleWidth, vm.ModuleHeight);
            }
        }

        private void ListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var lv = (ListView)sender;
                lv.Focus();
                Point pos = e.GetPosition(lv);
                // Walking up from the hit visual to its ListViewItem maps a press on any part of
                // an item to that item; a press on empty list space starts no drag.
                HitTestResult result = VisualTreeHelper.HitTest(lv, pos);
                if (result == null)
                {
                    return;
                }
                ListViewItem lvi = VM.Start.Common.Helper.WPFElementTool.FindVisualParent<ListViewItem>(result.VisualHit);
                if (lvi != null)
                {
                    // The item is selected before SelectedItem is read, because this preview
                    // handler runs before the list's own selection.
                    lvi.IsSelected = true;
                    var vm = lv.SelectedItem as ItemVm;
                    if (vm != null)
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

        private void canvas1_Scrolling(object sender, RoutedEventArgs e)
        {
        }
    }
}
