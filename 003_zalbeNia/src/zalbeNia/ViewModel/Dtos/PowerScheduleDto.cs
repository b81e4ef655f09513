/*
 * Editable form of a scheduled screen power on/off rule. The constructor turns the model's 1/0
 * flag and yyyy-MM-dd date strings into a bool and DateTimes, and ToModel turns them back, so a
 * rule can round-trip through the editor. Start and end times stay as HHmm integers and are copied
 * without checks.
 */
using System;
using System.Globalization;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 定时开关屏规则（界面编辑用）
    /// </summary>
    public class PowerScheduleDto : NotifyPropertyBase
    {
        private bool _isEnable;
        private DateTime _onDate;
        private DateTime _endDate;
        private int _startTime;
        private int _endTime;

        public PowerScheduleDto()
        {
        }

        public PowerScheduleDto(CzSchedulePowerRule rule)
        {
            // Only 1 counts as enabled; any other value becomes false.
            _isEnable = rule.Enable == 1;
            // A date that does not match yyyy-MM-dd exactly, such as one written with slashes, or
            // a null string becomes today.
            _onDate = ParseDate(rule.OnDate);
            _endDate = ParseDate(rule.EndDate);
            _startTime = rule.StartTime;
            _endTime = rule.EndTime;
        }

        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; OnPropertyChanged("IsEnable"); }
        }

        public DateTime OnDate
        {
            get { return _onDate; }
            set { _onDate = value; OnPropertyChanged("OnDate"); }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChanged("EndDate"); }
        }

        /// <summary>
        /// 开屏时间 HHmm
        /// </summary>
        public int StartTime
        {
            get { return _startTime; }
            set { _startTime = value; OnPropertyChanged("StartTime"); }
        }

        /// <summary>
        /// 关屏时间 HHmm
        /// </summary>
        public int EndTime
        {
            get { return _endTime; }
            set { _endTime = value; OnPropertyChanged("EndTime"); }
        }

        public CzSchedulePowerRule ToModel()
        {
            // Any time-of-day part in the DateTimes is dropped, and a date that fell back to today
            // on load is written back as today.
            return new CzSchedulePowerRule
            {
                Enable = IsEnable ? 1 : 0,
                OnDate = OnDate.ToString("yyyy-MM-dd"),
                EndDate = EndDate.ToString("yyyy-MM-dd"),
                StartTime = StartTime,
                EndTime = EndTime,
            };
        }

        private static DateTime ParseDate(string date)
        {
            // The parse is exact and uses the invariant culture; TryParseExact returns false for
            // null, which selects today.
            return DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value)
                ? value : DateTime.Today;
        }
    }
}
