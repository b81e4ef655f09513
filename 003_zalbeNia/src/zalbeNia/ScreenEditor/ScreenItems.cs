using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Media;

namespace zalbeNia
{
    /// <summary>
    /// 箱体（由 ModuleCols x ModuleRows 个模块组成）
    /// </summary>
    public class Tile : Drawable
    {
        private string _desp;

        /// <summary>
        /// 箱体所在列、行
        /// </summary>
        public int Col { get; set; }
        public int Row { get; set; }

        /// <summary>
        /// 箱体内第一个未裁剪模块的列、行
        /// </summary>
        public int BeginCol { get; set; }
        public int BeginRow { get; set; }

        /// <summary>
        /// 对齐方式（Left Top / Right Top / Left Bottom / Right Bottom）
        /// </summary>
        public string Align { get; set; } = "Left Top";

        /// <summary>
        /// 模块走线方式（0/1/2/3/13）
        /// </summary>
        public string Wire { get; set; } = "2";

        /// <summary>
        /// 箱体类型（列x行）
        /// </summary>
        public string TileType { get; set; }

        /// <summary>
        /// 所属端口、备份端口（-1：无）与端口内的连线顺序
        /// </summary>
        public int PortIdx { get; set; } = -1;
        public int BackupPortIdx { get; set; } = -1;
        public int Order { get; set; }

        /// <summary>
        /// 箱体的模块
        /// </summary>
        public List<Module> Modules { get; set; } = new List<Module>();

        /// <summary>
        /// 显示文字（端口-序号）
        /// </summary>
        [JsonIgnore]
        public string Desp
        {
            get => _desp;
            set => SetProperty(ref _desp, value);
        }
    }

    /// <summary>
    /// 模块
    /// </summary>
    public class Module : Drawable
    {
        private bool _isCut;

        /// <summary>
        /// 全屏的模块列、行
        /// </summary>
        public int Col { get; set; }
        public int Row { get; set; }

        /// <summary>
        /// 箱体内的模块列、行
        /// </summary>
        public int ColInTile { get; set; }
        public int RowInTile { get; set; }

        /// <summary>
        /// 箱体内的模块地址（从1开始）
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// 所在的Hub输出口（从0开始）
        /// </summary>
        public int HubPort { get; set; }

        /// <summary>
        /// 坐标编号
        /// </summary>
        public string Num { get; set; }

        /// <summary>
        /// 是否已裁剪（不带载）
        /// </summary>
        public bool IsCut
        {
            get => _isCut;
            set => SetProperty(ref _isCut, value);
        }
    }

    /// <summary>
    /// DVI输入区域
    /// </summary>
    public class DVIArea : Drawable
    {
        public DVIArea()
        {
            IsDraggable = false;
            IsSelectable = false;
        }
    }

    /// <summary>
    /// LDU（带若干网口）
    /// </summary>
    public class LDU : Drawable
    {
        /// <summary>
        /// LDU网口
        /// </summary>
        public class LDUPort
        {
            public double Top { get; set; }
            public double Left { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public string Desp { get; set; }
            /// <summary>
            /// 全机的网口序号（从0开始）
            /// </summary>
            public int Idx { get; set; }
        }

        /// <summary>
        /// 网口高度
        /// </summary>
        public double PortHeight { get; set; }

        public List<LDUPort> Ports { get; set; } = new List<LDUPort>();

        public LDU()
        {
            IsDraggable = false;
            IsSelectable = false;
        }
    }

    /// <summary>
    /// 连线（折线）
    /// </summary>
    public class PortLink : ObservableObject
    {
        private PointCollection _polylinePoints = new PointCollection();

        public PointCollection PolylinePoints
        {
            get => _polylinePoints;
            set => SetProperty(ref _polylinePoints, value);
        }
    }

    /// <summary>
    /// 箱体组到LDU网口的连线（可上下拖到其他网口）
    /// </summary>
    public class LDUPortLink : Drawable
    {
        /// <summary>
        /// 是否备份连线
        /// </summary>
        public bool IsBackup { get; set; }

        public TileGroup TileGroup { get; set; }

        public PortLink PortLink { get; } = new PortLink();

        public LDUPortLink()
        {
            IsDraggable = true;
            IsSelectable = true;
        }
    }
}
