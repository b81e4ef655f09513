/*
 * Runs a clone for a hub or egramer component. The constructor builds a HubCloneVm for the
 * component type and fills its options before binding it. The clone button calls DoClone on a
 * background task behind a pending box. It then returns to the UI thread to warn about a failure
 * code or to open a progress dialog that follows the clone task.
 */
using System.Windows;
using System.Collections.Generic;
using Panuon.WPF.UI;
using System.Threading.Tasks;
using zalbeNia.ViewModel;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using Microsoft.Win32;

namespace zalbeNia.PopWindow
{
    public partial class HubCloneWindow : WindowX
    {
        private HubCloneVm _viewModel;

        public HubCloneWindow(EMagerComponentType cmpType)
        {
            InitializeComponent();

            _viewModel = new HubCloneVm(cmpType);
            _viewModel.InitOptions();

            this.DataContext = _viewModel;
        }

        private void BtnClick_Clone(object sender, RoutedEventArgs e)
        {
            var rtnCode = EErrorCode.SUCCESS;
            var failed = false;
            var pbBox = MsgBoxHelper.PendingBox(sender);
            // DoClone runs off the UI thread. rtnCode and failed are written there and read only
            // inside the Dispatcher.Invoke below, which is queued after they are set.
            Task.Run(() =>
            {
                try
                {
                    rtnCode = _viewModel.DoClone();
                }
                catch
                {
                    // On an exception the pending box closes and nothing else is shown.
                    failed = true;
                }
                finally
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        pbBox.Close();
                        if (failed) return;
                        if (rtnCode != EErrorCode.SUCCESS)
                        {
                            MsgBoxHelper.WarningBox(sender, rtnCode);
                            return;
                        }

                        var tids = new List<long>();
                        tids.Add(_viewModel.CloneTaskId);
                        var proWin = new ProcessWindow();
                        var proc = EProcessType.CLONE_HUB;
                        // Egramer selects CLONE_EGRAMER, and every other type keeps CLONE_HUB.
                        if (_viewModel.CmpType == EMagerComponentType.Egramer) proc = EProcessType.CLONE_EGRAMER;
                        var vm = new ProgressDialogVm(tids, proc, _viewModel.CloneRate);
                        proWin.DataContext = vm;
                        proWin.Owner = Window.GetWindow(this);
                        proWin.ShowDialog();
                    });
                }
            });
        }

        private void BtnClick_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
