/*
 * Drives a progress dialog for maintenance jobs on a screen system. It polls remote progress and
 * turns it into percentages for a callback and for bound properties. One of three constructors
 * picks the input the job will read: a list of task ids, a list of per-screen operations, or a
 * file path. Each constructor also sets a title from the process type. QueryTask is then called
 * once: it starts the stopwatch, sends an initial 5, dispatches on ProgressType to a polling loop
 * or a helper, and stops the stopwatch before returning an error code. SetCurrenProgrss pushes a
 * percentage into ProgressRate and refreshes the elapsed-time and speed texts, and when the
 * current connection's RequestMode is 3, progress and final failures are also queued on
 * MainHttpMethod.Instance.RemoteRequestQue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// View model bound to the dialog; every bindable property raises OnPropertyChanged from its
    /// setter, and the private fields below hold the job's inputs and the shared timing state.
    /// </summary>
    public class ProgressDialogVm : ViewModelBase
    {
        private string _title;
        private string _tipMessage;
        private int _progressRate;
        private string _runtime;
        private bool _isShowSpeed;
        private string _mainSpeed;
        private int _isMainSpeedSlow;
        /// <summary>
        /// Number of consecutive failed polls after which a loop gives up; a successful poll resets
        /// the count, so with 3 the sequence fail, fail, ok, fail, fail keeps the loop running.
        /// </summary>
        private int MaxErrorTime = 3;
        /// <summary>
        /// Task ids polled by the task-based branches of QueryTask and by QueryOledProgress and
        /// QueryDiagnosiseProgress; only the first constructor sets it, so for the other two it
        /// stays null and those branches return InputParamError.
        /// </summary>
        private List<long> taskIdList;
        /// <summary>
        /// Per-screen operations walked by the DoMulti helpers and DoChromaticTask; only the second
        /// constructor sets it, and those helpers do nothing and return Success when it is null or
        /// empty.
        /// </summary>
        private List<ScreenMaintainReqDto> operListData;
        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification;
        /// QueryTask reads it once to choose its branch.
        /// </summary>
        public EProcessType ProgressType;
        /// <summary>
        /// Account and password read from a local CzConnectInfo by the first two constructors and
        /// used to log in to each screen in the DoMulti helpers; the path-based constructor leaves
        /// them null.
        /// </summary>
        private string mbAccount;
        private string mbPwd;
        /// <summary>
        /// Target path handed to the system upgrade, backup and event-log download calls; only the
        /// third constructor sets it.
        /// </summary>
        private string savePath;
        /// <summary>
        /// Started by QueryTask and stopped at its end; its elapsed seconds feed the ProgressTime
        /// of queued remote reports and the Runtime text in SetCurrenProgrss.
        /// </summary>
        private Stopwatch stopwatch;

        /// <summary>
        /// Builds a dialog for jobs identified by task ids that were started elsewhere; the list is
        /// stored by reference.
        /// </summary>
        public ProgressDialogVm(List<long> taskIds, EProcessType progressType, int initRate = 1)
        {
            // The locally stored account and password are kept even though the task-id branches of
            // QueryTask poll through MainHttpMethod.Instance without using them.
            var localInfo = new CzConnectInfo(true);
            this.mbAccount = localInfo.Account;
            this.mbPwd = localInfo.Password;

            // A zero or negative starting rate is raised to 1 so the bar never starts empty; for
            // example an initRate of -3 shows 1.
            if (initRate <= 0)
            {
                initRate = 1;
            }

            // Only this constructor can turn on the speed display, and only when LoginType is 2;
            // the other two constructors leave IsShowSpeed false, so SetCurrenProgrss skips its
            // speed part for them.
            IsShowSpeed = MainHttpMethod.Instance.LoginType == 2;
            this.stopwatch = new Stopwatch();
            this.taskIdList = taskIds;
            this.ProgressRate = initRate;
            this.ProgressType = progressType;
            // Process types that are not listed keep Title null; several types share one resource
            // key, so the title names the kind of action rather than its target.
            switch (progressType)
            {
                case EProcessType.OledUpgrade:
                case EProcessType.Chip_Upgrade:
                case EProcessType.RaaS_Upgrade:
                case EProcessType.Moudule_Upgrade:
                    Title = ResourceHelper.GetString("Key_升级中");
                    break;
                case EProcessType.EEPROM_Backup:
                case EProcessType.Chip_Backup:
                case EProcessType.RaaS_Backup:
                    Title = ResourceHelper.GetString("Key_克隆中");
                    break;
                case EProcessType.Reset:
                    Title = ResourceHelper.GetString("Key_重启中");
                    break;
                case EProcessType.System_Backup:
                    Title = ResourceHelper.GetString("Key_备份中");
                    break;
                case EProcessType.EEPROM_Restore:
                case EProcessType.Chip_Restore:
                    Title = ResourceHelper.GetString("Key_恢复中");
                    break;
                case EProcessType.Diagnose:
                    Title = ResourceHelper.GetString("Key_诊断中");
                    break;
                case EProcessType.Module_Reset:
                case EProcessType.PixelCheck:
                case EProcessType.SourceReset:
                case EProcessType.TileReset:
                    Title = ResourceHelper.GetString("Key_执行中");
                    break;
            }
        }

        /// <summary>
        /// Builds a dialog for batch work over several screens, each entry carrying its own
        /// address, operation type and request object; progress starts at 5.
        /// </summary>
        public ProgressDialogVm(EProcessType progressType, List<ScreenMaintainReqDto> operationData)
        {
            var localInfo = new CzConnectInfo(true);
            this.mbAccount = localInfo.Account;
            this.mbPwd = localInfo.Password;
            this.stopwatch = new Stopwatch();
            this.operListData = operationData;
            this.ProgressRate = 5;
            this.ProgressType = progressType;
            // SourceReset and TileReset also get titles in the task-id constructor, but only this
            // constructor supplies the operListData that DoChromaticTask reads.
            switch (progressType)
            {
                case EProcessType.System_Upgrade_Multi:
                case EProcessType.Hub_Upgrade_Multi:
                case EProcessType.Module_Upgrade_Multi:
                    Title = ResourceHelper.GetString("Key_升级中");
                    break;
                case EProcessType.Reset_Multi:
                case EProcessType.TileReset_Multi:
                    Title = ResourceHelper.GetString("Key_重启中");
                    break;
                case EProcessType.EEPROM_Restore_Multi:
                    Title = ResourceHelper.GetString("Key_恢复中");
                    break;
                case EProcessType.WarningSetting_Multi:
                case EProcessType.AdvanceSetting_Multi:
                    Title = ResourceHelper.GetString("Key_下发中");
                    break;
                case EProcessType.SourceReset:
                case EProcessType.TileReset:
                    Title = ResourceHelper.GetString("Key_执行中");
                    break;
            }
        }

        /// <summary>
        /// Builds a dialog for moving the file at downloadPath; it reads no local credentials, and
        /// progress starts at 5.
        /// </summary>
        public ProgressDialogVm(EProcessType progressType, string downloadPath)
        {
            this.stopwatch = new Stopwatch();
            this.ProgressRate = 5;
            this.savePath = downloadPath;
            this.ProgressType = progressType;
            switch (progressType)
            {
                case EProcessType.System_Backup:
                    Title = ResourceHelper.GetString("Key_备份中");
                    break;
                case EProcessType.ExportEventLog:
                    Title = ResourceHelper.GetString("Key_下载中");
                    break;
                case EProcessType.System_Upgrade:
                    Title = ResourceHelper.GetString("Key_升级中");
                    break;
            }
        }

        /// <summary>
        /// Each property setter assigns the value and then raises OnPropertyChanged with a
        /// hard-coded name. That name must match the property name for bindings to refresh. No
        /// setter checks whether the value actually changed.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string TipMessage
        {
            get { return _tipMessage; }
            set
            {
                _tipMessage = value;
                OnPropertyChanged("TipMessage");
            }
        }

        public int ProgressRate
        {
            get { return _progressRate; }
            set
            {
                _progressRate = value;
                OnPropertyChanged("ProgressRate");
            }
        }

        public string Runtime
        {
            get { return _runtime; }
            set
            {
                _runtime = value;
                OnPropertyChanged("Runtime");
            }
        }

        public bool IsShowSpeed
        {
            get { return _isShowSpeed; }
            set
            {
                _isShowSpeed = value;
                OnPropertyChanged("IsShowSpeed");
            }
        }

        public string MainSpeed
        {
            get { return _mainSpeed; }
            set
            {
                _mainSpeed = value;
                OnPropertyChanged("MainSpeed");
            }
        }

        /// <summary>
        /// Icon selector set by SetCurrenProgrss: 1 for a last speed sample of 500 or less, 2 above
        /// 500, and 3 when no sample exists.
        /// </summary>
        public int IsMainSpeedSlow
        {
            get { return _isMainSpeedSlow; }
            set
            {
                _isMainSpeedSlow = value;
                OnPropertyChanged("IsMainSpeedSlow");
            }
        }

        /// <summary>
        /// Runs the job chosen by ProgressType until it completes, is cancelled or fails, and
        /// returns its error code; cb is invoked directly before any branch, so it must not be null
        /// even though later calls use a null check.
        /// </summary>
        public async Task<EErrorCode> QueryTask(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            // Starts as Success, so a type that falls to the default branch returns Success
            // without doing any work.
            EErrorCode rtn = EErrorCode.Success;
            this.stopwatch.Start();
            // An initial 5 is reported before any network call, matching the floor of 5 that the
            // polling loops keep.
            cb(null, new ProgressChangedEventArgs(5, null));
            switch (this.ProgressType)
            {
                case EProcessType.Chip_Upgrade:
                case EProcessType.Chip_Backup:
                    // All task-id branches need a non-empty list; a missing or empty list returns
                    // InputParamError before any polling.
                    if (taskIdList == null || taskIdList.Count == 0)
                    {
                        return EErrorCode.InputParamError;
                    }

                    // The connection is read once per run, so a change of current connection
                    // during polling is not seen by this loop.
                    CzConnectInfo con0 = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
                    int err0 = 0;
                    int total0 = this.taskIdList.Count;
                    // Each pass polls every task once, then either counts a failure or reports the
                    // average and waits a second; cancellation is checked only at the top of a
                    // pass.
                    while (!token.IsCancellationRequested)
                    {
                        int finishRate = 0;
                        // rtn is overwritten by every task in the pass, so after the foreach it
                        // holds the last task's code, and only that value decides whether the pass
                        // counts as failed.
                        foreach (var taskId in this.taskIdList)
                        {
                            JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                            {
                                TaskId = taskId
                            };

                            // GetHubProgress returns its result directly rather than a task, so
                            // each request blocks this loop; the only awaits here are the
                            // one-second delays.
                            JalnoRoDoTaskResult res = MainHttpMethod.Instance.GetHubProgress(param);
                            rtn = (EErrorCode) res.ErrorCode;
                            if (rtn == EErrorCode.Success)
                            {
                                // finishRate sums the per-task percentages, so it ranges from 0 up
                                // to 100 times the task count; for three tasks at 40, 55 and 100
                                // it ends at 195.
                                finishRate += res.ReturnData.Progress;
                                if (con0.RequestMode == 3)
                                {
                                    CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                    {
                                        AppointId = con0.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    // The remote report carries the running sum, not the average,
                                    // floored at 5; for the tasks above, the reports after each
                                    // task are 40, 95 and 195.
                                    ramsParm.Progress = finishRate < 5 ? 5 : finishRate;
                                    ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                }
                            }
                        }

                        // A failed pass waits a second and retries; the third consecutive failure
                        // queues a final report with the failing code and leaves the loop with rtn
                        // still holding that code.
                        if (rtn != EErrorCode.Success)
                        {
                            err0++;
                            if (err0 >= MaxErrorTime)
                            {
                                if (con0.RequestMode == 3)
                                {
                                    var paramPush = new CzRamsRequestParam()
                                    {
                                        AppointId = con0.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                                }

                                break;
                            }
                            else
                            {
                                await Task.Delay(1000);
                                continue;
                            }
                        }

                        // Reached only after a pass whose last task succeeded, which clears the
                        // failure streak.
                        err0 = 0;
                        // Integer average over all tasks, floored at 5: 195 over 3 gives 65, and 8
                        // over 3 gives 2, which is raised to 5.
                        var progress = finishRate / total0;
                        if (progress < 5)
                        {
                            progress = 5;
                        }

                        cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                        // The loop ends once the integer average reaches 100.
                        if (progress >= 100)
                        {
                            break;
                        }

                        await Task.Delay(1000);
                    }

                    break;
                // Same loop as the previous branch but polling GetFanProgress, with its own
                // failure counter and connection snapshot.
                case EProcessType.RaaS_Upgrade:
                case EProcessType.RaaS_Backup:
                    if (taskIdList == null || taskIdList.Count == 0)
                    {
                        return EErrorCode.InputParamError;
                    }

                    CzConnectInfo con2 = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
                    int error1 = 0;
                    int total2 = this.taskIdList.Count;
                    while (!token.IsCancellationRequested)
                    {
                        int finishRate = 0;
                        foreach (var taskId in this.taskIdList)
                        {
                            JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                            {
                                TaskId = taskId
                            };

                            JalnoRoDoTaskResult res = MainHttpMethod.Instance.GetFanProgress(param);
                            rtn = (EErrorCode) res.ErrorCode;
                            if (rtn == EErrorCode.Success)
                            {
                                finishRate += res.ReturnData.Progress;
                                if (con2.RequestMode == 3)
                                {
                                    CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                    {
                                        AppointId = con2.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    ramsParm.Progress = finishRate < 5 ? 5 : finishRate;
                                    ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                }
                            }
                        }

                        if (rtn != EErrorCode.Success)
                        {
                            error1++;
                            if (error1 >= MaxErrorTime)
                            {
                                if (con2.RequestMode == 3)
                                {
                                    var paramPush = new CzRamsRequestParam()
                                    {
                                        AppointId = con2.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                                }

                                break;
                            }
                            else
                            {
                                await Task.Delay(1000);
                                continue;
                            }
                        }

                        error1 = 0;
                        // Integer average of the summed task percentages, floored at 5 before it
                        // is reported and compared with 100.
                        var progress1 = finishRate / total2;
                        if (progress1 < 5)
                        {
                            progress1 = 5;
                        }

                        cb?.Invoke(null, new ProgressChangedEventArgs(progress1, null));
                        if (progress1 >= 100)
                        {
                            break;
                        }

                        await Task.Delay(1000);
                    }

                    break;
                // Same loop again, polling GetModuleTaskProgress for module upgrade, EEPROM backup
                // and restore, and module reset.
                case EProcessType.Moudule_Upgrade:
                case EProcessType.EEPROM_Backup:
                case EProcessType.EEPROM_Restore:
                case EProcessType.Module_Reset:
                    if (taskIdList == null || taskIdList.Count == 0)
                    {
                        return EErrorCode.InputParamError;
                    }

                    CzConnectInfo con3 = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
                    int errNum0 = 0;
                    int total3 = this.taskIdList.Count;
                    while (!token.IsCancellationRequested)
                    {
                        int finishRate = 0;
                        foreach (var taskId in this.taskIdList)
                        {
                            JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                            {
                                TaskId = taskId
                            };

                            JalnoRoDoTaskResult res = MainHttpMethod.Instance.GetModuleTaskProgress(param);
                            rtn = (EErrorCode) res.ErrorCode;
                            if (rtn == EErrorCode.Success)
                            {
                                finishRate += res.ReturnData.Progress;
                                if (con3.RequestMode == 3)
                                {
                                    CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                    {
                                        AppointId = con3.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    ramsParm.Progress = finishRate < 5 ? 5 : finishRate;
                                    ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                }
                            }
                        }

                        if (rtn != EErrorCode.Success)
                        {
                            errNum0++;
                            if (errNum0 >= MaxErrorTime)
                            {
                                if (con3.RequestMode == 3)
                                {
                                    var paramPush = new CzRamsRequestParam()
                                    {
                                        AppointId = con3.AppointId,
                                        RequestCmd = this.ProgressType.ToString(),
                                        ReturnCode = (int) rtn,
                                    };
                                    MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                                }

                                break;
                            }
                            else
                            {
                                await Task.Delay(1000);
                                continue;
                            }
                        }

                        errNum0 = 0;
                        // Integer average of the summed task percentages, floored at 5; for two
                        // tasks at 30 and 61 it is 91 / 2 = 45.
                        var progress2 = finishRate / total3;
                        if (progress2 < 5)
                        {
                            progress2 = 5;
                        }

                        cb?.Invoke(null, new ProgressChangedEventArgs(progress2, null));
                        if (progress2 >= 100)
                        {
                            break;
                        }

                        await Task.Delay(1000);
                    }

                    break;
                // These helpers block the calling thread with Wait calls instead of awaiting, so
                // QueryTask runs them synchronously.
                case EProcessType.SourceReset:
                case EProcessType.TileReset:
                    // This helper reads operListData, so for a dialog built with task ids it
                    // returns Success at once.
                    rtn = DoChromaticTask(cb, token);
                    break;
                case EProcessType.PixelCheck:
                    rtn = await DoPixelCheckTask(cb, token);
                    break;
                case EProcessType.OledUpgrade:
                    rtn = await QueryOledProgress(cb, token);
                    break;
                case EProcessType.ExportEventLog:
                    rtn = await DownloadLogProgress(cb, token);
                    break;
                // The file-transfer helpers read savePath and receive progress through callbacks
                // passed to MainHttpMethod instead of polling.
                case EProcessType.System_Backup:
                    rtn = await SystemBackupProgress(cb, token);
                    break;
                case EProcessType.System_Upgrade:
                    rtn = await SystemUpgradeProgress(cb, token);
                    break;
                case EProcessType.Diagnose:
                    rtn = await QueryDiagnosiseProgress(cb, token);
                    break;
                case EProcessType.System_Upgrade_Multi:
                case EProcessType.Reset_Multi:
                case EProcessType.EEPROM_Restore_Multi:
                    // Of the batch helpers, only DoMultiModuleMaintain receives the cancellation
                    // token, and it uses the token only inside its inner polling loops.
                    rtn = DoMultiMainboardMaintain(cb);
                    break;
                case EProcessType.Hub_Upgrade_Multi:
                case EProcessType.Module_Upgrade_Multi:
                case EProcessType.TileReset_Multi:
                    rtn = DoMultiModuleMaintain(cb, token);
                    break;
                case EProcessType.WarningSetting_Multi:
                case EProcessType.AdvanceSetting_Multi:
                    rtn = DoMultiChangeSetting(cb);
                    break;
                default:
                    break;
            }

            // Stopped on every path that reaches here; the early InputParamError returns skip this
            // Stop.
            this.stopwatch.Stop();
            return rtn;
        }

        /// <summary>
        /// Pushes an externally computed percentage into ProgressRate and refreshes the speed and
        /// elapsed-time texts; it reads the stopwatch that QueryTask starts, so before that call
        /// Runtime reflects zero seconds.
        /// </summary>
        public void SetCurrenProgrss(int progress)
        {
            ProgressRate = progress;
            if (IsShowSpeed)
            {
                // The project config is read and parsed from the working directory on every call
                // while the speed display is on; a missing or unreadable file throws out of this
                // method.
                string json = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                CzProjectConfig cloudPrjConfig = json.DeserializeToObject<CzProjectConfig>();

                int mSpeed = -1;
                // When the configured remote base URL matches the one in use, the main list of
                // download-speed samples is read, otherwise the backup list; only the latest
                // sample counts.
                if (cloudPrjConfig.RemoteAstBaseUrl == MainHttpMethod.Instance.RemoteAstBaseUrl)
                {
                    if (MagerScreenManage.Instance.MainAstDownSpeed.Count > 0)
                    {
                        mSpeed = MagerScreenManage.Instance.MainAstDownSpeed.Last();
                    }
                }
                else
                {
                    if (MagerScreenManage.Instance.BackAstDownSpeed.Count > 0)
                    {
                        mSpeed = MagerScreenManage.Instance.BackAstDownSpeed.Last();
                    }
                }

                // A value of -1 means no sample: the ternary first gives 1 and the next check
                // changes it to 3 with a displayed 2000. A sample of 320 gives 1 and "320ms", and
                // 800 gives 2 and "800ms".
                IsMainSpeedSlow = mSpeed > 500 ? 2 : 1;       //快慢速图标操作
                if (mSpeed < 0)
                {
                    IsMainSpeedSlow = 3;
                    mSpeed = 2000;
                }

                string ms = "ms";
                MainSpeed = $"{mSpeed}{ms}";
            }

            // Elapsed seconds are truncated to a whole number before GetRunTimSecond formats them.
            var runTotal = (long) this.stopwatch.Elapsed.TotalSeconds;
            Runtime = runTotal.GetRunTimSecond();
        }

        /// <summary>
        /// Logs in to each screen in turn and runs a system upgrade, an EEPROM restore or a reset
        /// on it, collecting failures in TipMessage; it returns Success in every case, so
        /// per-screen failures show only in TipMessage.
        /// </summary>
        private EErrorCode DoMultiMainboardMaintain(EventHandler<ProgressChangedEventArgs> cb)
        {
            EErrorCode rtn = EErrorCode.Success;
            if (this.operListData != null && this.operListData.Count > 0)
            {
                TipMessage = string.Empty;
                // Each screen gets an equal integer share of 100; with 3 screens the share is 33,
                // and with more than 100 screens it is 0.
                int rateBeginWith = 100 / this.operListData.Count;
                StringBuilder errMessage = new StringBuilder();
                foreach (var oper in this.operListData)
                {
                    int currRate = 0;
                    try
                    {
                        var httpUrl = MainHttpMethod.GetBaseUrl(oper.HttpIp, oper.HttpPort, false);
                        // Login uses the mainboard account and password plus the cloud user's
                        // name; Wait blocks until the task ends, and a faulted task throws into
                        // the catch below.
                        var loginTask = MainHttpMethod.Instance.AccountLogin(httpUrl, mbAccount, MainHttpMethod.Instance.CloudUser.UserName, this.mbPwd);
                        loginTask.Wait();
                        JalnoRoLoginResult loginRes = loginTask.Result;
                        if (loginRes.ErrorCode != (int) EErrorCode.Success)
                        {
                            errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (loginRes.ErrorCode)}"));
                            // Reports the stored ProgressRate plus one share: with ProgressRate 5
                            // and 4 screens this is 30. The value grows from screen to screen only
                            // if the callback writes it back into ProgressRate.
                            currRate = this._progressRate + rateBeginWith;
                            cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                            // A login failure skips the operation for this screen and moves to the
                            // next; the share is reported here because continue skips the report
                            // at the end of the loop.
                            continue;
                        }

                        string token = loginRes.ReturnData.Token;
                        if (oper.OperType == EProcessType.System_Upgrade_Multi)
                        {
                            // RequestParam is cast with as, so a value that is not a string
                            // becomes null and is passed on as the file name.
                            string fileFullName = oper.RequestParam as string;
                            // The upload gets a new token source that nothing here cancels, so the
                            // dialog's cancellation does not reach it.
                            CancellationTokenSource source = new CancellationTokenSource();
                            var opUpgradeTask = MainHttpMethod.Instance.DoSystemUpgrade(httpUrl, token, fileFullName, source.Token, null);
                            opUpgradeTask.Wait();
                            CzMainboadResetResult upgradeRes = opUpgradeTask.Result;
                            if (upgradeRes.RtnCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{upgradeRes.RtnCode}"));
                            }
                        }
                        else if (oper.OperType == EProcessType.EEPROM_Restore_Multi)
                        {
                            // The EEPROM restore uses the same result type and message format as
                            // the upgrade branch, again taking RequestParam as a file path.
                            string fileFullName = oper.RequestParam as string;
                            var opUpgradeTask = MainHttpMethod.Instance.DoSystemRestore(httpUrl, token, fileFullName);
                            opUpgradeTask.Wait();
                            CzMainboadResetResult upgradeRes = opUpgradeTask.Result;
                            if (upgradeRes.RtnCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{upgradeRes.RtnCode}"));
                            }
                        }
                        else if (oper.OperType == EProcessType.Reset_Multi)
                        {
                            var opResetTask = MainHttpMethod.Instance.DoSystemReset(httpUrl, token);
                            opResetTask.Wait();
                            CzMainboadResetResult resetRes = opResetTask.Result;
                            if (resetRes.RtnCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{resetRes.RtnCode}"));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from any step is logged and swallowed; no message is added
                        // for it, but the share below is still reported.
                        LogHelper.Error("<DoMultiMainboardMaintain>", ex);
                    }

                    currRate = this._progressRate + rateBeginWith;
                    cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                }

                // Failures are joined as "screen:text" lines, with the text looked up under
                // EErrorCode_ followed by the enum name; an empty string means no failure was
                // recorded.
                TipMessage = errMessage.ToString();
            }

            return rtn;
        }

        /// <summary>
        /// Logs in to each screen and pushes either a warning configuration or a brightness plus a
        /// power schedule, collecting failures in TipMessage; like the mainboard helper, it returns
        /// Success in every case.
        /// </summary>
        private EErrorCode DoMultiChangeSetting(EventHandler<ProgressChangedEventArgs> cb)
        {
            EErrorCode rtn = EErrorCode.Success;
            if (this.operListData != null && this.operListData.Count > 0)
            {
                TipMessage = string.Empty;
                // Equal integer share of 100 per screen, added to the stored ProgressRate as each
                // screen finishes.
                int rateBeginWith = 100 / this.operListData.Count;
                StringBuilder errMessage = new StringBuilder();
                foreach (var oper in this.operListData)
                {
                    int currRate = 0;
                    try
                    {
                        var httpUrl = MainHttpMethod.GetBaseUrl(oper.HttpIp, oper.HttpPort, false);
                        var loginTask = MainHttpMethod.Instance.AccountLogin(httpUrl, mbAccount, MainHttpMethod.Instance.CloudUser.UserName, this.mbPwd);
                        loginTask.Wait();
                        JalnoRoLoginResult loginRes = loginTask.Result;
                        if (loginRes.ErrorCode != (int) EErrorCode.Success)
                        {
                            errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (loginRes.ErrorCode)}"));
                            currRate = this._progressRate + rateBeginWith;
                            cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                            continue;
                        }

                        string token = loginRes.ReturnData.Token;
                        if (oper.OperType == EProcessType.WarningSetting_Multi)
                        {
                            // A RequestParam of another type becomes null here and is sent as a
                            // null configuration.
                            CzWarningConfig warningSetting = oper.RequestParam as CzWarningConfig;
                            var opOperTask = MainHttpMethod.Instance.SetWarningSetting(httpUrl, token, warningSetting);
                            opOperTask.Wait();
                            var result = opOperTask.Result;
                            if (result.ErrorCode != (int) EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (result.ErrorCode)}"));
                            }
                        }
                        else if (oper.OperType == EProcessType.AdvanceSetting_Multi)
                        {
                            // The advanced setting makes two independent calls; a failed
                            // brightness call is recorded but does not stop the power schedule
                            // call, so one screen can add two lines.
                            CmAdvanceConfig advanceSetting = oper.RequestParam as CmAdvanceConfig;
                            var opOperTask = MainHttpMethod.Instance.SetBrightness(httpUrl, token, advanceSetting.Bright);
                            opOperTask.Wait();
                            var result = opOperTask.Result;
                            if (result.ErrorCode != (int) EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (result.ErrorCode)}"));
                            }

                            // advanceSetting and its PowerSchedule are used without checks; a null
                            // throws into the catch below, which skips the remaining calls for
                            // this screen.
                            var opPowerTask = MainHttpMethod.Instance.SetPowerSchedule(httpUrl, token, new JalnoRoSetPowerScheduleParam()
                            {
                                Schedules = advanceSetting.PowerSchedule.Schedules
                            });
                            opPowerTask.Wait();
                            var opPowerResult = opPowerTask.Result;
                            if (opPowerResult.ErrorCode != (int) EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (opPowerResult.ErrorCode)}"));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("<DoMultiChangeSetting>", ex);
                    }

                    currRate = this._progressRate + rateBeginWith;
                    cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                }

                TipMessage = errMessage.ToString();
            }

            return rtn;
        }

        /// <summary>
        /// Logs in to each screen and runs a hub upgrade, a module upgrade or a tile reset, waiting
        /// for each upgrade to finish before moving on; it returns Success in every case and
        /// reports one share per screen, not the inner task progress.
        /// </summary>
        private EErrorCode DoMultiModuleMaintain(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtn = EErrorCode.Success;
            if (this.operListData != null && this.operListData.Count > 0)
            {
                TipMessage = string.Empty;
                int rateBeginWith = 100 / this.operListData.Count;
                StringBuilder errMessage = new StringBuilder();
                foreach (var oper in operListData)
                {
                    int currRate = 0;
                    try
                    {
                        var httpUrl = MainHttpMethod.GetBaseUrl(oper.HttpIp, oper.HttpPort, false);
                        var loginTask = MainHttpMethod.Instance.AccountLogin(httpUrl, mbAccount, MainHttpMethod.Instance.CloudUser.UserName, this.mbPwd);
                        loginTask.Wait();
                        JalnoRoLoginResult loginRes = loginTask.Result;
                        if (loginRes.ErrorCode != (int) EErrorCode.Success)
                        {
                            errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{(EErrorCode) (loginRes.ErrorCode)}"));
                            currRate = this._progressRate + rateBeginWith;
                            cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                            continue;
                        }

                        // Named accessToken because the name token already belongs to the
                        // cancellation token parameter.
                        string accessToken = loginRes.ReturnData.Token;
                        if (oper.OperType == EProcessType.Hub_Upgrade_Multi)
                        {
                            CmHubUpgradeParam p = oper.RequestParam as CmHubUpgradeParam;
                            // Starts the upgrade synchronously and returns a task id and its first
                            // progress through out parameters; a first progress of 100 or more
                            // skips polling.
                            EErrorCode errCode = MainHttpMethod.Instance.DoHubUpgrade(httpUrl, accessToken, p.filePath, p.hubList, out var taskId, out var progress);
                            if (errCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{errCode}"));
                            }
                            else if (progress < 100)
                            {
                                int errNum = 0;
                                // Polls once a second until the task reaches 100, the token is
                                // cancelled, or three polls in a row fail; failures here add no
                                // message to TipMessage.
                                while (!token.IsCancellationRequested)
                                {
                                    JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                                    {
                                        TaskId = taskId,
                                    };

                                    // This overload takes the screen's URL and access token,
                                    // unlike the single-connection overload that QueryTask uses.
                                    var queryProgress = MainHttpMethod.Instance.GetHubProgress(httpUrl, accessToken, param);
                                    queryProgress.Wait();
                                    JalnoRoDoTaskResult res = queryProgress.Result;
                                    EErrorCode code = (EErrorCode) res.ErrorCode;
                                    if (code == EErrorCode.Success)
                                    {
                                        errNum = 0;
                                        progress = res.ReturnData.Progress;
                                        if (progress >= 100)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        errNum++;
                                        if (errNum >= MaxErrorTime)
                                        {
                                            break;
                                        }
                                    }

                                    // A blocking delay, in keeping with the synchronous style of
                                    // this helper.
                                    Task.Delay(1000).Wait();
                                }
                            }
                        }
                        else if (oper.OperType == EProcessType.Module_Upgrade_Multi)
                        {
                            CmModuleUpgradeParam p = oper.RequestParam as CmModuleUpgradeParam;
                            // Same pattern as the hub upgrade, using the module list and polling
                            // with GetModuleProgress.
                            EErrorCode errCode = MainHttpMethod.Instance.DoModuleUpgrade(httpUrl, accessToken, p.filePath, p.moduleList, out var taskId, out var progress);
                            if (errCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{errCode}"));
                            }
                            else if (progress < 100)
                            {
                                int errNum = 0;
                                while (!token.IsCancellationRequested)
                                {
                                    JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                                    {
                                        TaskId = taskId,
                                    };

                                    var queryProgress = MainHttpMethod.Instance.GetModuleProgress(httpUrl, accessToken, param);
                                    queryProgress.Wait();
                                    JalnoRoDoTaskResult res = queryProgress.Result;
                                    EErrorCode code = (EErrorCode) res.ErrorCode;
                                    if (code == EErrorCode.Success)
                                    {
                                        errNum = 0;
                                        progress = res.ReturnData.Progress;
                                        if (progress >= 100)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        errNum++;
                                        if (errNum >= MaxErrorTime)
                                        {
                                            break;
                                        }
                                    }

                                    Task.Delay(1000).Wait();
                                }
                            }
                        }
                        else if (oper.OperType == EProcessType.TileReset_Multi)
                        {
                            // The tile reset returns an error code directly and has no progress to
                            // poll.
                            JalnoRoTileResetParam p = oper.RequestParam as JalnoRoTileResetParam;
                            var resetRes = MainHttpMethod.Instance.DoTileReset(httpUrl, accessToken, p);
                            resetRes.Wait();
                            EErrorCode errCode = resetRes.Result;
                            if (errCode != EErrorCode.Success)
                            {
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{errCode}"));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("<DoMultiHubMaintain>", ex);
                    }

                    currRate = this._progressRate + rateBeginWith;
                    cb?.Invoke(null, new ProgressChangedEventArgs(currRate, null));
                }

                TipMessage = errMessage.ToString();
            }

            return rtn;
        }

        /// <summary>
        /// Runs source or tile chromaticity resets for each operation in order through the current
        /// connection, mapping each task's progress into its slice of the bar; a failed start or
        /// three failed polls in a row return at once and skip the later operations.
        /// </summary>
        private EErrorCode DoChromaticTask(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtn = EErrorCode.Success;
            if (this.operListData != null && this.operListData.Count > 0)
            {
                TipMessage = string.Empty;
                int count = this.operListData.Count;
                // Integer slice of 100 per operation; with 2 operations each slice is 50.
                int step = 100 / count;
                StringBuilder errMessage = new StringBuilder();
                // The current connection supplies only RequestMode and AppointId here; the
                // operations' own addresses are not used.
                var con = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        var oper = this.operListData[i];
                        if (oper.OperType == EProcessType.SourceReset)
                        {
                            JalnoRoSetOriginalChromaticityParam p = oper.RequestParam as JalnoRoSetOriginalChromaticityParam;
                            var taskCR = MainHttpMethod.Instance.SetOriginalChromaticity(p);
                            taskCR.Wait();
                            JalnoRoDoTaskResult crRes = taskCR.Result;
                            if (crRes.ErrorCode != (int) EErrorCode.Success)
                            {
                                rtn = (EErrorCode) crRes.ErrorCode;
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{rtn}"));
                                // A failed start returns its code at once, skips the remaining
                                // operations and leaves TipMessage empty.
                                return rtn;
                            }

                            // Progress within this operation is added on top of the ProgressRate
                            // read here, not on the operation's index.
                            double currRateSR = this._progressRate;
                            long crTaskId = crRes.ReturnData.TaskId;
                            var progressSR = crRes.ReturnData.Progress;
                            if (progressSR < 100)
                            {
                                int err = 0;
                                while (!token.IsCancellationRequested)
                                {
                                    JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                                    {
                                        TaskId = crTaskId
                                    };

                                    JalnoRoDoTaskResult res = MainHttpMethod.Instance.GetModuleTaskProgress(param);
                                    EErrorCode code = (EErrorCode) res.ErrorCode;
                                    if (code == EErrorCode.Success)
                                    {
                                        err = 0;
                                        progressSR = res.ReturnData.Progress;
                                        // Adds the task's share of the slice to the base:
                                        // ProgressRate 5, step 50 and task progress 40 give 5 + 40
                                        // * 50 / 100 = 25. Rounding to two decimals and the int
                                        // cast truncate fractions, so 25.6 becomes 25.
                                        int sumProgressSR = (int) Math.Round(currRateSR + progressSR * step / 100d, 2);
                                        cb?.Invoke(null, new ProgressChangedEventArgs(sumProgressSR, null));
                                        if (con.RequestMode == 3)
                                        {
                                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                            {
                                                AppointId = con.AppointId,
                                                RequestCmd = EMagerRequest.ProgressReport_422.ToString(),
                                                ReturnCode = (int) rtn,
                                                //沿用原来的x协议，不上报与Task不相关的进度计算
                                                Progress = progressSR,
                                            };
                                            ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                        }

                                        // A progress of 100 ends polling for this operation and
                                        // moves on to the 20-second gap below.
                                        if (progressSR >= 100)
                                        {
                                            break;
                                        }

                                        Task.Delay(1000).Wait();
                                        continue;
                                    }

                                    // Reached only after a failed poll; a success resets err and
                                    // continues, so only consecutive failures count.
                                    err++;
                                    if (err >= MaxErrorTime)
                                    {
                                        if (con.RequestMode == 3)
                                        {
                                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                            {
                                                AppointId = con.AppointId,
                                                RequestCmd = EMagerRequest.ProgressReport_422.ToString(),
                                                ReturnCode = (int) rtn,
                                            };
                                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                        }

                                        // Returns the failing poll's code and abandons any later
                                        // operations.
                                        return code;
                                    }

                                    Task.Delay(1000).Wait();
                                }
                            }
                            else
                            {
                                // A task that is already at 100 when it starts advances the bar by
                                // a full slice at once.
                                var sumProgressSR = this._progressRate + step;
                                cb?.Invoke(null, new ProgressChangedEventArgs(sumProgressSR, null));
                            }
                        }
                        else if (oper.OperType == EProcessType.TileReset)
                        {
                            // The tile reset mirrors the source branch, using the target
                            // chromaticity call and the 424 report command.
                            JalnoRoSetTargetChromaticityParam p = oper.RequestParam as JalnoRoSetTargetChromaticityParam;
                            var taskTR = MainHttpMethod.Instance.SetTargetChromaticity(p);
                            taskTR.Wait();
                            JalnoRoDoTaskResult trRes = taskTR.Result;
                            if (trRes.ErrorCode != (int) EErrorCode.Success)
                            {
                                rtn = (EErrorCode) trRes.ErrorCode;
                                errMessage.AppendFormat("{0}:{1}\n", oper.ScreenName, ResourceHelper.GetString($"EErrorCode_{rtn}"));
                                return rtn;
                            }

                            double currRateTR = this._progressRate;
                            long trTaskId = trRes.ReturnData.TaskId;
                            var progressTR = trRes.ReturnData.Progress;
                            if (progressTR < 100)
                            {
                                int err = 0;
                                while (!token.IsCancellationRequested)
                                {
                                    JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                                    {
                                        TaskId = trTaskId
                                    };

                                    JalnoRoDoTaskResult res = MainHttpMethod.Instance.GetModuleTaskProgress(param);
                                    if (res.ErrorCode == (int) EErrorCode.Success)
                                    {
                                        err = 0;
                                        progressTR = res.ReturnData.Progress;
                                        int sumProgressTR = (int) Math.Round(currRateTR + progressTR * step / 100d, 2);
                                        cb?.Invoke(null, new ProgressChangedEventArgs(sumProgressTR, null));
                                        //沿用原来的x协议，不上报与Task不相关的进度计算
                                        if (con.RequestMode == 3)
                                        {
                                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                            {
                                                AppointId = con.AppointId,
                                                RequestCmd = EMagerRequest.ProgressReport_424.ToString(),
                                                ReturnCode = (int) rtn,
                                                Progress = progressTR,
                                            };
                                            ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                        }

                                        if (progressTR >= 100)
                                        {
                                            break;
                                        }

                                        Task.Delay(1000).Wait();
                                        continue;
                                    }

                                    err++;
                                    if (err >= MaxErrorTime)
                                    {
                                        if (con.RequestMode == 3)
                                        {
                                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                                            {
                                                AppointId = con.AppointId,
                                                RequestCmd = EMagerRequest.ProgressReport_424.ToString(),
                                                ReturnCode = (int) rtn,
                                            };
                                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                                        }

                                        // Returns the code of the last failed poll, which skips
                                        // the remaining operations.
                                        return (EErrorCode) res.ErrorCode;
                                    }

                                    Task.Delay(1000).Wait();
                                }
                            }
                            else
                            {
                                var sumProgressTR = this._progressRate + step;
                                cb?.Invoke(null, new ProgressChangedEventArgs(sumProgressTR, null));
                            }
                        }

                        // Waits 20 seconds between operations but not after the last one; the wait
                        // sits inside the try, so an exception in this operation skips it.
                        if (i < count - 1 && count > 1)
                        {
                            Task.Delay(20000).Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the loop goes on to the next operation, with
                        // no further progress reported for this one.
                        LogHelper.Error("<DoMultiHubMaintain>", ex);
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Polls the pixel check of the current connection, with no task ids, until it reports 100,
        /// fails three times in a row, or is cancelled; an exception is logged and the method
        /// returns Success.
        /// </summary>
        private async Task<EErrorCode> DoPixelCheckTask(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtnCode = EErrorCode.Success;
            this.TipMessage = string.Empty;
            StringBuilder errMessage = new StringBuilder();
            try
            {
                var con = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
                int error = 0;
                while (!token.IsCancellationRequested)
                {
                    int progress = 0;
                    // Each poll awaits GetPixelCheckProgress, so a slow reply delays the next poll
                    // rather than overlapping it.
                    JalnoRoPixelCheckProcessResult res = await MainHttpMethod.Instance.GetPixelCheckProgress();
                    var errCode = (EErrorCode) res.ErrorCode;
                    if (errCode == EErrorCode.Success)
                    {
                        error = 0;
                        progress = res.ReturnData.PixelCheckProgress;
                        if (con.RequestMode == 3)
                        {
                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                            {
                                AppointId = con.AppointId,
                                RequestCmd = EMagerRequest.PixelCheckProcess_311.ToString(),
                                ReturnCode = (int) errCode,
                            };
                            ramsParm.Progress = progress < 5 ? 5 : progress;
                            ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                        }
                    }
                    else
                    {
                        error++;
                        // A failed poll below the limit goes straight back to the top of the loop,
                        // so these retries are not spaced by the one-second delay.
                        if (error < MaxErrorTime)
                        {
                            continue;
                        }

                        // The final remote report for a pixel check sends a fixed ReturnCode of 3,
                        // not the failing code.
                        if (con.RequestMode == 3)
                        {
                            CzRamsRequestParam paramPush = new CzRamsRequestParam()
                            {
                                AppointId = con.AppointId,
                                RequestCmd = EMagerRequest.PixelCheckProcess_311.ToString(),
                                ReturnCode = 3,
                            };
                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                        }

                        rtnCode = errCode;
                        break;
                    }

                    // A successful poll reports at least 5, and 100 or more ends the loop.
                    if (progress < 5)
                    {
                        progress = 5;
                    }

                    cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                    if (progress >= 100)
                    {
                        break;
                    }

                    await Task.Delay(1000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<DoPixelCheckTask>", ex);
            }

            return rtnCode;
        }

        /// <summary>
        /// Uses the same polling scheme as the task-id branches of QueryTask, for OLED upgrades,
        /// but awaits each request; the code starts as Unknown, so a run cancelled before its first
        /// poll returns Unknown.
        /// </summary>
        private async Task<EErrorCode> QueryOledProgress(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtnCode = EErrorCode.Unknown;
            if (taskIdList == null || taskIdList.Count == 0)
            {
                return EErrorCode.InputParamError;
            }

            int error = 0;
            int total = this.taskIdList.Count;
            var con = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
            while (!token.IsCancellationRequested)
            {
                int finishRate = 0;
                foreach (var taskId in this.taskIdList)
                {
                    JalnoRoGetProgressParam param = new JalnoRoGetProgressParam()
                    {
                        TaskId = taskId
                    };

                    JalnoRoDoTaskResult res = await MainHttpMethod.Instance.GetOledUpgradeProgress(param);
                    // Overwritten for each task, so only the last task's code decides whether the
                    // pass failed.
                    rtnCode = (EErrorCode) res.ErrorCode;
                    if (rtnCode == EErrorCode.Success)
                    {
                        finishRate += res.ReturnData.Progress;
                        if (con.RequestMode == 3)
                        {
                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                            {
                                AppointId = con.AppointId,
                                RequestCmd = EMagerRequest.OledUpgradeProgress_440.ToString(),
                                ReturnCode = (int) rtnCode,
                            };
                            ramsParm.Progress = finishRate < 5 ? 5 : finishRate;
                            ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                        }
                    }
                }

                if (rtnCode != EErrorCode.Success)
                {
                    error++;
                    if (error < MaxErrorTime)
                    {
                        await Task.Delay(1000);
                        continue;
                    }

                    if (con.RequestMode == 3)
                    {
                        CzRamsRequestParam paramPush = new CzRamsRequestParam()
                        {
                            AppointId = con.AppointId,
                            RequestCmd = EMagerRequest.OledUpgradeProgress_440.ToString(),
                            ReturnCode = (int) rtnCode,
                        };
                        MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                    }

                    break;
                }

                error = 0;
                // Integer average of all task percentages, floored at 5; 150 over 2 tasks gives
                // 75.
                var progress = finishRate / total;
                if (progress < 5)
                {
                    progress = 5;
                }

                cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                if (progress >= 100)
                {
                    break;
                }

                await Task.Delay(1000);
            }

            return rtnCode;
        }

        /// <summary>
        /// Uploads the file at savePath as a system upgrade and maps the progress events into the
        /// bar; any exception becomes HttpIoFailed.
        /// </summary>
        private async Task<EErrorCode> SystemUpgradeProgress(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtn = EErrorCode.Success;
            try
            {
                rtn = await MainHttpMethod.Instance.DoSystemUpgrade(savePath, token, (s, e) =>
                {
                    int progress = e.ProgressPercentage;
                    if (e.UserState is string str && str == "upload")     //文件上传的进度占比90% 剩余10%是设备侧更新系统并重启
                    {
                        // Upload progress is scaled and truncated, so 50 becomes 45 and 100
                        // becomes 90; events without the upload tag pass through unscaled.
                        progress = (int) (0.9 * progress);
                    }

                    // Every event reports at least 5.
                    if (progress < 5)
                    {
                        progress = 5;
                    }

                    cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                });
            }
            catch (Exception)
            {
                rtn = EErrorCode.HttpIoFailed;
            }

            return rtn;
        }

        /// <summary>
        /// Downloads a system backup to savePath, reporting progress from the callbacks; any
        /// exception becomes HttpIoFailed.
        /// </summary>
        private async Task<EErrorCode> SystemBackupProgress(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtn = EErrorCode.Success;
            try
            {
                rtn = await MainHttpMethod.Instance.DoSystemBackup(savePath, token, (s, e) =>
                {
                    int progress = e.ProgressPercentage;
                    // Events without a string state are raised to at least 20, so 12 shows as 20;
                    // events whose state is a string pass through unchanged, including values
                    // below 20.
                    if (!(e.UserState is string) && progress < 20)
                    {
                        progress = 20;
                    }

                    cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                });
            }
            catch (Exception)
            {
                rtn = EErrorCode.HttpIoFailed;
            }

            return rtn;
        }
        
        /// <summary>
        /// Downloads the event log to savePath, with the same progress mapping and error handling
        /// as the backup.
        /// </summary>
        private async Task<EErrorCode> DownloadLogProgress(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtn = EErrorCode.Success;
            try
            {
                rtn = await MainHttpMethod.Instance.DownloadEventLog(savePath, token, (s, e) =>
                {
                    int progress = e.ProgressPercentage;
                    if (!(e.UserState is string) && progress < 20)
                    {
                        progress = 20;
                    }

                    cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                });
            }
            catch (Exception)
            {
                rtn = EErrorCode.HttpIoFailed;
            }

            return rtn;
        }

        /// <summary>
        /// Polls diagnosis reports, using each stored id as a report id, with the same pass,
        /// average and failure rules as QueryOledProgress.
        /// </summary>
        private async Task<EErrorCode> QueryDiagnosiseProgress(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            EErrorCode rtnCode = EErrorCode.Unknown;
            if (taskIdList == null || taskIdList.Count == 0)
            {
                return EErrorCode.InputParamError;
            }

            int error = 0;
            int total = this.taskIdList.Count;
            var con = MagerScreenManage.Instance.GetCurrentSign().GetScreenConnection();
            while (!token.IsCancellationRequested)
            {
                int finishRate = 0;
                foreach (var taskId in this.taskIdList)
                {
                    JalnoRoGetSystemDiagnosisParam param = new JalnoRoGetSystemDiagnosisParam()
                    {
                        ReportId = taskId
                    };

                    // Each report is awaited in turn, so reports are queried one after another
                    // within a pass.
                    JalnoRoGetProgressResult res = await MainHttpMethod.Instance.GetSystemDiagnosisProgess(param);
                    rtnCode = (EErrorCode) res.ErrorCode;
                    if (rtnCode == EErrorCode.Success)
                    {
                        finishRate += res.ReturnData.Progress;
                        if (con.RequestMode == 3)
                        {
                            CzRamsRequestParam ramsParm = new CzRamsRequestParam()
                            {
                                AppointId = con.AppointId,
                                RequestCmd = EMagerRequest.DiagnoseProgress_416.ToString(),
                                ReturnCode = (int) rtnCode,
                            };
                            ramsParm.Progress = finishRate < 5 ? 5 : finishRate;
                            ramsParm.ProgressTime = (uint) this.stopwatch.Elapsed.TotalSeconds;
                            MainHttpMethod.Instance.RemoteRequestQue.Enqueue(ramsParm);
                        }
                    }
                }

                if (rtnCode != EErrorCode.Success)
                {
                    error++;
                    if (error < MaxErrorTime)
                    {
                        await Task.Delay(1000);
                        continue;
                    }

                    if (con.RequestMode == 3)
                    {
                        CzRamsRequestParam paramPush = new CzRamsRequestParam()
                        {
                            AppointId = con.AppointId,
                            RequestCmd = EMagerRequest.DiagnoseProgress_416.ToString(),
                            ReturnCode = (int) rtnCode,
                        };
                        MainHttpMethod.Instance.RemoteRequestQue.Enqueue(paramPush);
                    }

                    break;
                }

                error = 0;
                // Integer average of report progress, floored at 5; a single report at 3 shows 5.
                var progress = finishRate / total;
                if (progress < 5)
                {
                    progress = 5;
                }

                cb?.Invoke(null, new ProgressChangedEventArgs(progress, null));
                if (progress >= 100)
                {
                    break;
                }

                await Task.Delay(1000);
            }

            return rtnCode;
        }
    }
}
