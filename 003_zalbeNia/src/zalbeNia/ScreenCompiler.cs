/*
 * Turns a screen model and its DVI settings into a CzScreenLayoutConfig of LDUs, ports, components
 * and modules. The data constructor builds a new CanvasVm, lays out the DVI areas and a column of
 * DVI/LDU/port boxes on it, and then loads the tiles through a ScreenEditorLib. That lib shares
 * m_machineInfo, whose Map, LDULeft and LDUHeight are filled by the layout step. Compile reads
 * tiles and modules back from CanvasVm.DrawItems, drops fully cut columns and rows, walks the
 * screen's port list and groups port lines into one LDU per LduNetwork. UpdatePort then rewrites
 * the global port numbers that Compile writes into numbers relative to each LDU.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace zalbeNia
{
    public class ScreenCompiler : IScreenCompiler
    {
        /// <summary>
        /// Holds the draw items that every lookup here queries (GetTile, GetModule), so Compile
        /// depends on the tiles and modules already being loaded into it.
        /// </summary>
        private CanvasVm CanvasVm;

        private IScreen m_screen;
        /// <summary>
        /// Passed by reference to each ScreenEditorLib created here, so the values AddDVIList
        /// writes into it are the ones that lib sees.
        /// </summary>
        private ScreenEditorVm.MachineInfo m_machineInfo = new ScreenEditorVm.MachineInfo();

        /// <summary>
        /// This constructor draws nothing; Compile works on whatever the given canvas and screen
        /// already hold.
        /// </summary>
        public ScreenCompiler(CanvasVm CanvasVm,IScreen m_screen,MagerProDviSetting DVISetting)
        {
            this.CanvasVm = CanvasVm;
            this.m_screen = m_screen;
            this.DVISetting = DVISetting;
        }

        public MagerProDviSetting DVISetting { get; private set; }

        private IScreenEditorLib CreateScreenEditorLib()
        {
            // A new lib is built on each call with a fresh TileGroups, but it uses the same
            // canvas, screen and machine info.
            return new ScreenEditorLib(CanvasVm, m_screen, new ScreenEditorVm.TileGroups(), m_machineInfo);
        }

        /// <summary>
        /// Turns the 1-based RowNo/ColNo grid of DVI settings into absolute positions. For example,
        /// two 1920x1080 DVIs at row 1, columns 1 and 2, get left 0 and 1920 with top 0, and the
        /// next row starts at top 1080. Empty grid cells are skipped and do not advance left. Each
        /// row is as tall as its tallest DVI.
        /// </summary>
        private void AddDVI(MagerProDviSetting DVISetting)
        {
            List<DVIInfo> DVIInfos = new List<DVIInfo>();
            int colMax = 0;
            int rowMax = 0;
            // With no settings, colMax and rowMax stay 0, the loops are skipped and AddDVIList
            // receives an empty list.
            if (DVISetting.DviSettings.Count > 0)
            {
                //找最大的行和列
                colMax = DVISetting.DviSettings.Max(x => x.ColNo);
                rowMax = DVISetting.DviSettings.Max(x => x.RowNo);
            }
            int top = 0;
            for (int row = 0; row < rowMax; row++)
            {
                int left = 0;
                int maxHeig = 0;
                for (int col = 0; col < colMax; col++)
                {
                    // If two settings share a cell, only the first one is placed.
                    CzDviSetting dvi = DVISetting.DviSettings.Where(x => x.RowNo == row + 1 && x.ColNo == col + 1).FirstOrDefault();
                    if (dvi != null)
                    {
                        DVIInfo DVIInfo = new DVIInfo();
                        DVIInfo.Left = left;
                        DVIInfo.Top = top;
                        DVIInfo.Width = dvi.Width;
                        DVIInfo.Height = dvi.Height;
                        foreach (var ldu in dvi.LDUNetworks)
                        {
                            DVIInfo.LDUList.Add(new LDUInfo() { PortCount = ldu.PortCount });
                        }
                        DVIInfos.Add(DVIInfo);
                        maxHeig = Math.Max(maxHeig, dvi.Height);
                        left += dvi.Width;

                    }
                }
                // The next row begins below the tallest DVI of this row, not below each column
                // separately.
                top += maxHeig;
            }
            AddDVIList(DVIInfos);
        }

        /// <summary>
        /// Draws each DVI area, then places the box column at LDULeft. LDULeft is the larger of two
        /// values: the furthest right edge of the DVI areas plus 10 units, or the screen width plus
        /// 10 units. For example, with areas ending at 3840, UnitSize 20 and a screen width of
        /// 4*4*100 = 1600, the result is max(4040, 1800) = 4040.
        /// </summary>
        private void AddDVIList(List<DVIInfo> DVIInfos)
        {
            // Clearing the map means a repeated layout holds only the current DVI-to-LDU pairs.
            m_machineInfo.Map.Clear();
            int left = 0;
            foreach (var DVIInfo in DVIInfos)
            {
                DVIArea DVIArea = new DVIArea();
                DVIArea.Width = DVIInfo.Width;
                DVIArea.Height = DVIInfo.Height;
                DVIArea.Left = DVIInfo.Left;
                DVIArea.Top = DVIInfo.Top;
                // Keeps the largest right edge seen so far rather than the last one.
                left = (int)Math.Max(left, DVIArea.Left + DVIArea.Width);
                CanvasVm.DrawItems.Add(DVIArea);
            }
            left += (int)(this.m_screen.UnitSize * 10);
            m_machineInfo.LDULeft = (int)Math.Max(left, this.m_screen.Cols * this.m_screen.ModuleWidth * this.m_screen.ModuleCols +
                this.m_screen.UnitSize * 10);

            // DVI boxes are stacked from y = 0 with one unit of gap after each. top and portIdx
            // are passed by ref, so each DVI continues below the previous one and port indices run
            // on across all DVIs.
            double top = 0;
            int portIdx = 0;
            // Define DVI Area, LDU Area, Port Area
            foreach (var DVIInfo in DVIInfos)
            {
                var DVI_LDUS = AddDVI(DVIInfo, ref top, m_machineInfo.LDULeft, ref portIdx);
                m_machineInfo.Map.Add(DVI_LDUS.Key, DVI_LDUS.Value);
                top += (int)m_screen.UnitSize;
            }
            // Adds one unit below the last block.
            m_machineInfo.LDUHeight = top + m_screen.UnitSize;
        }

        /// <summary>
        /// Builds one DVI box: a 2-unit title followed by its LDUs, each LDU followed by a 1-unit
        /// gap. The height leaves out the final gap. With UnitSize 10 and one LDU of 2 ports, top
        /// goes 0 → 20 → 60 → 70, so Height = 70 − 0 − 10 = 60. The box is 20 units wide at the
        /// given left.
        /// </summary>
        private KeyValuePair<NewStruct.DVI, List<LDU>> AddDVI(DVIInfo DVIInfo, ref double top, int left, ref int idx)
        {
            NewStruct.DVI DVI = new NewStruct.DVI();
            // Title Height
            DVI.TitleHeight = m_screen.UnitSize * 2;
            double top_DVI = top;
            // Locate LDU Y
            top += (int)DVI.TitleHeight;
            // LDU List
            List<LDU> ldus = new List<LDU>();
            foreach (LDUInfo LDUInfo in DVIInfo.LDUList)
            {
                LDU ldu = AddLDU(LDUInfo, ref top, left, ref idx);
                ldus.Add(ldu);
                top += (int)m_screen.UnitSize;
            }
            DVI.VisualProperties.BorderThickness = m_screen.UnitSize * 0.05;
            DVI.VisualProperties.FontSize = m_screen.UnitSize * 0.6;
            DVI.Width = m_screen.UnitSize * 20;
            DVI.Top = top_DVI;
            DVI.Height = top - top_DVI - (int)m_screen.UnitSize;
            DVI.Left = left;
            CanvasVm.DrawItems.Add(DVI);
            return new KeyValuePair<NewStruct.DVI, List<LDU>>(DVI, ldus);
        }



        /// <summary>
        /// Stacks square ports with a side of PortHeight (2 units) downward from top at the same
        /// left. Desp numbers ports from 1 within this LDU, while Idx takes the running beginIdx,
        /// so indices stay unique across all LDUs. The LDU height is the sum of its port heights,
        /// and top advances past it for the caller.
        /// </summary>
        private LDU AddLDU(LDUInfo LDUInfo, ref double top, int left, ref int beginIdx)
        {
            LDU ldu = new LDU();
            ldu.VisualProperties.BorderThickness = m_screen.UnitSize * 0.05;
            ldu.VisualProperties.FontSize = m_screen.UnitSize * 0.6;
            // Port Height
            ldu.PortHeight = m_screen.UnitSize * 2;
            double top_lDU = top;
            for (int k = 0; k < LDUInfo.PortCount; k++)
            {
                ldu.Ports.Add(new LDU.LDUPort()
                {
                    Top = top_lDU,
                    Left = left,
                    Width = ldu.PortHeight,
                    Height = ldu.PortHeight,
                    Desp = $"{k + 1}",
                    Idx = beginIdx++
                });
                top_lDU += ldu.PortHeight;
            }

            ldu.Left = left;
            ldu.Width = m_screen.UnitSize * 20;
            foreach (var port in ldu.Ports)
            {
                ldu.Height += port.Height;
            }
            ldu.Top = top;
            // Advances by the truncated height, matching the int casts used for the other vertical
            // steps.
            top += (int)ldu.Height;
            CanvasVm.DrawItems.Add(ldu);
            return ldu;
        }
        /// <summary>
        /// Expects data to be a ScreenEditorVm.ScreenMetaData whose NewScreenModel is a
        /// NewScreenModel. Any exception is swallowed, which can leave m_screen null; Compile
        /// returns false in that case.
        /// </summary>
        public ScreenCompiler(object data, MagerProDviSetting DVISetting)
        {
            try
            {
                ScreenEditorVm.ScreenMetaData metaData = (ScreenEditorVm.ScreenMetaData)data;
                CanvasVm = new CanvasVm();
                m_screen = (NewScreenModel)metaData.NewScreenModel;
                List<Tile> tiles = metaData.Tiles;
                this.DVISetting = DVISetting;
                // The DVI layout runs first, so m_machineInfo is already filled when the lib loads
                // the tiles.
                AddDVI(this.DVISetting);
                CreateScreenEditorLib().LoadData(tiles, new List<Tile>());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scans every draw item. SingleOrDefault gives null when no tile matches and throws when
        /// two tiles share a cell; inside Compile, that exception makes it return false.
        /// </summary>
        private Tile GetTile(int col, int row)
        {
            return CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().Where(x => x.Col == col && x.Row == row).SingleOrDefault();
        }

        /// <summary>
        /// Modules are addressed in absolute module coordinates. With ModuleCols 4, tile column 2
        /// and colInTile 1, the module column is 2*4+1 = 9. A null tile yields null.
        /// </summary>
        private Module GetModule(Tile tile, int colInTile, int rowInTile)
        {
            if (tile == null)
            {
                return null;
            }
            return CanvasVm.DrawItems.Where(x => x is Module).Cast<Module>().Where(x => x.Col == tile.Col * m_screen.ModuleCols + colInTile &&
            x.Row == tile.Row * m_screen.ModuleRows + rowInTile).SingleOrDefault();
        }

        /// <summary>
        /// Maps the tile's Wire text to a numeric wiring code. A null tile or any other text gives
        /// 2; for example, "13" gives 13 and "5" gives 2.
        /// </summary>
        private static int GetTileWire(Tile tile)
        {
            if (tile == null)
            {
                return 2;
            }
            switch (tile.Wire)
            {
                case "0":
                    return 0;

                case "1":
                    return 1;

                case "2":
                    return 2;

                case "3":
                    return 3;

                case "13":
                    return 13;

                default:
                    return 2;
            }
        }

        /// <summary>
        /// Maps the corner text to 0–3. A null tile or unknown text gives 0, the same as "Left
        /// Top".
        /// </summary>
        private static int GetTileAlign(Tile tile)
        {
            if (tile == null)
            {
                return 0;
            }
            switch (tile.Align)
            {
                case "Left Top":
                    return 0;

                case "Right Top":
                    return 1;

                case "Left Bottom":
                    return 2;

                case "Right Bottom":
                    return 3;


                default:
                    return 0;
            }
        }

        /// <summary>
        /// Collects the cut modules across the whole tile grid. A column counts as deleted only
        /// when its cut modules equal the screen's total module rows (ModuleRows*Rows); with Rows 2
        /// and ModuleRows 4, that means 8. Rows are checked the same way against ModuleCols*Cols.
        /// </summary>
        private void GetDelColRow(out List<int> delCols, out List<int> delRows)
        {
            List<Tile> tiles = new List<Tile>();
            List<Module> modules = new List<Module>();
            for (int row = 0; row < m_screen.Rows; row++)
            {
                for (int col = 0; col < m_screen.Cols; col++)
                {

                    Tile tile = GetTile(col, row);
                    // Missing tiles are added as null; GetModule returns null for them, so they
                    // add no cut modules.
                    tiles.Add(tile);
                }
            }

            foreach (var tile in tiles)
            {
                for (int row = 0; row < m_screen.ModuleRows; row++)
                {
                    for (int col = 0; col < m_screen.ModuleCols; col++)
                    {
                        Module modul = GetModule(tile, col, row);
                        if (modul != null && modul.IsCut)
                        {
                            modules.Add(modul);
                        }

                    }
                }
            }
            delCols = modules.GroupBy(x => x.Col).Where(x => x.Count() == m_screen.ModuleRows * m_screen.Rows).Select(x => x.Key).ToList();
            delRows = modules.GroupBy(x => x.Row).Where(x => x.Count() == m_screen.ModuleCols * m_screen.Cols).Select(x => x.Key).ToList();
        }

        /// <summary>
        /// Rewrites port numbers that index the global port map (1-based) into numbers relative to
        /// the LDU owning that index, using GetLDUBeginIdx. For example, global PortNo 6 gives pIdx
        /// 5; if that LDU begins at index 4, the new PortNo is 5−4+1 = 2. Each LDU's LduMac becomes
        /// the IpAddress of its first port's network. The input must still hold global numbers,
        /// because a second pass would read local numbers as global indices.
        /// </summary>
        public void UpdatePort(MagerProDviSetting DVISetting, CzScreenLayoutConfig config)
        {
            List<LduNetwork> LduNetworks = DVISetting.GetPortIpMap();
            foreach (var ldu in config.ScreenLdus)
            {
                bool bLdu = false;
                foreach (var port in ldu.LduPorts)
                {
                    int pIdx = port.PortNo - 1;
                    // Indexing is not guarded, so a PortNo outside the map throws out of this
                    // method.
                    LduNetwork ldu_Network = LduNetworks[pIdx];
                    if (!bLdu)
                    {
                        ldu.LduMac = ldu_Network.IpAddress;
                        bLdu = true;
                    }
                    port.PortNo = pIdx - MagerProDviSetting.GetLDUBeginIdx(LduNetworks, ldu_Network) + 1;
                    // On a master LDU, a port that is itself a backup loses its backup link. Other
                    // ports with a backup get a relative backup number, plus the backup network's
                    // IpAddress when that network differs. On a backup LDU, every port is marked
                    // as a backup with no link.
                    if (ldu.LduSetting.IsBackup == 0)
                    {
                        if (port.BackupInfo.IsBackup == 1)
                        {
                            port.BackupInfo.PortNo = 0;
                            port.BackupInfo.BackupMac = string.Empty;
                        }
                        else if (port.BackupInfo.PortNo != 0)
                        {
                            int bpIdx = port.BackupInfo.PortNo - 1;
                            LduNetwork bp_Ldu_Network = LduNetworks[bpIdx];
                            if (bp_Ldu_Network == ldu_Network)
                            {
                                port.BackupInfo.PortNo = bpIdx - MagerProDviSetting.GetLDUBeginIdx(LduNetworks, ldu_Network) + 1;
                                port.BackupInfo.BackupMac = string.Empty;
                            }
                            else
                            {
                                port.BackupInfo.PortNo = bpIdx - MagerProDviSetting.GetLDUBeginIdx(LduNetworks, bp_Ldu_Network) + 1;
                                port.BackupInfo.BackupMac = bp_Ldu_Network.IpAddress;
                            }
                        }
                    }
                    else
                    {
                        port.BackupInfo.IsBackup = 1;
                        port.BackupInfo.PortNo = 0;
                        port.BackupInfo.BackupMac = string.Empty;
                    }

                }
            }
        }

        /// <summary>
        /// Always returns a non-null config. It returns false, with the config possibly half
        /// filled, when there is no screen, a port index falls outside the map, or any exception
        /// occurs.
        /// </summary>
        public bool Compile(out CzScreenLayoutConfig config)
        {
            List<LduNetwork> LduNetworks = DVISetting.GetPortIpMap();
            config = new CzScreenLayoutConfig();
            try
            {
                if (m_screen == null)
                {
                    return false;
                }
                // Fully cut columns and rows are left out of the tile list, and so out of
                // totalWidth and totalHeight.
                GetDelColRow(out List<int> delCols, out List<int> delRows);
                m_screen.GetTileList(delCols, delRows, out double totalWidth, out double totalHeight, out List<NewScreenModel.TileInfo> tileInfos);
                config.Fps = 60;
                // The int cast applies to totalWidth alone, before the division by Scale.
                config.DviRect.Width = (int)totalWidth / m_screen.Scale;
                config.DviRect.Height = (int)totalHeight / m_screen.Scale;
                config.Screen.ScreenWidth = (int)totalWidth / m_screen.Scale;
                config.Screen.ScreenHeight = (int)totalHeight / m_screen.Scale;
                config.ScreenType = m_screen.Type;
                List<Module> delModules = new List<Module>();
                Dictionary<LduNetwork, CzLduInfo> lduKV = new Dictionary<LduNetwork, CzLduInfo>();
                foreach (var portInfo in m_screen.GetPortList(tileInfos))
                {
                    // A negative BackupPortNo passes this check and means there is no backup (see
                    // below).
                    if (portInfo.PortNo >= LduNetworks.Count || portInfo.BackupPortNo >= LduNetworks.Count)
                    {
                        return false;
                    }

                    CzPortLineInfo portLine = new CzPortLineInfo()
                    {
                        PortNo = portInfo.PortNo + 1,
                        PortWidth = portInfo.Width / m_screen.Scale,
                        PortHeight = portInfo.Height / m_screen.Scale,
                        PortX = portInfo.Left / m_screen.Scale,
                        PortY = portInfo.Top / m_screen.Scale,
                        Rotation = 0,
                        BackupInfo = new CzPortBackup()
                    };
                    //取所有模块
                    portLine.ComponentList = new List<CzComponentInfo>();
                    // Components are numbered from 1 within each port and zero-padded to two
                    // digits for Coodinate, so 3 becomes "03".
                    int cmpIdx = 1;
                    for (int i = 0; i < portInfo.Tiles.Count; i++)
                    {
                        NewScreenModel.TileInfo tileInfo = portInfo.Tiles[i];
                        CzComponentInfo cmpInfo = new CzComponentInfo()
                        {
                            CmpType = EnumConvertHelper.GetDescription(EMagerComponentType.HT_MagerPro),
                            CmpAddr = i + 1,
                            PosX = (tileInfo.Left - portInfo.Left) / m_screen.Scale,
                            PosY = (tileInfo.Top - portInfo.Top) / m_screen.Scale,
                            HubWidth = tileInfo.Width / m_screen.Scale,
                            HubHeight = tileInfo.Height / m_screen.Scale,
                            Coodinate = cmpIdx.ToString().PadLeft(2, '0') ?? "",
                            PortHubHeight = m_screen.ModuleHeight / m_screen.Scale,
                            PortHubWidth = m_screen.ModuleWidth / m_screen.Scale,
                            PortHubXCount = 1,
                            PortHubYCount = 1,
                            ModDirection = 2,
                            ModuleXCount = 0,
                            ModuleYCount = 0,
                            ModuleWidth = m_screen.ModuleWidth / m_screen.Scale,
                            ModuleHeight = m_screen.ModuleHeight / m_screen.Scale,
                        };
                        // For type 3 screens with hub cells, the largest Width and Height across
                        // the cells are used as hub counts, and the hub size is scaled from the
                        // module size.
                        if (m_screen.Type == 3 && m_screen.HubCellInfoList.Count > 0)
                        {
                            int maxHubSize = m_screen.HubCellInfoList.Max(x => x.Width);
                            int maxOutUsed = m_screen.HubCellInfoList.Max(x => x.Height);
                            cmpInfo.PortHubHeight = m_screen.ModuleHeight / m_screen.Scale * maxOutUsed;
                            cmpInfo.PortHubWidth = m_screen.ModuleWidth / m_screen.Scale * maxHubSize;
                            cmpInfo.PortHubXCount = maxHubSize;
                            cmpInfo.PortHubYCount = maxOutUsed;
                        }
                        cmpInfo.ModuleList = new List<CzModuleConfigInfo>();
                        int moduleId = 1;
                        // modXCount counts used modules from 1 and becomes ModuleId for non-type-3
                        // screens, in row-major order. modYCount ends as the furthest used column
                        // plus 1, and minModRow as the furthest used row plus 1.
                        int modXCount = 1;
                        int modYCount = 0;
                        int minModRow = 0;
                        int minModCol = m_screen.ModuleCols;
                        var tile = GetTile(tileInfo.Col, tileInfo.Row);
                        var beginCol = tile.BeginCol;
                        var beginRow = tile.BeginRow;
                        //取块的模块个数
                        for (int row = 0; row < m_screen.ModuleRows; row++)
                        {
                            for (int col = 0; col < m_screen.ModuleCols; col++)
                            {
                                Module modul = GetModule(tile, col, row);
                                CzModuleConfigInfo cmp = new CzModuleConfigInfo();
                                cmp.ModuleHeight = m_screen.ModuleHeight / m_screen.Scale;
                                cmp.ModuleWidth = m_screen.ModuleWidth / m_screen.Scale;
                                // Positions are measured from the tile's BeginCol and BeginRow.
                                // With ModuleWidth 160, Scale 1, col 3 and beginCol 1, PosX is
                                // 320.
                                cmp.PosX = m_screen.ModuleWidth / m_screen.Scale * (col - beginCol);
                                cmp.PosY = m_screen.ModuleHeight / m_screen.Scale * (row - beginRow);
                                if (m_screen.Type != 3)
                                    cmp.ModuleId = modXCount;
                                else
                                {
                                    cmp.ModuleId = modul?.Address ?? 0;
                                }
                                // The default label is component-module, for example "03-01". Used
                                // modules replace it with modul.Num.
                                cmp.Coodinate = cmpIdx.ToString().PadLeft(2, '0') + "-" + moduleId.ToString().PadLeft(2, '0');
                                // Cut or missing modules go into delModules instead of ModuleList.
                                if (modul != null && !modul.IsCut)
                                {
                                    cmp.InUsed = 1;
                                    if (m_screen.Type == 3)
                                        cmp.PortHubId = modul.HubPort + 1;
                                    else
                                    {
                                        // A row-major hub id starting at 1; with ModuleCols 4, row
                                        // 1 and col 2, it is 7.
                                        cmp.PortHubId = row * m_screen.ModuleCols + col + 1;
                                    }
                                    cmp.Coodinate = modul.Num;
                                    cmpInfo.ModuleList.Add(cmp);
                                    modXCount++;
                                    modYCount = Math.Max(modYCount, col + 1);
                                    minModRow = Math.Max(minModRow, row + 1);
                                    minModCol = Math.Min(minModCol, col);
                                }
                                else
                                {
                                    delModules.Add(modul);
                                }

                            }
                        }
                        //处理接线方式和对齐方式
                        cmpInfo.ModDirection = GetTileWire(tile);
                        cmpInfo.ModuleAlign = GetTileAlign(tile);
                        // With used columns 0–3 and beginCol 0, ModuleXCount is 4; ModuleYCount is
                        // found from the rows the same way.
                        cmpInfo.ModuleXCount = modYCount - beginCol;
                        cmpInfo.ModuleYCount = minModRow - beginRow;
                        portLine.ComponentList.Add(cmpInfo);
                        cmpIdx++;
                    }
                    //处理排序
                    foreach (var c in portLine.ComponentList)
                    {
                        // Modules are ordered by hub id, then by module id.
                        c.ModuleList = c.ModuleList.OrderBy(x => x.PortHubId).ThenBy(x => x.ModuleId).ToList();
                    }
                    //计算高度
                    if (portInfo.Tiles.Count > 0)
                    {
                        int maxT = portInfo.Tiles.Max(x => x.Top + x.Height);
                        int minT = portInfo.Tiles.Min(x => x.Top);
                        if (maxT > minT)
                        {
                            portLine.TileHeight = (maxT - minT) / m_screen.Scale;
                        }
                    }
                    // Ports on the same LduNetwork share one CzLduInfo. The first port seen
                    // creates it, so config.ScreenLdus follows the order in which each network
                    // first appears.
                    var lduNetWork = LduNetworks[portInfo.PortNo];
                    if (!lduKV.ContainsKey(lduNetWork))
                    {
                        CzLduInfo czLduInfo = new CzLduInfo();
                        czLduInfo.LduWidth = (int)totalWidth / m_screen.Scale;
                        czLduInfo.LduHeight = (int)totalHeight / m_screen.Scale;
                        czLduInfo.LduMac = string.Empty;
                        czLduInfo.LduSetting = new CzLduSetting
                        {
                            IsMaster = 1,
                            IsBackup = 0
                        };
                        czLduInfo.LduPorts = new List<CzPortLineInfo>();
                        lduKV[lduNetWork] = czLduInfo;
                        config.ScreenLdus.Add(czLduInfo);
                    }
                    CzLduInfo ldu = lduKV[lduNetWork];
                    // The primary line records the 1-based backup port. A clone, marked IsBackup 1
                    // and numbered with the backup port, goes to the backup network's LDU, which
                    // is then flagged IsMaster 0 and IsBackup 1. When both ports are on the same
                    // network, both lines go into the same LDU.
                    if (portInfo.BackupPortNo >= 0)
                    {
                        var bkLduNetWork = LduNetworks[portInfo.BackupPortNo];
                        if (!lduKV.ContainsKey(bkLduNetWork))
                        {
                            CzLduInfo czLduInfo = new CzLduInfo();
                            czLduInfo.LduWidth = (int)totalWidth / m_screen.Scale;
                            czLduInfo.LduHeight = (int)totalHeight / m_screen.Scale;
                            czLduInfo.LduMac = string.Empty;
                            czLduInfo.LduSetting = new CzLduSetting
                            {
                                IsMaster = 1,
                                IsBackup = 0
                            };
                            czLduInfo.LduPorts = new List<CzPortLineInfo>();
                            lduKV[bkLduNetWork] = czLduInfo;
                            config.ScreenLdus.Add(czLduInfo);
                        }
                        CzLduInfo bk_ldu = lduKV[bkLduNetWork];
                        portLine.BackupInfo.IsBackup = 0;
                        portLine.BackupInfo.PortNo = portInfo.BackupPortNo + 1;
                        var portLine_BK =  portLine.Clone() as CzPortLineInfo;
                        portLine_BK.PortNo = portInfo.BackupPortNo + 1;
                        portLine_BK.BackupInfo.IsBackup = 1;
                        portLine_BK.BackupInfo.PortNo = 0;
                        portLine_BK.BackupInfo.BackupMac = string.Empty;
                        ldu.LduPorts.Add(portLine);
                        if (lduNetWork != bkLduNetWork)
                        {
                            bk_ldu.LduSetting.IsMaster = 0;
                            bk_ldu.LduSetting.IsBackup = 1;
                            bk_ldu.LduPorts.Add(portLine_BK);
                        }
                        else
                        {
                            ldu.LduPorts.Add(portLine_BK);
                        }
                    }
                    else
                    {
                        portLine.BackupInfo.IsBackup = 0;
                        portLine.BackupInfo.PortNo = 0;
                        ldu.LduPorts.Add(portLine);

                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Port count of one LDU, copied from a DVI setting's LDU network.
        /// </summary>
        private class LDUInfo
        {
            public int PortCount { get; set; }
        }

        /// <summary>
        /// Absolute position and size of one DVI as placed by AddDVI, plus its LDUs in setting
        /// order.
        /// </summary>
        private class DVIInfo
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public List<LDUInfo> LDUList { get; set; } = new List<LDUInfo>();
        }
    }
}
