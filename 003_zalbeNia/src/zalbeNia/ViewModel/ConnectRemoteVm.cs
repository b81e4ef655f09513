/*
 * Runs the staged connection to a remote sign for one appointment record and keeps what it yields.
 * DoConnectSign blocks on each HTTP step and reports progress through the callback. It twice waits
 * on a gate that StartConnect opens and StopConnect closes, so another thread must call those
 * while it runs. After a successful run, GetSign, GetLoginSpeed and GetLayout return the connected
 * sign, the reported login speed and the fetched layout. The stopwatch times the whole run for
 * SetCurrenProgrss.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace zalbeNia.ViewModel.ControlVM
{
    public class ConnectRemoteVm : ViewModelBase
    {
        Stopwatch stopwatch;
        private string _title;
        private int _progressRate;
        private string _runtime;
        private string recordId { get; set; }
        /// <summary>
        /// Created unsignalled, so the first wait in DoConnectSign blocks until StartConnect is
        /// called.
        /// </summary>
        ManualResetEvent swiEvent;
        /// <summary>
        /// Stays -1 until a login response carries a speed.
        /// </summary>
        private int _loginSpeed = -1;
        CzScreenLayoutInfo _screenLayout;
        JalnoRoSign _remoteSign;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        public int ProgressRate
        {
            get { return _progressRate; }
            set { _progressRate = value; OnPropertyChanged(); }
        }
        public string Runtime
        {
            get { return _runtime; }
            set { _runtime = value; OnPropertyChanged(); }
        }

        public ConnectRemoteVm(string recId)
        {
            this.recordId = recId;
            this.Title = ResourceHelper.GetString("Key_已连接");
            swiEvent = new ManualResetEvent(false);
            _remoteSign = new JalnoRoSign();
            stopwatch = new Stopwatch();
            _screenLayout = null;
        }

        public void StopConnect()
        {
            // Closes the gate so the next wait in DoConnectSign blocks; a wait already passed is
            // not affected.
            swiEvent.Reset();
        }

        public void StartConnect()
        {
            swiEvent.Set();
        }

        /// <summary>
        /// cb must be non-null, since the first report calls it directly; a null callback ends the
        /// run with errorException.
        /// </summary>
        public EErrorCode DoConnectSign(EventHandler<ProgressChangedEventArgs> cb, CancellationToken token)
        {
            var eCode = EErrorCode.errorDoConnect;
            try
            {
                stopwatch.Start();
                cb(null, new ProgressChangedEventArgs(5 , null));
                // The project config is read from the process's current working directory.
                var path = System.IO.Path.Combine(Directory.GetCurrentDirectory() ,"prjConfig.json");
                var txt = File.ReadAllText(path, Encoding.UTF8);
                var prjConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(txt);

                var url = new string[] { prjConfig.RemoteAstBaseUrl, prjConfig.RemoteAstBackupUrl };
                var param = new CzRamsSignClientParam() { RecordId = recordId };
                // 1、读取连接参数
                var t = MainHttpMethod.Instance.GetCustomerSignConnection(url, param);
                // Pairing the request with a one-second delay makes this step take at least one
                // second even when the server answers at once.
                var wait = Task.Delay(1000);
                Task.WaitAll(new Task[] { t, wait });
                var res = t.Result;
                eCode = (EErrorCode)res.ErrorCode;
                cb?.Invoke(null, new ProgressChangedEventArgs(40, null));

                if (eCode != EErrorCode.success)
                {
                    return eCode;
                }

                // 2、建立连接,工程师端和用户界面说明可以连接通道
                swiEvent.WaitOne();
                if (token.IsCancellationRequested)
                {
                    eCode = EErrorCode.cancelConnect;
                    return eCode;
                }

                var sign = new CzConnectInfo((byte)3);
                sign.AppointId = recordId;
                sign.UserName = MainHttpMethod.Instance.TechniqueUser.UserName;
                // Every client entry adds an assist connection before the main connection is set.
                foreach (var item in res.ClientList)
                {
                    sign.SetAstConnection(item.FromUrl, item.ServerIp);
                }
                sign.SetMainConnection(MainHttpMethod.Instance.RemoteAstBaseUrl);
                // 2.1、获取P2P登录凭证
                var t1 = MainHttpMethod.Instance.AccountTestLogin(sign);
                // As in the first step, the login step lasts at least three seconds.
                wait = Task.Delay(3000);
                Task.WaitAll(new Task[] { t1, wait });


                var res1 = t1.Result;
                eCode = (EErrorCode)res1.ErrorCode;
                cb?.Invoke(null, new ProgressChangedEventArgs(70, null));
                if (eCode != EErrorCode.success)
                {
                    return eCode;
                }
                // Missing return data leaves the speed at -1 and the token empty rather than
                // failing the run.
                _loginSpeed = res1.ReturnData?.LoginSpeed ?? -1;
                sign.ApiToken = res1.ReturnData?.Token ?? string.Empty;

                // 3、让用户端感知等待用户，发送最后的连接消息
                swiEvent.WaitOne();
                if (token.IsCancellationRequested)
                {
                    eCode = EErrorCode.cancelConnect;
                    return eCode;
                }
                _remoteSign.SetConnection(sign);

                var t2 = MainHttpMethod.Instance.GetLayoutSetting(_remoteSign);
                t2.Wait();
                var res2 = t2.Result;
                // A failed layout request does not change the returned code, which stays success;
                // GetLayout then returns null.
                if(res2.ErrorCode == (int)EErrorCode.success)
                {
                    _screenLayout = res2.ReturnData;
                }
                cb?.Invoke(null, new ProgressChangedEventArgs(100, null));
            }
            catch (Exception ex)
            {
                eCode = EErrorCode.errorException;
                LogHelper.Error("<DoConnectSign>", ex);
            }
            finally
            {
                // The stopwatch stops on every exit path, including errors and cancellation.
                stopwatch.Stop();
            }

            return eCode;
        }
        /// <summary>
        /// Stores the progress and formats the whole seconds elapsed so far; for example, 75.8 s is
        /// cast to 75 before formatting.
        /// </summary>
        public void SetCurrenProgrss(int progress, int speed = -1)
        {
            ProgressRate = progress;
            var s = stopwatch.Elapsed.TotalSeconds;
            Runtime = ConvertHelper.GetRunTimSecond((long)s);
        }
        public JalnoRoSign GetSign()
        {
            return _remoteSign;
        }

        public int GetLoginSpeed()
        {
            return _loginSpeed;
        }

        public CzScreenLayoutInfo GetLayout()
        {
            // Null until a run has fetched the layout successfully.
            return _screenLayout;
        }
    }
}
