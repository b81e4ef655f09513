/*
 * Lets the user pick one upgrade file per file type and then starts a multi-module operation. Each
 * file button writes its chosen path into the FileTypeSelectDto it is bound to. The upgrade button
 * asks MultiModuleOperateVm to turn those files into ScreenMaintainReqDto requests and hands them,
 * with the operation type given to the constructor, to a modal progress window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Panuon.WPF.UI;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.PopWindow
{
	/// <summary>
	/// MultiModuleUpgradeWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MultiModuleUpgradeWindow : WindowX
	{
		/// <summary>
		/// view model
		/// </summary>
		private MultiModuleOperateVm _viewModel;


		public MultiModuleUpgradeWindow(EProcessType operType)
		{
			InitializeComponent();

			_viewModel = new MultiModuleOperateVm(operType);
			this.DataContext = _viewModel;
		}

		private void BtnClk_FileSelect(object sender, RoutedEventArgs e)
		{
			// 获取按钮绑定的Dto数据
			var btn = sender as Button;
			var fileSelDto = btn.DataContext as FileTypeSelectDto;
			if (fileSelDto != null)
			{
				Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
				openFileDlg.FileName = string.Empty;
				// The filter lists only the bound type's extension; if ToExt returned "bin", the
				// filter would be "*.bin|*.bin".
				openFileDlg.Filter = $"*.{fileSelDto.FileType.ToExt()}|*.{fileSelDto.FileType.ToExt()}";
				openFileDlg.Multiselect = false;//该值确定是否可以选择多个文件
				openFileDlg.FilterIndex = 1;
				openFileDlg.RestoreDirectory = true;
				// FilePath keeps its previous value when the dialog is cancelled.
				if (openFileDlg.ShowDialog() == true)
				{
					fileSelDto.FilePath = openFileDlg.FileName;
				}
			}
		}

		private void BtnClick_Exit(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void BtnClick_Upgrade(object sender, RoutedEventArgs e)
		{
			// 读取文件
			var rstFile = EErrorCode.NULL;
			List<ScreenMaintainReqDto> screenMaintainDtos;
			rstFile = _viewModel.UpgradeFile(out screenMaintainDtos);

			// When the files cannot be read, the progress window is never opened and the user can
			// pick files again.
			if (rstFile != EErrorCode.NULL)
			{
				MsgBoxHelper.WarningBox(sender, rstFile);
				return;
			}

			// 升级
			ProcessWindow processDlg = new ProcessWindow();
			var processModel = new ProgressDialogVm(_viewModel.OperateType, screenMaintainDtos);
			processDlg.DataContext = processModel;
			processDlg.Owner = Window.GetWindow(this);
			processDlg.ShowDialog();
		}
	}
}
