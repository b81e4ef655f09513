/*
 * Edits the IP address and port used to reach the current screen and checks them by logging in.
 * The constructor starts from the current sign's connection, or from a new CzConnectInfo when
 * there is no current sign, and shows its address and port. SetLoginInfo stores credentials on
 * that connection object, and EditIp then uses them. EditIp logs in at the entered address and,
 * only on success, writes the new address, port and token into the connection that GetConnection
 * returns.
 */
using jalnoRo;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Text;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 编辑IP连接界面
    /// </summary>
    public class EditIpVm : ViewModelBase
    {
        public string Title
        {
            get => _mainTitle;
            set
            {
                _mainTitle = value;
                OnPropertyChanged("Title");
            }
        }
        public IPBoxVM ConnectIp
        {
            get => _ip;
            set
            {
                _ip = value;
                OnPropertyChanged("ConnectIp");
            }
        }
        public string ConnectPort
        {
            get => _port;
            set
            {
                _port = value;
                OnPropertyChanged("ConnectPort");
            }
        }


        string _mainTitle;
        IPBoxVM _ip;
        string _port;

        CzConnectInfo defCon;

        public CzConnectInfo GetConnection()
        {
            return defCon;
        }
        /// <summary>
        /// openType 0 or 1 chooses the title; any other value leaves Title null.
        /// </summary>
        public EditIpVm(int openType)
        {
            switch (openType)
            {
                case 0:
                    Title = ResourceHelper.GetString("Key_IP地址");
                    break;
                case 1:
                    Title = ResourceHelper.GetString("Key_读取项目");
                    break;
            }
            ConnectIp = new IPBoxVM();
            defCon = new CzConnectInfo(1);
            var curScreen = MagerScreenManage.Instance.GetCurrentSign();
            if (curScreen != null)
            {
                defCon = curScreen.GetScreenConnection();
            }

            ConnectIp.SetAddress(defCon.Address);
            ConnectPort = defCon.Port.ToString();
        }

        public void SetLoginInfo(string account, string password, string tk)
        {
            defCon.SetLoginInfo(account, password, tk);
        }
        public EErrorCode EditIp()
        {
            var ret = EErrorCode.Ok;
            string newIP = ConnectIp.AddressText;
            int newPort = ConvertHelper.ToInt32( ConnectPort, 0);
            try
            {
                var connectApiurl = MainHttpMethod.GetBaseUrl(newIP, newPort, false);
                var item = MainHttpMethod.Instance.AccountLogin(connectApiurl, defCon.Account, MainHttpMethod.Instance.CloudUser.UserName, defCon.Password);
                // Wait blocks the calling thread until the login finishes. A failure inside the
                // task surfaces as an exception and becomes EErrorCode.Error.
                item.Wait();
                JalnoRoLoginResult logResult = item.Result;
                ret = (EErrorCode)logResult.ErrorCode;
                // Only a successful login changes defCon, so a failed attempt leaves the earlier
                // address, port and token in place.
                if (ret == EErrorCode.Ok)
                {
                    defCon.SetConnection(newIP, newPort);
                    defCon.ApiToken = logResult.ReturnData.Token;
                }
            }
            catch (Exception)
            {
                ret = EErrorCode.Error;
            }

            return ret;
        }
    }
}
