/*
 * Shows the module reboot dialog over a ModuleResetVm module tree, runs TileReboot on a worker
 * thread behind a pending box and reports the result.
 */
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Panuon.WPF.UI;
using jalnoRo.ScreenModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.PopWindow
{
	/// <summary>
	/// ModuleResetWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ModuleResetWindow : WindowX
	{
		private ModuleResetVm _viewModel;

		public ModuleResetWindow()
		{
			InitializeComponent();

			_viewModel = new ModuleResetVm();
			_viewModel.InitModuleTrees();

			this.DataContext = _viewModel;
		}

		private void BtnClick_Reset(object sender, RoutedEventArgs e)
		{
			EErrorCode rst = EErrorCode.NULL;

			var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.ModuleRebooting);

			Task.Run(() =>
			{
				try
				{
					// 重启
					rst = _viewModel.TileReboot();
				}
				finally
				{
					// The finally block closes the pending box even if TileReboot throws. It goes
					// through the Dispatcher because WPF windows may only be touched from the UI
					// thread.
					this.Dispatcher.Invoke(() =>
					{
						// 关闭等待
						pbBox.Close();

						if (rst != EErrorCode.NULL)
						{
							MsgBoxHelper.WarningBox(sender, rst);
						}
						else
						{
							MsgBoxHelper.InfoBox(sender, EMessageCode.ModuleRebootSuccess);
						}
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
