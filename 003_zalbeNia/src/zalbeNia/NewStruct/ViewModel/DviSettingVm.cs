/*
 * Holds the editable layout of a grid of DVI outputs and the LDU network devices bound to them,
 * for a settings view that draws the grid on a canvas. SetDviSetting loads the layout from a
 * MetaDataInfo, the commands add or remove rows, columns and LDUs, and SaveSignDviConfig writes
 * the result back into that same MetaDataInfo object. Editing commands call AddRevokeOper before
 * they change anything. That call stores the row and column counts and copies of all LDUs, so undo
 * and redo rebuild the whole grid from a snapshot instead of reversing single steps. Commands
 * number cells row-major from 1, each LDU's DviId names its cell, and 0 means unbound.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.NewStruct.Model;
using zalbeNia.NewStruct.View;
using zalbeNia.NewStruct.ViewModel;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zalbeNia.NewStruct.ViewModel
{
    public class DviSettingVm : ViewModelBase
    {
        #region event
        /// <summary>
        /// Raised by OnExitCommand, and by OnSaveExitCommand only after the save succeeds.
        /// </summary>
        public event Action ReturnEvent;
        /// <summary>
        /// Raised after the grid is resized, rebuilt or loaded, so the view can redraw its canvas;
        /// adding or removing an LDU does not raise it.
        /// </summary>
        public event Action RedrawEvent;
        /// <summary>
        /// Raised only when IsSingle is set to false.
        /// </summary>
        public event Action ResetBtnEvent;
        #endregion

        #region private

        private int _dviHeight;

        private int _dviWidth;

        private int _colNums;

        private int _rowNums;

        /// <summary>
        /// Width of one cell on the canvas, taken from the reduced DVI aspect ratio by
        /// CaculateCavasSize; ScreenWidth multiplies it by the column count plus one.
        /// </summary>
        private int _cvDviWidth;

        private int _cvDviHeight;

        private double _canvasWidth;

        private double _canvasHeight;

        private int _fps;

        private bool _isSingle;

        private bool _isSync;

        private ObservableCollection<LduItemDto> _lduList;

        private List<DviItemDto> _dviList;

        /// <summary>
        /// Snapshots of the state before each edit, newest on top, trimmed to stackCount entries by
        /// AddRevokeOper.
        /// </summary>
        private Stack<DviOperation> undoList;

        /// <summary>
        /// Redo snapshots pushed by OnRevokeCommand; AddRevokeOper clears the stack, so any new
        /// edit discards pending redos.
        /// </summary>
        private Stack<DviOperation> todoList;

        /// <summary>
        /// Maximum number of entries kept in each stack; the constructor sets 1, which allows one
        /// level of undo and one of redo.
        /// </summary>
        private int stackCount;

        private RelayCommand clearCommand; // 清除命令

        private RelayCommand revokeCommand; // 撤销命令

        private RelayCommand redoCommand; // 重做命令

        private RelayCommand saveCommand; // 保存命令

        private RelayCommand saveExitCommand; // 保存并退出命令

        private RelayCommand exitCommand; // 退出命令

        private RelayCommand addLduCommand; // 添加Ldu命令

        private RelayCommand<int> removeLduCommand; // 删除Ldu命令

        private RelayCommand<string> addDviCommand;// 添加Dvi命令

        private RelayCommand<string> removeDviCommand;// 删除Dvi命令

        /// <summary>
        /// Set by SetDviSetting and written by SaveSignDviConfig; if saving runs before loading,
        /// the field is null and the save reports Fail.
        /// </summary>
        private MetaDataInfo m_metaDataInfo;

        #endregion

        #region propertys

        /// <summary>
        /// DVI高度
        /// </summary>
        public int DviHeight
        {
            get => _dviHeight;
            set
            {
                // The canvas cell size is recomputed before the notifications, so the bindings for
                // ScreenHeight read the new value.
                _dviHeight = value;
                CaculateCavasSize();
                OnPropertyChanged(nameof(DviHeight));
                OnPropertyChanged(nameof(RegionHeight));
                OnPropertyChanged(nameof(ScreenHeight));
            }
        }

        /// <summary>
        /// DVI宽度
        /// </summary>
        public int DviWidth
        {
            get => _dviWidth;
            set
            {
                _dviWidth = value;
                CaculateCavasSize();
                OnPropertyChanged(nameof(DviWidth));
                OnPropertyChanged(nameof(ScreenHeight));
                OnPropertyChanged(nameof(RegionWidth));
                OnPropertyChanged(nameof(ScreenWidth));
            }
        }

        /// <summary>
        /// 总宽度
        /// </summary>
        public int RegionWidth => _dviWidth * (_colNums + 1);

        /// <summary>
        /// 总高度
        /// </summary>
        public int RegionHeight => _dviHeight * (_rowNums + 1);

        /// <summary>
        /// 列数
        /// </summary>
        public int ColNums
        {
            get => _colNums;
            set
            {
                // Both RegionWidth and ScreenWidth are computed from this count, so they are
                // notified as well.
                _colNums = value;
                OnPropertyChanged(nameof(ColNums));
                OnPropertyChanged(nameof(RegionWidth));
                OnPropertyChanged(nameof(ScreenWidth));
            }
        }

        /// <summary>
        /// 行数
        /// </summary>
        public int RowNums
        {
            get => _rowNums;
            set
            {
                _rowNums = value;
                CaculateCavasSize();
                OnPropertyChanged(nameof(RowNums));
                OnPropertyChanged(nameof(RegionHeight));
                OnPropertyChanged(nameof(ScreenHeight));
            }
        }

        /// <summary>
        /// 投影屏高度
        /// </summary>
        public int ScreenHeight => _cvDviHeight * (_rowNums + 1);

        /// <summary>
        /// 投影屏宽度
        /// </summary>
        public int ScreenWidth => _cvDviWidth * (_colNums + 1);

        /// <summary>
        /// 投影屏长度
        /// </summary>
        public int CvDviWidth
        {
            get => _cvDviWidth;
            set
            {
                _cvDviWidth = value;
                OnPropertyChanged(nameof(CvDviWidth));
            }
        }

        /// <summary>
        /// 投影屏高度
        /// </summary>
        public int CvDviHeight
        {
            get => _cvDviHeight;
            set
            {
                _cvDviHeight = value;
                OnPropertyChanged(nameof(CvDviHeight));
            }
        }

        public double CanvasWidth
        {
            get => _canvasWidth;
            set
            {
                _canvasWidth = value;
                OnPropertyChanged(nameof(CanvasWidth));
            }
        }

        public double CanvasHeight
        {
            get => _canvasHeight;
            set
            {
                _canvasHeight = value;
                OnPropertyChanged(nameof(CanvasHeight));
            }
        }

        public int Fps
        {
            get => _fps;
            set
            {
                _fps = value;
                OnPropertyChanged(nameof(Fps));
            }
        }

        public bool IsSingle
        {
            get => _isSingle;
            set
            {
                _isSingle = value;
                // Turning single mode off only asks the view to reset its buttons. Turning it on
                // with at least one DVI records a Single snapshot first, then collapses the grid
                // to the first DVI when there are several. With an empty DviList, as in the
                // constructor, only the notification happens.
                if (!_isSingle)
                {
                    ResetBtnEvent?.Invoke();
                }
                else
                {
                    if (DviList.Count > 0)
                    {
                        AddRevokeOper(EDviOperType.Single);
                        if (DviList.Count > 1)
                        {
                            ClearDviAndLdu();
                        }
                    }
                    
                }

                OnPropertyChanged(nameof(IsSingle));
            }
        }

        public bool IsSync
        {
            get => _isSync;
            set
            {
                _isSync = value;
                OnPropertyChanged(nameof(IsSync));
            }
        }

        /// <summary>
        /// Ldu列表
        /// </summary>
        public ObservableCollection<LduItemDto> LduList
        {
            get => _lduList;
            set
            {
                _lduList = value;
                OnPropertyChanged(nameof(LduList));
            }
        }

        /// <summary>
        /// 刷新率
        /// </summary>
        public List<CmbBindingModel> FpsOptions { get; private set; }

        /// <summary>
        /// Dvi列表
        /// </summary>
        public List<DviItemDto> DviList
        {
            get => _dviList;
            set
            {
                _dviList = value;
                OnPropertyChanged(nameof(DviList));
            }
        }
        #endregion
        public DviSettingVm()
        {
            DviList = new List<DviItemDto>();
            LduList = new ObservableCollection<LduItemDto>();
            FpsOptions = new List<CmbBindingModel>();

            InitOptions();
            // The stacks are created before the property setters below run, because IsSingle's
            // setter is where a snapshot would be recorded.
            stackCount = 1;
            undoList = new Stack<DviOperation>(1);
            todoList = new Stack<DviOperation>(1);
            ColNums = 1;
            RowNums = 1;
            // DviWidth is set while _dviHeight is still 0, which gives a temporary cell of 10 wide
            // and 0 high. DviHeight then reduces 1280:1024 to 5:4 and scales it to 50 wide by 40
            // high.
            DviWidth = 1280;
            DviHeight = 1024;
            IsSingle = true;
            IsSync = true;
        }

        #region command

        public ICommand ClearCommand => clearCommand ?? (clearCommand = new RelayCommand(OnClearCommand));

        /// <summary>
        /// Enabled only while the undo stack has entries; AddRevokeOper and OnRevokeCommand
        /// re-query this through RaiseCanExecuteChanged.
        /// </summary>
        public ICommand RevokeCommand => revokeCommand ?? (revokeCommand = new RelayCommand(OnRevokeCommand,
            () => undoList.Count() > 0
        ));

        public ICommand RedoCommand => redoCommand ?? (redoCommand = new RelayCommand(OnRedoCommand,
            () => todoList.Count() > 0));

        public ICommand SaveCommand => saveCommand ?? (saveCommand = new RelayCommand(OnSaveCommand));

        public ICommand SaveExitCommand => saveExitCommand ?? (saveExitCommand = new RelayCommand(OnSaveExitCommand));

        public ICommand ExitCommand => exitCommand ?? (exitCommand = new RelayCommand(OnExitCommand));

        public ICommand AddLduCommand => addLduCommand ?? (addLduCommand = new RelayCommand(OnAddLduCommand));

        public ICommand RemoveLduCommand => removeLduCommand ?? (removeLduCommand = new RelayCommand<int>(OnRemoveLduCommand));

        public ICommand AddDviCommand => addDviCommand ?? (addDviCommand = new RelayCommand<string>(OnAddDviCommand));

        public ICommand RemoveDviCommand => removeDviCommand ?? (removeDviCommand = new RelayCommand<string>(OnRemoveDviCommand));


        /// <summary>
        /// 清除命令
        /// </summary>
        private void OnClearCommand()
        {
            // The snapshot is taken before the counts are reset, so undo restores the full grid.
            AddRevokeOper(EDviOperType.Clear);
            RowNums = 1;
            ColNums = 1;
            // 从最大索引开始向下遍历，避免删除时索引错乱
            for (int i = DviList.Count - 1; i > 0; i--)
            {
                // Index 0 is never visited, so the first DVI survives with its LDUs still bound.
                // The LDUs of the other DVIs get DviId 0 and remain in LduList as unbound devices.
                DviItemDto dvi = DviList[i];
                foreach (LduItemDto ldu in dvi.LduList)
                {
                    ldu.DviId = 0;
                }
                if (i > 0)
                {
                    DviList.Remove(dvi);
                }
                
            }

            RedrawEvent?.Invoke();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        private void OnRevokeCommand()
        {
            // The CanExecute guard ensures the stack is not empty when this pops.
            var op = undoList.Pop();
            revokeCommand.RaiseCanExecuteChanged();
            // The redo snapshot must be taken now, from the state that is about to be overwritten;
            // redoing then returns to exactly this state.
            AddRedoOper(op.Operate);
            if (op.Operate == EDviOperType.Single)
            {
                // Undoing a Single step turns single mode off through the setter, which raises
                // ResetBtnEvent and records no snapshot.
                IsSingle = false;
            }

            ColNums = op.ColumnNo;
            RowNums = op.RowNo;
            // The grid is rebuilt from nothing: every cell of RowNo by ColumnNo is recreated, not
            // just the cells that existed before.
            DviList.Clear();
            LduList.Clear();
            foreach (var item in op.LduList)
            {
                LduList.Add(item);
            }
            for (int i = 0; i < op.RowNo; i++)
            {
                for (int j = 0; j < op.ColumnNo; j++)
                {
                    // Cells are numbered row-major from 1. With ColumnNo 3, i=1 and j=2 give id 5,
                    // so the cell gets Id 6 and the name suffix (2,3).
                    var id = i * op.ColumnNo + j;
                    DviItemDto item = new DviItemDto();
                    item.Id = id + 1;
                    item.Name = $"{ResourceHelper.GetString("Key_DVI")}({i + 1},{j + 1})";
                    item.ColNo = j + 1;
                    item.RowNo = i + 1;
                    // LDUs are reattached by matching DviId. An LDU whose DviId matches no rebuilt
                    // cell is kept only in LduList.
                    var list = LduList.Where(l => l.DviId == item.Id).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var ldu in list)
                        {
                            item.LduList.Add(ldu);
                        }
                    }

                    DviList.Add(item);
                }
            }

            RedrawEvent?.Invoke();
        }

        /// <summary>
        /// 重做命令
        /// </summary>
        private void OnRedoCommand()
        {
            var op = todoList.Pop();
            var pendingRedo = todoList.ToArray();
            AddRevokeOper(op.Operate);
            for (int k = pendingRedo.Length - 1; k >= 0; k--)
            {
                todoList.Push(pendingRedo[k]);
            }
            redoCommand.RaiseCanExecuteChanged();
            ColNums = op.ColumnNo;
            RowNums = op.RowNo;
            if (op.Operate == EDviOperType.Single)
            {
                // The field is set directly, which skips the setter's snapshot and its collapse of
                // the grid; the restored snapshot already holds the single-cell layout.
                _isSingle = true;
                OnPropertyChanged(nameof(IsSingle));
            }

            DviList.Clear();
            LduList.Clear();
            foreach (var item in op.LduList)
            {
                LduList.Add(item);
            }
            for (int i = 0; i < op.RowNo; i++)
            {
                for (int j = 0; j < op.ColumnNo; j++)
                {
                    var id = i * op.ColumnNo + j;
                    DviItemDto item = new DviItemDto();
                    item.Id = id + 1;
                    item.Name = $"{ResourceHelper.GetString("Key_DVI")}({i + 1},{j + 1})";
                    item.ColNo = j + 1;
                    item.RowNo = i + 1;
                    var list = LduList.Where(l => l.DviId == item.Id).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var ldu in list)
                        {
                            item.LduList.Add(ldu);
                        }
                    }

                    DviList.Add(item);
                }
            }

            RedrawEvent?.Invoke();
        }

        /// <summary>
        /// 保存DVI
        /// </summary>
        private void OnSaveCommand()
        {
            // Saving only updates the in-memory MetaDataInfo. A failure shows a warning and leaves
            // the view open.
            EErrorCode err = SaveSignDviConfig();
            if (err != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(WindowX, err);
                return;
            }
        }

        /// <summary>
        /// 保存退出
        /// </summary>
        private void OnSaveExitCommand()
        {
            EErrorCode err = SaveSignDviConfig();
            if (err != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(WindowX, err);
                return;
            }

            ReturnEvent?.Invoke();
        }

        private void OnExitCommand()
        {
            ReturnEvent?.Invoke();
        }

        private void OnAddLduCommand()
        {
            // The dialog gets a fresh LDU with 4 ports as its ItemInfo and opens in edit mode; its
            // values are read back after it closes with OK.
            LduNetworkWindow lduWin = new LduNetworkWindow();
            lduWin.Owner = WindowX;
            lduWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            LduInfoVm lduVm = lduWin.DataContext as LduInfoVm;
            lduVm.InEdit = true;
            LduItemDto addLdu = new LduItemDto
            {
                PortCount = 4
            };
            lduVm.ItemInfo = addLdu;

            bool? res = lduWin.ShowDialog();
            if(res == true)
            {
                // An LDU counts as a duplicate if its MAC matches ignoring case, or if both its
                // ConnectIp and its Port match an existing entry.
                if(LduList.Any(t=>t.Mac.Equals(lduVm.ItemInfo.Mac, StringComparison.OrdinalIgnoreCase) || 
                (t.ConnectIp == lduVm.ItemInfo.ConnectIp && t.Port == lduVm.ItemInfo.Port)))
                {
                    MsgBoxHelper.WarningBox(WindowX, EErrorCode.LduExist);
                    return;
                }

                // The snapshot comes after the duplicate check, so a rejected add leaves the undo
                // history unchanged.
                AddRevokeOper(EDviOperType.AddLdu);

                int idx = 0;
                if (LduList.Count > 0)
                {
                    // The new Id is the largest existing Id plus one, not the count plus one. With
                    // Ids 1 and 3, the new LDU gets 4, and an empty list gives 1.
                    idx = LduList.Max(t => t.Id);
                }
                addLdu.Id = idx+1;
                addLdu.Name = lduVm.ItemInfo.Name;
                addLdu.Port = lduVm.ItemInfo.Port;
                addLdu.Status = DeviceConnectStatus.DisConnect;
                addLdu.PortCount = lduVm.ItemInfo.PortCount;
                addLdu.ConnectIp = lduVm.ItemInfo.ConnectIp;
                addLdu.Mac = lduVm.ItemInfo.Mac;
                LduList.Add(addLdu);
            }
        }

        private void OnRemoveLduCommand(int lduId)
        {
            // An unknown Id does nothing, and cancelling the confirmation returns before any
            // snapshot is taken.
            var removeLdu = LduList.FirstOrDefault(t => t.Id == lduId);
            if (removeLdu != null)
            {
                var res = MsgBoxHelper.QuestionBox(WindowX, EMessageCode.DeleteLdu);
                if (res != MessageBoxResult.OK)
                {
                    return;
                }

                AddRevokeOper(EDviOperType.RemoveLdu);
                LduList.Remove(removeLdu);
                // Each DVI holds references to the same LDU objects, so the LDU is also removed
                // from every DVI's own list.
                foreach (var dvi in DviList)
                {
                    dvi.LduList.Remove(removeLdu);
                }
            }
        }

        private void OnAddDviCommand(string dviType)
        {
            int oldRow = RowNums;
            int oldCol = ColNums;
            // Any value other than "row" or "col" records no snapshot and keeps the counts, but
            // the loop below still renumbers the existing cells.
            if (dviType == "row")
            {
                AddRevokeOper(EDviOperType.RowAdd);
                oldRow += 1;
            }
            else if (dviType == "col")
            {
                AddRevokeOper(EDviOperType.ColumnAdd);
                oldCol += 1;
            }

            int dviCount = DviList.Count;
            for (int i = 0; i < oldRow; i++)
            {
                for (int j = 0; j < oldCol; j++)
                {
                    // Existing cells are renumbered for the new width, and their LDUs follow.
                    // Going from 2x2 to 2x3, cell (2,1) moves from Id 3 to 1*3+0+1 = 4.
                    var idx = i * oldCol + j;
                    DviItemDto dvi = DviList.FirstOrDefault(d => d.RowNo == i + 1 && d.ColNo == j + 1);
                    if(dvi != null)
                    {
                        dvi.Id = idx + 1;
                        foreach (var ldu in dvi.LduList)
                        {
                            ldu.DviId = dvi.Id;
                        }
                        dvi.Name = $"{ResourceHelper.GetString("Key_DVI")}({i + 1},{j + 1})";
                        dvi.ColNo = j + 1;
                        dvi.RowNo = i + 1;
                    }
                    else
                    {
                        // New cells are appended at the end, so DviList need not be in row-major
                        // order; lookups therefore go by RowNo and ColNo.
                        dvi = new DviItemDto();
                        dvi.Id = idx + 1;
                        dvi.Name = $"{ResourceHelper.GetString("Key_DVI")}({i + 1},{j + 1})";
                        dvi.ColNo = j + 1;
                        dvi.RowNo = i + 1;
                        DviList.Add(dvi);
                    }
                }
            }

            // The counts are set last, so their setters notify the view and recompute sizes only
            // after the cells are in place.
            RowNums = oldRow;
            ColNums = oldCol;
            RedrawEvent?.Invoke();
        }

        private void OnRemoveDviCommand(string dviType)
        {
            int oldRow = RowNums;
            int oldCol = ColNums;
            if (dviType == "row")
            {
                AddRevokeOper(EDviOperType.RowRemove);
                oldRow -= 1;
            }
            else if (dviType == "col")
            {
                AddRevokeOper(EDviOperType.ColumnRemove);
                oldCol -= 1;
            }

            int dviCount = DviList.Count;
            // The loop runs backwards because cells are removed from the list inside it.
            for (int i = dviCount - 1; i >= 0; i--)
            {
                DviItemDto dvi = DviList[i];
                if (dvi.RowNo <= oldRow && dvi.ColNo <= oldCol)
                {
                    continue;
                }
                // LDUs of removed cells are unbound with DviId 0 but stay in LduList.
                foreach (var ldu in dvi.LduList)
                {
                    ldu.DviId = 0;
                }
                DviList.Remove(dvi);
            }

            for (int i = 0; i < oldRow; i++)
            {
                for (int j = 0; j < oldCol; j++)
                {
                    // The remaining cells are renumbered for the smaller grid. Going from 2x3 to
                    // 2x2, cell (2,1) moves from Id 4 to 1*2+0+1 = 3.
                    var idx = i * oldCol + j;
                    DviItemDto dvi = DviList.FirstOrDefault(d => d.RowNo == i + 1 && d.ColNo == j + 1);
                    if (dvi != null)
                    {
                        dvi.Id = idx + 1;
                        foreach (var ldu in dvi.LduList)
                        {
                            ldu.DviId = dvi.Id;
                        }
                        dvi.Name = $"{ResourceHelper.GetString("Key_DVI")}({i + 1},{j + 1})";
                        dvi.ColNo = j + 1;
                        dvi.RowNo = i + 1;
                    }
                }
            }

            RowNums = oldRow;
            ColNums = oldCol;
            RedrawEvent?.Invoke();
        }
        #endregion

        public void RemoveLduBinding(int lduId)
        {
            // Records an UnBinding snapshot, then sets the LDU's DviId to 0; an unknown Id leaves
            // LduList unchanged.
            AddRevokeOper(EDviOperType.UnBinding);
            var ldu = LduList.FirstOrDefault(t => t.Id == lduId);
            if (ldu != null)
            {
                ldu.DviId = 0;
            }
        }
        public void SetDviSetting(MetaDataInfo dataInfo)
        {
            m_metaDataInfo = dataInfo;
            // Any exception ends loading silently, keeping whatever was loaded so far and skipping
            // RedrawEvent.
            try
            {
                MagerProDviSetting magerProSettings = m_metaDataInfo.DviSetting;
                if(magerProSettings == null)
                {
                    // With no stored setting, loading starts from
                    // MagerProDviSetting.CreateDefault().
                    magerProSettings = MagerProDviSetting.CreateDefault();
                }
                DviList = new List<DviItemDto>();
                LduList = new ObservableCollection<LduItemDto>();
                foreach (var item in magerProSettings.DviSettings)
                {
                    var dvi = new DviItemDto();
                    // Size and frame rate are taken only from entries with positive values, and a
                    // later entry overwrites an earlier one.
                    if (item.Height > 0 && item.Width > 0)
                    {
                        DviHeight = item.Height;
                        DviWidth = item.Width;
                    }
                    if (item.Fps > 0)
                    {
                        Fps = item.Fps;
                    }

                    foreach (var ldu in item.LDUNetworks)
                    {
                        LduItemDto iDto = new LduItemDto(ldu);
                        // Every stored LDU goes into LduList with its entry's DviId, but only LDUs
                        // of entries with a positive DviId are attached to a DVI.
                        iDto.DviId = item.DviId;
                        if (item.DviId > 0)
                        {
                            dvi.LduList.Add(iDto);
                        }
                        
                        LduList.Add(iDto);
                    }

                    // 去除未绑定的画布
                    if (item.DviId > 0)
                    {
                        // Entries with a DviId not above 0 hold LDUs only and create no DVI, such
                        // as the unbound entry written by SaveSignDviConfig.
                        dvi.Id = item.DviId;
                        dvi.Name = $"{ResourceHelper.GetString("Key_DVI")}({item.RowNo},{item.ColNo})";
                        dvi.ColNo = item.ColNo;
                        dvi.RowNo = item.RowNo;
                        DviList.Add(dvi);
                    }
                }

                if(magerProSettings.DviSettings.Count > 0)
                {
                    // The grid size is the largest column and row over all entries, so missing
                    // cells are not created here.
                    ColNums = magerProSettings.DviSettings.Max(d => d.ColNo);
                    RowNums = magerProSettings.DviSettings.Max(d => d.RowNo);
                }

                RedrawEvent?.Invoke();
            }
            catch (Exception ex) 
            { 
            }
        }

        public void AddRevokeOper(EDviOperType oper)
        {
            // Stores the current counts and a copy of every LDU. Undo and redo rebuild the DVI
            // cells from these alone.
            DviOperation op = new DviOperation();
            op.Operate = oper;
            op.ColumnNo = ColNums;
            op.RowNo = RowNums;
            op.LduList = new List<LduItemDto>();
            foreach (var ldu in LduList)
            {
                // Each copy is a new LduItemDto carrying the status and binding, so later changes
                // to a live LDU's DviId or Status do not alter the snapshot.
                var newLdu = new LduItemDto(SerializerHelper.Clone(ldu.GetData()));
                newLdu.Status = ldu.Status;
                newLdu.DviId = ldu.DviId;
                op.LduList.Add(newLdu);
            }

            undoList.Push(op);
            // The trim keeps the newest entries. With stackCount 1 and two entries, Take(1) yields
            // the top one, the stack is cleared, and that entry is pushed back alone, dropping the
            // older one.
            if (undoList.Count > stackCount)
            {
                var tempItems = undoList.Take(stackCount).ToArray();
                undoList.Clear();
                for (int i = stackCount - 1; i >= 0; i--)
                {
                    undoList.Push(tempItems[i]);
                }
            }

            // A new edit discards the redo history.
            todoList.Clear();
            redoCommand?.RaiseCanExecuteChanged();
            revokeCommand.RaiseCanExecuteChanged();
        }

        public void AddRedoOper(EDviOperType oper)
        {
            DviOperation op = new DviOperation();
            op.Operate = oper;
            op.ColumnNo = ColNums;
            op.RowNo = RowNums;
            op.LduList = new List<LduItemDto>();
            foreach (var ldu in LduList)
            {
                var newLdu = new LduItemDto(SerializerHelper.Clone(ldu.GetData()));
                newLdu.Status = ldu.Status;
                newLdu.DviId = ldu.DviId;
                op.LduList.Add(newLdu);
            }

            todoList.Push(op);
            if (todoList.Count > stackCount)
            {
                var tempItems = todoList.Take(stackCount).ToArray();
                todoList.Clear();
                for (int i = stackCount - 1; i >= 0; i--)
                {
                    todoList.Push(tempItems[i]);
                }
            }

            redoCommand.RaiseCanExecuteChanged();
        }

        private void ClearDviAndLdu()
        {
            // Does the same collapse as OnClearCommand but records no snapshot, because the
            // IsSingle setter has already recorded one.
            RowNums = 1;
            ColNums = 1;
            // 从最大索引开始向下遍历，避免删除时索引错乱
            for (int i = DviList.Count - 1; i > 0; i--)
            {
                DviItemDto dvi = DviList[i];
                foreach (LduItemDto ldu in dvi.LduList)
                {
                    ldu.DviId = 0;
                }

                DviList.Remove(dvi);
            }

            RedrawEvent?.Invoke();
        }

        /// <summary>
        /// Example: 1920x1080 reduces to 9:16, and since 9 is under 10 both are multiplied by 10.
        /// 1366x768 reduces to 384:683, and both are over 100, so integer division gives 3:6.
        /// </summary>
        private void CaculateCavasSize()
        {
            // 计算最小比例
            (int width, int height) = GetMinimalRatio(_dviHeight, _dviWidth);
            // If both reduced values are over 100 they are divided by 100. Otherwise, if either is
            // under 10, both are multiplied by 10; sizes between these bounds stay as they are.
            if (width > 100 && height > 100)
            {
                width /= 100;
                height /= 100;
            }
            else if (width < 10 || height < 10)
            {
                width *= 10;
                height *= 10;
            }

            // The first tuple element came from _dviHeight, so CvDviHeight gets the reduced height
            // and CvDviWidth the reduced width.
            CvDviHeight = width;
            CvDviWidth = height;
        }

        private int GCD(int a, int b)
        {
            // Euclid's algorithm, for example GCD(1024, 1280) goes through 1280, 1024 and 256 and
            // returns 256. GCD(x, 0) is x and GCD(0, 0) is 0.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        private (int a, int b) GetMinimalRatio(int a, int b)
        {
            int gcdValue = GCD(a, b);
            // The zero check avoids dividing by zero when both sizes are 0.
            return gcdValue == 0 ? (a, b) : (a / gcdValue, b / gcdValue);
        }

        private void InitOptions()
        {
            try
            {
                // prjConfig.json is read from the process's current working directory.
                string jsonContent = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), System.Text.Encoding.UTF8);
                CzProjectConfig config = SerializerHelper.DeserializeToObject<CzProjectConfig>(jsonContent);
                // If the file is missing or unreadable, the exception is swallowed and FpsOptions
                // stays empty with Fps at 0. An empty option array leaves Fps unchanged.
                if (config.FpsOptions.Length != 0)
                {
                    foreach (int fps in config.FpsOptions)
                    {
                        var model = new CmbBindingModel
                        {
                            DisplayName = fps.ToString(),
                            OptionValue = fps,
                        };

                        FpsOptions.Add(model);
                    }

                    // The first configured rate becomes the default.
                    Fps = config.FpsOptions[0];
                }
            }
            catch (Exception ex)
            { }
        }

        private EErrorCode SaveSignDviConfig()
        {
            EErrorCode res = EErrorCode.Success;
            try
            {
                MagerProDviSetting magerProSettings = new MagerProDviSetting();
                // DisplayMode is set only when there is exactly one DVI; otherwise it keeps
                // whatever a new MagerProDviSetting starts with.
                if(DviList.Count == 1)
                {
                    magerProSettings.DisplayMode = IsSync ? DviDisplayMode.Concatenation: DviDisplayMode.Repeat;
                }
                magerProSettings.DviSettings = new List<CzDviSetting>();
                foreach (var item in DviList)
                {
                    CzDviSetting dviItem = new CzDviSetting();
                    dviItem.DviId = item.Id;
                    dviItem.Name = item.Name;
                    // All DVIs are saved with the same width, height and frame rate.
                    dviItem.Width = DviWidth;
                    dviItem.Height = DviHeight;
                    dviItem.Fps = Fps;
                    dviItem.ColNo = item.ColNo;
                    dviItem.RowNo = item.RowNo;
                    dviItem.LDUNetworks = new List<LduNetwork>();
                    foreach (var ldu in item.LduList)
                    {
                        dviItem.LDUNetworks.Add(ldu.GetData());
                    }


                    magerProSettings.DviSettings.Add(dviItem);
                }

                // LDUs with DviId 0 go into one extra entry that carries only LDUs and gets no
                // DviId here; SetDviSetting reads such entries back as unbound LDUs.
                var unBindLdus = LduList.Where(t => t.DviId == 0).ToList();
                if (unBindLdus.Count > 0)
                {
                    var unBindItem = new CzDviSetting();
                    unBindItem.LDUNetworks = new List<LduNetwork>();
                     foreach (var ldu in unBindLdus)
                    {
                        unBindItem.LDUNetworks.Add(ldu.GetData());
                    }

                    magerProSettings.DviSettings.Add(unBindItem);
                }

                // Only the in-memory MetaDataInfo is updated; nothing in this method writes to
                // disk.
                m_metaDataInfo.DviSetting = magerProSettings;
            }
            catch (Exception ex) 
            {
                res = EErrorCode.Fail;
            }

            return res;
        }
    }
}
