/*
 * Row view model for one local system log entry. Event fields come from a wrapped log record,
 * while selection, time, time-line and level values are kept in this object's own settable
 * properties. IsSelect raises a change notice so a bound check box stays in step, and Result turns
 * the event level into a localized success or failure text.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;

using System;
using System.Text;

namespace zalbeNia.ViewModel.Dtos
{
    //本地系统日志
    public class ControlLogItemDto:NotifyPropertyBase
    {
        private jalnoRoControlLogsDto _obj;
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


        public ControlLogItemDto()
        {
            this._obj = new jalnoRoControlLogsDto();
        }

        public void SetLogData(jalnoRoControlLogsDto log) 
        {
            // A null log is ignored, so the wrapped record never becomes null and the getters
            // below can always read it.
            if (log != null)
            {
                this._obj = log;
            }
        }

        public jalnoRoControlLogsDto GetLogData()
        {
            return this._obj;
        }

        /// <summary>
        /// These values are stored in this object, not taken from the wrapped record.
        /// </summary>
        public string LogTime { get; set; }
        public DateTime BeginTime { get; set; }
        public LogTimeLineVm TimeLine { get; set; }
        
        public string EventName {
            get { return this._obj.EventName; }
        }

        public string EventLevel
        {
            get { return this._obj.EventLevel; }
        }

        public int Level { get; set; }

        public string Account
        {
            get { return this._obj.Account; }
        }

        public string FromIp
        {
            get { return this._obj.FromIp; }
        }

        public string Terminal
        {
            get { return this._obj.Terminal; }
        }

        public string Description
        {
            get { return this._obj.Description; }
        }

        public string Result
        {
            get
            {
                // A null level shows an empty string rather than a success or failure text.
                if (this._obj.EventLevel == null)
                {
                    return string.Empty;
                }

                // Compares in lower case, so "Info" and "INFO" also count as success. Any other
                // non-null level shows the failure text.
                if (this._obj.EventLevel.ToLower() == "info")
                {
                    return ResourceHelper.GetString("Key_成功");
                }
                else
                {
                    return ResourceHelper.GetString("Key_失败");
                }
            }
        }

    }
}
