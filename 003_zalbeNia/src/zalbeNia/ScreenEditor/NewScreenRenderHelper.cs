/*
 * Builds the canvas items for a NewScreenModel: one tile per row and column, each filled with
 * module items laid out inside it, and stores the new tiles in the model's Tiles list. AddTile is
 * also used to put restored tiles back on the canvas, and it sets module selectability from the
 * cut flag.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace zalbeNia
{
    /// <summary>
    /// 按屏幕参数生成画布上的箱体与模块
    /// </summary>
    public static class NewScreenRenderHelper
    {
        /// <summary>
        /// 绘制 Rows x Cols 个箱体及其模块
        /// </summary>
        /// <param name="items">画布项</param>
        /// <param name="screen">屏幕</param>
        /// <param name="width">屏幕宽（画布单位）</param>
        /// <param name="height">屏幕高（画布单位）</param>
        /// <param name="keepItems">是否保留画布上已有的项</param>
        public static void RenderScreen(ObservableCollection<Drawable> items, NewScreenModel screen, out double width, out double height, bool keepItems)
        {
            // A null screen gives zero width and height and leaves the canvas untouched.
            width = height = 0;
            if (screen == null)
            {
                return;
            }
            if (!keepItems)
            {
                items.Clear();
            }
            // Sizes are in canvas units, module pixels times Scale; a tile is ModuleCols by
            // ModuleRows modules.
            double mw = screen.ModuleWidth * screen.Scale;
            double mh = screen.ModuleHeight * screen.Scale;
            double tw = mw * screen.ModuleCols;
            double th = mh * screen.ModuleRows;
            // screen.Tiles is replaced even when keepItems keeps older items on the canvas.
            screen.Tiles = new System.Collections.Generic.List<Tile>();
            for (int r = 0; r < screen.Rows; r++)
            {
                for (int c = 0; c < screen.Cols; c++)
                {
                    var tile = new Tile
                    {
                        Col = c,
                        Row = r,
                        Left = screen.xOffset + c * tw,
                        Top = screen.yOffset + r * th,
                        Width = tw,
                        Height = th,
                        IsSelectable = false,
                        IsDraggable = false,
                        TileType = $"{screen.ModuleCols}x{screen.ModuleRows}",
                    };
                    for (int i = 0; i < screen.ModuleRows; i++)
                    {
                        for (int j = 0; j < screen.ModuleCols; j++)
                        {
                            // The hub port comes from the first hub cell that covers this module's
                            // column and row inside the tile; with no match or no list, it is 0.
                            var cell = screen.HubCellInfoList?.FirstOrDefault(h => j >= h.Col && j < h.Col + h.Width && i >= h.Row && i < h.Row + h.Height);
                            // Col and Row number modules across the whole screen, and ColInTile
                            // and RowInTile number them within the tile; Address runs row by row
                            // from 1, so with 4 module columns the module at tile row 1, column 2
                            // gets 1 x 4 + 2 + 1 = 7.
                            var module = new Module
                            {
                                Col = c * screen.ModuleCols + j,
                                Row = r * screen.ModuleRows + i,
                                ColInTile = j,
                                RowInTile = i,
                                Address = i * screen.ModuleCols + j + 1,
                                HubPort = cell?.HubPort ?? 0,
                                Left = tile.Left + j * mw,
                                Top = tile.Top + i * mh,
                                Width = mw,
                                Height = mh,
                                IsDraggable = false,
                            };
                            // Row and column are one-based and two digits, so Row 0, Col 11
                            // becomes "01-12".
                            module.Num = $"{module.Row + 1:D2}-{module.Col + 1:D2}";
                            tile.Modules.Add(module);
                        }
                    }
                    screen.Tiles.Add(tile);
                    AddTile(items, tile);
                }
            }
            // The returned size includes the offsets, so it reaches from the canvas origin to the
            // screen's far edge.
            width = screen.xOffset + screen.Cols * tw;
            height = screen.yOffset + screen.Rows * th;
        }

        /// <summary>
        /// 把箱体及其模块放到画布
        /// </summary>
        internal static void AddTile(ObservableCollection<Drawable> items, Tile tile)
        {
            items.Add(tile);
            foreach (var module in tile.Modules)
            {
                // Cut modules stay on the canvas but cannot be selected.
                module.IsSelectable = !module.IsCut;
                items.Add(module);
            }
        }
    }
}
