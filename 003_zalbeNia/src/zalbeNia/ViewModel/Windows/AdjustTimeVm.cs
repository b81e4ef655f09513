/*
 * Device time setting. FetchData loads the time-zone table and the device's current time,
 * SyncPcTime fills in this computer's time and zone, and SetTime sends the edited time with the
 * chosen zone's offset. Mode and NTP server are read by FetchData and sent back unchanged by
 * SetTime, so FetchData should run first; otherwise they go out as 0 and null. Each call blocks on
 * its HTTP task and, after logging, turns exceptions into EErrorCode.Exception.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 设备校时：时间与时区
    /// </summary>
    public class AdjustTimeVm : ViewModelBase
    {
        /// <summary>
        /// The same format is used for display and for parsing. SetTime accepts only text in
        /// exactly this shape, with a 24-hour clock and invariant-culture parsing, so 12-hour or
        /// slash-separated input is rejected.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private string _title;
        private string _timeText;
        private CzTimeZoneDto _selectedZone;
        /// <summary>
        /// _mode and _ntpServer are never shown to the user; they carry the device's values from
        /// FetchData to SetTime.
        /// </summary>
        private int _mode;
        private string _ntpServer;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 设备时间（yyyy-MM-dd HH:mm:ss）
        /// </summary>
        public string TimeText
        {
            get { return _timeText; }
            set
            {
                _timeText = value;
                OnPropertyChanged("TimeText");
            }
        }

        public ObservableCollection<CzTimeZoneDto> TimeZoneList { get; private set; }

        public CzTimeZoneDto SelectedZone
        {
            get { return _selectedZone; }
            set
            {
                _selectedZone = value;
                OnPropertyChanged("SelectedZone");
            }
        }

        public AdjustTimeVm()
        {
            Title = ResourceHelper.GetString("Key_校时");
            TimeZoneList = new ObservableCollection<CzTimeZoneDto>();
            TimeText = string.Empty;
        }

        /// <summary>
        /// 读取时区表与设备时间
        /// </summary>
        public EErrorCode FetchData()
        {
            try
            {
                var zoneTask = MainHttpMethod.Instance.GetTimezoneTable();
                zoneTask.Wait();
                var zoneRes = zoneTask.Result;
                // A failed time-zone request returns before the list is cleared, so the previous
                // list stays in place.
                if (zoneRes.ErrorCode != (int)EErrorCode.Success)
                {
                    return (EErrorCode)zoneRes.ErrorCode;
                }
                TimeZoneList.Clear();
                foreach (var zone in zoneRes.ReturnData.TimezoneList)
                {
                    // Offset holds minutes from UTC, as the TotalMinutes comparisons and
                    // TimeSpan.FromMinutes below treat it. ZoneHour is that value divided by 60.
                    TimeZoneList.Add(new CzTimeZoneDto
                    {
                        DisplayName = zone.Name,
                        ZoneKey = zone.Id,
                        Offset = zone.Offset,
                        ZoneHour = zone.Offset / 60
                    });
                }

                var timeTask = MainHttpMethod.Instance.GetSystemTime();
                timeTask.Wait();
                var timeRes = timeTask.Result;
                // When the time request fails, the zone list has already been refreshed, but
                // TimeText and SelectedZone keep their old values.
                if (timeRes.ErrorCode != (int)EErrorCode.Success)
                {
                    return (EErrorCode)timeRes.ErrorCode;
                }
                _mode = timeRes.ReturnData.Mode;
                _ntpServer = timeRes.ReturnData.NtpServer;
                // The device time is parsed from ISO text with its own offset and shown as that
                // offset's clock time, not the PC's. Unparsable text leaves TimeText and
                // SelectedZone unchanged, yet the method still returns Success.
                if (DateTimeOffset.TryParse(timeRes.ReturnData.ISOTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var devTime))
                {
                    TimeText = devTime.ToString(TimeFormat);
                    // The zone is matched by offset alone. When several zones share an offset such
                    // as 480 minutes, the first one in the table is selected, and no match sets
                    // SelectedZone to null.
                    SelectedZone = TimeZoneList.FirstOrDefault(t => t.Offset == (long)devTime.Offset.TotalMinutes);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<AdjustTime.FetchData>", ex);
                return EErrorCode.Exception;
            }
            return EErrorCode.Success;
        }

        /// <summary>
        /// 取电脑当前时间与时区
        /// </summary>
        public void SyncPcTime()
        {
            // The zone whose key equals the local time-zone id is preferred. Otherwise the first
            // zone with the same current UTC offset is used, and that offset includes any daylight
            // saving shift in effect.
            var now = DateTimeOffset.Now;
            TimeText = now.ToString(TimeFormat);
            SelectedZone = TimeZoneList.FirstOrDefault(t => t.ZoneKey == TimeZoneInfo.Local.Id)
                ?? TimeZoneList.FirstOrDefault(t => t.Offset == (long)now.Offset.TotalMinutes);
        }

        /// <summary>
        /// 下发时间（时区由时间的UTC偏移给出）
        /// </summary>
        public EErrorCode SetTime()
        {
            // Without a chosen zone, or with text that does not match TimeFormat exactly, the
            // method returns ParamsInvalid and sends nothing.
            if (SelectedZone == null
                || !DateTime.TryParseExact(TimeText, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            {
                return EErrorCode.ParamsInvalid;
            }
            try
            {
                // The entered clock time is paired with the zone's offset; for example, 12:00:00
                // with Offset 480 is sent as ...T12:00:00+08:00, since zzz writes the offset as
                // ±hh:mm. An offset beyond ±14 hours throws, and the catch turns that into
                // Exception.
                var dt = new DateTimeOffset(time, TimeSpan.FromMinutes(SelectedZone.Offset));
                var param = new CzTimeConfig
                {
                    Mode = _mode,
                    ISOTime = dt.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                    NtpServer = _ntpServer
                };
                var task = MainHttpMethod.Instance.SetSystemTime(param);
                task.Wait();
                // SetSystemTime's task result is already an EErrorCode and is returned as it is.
                return task.Result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("<AdjustTime.SetTime>", ex);
                return EErrorCode.Exception;
            }
        }
    }
}
