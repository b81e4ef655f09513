/*
 * Binds the canvas3 selection to the view model's CanvasVm once the DataContext becomes a
 * ScreenSettingVm.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace zalbeNia
{
    /// <summary>
    /// Interaction logic for ScreenSetting.xaml
    /// </summary>
    public partial class ScreenSetting : UserControl
    {
        ScreenSettingVm m_vm = null;
        public ScreenSetting()
        {
            InitializeComponent();
            DataContextChanged += ScreenSetting_DataContextChanged;
        }
        /// <summary>
        /// Runs on every DataContext change and rebinds to the new CanvasVm; any other DataContext
        /// type leaves m_vm null and skips the binding.
        /// </summary>
        private void ScreenSetting_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_vm = this.DataContext as ScreenSettingVm;
            if (m_vm == null) { return; }
            BindingOperations.SetBinding(this.canvas3, RichCanvas.RichItemsControl.SelectedItemsProperty,
                                      new Binding("SelectedItems") { Source = m_vm.CanvasVm });
        }
    }
}
