/*
 * Shows the calibration dialog over a ModuleResetVm module tree and runs the calibration off the
 * UI thread behind a pending box, reporting the outcome once that box is closed.
 */
using zalbeNia.Common;
using zalbeNia.ViewModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.ViewModel.Dtos;
using jalnoRo.ScreenModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Panuon.WPF.UI;

namespace zalbeNia.PopWindow
{
	/// <summary>
	/// ModuleCalibrateWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ModuleCalibrateWindow : WindowX
	{
		private ModuleResetVm _viewModel;
		public ModuleCalibrateWindow()
		{
			InitializeComponent();

			_viewModel = new ModuleResetVm();
			_viewModel.Title = ResourceHelper.GetString("Key_校正");
			_viewModel.InitModuleTrees();

			this.DataContext = _viewModel;
		}

		private void BtnClick_Reset(object sender, RoutedEventArgs e)
		{
			EErrorCode rst = EErrorCode.NULL;
			System.Exception error = null;

			var pbBox = MsgBoxHelper.PendingBox(sender, EPendingCode.ModuleCorrecting);

			// Calibration runs on a worker thread. rst and error are written there and are read
			// only inside the Dispatcher.Invoke callback, after the work has finished.
			Task.Run(() =>
			{
				try
				{
					// 校正
					rst = _viewModel.ModuleCalibrate();
				}
				catch (System.Exception ex)
				{
					error = ex;
				}
				finally
				{
					this.Dispatcher.Invoke(() =>
					{
						// 关闭等待
						pbBox.Close();

						// An exception takes precedence over an error code, and success is
						// reported only when neither is set.
						if (error != null)
						{
							MessageBox.Show(this, error.Message);
						}
						else if (rst != EErrorCode.NULL)
						{
							MsgBoxHelper.WarningBox(sender, rst);
						}
						else
						{
							MsgBoxHelper.InfoBox(sender, EMessageCode.ModuleCorrectSuccess);
						}
					});
				}
			});
		}
	}
}
