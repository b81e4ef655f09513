/*
 * Lets the user choose, open, delete or remotely read a project. The list loads after the window
 * opens, and the list selection flows into SelectProject. Opening may detour through a login
 * window when the cloud rejects the token or authorization, and then retries with the credentials
 * entered there. Success closes the window with DialogResult true. When the window is built with
 * noClose, closing it any other way asks for confirmation first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Panuon.WPF.UI;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;

namespace zalbeNia.PopWindow
{
    public partial class OpenProjectWindow : WindowX
    {
        private bool notClose;
        private OpenProjectVm _viewModel;

        public OpenProjectWindow(bool noClose)
        {
            notClose = noClose;

            InitializeComponent();

            _viewModel = new OpenProjectVm();

            this.DataContext = _viewModel;
        }

        private void WinClosing(object sender, CancelEventArgs e)
        {
            if (notClose)
            {
                // Only a close without DialogResult true prompts, and declining the confirmation
                // sets e.Cancel so the window stays open.
                if (!(this.DialogResult ?? false))
                {
                    var user = MsgBoxHelper.ConfirmBox(Window.GetWindow(this), EMessageCode.ExitWithoutClone);
                    if (user != MessageBoxResult.OK)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void LvChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is used, and an empty AddedItems clears SelectProject
            // before SelectChanged runs.
            if (e.AddedItems.Count > 0)
            {
                _viewModel.SelectProject = e.AddedItems[0] as ProjectItemDto;
            }
            else
            {
                _viewModel.SelectProject = null;
            }

            _viewModel.SelectChanged();
        }

        private void BtnClick_Open(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.SUCCESS;
            var baseUrl = string.Empty;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.OpenProjectFile(out baseUrl);
            });

            if (rst == EErrorCode.SUCCESS)
            {
                this.DialogResult = true;
                this.Close();
                return;
            }

            // A missing project resource still counts as opened: the warning is shown and the
            // window closes with DialogResult true.
            if (rst == EErrorCode.ProjectRscNoExistError)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                this.DialogResult = true;
                this.Close();

                return;
            }

            if (rst == EErrorCode.CloudTokenInvalid || rst == EErrorCode.CloudNoAuth)
            {
                MsgBoxHelper.WarningBox(sender, rst);
                // baseUrl was filled by the failed first call and is handed to the login window.
                var lgn = new LoginWindow(baseUrl);
                lgn.Owner = this;
                if (lgn.ShowDialog() != true)
                {
                    return;
                }
                var lgnVm = lgn.DataContext as LoginVM;
                // The retry uses the login view model's name and password. If it fails, control
                // falls through to the warning below with the retry's code.
                rst = _viewModel.OpenProjectFile(out baseUrl, lgnVm.Name, lgnVm.Pwd);
                if (rst == EErrorCode.SUCCESS)
                {
                    this.DialogResult = true;
                    this.Close();
                    return;
                }
            }

            MsgBoxHelper.WarningBox(sender, rst);
        }

        /// <summary>
        /// Because selection happens on the tunnelling preview event, a press anywhere in the item,
        /// including on controls inside it, selects it before those controls handle the click, and
        /// the change reaches LvChanged.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
        }

        private void BtnClick_DeletePrj(object sender, RoutedEventArgs e)
        {
            var user = MsgBoxHelper.QuestionBox(Window.GetWindow(this), EMessageCode.IsDelProject);
            if (user == MessageBoxResult.OK)
            {
                _viewModel.DeleteProject();
                _viewModel.ReadProjects();
            }
        }

        private void WinOpened(object sender, EventArgs e)
        {
            // BeginInvoke queues the project read to run after this handler returns, so the
            // pending box is not opened inside the open event itself.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    _viewModel.ReadProjects();
                });
            }));
        }

        private void BtnClick_ReadPrj(object sender, RoutedEventArgs e)
        {
            var owber = Window.GetWindow(this);
            var dlg = new EditIpWindow(1);
            dlg.Owner = owber;
            
            var vm = dlg.DataContext as EditIpVm;
            // A previously used read address, if any, is prefilled into the IP editor.
            if (!string.IsNullOrEmpty(_viewModel.ReadIp))
            {
                vm.ConnectIp.SetAddress(_viewModel.ReadIp);
            }
            
            if (dlg.ShowDialog() == true)
            {
                var conn = vm.GetConnection();

                var pBox = MsgBoxHelper.PendingBox(sender);
                    
                var rtnCode = _viewModel.ReadProjectFile(conn.Address, conn.Port);

                pBox.Close();

                if (rtnCode != EErrorCode.SUCCESS)
                {
                    MsgBoxHelper.WarningBox(this, rtnCode);
                }

                // The window closes with DialogResult true even after a failed read, once the
                // warning has been shown.
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
