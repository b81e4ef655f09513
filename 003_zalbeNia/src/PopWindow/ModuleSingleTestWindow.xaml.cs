/*
 * Runs tile tests for one module, chosen by the port and position given to the constructor. The
 * test and stop buttons each run their view model call through a pending box. Each shows a warning
 * when the returned code is not None.
 */
using jalnoRo.Common;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using System.Windows;
using System.Windows.Controls;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.PopWindow {
	/// <summary>
	/// SingleTestWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SingleTestWindow : Panuon.WPF.UI.WindowX {
		ModuleTestVm _viewModel = null;

		public SingleTestWindow(int port, string pos) {
			InitializeComponent();

			this._viewModel = new ModuleTestVm();
			this._viewModel.InitModuleTrees(port, pos);
			this.DataContext = this._viewModel;
		}

		private void BtnClick_TileTest(object sender, RoutedEventArgs e) {

			// The test type comes from the clicked button's Tag, so each test button picks its
			// test in XAML; a sender that is not a Button throws here.
			var testType = ConvertHelper.ToInt32((sender as Button).Tag);
			EErrorCode rst = EErrorCode.None;
			MsgBoxHelper.PendingBox(sender, () => {
				rst = _viewModel.TileTest(testType);
			});
			if (rst != EErrorCode.None) {
				MsgBoxHelper.WarningBox(sender, rst);
			}

		}

		private void BtnClick_Exit(object sender, RoutedEventArgs e) {
			Close();
		}

		private void BtnClick_StopTest(object sender, RoutedEventArgs e) {
			EErrorCode rst = EErrorCode.None;
			MsgBoxHelper.PendingBox(sender, () => {
				rst = this._viewModel.StopTest();
			});
			if (rst != EErrorCode.None) {
				MsgBoxHelper.WarningBox(sender, rst);
			}
		}
	}
}
