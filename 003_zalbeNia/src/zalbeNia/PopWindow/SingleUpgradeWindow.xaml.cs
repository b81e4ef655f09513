/*
 * Upgrades a single module, fixed by the port and position passed to the constructor. The upgrade
 * button runs UpgradeFile on a worker thread behind a pending box. Then, on the UI thread, it
 * either warns with a non-None code or opens a modal progress window for the upgrade task id and
 * rate. File-select buttons write the chosen path into the FileTypeSelectDto bound to the button.
 */
using jalnoRo.Common;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;
using Microsoft.Win32;
using Panuon.WPF.UI;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.PopWindow {
	/// <summary>
	/// SingleUpgradeWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SingleUpgradeWindow : Panuon.WPF.UI.WindowX {

		ModuleUpgradeVm _viewModel;

		public SingleUpgradeWindow(int port, string pos) {
			InitializeComponent();

			this._viewModel = new ModuleUpgradeVm();
			this._viewModel.InitModuleTrees(port, pos);
			this.DataContext = this._viewModel;
		}

		private void BtnClick_Exit(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void BtnClick_Upgrade(object sender, RoutedEventArgs e) {
			EErrorCode rtnCode = EErrorCode.None;

			IPendingHandler pbBox = MsgBoxHelper.PendingBox(sender);
			Task.Run(() => {
				try {
					rtnCode = this._viewModel.UpgradeFile();
				} finally {
					// Runs in finally, so the pending box is closed on the UI thread whether or
					// not UpgradeFile returns normally.
					this.Dispatcher.Invoke(() => {
						pbBox.Close();
						if (rtnCode != EErrorCode.None) {
							MsgBoxHelper.WarningBox(sender, rtnCode);
							return;
						}
						List<long> processlist = new List<long>();
						processlist.Add(this._viewModel.UpgradeTaskId);
						ProcessWindow processDialog = new ProcessWindow();
						var viewModel = new ProgressDialogVm(processlist, EProcessType.Upgrade, this._viewModel.UpgradeRate);
						processDialog.DataContext = viewModel;
						processDialog.Owner = Window.GetWindow(this);
						processDialog.ShowDialog();
					});
				}
			});
		}

		private void BtnClk_FileSelect(object sender, RoutedEventArgs e) {
			FileTypeSelectDto selectDto = (sender as Button).DataContext as FileTypeSelectDto;
			if (selectDto != null) {
				// The filter lists only the file type's own extension, so this dialog offers no
				// All files choice.
				OpenFileDialog ofd = new OpenFileDialog() {
					FileName = string.Empty,
					Filter = string.Format("*.{0}|*.{0}", EnumConvertHelper.ToExt(selectDto.FileType)),// 设置文件类型
					Multiselect = false,
					FilterIndex = 1,// 设置默认文件类型显示顺序
					RestoreDirectory = true // 保存对话框是否记忆上次打开的目录
				};
				var res = ofd.ShowDialog();
				if (res == true) {
					selectDto.FilePath = ofd.FileName;
				}
			}
		}
	}
}
