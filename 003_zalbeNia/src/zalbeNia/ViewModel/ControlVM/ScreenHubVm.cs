/*
 * Bindable model of one hub box for drawing. It holds position, status, fill colour, grid and text
 * options, connection lines, and the list of modules. Properties with a backing field raise a
 * change under their own name when set. Auto-properties such as sizes, port, voltage, temperature,
 * row and column counts raise nothing, so views see them only when they read them again.
 */
using System.Windows.Media;
using System.Windows;
using System.Collections.ObjectModel;
using zalbeNia.Common;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// HUb箱体灰阶亮度的绘制VM
    /// </summary>
    public class ScreenHubVm : NotifyPropertyBase
    {
        private int _hubId;
        private double _posX;
        private double _posY;

        private int _status;//箱体状态为0：报警标红；为1：正常
        private bool _showTile;//是否绘制网格
        /// <summary>
        /// 文本的类型 0：无 1：Coord.Y,Coord.X 2：Port.PortNum-ReceiveCardNum-TransmitCardNum-Coord.Y,Coord.X
        /// </summary>
        private int _showText;

        private bool _lineRender;

        private ObservableCollection<PortLinkLineVM> _lineData;
        private Color _fillColor;
        private ObservableCollection<LedModuleVm> _moduleList;

        /// <summary>
        /// Height, Width and PortNo are plain auto-properties, so setting them raises no change
        /// notification.
        /// </summary>
        public int Height { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// 端口号
        /// </summary>
        public int PortNo { get; set; }
        public int HubId
        {
            get => _hubId;
            set
            {
                this._hubId = value;
                OnPropertyChanged("HubId");
            }
        }
        /// <summary>
        /// 坐标的X
        /// </summary>
        public double PosX
        {
            get => _posX;
            set { _posX = value; OnPropertyChanged("PosX"); }
        }
        /// <summary>
        /// 坐标的Y
        /// </summary>
        public double PosY
        {
            get => _posY;
            set { _posY = value; OnPropertyChanged("PosY"); }
        }
        /// <summary>
        /// 状态0：报警标红；1：正常
        /// </summary>
        public int HubStatus
        {
            // The setter accepts any int without checking, including values other than the 0 and 1
            // described for the field.
            get => _status;
            set
            {
                this._status = value;
                OnPropertyChanged("HubStatus");
            }
        }
        /// <summary>
        /// 电压
        /// </summary>
        public string Voltage { get; set; }
        /// <summary>
        /// 温度
        /// </summary>
        public string Temperature { get; set; }
        /// <summary>
        /// 输出端口
        /// </summary>
        public string OutputPorts { get; set; }
        /// <summary>
        /// 接收卡
        /// </summary>
        public string ReceiveCard { get; set; }

        /// <summary>
        /// 是否显示Hub的网格线
        /// </summary>
        public bool ShowTile
        {
            get => _showTile;
            set
            {
                this._showTile = value;
                OnPropertyChanged("ShowTile");
            }
        }

        /// <summary>
        /// 显示文字的类型
        /// </summary>
        public int TextType
        {
            get => _showText;
            set
            {
                _showText = value;
                OnPropertyChanged("TextType");
            }
        }
        public bool LineRender
        {
            get => _lineRender;
            set { _lineRender = value; OnPropertyChanged("LineRender"); }
        }

        /// <summary>
        /// Replacing the collection raises LineData. Adding to the existing collection raises only
        /// the collection's own change events.
        /// </summary>
        public ObservableCollection<PortLinkLineVM> LineData
        {
            get => _lineData;
            set
            {
                _lineData = value;
                OnPropertyChanged("LineData");
            }
        }

        /// <summary>
        /// Color is a value type, so changing the colour means assigning a whole new Color, which
        /// raises FillColor.
        /// </summary>
        public Color FillColor
        {
            get => _fillColor;
            set
            {
                _fillColor = value;
                OnPropertyChanged("FillColor");
            }
        }

        /// <summary>
        /// Hub的Module的灰阶List
        /// </summary>
        public ObservableCollection<LedModuleVm> ModuleList
        {
            get => _moduleList;
            set
            {
                _moduleList = value;
                OnPropertyChanged("ModuleList");
            }
        }
        /// <summary>
        /// Hub的行数
        /// </summary>
        public int RowCount { get; set; }
        /// <summary>
        /// Hub的列数
        /// </summary>
        public int ColCount { get; set; }

        public ScreenHubVm()
        {
            // Defaults are normal status 1, grid shown, text type 1, the blank colour as fill, and
            // empty text fields. ModuleList is set through its field, so no ModuleList change is
            // raised here, while LineData goes through its setter and raises one.
            LineData = new ObservableCollection<PortLinkLineVM>();
            _moduleList = new ObservableCollection<LedModuleVm>();
            FillColor = CzControlPaintingHelper.KBlankColor;
            ShowTile = true;
            TextType = 1;
            HubStatus = 1;
            OutputPorts = ReceiveCard = string.Empty;
            Temperature = string.Empty;
            Voltage = string.Empty;
        }
    }
}
