/*
 * Describes one module drawn on an overview canvas: its position and size, its numbers along the
 * port, hub and card chain, and a status with descriptive texts and two display colours. Only the
 * status, text and colour properties raise change notifications. Position, size, numbers and title
 * are read when the view binds, and later assignments to them are not announced.
 */
using System.Windows.Media;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 概览画布上的一个模块（位置、尺寸、状态颜色和提示文字）
    /// </summary>
    public class LedModuleVm : NotifyPropertyBase
    {
        /// <summary>
        /// Backing fields for the notifying properties below. Every setter raises PropertyChanged
        /// even when the new value equals the old one.
        /// </summary>
        private int _status;
        private string _statusDesc;
        private string _voltDesc;
        private string _tempDesc;
        private string _pixelDesc;
        private Color _fillColor;
        private Color _frontColor;

        public int PortNo { get; set; }
        public int PortHubNo { get; set; }
        public int PortCardNo { get; set; }
        public int ModuleNo { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public double PosX { get; set; }
        public double PosY { get; set; }

        public int Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        public string StatusDesc
        {
            get { return _statusDesc; }
            set { _statusDesc = value; OnPropertyChanged("StatusDesc"); }
        }

        public string VoltDesc
        {
            get { return _voltDesc; }
            set { _voltDesc = value; OnPropertyChanged("VoltDesc"); }
        }

        public string TempDesc
        {
            get { return _tempDesc; }
            set { _tempDesc = value; OnPropertyChanged("TempDesc"); }
        }

        public string PixelDesc
        {
            get { return _pixelDesc; }
            set { _pixelDesc = value; OnPropertyChanged("PixelDesc"); }
        }

        public Color FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; OnPropertyChanged("FillColor"); }
        }

        public Color FrontColor
        {
            get { return _frontColor; }
            set { _frontColor = value; OnPropertyChanged("FrontColor"); }
        }
    }
}
