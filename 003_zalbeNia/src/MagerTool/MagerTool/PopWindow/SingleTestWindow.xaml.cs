/*
 * Shows the test view for one module, binding a ModuleTestVm whose trees are loaded for the given
 * port and for the position code from EnumHelper.GetPosCode, passed as a string.
 */
using System.Windows;
using System.Windows.Controls;
using zalbeNia.ViewModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using Panuon.WPF.UI;


namespace zalbeNia.PopWindow
{
    public partial class SingleTestWindow : WindowX
    {
        public SingleTestWindow(int port, int pos)
        {
            InitializeComponent();

            var vm = new ModuleTestVm();
            vm.InitModuleTrees(port, "" + EnumHelper.GetPosCode(pos));

            this.DataContext = vm;
        }
    }
}
