/*
 * Drives the screen overview page. A background worker queries base, hub, fan and module status
 * through MainHttpMethod and shows staged progress text; when it finishes, the view model's layout
 * data is drawn onto a canvas of hub, LDU, port-box and line controls. The drawn layout is zoomed
 * with a LayoutTransform kept between 20% and 350%, refitted to the scroll viewer on resize, right
 * click or the fit button, and panned by dragging. Resting the pointer on a module or port box
 * arms an 800 ms timer that opens an info popup, and a double click opens a modal detail window
 * built from MagerScreenManage's current screen info. A separate live view reads a video stream
 * with OpenCvSharp on a thread-pool task and hands cloned frames to the dispatcher; cancelling the
 * shared CancellationTokenSource stops it.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.PopWindow;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.View;
using jalnoRo.Common;
using OpenCvSharp;
using Panuon.WPF.UI;
using Point = System.Windows.Point;
using Window = System.Windows.Window;


namespace zalbeNia.UserControls.Overview
{
    /// <summary>
    /// ScreenOverView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenOverView : MenuPageControl
    {
        #region 屏幕概览

        /// <summary>
        /// 视图模型
        /// </summary>
        private ScreenOverViewVM _viewModel;

        /// <summary>
        /// 状态刷新的后台工作线程
        /// </summary>
        private BackgroundWorker _statusBgWorker;

        /// <summary>
        /// 屏幕视频源读取对象
        /// </summary>
        private VideoCapture videoCapture;

        /// <summary>
        ///  播放实时屏幕内容等待状态
        /// </summary>
        private Object playObj;

        /// <summary>
        ///  播放实时屏幕内容等待状态
        /// </summary>
        private Boolean IsStartPlay = false;

        /// <summary>
        ///  播放实时屏幕内容线程任务
        /// </summary>
        private Task streamReadTask;

        /// <summary>
        /// 中断播放实时屏幕内容线程任务
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// 打开模块的延迟定时器
        /// </summary>
        private readonly DispatcherTimer openModuleTimer;

        /// <summary>
        /// 打开端口盒的延迟定时器
        /// </summary>
        private readonly DispatcherTimer openHubTimer;

        /// <summary>
        /// 画布放大倍数
        /// </summary>
        private double scalePercent = 100;

        /// <summary>
        /// 画布最大倍数350%
        /// </summary>
        private const double canvasMaxScale = 350;

        /// <summary>
        /// 画布最小倍数20%
        /// </summary>
        private const double canvasMinScale = 20;

        /// <summary>
        /// 画布边距
        /// </summary>
        private const int canvasMargin = 10;


        #region 鼠标拖动

        /// <summary>
        /// 鼠标拖动开始点
        /// </summary>
        private Point previousPoint;

        /// <summary>
        /// 值作为是要开始鼠标拖动
        /// </summary>
        private bool isTranslateStart = false;

        /// <summary>
        /// 当前显示Port端口盒提示信息的模块，需要关闭弹出窗口时
        /// </summary>
        private PortBoxVm currHubVm;

        /// <summary>
        /// 当前显示模块提示信息的模块，需要关闭弹出窗口时
        /// </summary>
        private LedModuleVm currModuleVm;
        #endregion



        /// <summary>
        /// 初始化屏幕概览模块控件
        /// </summary>
        public ScreenOverView()
        {
          
            
            // The view model is created before InitializeComponent and becomes the DataContext
            // right after, so XAML bindings find it. cts starts uncancelled so that StopStream and
            // TabIndex_Changed can cancel it before any stream has been started.
            _viewModel = new ScreenOverViewVM();
            this.cts = new CancellationTokenSource();
            this.scalePercent = 100;
            this.playObj = new Object();
            InitializeComponent();
            this.DataContext = _viewModel;

            // Both popup timers fire once: each Tick opens its popup and stops the timer. A popup
            // therefore appears only after the pointer has rested 800 ms on the same module or
            // port box. Border_MouseMove and Border_MouseDown stop the timers to cancel a pending
            // open.
            this.openModuleTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(800) };
            this.openModuleTimer.Tick += (s, e) =>
            {
                this.modulePop.IsOpen = true;
                this.openModuleTimer.Stop();
            };
            this.openHubTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(800) };
            this.openHubTimer.Tick += (s, e) =>
            {
                this.hubPop.IsOpen = true;
                this.openHubTimer.Stop();
            };
            // Starts the first status query at once, so the page begins loading as soon as it is
            // constructed.
            this.InitWorker();
        }


        /// <summary>
        /// 初始化后台查询状态处理器
        /// </summary>
        private void InitWorker()
        {
            // Progress reports carry the text shown in ProgressTips. Cancellation support lets
            // BtnClick_Refresh and CancelQueryWorker stop a running query between progress
            // callbacks.
            this._statusBgWorker = new BackgroundWorker();
            this._statusBgWorker.WorkerReportsProgress = true;
            this._statusBgWorker.WorkerSupportsCancellation = true;
            this._statusBgWorker.DoWork += this.backgroundWorker_DoWork;
            this._statusBgWorker.RunWorkerCompleted += this.backgroundWorker_RunWorkerCompleted;
            this._statusBgWorker.ProgressChanged += this.backgroundWorker_ProgressChanged;
            // UpdateWorking is set before the worker starts and cleared in RunWorkerCompleted, so
            // it brackets the whole query. The argument true asks RefreshBaseInfo for a quick
            // load; the refresh button passes false.
            this._viewModel.UpdateWorking = true;
            this._statusBgWorker.RunWorkerAsync(true);
        }

        /// <summary>
        /// 状态刷新处理器处理逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread in four phases: base info, hub status, fan status, then
            // module status. Each progress message is the finished phases' lines in sbRst plus the
            // current phase's count. After every phase, a pending cancellation ends the work with
            // e.Cancel set. The hub and module counts come from the screen info read once here,
            // before any refresh.
            var quickload = (bool)e.Argument;
            StringBuilder sbRst = new StringBuilder();

            var info = MagerScreenManage.Instance.GetCurrentScreenInfo();
            int moduleNum = info.ModuleInfoList.Count();
            int hubNum = info.HubInfoList.Count();
            string rst = string.Format(ResourceHelper.GetString("Key_获取系统状态"), $"{1}%");
            // Each phase gets its own token source. A callback cancels it when the worker has a
            // pending cancellation, which is how the running MainHttpMethod call is told to stop
            // early.
            CancellationTokenSource ctsource = new CancellationTokenSource();

            this._statusBgWorker.ReportProgress(1, rst);

            MainHttpMethod.Instance.RefreshBaseInfo(quickload, (num) =>
            {
                var progress = num;
                if (_statusBgWorker.CancellationPending)
                {
                    ctsource.Cancel(); // 取消后续操作
                }
                string val = string.Format(ResourceHelper.GetString("Key_获取系统状态"), $"{progress}%");

                this._statusBgWorker.ReportProgress(canvasMargin, val);
            }, ctsource.Token);
            // Reached once RefreshBaseInfo returns; a cancellation during it stops the work here,
            // before any hub query starts.
            if (_statusBgWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            rst = string.Format(ResourceHelper.GetString("Key_获取系统状态"), "100%");
            sbRst.AppendLine(rst);

            // A fresh source replaces the earlier one, which may already be cancelled.
            ctsource = new CancellationTokenSource();
            MainHttpMethod.Instance.RefreshHubStatusInfo(((num) =>
            {
                // Maps hub progress into 1..30 with integer division. With hubNum 10, num 5 gives
                // 5*30/10+1 = 16; num 10 gives 31, which is capped to 30. With no hubs the value
                // is 100.
                int progress = 1;
                if (hubNum == 0) progress = 100;
                else progress = (num * 30 / hubNum) + 1;
                if (progress >= 31) progress = 30;
                if (_statusBgWorker.CancellationPending)
                {
                    ctsource.Cancel(); // 取消后续操作
                }
                // The text shows the raw count num out of hubNum, while the percentage is scaled.
                string val = string.Format(ResourceHelper.GetString("Key_获取Hub状态"), $"{num}/{hubNum}");
                StringBuilder sb = new StringBuilder();
                sb.Append(sbRst).Append(val);
                this._statusBgWorker.ReportProgress(progress, sb.ToString());
            }), ctsource.Token);
            if (_statusBgWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            rst = string.Format(ResourceHelper.GetString("Key_获取Hub状态"), "100%");
            sbRst.AppendLine(rst);

            // The fan phase scales its progress and its count text by hubNum, the same way the hub
            // phase does.
            ctsource = new CancellationTokenSource();
            MainHttpMethod.Instance.RefreshFanStatusInfo(((num) =>
            {
                int progress = 1;
                if (hubNum == 0) progress = 100;
                else progress = (num * 30 / hubNum) + 1;
                if (progress >= 31) progress = 30;
                if (_statusBgWorker.CancellationPending)
                {
                    ctsource.Cancel(); // 取消后续操作
                }
                string val = string.Format(ResourceHelper.GetString("Key_获取Fan状态"), $"{num}/{hubNum}");
                StringBuilder sb = new StringBuilder();
                sb.Append(sbRst).Append(val);
                this._statusBgWorker.ReportProgress(progress, sb.ToString());
            }), ctsource.Token);
            if (_statusBgWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            rst = string.Format(ResourceHelper.GetString("Key_获取Fan状态"), "100%");
            sbRst.AppendLine(rst);

            ctsource = new CancellationTokenSource();
            MainHttpMethod.Instance.RefreshTileStatusInfo(((num) =>
            {
                // Maps module progress into 31..100. With moduleNum 40, num 20 gives 20*70/40+31 =
                // 66; num 40 gives 101, which is capped to 100. With no modules the value is 100.
                int progress = 0;
                if (moduleNum == 0) progress = 100;
                else progress = (num * 70 / moduleNum) + 31;
                if (progress >= 100) progress = 100;
                if (_statusBgWorker.CancellationPending)
                {
                    ctsource.Cancel(); // 取消后续操作
                }
                string val = string.Format(ResourceHelper.GetString("Key_获取模块状态"), $"{num}/{moduleNum}");
                StringBuilder sb = new StringBuilder();
                sb.Append(sbRst).Append(val);
                this._statusBgWorker.ReportProgress(progress, sb.ToString());
            }), ctsource.Token);
            if (_statusBgWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            rst = string.Format(ResourceHelper.GetString("Key_获取模块状态"), "100%");
            // The last line is appended without a newline. The final report at 100 then shows the
            // four completed phase lines together.
            sbRst.Append(rst);
            this._statusBgWorker.ReportProgress(100, sbRst.ToString());
        }


        /// <summary>
        /// 状态刷新处理器线程变更执行逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread and pushes only the text of the report into the view model.
            var progress = e.ProgressPercentage;
            var val = e.UserState as string;
            this._viewModel.ProgressTips = val;
        }

        /// <summary>
        /// 状态刷新处理器线程完成执行逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread whether the work finished, was cancelled or threw. In every
            // case the other views are updated, the busy flag is cleared and the layout is
            // redrawn.
            this._viewModel.UpdateOtherViews();
            this._viewModel.UpdateWorking = false;
            // When a local screen is open, the main window's status is set from the current sign
            // info. Without sign info it falls back to Disconnected with an empty address.
            if (MagerScreenManage.Instance.OpenLocal)
            {
                MainMenuWin win = _viewModel.WindowX as MainMenuWin;
                if (win != null)
                {
                    var vm = win.DataContext as MainMenuVm;
                    if (vm != null)
                    {
                        string address = string.Empty;
                        EErrorStatus status = EErrorStatus.Disconnected;
                        var signInfo = MagerScreenManage.Instance.GetCurrentSign();
                        if (signInfo != null)
                        {
                            var sysinfo = signInfo.GetMainSystemInfo();
                            address = signInfo.GetScreenConnection().Address;
                            status = sysinfo.Status;
                        }

                        vm.SetLocalScreenStatus(status, address);
                    }
                }
            }
            // Drawn last, so the layout reflects whatever status data the query managed to load.
            this.DrawScreen();
        }

        public void CancelQueryWorker()
        {
            // Only requests cancellation. DoWork notices it in the next progress callback or at
            // the end of the current phase, and RunWorkerCompleted still runs afterwards.
            _statusBgWorker.CancelAsync();
        }


        /// <summary>
        /// 刷新顶层窗体右侧菜单区域信息
        /// </summary>
        public override EErrorCode RefreshData()
        {
            // Exceptions from InitMiniScreen or RefreshBriefRightData are logged and reported as
            // Comm_LocalErr. DrawScreen is queued on the dispatcher, so it runs after this returns
            // and outside this try block.
            EErrorCode rst = EErrorCode.NONE;
            try
            {
                this._viewModel.InitMiniScreen();
                this._viewModel.RefreshBriefRightData();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DrawScreen();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                rst = EErrorCode.Comm_LocalErr;
            }
            return rst;

        }

        #endregion
        #region 实时画面

        /// <summary>
        /// 标签选中处理逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabIndex_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Switching tabs cancels the live stream, which PlayVideo sees on its next loop pass.
            // The image goes back to the play icon, drawn at its natural size.
            cts.Cancel();
            this.streamImg.Source = new BitmapImage(new Uri("pack://application:,,,/Resource/Images/Play.png"));
            this.streamImg.Stretch = Stretch.None;
            this.spinStatus.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 关闭实时画面
        /// </summary>
        public void StopStream()
        {
            // Cancels like a tab change but leaves the image alone; PlayVideo's exit path restores
            // visibility and hides the spinner.
            cts.Cancel();
        }

        /// <summary>
        /// 点击实时画面播放按钮逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridClick_StreamPlay(object sender, MouseButtonEventArgs e)
        {
            // IsStartPlay turns true only inside PlayVideo once the capture is open. From then
            // until the loop exits, further clicks are ignored.
            if (IsStartPlay) return;
            this.spinStatus.Visibility = Visibility.Visible;
            this.streamImg.Visibility = Visibility.Collapsed;
            // A new token source replaces the one that stopped the previous stream, because a
            // cancelled source cannot be reset.
            this.cts = new CancellationTokenSource();
            this.streamReadTask = Task.Run(() => { PlayVideo(this.cts.Token); });
        }

        /// <summary>
        /// 播放实时画面逻辑
        /// </summary>
        /// <param name="token"></param>
        private void PlayVideo(CancellationToken token)
        {
            // Runs on a thread-pool task. With no URL it shows a message through the dispatcher
            // and returns. Otherwise it opens the capture and loops until the token is cancelled,
            // reopening fails too many times in a row, or reading a frame throws.
            string videoUrl = _viewModel.ScreenStreamUrl;
            if (string.IsNullOrEmpty(videoUrl))
            {                
                this.Dispatcher.Invoke(new Action(() => {
                    MessageBox.Show("无有效视频源");
                    this.spinStatus.Visibility = Visibility.Collapsed;
                    this.streamImg.Visibility = Visibility.Visible;
                }));
                return;
            }
            // Starting failTimes at 1 makes the first pass with an open capture hide the spinner.
            // idx counts frames within one second of video for frame skipping.
            int failTimes = 1;
            int idx = 1;
            //创建视频读写对象
            videoCapture = new VideoCapture(videoUrl, VideoCaptureAPIs.ANY);

            //循环读取视频帧
            while (!token.IsCancellationRequested) //判断后台程序是否要求取消任务
            {
                // While the capture is not open, it is released and reopened every 500 ms.
                // failTimes climbs 2, 3, … and the loop gives up once it passes 20, roughly ten
                // seconds of failed attempts.
                if (!videoCapture.IsOpened())  //判断视频帧是否正常
                {
                    failTimes++;
                    videoCapture.Release();
                    //连续10秒读取不到帧则报读取失败
                    if (failTimes > 20)
                    {
                        break;
                    }
                    videoCapture.Open(videoUrl, VideoCaptureAPIs.ANY);//重连                      
                    Thread.Sleep(500);
                    continue;
                }
                else
                {
                    // failTimes above zero marks the first good pass after a start or reopen: the
                    // spinner is hidden and IsStartPlay is set once. failTimes then stays 0 until
                    // the capture closes again.
                    if (failTimes > 0)
                    {
                        failTimes = 0;
                        this.Dispatcher.Invoke(new Action(() => { this.spinStatus.Visibility = Visibility.Collapsed; }));
                        IsStartPlay = true;
                    }
                    try
                    {
                        // Each frame is read into a Mat that is disposed at the end of the pass.
                        // An empty or failed read moves to the next pass without counting as a
                        // failure.
                        var frameRate = (int)videoCapture.Fps;
                        using var sourceBitmap = new Mat();
                        var play = videoCapture.Read(sourceBitmap);
                        if (!play || sourceBitmap == null || sourceBitmap.Empty())
                        {
                            continue;
                        }
                        // idx cycles 2, 3, …, fps, 1, and frames where idx is a multiple of 3 are
                        // skipped. At 25 fps, indices 3, 6, …, 24 drop 8 of every 25 frames. When
                        // Fps reads as 0, idx stays 1 and every frame is shown.
                        idx = idx % Math.Max(frameRate, 1) + 1;
                        if (idx % 3 > 0)
                        {
                            SetVideoCapture(sourceBitmap); //显示视频流                        
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while reading ends the loop; the not-cancelled branch
                        // below then shows the error message.
                        LogHelper.Error(ex.Message);
                        break;
                    }
                }
            }
            // The token tells the two exits apart. Not cancelled means the stream failed or threw,
            // so an error is shown. Cancelled means StopStream or a tab change ended it. Both
            // paths restore the image and hide the spinner.
            IsStartPlay = false;
            //退出视频
            if (!token.IsCancellationRequested)  //判断后台程序是否要求取消任务 流读取失败
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    MessageBox.Show("视频源异常");
                    this.streamImg.Visibility = Visibility.Visible;
                    this.spinStatus.Visibility = Visibility.Collapsed;
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.streamImg.Visibility = Visibility.Visible;
                    this.spinStatus.Visibility = Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// 将流转为位图
        /// </summary>
        /// <param name="frame"></param>
        private void SetVideoCapture(Mat frame)
        {
            // The frame is cloned because the caller's Mat is disposed when its loop pass ends,
            // while this display runs later on the UI thread. The clone is disposed there once it
            // has been converted.
            var bitImage = frame.Clone();            
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (streamImg.Visibility != Visibility.Visible)
                {
                    streamImg.Visibility = Visibility.Visible;
                }
                var bitmapImage = BitmapSourceConvert.MatToBitmapImage(bitImage);
                bitImage.Dispose();
                // A null conversion leaves the previous frame on screen.
                if (bitmapImage != null)
                {
                    streamImg.Stretch = Stretch.Uniform;
                    this.streamImg.Source = bitmapImage;
                }
            }));

        }

        #endregion

        #region 按键事件

        /// <summary>
        /// 全量刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnClick_Refresh(object sender, RoutedEventArgs e)
        {
            // A running query is cancelled first and given two seconds behind a pending box. If it
            // is still busy after that, the user is warned and no new run starts, since
            // RunWorkerAsync throws while the worker is busy.
            if (this._statusBgWorker.IsBusy)
            {
                this._statusBgWorker.CancelAsync();
                IPendingHandler handler = MsgBoxHelper.PendingBox(sender, EPendingCode.Canceling);
                await Task.Delay(2000);
                handler.Close();
                if (this._statusBgWorker.IsBusy)
                {
                    MsgBoxHelper.WarningBox(sender, EErrorCode.Comm_ScreenBusy);
                    return;
                }
            }
            // false asks RefreshBaseInfo for a full rather than quick load.
            this._viewModel.UpdateWorking = true;
            this._statusBgWorker.RunWorkerAsync(false);
        }

        /// <summary>
        /// 弹出测试窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Test(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the test window closes. A test still running at that point
            // is stopped on the thread pool, so the UI does not wait for it.
            ModuleTestingWindow window = new ModuleTestingWindow();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
            ModuleTestVm TestVm = window.DataContext as ModuleTestVm;
            if (TestVm != null && TestVm.IsInTest)
            {
                Task.Run(() => { return TestVm.StopTest(); });
            }
        }

        /// <summary>
        /// 弹出亮度调节窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Brightness(object sender, RoutedEventArgs e)
        {
            Window window = new BrightSettingWindow();
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        /// <summary>
        /// 弹出色温调节弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Gamma(object sender, RoutedEventArgs e)
        {
            // The button toggles the popup: a click while it is open closes it, otherwise it opens
            // above the clicked button.
            if (this.gammaPop.IsOpen)
            {
                this.gammaPop.IsOpen = false;
                return;
            }
            var button = sender as Button;
            if (button != null)
            {
                this.gammaPop.PlacementTarget = button;
                this.gammaPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                this.gammaPop.IsOpen = true;
            }
        }

        /// <summary>
        /// 向屏幕发送色温
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_SendGamma(object sender, RoutedEventArgs e)
        {
            // A result other than NONE from ChangeGammaIdx is shown as a warning, and the popup
            // closes either way.
            EErrorCode rst = EErrorCode.NONE;
            MsgBoxHelper.PendingBox(sender,() => { rst = this._viewModel.ChangeGammaIdx(); });
            if (rst != EErrorCode.NONE)
            {
                MsgBoxHelper.WarningBox(sender, rst);
            }
            this.gammaPop.IsOpen = false;
        }

        /// <summary>
        /// 显示状态信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_ShowStatus(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;
            // The button's Tag holds the category as a number. The horizontal offset positions the
            // popup (-200 for warnings, -100 for errors, 0 otherwise) and also records which
            // button opened it. Clicking that same button again closes the popup and resets the
            // tab to 0.
            EAbnormalCat err = (EAbnormalCat)(ConvertHelper.ToInt32(button.Tag, 0));
            int offset = 0;
            if (err == EAbnormalCat.Warning)
            {
                offset = -200;
            }
            else if (err == EAbnormalCat.Error)
            {
                offset = -100;
            }
            if (this.statusPop.IsOpen && this.statusPop.HorizontalOffset == offset)
            {
                this.statusPop.IsOpen = false;
                this._viewModel.StatusView.TabIndex = 0;
                return;
            }
            // Opening from a different button first closes the popup and then reopens it, so the
            // new placement target and offset take effect. The suggestion list is rebuilt for the
            // chosen category.
            this._viewModel.StatusView.TabIndex = (int)err;
            this.statusPop.IsOpen = false;
            this._viewModel.StatusView.InitSuggestList(err);
            this.statusPop.PlacementTarget = button;
            this.statusPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.statusPop.HorizontalOffset = offset;
            this.statusPop.IsOpen = true;
        }

        #endregion

        #region 屏幕布局图绘制

        /// <summary>
        /// 绘制屏幕
        /// </summary>
        public void DrawScreen()
        {
            // Returns when the view model reports no layout data. Otherwise the canvas is cleared
            // and refilled in order: hub controls, LDU controls, one port-box overlay, then lines,
            // and the zoom is refitted at the end. Everything is placed with a zero margin, so the
            // port box sits at the canvas origin. The mouse handlers rely on this when they test
            // the pointer against hub positions in canvas coordinates.
            if(!this._viewModel.DrawScreenStructData())
            {
                return;
            }
            Point margin = new Point(0, 0);
            ScreenBodyVm ledScr = this._viewModel.GetScreenBody();
            System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.mainCv);
            // Clearing drops the previous draw's controls before this draw's controls are added.
            this.mainCv.Children.Clear();
            

            if (ledScr.HubList.Count > 0)
            {
                foreach (var hb in ledScr.HubList)
                {
                    this.mainCv.Children.Add(hb);
                    // Every control in HubList needs its HubTitle as a key in HubVmDict, or the
                    // indexer throws KeyNotFoundException.
                    var hubVm = ledScr.HubVmDict[hb.HubTitle];

                    Canvas.SetLeft(hb, hubVm.PosX + margin.X);
                    Canvas.SetTop(hb, hubVm.PosY + margin.Y);
                }
            }
            if (ledScr.LduList.Count > 0)
            {
                foreach (var ldu in ledScr.LduList)
                {
                    this.mainCv.Children.Add(ldu);
                    // LDU controls carry their own canvas position and are drawn only after they
                    // have been placed.
                    Canvas.SetLeft(ldu, ldu.PosX + margin.X);
                    Canvas.SetTop(ldu, ldu.PosY + margin.Y);
                    ldu.DrawLDU(true);
                }
            }
            // A new port-box overlay is built on each draw and bound to ScreenHubs. ZIndex 99
            // keeps it above the other canvas children, including the lines added after it.
            PortHubBoxControl pHub = new PortHubBoxControl();
            pHub.DataContext = ledScr.ScreenHubs;

            this.mainCv.Children.Add(pHub);
            Canvas.SetLeft(pHub, margin.X);
            Canvas.SetTop(pHub, margin.Y);
            Panel.SetZIndex(pHub, 99);

            if (ledScr.LineList.Count > 0)
            {
                foreach (var line in ledScr.LineList)
                {
                    this.mainCv.Children.Add(line);
                    Canvas.SetLeft(line, margin.X);
                    Canvas.SetTop(line, margin.Y);
                    line.RefreshLine(false,true);
                }
            }
            // Refits the zoom after every draw, so a redraw discards any manual zoom.
            this.ResizeCanvas(ledScr.ScrWidth, ledScr.ScrHeight, canvasMargin);
        }

        /// <summary>
        /// 设置画布大小
        /// </summary>
        /// <param name="shapeWidth"></param>
        /// <param name="shapeHeight"></param>
        /// <param name="margin"></param>
        private void ResizeCanvas(double shapeWidth, double shapeHeight, double margin)
        {            
            // Fits the view model's canvas size into the scroll viewer using the smaller of the
            // width and height ratios, then clamps the result to 20%..350%. Example: an 800×600
            // viewport and a 1600×900 canvas give ratios 0.5 and 0.667, so step is 0.5 and
            // scalePercent is 50. If ActualWidth is still 0, the scale falls back to 1.0, which is
            // 100%.
            if (this._viewModel.CanvasWidth > 0 && this._viewModel.CanvasHeight > 0)
            {
                this.scalePercent = 100;
                var step = 1.0;
                if (this.cvScroll.ActualWidth > 0)
                {
                    var wscale = this.cvScroll.ActualWidth / _viewModel.CanvasWidth;
                    var hscale = this.cvScroll.ActualHeight / _viewModel.CanvasHeight;
                    step = Math.Min(wscale, hscale);
                    this.scalePercent = step * this.scalePercent;
                    if (this.scalePercent > canvasMaxScale)
                    {
                        step = 3.5;
                        this.scalePercent = canvasMaxScale;
                    }
                    else if (this.scalePercent < canvasMinScale)
                    {
                        step = 0.2;
                        this.scalePercent = canvasMinScale;
                    }
                }
                // Applied as a LayoutTransform on outside, so the scroll viewer's extent grows and
                // shrinks with the zoom.
                var transform = new ScaleTransform(step, step, 0, 0);
                this.outside.LayoutTransform = transform;

            }
        }

        #endregion

        #region 拖拽和查看详情事件

        /// <summary>
        /// 鼠标离开边框事件逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_Leave(object sender, MouseEventArgs e)
        {
            // Leaving the border ends a drag, so coming back with the button still held does not
            // jump the scroll position.
            this.isTranslateStart = false;
        }

        /// <summary>
        /// 鼠标点击边框处理逻辑（双击查看详情）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A single left click starts a drag from the current point in cvScroll. A double click
            // ends the drag and opens a detail window for the module or port box under the
            // pointer, when the view model allows that kind (OptCard, OptHub). A right click
            // refits the layout.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.ClickCount < 2)
                {
                    previousPoint = e.GetPosition(cvScroll);
                    isTranslateStart = true;
                    return;
                }
                this.isTranslateStart = false;                
                // A pending hover popup is stopped and closed before the modal window opens.
                if (e.OriginalSource is ScreenHubModuleControl element)         //模块拼点区域框图
                {
                    if (!this._viewModel.OptCard)
                    {
                        return;
                    }
                    //关闭定时器和关闭弹窗
                    this.openModuleTimer.Stop();
                    this.modulePop.IsOpen = false;
                    var screenHubVm = element.DataContext as ScreenHubVm;
                    //获取当前鼠标在画布上的位置
                    Point mousePos = e.GetPosition(this.mainCv);
                    //计算鼠标相对于控件左上角的相对位置
                    double relativeX = mousePos.X - screenHubVm.PosX;
                    // Module positions are relative to their hub area, so the pointer is shifted
                    // by the area's canvas position. Edges count as inside, and the first matching
                    // module wins.
                    double relativeY = mousePos.Y - screenHubVm.PosY;
                    //获取鼠标所在的模块
                    var onModuleVm = screenHubVm.ModuleList.FirstOrDefault(t => t.PosX <= relativeX && t.PosX + t.Width >= relativeX && t.PosY <= relativeY && t.PosY + t.Height >= relativeY);
                    if (onModuleVm != null)
                    {
                        // The module record is found by matching Port and TileGlobalNum against
                        // the module's PortNo and PortCardNo. If nothing matches, no window opens.
                        var cardInfo = MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.FirstOrDefault(x => x.Port == onModuleVm.PortNo && x.TileGlobalNum == onModuleVm.PortCardNo);
                        if (cardInfo != null)
                        {
                            ModuleInfoWindow infoWin = new ModuleInfoWindow(new ModuleInfoVm(cardInfo));
                            infoWin.Owner = Window.GetWindow(this);
                            // Exceptions from the modal window are logged and not rethrown.
                            try
                            {
                                infoWin.ShowDialog();
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex.Message);
                            }
                        }
                    }

                }
                else if (e.OriginalSource is PortHubBoxControl hubbox)  //端口盒
                {
                    if (!this._viewModel.OptHub)
                    {
                        return;
                    }
                    //关闭定时器和关闭弹窗
                    this.openHubTimer.Stop();
                    this.hubPop.IsOpen = false;
                    var screenHubsVm = hubbox.DataContext as ScreenHubsVm;
                    //获取鼠标所在的端口盒
                    Point mousePos = e.GetPosition(this.mainCv);
                    // Hub positions are compared with canvas coordinates directly, because
                    // DrawScreen places the port-box overlay at the canvas origin.
                    var hubVm = screenHubsVm.HubList.FirstOrDefault(t => t.PosX <= mousePos.X && t.PosX + t.Width >= mousePos.X && t.PosY <= mousePos.Y && t.PosY + t.Height >= mousePos.Y);
                    if (hubVm == null) return;
                    // The record is found by matching Port and HubId against the hub's PortNo and
                    // HubAddr.
                    var info = MagerScreenManage.Instance.GetCurrentScreenInfo().HubInfoList.FirstOrDefault(x => x.Port == hubVm.PortNo && x.HubId == hubVm.HubAddr);
                    if (info != null)
                    {
                        HubInfoWindow infoWin = new HubInfoWindow(new HubInfoVm(info));
                        infoWin.Owner = Window.GetWindow(this);
                        try
                        {
                            infoWin.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex.Message);
                        }
                    }
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            { //居中显示屏体
                this.FitInCanvas();
            }
        }

        /// <summary>
        /// 鼠标进入事件处理逻辑(移动模式拖动, 非移动模式显示即时状态)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            // While dragging, the scroll offsets move against the pointer at twice its distance:
            // moving the mouse 5 px right lowers the horizontal offset by 10. Deltas are truncated
            // to whole pixels. A move under one pixel returns without updating previousPoint, so
            // small moves add up until they reach a pixel.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (isTranslateStart)
                {
                    var nowPosition = e.GetPosition(cvScroll);
                    var vector = (nowPosition - previousPoint);
                    vector.X = (int)vector.X;
                    vector.Y = (int)vector.Y;
                    if (Math.Abs(vector.X) < 1 && Math.Abs(vector.Y) < 1)
                    {
                        return;
                    }
                    //设置界面拖动
                    var left = cvScroll.ContentHorizontalOffset + (-2 * vector.X);
                    var top = cvScroll.ContentVerticalOffset + (-2 * vector.Y);
                    // Offsets that would go below zero are clamped to 0.
                    if (left < 0)
                    {
                        left = 0;
                    }
                    if (top < 0)
                    {
                        top = 0;
                    }
                    //形成滚动效果
                    cvScroll.ScrollToVerticalOffset(top);
                    cvScroll.ScrollToHorizontalOffset(left);
                    // previousPoint advances only after a scroll, so each move is measured from
                    // the last applied position.
                    previousPoint = nowPosition;
                }
            }
            else
            {
                // With no button held, hovering drives the info popups. When the pointer reaches a
                // new module or port box, both timers stop, the popup's data is filled and placed,
                // that popup's 800 ms timer starts, and the other popup closes.
                if (e.OriginalSource is ScreenHubModuleControl element)         //模块拼点区域框图
                {
                    if (!this._viewModel.OptCard)
                    {
                        this.modulePop.IsOpen = false;
                        return;
                    }
                    //获取模块拼点区域的数据
                    var screenHubVm = element.DataContext as ScreenHubVm;
                    //获取当前鼠标在画布上的位置
                    Point mousePos = e.GetPosition(this.mainCv);
                    //计算鼠标相对于控件左上角的相对位置
                    double relativeX = mousePos.X - screenHubVm.PosX;
                    double relativeY = mousePos.Y - screenHubVm.PosY;
                    //获取鼠标所在的模块
                    var onModuleVm = screenHubVm.ModuleList.FirstOrDefault(t => t.PosX <= relativeX && t.PosX + t.Width >= relativeX && t.PosY <= relativeY && t.PosY + t.Height >= relativeY);
                    // currModuleVm stops the timer from restarting while the pointer stays on the
                    // same module. It is set even when no record is found, so such a module shows
                    // no popup until the pointer moves to another item.
                    if (onModuleVm != null && onModuleVm != this.currModuleVm)
                    {                        
                        this.openModuleTimer.Stop();
                        this.openHubTimer.Stop();
                        //展示鼠标所在的模块
                        this.currModuleVm = onModuleVm;
                        var info = MagerScreenManage.Instance.GetCurrentScreenInfo().ModuleInfoList.FirstOrDefault(x => x.Port == onModuleVm.PortNo && x.TileGlobalNum == onModuleVm.PortCardNo);
                        if (info != null)
                        {
                            this._viewModel.ShowModule = new ModuleInfoVm(info);
                            this.modulePop.IsOpen = false;
                            this.modulePop.PlacementTarget = element;
                            // The popup is positioned relative to the hub area: horizontally at
                            // the module's X, vertically at the area's height plus the module's Y.
                            this.modulePop.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                            this.modulePop.HorizontalOffset = this.currModuleVm.PosX;
                            this.modulePop.VerticalOffset = element.ActualHeight + this.currModuleVm.PosY;
                            this.openModuleTimer.Start();
                            //关闭可能打开的端口盒信息提示
                            this.currHubVm = null;
                            this.hubPop.IsOpen = false;
                        }
                    }
                }
                else if (e.OriginalSource is PortHubBoxControl hubbox)  //端口盒
                {
                    var screenHubsVm = hubbox.DataContext as ScreenHubsVm;
                    //获取鼠标所在的端口盒
                    Point mousePos = e.GetPosition(this.mainCv);
                    var hubVm = screenHubsVm.HubList.FirstOrDefault(t => t.PosX <= mousePos.X && t.PosX + t.Width >= mousePos.X && t.PosY <= mousePos.Y && t.PosY + t.Height >= mousePos.Y);
                    // A pointer over the overlay but not on any hub leaves the current popup state
                    // unchanged.
                    if (hubVm == null) return;
                    // currHubVm stops the hub timer from restarting while the pointer stays on the
                    // same port box.
                    if (hubVm != this.currHubVm)
                    {
                        this.openModuleTimer.Stop();
                        this.openHubTimer.Stop();
                        this.currHubVm = hubVm;
                        var info = MagerScreenManage.Instance.GetCurrentScreenInfo().HubInfoList.FirstOrDefault(x => x.Port == hubVm.PortNo && x.HubId == hubVm.HubAddr);
                        if (info != null)
                        {
                            this._viewModel.ShowHub = new HubInfoVm(info);
                            this.hubPop.IsOpen = false;
                            this.hubPop.PlacementTarget = hubbox;
                            this.hubPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                            this.hubPop.HorizontalOffset = hubVm.PosX;
                            this.hubPop.VerticalOffset = hubVm.PosY + hubVm.Height;
                            this.openHubTimer.Start();
                            //关闭可能打开的模块信息提示
                            this.currModuleVm = null;
                            this.modulePop.IsOpen = false;
                        }
                    }

                }
                else if (e.OriginalSource is ScaleCanvas)
                {
                    //关闭可能打开的模块和端口盒信息提示
                    this.openHubTimer.Stop();
                    // Moving onto the bare canvas cancels pending opens and closes both popups.
                    // Clearing the current items lets the same module or hub arm its timer again
                    // when the pointer returns.
                    this.openModuleTimer.Stop();
                    this.currModuleVm = null;
                    this.modulePop.IsOpen = false;
                    this.currHubVm = null;
                    this.hubPop.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// 鼠标滚轮放大缩小屏体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch scales by 1.05 or 0.95 from the current percentage, whatever the
            // delta's size; 100 becomes 105. A step that would leave 20%..350% is dropped rather
            // than clamped, so at 340% a further zoom in is ignored. The event is marked handled
            // so the scroll viewer does not also scroll.
            if (e.Delta == 0 || _viewModel.CanvasWidth == 0)
            {
                return;
            }
            double step = e.Delta / Math.Abs(e.Delta) * 0.05 + 1;
            var endPercent = scalePercent * step;
            if (endPercent < canvasMinScale || endPercent > canvasMaxScale)
            {
                e.Handled = true;
                return;
            }
            this.scalePercent = endPercent;
            var transform = new ScaleTransform(endPercent / 100, endPercent / 100, 0, 0);
            this.outside.LayoutTransform = transform;
            e.Handled = true;
        }

        /// <summary>
        /// 按键缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Smaller(object sender, RoutedEventArgs e)
        {
            // Zooms out by 10% of the current percentage. The step is skipped when the result
            // would fall below 20%: from 21% the result is 18.9, so nothing changes.
            double step = 0.9;
            var endPercent = scalePercent * step;
            if (endPercent < canvasMinScale || endPercent > canvasMaxScale)
            {
                return;
            }
            this.scalePercent = endPercent;
            var transform = new ScaleTransform(endPercent / 100, endPercent / 100, 0, 0);
            this.outside.LayoutTransform = transform;
        }

        /// <summary>
        /// 按键适配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Fit(object sender, RoutedEventArgs e)
        {
            FitInCanvas();
        }

        /// <summary>
        /// 按键放大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClick_Bigger(object sender, RoutedEventArgs e)
        {
            // Zooms in by 10%. From 320% the result is 352, which exceeds 350, so nothing changes.
            double step = 1.1;
            var endPercent = scalePercent * step;
            if (endPercent < canvasMinScale || endPercent > canvasMaxScale)
            {
                return;
            }
            this.scalePercent = endPercent;
            var transform = new ScaleTransform(endPercent / 100, endPercent / 100, 0, 0);
            this.outside.LayoutTransform = transform;
        }

        /// <summary>
        /// 设置画布大小以适应屏体
        /// </summary>
        private void FitInCanvas()
        {
            // Refits only when the view model has a screen body; the fit itself reads the view
            // model's canvas size.
            var ledScr = _viewModel.GetScreenBody();
            if (ledScr != null)
            {
                ResizeCanvas(ledScr.ScrWidth, ledScr.ScrHeight, canvasMargin);
            }
        }

        /// <summary>
        /// 窗体大小变化弹窗复位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuPageControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize closes the status popup, since it stays placed against its button, and
            // resets the status tab to 0, as a second click on the button does.
            if (this.statusPop.IsOpen)
            {
                this.statusPop.IsOpen = false;
                this._viewModel.StatusView.TabIndex = 0;
            }
        }

        /// <summary>
        /// 大小改变事件触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scr_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Refits only once the scroll viewer has a height, so the fit is not computed against
            // a viewport that has not been laid out.
            if (cvScroll.ActualHeight > 0)
            {
                FitInCanvas();
            }
        }

        /// <summary>
        /// 切换组合初始化屏体信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenIdx_Changed(object sender, SelectionChangedEventArgs e)
        {
            // The IsLoaded check skips selection changes raised while the page is still
            // initializing. The chosen option's value becomes MiniScreenId, and the layout is
            // redrawn for it.
            if (this.IsLoaded && e.AddedItems.Count > 0)
            {
                this._viewModel.MiniScreenId = (int)(e.AddedItems[0] as CmbBindingModel).OptionValue;
                this.DrawScreen();
            }
        }
        #endregion
    }
}
