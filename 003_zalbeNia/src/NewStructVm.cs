/*
 * Edits, reads back and sends a multi-screen display layout, with a MetaDataInfo as the model that
 * the screen list and DVI/LDU lists are built from. Assigning MetaData rebuilds the DVI/LDU list,
 * rebuilds ScreenList from the stored screen data and recompiles the first stored screen.
 * Assigning Sign swaps in the sign's metadata without that refresh. Reading pulls the layout from
 * the server into MetaData, fills LDU addresses, compiles the first screen and loads it into the
 * sign; saving writes MetaData locally, compiles ScreenList[0] and sends it with the DVI settings.
 * Redraws go out through DrawScreenEvent and LDU list changes through UpdateLduEvent, and several
 * steps block on HTTP tasks while a pending box is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.NewStruct.View;
using zalbeNia.NewStruct.ViewModel;
using zalbeNia.ViewModel.ControlVM;
using Newtonsoft.Json;

namespace zalbeNia.ViewModel
{
    public class NewStructVm : ViewModelBase
    {
        /// <summary>
        /// Raised through Application.Current.Dispatcher.BeginInvoke after a layout is loaded or
        /// read, so handlers run later on the UI thread and not inside the load call.
        /// </summary>
        public event Action DrawScreenEvent;

        /// <summary>
        /// Draws from the screen info and module types held by Sign, so it shows whatever layout
        /// was last loaded into the current sign with ReadScreenStructure.
        /// </summary>
        public void DrawScreenStructData()
        {

            m_drawScreen.DrawScreenStructDataFromJson(Sign.GetScreenInfo(), Sign.GetScreenModuleTypes());
        }
        private string _previewData;
        private string _btnText;
        private bool _inEdit;
        private bool _showDvi;
        /// <summary>
        /// Panel shown while ShowDvi is true; a new view is created each time the DVI editor opens.
        /// </summary>
        private DviSetting _dviModel;
        /// <summary>
        /// Flattened view of MetaData.DviSetting rebuilt by UpdateDviSettings; SetMainLdu,
        /// SetLduSettings, OnEditLduCommand and UpdateLduStatus all read or change the LDU items
        /// held here.
        /// </summary>
        private ObservableCollection<DviItemDto> _dviSettings;

        public string PreviewData
        {
            get => _previewData;
            set
            {
                _previewData = value;
                OnPropertyChanged("PreviewData");
            }
        }
        public string ButtonText
        {
            get => _btnText;
            set
            {
                _btnText = value;
                OnPropertyChanged("ButtonText");
            }
        }

        public bool InEdit
        {
            get => _inEdit;
            set
            {
                _inEdit = value;
                OnPropertyChanged("InEdit");
            }
        }

        public bool ShowDvi
        {
            get => _showDvi;
            set
            {
                _showDvi = value;
                OnPropertyChanged("ShowDvi");
            }
        }

        public DviSetting DviModel
        {
            get => _dviModel;
            set
            {
                _dviModel = value;
                OnPropertyChanged("DviModel");
            }
        }

        public ObservableCollection<DviItemDto> DviSettings
        {
            get => _dviSettings;
            set
            {
                _dviSettings = value;
                OnPropertyChanged("DviSettings");
            }
        }

        /// <summary>
        /// Rebuilds ScreenList from MetaData.ScreenList, first making sure the stored dictionary
        /// exists and holds at least key 1. With loadData false the list is left empty, which is
        /// how ReadLayoutSetting keeps a configuration without a Version out of the editor.
        /// </summary>
        private void UpdateScreenList(bool loadData = true)
        {
            if (MetaData.ScreenList == null)
                MetaData.ScreenList = new Dictionary<int, ScreenLayoutInfo>();

            // An empty dictionary gets a fresh entry under key 1, so after this call MetaData has
            // at least one slot for SaveLocalData to fill.
            if (MetaData.ScreenList.Count == 0)
                MetaData.ScreenList[1] = new ScreenLayoutInfo();

            ScreenList.Clear();

            if (loadData)
            {

                foreach (var d in MetaData.ScreenList)
                {
                    // Each entry is parsed on its own and parse failures are swallowed, so one
                    // corrupt screen is dropped while the others still load; entries whose Data is
                    // null are skipped as well.
                    try
                    {
                        if (d.Value.Data != null)
                        {
                            // Data is turned back into text with ToString and parsed as
                            // ScreenMetaData; the dictionary key becomes the Screen Id used by
                            // add, save and delete.
                            var data = JsonConvert.DeserializeObject<ScreenEditorVm.ScreenMetaData>(d.Value.Data.ToString());
                            ScreenList.Add(new ScreenEditorVm.Screen { Id = d.Key, Data = data });
                        }
                    }
                    catch (Exception) { }
                }

            }
        }

        /// <summary>
        /// Renders the compiled layout and supplies the ScreenBodyVm returned by GetScreenBody.
        /// </summary>
        private DrawScreenVm m_drawScreen = new DrawScreenVm();

        /// <summary>
        /// Screens being edited; ReadLayoutSetting and SendLayoutSetting compile only the first
        /// one.
        /// </summary>
        public ObservableCollection<ScreenEditorVm.Screen> ScreenList { get; set; } = new ObservableCollection<ScreenEditorVm.Screen>();
        /// <summary>
        /// Backing field for Sign; LoadData(screen, ...) replaces it directly, which, unlike the
        /// Sign setter, leaves m_metaData untouched.
        /// </summary>
        private JalnoRoSign m_sign = new JalnoRoSign();
        /// <summary>
        /// Backing field for MetaData; assign through the property when the DVI and screen lists
        /// must be refreshed.
        /// </summary>
        private MetaDataInfo m_metaData = new MetaDataInfo();

        /// <summary>
        /// Field initializers run first, so m_metaData already exists when UpdateScreenList seeds
        /// it with screen key 1; a missing DviSetting is then filled with the default so later
        /// compiles have one.
        /// </summary>
        public NewStructVm()
        {
            ButtonText = ResourceHelper.GetString("Key_变更");
            DviSettings = new ObservableCollection<DviItemDto>();
            UpdateScreenList();
            if (MetaData.DviSetting == null)
            {
                MetaData.DviSetting = MagerProDviSetting.CreateDefault();
            }
            InEdit = false;
        }

        /// <summary>
        /// Fetches the layout from the server synchronously, loads it into a fresh Sign and
        /// MetaData, and compiles the first screen back into the sign. A server error code is
        /// returned as is with err empty; err and showMsg are set only for a missing Version or a
        /// compile failure.
        /// </summary>
        public EErrorCode ReadLayoutSetting(out string err, out bool showMsg)
        {
            err = "";
            showMsg = false;
            // Assigning Sign copies the new sign's metadata into m_metaData without the MetaData
            // setter's refresh; the MetaData assignment further down does the refresh.
            Sign = new JalnoRoSign();
            var task = MainHttpMethod.Instance.GetLayoutSetting(null);
            // Blocks the calling thread until the request finishes; OnReadCommand runs this on the
            // window dispatcher inside a pending box.
            task.Wait();
            var result = task.Result;
            var rst = (EErrorCode)result.ErrorCode;
            if (rst == EErrorCode.OK)
            {
                var info = result.ReturnData;

                #region Fix error metaData
                // Without a DviSetting in the returned metadata, the structure is read from the
                // bare layout and MetaData is taken from what the sign derives; otherwise the full
                // returned info is read and its own metadata is used.
                if (info.Layout.Metadata.DviSetting == null)
                {
                    rst = Sign.ReadScreenStructure(info.Layout);

                    if (rst != EErrorCode.OK)
                    {
                        return rst;
                    }

                    // This assignment goes through the MetaData setter, so DviSettings, ScreenList
                    // and the first screen's compile are rebuilt right here.
                    this.MetaData = (MetaDataInfo)Sign.GetMetaDataInfo().Clone();
                }
                else
                {
                    rst = Sign.ReadScreenStructure(info);

                    if (rst != EErrorCode.OK)
                    {
                        return rst;
                    }

                    this.MetaData = (MetaDataInfo)info.Layout.Metadata.Clone();
                }

                #endregion


                // A copy of what was read is written to NewStruct/ReadData.json relative to the
                // working directory; a write failure throws out of this method.
                File.WriteAllText(@"NewStruct/ReadData.json", JsonConvert.SerializeObject(MetaData, Formatting.Indented));
                bool loadData = true;
                // SaveLocalData stamps a Version, so metadata without one is loaded into the sign
                // as the raw server layout but its screens are not offered for editing.
                if (string.IsNullOrEmpty(MetaData.Version))
                {
                    err = "The software does not support re-editing of this display configuration!";
                    showMsg = true;
                    loadData = false;
                }
                UpdateScreenList(loadData);
                if (MetaData.DviSetting == null)
                {
                    MetaData.DviSetting = MagerProDviSetting.CreateDefault();
                }


                // Fills empty LDU addresses from the device's current LDU list before the layout
                // is compiled below.
                GetLduSettings(MetaData.DviSetting);

                // When screens loaded, only ScreenList[0] is compiled; with no screens and
                // loadData true nothing is loaded into the sign and OK is still returned.
                if (ScreenList.Count > 0 || !loadData)
                {
                    if (!loadData)
                    {
                        // Without editable screen data, the layout from the server is saved and
                        // loaded into the sign unchanged.
                        SaveConfig(info.Layout);
                        m_sign.GetScreenConfig().TileConfig = info.Layout;
                        m_sign.ReadScreenStructure(info.Layout);
                    }
                    else
                    {
                        // m_sign is the same object assigned to Sign at the start, so the compiled
                        // layout replaces the structure read earlier.
                        var compiler = new ScreenCompiler(ScreenList[0].Data, MetaData.DviSetting);
                        if (!compiler.Compile(out CzScreenLayoutConfig layout))
                        {
                            err = "Screen Data Error!";
                            return EErrorCode.FILE_BROKEN;
                        }

                        // UpdatePort is applied to the compiled layout with the DVI setting before
                        // it is saved to View.json and loaded.
                        compiler.UpdatePort(MetaData.DviSetting, layout);
                        SaveConfig(layout);
                        m_sign.GetScreenConfig().TileConfig = layout;
                        m_sign.ReadScreenStructure(layout);
                    }



                }
            }

            return rst;
        }

        /// <summary>
        /// For each LDU reported by the device, the first DVI network with the same MAC (compared
        /// in lower case, so "AA-BB" matches "aa-bb") and no IP yet gets that LDU's name and IP.
        /// Networks that already have an IP are left as they are and the search moves on to the
        /// next DVI. Any failure, including a failed request, is ignored and leaves the settings
        /// partly or not at all filled.
        /// </summary>
        public void GetLduSettings(MagerProDviSetting dviSetting)
        {
            try
            {
                var task = MainHttpMethod.Instance.GetLduSetting();
                task.Wait();
                var result = task.Result;

                if (result.ErrorCode == (int)EErrorCode.OK)
                {
                    foreach (var ldu in result.ReturnData.LduList)
                    {
                        foreach (var dvi in dviSetting.DviSettings)
                        {
                            var network = dvi.LDUNetworks.FirstOrDefault(t => t.Mac.ToLower() == ldu.Mac.ToLower());
                            if (network != null && string.IsNullOrEmpty(network.IpAddress))
                            {
                                network.Name = ldu.Name;
                                network.IpAddress = ldu.Ip;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds DviSettings from MetaData.DviSetting; DVIs with DviId of 0 or less are left
        /// out, and each LDU item is tagged with its DVI's id and starts at Status 4, the same
        /// value UpdateLduStatus resets to. Errors are logged and leave the list as far as it got.
        /// </summary>
        public void UpdateDviSettings()
        {
            try
            {
                DviSettings.Clear();
                var setting = MetaData.DviSetting;
                if (setting == null) return;

                foreach (var dvi in setting.DviSettings)
                {
                    if (dvi.DviId > 0)
                    {
                        var item = new DviItemDto();
                        item.Name = dvi.Name;
                        item.Id = dvi.DviId;
                        item.LduList = new ObservableCollection<LduItemDto>();
                        if (dvi.LDUNetworks != null)
                        {
                            foreach (var ldu in dvi.LDUNetworks)
                            {
                                var info = new LduItemDto(ldu);
                                info.DviId = dvi.DviId;
                                info.Status = 4;
                                item.LduList.Add(info);
                            }
                        }
                        DviSettings.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateDviSettings", ex);
            }



        }

        /// <summary>
        /// Marks the LDU whose Id equals lduId as main and clears the flag on every other LDU
        /// across all DVIs; an id that matches none clears them all.
        /// </summary>
        public void SetMainLdu(int lduId)
        {
            foreach (var dvi in DviSettings)
            {
                foreach (var ldu in dvi.LduList)
                {
                    ldu.IsMain = ldu.Id == lduId;
                }
            }
        }

        /// <summary>
        /// Compiles only the first screen with the current DVI setting, attaches MetaData to the
        /// result, writes it to NewStruct/SendData.json and sends it with save set to true. An
        /// empty ScreenList or a failed compile returns FILE_BROKEN without contacting the device.
        /// </summary>
        public async Task<MainHttpMethod.ReqResult> SendLayoutSetting()
        {
            if (ScreenList.Count > 0)
            {
                ScreenCompiler compiler = new ScreenCompiler(ScreenList[0].Data, MetaData.DviSetting);

                if (!compiler.Compile(out CzScreenLayoutConfig config))
                {
                    MsgBoxHelper.WarningBox(WindowX, "Screen Data Error!");
                    return new MainHttpMethod.ReqResult
                    {
                        ErrorCode = (int)EErrorCode.FILE_BROKEN,
                        ErrorMsg = "Screen Data Error!",
                    };
                }
                config.Metadata = MetaData;
                var str = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(@"NewStruct/SendData.json", str);
                return await MainHttpMethod.Instance.SendLayoutSetting(config, MetaData.DviSetting, save: true);
            }
            return new MainHttpMethod.ReqResult { ErrorCode = (int)EErrorCode.FILE_BROKEN, ErrorMsg = "No Screen Data" };
        }

        /// <summary>
        /// Sends every LDU in DviSettings, flattened across DVIs, as name, MAC and ConnectIp
        /// entries. The device's error code is returned; an exception is logged and reported as
        /// HTTP_TORN_DOWN.
        /// </summary>
        public async Task<EErrorCode> SetLduSettings()
        {
            EErrorCode rst = EErrorCode.OK;
            try
            {
                CzLduConfig config = new CzLduConfig();
                config.LduList = new List<JalnoRoLduSetting>();
                foreach (var dvi in DviSettings)
                {
                    foreach (var ldu in dvi.LduList)
                    {
                        JalnoRoLduSetting setting = new JalnoRoLduSetting();
                        setting.Ip = ldu.ConnectIp;
                        setting.Mac = ldu.Mac;
                        setting.Name = ldu.Name;
                        config.LduList.Add(setting);
                    }
                }
                var hwttsk = await MainHttpMethod.Instance.SetLduSetting(config);

                return (EErrorCode)hwttsk.ErrorCode;
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetLduSettings", ex);
                rst = EErrorCode.HTTP_TORN_DOWN;
            }
            return rst;
        }

        /// <summary>
        /// Writes the compiled layout to NewStruct/View.json; on failure it shows a warning and
        /// returns false, and the callers here do not check the result.
        /// </summary>
        private bool SaveConfig(CzScreenLayoutConfig config)
        {
            try
            {
                File.WriteAllText("NewStruct/View.json", JsonConvert.SerializeObject(config, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                MsgBoxHelper.WarningBox(WindowX,ResourceHelper.GetString("Key_保存错误"));
            }
            return false;
        }

        /// <summary>
        /// Only checks that the screen manager has a current sign: FILE_BROKEN when it has none,
        /// otherwise OK; nothing is redrawn here.
        /// </summary>
        public EErrorCode RefreshScreen()
        {
            if (MagerScreenManage.Instance.GetCurrentSign() == null)
                return EErrorCode.FILE_BROKEN;

            return EErrorCode.OK;
        }

        /// <summary>
        /// Compiles one screen into a brand-new sign, bypassing the Sign setter so MetaData stays
        /// as it is. A failed compile or an exception leaves the new sign empty, and the draw event
        /// is queued either way.
        /// </summary>
        public void LoadData(ScreenEditorVm.Screen screen, MagerProDviSetting DVISetting)
        {
            m_sign = new JalnoRoSign();
            try
            {
                var compiler = new ScreenCompiler(screen.Data, DVISetting);
                if (compiler.Compile(out CzScreenLayoutConfig layout))
                {
                    compiler.UpdatePort(DVISetting, layout);
                    SaveConfig(layout);
                    m_sign.GetScreenConfig().TileConfig = layout;
                    m_sign.ReadScreenStructure(layout);
                }
            }
            catch (Exception) { }

            // BeginInvoke queues the redraw on the UI thread, so this method returns before
            // handlers run.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DrawScreenEvent?.Invoke();
            }));
        }

        /// <summary>
        /// Compiles the first entry of MetaData.ScreenList into the existing sign; the MetaData
        /// setter calls this after each assignment. The early returns for an empty list or null
        /// Data skip the draw event, while a compile failure or exception still queues it.
        /// </summary>
        public void LoadData()
        {

            if (MetaData == null)
                return;

            if (MetaData.ScreenList == null || MetaData.ScreenList.Count == 0)
                return;

            try
            {
                if (MetaData.ScreenList.First().Value.Data == null)
                {
                    return;
                }
                var screen = JsonConvert.DeserializeObject<ScreenEditorVm.ScreenMetaData>(MetaData.ScreenList.First().Value.Data.ToString());
                var compiler = new ScreenCompiler(screen, MetaData.DviSetting);
                if (compiler.Compile(out CzScreenLayoutConfig layout))
                {

                    compiler.UpdatePort(MetaData.DviSetting, layout);
                    SaveConfig(layout);
                    m_sign.GetScreenConfig().TileConfig = layout;
                    m_sign.ReadScreenStructure(layout);
                }
            }
            catch (Exception) { }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DrawScreenEvent?.Invoke();
            }));
        }


        public ScreenBodyVm GetScreenBody()
        {
            return m_drawScreen.GetScreenBody();
        }

        #region Commands
        /// <summary>
        /// Commands are created on the first read of their property and reused afterwards.
        /// </summary>
        private RelayCommand sendCommand;

        public ICommand SendCommand
        {
            get { if (sendCommand == null) { sendCommand = new RelayCommand(OnSendCommand); } return sendCommand; }
        }

        private void OnSendCommand()
        {
        }

        private RelayCommand readCommand;

        public ICommand ReadCommand
        {
            
            get { if (readCommand == null) { readCommand = new RelayCommand(OnReadCommand); } return readCommand; }
        }

        private RelayCommand saveCommand;

        public ICommand SaveCommand
        {
            get { if (saveCommand == null) { saveCommand = new RelayCommand(OnSaveCommand); } return saveCommand; }
        }
        /// <summary>
        /// Saves MetaData locally first, so the Version stamp and current screens are in MetaData
        /// when SendLayoutSetting attaches it to the config.
        /// </summary>
        private void OnSaveCommand()
        {
            SaveLocalData();
            MainHttpMethod.ReqResult rst = new MainHttpMethod.ReqResult();

            // rst is set only inside the action, so the check below sees the send result only once
            // PendingBox has run the action; otherwise it still holds the empty result created
            // above.
            MsgBoxHelper.PendingBox(WindowX, new Action(() =>
                WindowX.Dispatcher.Invoke(new Action(() =>
                {
                    // Task.Run moves the async send off the dispatcher thread before this blocks
                    // on it with Wait.
                    var rstTsk = Task.Run(async () => await SendLayoutSetting());
                    rstTsk.Wait();
                    rst = rstTsk.Result;
                }))), default(EPendingCode));



            if (rst.ErrorCode == (int)EErrorCode.OK)
            {
                MsgBoxHelper.InfoBox(WindowX, EMessageCode.SUCCESS);
            }
            else
            {
                MsgBoxHelper.WarningBox(WindowX,string.Format("{0} ErrCode : {1}",rst.ErrorMsg,rst.ErrorCode));
            }
        }

        /// <summary>
        /// Replaces MetaData.ScreenList with the current ScreenList keyed by Id, stamps Version so
        /// ReadLayoutSetting treats the data as re-editable, and writes it to
        /// NewStruct/MetaData.json. Any failure is swallowed.
        /// </summary>
        private void SaveLocalData()
        {
            try
            {
                if (MetaData.ScreenList == null)
                {
                    MetaData.ScreenList = new Dictionary<int, ScreenLayoutInfo>();
                }
                else
                {
                    // Clearing instead of merging drops screens that were deleted from ScreenList.
                    MetaData.ScreenList.Clear();
                }

                foreach (var item in ScreenList)
                {
                    MetaData.ScreenList[item.Id] = new ScreenLayoutInfo
                    {
                        Data = item.Data
                    };
                }
                MetaData.Version = "Ver 1.0";
                var json = JsonConvert.SerializeObject(MetaData, Formatting.Indented);
                File.WriteAllText(@"NewStruct/MetaData.json", json);



            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads NewStruct/MetaData.json back and assigns it through the MetaData setter, which
        /// rebuilds the lists and recompiles. LDU networks are cleared first, so addresses saved in
        /// the file are not carried over. Any read or parse failure leaves MetaData unchanged.
        /// </summary>
        public void LoadLoacalData()
        {
            try
            {
                var data = File.ReadAllText(@"NewStruct/MetaData.json");
                var setting = JsonConvert.DeserializeObject<MetaDataInfo>(data);
                // With no DviSetting the ?. makes the comparison false and nothing is cleared.
                if (setting.DviSetting?.DviSettings.Count > 0)
                {
                    foreach (var item in setting.DviSetting.DviSettings)
                    {
                        item.LDUNetworks.Clear();
                    }
                }
                MetaData = setting;
            }
            catch (Exception) { }
        }

        private RelayCommand resetCommand;

        public ICommand ResetCommand
        {
            get { if (resetCommand == null) { resetCommand = new RelayCommand(OnResetCommand); } return resetCommand; }
        }

        private RelayCommand addScreenCommand;

        public ICommand AddScreenCommand
        {
            get { if (addScreenCommand == null) { addScreenCommand = new RelayCommand(OnAddScreenCommand); } return addScreenCommand; }
        }




        /// <summary>
        /// New ids are one past the largest id in ScreenList, or 1 when it is empty; for ids 1 and
        /// 3 the new screen gets 4, so ids stay unique after deletions.
        /// </summary>
        private void OnAddScreenCommand()
        {
            int Id = 0;
            if (ScreenList.Count > 0)
            {
                Id = ScreenList.Max(t => t.Id);
            }

            ScreenList.Add(new ScreenEditorVm.Screen { Id = Id + 1 });
        }

        #region Screen Edit
        private RelayCommand<ScreenEditorVm.Screen> editScreenCommand;
        /// <summary>
        /// 编辑多屏设置
        /// </summary>
        public ICommand EditScreenCommand
        {
            get { if (editScreenCommand == null) { editScreenCommand = new RelayCommand<ScreenEditorVm.Screen>(OnEditScreenCommand); } return editScreenCommand; }
        }

        /// <summary>
        /// Opens the screen editor modally at 80% of the owner window's size, for example 800 by
        /// 640 for a 1000 by 800 owner, and afterwards recompiles and redraws the edited screen.
        /// </summary>
        private void OnEditScreenCommand(ScreenEditorVm.Screen screen)
        {
            var screenEditor = new NewScreen(screen, MetaData.DviSetting);
            screenEditor.LoadLastLayout();
            screenEditor.Owner = Window.GetWindow(WindowX);
            screenEditor.Width = screenEditor.Owner.Width * 0.8;
            screenEditor.Height = screenEditor.Owner.Height * 0.8;
            screenEditor.ShowDialog();
            // ShowDialog blocks until the editor closes, so this reload sees the edited screen
            // data.
            LoadData(screen, MetaData.DviSetting);
        }
        private RelayCommand<ScreenEditorVm.Screen> deleteScreenCommand;

        public ICommand DeleteScreenCommand
        {
            get { if (deleteScreenCommand == null) { deleteScreenCommand = new RelayCommand<ScreenEditorVm.Screen>(OnDeleteScreenCommand); } return deleteScreenCommand; }
        }

        /// <summary>
        /// Removes the screen only from ScreenList; MetaData.ScreenList keeps it until
        /// SaveLocalData rebuilds the dictionary.
        /// </summary>
        private void OnDeleteScreenCommand(ScreenEditorVm.Screen screen)
        {
            ScreenList.Remove(screen);
        }

        private RelayCommand<ScreenEditorVm.Screen> viewScreenCommand;

        public ICommand ViewScreenCommand
        {
            get { if (viewScreenCommand == null) { viewScreenCommand = new RelayCommand<ScreenEditorVm.Screen>(OnViewScreenCommand); } return viewScreenCommand; }
        }

        /// <summary>
        /// Previews a screen by compiling it into a new sign and redrawing, without changing
        /// MetaData.
        /// </summary>
        private void OnViewScreenCommand(ScreenEditorVm.Screen screen)
        {
            LoadData(screen,MetaData.DviSetting);
        }




        #endregion

        /// <summary>
        /// Asks the device to restore its layout setting inside a pending box, then shows success
        /// or the error code; local MetaData and ScreenList are not changed here.
        /// </summary>
        private void OnResetCommand()
        {
            EErrorCode rst = EErrorCode.OK;
            MsgBoxHelper.PendingBox(WindowX, new Action(() => WindowX.Dispatcher.Invoke(new Action(() =>
            {
                var task = MainHttpMethod.Instance.RestoreLayoutSetting();
                task.Wait();
                var result = task.Result;
                rst = (EErrorCode)result.ErrorCode;
            }))), default(EPendingCode));

            if (rst == EErrorCode.OK)
            {
                MsgBoxHelper.InfoBox(WindowX, EMessageCode.SUCCESS);
            }
            else
            {
                MsgBoxHelper.WarningBox(WindowX, rst);
            }
        }

        private RelayCommand editDviCommand;

        public ICommand EditDviCommand
        {
            get { return editDviCommand ?? (editDviCommand = new RelayCommand(OnEditDviCommand)); }
        }

        /// <summary>
        /// Opens the DVI editor panel on the current MetaData instance; when the editor returns,
        /// the panel is hidden, DviSettings is rebuilt from MetaData and UpdateLduEvent is raised.
        /// </summary>
        private void OnEditDviCommand()
        {
            DviModel = new DviSetting();
            // The view's DataContext must be a DviSettingVm for the setup below to work.
            var vm = DviModel.DataContext as DviSettingVm;
            vm.WindowX = WindowX;
            vm.ReturnEvent += () =>
            {
                try
                {
                    // The refresh is marshalled onto the window's dispatcher and any exception
                    // from it is swallowed.
                    WindowX.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowDvi = false;
                        UpdateDviSettings();
                        UpdateLduEvent?.Invoke();
                    }));
                }
                catch (Exception) { }



            };
            vm.SetDviSetting(MetaData);
            ShowDvi = true;
        }

        private RelayCommand<int> editLduCommand;
        public ICommand LduEditCommand
        {
            get { return editLduCommand ?? (editLduCommand = new RelayCommand<int>(OnEditLduCommand)); }
        }

        /// <summary>
        /// Finds the first LDU with this id across all DVIs and edits it in a modal dialog; if none
        /// matches, the dialog is never shown. An empty or all-zero MAC puts the dialog into edit
        /// mode. Only on OK are name, port, port count and ConnectIp copied back and UpdateLduEvent
        /// raised.
        /// </summary>
        public void OnEditLduCommand(int lduId)
        {
            LduNetworkWindow window = new LduNetworkWindow();
            window.Owner = WindowX;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var vm = window.DataContext as LduInfoVm;

            LduItemDto lduItem = null;
            foreach (var dvi in DviSettings)
            {
                lduItem = dvi.LduList.FirstOrDefault(t => t.Id == lduId);
                if (lduItem != null)
                {
                    vm.ItemInfo = lduItem;
                    if (!string.IsNullOrEmpty(lduItem.ConnectIp))
                    {
                        vm.ConnectIp.SetAddress(lduItem.ConnectIp);
                    }
                    if (string.IsNullOrEmpty(lduItem.Mac) || lduItem.Mac == "00-00-00-00-00-00")
                    {
                        vm.InEdit = true;
                    }
                    break;
                }
            }

            if (lduItem != null)
            {
                if (window.ShowDialog().GetValueOrDefault())
                {
                    lduItem.Name = vm.ItemInfo.Name;
                    lduItem.Port = vm.ItemInfo.Port;
                    lduItem.PortCount = vm.ItemInfo.PortCount;
                    lduItem.ConnectIp = vm.ItemInfo.ConnectIp;
                    UpdateLduEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// The getter never returns null, creating an empty MetaDataInfo when needed. The setter
        /// refreshes DviSettings, rebuilds ScreenList and recompiles the first screen, in that
        /// order, and usually queues a redraw.
        /// </summary>
        public MetaDataInfo MetaData
        {
            get
            {
                if (m_metaData == null)
                {
                    m_metaData = new MetaDataInfo();
                }
                return m_metaData;
            }
            set
            {
                m_metaData = value;
                UpdateDviSettings();
                UpdateScreenList();
                LoadData();
            }
        }


        /// <summary>
        /// Replacing the sign also replaces m_metaData with the sign's metadata but skips the
        /// MetaData setter, so DviSettings and ScreenList are not refreshed; a null sign keeps the
        /// old metadata.
        /// </summary>
        public JalnoRoSign Sign
        {
            get { return m_sign; }
            set
            {

                m_sign = value;
                if (m_sign != null)
                {
                    m_metaData = m_sign.GetMetaDataInfo();
                }
            }
        }

        /// <summary>
        /// Raised after LDU data changes through the DVI editor, the LDU dialog or a read.
        /// </summary>
        public event Action UpdateLduEvent;

        /// <summary>
        /// Runs ReadLayoutSetting on the window dispatcher inside a pending box; on OK it shows the
        /// not-re-editable warning when requested and queues a redraw, otherwise it shows the error
        /// code.
        /// </summary>
        private void OnReadCommand()
        {
            EErrorCode rst = EErrorCode.OK;
            string err = "";
            bool showMsg = false;
            MsgBoxHelper.PendingBox(WindowX, new Action(() => WindowX.Dispatcher.Invoke(new Action(() =>
            {

                rst = ReadLayoutSetting(out err, out showMsg);
                UpdateLduEvent?.Invoke();
            }))), default(EPendingCode));

            if (rst == EErrorCode.OK)
            {
                if(showMsg)
                {
                    MsgBoxHelper.WarningBox(WindowX, err);
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DrawScreenEvent?.Invoke();
                }));
            }
            else
            {
                MsgBoxHelper.WarningBox(WindowX, rst);
            }
        }
        /// <summary>
        /// Probes each LDU with a ConnectIp by logging in, one at a time and blocking on each
        /// request. Status starts at 4 and becomes 1 unless the login fails with ACC_NOT_MATCH,
        /// DEV_LOCK_ED or HTTP_TORN_DOWN, so any other error code still gives 1; LDUs without
        /// ConnectIp stay at 4.
        /// </summary>
        public void UpdateLduStatus()
        {
            foreach (var dvi in DviSettings)
            {
                foreach (var ldu in dvi.LduList)
                {
                    ldu.Status = 4;
                    if (!string.IsNullOrEmpty(ldu.ConnectIp))
                    {
                        var connection = new CzConnectInfo(1);
                        connection.SetConnection(ldu.ConnectIp, ldu.Port);
                        var task = MainHttpMethod.Instance.AccountLogin(connection.BaseUrl, connection.Account, MainHttpMethod.Instance.CloudUser.UserName, connection.Password);
                        task.Wait();
                        var rst  = task.Result;
                        if(rst.ErrorCode != (int)EErrorCode.ACC_NOT_MATCH && rst.ErrorCode != (int)EErrorCode.DEV_LOCK_ED && rst.ErrorCode != (int)EErrorCode.HTTP_TORN_DOWN)
                        {
                            ldu.Status = 1;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
