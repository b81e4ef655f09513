/*
 * Grid row for a device status log. The read-only text properties pass straight through to a
 * wrapped jalnoRoLogsDto. The time, level, status and timeline properties are plain settable
 * values filled separately and not derived from the wrapped log. IsSelect is the only property
 * that raises change notification.
 */
using jalnoRo.ScreenModel.Models;
using zalbeNia.ViewModel.ControlVM;

using System;

namespace zalbeNia.ViewModel.Dtos
{
    //设备状态日志
    public class LogItemDto : NotifyPropertyBase
    {
        /// <summary>
        /// Starts as an empty jalnoRoLogsDto, so the pass-through getters never dereference null
        /// before SetLogData runs.
        /// </summary>
        private jalnoRoLogsDto _obj;
        private bool isSelected;

        public bool IsSelect
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelect");
            }
        }

        public LogItemDto()
        {
            this._obj = new jalnoRoLogsDto();
        }

        public void SetLogData(jalnoRoLogsDto log)
        {
            // A null log is ignored and the previous data is kept.
            if (log != null)
            {
                this._obj = log;
            }
        }

        public jalnoRoLogsDto GetLogData()
        {
            return this._obj;
        }

        /// <summary>
        /// These properties raise no change notification, so set them before the row is bound or
        /// the view will not update.
        /// </summary>
        public string LogTime { get; set; }
        public DateTime BeginTime { get; set; }
        public LogTimeLineVm TimeLine { get; set; }
        public int Level { get; set; }
        public int StatusInt { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Duration { get; set; }

        public string EventName
        {
            get { return this._obj.EventName; }
        }

        public string EventLevel
        {
            get { return this._obj.EventLevel; }
        }

        public string Status
        {
            get { return this._obj.Status; }
        }

        public string Component
        {
            get { return this._obj.Component; }
        }

        public string Suggestion
        {
            get { return this._obj.Suggestion; }
        }

        public string Description
        {
            get { return this._obj.Description; }
        }

        /// <summary>
        /// ScreenName reads the log's DeviceName.
        /// </summary>
        public string ScreenName
        {
            get { return this._obj.DeviceName; }
        }
    }
}
