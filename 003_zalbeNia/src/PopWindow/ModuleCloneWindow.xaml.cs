/*
 * Runs a module clone from a popup. The constructor builds the view model and its options and
 * binds it. The clone button calls DoClone on a worker thread behind a pending box. When the call
 * ends, the UI thread closes the box. It then either warns with the returned error code or opens a
 * modal progress window that tracks the clone task id at the view model's clone rate.
 */
using jalnoRo.Common;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.PopWindow {
	/// <summary>
	/// ModuleCloneWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ModuleCloneWindow : Panuon.WPF.UI.WindowX {

		ModuleCloneVm _viewModel;

		public ModuleCloneWindow() {
			InitializeComponent();
			this._viewModel = new ModuleCloneVm();
			this._viewModel.InitOptions();
			this.DataContext = this._viewModel;
		}

		private void BtnClick_Clone(object sender, RoutedEventArgs e) {
			EErrorCode rtnCode = EErrorCode.None;
			// Stays false if DoClone throws, so the UI callback then only closes the pending box
			// and shows nothing else.
			bool cloned = false;
			var hanlder = MsgBoxHelper.PendingBox(sender);
			Task.Run(() => {
				try {
					rtnCode = this._viewModel.DoClone();
					cloned = true;
				} finally {
					this.Dispatcher.Invoke(() => {
						hanlder.Close();
						if (!cloned) {
							return;
						}
						if (rtnCode != EErrorCode.None) {
							MsgBoxHelper.WarningBox(sender, rtnCode);
							return;
						}
						List<Int64> processlist = new List<Int64>();
						processlist.Add(this._viewModel.CloneTaskId);
						ProcessWindow processDialog = new ProcessWindow();
						var viewModel = new ProgressDialogVm(processlist, EProcessType.Clone, this._viewModel.CloneRate);
						processDialog.DataContext = viewModel;
						processDialog.Owner = Window.GetWindow(this);
						processDialog.ShowDialog();
					});

				}
			});

		}

		private void BtnClick_Exit(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}
