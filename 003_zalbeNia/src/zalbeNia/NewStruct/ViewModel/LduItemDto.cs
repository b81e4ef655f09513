/*
 * Wraps an LduNetwork record for WPF binding. Most properties read and write straight through to
 * the wrapped object and raise change notifications, while Status and DviId live only in the
 * wrapper. GetData returns the same instance, so edits made through the wrapper appear in it.
 * Changing Name or ConnectIp sets the flag exposed as ContentEdit and also refreshes LduName, the
 * combined label. An LDU counts as placed in a DVI only when DviId is positive.
 */
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using System.Text;

namespace zalbeNia.NewStruct.ViewModel
{
    public class LduItemDto : NotifyPropertyBase
    {
        /// <summary>
        /// Both constructors start this at 4, which the Status summary lists as offline.
        /// </summary>
        private int _status;
        public LduItemDto()
        {
            _data = new LduNetwork();
            _status = 4;
            _ipEdit = false;
        }

        /// <summary>
        /// Keeps a reference to the given record rather than a copy.
        /// </summary>
        public LduItemDto(LduNetwork network)
        {
            _data = network;
            _status = 4;
            _ipEdit = false;
        }

        public LduNetwork GetData()
        {
            return _data;
        }

        #region 属性

        public int Id
        {
            get { return _data.LduId; }
            set
            {
                _data.LduId = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        /// <summary>
        /// 改变Name或者Ip时为true
        /// </summary>
        public bool ContentEdit => _ipEdit;
        public string Name
        {
            get { return _data.Name; }
            set
            {
                // The flag is set before the write, and nothing in this class clears it again.
                _ipEdit = true;
                _data.Name = value;
                OnPropertyChanged(nameof(Name));
                // LduName is built from Name and IpAddress, so both setters raise it.
                OnPropertyChanged(nameof(LduName));
            }
        }

        public string ConnectIp
        {
            get { return _data.IpAddress; }
            set
            {
                _ipEdit = true;
                _data.IpAddress = value;
                OnPropertyChanged(nameof(ConnectIp));
                OnPropertyChanged(nameof(LduName));
            }
        }

        /// <summary>
        /// 显示在dvi下面的id
        /// </summary>
        public string LduId => $"{ResourceHelper.GetString("Key_LDU")} {_data.LduId}";
        /// <summary>
        /// 装饰控件的
        /// </summary>
        public string LduName => $"{_data.Name}({_data.IpAddress})";

        /// <summary>
        /// 0;   // ldu发送中，标志正在向ldu卡发配置
        /// 1；  // ldu发送失败，标志向ldu卡发布配置失败
        /// 2；  // ldu发送成功，标志向ldu卡发布配置成功
        /// 3；  // ldu收到确认信号
        /// 4；  // ldu离线，标志ldu卡离线
        /// </summary>
        public int Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// ldu-devserver端口
        /// </summary>
        public int Port
        {
            get { return _data.Port; }
            set
            {
                _data.Port = value;
                OnPropertyChanged(nameof(Port));
            }
        }
        /// <summary>
        /// ldu支持的端口数
        /// </summary>
        public int PortCount
        {
            get { return _data.PortCount; }
            set
            {
                _data.PortCount = value;
                OnPropertyChanged(nameof(PortCount));
            }
        }

        /// <summary>
        /// ldu MAC 信息
        /// </summary>
        public string Mac
        {
            get { return _data.Mac; }
            set
            {
                _data.Mac = value;
                OnPropertyChanged(nameof(Mac));
            }
        }

        public bool IsMain
        {
            get { return _data.IsMain; }
            set
            {
                _data.IsMain = value;
                OnPropertyChanged(nameof(IsMain));
            }
        }
        /// <summary>
        /// 装饰控件的
        /// </summary>
        public int DviId
        {
            get { return _dviId; }
            set
            {
                // IsInDvi is derived from this field, so it is raised too; DviSetting reads it to
                // decide whether a drag may start.
                _dviId = value;
                OnPropertyChanged(nameof(DviId));
                OnPropertyChanged(nameof(IsInDvi));
            }
        }

        /// <summary>
        /// The field defaults to 0, so a new item is unplaced until a drop assigns a DVI id.
        /// </summary>
        public bool IsInDvi => _dviId > 0;
        #endregion

        #region
        private LduNetwork _data;

        private bool _ipEdit; // 内容变化时引起状态变化
        /// <summary>
        /// Held only in the wrapper; nothing here copies it into _data.
        /// </summary>
        private int _dviId; // ldu所属DVI
        #endregion
    }
}
