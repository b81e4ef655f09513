/*
 * Holds the text of an IP address entry box and a flag saying whether that text is a valid IPv4
 * address. The flag does not follow edits on its own: it only matches the current text after
 * ValidateAddress runs again.
 */
using System.Net;
using System.Net.Sockets;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// IP地址输入框
    /// </summary>
    public class IPBoxVM : NotifyPropertyBase
    {
        private string _addressText = string.Empty;
        private bool _isAdressValid;

        /// <summary>
        /// 输入的IP地址
        /// </summary>
        public string AddressText
        {
            get { return _addressText; }
            set
            {
                _addressText = value;
                OnPropertyChanged("AddressText");
            }
        }

        /// <summary>
        /// 地址是否有效
        /// </summary>
        public bool IsAdressValid
        {
            get { return _isAdressValid; }
            set
            {
                _isAdressValid = value;
                OnPropertyChanged("IsAdressValid");
            }
        }

        public void SetAddress(string address)
        {
            AddressText = address ?? string.Empty;
        }

        /// <summary>
        /// 校验IPv4地址（四段点分十进制）
        /// </summary>
        public void ValidateAddress()
        {
            string text = (AddressText ?? string.Empty).Trim();
            IsAdressValid = text.Split('.').Length == 4
                && IPAddress.TryParse(text, out IPAddress ip)
                && ip.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
