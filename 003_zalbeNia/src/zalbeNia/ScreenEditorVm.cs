/*
 * Drives a WPF screen editor. It draws a grid of tiles and modules on a shared CanvasVm, then
 * draws a column of DVI and LDU port blocks to the right of it, built from DVISetting. Most
 * editing commands run in two steps. First a ScreenDebug call runs on the current selection, and
 * only if it returns true is the same operation repeated on a freshly built ScreenEditorLib. Both
 * are constructed over the same m_screen, CanvasVm and MachineInfo, so m_screen must first be set
 * by NewScreen2 or a successful load. Screens and settings are kept as JSON under the NewStruct
 * folder, and Send compiles the layout and posts it over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using System.IO;
using System.Windows.Media;
using Panuon.WPF.UI;
using MessageBox = System.Windows.MessageBox;
using zalbeNia.NewStruct;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Windows.Media.Media3D;

namespace zalbeNia
{
    public class ScreenEditorVm: ViewModelBase
    {
        /// <summary>
        /// Identifies the screen being edited. Name comes from Id, so Id 3 gives "Screen 3", and
        /// that name is used for the compiled layout file written by SaveConfig(config).
        /// </summary>
        public class Screen
        {
            public int Id { get; set; }
            public string Name => $"Screen {Id}";
            public ScreenMetaData Data { get; set; }

        }
        #region 属性
        /// <summary>
        /// Current screen model. It is null until NewScreen2 or a successful load sets it, and
        /// Clear sets it back to null; GetSelectedTiles, DeleteCol, DeleteRow and the layout
        /// builders all read its sizes.
        /// </summary>
        private IScreen m_screen;
        public Screen ScreenObj { get; set; } = new Screen();
        /// <summary>
        /// Layout source for the DVI column in AddDVI; it is also handed to ScreenCompiler and to
        /// the HTTP send.
        /// </summary>
        public jalnoRo.ScreenModel.Models.JsonConfigs.MagerProDviSetting DVISetting { get; set; } = jalnoRo.ScreenModel.Models.JsonConfigs.MagerProDviSetting.CreateDefault();
        /// <summary>
        /// Persisted editor settings (Scale, Rows, Cols). The constructor replaces this instance
        /// with NewStructHelper.LoadConfig, and it is written back on every accepted Rows or Cols
        /// change and in SaveConfig().
        /// </summary>
        private NewStructHelper.Config m_config = new NewStructHelper.Config();
        /// <summary>
        /// In this class both history stacks are only ever cleared, whenever a screen is created,
        /// loaded or cleared.
        /// </summary>
        Stack<EditAction> EditHistory = new Stack<EditAction>();
        Stack<EditAction> UndoHistory = new Stack<EditAction>();
        class EditAction
        {
            public List<int> IdxList { get; set; }
            public bool IsRow { get; set; } = true;
        }
        public event Action OnSend;
        /// <summary>
        /// Copies the canvas zoom into m_config before persisting, so the next constructor restores
        /// it into CanvasVm.Scale.
        /// </summary>
        public void SaveConfig()
        {
            m_config.Scale = this.CanvasVm.Scale;
            NewStructHelper.SaveConfig(m_config);
        }
        public string? ScreenName
        {
            get
            {
                return ScreenObj.Name;
            }
        }
        private RelayCommand deleteColCommand;
        public ICommand DeleteColCommand
        {
            get
            {
                return deleteColCommand ?? (deleteColCommand = new RelayCommand(DeleteCol));
            }
        }
        /// <summary>
        /// Deletes whole module columns. Each selected module becomes a pair of tile column (module
        /// Col integer-divided by ModuleCols) and ColInTile; with ModuleCols 2, a module at Col 5
        /// maps to tile column 2. Distinct merges modules that share both values. m_typeList passes
        /// the current tile-size headers. A null selection returns early, but an empty one still
        /// reaches both calls with an empty list.
        /// </summary>
        void DeleteCol()
        {
            // The type filter drops tiles and port links from a mixed selection, so only modules
            // count.
            var selectedItems = this.CanvasVm.SelectedItems?.Where(x => x is Module).Cast<Module>().ToList();
            if (selectedItems == null) return;

            var tileList = selectedItems.Select(x => Tuple.Create(x.Col / m_screen.ModuleCols, x.ColInTile)).Distinct().ToList();

            var ret = CreateScreenDebug().DelCol(tileList, m_typeList);
            if (ret)
            {
                ret = CreateScreenEditorLib().DelCol(tileList, m_typeList);
            }
        }

        private RelayCommand deleteRowCommand;
        public ICommand DeleteRowCommand
        {
            get
            {
                return deleteRowCommand ?? (deleteRowCommand = new RelayCommand(DeleteRow));
            }
        }
        /// <summary>
        /// Row counterpart of DeleteCol: the tile row is module Row integer-divided by ModuleRows,
        /// paired with RowInTile, and duplicates are removed.
        /// </summary>
        void DeleteRow()
        {
            var selectedItems = this.CanvasVm.SelectedItems?.Where(x => x is Module).Cast<Module>().ToList();
            if (selectedItems == null) return;

            var tileList = selectedItems.Select(x => Tuple.Create(x.Row / m_screen.ModuleRows, x.RowInTile)).Distinct().ToList();

            var ret = CreateScreenDebug().DelRow(tileList, m_typeList);
            if (ret)
            {
                ret = CreateScreenEditorLib().DelRow(tileList, m_typeList);
            }
        }

        private RelayCommand<string> alignmentCommand;
        public ICommand AlignmentCommand
        {
            get
            {
                return alignmentCommand ?? (alignmentCommand = new RelayCommand<string>(Alignment));
            }
        }

        /// <summary>
        /// Applies the alignment named by type to every tile covered by the selected modules; the
        /// string reaches both calls unchanged.
        /// </summary>
        void Alignment(string type)
        {
            var tiles = GetSelectedTiles();
            if (tiles == null || tiles.Count == 0)
                return;

            var ret = CreateScreenDebug().Alignment(tiles, type);
            if (ret)
            {
                ret = CreateScreenEditorLib().Alignment(tiles, type);
            }
        }

        private RelayCommand<string> wiringSequenceCommand;
        public ICommand WiringSequenceCommand
        {
            get
            {
                return wiringSequenceCommand ?? (wiringSequenceCommand = new RelayCommand<string>(WiringSequence));
            }
        }

        /// <summary>
        /// Same gate-then-apply pattern as Alignment, passing the wiring order string through to
        /// both calls.
        /// </summary>
        private void WiringSequence(string obj)
        {
            var tiles = GetSelectedTiles();
            if (tiles == null || tiles.Count == 0)
                return;

            var ret = CreateScreenDebug().WiringSequence(tiles, obj);
            if (ret)
            {
                ret = CreateScreenEditorLib().WiringSequence(tiles, obj);
            }
        }

        /// <summary>
        /// A new lib is built on every call, over the view model's own CanvasVm, screen, tile
        /// groups and machine info, so every command works on those same objects.
        /// </summary>
        IScreenEditorLib CreateScreenEditorLib()
        {
            return new ScreenEditorLib(this.CanvasVm, m_screen, m_tileGroups, m_machineInfo);
        }

        ScreenDebug CreateScreenDebug()
        {
            return new ScreenDebug(this.CanvasVm, m_screen, m_machineInfo);
        }

        private RelayCommand<object> tileTypeCommand;
        public ICommand TileTypeCommand
        {
            get
            {
                return tileTypeCommand ?? (tileTypeCommand = new RelayCommand<object>(TileType));
            }
        }

        /// <summary>
        /// obj is the ItemVm that CreateTileTypeMenuItems stores as each menu item's
        /// CommandParameter. The size is passed as "ColsxRows", so Cols 2 and Rows 3 give "2x3",
        /// the same format as the menu headers held in m_typeList.
        /// </summary>
        private void TileType(object obj)
        {
            if (obj is not ItemVm item) return;

            var tiles = GetSelectedTiles();
            if (tiles == null || tiles.Count == 0)
                return;

            var ret = CreateScreenDebug().TileType(tiles, $"{item.Cols}x{item.Rows}");
            if (ret)
            {
                ret = CreateScreenEditorLib().TileType(tiles, $"{item.Cols}x{item.Rows}");
            }
        }

        private ICommand deleteLinkCommand;
        public ICommand DeleteLinkCommand
        {
            get
            {
                return deleteLinkCommand ?? (deleteLinkCommand = new RelayCommand(DeleteLink));
            }
        }

        /// <summary>
        /// Acts only when the single SelectedItem is an LDUPortLink; any other selection is
        /// ignored. The lib call also receives m_groupedTiles.
        /// </summary>
        private void DeleteLink()
        {
            if (this.CanvasVm.SelectedItem == null) return;

            var port = this.CanvasVm.SelectedItem as LDUPortLink;

            if (port != null)
            {
                var ret = CreateScreenDebug().DeletePort(port);
                if (ret)
                {
                    ret = CreateScreenEditorLib().DeletePort(port, m_groupedTiles);
                }
            }
        }

        private ICommand backupLinkCommand;
        public ICommand BackupLinkCommand
        {
            get
            {
                return backupLinkCommand ?? (backupLinkCommand = new RelayCommand(BackupLink));
            }
        }

        /// <summary>
        /// Gives the selected link's group a backup port. It tries the free port indexes (not used
        /// as any group's main or backup port) in ascending order and stops at the first one
        /// ScreenDebug accepts. With ports {0,1,3} in use and PortCount 5, it tries 2 first and
        /// then 4.
        /// </summary>
        private void BackupLink()
        {
            if (this.CanvasVm.SelectedItem == null) return;

            var port = this.CanvasVm.SelectedItem as LDUPortLink;

            if (port != null)
            {
                var ports = GetGroupedPort(m_tileGroups.GetItems());
                var portCount = m_machineInfo.PortCount;
                for (int i = 0; i < portCount; i++)
                {
                    if (!ports.Contains(i))
                    {
                        var ret = CreateScreenDebug().GroupBp(port, i);
                        if(ret)
                        {
                            ret = CreateScreenEditorLib().GroupBp(port, i, true);
                            return;
                        }
                    }
                }
            }
        }

        private RelayCommand<string> dirCommand;
        public ICommand DirCommand
        {
            get
            {
                return dirCommand ?? (dirCommand = new RelayCommand<string>(Dir));
            }
        }

        /// <summary>
        /// Regroups the selected tiles onto a new port using the wiring mode string. Tiles are only
        /// selectable in wire mode (see WireMode).
        /// </summary>
        private void Dir(string mode)
        {
            if (this.CanvasVm.SelectedItems == null || this.CanvasVm.SelectedItems.Count == 0)
                return;

            var tiles = this.CanvasVm.SelectedItems?.Where(x => x is Tile).Cast<Tile>().ToList();
            if (tiles == null) return;

            var rows = tiles.Select(x => x.Row).Distinct().ToList();
            var cols = tiles.Select(x => x.Col).Distinct().ToList();
            // Expands the selection to the full rectangle of its rows and columns. Selecting tiles
            // at (0,0) and (1,2) gives rows {0,1} and columns {0,2}, so (0,2) and (1,0) are
            // included too.
            tiles = this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().Where(x => rows.Contains(x.Row) && cols.Contains(x.Col)).ToList();
            
            // GetItems returns a copy, so the removals below only change this local list. They
            // make the ports of any group that contains these tiles count as free for the new
            // group.
            var groups = m_tileGroups.GetItems();
            foreach (var tile in tiles)
            {
                foreach (var group in groups.Where(x => x.Tiles.Contains(tile)).ToList())
                {
                    groups.Remove(group);
                }
            }

            var ports = GetGroupedPort(groups);
            int portCount = m_machineInfo.PortCount;
            // Uses the lowest free port index that ScreenDebug accepts. If none is accepted,
            // nothing changes.
            for (int i = 0; i < portCount; i++)
            {
                if(!ports.Contains(i))
                {
                    var ret = CreateScreenDebug().Group(mode, tiles, i);
                    if(ret)
                    {
                        ret = CreateScreenEditorLib().Group(mode, tiles, m_groupedTiles, i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Collects every port index in use, both main and backup, across the given groups. A
        /// backup index below zero means the group has no backup, and the HashSet merges
        /// duplicates.
        /// </summary>
        List<int> GetGroupedPort(List<TileGroupVm> groups)
        {
            HashSet<int> ports = new HashSet<int>();
            foreach (var group in groups)
            {
                ports.Add(group.TileGroup.PortIdx);

                if (group.TileGroup.BackupPortIdx >= 0)
                {
                    ports.Add(group.TileGroup.BackupPortIdx);
                }
            }
            return ports.ToList();
        }

        private RelayCommand clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                return clearCommand ?? (clearCommand = new RelayCommand(Clear));
            }
        }

        /// <summary>
        /// m_tileGroups.Clear builds its lib before m_screen is set to null, so UpdateGroupData
        /// still sees the current screen.
        /// </summary>
        private void Clear()
        {
            CanvasVm.DrawItems.Clear();
            m_tileGroups.Clear(CreateScreenEditorLib());
            m_groupedTiles.Clear();

            m_screen = null;
            EditHistory.Clear();
            UndoHistory.Clear();
        }

        private RelayCommand sendCommand;
        public ICommand SendCommand
        {
            get
            {
                return sendCommand ?? (sendCommand = new RelayCommand(Send));
            }
        }

        /// <summary>
        /// Compiles the canvas into a layout config and warns without sending if compilation fails.
        /// The config is written to NewStruct/&lt;ScreenName&gt;.json, and it is only sent when
        /// that write succeeds.
        /// </summary>
        private void Send()
        {
            if(!new ScreenCompiler(this.CanvasVm, m_screen, DVISetting).Compile(out var config))
            {
                MsgBoxHelper.WarningBox(WindowX, "Screen Data Error!");
                return;
            }

            if (SaveConfig(config))
            {
                Send(config);
            }

            SaveConfig(config);
        }

        private RelayCommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new RelayCommand(Save));
            }
        }

        private void Save()
        {
            SaveScreenToJsonFile();
        }

        private RelayCommand loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                return loadCommand ?? (loadCommand = new RelayCommand(Load));
            }
        }

        public void Load()
        {
            LoadScreenFormJsonFile();
        }

        private RelayCommand loadTileListFileCommand;
        public ICommand LoadTileListFileCommand
        {
            get
            {
                return loadTileListFileCommand ?? (loadTileListFileCommand = new RelayCommand(LoadTileListFile));
            }
        }

        private RelayCommand setMainMACCommand;

        /// <summary>
        /// Replaces the tile catalogue with a user-chosen JSON list of ItemVm. Assigning CurGroup1
        /// cascades into Group2, CurGroup2 and Items. The chosen file is then copied over
        /// NewStruct/ItemsConfig.json so LoadItemsFromConfig uses it on the next start. The copy
        /// runs after the in-memory lists are replaced, so a failing copy shows the error box while
        /// the new items stay loaded.
        /// </summary>
        private void LoadTileListFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Json Files|*.json";
            openFileDialog.DefaultExt = "json";
            openFileDialog.Title = "Select Tile List File";
            openFileDialog.Multiselect = false;
            var result = openFileDialog.ShowDialog();
            try
            {
                if (result == true)
                {
                    string path = openFileDialog.FileName;

                    var items = JsonConvert.DeserializeObject<List<ItemVm>>(File.ReadAllText(path));
                    Items.Clear();
                    OnPropertyChanged(nameof(Items));
                    m_allItems.Clear();
                    m_allItems.AddRange(items);
                    Group1 = m_allItems.GroupBy(x => x.Type).Select(x => x.Key).ToList();
                    OnPropertyChanged(nameof(Group1));
                    CurGroup1 = Group1.FirstOrDefault();
                    File.Copy(path, "NewStruct/ItemsConfig.json", true);
                    MessageBox.Show("Load Tile List File Success!");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Load Tile List File Error!");
            }
        }

        /// <summary>
        /// rst is assigned inside the callback that PendingBox runs; the HTTP task is awaited on
        /// the window's dispatcher. After PendingBox returns, ErrorCode 0 counts as success and any
        /// other code shows ErrorMsg.
        /// </summary>
        private void Send(CzScreenLayoutConfig config)
        {
            var rst = new MainHttpMethod.ReqResult();
            // 等待窗体出来后再执行任务
            MsgBoxHelper.PendingBox(WindowX, () =>
            {
                ((DispatcherObject)WindowX).Dispatcher.Invoke(() =>
                {
                    var task = Task.Run(async () => await MainHttpMethod.Instance.SendLayoutSetting(config, DVISetting));
                    task.Wait();
                    rst = task.Result;
                });
            });

            if (rst.ErrorCode == 0)
            {
                MsgBoxHelper.InfoBox(WindowX, EMessageCode.Code_4030_修改成功);
                return;
            }
            MsgBoxHelper.WarningBox(WindowX, rst.ErrorMsg);
        }

        /// <summary>
        /// Writes the compiled layout as indented JSON to NewStruct/&lt;ScreenName&gt;.json, for
        /// example "NewStruct/Screen 3.json". Any I/O or serialization exception shows a warning
        /// and returns false.
        /// </summary>
        bool SaveConfig(CzScreenLayoutConfig config)
        {
            try
            {
                File.WriteAllText($"NewStruct/{ScreenName}.json", JsonConvert.SerializeObject(config, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                MsgBoxHelper.WarningBox(WindowX, ResourceHelper.GetString("Key_保存错误"));
            }
            return false;
        }


        /// <summary>
        /// Port groups of the current screen. Change them only through TileGroups methods, so that
        /// lib.UpdateGroupData runs when asked.
        /// </summary>
        TileGroups m_tileGroups = new TileGroups();

        /// <summary>
        /// Passed by reference to the lib's Group, DeletePort and LoadData calls, and cleared
        /// together with m_tileGroups.
        /// </summary>
        List<Tile> m_groupedTiles = new List<Tile>();

        private bool m_wireMode;

        /// <summary>
        /// Switches what the user can pick. In wire mode tiles are selectable and modules are not.
        /// In edit mode tiles are not selectable, modules with IsCut are not, and all other modules
        /// are. The selection is cleared first so no item of the now-locked kind stays selected.
        /// Every set, even to the same value, raises PropertyChanged and reapplies these flags.
        /// </summary>
        public bool WireMode
        {
            get
            {
                return m_wireMode;
            }
            set
            {
                m_wireMode = value;
                OnPropertyChanged(nameof(WireMode));

                this.CanvasVm.SelectedItems.Clear();

                if (m_wireMode)
                {
                    this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().ToList().ForEach(x => x.IsSelectable = true);
                    this.CanvasVm.DrawItems.Where(x => x is Module).Cast<Module>().ToList().ForEach(x => x.IsSelectable = false);
                }
                else
                {
                    this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().ToList().ForEach(x => x.IsSelectable = false);
                    this.CanvasVm.DrawItems.Where(x => x is Module).Cast<Module>().Where(x => x.IsCut).ToList().ForEach(x => x.IsSelectable = false);
                    this.CanvasVm.DrawItems.Where(x => x is Module).Cast<Module>().Where(x => !x.IsCut).ToList().ForEach(x => x.IsSelectable = true);
                }
            }
        }

        /// <summary>
        /// Maps the selected modules to tile coordinates by integer division. With ModuleRows 3,
        /// module rows 4 and 7 become tile rows 1 and 2. It returns every tile in the cross product
        /// of those tile rows and columns, so a diagonal selection fills out to a rectangle. It
        /// returns null only when SelectedItems is null.
        /// </summary>
        List<Tile> GetSelectedTiles()
        {
            var selectedItems = this.CanvasVm.SelectedItems?.Where(x => x is Module).Cast<Module>().ToList();
            if (selectedItems == null)
                return null;

            var rows = selectedItems.Select(x => x.Row).Select(x => x / m_screen.ModuleRows).Distinct().ToList();
            var cols = selectedItems.Select(x => x.Col).Select(x => x / m_screen.ModuleCols).Distinct().ToList();


            var tiles = this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().Where(x => rows.Contains(x.Row) && cols.Contains(x.Col)).ToList();
            return tiles;
        }
        #endregion


        /// <summary>
        /// Shared drawing surface. DrawItems holds tiles, modules, DVIArea, DVI and LDU blocks and
        /// port links, and SelectedItems feeds every command.
        /// </summary>
        public CanvasVm CanvasVm { get; set; } = new CanvasVm();

        /// <summary>
        /// Full tile catalogue. Items is the subset matching CurGroup1 (Type) and CurGroup2 (Name).
        /// </summary>
        List<ItemVm> m_allItems = new List<ItemVm>();

        public List<ItemVm> Items { get; set; } = new List<ItemVm>();

        public List<string> Group1 { get; set; } = new List<string>();
        public List<string> Group2 { get; set; } = new List<string>();

        public ObservableCollection<MenuItem> TileTypeMenuItems { get; } = new ObservableCollection<MenuItem>();


        /// <summary>
        /// The catalogue must be loaded before Group1 is built, and setting CurGroup1 cascades into
        /// Group2 and Items. The saved config is loaded afterwards, so Rows and Cols are
        /// re-announced because they read from the replaced m_config.
        /// </summary>
        public ScreenEditorVm()
        {
            LoadItemsFromConfig();
            Group1 = m_allItems.GroupBy(x => x.Type).Select(x => x.Key).ToList();
            OnPropertyChanged(nameof(Group1));
            CurGroup1 = Group1.FirstOrDefault();

            m_config = NewStructHelper.LoadConfig();
            this.CanvasVm.Scale = m_config.Scale;
            OnPropertyChanged(nameof(Rows));
            OnPropertyChanged(nameof(Cols));
        }

        /// <summary>
        /// Zero and negative values are ignored. An accepted value is saved to disk immediately,
        /// and NewScreen2 copies it into the new screen model.
        /// </summary>
        public int Rows 
        {
            get
            {
                return m_config.Rows;
            }
            set
            {
                if (value > 0)
                {
                    m_config.Rows = value;
                    NewStructHelper.SaveConfig(m_config);
                    OnPropertyChanged(nameof(Rows));
                }
            }
        }

        public int Cols
        {
            get
            {
                return m_config.Cols;
            }
            set
            {
                if (value > 0)
                {
                    m_config.Cols = value;
                    NewStructHelper.SaveConfig(m_config);
                    OnPropertyChanged(nameof(Cols));
                }
            }
        }

        #region 初始化方法

        /// <summary>
        /// Builds one LDU block at (left, top) with PortCount square ports, each UnitSize*2 high,
        /// stacked downward. Idx is a port number that runs across all LDUs and DVIs through
        /// beginIdx, while Desp is the 1-based label within this LDU. With UnitSize 10, PortCount
        /// 4, top 0 and beginIdx 8: ports sit at 0, 20, 40 and 60 with Idx 8 to 11, the height is
        /// 80, and top and beginIdx come back as 80 and 12.
        /// </summary>
        LDU AddLDU(LDUInfo LDUInfo, ref double top, int left, ref int beginIdx)
        {
            LDU ldu = new LDU();
            ldu.VisualProperties.BorderThickness = m_screen.UnitSize * 0.05;
            ldu.VisualProperties.FontSize = m_screen.UnitSize * 0.6;
            ldu.PortHeight = m_screen.UnitSize * 2;
            double y = top;
            for (int i = 0; i < LDUInfo.PortCount; i++)
            {
                ldu.Ports.Add(new LDU.LDUPort()
                {
                    Top = y,
                    Left = left,
                    Width = ldu.PortHeight,
                    Height = ldu.PortHeight,
                    Desp = $"{(i + 1)}",
                    Idx = (beginIdx++)
                });
                y += ldu.PortHeight;
            }
            ldu.Left = left;
            ldu.Width = m_screen.UnitSize * 20;
            foreach (var port in ldu.Ports)
            {
                ldu.Height += port.Height;
            }
            ldu.Top = top;
            top += ldu.Height;
            CanvasVm.DrawItems.Add(ldu);
            return ldu;
        }

        /// <summary>
        /// Builds one DVI block. A title bar of UnitSize*2 comes first, then each LDU followed by a
        /// UnitSize gap, and the height excludes the last gap. With UnitSize 10, top 0 and LDUs of
        /// 2 and 1 ports: title to 20, first LDU 20 to 60, gap to 70, second LDU 70 to 90, gap to
        /// 100. The height is 100-0-10=90, and top comes back as 100.
        /// </summary>
        KeyValuePair<DVI, List<LDU>> AddDVI(DVIInfo DVIInfo, ref double top, int left, ref int idx)
        {
            DVI dvi = new DVI();
            dvi.TitleHeight = m_screen.UnitSize * 2;
            double beginTop = top;
            // The title height is truncated to int before it is added to top, so fractional unit
            // sizes lose their fraction here.
            top += (int)dvi.TitleHeight;
            List<LDU> lduList = new List<LDU>();
            foreach (var item in DVIInfo.LDUList)
            {
                var ldu = AddLDU(item, ref top, left, ref idx);
                lduList.Add(ldu);
                top += (int)m_screen.UnitSize;
            }

            dvi.VisualProperties.BorderThickness = m_screen.UnitSize * 0.05;
            dvi.VisualProperties.FontSize = m_screen.UnitSize * 0.6;
            dvi.Width = m_screen.UnitSize * 20;
            dvi.Top = beginTop;
            dvi.Height = top - beginTop - (int)m_screen.UnitSize;
            dvi.Left = left;
            CanvasVm.DrawItems.Add(dvi);
            return new KeyValuePair<DVI, List<LDU>>(dvi, lduList);
        }

        /// <summary>
        /// Maps each drawn DVI to its LDUs. PortCount adds up the ports of every LDU, and GetPort
        /// searches them in turn for the numbered Idx, returning null when no port matches. LDULeft
        /// is the x position of the port column, and LDUHeight is the lower bound DragMove
        /// enforces.
        /// </summary>
        public class MachineInfo
        {
            public int PortCount
            {
                get { return Map.Values.Select(x => x.Select(y => y.Ports.Count).Sum()).Sum(); }
            }

            public LDU.LDUPort? GetPort(int idx)
            {
                foreach (var lduList in Map.Values)
                {
                    foreach (var ldu in lduList)
                    {
                        foreach (var port in ldu.Ports)
                        {
                            if (port.Idx == idx)
                            {
                                return port;
                            }
                        }
                    }
                }
                return null;
            }


            public int LDULeft { get; set; }
            public double LDUHeight { get; set; }

            public Dictionary<DVI, List<LDU>> Map = new Dictionary<DVI, List<LDU>>();
        }

        MachineInfo m_machineInfo = new MachineInfo();
        private class LDUInfo
        {
            public int PortCount { get; set; }
        }
        private class DVIInfo
        {
            public int Left { get; set; }
            public int Top { get; set; }

            public int Width { get; set; }
            public int Height { get; set; }
            public List<LDUInfo> LDUList { get; set; } = new List<LDUInfo>();
        }

        /// <summary>
        /// Draws a DVIArea for each DVI at its layout rectangle and tracks the rightmost edge. The
        /// port column is placed UnitSize*10 past the wider of that edge and the screen width
        /// (Cols*ModuleWidth*ModuleCols). With UnitSize 10, a right edge of 1920 and a screen width
        /// of 240, LDULeft is max(2020, 340) = 2020. DVIs are stacked from top 0, sharing idx so
        /// port numbers keep rising across them.
        /// </summary>
        void AddDVIList(List<DVIInfo> DVIInfos)
        {
            m_machineInfo.Map.Clear();
            int ldu_left = 0;

            foreach (var item in DVIInfos)
            {
                DVIArea dVIArea = new DVIArea();
                dVIArea.Width = item.Width;
                dVIArea.Height = item.Height;
                dVIArea.Left = item.Left;
                dVIArea.Top = item.Top;
                ldu_left = (int)Math.Max(ldu_left, dVIArea.Left + dVIArea.Width);
                CanvasVm.DrawItems.Add(dVIArea);
            }
            ldu_left += (int)(m_screen.UnitSize * 10);
            m_machineInfo.LDULeft = (int)Math.Max(ldu_left, (m_screen.Cols) * m_screen.ModuleWidth * m_screen.ModuleCols + m_screen.UnitSize * 10);
            double top = 0;
            int idx = 0;
            foreach (var item in DVIInfos)
            {
                var dvi = AddDVI(item, ref top, m_machineInfo.LDULeft, ref idx);
                m_machineInfo.Map.Add(dvi.Key, dvi.Value);
                top += (int)m_screen.UnitSize;
            }
            // One more UnitSize below the last gap becomes the lowest y a dragged link may reach.
            m_machineInfo.LDUHeight = top + (int)m_screen.UnitSize;
        }

        /// <summary>
        /// Lays DviSettings out as a grid using their 1-based RowNo and ColNo. In each row, left
        /// adds up the widths of the entries present, so a missing cell leaves no gap. Each row is
        /// as tall as its tallest entry. Two entries in row 1 with widths 1920 and 1280 get lefts 0
        /// and 1920. For a repeated RowNo/ColNo pair only the first entry is used. With no
        /// settings, no DVI is drawn and PortCount is 0.
        /// </summary>
        void AddDVI()
        {
            List<DVIInfo> DVIInfos = new List<DVIInfo>();
            int cols = 0;
            int rows = 0;
            if (DVISetting.DviSettings.Count > 0)
            {
                cols = DVISetting.DviSettings.Max(x => x.ColNo);
                rows = DVISetting.DviSettings.Max(x => x.RowNo);
            }

            int top = 0;
            for (int i = 0; i < rows; i++)
            {
                int left = 0;
                int height = 0;
                for (int j = 0; j < cols; j++)
                {
                    var item = DVISetting.DviSettings.Where(x => x.RowNo == i + 1 && x.ColNo == j + 1).FirstOrDefault();
                    if (item != null)
                    {
                        DVIInfo DVIInfo = new DVIInfo();
                        DVIInfo.Left = left;
                        DVIInfo.Top = top;
                        DVIInfo.Width = item.Width;
                        DVIInfo.Height = item.Height;
                        foreach (var network in item.LDUNetworks)
                        {
                            DVIInfo.LDUList.Add(new LDUInfo() { PortCount = network.PortCount });
                        }
                        DVIInfos.Add(DVIInfo);
                        height = Math.Max(height, item.Height);
                        left += item.Width;
                    }
                }
                top += height;
            }

            AddDVIList(DVIInfos);
        }

        /// <summary>
        /// Builds a NewScreenModel from a catalogue item plus the editor's Rows and Cols. Scale
        /// becomes 4 if either module side is under 10, 2 if either is under 20, and otherwise
        /// keeps the model's default: 8x30 gives 4, 15x30 gives 2, 60x45 keeps the default.
        /// m_screen is assigned before rendering because the lib and AddDVI read its sizes.
        /// </summary>
        public void NewScreen2(ItemVm newVm)
        {
            NewScreenModel newScreen = new NewScreenModel();
            newScreen.ModuleCols = newVm.Cols;
            newScreen.ModuleRows = newVm.Rows;
            newScreen.ModuleWidth = newVm.ModuleWidth;
            newScreen.ModuleHeight = newVm.ModuleHeight;
            newScreen.Rows = Rows;
            newScreen.Cols = Cols;
            newScreen.TileMainType = newVm.Type;
            newScreen.TileSubType = newVm.Name;
            newScreen.Type = newVm.TileType;
            newScreen.HubPortRow = newVm.HubPortRow;
            newScreen.HubPortCol = newVm.HubPortCol;
            newScreen.HubCellInfoList = newVm.HubCellInfoList;
            if (newVm.ModuleWidth < 10 || newVm.ModuleHeight < 10)
            {
                newScreen.Scale = 4;
            }
            else if (newVm.ModuleWidth < 20 || newVm.ModuleHeight < 20)
            {
                newScreen.Scale = 2;
            }
            m_screen = newScreen;


            double width, height;
            CreateScreenEditorLib().RenderBaseScreen(out width, out height, false, newScreen.xOffset, newScreen.yOffset);

            AddDVI();
        }

        /// <summary>
        /// Starts a fresh screen: it resets the histories, builds and renders the base screen,
        /// clears the groups and rebuilds the tile-size menu. It then puts every tile into one
        /// group on the lowest port ScreenDebug accepts, using the fixed mode string below. The
        /// groups were just cleared, so port 0 is tried first.
        /// </summary>
        public void NewScreen(ItemVm newVm)
        {
            EditHistory.Clear();
            UndoHistory.Clear();
            NewScreen2(newVm);
            m_tileGroups.Clear(CreateScreenEditorLib());
            m_groupedTiles.Clear();
            CreateScreenEditorLib().Render(this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().ToList(), true);
            CreateTileTypeMenuItems(newVm.Cols, newVm.Rows, newVm.Type, newVm.Name);


            var tiles = this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().ToList();
            if (tiles == null) return;

            var rows = tiles.Select(x => x.Row).Distinct().ToList();
            var cols = tiles.Select(x => x.Col).Distinct().ToList();
            tiles = this.CanvasVm.DrawItems.Where(x => x is Tile).Cast<Tile>().Where(x => rows.Contains(x.Row) && cols.Contains(x.Col)).ToList();

            var groups = m_tileGroups.GetItems();
            foreach (var tile in tiles)
            {
                foreach (var group in groups.Where(x => x.Tiles.Contains(tile)).ToList())
                {
                    groups.Remove(group);
                }
            }

            var ports = GetGroupedPort(groups);
            int portCount = m_machineInfo.PortCount;
            string mode = "LT2RBV";
            for (int i = 0; i < portCount; i++)
            {
                if (!ports.Contains(i))
                {
                    var ret = CreateScreenDebug().Group(mode, tiles, i);
                    if (ret)
                    {
                        ret = CreateScreenEditorLib().Group(mode, tiles, m_groupedTiles, i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the canvas from ScreenObj.Data, which is already in memory; no file is read
        /// here. Everything is reset first, so a rejected load leaves an empty canvas. It returns
        /// early when there is no screen model or ScreenDebug.InterLock fails, and those early
        /// returns skip the WireMode reset at the end. Exceptions, including a null Data, are
        /// swallowed, and the code then falls through to that reset.
        /// </summary>
        void LoadScreenFormJsonFile()
        {
            CanvasVm.DrawItems.Clear();
            EditHistory.Clear();
            UndoHistory.Clear();
            m_tileGroups.Clear(CreateScreenEditorLib());
            m_groupedTiles.Clear();

            try
            {
                var metaData = ScreenObj.Data;
                if (metaData.NewScreenModel == null)
                {
                    return;
                }
                var tiles = metaData.Tiles;
                var debug = new ScreenDebug(tiles, metaData.NewScreenModel);
                if (!debug.InterLock())
                    return;

                m_screen = metaData.NewScreenModel;

                // AddDVI must run after m_screen is assigned, since it reads UnitSize and the
                // screen sizes.
                AddDVI();
                CreateScreenEditorLib().LoadData(tiles, m_groupedTiles);


                CreateTileTypeMenuItems(m_screen.ModuleCols, m_screen.ModuleRows, m_screen.TileMainType, m_screen.TileSubType);
            }
            catch (Exception)
            {
            }

            this.WireMode = false;
        }
        #endregion

        #region 屏幕读写
        /// <summary>
        /// Does nothing without a screen. Otherwise it writes the compiled layout, then saves the
        /// tiles with the screen model as NewStruct/ScreenMetaData&lt;Id&gt;.json. ScreenObj.Data
        /// is also set, which is what LoadScreenFormJsonFile reads. The as-cast gives null for a
        /// screen that is not a NewScreenModel. Any exception is swallowed silently.
        /// </summary>
        void SaveScreenToJsonFile()
        {
            if (m_screen == null) return;
            try
            {
                new ScreenCompiler(this.CanvasVm, m_screen, DVISetting).Compile(out var config);
                SaveConfig(config);

                var tiles = CreateScreenEditorLib().GetItems<Tile>();

                var metaData = new ScreenMetaData();
                metaData.Tiles = tiles;
                metaData.NewScreenModel = m_screen as NewScreenModel;
                var tData = JsonConvert.SerializeObject(metaData, Formatting.Indented);
                ScreenObj.Data = metaData;
                System.IO.File.WriteAllText($"NewStruct/ScreenMetaData{ScreenObj.Id}.json", tData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds catalogue entries of 1x2, 1x3 and 2x2 modules for one panel name. Only the type
        /// "Plus X" also gets 2x3. All entries share the given module size and a 20x20 hub.
        /// </summary>
        void AddItems(string name, string type, int moduleWidth, int moduleHeight)
        {
            m_allItems.Add(new ItemVm() { ImagePath = "NewStruct/Res/1_2.png", Type = type, Name = name, ModuleHeight = moduleHeight, ModuleWidth = moduleWidth, Cols = 1, Rows = 2, HubWidth = 20, HubHeight = 20 });
            m_allItems.Add(new ItemVm() { ImagePath = "NewStruct/Res/1_3.png", Type = type, Name = name, ModuleHeight = moduleHeight, ModuleWidth = moduleWidth, Cols = 1, Rows = 3, HubWidth = 20, HubHeight = 20 });
            m_allItems.Add(new ItemVm() { ImagePath = "NewStruct/Res/2_2.png", Type = type, Name = name, ModuleHeight = moduleHeight, ModuleWidth = moduleWidth, Cols = 2, Rows = 2, HubWidth = 20, HubHeight = 20 });
            if (type == "Plus X")
            {
                m_allItems.Add(new ItemVm() { ImagePath = "NewStruct/Res/2_3.png", Type = type, Name = name, ModuleHeight = moduleHeight, ModuleWidth = moduleWidth, Cols = 2, Rows = 3, HubWidth = 20, HubHeight = 20 });
            }
        }

        /// <summary>
        /// Prefers NewStruct/ItemsConfig.json. If the file is missing or fails to read or parse,
        /// the built-in entries are used and then written to that file, so the next start reads
        /// them from disk.
        /// </summary>
        void LoadItemsFromConfig()
        {
            m_allItems.Clear();
            try
            {
                var path = $"NewStruct/ItemsConfig.json";
                if (File.Exists(path))
                {
                    var metaData = File.ReadAllText(path);
                    m_allItems = JsonConvert.DeserializeObject<List<ItemVm>>(metaData);
                    return;
                }
            }
            catch (Exception)
            {
            }

            AddItems("P10.16", "Plus X", 30, 30);
            AddItems("P6.35", "Plus X", 48, 48);
            AddItems("P16.6", "Plus X", 24, 24);
            AddItems("P6.67", "Plus A", 60, 45);

            try
            {
                var tData = JsonConvert.SerializeObject(m_allItems, Formatting.Indented);
                File.WriteAllText($"NewStruct/ItemsConfig.json", tData);
            }
            catch (Exception)
            {
            }
        }

        void UpdateItems()
        {
            Items = m_allItems.Where(x => x.Type == this.CurGroup1 && x.Name == this.CurGroup2).ToList();
            OnPropertyChanged(nameof(Items));
        }

        string m_curGroup1;
        /// <summary>
        /// Setting the type rebuilds Group2 from the distinct names of that type and picks the
        /// first one, which refreshes Items through CurGroup2. A null or unknown type leaves
        /// Group2, CurGroup2 and Items empty.
        /// </summary>
        public string CurGroup1
        {
            get { return m_curGroup1; }
            set
            {
                m_curGroup1 = value;
                OnPropertyChanged(nameof(CurGroup1));

                Group2 = m_allItems.Where(x => x.Type == value).Select(x => x.Name).Distinct().ToList();
                OnPropertyChanged(nameof(Group2));
                CurGroup2 = Group2.FirstOrDefault();
            }
        }

        string m_curGroup2;
        public string CurGroup2
        {
            get { return m_curGroup2; }
            set
            {
                m_curGroup2 = value;
                OnPropertyChanged(nameof(CurGroup2));

                UpdateItems();
            }
        }

        private List<string> m_typeList=new List<string>();
        /// <summary>
        /// Adds a menu item for every size from 1x1 up to cols x rows that has a catalogue entry of
        /// the same Type and Name, ordered row by row. For a 2x3 screen with entries 1x2, 2x2, 1x3
        /// and 2x3, the headers are "1x2", "2x2", "1x3" and "2x3". Headers are "colsxrows", and
        /// m_typeList keeps them for DeleteCol and DeleteRow.
        /// </summary>
        void CreateTileTypeMenuItems(int cols, int rows, string type, string name)
        {
            this.TileTypeMenuItems.Clear();
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    string head = $"{j + 1}x{i + 1}";
                    var typeItem = m_allItems.FirstOrDefault(x => x.Cols == j + 1 && x.Rows == i + 1 && x.Type == type && x.Name == name);
                    if (typeItem != null)
                    {
                        MenuItem menuItem = new MenuItem();
                        menuItem.Header = head;
                        menuItem.Command = TileTypeCommand;
                        menuItem.CommandParameter = typeItem;
                        this.TileTypeMenuItems.Add(menuItem);
                    }
                }
            }

            m_typeList = this.TileTypeMenuItems.Select(x => x.Header.ToString()).ToList();
        }
        #endregion


        /// <summary>
        /// Finishes a link drag. hOffset is the dropped vertical position, and the first other port
        /// whose rectangle spans it becomes the link's new port. Links already on that port, as
        /// main or as backup, are moved to the dragged link's old index, so the two swap. If no
        /// port matches, the link snaps back to its old rectangle.
        /// </summary>
        public void UpdatePortPos(LDUPortLink port, double hOffset)
        {
            var machinePortCount = m_machineInfo.PortCount;
            int oldIdx = -1;
            if (!port.IsBackup)
            {
                oldIdx = port.TileGroup.PortIdx;
            }
            else
            {
                oldIdx = port.TileGroup.BackupPortIdx;
            }

            var lib = CreateScreenEditorLib();
            Rect oldRect = lib.GetPortRect(oldIdx);
            
            int portIdx = oldIdx;

            var groups = m_tileGroups.GetItems();
            var usedPorts = GetGroupedPort(groups);
            for (int i = 0; i < machinePortCount; i++)
            {
                if(i == oldIdx)
                    continue;
                    
                var rect = lib.GetPortRect(i);
                if ((hOffset >= rect.Top && hOffset <= rect.Top + rect.Height))
                {
                    if(usedPorts.Contains(i))
                    {
                        this.CanvasVm.DrawItems.Where(x => x is LDUPortLink).Cast<LDUPortLink>().Where(x => x.TileGroup != null && (x.TileGroup.PortIdx == i && x.IsBackup == false || x.TileGroup.BackupPortIdx == i && x.IsBackup == true)).ToList().ForEach(x =>
                        {
                            if (x.TileGroup.PortIdx == i)
                                lib.SetPort(x, oldIdx);
                            else
                                lib.SetBackupPort(x, oldIdx);

                            UpdateGroupPortIdx(oldRect, x);
                        });
                    }

                    if (!port.IsBackup)
                        lib.SetPort(port, i);
                    else
                        lib.SetBackupPort(port, i);
                    UpdateGroupPortIdx(rect, port);
                    return;
                }
            }
            UpdateGroupPortIdx(oldRect, port);
        }

        /// <summary>
        /// Puts the link marker 10% of the port width inside the port's top-left corner. The
        /// polyline keeps its first three points, and its last two move to the port's vertical
        /// centre: a port with top 40 and height 20 gives y 50. The polyline must have at least
        /// five points.
        /// </summary>
        void UpdateGroupPortIdx(Rect rect, LDUPortLink port)
        {
            var p = rect.Width * 0.1;
            port.Left = rect.Left + p;
            port.Top = rect.Top + p;

            var points = port.PortLink.PolylinePoints;
            port.PortLink.PolylinePoints = new PointCollection(new List<Point>() { points[0], points[1], points[2], new Point(points[3].X, rect.Top + rect.Height / 2), new Point(points[4].X, rect.Top + rect.Height / 2) });
        }

        /// <summary>
        /// oldPoints are the positions from the start of the drag, so offset is the total movement,
        /// not a step. The move is ignored when the new y would rise above UnitSize or fall below
        /// LDUHeight: with UnitSize 10, y 50 and offset -45 gives 5, which is rejected.
        /// </summary>
        public void DragMove(LDUPortLink port, double offset, PointCollection oldPoints)
        {
            if (oldPoints[3].Y + offset < m_screen.UnitSize)
                return;
            if (oldPoints[3].Y + offset > this.m_machineInfo.LDUHeight)
                return;
            port.PortLink.PolylinePoints = new PointCollection(new List<Point> { oldPoints[0], oldPoints[1], oldPoints[2], new Point(oldPoints[3].X, oldPoints[3].Y + offset), new Point(oldPoints[4].X, oldPoints[4].Y + offset) });
        }

        /// <summary>
        /// Replaces the selection with the link plus those tiles of its group that are currently
        /// selectable. Outside wire mode tiles are not selectable, so only the link stays selected.
        /// </summary>
        internal void GroupSelect(LDUPortLink port)
        {
            if (this.CanvasVm.SelectedItems == null)
                return;

            this.CanvasVm.SelectedItems.Clear();

            this.CanvasVm.SelectedItems.Add(port);
            if (port.TileGroup != null)
            {
                foreach (var tile in port.TileGroup.Tiles)
                {
                    if (tile.IsSelectable)
                      this.CanvasVm.SelectedItems.Add(tile);
                }
            }
        }

        /// <summary>
        /// Keeps the group list private. Clear and Remove always refresh the lib's group data,
        /// while Add and RemoveAllWithTile do so only when updateScreen is true. GetItems returns a
        /// shallow copy, so callers can drop entries locally without changing the stored groups.
        /// </summary>
        public class TileGroups
        {
            public List<TileGroupVm> GetItems()
            {
                return new List<TileGroupVm>(Items);
            }

            public void Clear(IScreenEditorLib lib)
            {
                Items.Clear();
                lib.UpdateGroupData();
            }

            public void Remove(TileGroupVm tileGroup, IScreenEditorLib lib)
            {
                Items.Remove(tileGroup);
                lib.UpdateGroupData();
            }

            public void Add(TileGroupVm tileGroup, IScreenEditorLib lib, bool updateScreen = true)
            {
                Items.Add(tileGroup);
                if(updateScreen)
                    lib.UpdateGroupData();
            }

            public void RemoveAllWithTile(Tile tile, IScreenEditorLib lib, bool updateScreen = true)
            {
                foreach (var group in Items.Where(x => x.Tiles.Contains(tile)).ToList())
                {
                    Items.Remove(group);
                }
                if (updateScreen)
                    lib.UpdateGroupData();
            }

            List<TileGroupVm> Items { get; set; } = new List<TileGroupVm>();
        }

        public class ScreenMetaData
        {
            public List<Tile> Tiles { get; set; }
            public NewScreenModel NewScreenModel { get; set; }
            public List<LDU> LDUList { get; set; }
        }
    }
}
