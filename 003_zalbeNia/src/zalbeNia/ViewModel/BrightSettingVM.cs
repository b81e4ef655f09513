/*
 * Edits a screen's brightness settings and sends them to the device over HTTP. InitOptions fills
 * the brightness choices, then RefreshBrightness copies the current screen's stored BrightConfig
 * into the bindable properties. SetBrightValue packs those properties into a CzBrightConfig and
 * sends it; on success it stores the returned config and refreshes again. Brightness follows one
 * of three modes: auto, where an AD table maps AD ranges to brightness; manual, with one value; or
 * schedule, with eight time slots. ChangeStartAD, NewAdItem and RemoveAdStep keep neighbouring AD
 * rows joined while the table is edited, and ComponentOperVM separately wraps the system reset
 * request.
 */
using jalnoRo;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.Common;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// Holds the eight schedule slots in parallel arrays indexed 0 to 7: _ckbValue for enable,
    /// _endTime for end time and _selBri for brightness. Each numbered CheckVal, EndTime and BirVal
    /// property exposes one element, so the arrays must exist before any binding reads them.
    /// </summary>
    public class BrightSettingVM : ViewModelBase
    {
        #region BrightNess

        bool _isManual;
        bool _isAuto;
        bool _isSchedule;
        bool[] _ckbValue;
        /// <summary>
        /// _startTime and _endTime hold clock times as HHMM integers, e.g. 830 for 08:30. Only slot
        /// 1 has its own start time; each later slot starts at the previous slot's end.
        /// </summary>
        int _startTime;
        int[] _endTime;
        List<CmbBindingModel> _briOptions;
        CmbBindingModel[] _selBri;
        /// <summary>
        /// startAd and endAd bound the AD scale at 0 and 255. endAd also marks the row that closes
        /// the table and is the default end of new rows.
        /// </summary>
        int startAd = 0;
        int endAd = 255;

        public string Title { get; set; }

        public Boolean IsManualMode
        {
            get => _isManual; set
            {
                _isManual = value; OnPropertyChanged("IsManualMode");
            }
        }
        public Boolean IsAutoMode
        {
            get => _isAuto; set
            {
                _isAuto = value; OnPropertyChanged("IsAutoMode");
            }
        }
        public Boolean IsScheduleMode
        {
            get => _isSchedule;
            set
            {
                _isSchedule = value;
                // Leaving schedule mode unchecks every slot and notifies each CheckVal property,
                // so switching back starts with all slots off.
                if (!value && _ckbValue != null)
                {
                    for (var k = 0; k < _ckbValue.Length; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("IsScheduleMode");
            }
        }


        /// <summary>
        /// Unchecking a slot also unchecks every later slot, so the enabled slots always form an
        /// unbroken run from slot 1. CheckVal2 to CheckVal7 follow the same pattern with the loop
        /// starting one slot later, and CheckVal8 has no later slot to clear.
        /// </summary>
        public Boolean CheckVal1
        {
            get => _ckbValue[0]; set
            {
                _ckbValue[0] = value;
                if (!_ckbValue[0])
                {
                    for (var k = 1; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal1");
            }
        }
        public Boolean CheckVal2
        {
            get => _ckbValue[1]; set
            {
                _ckbValue[1] = value;
                if (!_ckbValue[1])
                {
                    for (var k = 2; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal2");
            }
        }
        public Boolean CheckVal3
        {
            get => _ckbValue[2]; set
            {
                _ckbValue[2] = value;
                if (!_ckbValue[2])
                {
                    for (var k = 3; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal3");
            }
        }
        public Boolean CheckVal4
        {
            get => _ckbValue[3]; set
            {
                _ckbValue[3] = value;
                if (!_ckbValue[3])
                {
                    for (var k = 4; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal4");
            }
        }
        public Boolean CheckVal5
        {
            get => _ckbValue[4]; set
            {
                _ckbValue[4] = value;
                if (!_ckbValue[4])
                {
                    for (var k = 5; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal5");
            }
        }
        public Boolean CheckVal6
        {
            get => _ckbValue[5]; set
            {
                _ckbValue[5] = value;
                if (!_ckbValue[5])
                {
                    for (var k = 6; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal6");
            }
        }
        public Boolean CheckVal7
        {
            get => _ckbValue[6]; set
            {
                _ckbValue[6] = value;
                if (!_ckbValue[6])
                {
                    for (var k = 7; k < 8; k++)
                    {
                        _ckbValue[k] = false;
                        OnPropertyChanged("CheckVal" + (k + 1));
                    }
                }
                OnPropertyChanged("CheckVal7");
            }
        }
        public Boolean CheckVal8
        {
            get => _ckbValue[7]; set
            {
                _ckbValue[7] = value;
                OnPropertyChanged("CheckVal8");
            }
        }

        public int StartTime1
        {
            get => _startTime; set
            {
                _startTime = value; OnPropertyChanged("StartTime1");
            }
        }

        public int EndTime1
        {
            get => _endTime[0]; set
            {
                _endTime[0] = value; OnPropertyChanged("EndTime1");
            }
        }
        public int EndTime2
        {
            get => _endTime[1]; set
            {
                _endTime[1] = value; OnPropertyChanged("EndTime2");
            }
        }
        public int EndTime3
        {
            get => _endTime[2]; set
            {
                _endTime[2] = value; OnPropertyChanged("EndTime3");
            }
        }
        public int EndTime4
        {
            get => _endTime[3]; set
            {
                _endTime[3] = value; OnPropertyChanged("EndTime4");
            }
        }
        public int EndTime5
        {
            get => _endTime[4]; set
            {
                _endTime[4] = value; OnPropertyChanged("EndTime5");
            }
        }
        public int EndTime6
        {
            get => _endTime[5]; set
            {
                _endTime[5] = value; OnPropertyChanged("EndTime6");
            }
        }
        public int EndTime7
        {
            get => _endTime[6]; set
            {
                _endTime[6] = value; OnPropertyChanged("EndTime7");
            }
        }
        public int EndTime8
        {
            get => _endTime[7]; set
            {
                _endTime[7] = value; OnPropertyChanged("EndTime8");
            }
        }
        /// <summary>
        /// Filled by InitOptions. The BirVal selections are looked up in this list, so they stay
        /// null until it is filled.
        /// </summary>
        public List<CmbBindingModel> BriOption
        {
            get => _briOptions; set
            {
                _briOptions = value; OnPropertyChanged("BriOption");
            }
        }
        public CmbBindingModel BirVal1
        {
            get => _selBri[0]; set
            {
                _selBri[0] = value; OnPropertyChanged("BirVal1");
            }
        }
        public CmbBindingModel BirVal2
        {
            get => _selBri[1]; set
            {
                _selBri[1] = value; OnPropertyChanged("BirVal2");
            }
        }
        public CmbBindingModel BirVal3
        {
            get => _selBri[2]; set
            {
                _selBri[2] = value; OnPropertyChanged("BirVal3");
            }
        }
        public CmbBindingModel BirVal4
        {
            get => _selBri[3]; set
            {
                _selBri[3] = value; OnPropertyChanged("BirVal4");
            }
        }
        public CmbBindingModel BirVal5
        {
            get => _selBri[4]; set
            {
                _selBri[4] = value; OnPropertyChanged("BirVal5");
            }
        }
        public CmbBindingModel BirVal6
        {
            get => _selBri[5]; set
            {
                _selBri[5] = value; OnPropertyChanged("BirVal6");
            }
        }
        public CmbBindingModel BirVal7
        {
            get => _selBri[6]; set
            {
                _selBri[6] = value; OnPropertyChanged("BirVal7");
            }
        }
        public CmbBindingModel BirVal8
        {
            get => _selBri[7]; set
            {
                _selBri[7] = value; OnPropertyChanged("BirVal8");
            }
        }
        ObservableCollection<CzAdTableItemDto> _tableItems;
        public ObservableCollection<CzAdTableItemDto> AdTableItem
        {
            get => _tableItems; set
            {
                _tableItems = value; OnPropertyChanged("AdTableItem");
            }
        }

        /// <summary>
        /// MaxLevel comes from the current screen config and caps MaxBri. MaxLevelLimit is that
        /// range as text, e.g. "[1,64]" when MaxLevel is 64.
        /// </summary>
        public int MaxLevel { get; set; }
        public string MaxLevelLimit { get; set; }

        int _manualBri;
        int _minBri;
        int _maxBri;

        public int ManualBri
        {
            get => _manualBri; set
            {
                // Out-of-range values are dropped without notice: a value outside [MinBri, MaxBri]
                // leaves ManualBri unchanged and raises no change event.
                if (value >= _minBri && value <= _maxBri)
                {
                    _manualBri = value;
                    OnPropertyChanged("ManualBri");
                }
            }
        }
        /// <summary>
        /// 亮度下限
        /// </summary>
        public int MinBri
        {
            get => _minBri; set
            {
                // Accepts values only from 1 up to the current MaxBri. While _maxBri is still 0,
                // every value is rejected, which is why RefreshBrightness sets MaxBri first.
                if (value >= 1 && value <= _maxBri)
                {
                    _minBri = value;
                    OnPropertyChanged("MinBri");
                }
            }
        }
        /// <summary>
        /// 亮度上限
        /// </summary>
        public int MaxBri
        {
            get => _maxBri; set
            {
                // Accepts values only from the current MinBri up to MaxLevel. While _minBri is
                // still 0, any value from 0 to MaxLevel passes.
                if (value >= _minBri && value <= MaxLevel)
                {
                    _maxBri = value;
                    OnPropertyChanged("MaxBri");
                }
            }
        }

        #endregion

        #region ColorTemperature
        int _redTemp;
        int _greenTemp;
        int _blueTemp;

        /// <summary>
        /// The colour temperature setters accept any value; no range is checked here.
        /// </summary>
        public int RedTemp
        {
            get => _redTemp; set
            {
                _redTemp = value;
                OnPropertyChanged("RedTemp");
            }
        }

        public int GreenTemp
        {
            get => _greenTemp; set
            {
                _greenTemp = value;
                OnPropertyChanged("GreenTemp");
            }
        }

        public int BlueTemp
        {
            get => _blueTemp; set
            {
                _blueTemp = value;
                OnPropertyChanged("BlueTemp");
            }
        }


        #endregion

        /// <summary>
        /// Every end time starts at 2359, i.e. 23:59. The constructor relies on
        /// GetCurrentScreenConfig returning a config, because it reads MaxBrightLevel from it
        /// straight away.
        /// </summary>
        public BrightSettingVM()
        {
            _ckbValue = new bool[8];
            _endTime = new int[] { 2359, 2359, 2359, 2359, 2359, 2359, 2359, 2359 };
            _selBri = new CmbBindingModel[8];
            MaxLevel = MagerScreenManage.Instance.GetCurrentScreenConfig().MaxBrightLevel;
            MaxLevelLimit = $"[1,{MaxLevel}]";
            Title = ResourceHelper.GetString("Key_亮度高级设置");
            BriOption = new List<CmbBindingModel>();
            AdTableItem = new ObservableCollection<CzAdTableItemDto>();
        }

        /// <summary>
        /// 初始化配置项
        /// </summary>
        public void InitOptions()
        {
            // Option value 0 is the auto entry and 1 to 100 are percentages, giving 101 options. A
            // schedule slot with brightness 0 therefore maps back to the auto entry.
            BriOption.Add(new CmbBindingModel { OptionValue = 0, DisplayName = ResourceHelper.GetString("Key_自动") });
            for (int i = 1; i <= 100; i++)
            {
                BriOption.Add(new CmbBindingModel { OptionValue = i, DisplayName = $"{i}%" }
                );
            }

            // Runs after the options exist, so RefreshBrightness can match each slot's stored
            // brightness to an option object.
            RefreshBrightness();
        }


        /// <summary>
        /// 设置亮度选项
        /// </summary>
        /// <returns></returns>
        public EErrorCode SetBrightValue()
        {
            // Limits, manual brightness and colour temperature are sent in every mode. Only the
            // mode number and either the AD table or the schedule list depend on the chosen mode.
            // Both lists start empty, so the list for the mode not chosen goes out empty.
            var ret = EErrorCode.Ok;
            var brightSet = new CzBrightConfig();
            brightSet.BrightLimit.MaxBrightLimit = MaxBri;
            brightSet.BrightLimit.MinBrightLimit = MinBri;
            brightSet.MaxBrightLevel = MaxLevel;
            brightSet.Brightness = ManualBri;

            brightSet.BrightSchedules = new List<CzBrightScheduleItem>();
            brightSet.BrightADTables = new List<CzBrightADItem>();
            try
            {
                // Modes are tested in the order auto (1), manual (2), schedule (3). If none is
                // set, BrightMode is not assigned here.
                if (IsAutoMode)
                {
                    brightSet.BrightMode = 1;
                    brightSet.BrightADTables = new List<CzBrightADItem>();
                    for (int i = 0; i < AdTableItem.Count; i++)
                    {
                        var adItem = AdTableItem[i];
                        // The first row is always sent starting at AD 0, whatever its StartAd
                        // says.
                        if (i == 0)
                        {
                            brightSet.BrightADTables.Add(new CzBrightADItem
                            {
                                Brightness = adItem.AdValue,
                                MinAdValue = startAd,
                                MaxAdValue = adItem.EndAd,
                            });
                        }
                        else
                        {
                            brightSet.BrightADTables.Add(new CzBrightADItem
                            {
                                Brightness = adItem.AdValue,
                                MinAdValue = adItem.StartAd,
                                MaxAdValue = adItem.EndAd,
                            });
                        }

                        //最大条数
                        if (adItem.EndAd == endAd)
                        {
                            // Rows after the first one ending at 255 are not sent. For example,
                            // with rows ending at 100, 255 and 255, only the first two go out.
                            break;
                        }
                    }
                }
                else if (IsManualMode)
                {
                    brightSet.BrightMode = 2;
                }
                else if (IsScheduleMode)
                {
                    brightSet.BrightMode = 3;

                    // All eight slots are sent, enabled or not, with Index 0 to 7.
                    for (int i = 0; i < 8; i++)
                    {
                        // Integer division and remainder by 100 turn the HHMM value into text,
                        // e.g. 830 becomes "08:30". A slot with no brightness selected sends 0.
                        CzBrightScheduleItem schedItem = new CzBrightScheduleItem
                        {
                            Index = i,
                            Enable = _ckbValue[i] ? (byte)1 : (byte)0,
                            FinishTime = $"{_endTime[i] / 100:D2}:{_endTime[i] % 100:D2}",
                            Brightness = (int)(_selBri[i]?.OptionValue ?? 0),
                            BrightMode = 1,
                        };

                        // Slot 1 starts at StartTime1; each later slot starts at the previous
                        // slot's end time, so there are no gaps between slots.
                        if (i == 0)
                        {
                            schedItem.StartTime = $"{StartTime1 / 100:D2}:{StartTime1 % 100:D2}";
                        }
                        else
                        {
                            schedItem.StartTime = $"{_endTime[i - 1] / 100:D2}:{_endTime[i - 1] % 100:D2}";
                        }
                        // A slot set to option 0 gets BrightMode 2 instead of 1.
                        if (schedItem.Brightness == 0)
                        {
                            schedItem.BrightMode = 2;
                        }
                        brightSet.BrightSchedules.Add(schedItem);
                    }
                }

                brightSet.ColorTemperature.Blue = BlueTemp;
                brightSet.ColorTemperature.Green = GreenTemp;
                brightSet.ColorTemperature.Red = RedTemp;

                // The request runs synchronously, and its ErrorCode is cast straight to
                // EErrorCode.
                var setResult = MainHttpMethod.Instance.SetBrightness(brightSet);
                ret = (EErrorCode)setResult.ErrorCode;
                // Only a successful reply that carries data replaces the stored config and reloads
                // the view. The view then shows what the device returned rather than what was
                // entered.
                if (ret == EErrorCode.Ok && setResult.ReturnData != null)
                {
                    MagerScreenManage.Instance.GetCurrentScreenConfig().BrightConfig = setResult.ReturnData;
                    RefreshBrightness();
                }
            }
            catch (Exception ex) 
            {
                // Any exception, including one from the request, is logged and reported as
                // EErrorCode.Error, and the stored config is left as it was.
                LogHelper.Error("SetBrightValue", ex);
                ret = EErrorCode.Error;
            }

            return ret;
        }

        /// <summary>
        /// 获取AD值
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public int GetEndADValue(int step)
        {
            // A step at or past the table end reports 255 (endAd). A negative step throws from the
            // indexer.
            if (step < AdTableItem.Count)
            {
                return AdTableItem[step].EndAd;
            }
            return endAd;
        }
        /// <summary>
        /// 获取亮度
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public int GetPercentValue(int step)
        {
            // Past the table end, the default brightness is 100.
            if (step < AdTableItem.Count)
            {
                return AdTableItem[step].AdValue;
            }
            return 100;
        }
        /// <summary>
        /// 调整AD最小值，返回调整后的数值
        /// </summary>
        /// <param name="step"></param>
        /// <param name="adValue"></param>
        /// <returns>调整后数值，-1则不调整</returns>
        public int ChangeADStep(int step, int adValue)
        {
            // Returns -1 when adValue equals the row's current EndAd; otherwise returns one below
            // adValue, e.g. 120 gives 119. step must be a valid row index, or the indexer throws.
            if (AdTableItem[step].EndAd == adValue)
            {
                return -1;
            }
            int ret = adValue - 1;

            return ret;
        }
        /// <summary>
        /// 调整开始AD值
        /// </summary>
        /// <param name="step"></param>
        /// <param name="adValue"></param>
        public void ChangeStartAD(int step, int adValue)
        {
            // maxOver becomes the previous row's MaxAd: adValue, or adValue - 1 when this row's
            // StartAd is below adValue. For example, step 2 with StartAd 50 and adValue 80 sets
            // row 3's StartAd to 80 and row 1's MaxAd to 79.
            int maxOver = adValue;
            try
            {
                if (step < AdTableItem.Count && AdTableItem[step].StartAd < adValue)
                {
                    maxOver = adValue - 1;
                }

                // The first row only updates the row after it, the last row only updates the row
                // before it, and middle rows update both. A one-row table is left unchanged.
                if (step == 0)
                {
                    if (step + 1 < AdTableItem.Count)
                    {
                        AdTableItem[step + 1].StartAd = adValue;
                    }
                }
                else if (step == AdTableItem.Count - 1)
                {
                    AdTableItem[step - 1].MaxAd = maxOver;
                }
                else
                {
                    AdTableItem[step + 1].StartAd = adValue;
                    AdTableItem[step - 1].MaxAd = maxOver;
                }
            }
            catch (Exception ex)
            {
                // An out-of-range step throws from the indexer, and that exception is only logged.
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// The new row's Index equals its position. It starts where the current last row ends, so
        /// the table stays contiguous; a first row keeps whatever StartAd the constructor gives it.
        /// </summary>
        public void NewAdItem()
        {
            var count = AdTableItem.Count;
            var newitem = new CzAdTableItemDto(endAd, 100);
            newitem.Index = count;
            if (count > 0)
            {
                newitem.StartAd = AdTableItem[count - 1].EndAd;
            }
            AdTableItem.Add(newitem);
        }

        /// <summary>
        /// Before removal, the following row takes over the removed row's start, or 0 when the
        /// first row is removed, so no AD gap opens. Removing the last row changes no neighbour.
        /// For example, removing step 1 from rows 0-50, 50-100 and 100-255 leaves 0-50 and 50-255,
        /// and the second row is renumbered to Index 1.
        /// </summary>
        public void RemoveAdStep(int step)
        {
            var total = AdTableItem.Count - 1;
            if (step < total)
            {
                if (step == 0)
                {
                    AdTableItem[1].StartAd = 0;
                }
                else
                {
                    AdTableItem[step + 1].StartAd = AdTableItem[step].StartAd;
                }
            }
            AdTableItem.RemoveAt(step);

            // total equals the new count, so this loop renumbers every row from step onward.
            for (int i = step; i < total; i++)
            {
                AdTableItem[i].Index = i;
            }
        }

        protected void RefreshBrightness()
        {
            var config = MagerScreenManage.Instance.GetCurrentScreenConfig().BrightConfig;
            if (config == null)
            {
                // Without a stored BrightConfig, every property keeps its current value.
                return;
            }

            // MaxBri is set before MinBri and ManualBri because each setter checks against the
            // limits already stored. In any other order, the first values could be rejected
            // silently.
            MaxBri = config.BrightLimit.MaxBrightLimit;
            MinBri = config.BrightLimit.MinBrightLimit;
            ManualBri = config.Brightness;
            BlueTemp = config.ColorTemperature.Blue;
            GreenTemp = config.ColorTemperature.Green;
            RedTemp = config.ColorTemperature.Red;
            // Mode 1 selects auto, mode 2 selects manual, and any other value selects schedule.
            if (config.BrightMode == 1)
            {
                IsAutoMode = true;
            }
            else if (config.BrightMode == 2)
            {
                IsManualMode = true;
            }
            else
            {
                IsScheduleMode = true;
            }

            //定时
            for (int i = 0; i < 8; i++)
            {
                // The fields are written directly rather than through the CheckVal and EndTime
                // setters, so the unchecking cascade does not run during the load; each change is
                // announced by hand. Slots beyond the stored schedule end up unchecked.
                _ckbValue[i] = false;
                if (config.BrightSchedules != null && i < config.BrightSchedules.Count)
                {
                    var scheditem = config.BrightSchedules[i];
                    _ckbValue[i] = scheditem.Enable == 1;
                    if (_ckbValue[i])
                    {
                        // Times are read only for enabled slots, so a disabled slot keeps its
                        // previous end time. Parsing "08:30" gives 830.
                        if (i == 0 && DateTime.TryParse(scheditem.StartTime, out var dtStart))
                        {
                            StartTime1 = dtStart.Hour * 100 + dtStart.Minute;
                        }
                        if (DateTime.TryParse(scheditem.FinishTime, out var dtEnd))
                        {
                            _endTime[i] = dtEnd.Hour * 100 + dtEnd.Minute;
                            OnPropertyChanged("EndTime" + (i + 1));
                        }
                    }

                    // The result is null when no option matches, e.g. when InitOptions has not yet
                    // filled BriOption.
                    _selBri[i] = BriOption.FirstOrDefault(x => (int)x.OptionValue == scheditem.Brightness);

                    OnPropertyChanged("BirVal" + (i + 1));
                }

                OnPropertyChanged("CheckVal" + (i + 1));
            }

            AdTableItem.Clear();
            int step = 0;
            // Rows are sorted by MinAdValue. Rows whose brightness and MaxAdValue are both 0 are
            // skipped, and Index counts only the rows that are kept.
            var temps = config.BrightADTables.OrderBy(t => t.MinAdValue).ToList();
            for (int i = 0; i < temps.Count; i++)
            {
                var item = temps[i];
                if (item.Brightness != 0 || item.MaxAdValue != 0)
                {
                    var newitem = new CzAdTableItemDto(endAd, 100);
                    newitem.Index = step;

                    newitem.StartAd = item.MinAdValue;
                    newitem.EndAd = item.MaxAdValue;
                    newitem.AdValue = item.Brightness;
                    // MaxAd comes from the next sorted row: its MaxAdValue minus 1 when its range
                    // is non-empty, otherwise its MaxAdValue unchanged. For example, a next row of
                    // 101-200 gives MaxAd 199. The last row, or a row whose next row ends at 0,
                    // keeps the MaxAd set by the constructor.
                    if (i < temps.Count - 1 && temps[i + 1].MaxAdValue > startAd)
                    {
                        if (temps[i + 1].MinAdValue < temps[i + 1].MaxAdValue)
                        {
                            newitem.MaxAd = temps[i + 1].MaxAdValue - 1;
                        }
                        else
                        {
                            newitem.MaxAd = temps[i + 1].MaxAdValue;
                        }
                    }
                    AdTableItem.Add(newitem);
                    step++;
                }
            }
        }
    }

    /// <summary>
    /// Wraps the device's system reset request.
    /// </summary>
    public class ComponentOperVM : ViewModelBase
    {
        public ComponentOperVM()
        {

        }

        /// <summary>
        /// 系统复位
        /// </summary>
        /// <returns></returns>
        public EErrorCode DoSystemReset()
        {
            // Returns the request's own code, or EErrorCode.Error when the call throws.
            var ret = EErrorCode.Ok;
            try
            {
                ret = MainHttpMethod.Instance.DoSystemReset();
            }
            catch (Exception)
            {
                ret = EErrorCode.Error;
            }
            return ret;
        }
    }
}
