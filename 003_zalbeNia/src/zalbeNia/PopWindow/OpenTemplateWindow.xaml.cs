/*
 * Lists project templates from local storage and the server, lets the user select, import, upload
 * or delete them, and opens the chosen one as project data. Each refresh runs RefreshData on a
 * BackgroundWorker with the current queryType, then InitData on the UI thread. A pending box
 * opened before a refresh is closed by the completion handler; the delete and upload handlers
 * close it themselves when their view-model call fails. Search edits made during a refresh set
 * _requery instead of starting a second run.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Panuon.WPF.UI;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.PopWindow
{
	/// <summary>
	/// OpenTemplateWindow.xaml 的交互逻辑
	/// </summary>
	public partial class OpenTemplateWindow : WindowX
	{
		OpenTemplateVm _viewModel;

		/// <summary>
		/// One worker is reused for every refresh. RunWorkerAsync is only called while it is idle,
		/// because a busy BackgroundWorker throws when started again.
		/// </summary>
		BackgroundWorker _statusBgWorker;
		// 0：无查询动作 1：仅本地查询 2：仅云查询 3：本地查询+云查询
		int queryType;

		/// <summary>
		/// The pending box of the refresh in progress, or null when none is shown; the completion
		/// handler closes and clears it.
		/// </summary>
		IPendingHandler pdBox;

		/// <summary>
		/// Set when the search text changes during a refresh, so the finished run is followed by
		/// one more with the latest query.
		/// </summary>
		bool _requery;

		public OpenTemplateWindow()
		{
			InitializeComponent();
			_viewModel = new OpenTemplateVm();

			// 每次打开查询本地+服務端
			queryType = 3;

			this.DataContext = _viewModel;

			pdBox = MsgBoxHelper.PendingBox(this, EPendingCode.Querying);

			// 启动
			InitWorker();
		}

		private void InitWorker()
		{
			_statusBgWorker = new BackgroundWorker();
			_statusBgWorker.WorkerReportsProgress = false;//可以汇报进度;
			_statusBgWorker.WorkerSupportsCancellation = true;//允许中断
			_statusBgWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
			_statusBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
			_statusBgWorker.RunWorkerAsync();
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A requested rerun restarts the worker before anything else. This leaves the pending
			// box open and discards this run's result.
			if (_requery)
			{
				_requery = false;
				_statusBgWorker.RunWorkerAsync();
				return;
			}

			if (pdBox != null)
			{
				pdBox.Close();
				pdBox = null;
			}

			var result = e.Result;
			// NULL means success and reloads the list with the same queryType that was queried;
			// any other code is shown as a warning.
			if (result is EErrorCode)
			{
				var rst = (EErrorCode)result;

				if (rst == EErrorCode.NULL)
				{
					// 刷新列表
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						_viewModel.InitData(queryType);
					}));
				}
				else
				{
					MsgBoxHelper.WarningBox(this, rst);
				}
			}
		}

		// 耗时操作在查询线程执行
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var rst = _viewModel.RefreshData(queryType);
			// 结果传递到RunWorkerCompleted事件中
			e.Result = rst;
		}

		/// <summary>
		/// 选中模版
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MouseUp_SelectTemplate(object sender, MouseButtonEventArgs e)
		{
			var btn = sender as Border;
			if (btn != null)
			{
				var itemDto = btn.DataContext as TemplateItemDto;
				if (itemDto != null)
				{
					// A click only sets IsSelect to true; nothing here clears it.
					itemDto.IsSelect = true;
				}
			}
		}

		private void BtnClick_Open(object sender, RoutedEventArgs e)
		{
			var rst = EErrorCode.NULL;

			EditIpWindow dlg = new EditIpWindow((int)EIpSelectType.Tem);
			dlg.Owner = Window.GetWindow(this);
			if (dlg.ShowDialog() == true)
			{
				var ipVm = dlg.DataContext as EditIpVm;

				// 通讯
				rst = EErrorCode.NULL;
				// The action assigns rst through the closure. The check below reads rst as it
				// stands when PendingBox returns.
				MsgBoxHelper.PendingBox(sender, () =>
				{
					rst = _viewModel.MakeProjectData(ipVm.GetConnection());
				},
				EPendingCode.LoadingTemplate);

				if (rst == EErrorCode.NULL)
				{
					// DialogResult true tells the caller that MakeProjectData succeeded for the
					// chosen connection.
					this.DialogResult = true;
					this.Close();
				}
				else
				{
					MsgBoxHelper.WarningBox(sender, rst);
				}
			}
		}

		private void BtnClick_LocalDel(object sender, RoutedEventArgs e)
		{
			// 等待
			pdBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Querying);

			// The delete itself runs on the UI thread while the pending box shows; only the
			// follow-up refresh runs on the worker.
			var rst = _viewModel.DeleteLocalTemplate();
			if (rst == EErrorCode.NULL)
			{
				// After a local delete only the local list is queried again.
				queryType = (int)ESelectType.Local;
				if (!_statusBgWorker.IsBusy)
				{
					_statusBgWorker.RunWorkerAsync();
				}
			}
			else
			{
				// 关闭等待
				pdBox.Close();
				pdBox = null;

				MsgBoxHelper.WarningBox(sender, rst);
			}
		}

		private void BtnClick_UploadCloud(object sender, RoutedEventArgs e)
		{
			// 等待
			pdBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Querying);

			var rst = _viewModel.UploadTemplate();
			if (rst == EErrorCode.NULL)
			{
				// 查询本地+服務端
				queryType = 3;
				if (!_statusBgWorker.IsBusy)
				{
					_statusBgWorker.RunWorkerAsync();
				}
			}
			else
			{
				// 关闭等待
				pdBox.Close();
				pdBox = null;

				MsgBoxHelper.WarningBox(sender, rst);
			}
		}

		private void BtnClick_CloudDel(object sender, RoutedEventArgs e)
		{
			// 等待
			pdBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Querying);

			var rst = _viewModel.DeleteCloudTemplate();
			if (rst == EErrorCode.NULL)
			{
				// After a cloud delete only the server list is queried again.
				queryType = (int)ESelectType.Server;
				if (!_statusBgWorker.IsBusy)
				{
					_statusBgWorker.RunWorkerAsync();
				}
			}
			else
			{
				// 关闭等待
				pdBox.Close();
				pdBox = null;

				MsgBoxHelper.WarningBox(sender, rst);
			}
		}

		private void BtnClick_LocalMode(object sender, RoutedEventArgs e)
		{
			// Choosing the tab that is already active is ignored, so TabIndex changes only on a
			// real switch.
			if (_viewModel.TabIndex == (int)ESelectType.Local) return;
			_viewModel.TabIndex = (int)ESelectType.Local;
		}

		private void BtnClick_CloudMode(object sender, RoutedEventArgs e)
		{
			if (_viewModel.TabIndex == (int)ESelectType.Server) return;
			_viewModel.TabIndex = (int)ESelectType.Server;
		}

		private void TbChange_SearchText(object sender, TextChangedEventArgs e)
		{
			// 等待
			if (pdBox == null)
			{
				// A new pending box is opened only when none is showing, so fast typing does not
				// stack boxes.
				pdBox = MsgBoxHelper.PendingBox(sender, EPendingCode.Querying);
			}

			// When TabIndex is neither local nor server, queryType keeps its previous value.
			if (_viewModel.TabIndex == (int)ESelectType.Local)
			{
				queryType = (int)ESelectType.Local;
			}
			else if(_viewModel.TabIndex == (int)ESelectType.Server)
			{
				queryType = (int)ESelectType.Server;
			}

			// 跟新
			if (!_statusBgWorker.IsBusy)
			{
				_statusBgWorker.RunWorkerAsync();
			}
			else
			{
				_requery = true;
			}
		}

		private void BtnClick_LocalImport(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
			openFileDlg.FileName = string.Empty;
			// There are two filter entries; FilterIndex is 1-based, so JSON files are listed by
			// default.
			openFileDlg.Filter = $"*.json|*.json|All files(*.*)|*.*";
			openFileDlg.Multiselect = false;//该值确定是否可以选择多个文件
			openFileDlg.FilterIndex = 1;
			openFileDlg.RestoreDirectory = true;
			if (openFileDlg.ShowDialog() == true)
			{
				var fileName = openFileDlg.FileName;

				EErrorCode rstRead = EErrorCode.NULL;
				try
				{
					// 读取本地文件
					var templtInfo = SerializerHelper.DeserializeToObject<CzScreenLayoutInfo>(File.ReadAllText(fileName));
					// A file that parses but has no Layout is reported as a format error, not a
					// read error.
					if ((templtInfo == null) || (templtInfo.Layout == null))
					{
						rstRead = EErrorCode.ServerClientJsonFormatErr;
					}
					else
					{
						Window owner = Window.GetWindow(this);
						InputNameWindow inputDlg = new InputNameWindow((int)EInputType.ProjectTemplateImport);
						inputDlg.Owner = owner;
						// Cancelling the name prompt leaves rstRead at NULL, so the import ends
						// without a message.
						if (inputDlg.ShowDialog() == true)
						{
							InputNameVm inputModel = inputDlg.DataContext as InputNameVm;

							// 保存
							rstRead = _viewModel.SaveTemplate(templtInfo, inputModel.NameContent);
						}
					}
				}
				catch (Exception)
				{
					// Any exception from reading, parsing, naming or saving is reported as
					// ReadJsonFileErr.
					rstRead = EErrorCode.ReadJsonFileErr;
				}

				if (rstRead != EErrorCode.NULL)
				{
					MsgBoxHelper.WarningBox(sender, rstRead);
				}
			}
		}
	}
}
