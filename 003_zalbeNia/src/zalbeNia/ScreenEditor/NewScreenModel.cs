/*
 * Describes a screen built from a Rows x Cols array of tiles, each split into ModuleCols x
 * ModuleRows modules, and turns the canvas tiles into layout data. GetTileList converts the tiles
 * in Tiles into TileInfo rectangles, with deleted whole module columns and rows squeezed out.
 * GetPortList then groups those rectangles by the port each tile is wired to. NewStructHelper
 * loads and saves the editor's rows, columns and scale as JSON, and IScreenCompiler is the
 * contract for producing the layout config to send.
 */
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalbeNia
{
    /// <summary>
    /// 新结构屏幕（箱体阵列）
    /// </summary>
    public interface IScreen
    {
        int Cols { get; }
        int Rows { get; }
        int ModuleCols { get; }
        int ModuleRows { get; }
        int ModuleWidth { get; }
        int ModuleHeight { get; }
        /// <summary>
        /// 绘制放大倍数
        /// </summary>
        int Scale { get; }
        string TileMainType { get; }
        string TileSubType { get; }
        int Type { get; }
        /// <summary>
        /// LDU/DVI 绘制的单位尺寸
        /// </summary>
        int UnitSize { get; }
        List<HubCellInfo> HubCellInfoList { get; }

        /// <summary>
        /// 去掉整列/整行裁剪后的箱体位置
        /// </summary>
        void GetTileList(List<int> delCols, List<int> delRows, out double totalWidth, out double totalHeight, out List<NewScreenModel.TileInfo> tileInfos);

        /// <summary>
        /// 按网口分组的箱体
        /// </summary>
        IEnumerable<NewScreenModel.PortInfo> GetPortList(List<NewScreenModel.TileInfo> tileInfos);
    }

    /// <summary>
    /// 新结构屏幕
    /// </summary>
    public class NewScreenModel : IScreen
    {
        /// <summary>
        /// 箱体在屏幕中的位置（同Hub单元的行列与尺寸）及所属网口
        /// </summary>
        public class TileInfo : HubCellInfo
        {
            /// <summary>
            /// -1 marks a tile with no port or no backup port; GetPortList leaves out tiles whose
            /// PortIdx is below 0.
            /// </summary>
            public int PortIdx { get; set; } = -1;
            public int BackupPortIdx { get; set; } = -1;
            /// <summary>
            /// Position of the tile in its port's wiring chain, counted from 0.
            /// </summary>
            public int Order { get; set; }
        }

        /// <summary>
        /// 一个网口带载的箱体
        /// </summary>
        public class PortInfo
        {
            public int PortNo { get; set; }
            /// <summary>
            /// 备份网口（-1：无）
            /// </summary>
            public int BackupPortNo { get; set; } = -1;
            public int Left { get; set; }
            public int Top { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public List<TileInfo> Tiles { get; set; } = new List<TileInfo>();
        }

        public int Cols { get; set; }
        public int Rows { get; set; }
        public int ModuleCols { get; set; }
        public int ModuleRows { get; set; }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int Scale { get; set; } = 1;
        /// <summary>
        /// 编译与LDU布局按画布单位（像素 x Scale）取模块尺寸
        /// </summary>
        int IScreen.ModuleWidth => ModuleWidth * Scale;
        /// <summary>
        /// Read through IScreen, module width and height are already multiplied by Scale, while the
        /// public properties stay unscaled: with ModuleWidth 32 and Scale 2, the interface gives
        /// 64.
        /// </summary>
        int IScreen.ModuleHeight => ModuleHeight * Scale;
        public string TileMainType { get; set; }
        public string TileSubType { get; set; }
        public int Type { get; set; }
        public int HubPortRow { get; set; }
        public int HubPortCol { get; set; }
        public List<HubCellInfo> HubCellInfoList { get; set; } = new List<HubCellInfo>();
        public double xOffset { get; set; }
        public double yOffset { get; set; }

        [JsonIgnore]
        public int UnitSize => 10;

        /// <summary>
        /// 画布上的箱体（由编辑器设置）
        /// </summary>
        [JsonIgnore]
        public List<Tile> Tiles { get; set; } = new List<Tile>();

        public void GetTileList(List<int> delCols, List<int> delRows, out double totalWidth, out double totalHeight, out List<TileInfo> tileInfos)
        {
            // Positions are in canvas units (module size times Scale) and start at 0; xOffset and
            // yOffset are not added.
            int mw = ModuleWidth * Scale;
            int mh = ModuleHeight * Scale;
            // 删除整列/整行后，模块列/行的位置前移
            int X(int col) => (col - delCols.Count(c => c < col)) * mw;
            // delCols and delRows hold screen-wide module indices, as Module.Col and Row do; with
            // mw 64 and delCols {5}, X(4) is 256 and X(7) is 384.
            int Y(int row) => (row - delRows.Count(r => r < row)) * mh;

            // The total counts each deleted column or row once: 2 tiles of 4 module columns with
            // one column deleted gives 7 x 64 = 448.
            totalWidth = (Cols * ModuleCols - delCols.Distinct().Count()) * mw;
            totalHeight = (Rows * ModuleRows - delRows.Distinct().Count()) * mh;
            tileInfos = new List<TileInfo>();
            foreach (var tile in Tiles)
            {
                // Only uncut modules give a tile its extent, and a tile whose modules are all cut
                // is left out.
                var used = tile.Modules.Where(m => !m.IsCut).ToList();
                if (used.Count == 0)
                {
                    continue;
                }
                // The rectangle spans the outermost uncut modules after the shift: with used
                // columns 4 to 7, column 5 deleted and mw 64, Left is 256 and Width is 384 + 64 -
                // 256 = 192, three modules.
                int minCol = used.Min(m => m.Col), maxCol = used.Max(m => m.Col);
                int minRow = used.Min(m => m.Row), maxRow = used.Max(m => m.Row);
                tileInfos.Add(new TileInfo
                {
                    Col = tile.Col,
                    Row = tile.Row,
                    Left = X(minCol),
                    Top = Y(minRow),
                    Width = X(maxCol) + mw - X(minCol),
                    Height = Y(maxRow) + mh - Y(minRow),
                    PortIdx = tile.PortIdx,
                    BackupPortIdx = tile.BackupPortIdx,
                    Order = tile.Order,
                });
            }
        }

        public IEnumerable<PortInfo> GetPortList(List<TileInfo> tileInfos)
        {
            // Unwired tiles are dropped and ports come out in ascending index; the result is lazy,
            // so it is recomputed on each enumeration.
            foreach (var group in tileInfos.Where(t => t.PortIdx >= 0).GroupBy(t => t.PortIdx).OrderBy(g => g.Key))
            {
                // Tiles follow their wiring order, and the backup port is taken from the first of
                // them.
                var tiles = group.OrderBy(t => t.Order).ToList();
                int left = tiles.Min(t => t.Left), top = tiles.Min(t => t.Top);
                yield return new PortInfo
                {
                    PortNo = group.Key,
                    BackupPortNo = tiles[0].BackupPortIdx,
                    Left = left,
                    Top = top,
                    Width = tiles.Max(t => t.Left + t.Width) - left,
                    Height = tiles.Max(t => t.Top + t.Height) - top,
                    Tiles = tiles,
                };
            }
        }
    }

    /// <summary>
    /// 新结构编辑器的配置（NewStruct/Config.json）
    /// </summary>
    public static class NewStructHelper
    {
        /// <summary>
        /// A relative path, so it resolves against the process's current working directory.
        /// </summary>
        private const string ConfigPath = "NewStruct/Config.json";

        public class Config
        {
            public int Rows { get; set; } = 1;
            public int Cols { get; set; } = 1;
            public double Scale { get; set; } = 1;
        }

        public static Config LoadConfig()
        {
            try
            {
                if (System.IO.File.Exists(ConfigPath))
                {
                    // A missing file, a JSON null, or any read or parse error gives a default
                    // Config of one row, one column and scale 1; errors are logged, not thrown.
                    return JsonConvert.DeserializeObject<Config>(System.IO.File.ReadAllText(ConfigPath)) ?? new Config();
                }
            }
            catch (Exception ex)
            {
                jalnoRo.Common.LogHelper.Error(ex);
            }
            return new Config();
        }

        public static void SaveConfig(Config config)
        {
            try
            {
                // The folder is created before writing; a failed save is only logged, so callers
                // get no signal.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(ConfigPath));
                System.IO.File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented));
            }
            catch (Exception ex)
            {
                jalnoRo.Common.LogHelper.Error(ex);
            }
        }
    }

    /// <summary>
    /// 屏幕编译：生成下发的布局配置
    /// </summary>
    public interface IScreenCompiler
    {
        bool Compile(out CzScreenLayoutConfig config);
    }
}
