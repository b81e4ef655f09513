/*
 * Holds a network adapter choice and its IP settings as bindable strings, plus a DHCP flag. Each
 * settable property stores its value and raises a change under its own name. DhcpClose has no
 * storage of its own and is always the inverse of DhcpMode.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 主控网络配置的ViewModel
    /// </summary>
    public class NetworkVm:NotifyPropertyBase
    {
        private string _interNet;//网卡选择
        private bool _dhcpMode;//网络设置菜单
        private bool _dhcpClose;//手动设置IP菜单
        private string _netIp;//IP地址
        private string _netMask;//子网掩码
        private string _netGate;//网关
        private string _dns1;//首选DNS
        private string _dns2;//备用DNS

        /// <summary>
        /// 网卡接口
        /// </summary>
        public string InterNet {
            get => _interNet;
            set { _interNet = value; OnPropertyChanged("InterNet"); }
        }

        /// <summary>
        /// 网络设置菜单（自动获取IPDhcp）
        /// </summary>
        public bool DhcpMode
        {
            get => _dhcpMode;
            set {
                _dhcpMode = value;
                OnPropertyChanged("DhcpMode");
                // DhcpClose is computed from _dhcpMode, so this setter must also raise its change.
                // Without it, views bound to DhcpClose would keep showing the old state.
                OnPropertyChanged("DhcpClose");
            }
        }

        public bool DhcpClose
        {
            get => !_dhcpMode;
        }

        /// <summary>
        /// IP地址
        /// </summary>
        public string NetIp
        {
            get => _netIp;
            set { _netIp = value; OnPropertyChanged("NetIp"); }
        }

        /// <summary>
        /// 子网掩码
        /// </summary>
        public string NetMask
        {
            get => _netMask;
            set { _netMask = value; OnPropertyChanged("NetMask"); }
        }

        /// <summary>
        /// 网关
        /// </summary>
        public string NetGate
        {
            get => _netGate;
            set { _netGate = value; OnPropertyChanged("NetGate"); }
        }

        /// <summary>
        /// 首选DNS
        /// </summary>
        public string Dns1
        {
            get => _dns1;
            set { _dns1 = value; OnPropertyChanged("Dns1"); }
        }

        /// <summary>
        /// 备用DNS
        /// </summary>
        public string Dns2
        {
            get => _dns2;
            set { _dns2 = value; OnPropertyChanged("Dns2"); }
        }

        /// <summary>
        /// Every string starts empty rather than null, so bound fields show blank text. DhcpMode
        /// starts false, so DhcpClose starts true.
        /// </summary>
        public NetworkVm()
        {
            _interNet = "";

            _netGate = _netIp = _netMask = string.Empty;
            _dns1 = _dns2 = string.Empty;
        }
    }
}
