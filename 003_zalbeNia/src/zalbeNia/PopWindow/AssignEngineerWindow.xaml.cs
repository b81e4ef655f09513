/*
 * Shows engineers available for an appointment time and lets the user pick one; the caller reads
 * the choice from the view model after a true dialog result. The view model is built from the
 * time. A search runs once the content renders and again on the search button. The list's selected
 * index is pushed into the view model after each search and each selection change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 分派工程师：按预约时间查询可分派的工程师
    /// </summary>
    public partial class AssignEngineerWindow : WindowX
    {
        private AssignEngineerVm _viewModel;

        public AssignEngineerWindow(string appointTime)
        {
            InitializeComponent();

            _viewModel = new AssignEngineerVm(appointTime);
            this.DataContext = _viewModel;
        }

        private void WinContentRendered(object sender, EventArgs e)
        {
            // The handler ignores its event args, so null is passed to reuse the search on first
            // render.
            BtnClick_Search(sender, null);
        }

        private void BtnClick_Search(object sender, RoutedEventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(sender, () =>
            {
                rst = _viewModel.SearchEngineers();
            }, EPendingCode.Querying);
            // Runs whether or not the search failed, so the view model's selection follows the
            // list's current index, which may be -1.
            _viewModel.SelectUser(lvEngineer.SelectedIndex);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectUser(lvEngineer.SelectedIndex);
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            // With nothing selected the window stays open and shows the no-selection code.
            if (_viewModel.SelectedEngineer == null)
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.DataGridNoItemSelectCode);
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
