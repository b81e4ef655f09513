/*
 * Carries out the new-structure screen editor's operations on one CanvasVm, one NewScreenModel and
 * one tile group list. Tiles, modules and port links all live in the canvas's DrawItems. Cutting
 * changes module IsCut flags, alignment and wiring are strings on the tiles, and grouping builds
 * TileGroupVm entries. UpdateGroupData copies each group's port and order onto its tiles and
 * redraws the port links. LoadData works the other way, rebuilding groups from the port and order
 * saved on each tile, so after any grouping change those tile fields must be refreshed through
 * UpdateGroupData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace zalbeNia
{
    /// <summary>
    /// 新结构屏幕编辑：裁剪行列、箱体类型/对齐/走线、箱体分组连线到LDU网口
    /// </summary>
    public interface IScreenEditorLib
    {
        void RenderBaseScreen(out double width, out double height, bool keepItems, double xOffset, double yOffset);
        void Render(List<Tile> tiles, bool editMode);
        void LoadData(List<Tile> tiles, List<Tile> groupedTiles);
        List<T> GetItems<T>();
        bool DelCol(List<Tuple<int, int>> delInfos, List<string> typeList);
        bool DelRow(List<Tuple<int, int>> delInfos, List<string> typeList);
        bool Alignment(List<Tile> tiles, string type);
        bool WiringSequence(List<Tile> tiles, string wire);
        bool TileType(List<Tile> tiles, string type);
        bool Group(string mode, List<Tile> tiles, List<Tile> groupedTiles, int portIdx);
        bool GroupBp(LDUPortLink port, int portIdx, bool updateScreen);
        bool DeletePort(LDUPortLink port, List<Tile> groupedTiles);
        Rect GetPortRect(int portIdx);
        void SetPort(LDUPortLink port, int portIdx);
        void SetBackupPort(LDUPortLink port, int portIdx);
        void UpdateGroupData();
    }

    /// <summary>
    /// 新结构屏幕编辑
    /// </summary>
    public class ScreenEditorLib : IScreenEditorLib
    {
        private readonly CanvasVm m_canvas;
        private readonly NewScreenModel m_screen;
        private readonly ScreenEditorVm.TileGroups m_tileGroups;
        private readonly ScreenEditorVm.MachineInfo m_machineInfo;

        public ScreenEditorLib(CanvasVm canvasVm, IScreen screen, ScreenEditorVm.TileGroups tileGroups, ScreenEditorVm.MachineInfo machineInfo)
        {
            m_canvas = canvasVm;
            // The cast gives null when the screen is not a NewScreenModel; LoadData,
            // UpdateGroupData and CreateLink allow for that.
            m_screen = screen as NewScreenModel;
            m_tileGroups = tileGroups;
            m_machineInfo = machineInfo;
        }

        #region 绘制

        public void RenderBaseScreen(out double width, out double height, bool keepItems, double xOffset, double yOffset)
        {
            m_screen.xOffset = xOffset;
            m_screen.yOffset = yOffset;
            NewScreenRenderHelper.RenderScreen(m_canvas.DrawItems, m_screen, out width, out height, keepItems);
            m_canvas.Width = width;
            m_canvas.Height = height;
        }

        /// <summary>
        /// 刷新箱体（起始模块、显示文字）；editMode：箱体不可选、未裁剪模块可选
        /// </summary>
        public void Render(List<Tile> tiles, bool editMode)
        {
            foreach (var tile in tiles)
            {
                UpdateBegin(tile);
                if (editMode)
                {
                    tile.IsSelectable = false;
                    // In edit mode only uncut modules can be selected, and tiles cannot.
                    tile.Modules.ForEach(m => m.IsSelectable = !m.IsCut);
                }
            }
            // Labels are refreshed for every tile on the canvas, not only the tiles passed in.
            UpdateDesp();
        }

        public void LoadData(List<Tile> tiles, List<Tile> groupedTiles)
        {
            // Only tiles, modules and port links are removed; other canvas items stay.
            foreach (var old in m_canvas.DrawItems.Where(x => x is Tile || x is Module || x is LDUPortLink).ToList())
            {
                m_canvas.DrawItems.Remove(old);
            }
            tiles = tiles ?? new List<Tile>();
            foreach (var tile in tiles)
            {
                NewScreenRenderHelper.AddTile(m_canvas.DrawItems, tile);
            }
            if (m_screen != null)
            {
                m_screen.Tiles = tiles;
            }
            // 按箱体记录的网口与顺序恢复分组
            foreach (var port in tiles.Where(t => t.PortIdx >= 0).GroupBy(t => t.PortIdx))
            {
                var groupVm = new TileGroupVm();
                groupVm.TileGroup.PortIdx = port.Key;
                groupVm.TileGroup.BackupPortIdx = port.First().BackupPortIdx;
                // Each port's tiles become one group in their saved Order, and its backup port
                // comes from the first tile as listed.
                groupVm.TileGroup.Tiles.AddRange(port.OrderBy(t => t.Order));
                m_tileGroups.Add(groupVm, this, false);
                groupedTiles?.AddRange(groupVm.Tiles);
            }
            // UpdateGroupData then rewrites every tile's port fields and Order from the groups and
            // redraws the links.
            Render(tiles, true);
            UpdateGroupData();
        }

        public List<T> GetItems<T>()
        {
            // Returns a new list, so callers can remove items from DrawItems while looping over
            // it.
            return m_canvas.DrawItems.OfType<T>().ToList();
        }

        #endregion

        #region 裁剪行列

        public bool DelCol(List<Tuple<int, int>> delInfos, List<string> typeList)
        {
            // Each tuple is a tile column and a module column inside it, turned into a screen-wide
            // module column: with 4 module columns, (2, 1) becomes 9.
            var cols = delInfos.Select(x => x.Item1 * m_screen.ModuleCols + x.Item2).ToList();
            return CutModules(GetItems<Module>().Where(m => cols.Contains(m.Col)).ToList(), typeList);
        }

        public bool DelRow(List<Tuple<int, int>> delInfos, List<string> typeList)
        {
            var rows = delInfos.Select(x => x.Item1 * m_screen.ModuleRows + x.Item2).ToList();
            return CutModules(GetItems<Module>().Where(m => rows.Contains(m.Row)).ToList(), typeList);
        }

        /// <summary>
        /// 裁剪模块；裁剪后的箱体不是可选的类型（列x行）时不裁剪
        /// </summary>
        private bool CutModules(List<Module> modules, List<string> typeList)
        {
            if (modules.Count == 0)
            {
                return false;
            }
            // All tiles are checked before any module changes, so a rejected shape leaves every
            // module as it was.
            var cut = new HashSet<Module>(modules);
            foreach (var tile in GetItems<Tile>())
            {
                var left = tile.Modules.Where(m => !m.IsCut && !cut.Contains(m)).ToList();
                // Tiles that would lose all their modules, or none, are not checked against the
                // allowed types.
                if (left.Count == 0 || left.Count == tile.Modules.Count(m => !m.IsCut))
                {
                    continue;
                }
                // The shape is the count of distinct tile columns left x the count of distinct
                // tile rows left: cutting one column from a 4x4 tile gives "3x4".
                string type = $"{left.Select(m => m.ColInTile).Distinct().Count()}x{left.Select(m => m.RowInTile).Distinct().Count()}";
                // A null or empty typeList allows any shape.
                if (typeList != null && typeList.Count > 0 && !typeList.Contains(type))
                {
                    return false;
                }
            }
            foreach (var module in modules)
            {
                module.IsCut = true;
                module.IsSelectable = false;
            }
            foreach (var tile in GetItems<Tile>())
            {
                // Every tile's start module is recomputed, because a cut can cross many tiles.
                UpdateBegin(tile);
            }
            return true;
        }

        #endregion

        #region 箱体属性

        public bool Alignment(List<Tile> tiles, string type)
        {
            tiles.ForEach(t => t.Align = type);
            return true;
        }

        public bool WiringSequence(List<Tile> tiles, string wire)
        {
            tiles.ForEach(t => t.Wire = wire);
            return true;
        }

        /// <summary>
        /// 设置箱体类型（列x行）：按对齐方式保留对应的模块，其余裁剪
        /// </summary>
        public bool TileType(List<Tile> tiles, string type)
        {
            var parts = (type ?? "").Split('x');
            // A type that is not two integers joined by 'x' is rejected with no change.
            if (parts.Length != 2 || !int.TryParse(parts[0], out int cols) || !int.TryParse(parts[1], out int rows))
            {
                return false;
            }
            foreach (var tile in tiles)
            {
                // An Align value starting with "Right" keeps the rightmost columns, and one ending
                // with "Bottom" keeps the bottom rows; otherwise the left columns and top rows are
                // kept.
                bool right = tile.Align != null && tile.Align.StartsWith("Right");
                bool bottom = tile.Align != null && tile.Align.EndsWith("Bottom");
                foreach (var m in tile.Modules)
                {
                    bool inCol = right ? m.ColInTile >= m_screen.ModuleCols - cols : m.ColInTile < cols;
                    bool inRow = bottom ? m.RowInTile >= m_screen.ModuleRows - rows : m.RowInTile < rows;
                    // IsCut is reassigned for every module, so this replaces earlier cuts in these
                    // tiles: with 4 x 4 modules, type "3x2" and right-bottom alignment, the
                    // modules kept are those with ColInTile 1 or more and RowInTile 2 or more.
                    m.IsCut = !(inCol && inRow);
                    m.IsSelectable = !m.IsCut;
                }
                tile.TileType = type;
                UpdateBegin(tile);
            }
            return true;
        }

        private static void UpdateBegin(Tile tile)
        {
            var used = tile.Modules.Where(m => !m.IsCut).ToList();
            // The start is the smallest tile-local column and row among uncut modules, or 0 and 0
            // when every module is cut.
            tile.BeginCol = used.Count > 0 ? used.Min(m => m.ColInTile) : 0;
            tile.BeginRow = used.Count > 0 ? used.Min(m => m.RowInTile) : 0;
        }

        #endregion

        #region 分组连线

        /// <summary>
        /// 按连线方式（起点角 + 2 + 终点角 + H横向/V纵向，蛇形）把箱体编为一组接到网口
        /// </summary>
        public bool Group(string mode, List<Tile> tiles, List<Tile> groupedTiles, int portIdx)
        {
            if (tiles == null || tiles.Count == 0 || string.IsNullOrEmpty(mode))
            {
                return false;
            }
            // Only the first, second and last characters of mode are read.
            bool fromRight = mode.StartsWith("R");
            bool fromBottom = mode.Length > 1 && mode[1] == 'B';
            bool vertical = mode.EndsWith("V");
            var cols = tiles.Select(t => t.Col).Distinct().OrderBy(c => fromRight ? -c : c).ToList();
            var rows = tiles.Select(t => t.Row).Distinct().OrderBy(r => fromBottom ? -r : r).ToList();
            var ordered = new List<Tile>();
            // Lines are columns for vertical wiring and rows otherwise, taken from the start
            // corner, and every odd line is reversed to form a snake: six tiles in 2 rows x 3
            // columns, with mode starting "LT" and ending "H", give (0,0) (0,1) (0,2) then (1,2)
            // (1,1) (1,0).
            var lines = vertical ? cols : rows;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = tiles.Where(t => (vertical ? t.Col : t.Row) == lines[i]).ToList();
                var order = vertical ? rows : cols;
                line = line.OrderBy(t => order.IndexOf(vertical ? t.Row : t.Col)).ToList();
                if (i % 2 == 1)
                {
                    line.Reverse();
                }
                ordered.AddRange(line);
            }
            foreach (var tile in ordered)
            {
                // Each tile is taken out of any group and out of groupedTiles before the new group
                // is added.
                m_tileGroups.RemoveAllWithTile(tile, this, false);
                groupedTiles?.Remove(tile);
            }
            var groupVm = new TileGroupVm();
            // Only the primary port is set here; GroupBp or SetBackupPort sets a backup port.
            groupVm.TileGroup.PortIdx = portIdx;
            groupVm.TileGroup.Tiles.AddRange(ordered);
            groupedTiles?.AddRange(ordered);
            m_tileGroups.Add(groupVm, this);
            return true;
        }

        public bool GroupBp(LDUPortLink port, int portIdx, bool updateScreen)
        {
            if (port?.TileGroup == null)
            {
                return false;
            }
            // Tiles receive the new backup port only when UpdateGroupData runs, here or later.
            port.TileGroup.BackupPortIdx = portIdx;
            if (updateScreen)
            {
                UpdateGroupData();
            }
            return true;
        }

        public bool DeletePort(LDUPortLink port, List<Tile> groupedTiles)
        {
            if (port?.TileGroup == null)
            {
                return false;
            }
            // Deleting a backup link drops only the backup port; the group and its primary link
            // stay.
            if (port.IsBackup)
            {
                port.TileGroup.BackupPortIdx = -1;
                UpdateGroupData();
                return true;
            }
            var groupVm = m_tileGroups.GetItems().FirstOrDefault(g => g.TileGroup == port.TileGroup);
            if (groupVm == null)
            {
                return false;
            }
            foreach (var tile in groupVm.Tiles)
            {
                groupedTiles?.Remove(tile);
                tile.PortIdx = tile.BackupPortIdx = -1;
            }
            m_tileGroups.Remove(groupVm, this);
            return true;
        }

        public Rect GetPortRect(int portIdx)
        {
            var port = m_machineInfo?.GetPort(portIdx);
            // An unknown port, or no machine info, gives an empty rectangle at the origin.
            return port == null ? new Rect() : new Rect(port.Left, port.Top, port.Width, port.Height);
        }

        public void SetPort(LDUPortLink port, int portIdx)
        {
            // The group and its tiles change at once, but links and labels are not redrawn here;
            // port.TileGroup must not be null.
            port.TileGroup.PortIdx = portIdx;
            port.TileGroup.Tiles.ForEach(t => t.PortIdx = portIdx);
        }

        public void SetBackupPort(LDUPortLink port, int portIdx)
        {
            port.TileGroup.BackupPortIdx = portIdx;
            port.TileGroup.Tiles.ForEach(t => t.BackupPortIdx = portIdx);
        }

        /// <summary>
        /// 按分组重建连线，并把网口/顺序记到箱体上
        /// </summary>
        public void UpdateGroupData()
        {
            foreach (var old in GetItems<LDUPortLink>())
            {
                m_canvas.DrawItems.Remove(old);
            }
            foreach (var tile in GetItems<Tile>())
            {
                // Tiles that belong to no group end with no port and Order 0.
                tile.PortIdx = tile.BackupPortIdx = -1;
                tile.Order = 0;
            }
            foreach (var group in m_tileGroups.GetItems().Select(g => g.TileGroup))
            {
                for (int i = 0; i < group.Tiles.Count; i++)
                {
                    group.Tiles[i].PortIdx = group.PortIdx;
                    group.Tiles[i].BackupPortIdx = group.BackupPortIdx;
                    // Order is the tile's index in its group, which LoadData and GetPortList read
                    // back.
                    group.Tiles[i].Order = i;
                }
                // An empty group gets no link.
                if (group.Tiles.Count == 0)
                {
                    continue;
                }
                m_canvas.DrawItems.Add(CreateLink(group, false));
                if (group.BackupPortIdx >= 0)
                {
                    m_canvas.DrawItems.Add(CreateLink(group, true));
                }
            }
            if (m_screen != null)
            {
                // The model's Tiles list is refreshed from the canvas, so GetTileList works from
                // the tiles now shown.
                m_screen.Tiles = GetItems<Tile>();
            }
            UpdateDesp();
        }

        private LDUPortLink CreateLink(TileGroup group, bool isBackup)
        {
            int portIdx = isBackup ? group.BackupPortIdx : group.PortIdx;
            var rect = GetPortRect(portIdx);
            // The primary link starts at the group's first tile, and the backup link at its last.
            var tile = isBackup ? group.Tiles.Last() : group.Tiles.First();
            // The link box is inset by 10% of the port's width and covers 80% of the port's width
            // and height.
            var p = rect.Width * 0.1;
            var link = new LDUPortLink
            {
                IsBackup = isBackup,
                TileGroup = group,
                Left = rect.Left + p,
                Top = rect.Top + p,
                Width = rect.Width * 0.8,
                Height = rect.Height * 0.8,
            };
            double unit = m_screen?.UnitSize ?? 10;
            double screenRight = m_screen == null ? 0 : m_screen.xOffset + m_screen.Cols * m_screen.ModuleCols * m_screen.ModuleWidth * m_screen.Scale;
            // Each port gets a vertical channel to the right of the screen, and the channels
            // repeat every 8 ports: with screenRight 1280, unit 10 and portIdx 10, channelX is
            // 1280 + 10 x 3 = 1310.
            double channelX = screenRight + unit * (1 + portIdx % 8);
            var center = new Point(tile.Left + tile.Width / 2, tile.Top + tile.Height / 2);
            double y = rect.Top + rect.Height / 2;
            // The line runs from the tile centre to its right edge, across to the channel, along
            // the channel to the port's mid-height, then to the port's left edge.
            link.PortLink.PolylinePoints = new PointCollection(new List<Point>
            {
                center,
                new Point(tile.Left + tile.Width, center.Y),
                new Point(channelX, center.Y),
                new Point(channelX, y),
                new Point(rect.Left, y),
            });
            return link;
        }

        /// <summary>
        /// 箱体显示文字：网口号-连线顺序
        /// </summary>
        private void UpdateDesp()
        {
            foreach (var tile in GetItems<Tile>())
            {
                // The label uses one-based port and order, so PortIdx 0 with Order 2 shows "P1-3";
                // unwired tiles show nothing.
                tile.Desp = tile.PortIdx >= 0 ? $"P{tile.PortIdx + 1}-{tile.Order + 1}" : string.Empty;
            }
        }

        #endregion
    }
}
