/*
 * A maintenance page whose buttons each open a modal pop-up window for one remote operation.
 * RemoteMaintainModuleWindow takes no arguments, while MultiModuleUpgradeWindow and
 * RemoteMaintainWindow are each shared by several buttons and receive an EProcessType that selects
 * the operation. RefreshData does no work.
 */
using jalnoRo.Common.EnumFiles;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.UserControls.MultiManage
{

    public partial class Maintenance : MenuPageControl
    {
        public Maintenance()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reports SUCCESS without doing anything, since the page loads no data of its own.
        /// </summary>
        public override EErrorCode RefreshData()
        {
            return EErrorCode.SUCCESS;            
        }

        private void BtnClick_TileReboot(object sender, RoutedEventArgs e)
        {
            // Setting Owner to the window hosting this page ties the dialog to it; ShowDialog then
            // blocks this handler until the dialog closes.
            PopWindow.RemoteMaintainModuleWindow window = new()
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }

        private void BtnClick_TileUpgrade(object sender, RoutedEventArgs e)
        {
            // Tile and hub upgrades share this window class and differ only in the EProcessType
            // passed, UPDATING here versus HUB_UPDATING below.
            PopWindow.MultiModuleUpgradeWindow window = new(EProcessType.UPDATING)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }

        private void BtnClick_HubUpgrade(object sender, RoutedEventArgs e)
        {
            PopWindow.MultiModuleUpgradeWindow window = new(EProcessType.HUB_UPDATING)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }

        private void BtnClick_SysRestore(object sender, RoutedEventArgs e)
        {
            // RESTORE_SYS, REBOOT and UPDATE all go through RemoteMaintainWindow; only the process
            // type changes.
            PopWindow.RemoteMaintainWindow window = new(EProcessType.RESTORE_SYS)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }

        private void BtnClick_SysReboot(object sender, RoutedEventArgs e)
        {
            PopWindow.RemoteMaintainWindow window = new(EProcessType.REBOOT)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }

        private void BtnClick_SysUpgrade(object sender, RoutedEventArgs e)
        {
            PopWindow.RemoteMaintainWindow window = new(EProcessType.UPDATE)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
        }
    }
}
