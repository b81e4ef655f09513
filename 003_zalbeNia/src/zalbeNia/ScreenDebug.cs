/*
 * Edits a copy of a screen layout through ScreenEditorLib. Both constructors serialize the tiles
 * and screen model as ScreenMetaData JSON and deserialize them back, then load the copies into a
 * new CanvasVm, so later edits change the copies rather than the caller's objects. Each edit
 * method builds a new lib over the shared canvas, screen, tile groups, grouped tiles and machine
 * info, runs one operation, and returns InterLock's result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static zalbeNia.ScreenEditorVm;

namespace zalbeNia
{
    public class ScreenDebug
    {
        private CanvasVm CanvasVm;
        /// <summary>
        /// This is null when the given screen is not a NewScreenModel.
        /// </summary>
        private NewScreenModel m_screen;
        private IScreenEditorLib CreateScreenEditorLib()
        {
            return new ScreenEditorLib(CanvasVm, this.m_screen, m_tileGroups, m_machineInfo);
        }
        private ScreenEditorVm.MachineInfo m_machineInfo = new ScreenEditorVm.MachineInfo();
        private TileGroups m_tileGroups = new TileGroups();
        private List<Tile> m_groupedTiles = new List<Tile>();
        public ScreenDebug(CanvasVm CanvasVm, IScreen screen, ScreenEditorVm.MachineInfo m_mashineInfo)
        {
            this.CanvasVm = CanvasVm;
            m_screen = screen as NewScreenModel;
            // The caller's machine info object is kept, not copied, so changes through the lib are
            // visible to the caller.
            m_machineInfo = m_mashineInfo;
            // The tiles are read from the caller's canvas before that canvas is replaced below.
            var tiles = CreateScreenEditorLib().GetItems<Tile>();
            ScreenEditorVm.ScreenMetaData metaData = new ScreenEditorVm.ScreenMetaData() { Tiles = tiles, NewScreenModel = m_screen };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(metaData, Formatting.Indented);
            var refMetaData = Newtonsoft.Json.JsonConvert.DeserializeObject<ScreenEditorVm.ScreenMetaData>(json);
            this.CanvasVm = new CanvasVm();

            m_screen = refMetaData.NewScreenModel;
            tiles = refMetaData.Tiles;
            m_tileGroups = new TileGroups();
            // The round-tripped tiles are loaded into the new canvas, together with the grouped
            // tile list kept for later edits.
            CreateScreenEditorLib().LoadData(tiles, m_groupedTiles);
        }

        public ScreenDebug(List<Tile> tiles, IScreen screen)
        {
            m_screen = screen as NewScreenModel;
            ScreenEditorVm.ScreenMetaData metaData = new ScreenEditorVm.ScreenMetaData();
            metaData.Tiles = tiles;
            metaData.NewScreenModel = this.m_screen;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(metaData, Formatting.Indented);
            this.CanvasVm = new CanvasVm();
            ScreenEditorVm.ScreenMetaData refMetaData = Newtonsoft.Json.JsonConvert.DeserializeObject<ScreenEditorVm.ScreenMetaData>(json);
            m_screen = refMetaData.NewScreenModel;
            tiles = refMetaData.Tiles;
            // Unlike the other constructor, this one keeps a fresh machine info and the initial
            // tile groups.
            CreateScreenEditorLib().LoadData(tiles, m_groupedTiles);
        }

        public bool InterLock()
        {
            foreach (var group in m_tileGroups.GetItems())
            {

            }
            return true;
        }

        public bool DelCol(List<Tuple<int, int>> delInfos, List<string> typeList)
        {
            CreateScreenEditorLib().DelCol(delInfos, typeList);
            return InterLock();
        }

        internal bool DelRow(List<Tuple<int, int>> delInfos, List<string> typeList)
        {
            CreateScreenEditorLib().DelRow(delInfos, typeList);
            return InterLock();
        }

        internal bool Alignment(List<Tile> selectedTiles, string type)
        {
            CreateScreenEditorLib().Alignment(selectedTiles, type);
            return InterLock();
        }

        internal bool Group(string mode, List<Tile> selectedTiles, int port)
        {
            // m_groupedTiles is passed by reference, so grouping state carries across calls on
            // this instance.
            CreateScreenEditorLib().Group(mode, selectedTiles, m_groupedTiles, port);
            return InterLock();
        }

        internal bool TileType(List<Tile> selectedTiles, string v)
        {
            CreateScreenEditorLib().TileType(selectedTiles, v);
            return InterLock();
        }

        internal bool WiringSequence(List<Tile> selectedTiles, string obj)
        {
            CreateScreenEditorLib().WiringSequence(selectedTiles, obj);
            return InterLock();
        }

        internal bool GroupBp(LDUPortLink port, int portIdx)
        {
            CreateScreenEditorLib().GroupBp(port, portIdx, true);
            return InterLock();
        }

        internal bool DeletePort(LDUPortLink port)
        {
            CreateScreenEditorLib().DeletePort(port, m_groupedTiles);
            return InterLock();
        }
    }
}
