/*
 * Backs a grid-editing view in which the screen's size comes from a saved configuration, a screen
 * model is built from it, and that model is rendered into the canvas's draw items. Row and column
 * deletions are not applied directly. They are recorded as actions on two stacks, and each delete,
 * undo or redo rebuilds the full index lists, replays every recorded action oldest first, and
 * marks modules whose row or column is gone as cut and unselectable. NewScreen must run before any
 * deletion, because the replay reads the screen model. Module item lists are loaded from a JSON
 * file at construction.
 */
using zalbeNia.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace zalbeNia
{
    public class ModuleEditVm : ViewModelBase
    {
        //加载模块配置文件列表
        private void LoadItemsFromConfig()
        {
            // If the file exists, its parsed contents replace Items; a read or parse error returns
            // early and leaves Items as the empty list it was initialised with.
            try
            {
                string path = "NewStruct/ItemsConfig.json";

                if (System.IO.File.Exists(path))
                {
                    string json = System.IO.File.ReadAllText(path);
                    Items = JsonConvert.DeserializeObject<List<ItemVm>>(json);
                    return;
                }
            }
            catch (Exception)
            {
                return;
                
            }
            // Reached only when the file is missing: an empty list is written so later loads find
            // a file, and a failure to write is ignored.
            Items.Clear();
            try
            {
                string json1 = JsonConvert.SerializeObject(Items, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText("NewStruct/ItemsConfig.json", json1);
            }
            catch (Exception)
            {

            }
        }
        public List<ItemVm> Items { get; set; } = new List<ItemVm>();

        NewStructHelper.Config m_config = new NewStructHelper.Config();
        public CanvasVm CanvasVm { get; set; } = new CanvasVm();


        /// <summary>
        /// One recorded deletion: whether it removes rows or columns, and which positions it
        /// removes.
        /// </summary>
        private class EditAction
        {
            public bool IsRow { get; set; } = true;
            public List<int> IdxList { get; set; }

        }
        /// <summary>
        /// EditHistory holds applied deletions with the newest on top; UndoHistory holds undone
        /// deletions that redo can reapply.
        /// </summary>
        private Stack<EditAction> EditHistory = new Stack<EditAction>();
        private Stack<EditAction> UndoHistory = new Stack<EditAction>();
        public ModuleEditVm()
        {
            LoadItemsFromConfig();
            m_config = NewStructHelper.LoadConfig();
            // Raised after the config loads so that bindings read the loaded Rows and Cols values.
            OnPropertyChanged("Rows");
            OnPropertyChanged("Cols");
            // The canvas calls back into these methods when the user deletes from it.
            CanvasVm.DeleteCol = DeleteCol;
            CanvasVm.DeleteRow = DeleteRow;
           

        }       
        public int Rows
        {
            get
            {
                return m_config.Rows;
            }
            set
            {
                // Zero or negative values are ignored; an accepted value is saved to the config at
                // once.
                if (value > 0)
                {
                    m_config.Rows = value;
                    NewStructHelper.SaveConfig(m_config);
                    OnPropertyChanged("Rows");
                }
            }
        }
        public int Cols
        {
            get
            {
                return  m_config.Cols;
            }
            set
            {
                if (value > 0)
                {
                    m_config.Cols = value;
                    NewStructHelper.SaveConfig(m_config);
                    OnPropertyChanged("Cols");
                }
            }
        }
        public void DeleteCol()
        {

            // Only selected Module items count; a null selection does nothing, but an empty one
            // still records an action with an empty list.
            var modules = CanvasVm.SelectedItems?.Where(x=>x is Module).Cast<Module>().ToList();
            if (modules != null)
            {
                var cols = modules.Select(x => x.Col).Distinct().ToList();
                EditHistory.Push(new EditAction() {  IsRow = false, IdxList = cols });
                ReDoDeleteColAndRow();
                // A new deletion invalidates anything previously undone, so redo history is
                // dropped.
                UndoHistory.Clear();
            }

        }
        public void DeleteRow()
        {


            var modules = CanvasVm.SelectedItems?.Where(x => x is Module).Cast<Module>().ToList();
            if (modules != null)
            {
                var rows = modules.Select(x => x.Row).Distinct().ToList();
                EditHistory.Push(new EditAction() { IsRow = true, IdxList = rows });
                ReDoDeleteColAndRow();
                UndoHistory.Clear();
            }

        }       

        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public ICommand UndoCommand => this.undoCommand ?? (this.undoCommand = new RelayCommand(OnUndoCommand));
        RelayCommand undoCommand;
        private void OnUndoCommand()
        {
            if (EditHistory.Count > 0)
            {
                UndoHistory.Push(EditHistory.Pop());
                ReDoDeleteColAndRow();
            }
        }
        public ICommand RedoCommand => this.redoCommand ?? (this.redoCommand = new RelayCommand(OnRedoCommand));
        RelayCommand redoCommand;
        private void OnRedoCommand()
        {
            if (UndoHistory.Count > 0)
            {
                EditHistory.Push(UndoHistory.Pop());
                ReDoDeleteColAndRow();
            }
        }

        public ICommand ClipCommand=> this.clipCommand ?? (this.clipCommand = new RelayCommand(OnClipCommand));
        RelayCommand clipCommand;

        NewScreenModel m_screen;
        public NewScreenModel Screen { get { return m_screen; } set { m_screen = value; } }
        private string screenName;
        public string ScreenName
        {
            get { return screenName; }
            set
            {
                screenName = value;
                OnPropertyChanged("ScreenName");

            }
        }
        private void OnClipCommand()
        {
            // Toggles the canvas between selection mode and the other mode each time the command
            // runs.
            CanvasVm.SelectionEnabled = !CanvasVm.SelectionEnabled;
        }
        public void NewScreen(int moduleCols,int moduleRows,int moduleWidth,int moduleHeight)
        {
            m_screen = new NewScreenModel();
            m_screen.ModuleCols = moduleCols;
            m_screen.ModuleRows = moduleRows;
            m_screen.ModuleWidth = moduleWidth;
            m_screen.ModuleHeight = moduleHeight;
            // The screen's grid of tiles takes its size from the configured Rows and Cols.
            m_screen.Rows = Rows;
            m_screen.Cols = Cols;
            // Recorded positions refer to the previous screen, so both histories are cleared.
            EditHistory.Clear();
            UndoHistory.Clear();   
            Reload();
            HasModify = true;

        }

        public bool HasModify { get; set; }
        
        public void Reload()
        {              
            // Re-renders the screen model into the canvas draw items; the JSON and PNG paths it
            // produces are discarded.
            NewScreenRenderHelper.RenderScreen(CanvasVm.DrawItems, Screen, out var jsonPath, out var pngPath, false);
        }
        public void Reset()
        {
            this.CanvasVm.DrawItems.Clear();
            EditHistory.Clear();
            UndoHistory.Clear();
            m_screen =null;
        }
        public void ReDoDeleteColAndRow(bool hasModify = true)
        {
            if (hasModify)
            {
                HasModify= true;
            }
            try
            {
                // A global column index is tile column times ModuleCols plus the module column;
                // for example, Cols=2 and ModuleCols=3 give 0..5 in order.
                List<int> orgCol = new List<int>();

                for (int i = 0; i < m_screen.Cols; i++)
                {
                    for (int j = 0; j < m_screen.ModuleCols; j++)
                    {
                        orgCol.Add(i * m_screen.ModuleCols + j);
                    }
                }
                List<int> orgRow = new List<int>();
                for (int i = 0; i < m_screen.Rows; i++)
                {
                    for (int j = 0; j < m_screen.ModuleRows; j++)
                    {
                        orgRow.Add(i * m_screen.ModuleRows + j);
                    }
                }
                // A Stack enumerates newest first, so Reverse replays the oldest action first.
                // Each action's values are positions in the list as earlier actions left it.
                // Removing in descending order keeps one removal from shifting the next: from
                // [0..5], removing {1,4} takes 4 and then 1, leaving [0,2,3,5].
                foreach (var item in EditHistory.Reverse())
                {
                    if (item.IsRow)
                    {
                        item.IdxList.OrderByDescending(x => x).ToList().ForEach(x => { orgRow.RemoveAt(x); });                       
                    }
                }
                // Rows and columns sit in separate lists, so replaying all row actions before all
                // column actions gives the same result as replaying them interleaved.
                foreach (var item in EditHistory.Reverse())
                {
                    if (!item.IsRow)
                    {
                        item.IdxList.OrderByDescending(x => x).ToList().ForEach(x => { orgCol.RemoveAt(x); });
                    }
                }

                // Original indices no longer present are the deleted ones; in the example above
                // these are 1 and 4.
                List<int> shouldDelCol = new List<int>();
                for (int i = 0; i < m_screen.Cols; i++)
                {
                    for (int j = 0; j < m_screen.ModuleCols; j++)
                    {
                        if (!orgCol.Contains(i * m_screen.ModuleCols + j))
                        {
                            shouldDelCol.Add(i * m_screen.ModuleCols + j);
                        }
                    }

                }
                List<int> shouldDelRow = new List<int>();
                for (int i = 0; i < m_screen.Rows; i++)
                {
                    for (int j = 0; j < m_screen.ModuleRows; j++)
                    {
                        if (!orgRow.Contains(i * m_screen.ModuleRows + j))
                        {
                            shouldDelRow.Add(i * m_screen.ModuleRows + j);
                        }
                    }

                }

                Reload();
                // The flags are set on every module of every tile, so rows and columns restored by
                // undo return to uncut and selectable.
                foreach (var module in m_screen.Tiles.SelectMany(t => t.Modules))
                {
                    module.IsCut = shouldDelCol.Contains(module.Col) || shouldDelRow.Contains(module.Row);
                    module.IsSelectable = !module.IsCut;
                }
            }
            catch (Exception)
            {


            }


        }


    }
}
