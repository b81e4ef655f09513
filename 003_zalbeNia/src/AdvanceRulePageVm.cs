/*
 * Backs an editing page for one advance rule: a brightness setup (manual level, an ambient-sensor
 * table or an eight-slot daily schedule), brightness limits, colour temperature and up to eight
 * power schedules. SetConfigData deserializes a stored CmConfigRuleDto into _brightConfig and
 * _powerConfig, and InitData copies those into the bindable properties. SetAdvanceSetting goes the
 * other way and rebuilds both configs from the current properties. SaveConfig and HasDataModify
 * both call it first, so the configs always reflect what the page shows. SaveConfig then
 * serializes the result and sends it through MainHttpMethod, while HasDataModify compares the
 * result with the loaded JSON.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// Slot-based values live in parallel arrays. Schedule slots use indices 0..7 and sensor rows
    /// use 0..11. The numbered properties (CheckValN, EndTimeN, BirValN, ADPercentN, EndADN) read
    /// and write element N-1.
    /// </summary>
    public class AdvanceRulePageVm : ViewModelBase
    {
        /// <summary>
        /// InitData sets exactly one of the three mode flags for each recognised mode.
        /// SetAdvanceSetting reads them in priority order: Manual first, then Auto, with everything
        /// else treated as Schedule.
        /// </summary>
        private bool _isManual;
        public bool IsManualMode
        {
            get { return _isManual; }
            set
            {
                _isManual = value;
                OnPropertyChanged("IsManualMode");
            }
        }

        private bool _isAuto;
        public bool IsAutoMode
        {
            get { return _isAuto; }
            set
            {
                _isAuto = value;
                OnPropertyChanged("IsAutoMode");
            }
        }

        private bool _isSchedule;
        public bool IsScheduleMode
        {
            get { return _isSchedule; }
            set
            {
                // Leaving schedule mode clears every slot flag directly on the array, bypassing
                // the CheckVal ordering guard. A change notification is raised for each slot so
                // the check boxes redraw.
                _isSchedule = value;
                if(value == false && _ckbValue != null)
                {
                    for (int i = 0; i < _ckbValue.Length; i++)
                    {
                        _ckbValue[i] = false;
                        OnPropertyChanged($"CheckVal{i + 1}");
                    }
                }
                OnPropertyChanged("IsScheduleMode");
            }
        }


        /// <summary>
        /// Enable flags for the eight brightness schedule slots. The constructor allocates the
        /// array before anything else, because the CheckVal getters index it without a null check.
        /// </summary>
        private bool[] _ckbValue;

        public bool CheckVal1
        {
            get { return _ckbValue[0]; }
            set
            {
                // Unchecking slot 1 is refused while slot 2 is still checked, and the same holds
                // for each slot and its successor. Checked slots can therefore only be cleared
                // from the last one backwards. A refused change returns without storing the value
                // or raising a notification.
                if(value == false)
                {
                    if (_ckbValue[1] == true)
                        return;
                }
                _ckbValue[0] = value;
                OnPropertyChanged("CheckVal1");
            }
        }

        public bool CheckVal2
        {
            get { return _ckbValue[1]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[2] == true)
                        return;
                }
                _ckbValue[1] = value;
                OnPropertyChanged("CheckVal2");
            }
        }

        public bool CheckVal3
        {
            get { return _ckbValue[2]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[3] == true)
                        return;
                }
                _ckbValue[2] = value;
                OnPropertyChanged("CheckVal3");
            }
        }
        public bool CheckVal4
        {
            get { return _ckbValue[3]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[4] == true)
                        return;
                }
                _ckbValue[3] = value;
                OnPropertyChanged("CheckVal4");
            }
        }

        public bool CheckVal5
        {
            get { return _ckbValue[4]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[5] == true)
                        return;
                }
                _ckbValue[4] = value;
                OnPropertyChanged("CheckVal5");
            }
        }
        public bool CheckVal6
        {
            get { return _ckbValue[5]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[6] == true)
                        return;
                }
                _ckbValue[5] = value;
                OnPropertyChanged("CheckVal6");
            }
        }

        public bool CheckVal7
        {
            get { return _ckbValue[6]; }
            set
            {
                if (value == false)
                {
                    if (_ckbValue[7] == true)
                        return;
                }
                _ckbValue[6] = value;
                OnPropertyChanged("CheckVal7");
            }
        }
        public bool CheckVal8
        {
            get { return _ckbValue[7]; }
            set
            {
                // The last slot has no successor, so it can always be unchecked.
                _ckbValue[7] = value;
                OnPropertyChanged("CheckVal8");
            }
        }

        /// <summary>
        /// Time of day as an HHMM integer (830 means 08:30). Only slot 0 has its own start time.
        /// SetAdvanceSetting gives every later slot the previous slot's end time as its start.
        /// </summary>
        private int _startTime;
        public int StartTime1
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged("StartTime1");
            }
        }

        /// <summary>
        /// End times of the eight schedule slots, also in HHMM form. The constructor fills them
        /// with 2359 (23:59).
        /// </summary>
        private int[] _endTime;
        public int EndTime1
        {
            get { return _endTime[0]; }
            set
            {
                _endTime[0] = value;
                OnPropertyChanged("EndTime1");
            }
        }
        public int EndTime2
        {
            get { return _endTime[1]; }
            set
            {
                _endTime[1] = value;
                OnPropertyChanged("EndTime2");
            }
        }
        public int EndTime3
        {
            get { return _endTime[2]; }
            set
            {
                _endTime[2] = value;
                OnPropertyChanged("EndTime3");
            }
        }
        public int EndTime4
        {
            get { return _endTime[3]; }
            set
            {
                _endTime[3] = value;
                OnPropertyChanged("EndTime4");
            }
        }
        public int EndTime5
        {
            get { return _endTime[4]; }
            set
            {
                _endTime[4] = value;
                OnPropertyChanged("EndTime5");
            }
        }
        public int EndTime6
        {
            get { return _endTime[5]; }
            set
            {
                _endTime[5] = value;
                OnPropertyChanged("EndTime6");
            }
        }
        public int EndTime7
        {
            get { return _endTime[6]; }
            set
            {
                _endTime[6] = value;
                OnPropertyChanged("EndTime7");
            }
        }
        public int EndTime8
        {
            get { return _endTime[7]; }
            set
            {
                _endTime[7] = value;
                OnPropertyChanged("EndTime8");
            }
        }

        /// <summary>
        /// Brightness choices for the schedule combo boxes. Entry 0 has OptionValue 0 and a
        /// localized label, and entries 1..100 show "i%".
        /// </summary>
        private List<CmbBindingModel> _briOptions;
        public List<CmbBindingModel> BriOption
        {
            get { return _briOptions; }
            set
            {
                _briOptions = value;
                OnPropertyChanged("BriOption");
            }
        }

        /// <summary>
        /// Selected brightness option for each schedule slot. An entry stays null when InitData
        /// finds no option whose value matches the stored brightness.
        /// </summary>
        private CmbBindingModel[] _selBri;
        public CmbBindingModel BirVal1
        {
            get { return _selBri[0]; }
            set
            {
                _selBri[0] = value;
                OnPropertyChanged("BirVal1");
            }
        }

        public CmbBindingModel BirVal2
        {
            get { return _selBri[1]; }
            set
            {
                _selBri[1] = value;
                OnPropertyChanged("BirVal2");
            }
        }

        public CmbBindingModel BirVal3
        {
            get { return _selBri[2]; }
            set
            {
                _selBri[2] = value;
                OnPropertyChanged("BirVal3");
            }
        }

        public CmbBindingModel BirVal4
        {
            get { return _selBri[3]; }
            set
            {
                _selBri[3] = value;
                OnPropertyChanged("BirVal4");
            }
        }

        public CmbBindingModel BirVal5
        {
            get { return _selBri[4]; }
            set
            {
                _selBri[4] = value;
                OnPropertyChanged("BirVal5");
            }
        }
        public CmbBindingModel BirVal6
        {
            get { return _selBri[5]; }
            set
            {
                _selBri[5] = value;
                OnPropertyChanged("BirVal6");
            }
        }

        public CmbBindingModel BirVal7
        {
            get { return _selBri[6]; }
            set
            {
                _selBri[6] = value;
                OnPropertyChanged("BirVal7");
            }
        }

        public CmbBindingModel BirVal8
        {
            get { return _selBri[7]; }
            set
            {
                _selBri[7] = value;
                OnPropertyChanged("BirVal8");
            }
        }

        private ObservableCollection<CmbBindingModel> _percentOptions;
        public ObservableCollection<CmbBindingModel> PercentOption
        {
            get { return _percentOptions; }
            set
            {
                _percentOptions = value;
                OnPropertyChanged("PercentOption");
            }
        }

        private ObservableCollection<CmbBindingModel> _adOptions;
        public ObservableCollection<CmbBindingModel> ADOption
        {
            get { return _adOptions; }
            set
            {
                _adOptions = value;
                OnPropertyChanged("ADOption");
            }
        }
        /// <summary>
        /// Brightness percentage for each of the twelve sensor rows, defaulting to 100. These
        /// setters store the value without raising a change notification.
        /// </summary>
        private int[] _adPercent = new int[] { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
        public int ADPercent1
        {
            get { return _adPercent[0]; }
            set { _adPercent[0] = value; }
        }
        public int ADPercent2
        {
            get { return _adPercent[1]; }
            set { _adPercent[1] = value; }
        }

        public int ADPercent3
        {
            get { return _adPercent[2]; }
            set { _adPercent[2] = value; }
        }
        public int ADPercent4
        {
            get { return _adPercent[3]; }
            set { _adPercent[3] = value; }
        }
        public int ADPercent5
        {
            get { return _adPercent[4]; }
            set { _adPercent[4] = value; }
        }
        public int ADPercent6
        {
            get { return _adPercent[5]; }
            set { _adPercent[5] = value; }
        }
        public int ADPercent7
        {
            get { return _adPercent[6]; }
            set { _adPercent[6] = value; }
        }
        public int ADPercent8
        {
            get { return _adPercent[7]; }
            set { _adPercent[7] = value; }
        }
        public int ADPercent9
        {
            get { return _adPercent[8]; }
            set { _adPercent[8] = value; }
        }
        public int ADPercent10
        {
            get { return _adPercent[9]; }
            set { _adPercent[9] = value; }
        }
        public int ADPercent11
        {
            get { return _adPercent[10]; }
            set { _adPercent[10] = value; }
        }
        public int ADPercent12
        {
            get { return _adPercent[11]; }
            set { _adPercent[11] = value; }
        }
        /// <summary>
        /// Upper sensor (AD) bound of each of the twelve rows. The values are kept strictly
        /// ascending, and each starts at 255.
        /// </summary>
        private int[] _endAD = new int[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
        public int EndAD1
        {
            get { return _endAD[0]; }
            set
            {
                // A new bound must be above the previous row's bound (above 0 for the first row)
                // and no higher than the next row's bound. The notification is raised even when
                // the value is rejected, so the control re-reads the stored value. Because all
                // rows start at 255, EndAD2 = 200 is refused until EndAD1 has been lowered below
                // 200.
                if(value > 0 && value <= _endAD[1])
                {
                    _endAD[0] = value;
                }
                OnPropertyChanged("EndAD1");
            }
        }
        public int EndAD2
        {
            get { return _endAD[1]; }
            set
            {
                // Example: with bounds 80, 255, 255, setting 150 is accepted (80 < 150 ≤ 255), but
                // 60 is rejected because it is not above 80.
                if (value > _endAD[0] && value <= _endAD[2])
                {
                    _endAD[1] = value;
                }
                OnPropertyChanged("EndAD2");
            }
        }
        public int EndAD3
        {
            get { return _endAD[2]; }
            set
            {
                if (value > _endAD[1] && value <= _endAD[3])
                {
                    _endAD[2] = value;
                }
                OnPropertyChanged("EndAD3");
            }
        }
        public int EndAD4
        {
            get { return _endAD[3]; }
            set
            {
                if (value > _endAD[2] && value <= _endAD[4])
                {
                    _endAD[3] = value;
                }
                OnPropertyChanged("EndAD4");
            }
        }
        public int EndAD5
        {
            get { return _endAD[4]; }
            set
            {
                if (value > _endAD[3] && value <= _endAD[5])
                {
                    _endAD[4] = value;
                }
                OnPropertyChanged("EndAD5");
            }
        }
        public int EndAD6
        {
            get { return _endAD[5]; }
            set
            {
                if (value > _endAD[4] && value <= _endAD[6])
                {
                    _endAD[5] = value;
                }
                OnPropertyChanged("EndAD6");
            }
        }
        public int EndAD7
        {
            get { return _endAD[6]; }
            set
            {
                if (value > _endAD[5] && value <= _endAD[7])
                {
                    _endAD[6] = value;
                }
                OnPropertyChanged("EndAD7");
            }
        }
        public int EndAD8
        {
            get { return _endAD[7]; }
            set
            {
                if (value > _endAD[6] && value <= _endAD[8])
                {
                    _endAD[7] = value;
                }
                OnPropertyChanged("EndAD8");
            }
        }
        public int EndAD9
        {
            get { return _endAD[8]; }
            set
            {
                if (value > _endAD[7] && value <= _endAD[9])
                {
                    _endAD[8] = value;
                }
                OnPropertyChanged("EndAD9");
            }
        }
        public int EndAD10
        {
            get { return _endAD[9]; }
            set
            {
                if (value > _endAD[8] && value <=  _endAD[10])
                {
                    _endAD[9] = value;
                }
                OnPropertyChanged("EndAD10");
            }
        }
        public int EndAD11
        {
            get { return _endAD[10]; }
            set
            {
                if (value > _endAD[9] && value <= _endAD[11])
                {
                    _endAD[10] = value;
                }
                OnPropertyChanged("EndAD11");
            }
        }
        public int EndAD12
        {
            get { return _endAD[11]; }
            set
            {
                // The last row has no successor, so its ceiling is the fixed sensor maximum of
                // 255.
                if (value > _endAD[10] && value <= 255)
                {
                    _endAD[11] = value;
                }
                OnPropertyChanged("EndAD12");
            }
        }

        private int _manualBri;
        public int ManualBri
        {
            get { return _manualBri; }
            set
            {
                // Values below 1 are ignored without any notification.
                if(value >= 1)
                {
                    _manualBri = value;
                    OnPropertyChanged("ManualBri");
                }
            }
        }

        private int _minBri;
        public int MinBri
        {
            get { return _minBri; }
            set
            {
                // The minimum must lie in 0..MaxBri. Until MaxBri has been set above 0, only 0 is
                // accepted.
                if(value >= 0 &&  value <= _maxBri)
                {
                    _minBri = value;
                    OnPropertyChanged("MinBri");
                }                      
            }
        }

        private int _maxBri;
        public int MaxBri
        {
            get { return _maxBri; }
            set
            {
                // The maximum must lie between the current MinBri and MaxLevel.
                if(value >=  _minBri && value <= MaxLevel)
                {
                    _maxBri = value;
                    OnPropertyChanged("MaxBri");
                }
            }
        }
        /// <summary>
        /// Upper bound for MaxBri. The constructor sets it to 100, before InitData assigns MaxBri.
        /// </summary>
        public int MaxLevel { get; set; }

        private int _redTemp;
        public int RedTemp
        {
            get { return _redTemp; }
            set
            {
                _redTemp = value;
                OnPropertyChanged("RedTemp");
            }
        }

        private int _greenTemp;
        public int GreenTemp
        {
            get { return _greenTemp; }
            set
            {
                _greenTemp = value;
                OnPropertyChanged("GreenTemp");
            }
        }

        private int _blueTemp;
        public int BlueTemp
        {
            get { return _blueTemp; }
            set
            {
                _blueTemp = value;
                OnPropertyChanged("BlueTemp");
            }
        }

        /// <summary>
        /// Always holds eight rows after InitData. Only rows whose IsEnable is true are written
        /// back to _powerConfig by SetAdvanceSetting.
        /// </summary>
        private ObservableCollection<PowerScheduleDto> _powerSchedules;
        public ObservableCollection<PowerScheduleDto> PowerScheduleList
        {
            get { return _powerSchedules; }
            set
            {
                _powerSchedules = value;
                OnPropertyChanged("PowerScheduleList");
            }
        }

        private string _ruleName;
        public string RuleName
        {
            get { return _ruleName; }
            set
            {
                _ruleName = value;
                OnPropertyChanged("RuleName");
            }
        }

        /// <summary>
        /// Working copies of the two parts of the rule. SetAdvanceSetting replaces _brightConfig
        /// with a new object but only replaces the Schedules list inside _powerConfig.
        /// </summary>
        private CzBrightConfig _brightConfig;
        private CzPowerConfig _powerConfig;

        private bool _isEdit;
        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        /// <summary>
        /// The rule being edited. Its ConfigJson and RuleName are the baseline for HasDataModify.
        /// An empty RuleId makes SaveConfig send an Add instead of a Modify.
        /// </summary>
        private CmConfigRuleDto _initObj;
        public AdvanceRulePageVm()
        {
            // The arrays are allocated first because property setters called later, including
            // those inside InitData, index them.
            _ckbValue = new bool[8];
            _endTime = new int[] { 2359, 2359, 2359, 2359, 2359, 2359, 2359, 2359 };
            _selBri = new CmbBindingModel[8];
            MaxLevel = 100;
            IsEdit = true;
            PowerScheduleList = new ObservableCollection<PowerScheduleDto>();
            BriOption = new List<CmbBindingModel>();
            PercentOption = new ObservableCollection<CmbBindingModel>();
            ADOption = new ObservableCollection<CmbBindingModel>();
            _brightConfig = new CzBrightConfig();
            _powerConfig = new CzPowerConfig();
            _initObj = new CmConfigRuleDto();
            // A new rule starts with the RulePara config type and no screens. It keeps them unless
            // SetConfigData supplies another object.
            _initObj.ConfigType = (byte)EConfigType.RulePara;
            _initObj.Screens = new List<DataItemDto>();
            // Fills the option lists and the page from the default configs created just above.
            InitData();
        }

        /// <summary>
        /// Rebuilds the option lists and copies _brightConfig and _powerConfig into the properties.
        /// It calls several setters directly, so their validation rules also apply to loaded data.
        /// If BrightMode matches none of the three modes, the mode flags are left as they were.
        /// </summary>
        public void InitData()
        {
            BriOption.Clear();
            PercentOption.Clear();
            ADOption.Clear();
            // Brightness option 0 gets a localized label from ResourceHelper. In SetAdvanceSetting
            // a selected value of 0 marks that schedule slot as Manual.
            BriOption.Add(new CmbBindingModel() { OptionValue = 0, DisplayName = ResourceHelper.GetString("Key_自动") });
            for (int i = 1; i <= 100; i++)
            {
                BriOption.Add(new CmbBindingModel() { OptionValue = i, DisplayName = $"{i}%" });
            }
            for (int i = 1; i <= 100; i++)
            {
                PercentOption.Add(new CmbBindingModel() { OptionValue = i, DisplayName = i.ToString() });
            }
            for (int i = 1; i <= 255; i++)
            {
                ADOption.Add(new CmbBindingModel() { OptionValue = i, DisplayName = i.ToString() });
            }
            // Manual mode goes through the ManualBri setter, so a stored brightness below 1 leaves
            // the previous value in place. Setting IsScheduleMode to false here also clears all
            // slot check boxes.
            if (_brightConfig.BrightMode == (byte)EBrightMode.Manual)
            {
                ManualBri = _brightConfig.Brightness;
                IsManualMode = true;
                IsScheduleMode = false;
                IsAutoMode = false;
            }
            else if (_brightConfig.BrightMode == (byte)EBrightMode.AutoSense)
            {
                IsManualMode = false;
                IsScheduleMode = false;
                IsAutoMode = true;
                // Copies each stored sensor row's bound and percentage into the arrays. Rows past
                // the stored count keep their current values, such as the 255 and 100 defaults.
                for (int i = 0; i < _brightConfig.BrightADTables.Count; i++)
                {
                    _adPercent[i] = 100;
                    _endAD[i] = 255;
                    _endAD[i] = _brightConfig.BrightADTables[i].MaxAdValue;
                    _adPercent[i] = _brightConfig.BrightADTables[i].Brightness;

                    OnPropertyChanged($"EndAD{i + 1}");
                    OnPropertyChanged($"ADEndVal{i + 1}");
                    OnPropertyChanged($"ADPercent{i + 1}");
                }
            }
            else if (_brightConfig.BrightMode == (byte)EBrightMode.Schedule)
            {
                IsManualMode = false;
                IsScheduleMode = true;
                IsAutoMode = false;
                // All eight slots are visited, so a slot with no stored entry is shown unchecked.
                // The flags are written to the array directly, so the CheckVal ordering guard is
                // not applied during loading.
                for (int i = 0; i < 8; i++)
                {
                    _ckbValue[i] = false;
                    if (_brightConfig.BrightSchedules != null && i < _brightConfig.BrightSchedules.Count)
                    {
                        var data = _brightConfig.BrightSchedules[i];
                        _ckbValue[i] = data.Enable == 1;
                        if (_ckbValue[i])
                        {
                            DateTime startDt;
                            // Only slot 0's start time is read back, because the other start times
                            // are derived from the previous end. For example, "08:30" parses to
                            // hour 8 and minute 30 and becomes 8*100+30 = 830. Times are parsed
                            // only for enabled slots.
                            if (i == 0 && DateTime.TryParse(data.StartTime, out startDt))
                            {
                                StartTime1 = startDt.Hour * 100 + startDt.Minute;                               
                            }
                            DateTime endDt;
                            if (DateTime.TryParse(data.FinishTime, out endDt))
                            {
                                _endTime[i] = endDt.Hour * 100 + endDt.Minute;
                                OnPropertyChanged($"EndTime{i + 1}");
                            }                            
                        }
                        // The brightness selection is restored even for disabled slots. With no
                        // match, FirstOrDefault leaves the slot null.
                        _selBri[i] = BriOption.FirstOrDefault(x => (int)x.OptionValue == data.Brightness);
                        OnPropertyChanged($"BirVal{i + 1}");
                    }
                    OnPropertyChanged($"CheckVal{i + 1}");
                }
            }
            // MaxBri is assigned before MinBri because MinBri is checked against the current
            // maximum. From a fresh page (min 0, max 0), limits of 10..80 load as follows: max 80
            // passes 0 ≤ 80 ≤ 100, then min 10 passes 10 ≤ 80. In the reverse order, min 10 would
            // be rejected against a maximum of 0.
            MaxBri = _brightConfig.BrightLimit.MaxBrightLimit;
            MinBri = _brightConfig.BrightLimit.MinBrightLimit;

            BlueTemp = _brightConfig.ColorTemperature.Blue;
            GreenTemp = _brightConfig.ColorTemperature.Green;
            RedTemp = _brightConfig.ColorTemperature.Red;

            // Stored power schedules fill the first rows in order. Rows past the stored count get
            // a default of today, 0 to 2359, so the list always has eight entries.
            PowerScheduleList.Clear();
            for (int i = 0; i < 8; i++)
            {
                PowerScheduleDto item;
                if(_powerConfig.Schedules != null && i < _powerConfig.Schedules.Count)
                {
                    item = new PowerScheduleDto(_powerConfig.Schedules[i]);
                }
                else
                {
                    item = new PowerScheduleDto();
                    item.OnDate = item.EndDate = DateTime.Today;
                    item.StartTime = 0;
                    item.EndTime = 2359;
                }
                PowerScheduleList.Add(item);
            }
        }

        /// <summary>
        /// Returns DataNotAvailable for a missing rule name or when no brightness mode is selected.
        /// Otherwise it returns the server's result code. It blocks the calling thread until the
        /// HTTP request finishes.
        /// </summary>
        public EErrorCode SaveConfig()
        {
            if(string.IsNullOrEmpty(RuleName))
            {
                return EErrorCode.DataNotAvailable;
            }
            SetAdvanceSetting();
            // SetAdvanceSetting has just produced eight schedule items whenever IsScheduleMode is
            // set. The mode falls back to Schedule when neither Manual nor Auto is set, so an
            // empty list here means none of the three mode flags was set.
            if(_brightConfig.BrightMode == (byte)EBrightMode.Schedule && _brightConfig.BrightSchedules.Count < 1)
            {
                return EErrorCode.DataNotAvailable;
            }
            _initObj.RuleName = RuleName;
            var ruleData = new CmAdvanceConfig() { Bright = _brightConfig, PowerSchedule = _powerConfig };
            // _initObj is updated before the request is sent, so later HasDataModify calls compare
            // against this JSON.
            _initObj.ConfigJson = SerializerHelper.SerializeToString(ruleData);
            ConfigRuleParam param = new ConfigRuleParam();
            param.OperType = (int)EOperationType.Modify;
            param.RuleId = _initObj.RuleId;
            // A rule without an id is sent as an Add, and any other rule as a Modify.
            if (string.IsNullOrEmpty(_initObj.RuleId))
            {
                param.OperType = (int)EOperationType.Add;
            }            
            param.ConfigJson = _initObj.ConfigJson;
            param.ConfigType = _initObj.ConfigType;
            param.RuleName = _initObj.RuleName;
            // ScreenIds is sent as a JSON list of integers converted from each screen's ItemId.
            param.ScreenIds = SerializerHelper.SerializeToString(_initObj.Screens.Select(p => ConvertHelper.ToInt32(p.ItemId)).ToList());
            Task<EErrorCode> ret = MainHttpMethod.Instance.ManageConfigRule(param);
            // Wait blocks until the task completes, so this method must run where blocking on the
            // HTTP call is acceptable.
            ret.Wait();
            return ret.Result;
        }

        /// <summary>
        /// A Search opens the rule read-only. An Add keeps the current object and page state, while
        /// Search and Modify load the given rule.
        /// </summary>
        public void SetConfigData(EOperationType operType, CmConfigRuleDto data)
        {
            if (operType == EOperationType.Search)
            {
                IsEdit = false;
            }
            else
            {
                IsEdit = true;
            }
            if (operType != EOperationType.Add)
            {
                _initObj = data;
                RuleName = data.RuleName;
                var ruleData = SerializerHelper.DeserializeToObject<CmAdvanceConfig>(data.ConfigJson);
                // Missing or unparsable JSON and missing sections are replaced by empty config
                // objects, so InitData always has both configs to read.
                if(ruleData == null)
                {
                    ruleData = new CmAdvanceConfig();
                }
                if(ruleData.Bright == null)
                {
                    ruleData.Bright = new CzBrightConfig();
                }
                if(ruleData.PowerSchedule == null)
                {
                    ruleData.PowerSchedule = new CzPowerConfig();
                }
                _brightConfig = ruleData.Bright;
                _powerConfig = ruleData.PowerSchedule;
                InitData();
            }
        }

        /// <summary>
        /// A read-only page always reports no change. Otherwise the check rebuilds the configs
        /// (replacing _brightConfig as a side effect) and compares the resulting JSON and the rule
        /// name with the loaded baseline.
        /// </summary>
        public bool HasDataModify()
        {
            bool isModify = false;
            if (!IsEdit)
            {
                return isModify;
            }
            SetAdvanceSetting();
            var ruleData = new CmAdvanceConfig() { Bright = _brightConfig, PowerSchedule = _powerConfig };
            string newJson = SerializerHelper.SerializeToString(ruleData);
            if (_initObj.ConfigJson != newJson || _initObj.RuleName != RuleName)
            {
                isModify = true;
            }
            return isModify;
        }

        /// <summary>
        /// Returns -1 when the row's bound already equals adValue, otherwise adValue - 1. step must
        /// be in 0..11 because the array is indexed directly.
        /// </summary>
        public int ChangeADStep(int step, int adValue)
        {
            if (_endAD[step] == adValue)
            {
                return -1;
            }
            return adValue - 1;           
        }

        /// <summary>
        /// Steps past the twelve rows return the 255 sensor maximum. step must not be negative.
        /// </summary>
        public int GetEndADValue(int step)
        {
            if(step < _endAD.Length)
            {
                return _endAD[step];
            }
            return 255;
        }

        /// <summary>
        /// Steps past the twelve rows return the 100 default. step must not be negative.
        /// </summary>
        public int GetPercentValue(int step)
        {
            if (step < _adPercent.Length)
            {
                return _adPercent[step];
            }
            return 100;
        }

        /// <summary>
        /// Converts the page state into a new brightness config and a new set of power schedules.
        /// Callers read _brightConfig and _powerConfig right after it. ManualBri, the limits and
        /// the colour temperature are stored whatever the mode.
        /// </summary>
        private void SetAdvanceSetting()
        {
            
            var data = new CzBrightConfig();
            data.Brightness = ManualBri;
            // Manual wins over Auto, and Schedule is the fallback, so this yields Schedule even
            // when no mode flag is set.
            data.BrightMode = IsManualMode ? (byte)EBrightMode.Manual :
                IsAutoMode ? (byte)EBrightMode.AutoSense : (byte)EBrightMode.Schedule;
            if (IsScheduleMode)
            {
                data.BrightSchedules = new List<CzBrightScheduleItem>();
                for (int i = 0; i < 8; i++)
                {
                    // Times are written as "HH:mm" from the HHMM integers; for example, 2359 gives
                    // 23/100 = 23 and 2359%100 = 59, so "23:59". A slot with no selection takes
                    // brightness 0.
                    var item = new CzBrightScheduleItem()
                    {
                        Index = i,
                        Enable = (byte)(_ckbValue[i] ? 1 : 0),
                        FinishTime = $"{_endTime[i] / 100:D2}:{_endTime[i] % 100:D2}",
                        Brightness = (int)(_selBri[i]?.OptionValue ?? 0),
                        BrightMode = ((byte)EBrightMode.AutoSense),
                    };
                    // Slot 0 uses StartTime1, and every later slot starts at the previous slot's
                    // end. The eight slots therefore follow each other without gaps.
                    if (i == 0)
                    {
                        item.StartTime = $"{StartTime1 / 100:D2}:{StartTime1 % 100:D2}";
                    }
                    else
                    {
                        item.StartTime = $"{_endTime[i-1] / 100:D2}:{_endTime[i-1] % 100:D2}";
                    }
                    // A brightness of 0 (the first option, or no selection) marks the slot Manual.
                    // Every other value keeps AutoSense.
                    if(item.Brightness == 0)
                    {
                        item.BrightMode = (byte)EBrightMode.Manual;
                    }
                    data.BrightSchedules.Add(item);
                }
            }
            else
            {
                data.BrightSchedules = new List<CzBrightScheduleItem>();
            }
            
            // Rows run from the previous row's bound (0 for the first row) up to their own bound.
            // For example, bounds 80, 160, 255 give the rows 0-80, 80-160 and 160-255.
            if (IsAutoMode)
            {
                data.BrightADTables = new List<CzBrightADItem>();
                for (int i = 0; i < 12; i++)
                {                    
                    if(i == 0)
                    {
                        data.BrightADTables.Add(new CzBrightADItem()
                        {
                            Brightness = _adPercent[i],
                            MinAdValue = 0,
                            MaxAdValue = _endAD[i],
                        });
                    }
                    else
                    {
                        data.BrightADTables.Add(new CzBrightADItem()
                        {
                            Brightness = _adPercent[i],
                            MinAdValue = _endAD[i - 1],
                            MaxAdValue = _endAD[i],
                        });
                    }
                    // Output stops after the first row whose bound is 255, so rows still at the
                    // 255 default beyond it are not written.
                    if(_endAD[i] == 255)
                    {
                        break;  
                    }
                }
            }
            else
            {
                data.BrightADTables = new List<CzBrightADItem>();
            }

            // BrightLimit and ColorTemperature are used directly on a new CzBrightConfig, so its
            // constructor must create them.
            data.BrightLimit.MaxBrightLimit = MaxBri;
            data.BrightLimit.MinBrightLimit = MinBri;
            data.ColorTemperature.Blue = BlueTemp;
            data.ColorTemperature.Green = GreenTemp;
            data.ColorTemperature.Red = RedTemp;
            // The new object replaces the previous brightness config entirely.
            _brightConfig = data;


            // Only enabled rows are kept, so positions shift on reload. If rows 0 and 2 are
            // enabled, InitData later puts them in rows 0 and 1 and fills the rest with defaults.
            _powerConfig.Schedules = new List<CzSchedulePowerRule>();
            for (int i = 0; i < PowerScheduleList.Count; i++)
            {
                if(PowerScheduleList[i].IsEnable)
                {
                    _powerConfig.Schedules.Add(PowerScheduleList[i].ToModel());
                }
            }
        }
    }
}
