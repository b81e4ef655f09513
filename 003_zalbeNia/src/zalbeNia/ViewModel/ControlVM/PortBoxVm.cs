using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 箱体的ViewModel
    /// </summary>
    public class PortBoxVm
    {
        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 箱体的X位置
        /// </summary>
        public double PosX { get; set; }
        /// <summary>
        /// 箱体的Y位置
        /// </summary>
        public double PosY { get; set; }

        /// <summary>
        /// 内部的X坐标
        /// </summary>
        public double InnerX { get; set; }

        /// <summary>
        /// 内部的Y坐标
        /// </summary>
        public double InnerY { get; set; }

        /// <summary>
        /// PortBoxVm raises no change notifications, so edits made after it is bound are not pushed
        /// to the view. Redraw the box list (ScreenHubsVm.RedrawBox) to show them.
        /// </summary>
        public double TextX { get; set; }
        public double TextY { get; set; }

        public int LduId { get; set; }
        /// <summary>
        /// 端口号
        /// </summary>
        public int PortNo { get; set; }
        public int HubAddr { get; set; }
        public string Coordinate { get; set; }

        /// <summary>
        /// 箱体在屏幕的边缘方向
        /// </summary>
        public EDirection EdgeDirection { get; set; }

        /// <summary>
        /// 从箱体中心点指向内部Hub模块的方向
        /// </summary>
        public EDirection OutputDirection { get; set; }
        public int PortHubStatus { get; set; }
    }
}
