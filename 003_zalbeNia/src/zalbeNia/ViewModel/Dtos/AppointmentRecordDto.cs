/*
 * Wraps one appointment record received over HTTP so a list can show it, passing most fields
 * through and turning raw numbers into display text. Two values are derived and cached in fields:
 * an operation stage from the status and a colour band from the connect speed. The constructor
 * computes both. Setting Status recomputes the stage and raises change notices for every property
 * that depends on it, so bound labels and buttons refresh together.
 */
using System.Text;

using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.Common;
using zalbeNia.Common;

namespace zalbeNia.ViewModel.Dtos
{
    public class AppointmentRecordDto:NotifyPropertyBase
    {
        /// <summary>
        /// Wrapped record; every getter reads from it, and the ProgressUser, ConnectStatus and
        /// Status setters write straight into it.
        /// </summary>
        private CzRamsAppointmentSignDto _obj;
        /// <summary>
        /// Colour band from ConnectSpeed, set only in the constructor: 0 for negative, 1 for 0 to
        /// 50, 2 for 51 to 200, 3 above 200.
        /// </summary>
        private int _colorMode;
        /// <summary>
        /// Operation stage derived from Status: 1 for Appoint or Browse, 2 for Operating, 3 for
        /// Fixed. It is read through OperStatus.
        /// </summary>
        private int _operStatus;
        private string _statusStr;

        public string Id
        {
            get
            {
                return _obj.Id;
            }
        }

        public string ApplyUser
        {
            get
            {
                return this._obj.ApplyUser;
            }
        }

        public string ApplyOrg
        {
            get
            {
                return this._obj.ApplyOrg;
            }
        }

        public string CreateTime
        {
            get
            {
                return this._obj.CreateTime;
            }
        }

        public string AppointmentTime
        {
            get
            {
                return this._obj.AppointmentTime;
            }
        }

        public string SignName
        {
            get
            {
                return this._obj.SignName;
            }
        }

        public string SignType
        {
            get
            {
                return this._obj.SignType;
            }
        }

        public string SignMac
        {
            get
            {
                return this._obj.SignMac;
            }
        }

        public string ProgressUser
        {
            get
            {
                return this._obj.ProgressUser;
            }
            set
            {
                this._obj.ProgressUser = value;
                OnPropertyChanged("ProgressUser");
            }
        }

        public string SignAddr
        {
            get
            {
                return this._obj.SignAddr;
            }
        }

        public string Resolution
        {
            get {
                // Joins width and height with an asterisk, so width 1920 and height 1080 give
                // "1920*1080". An empty or null width gives "-" whatever the height.
                if (!string.IsNullOrEmpty(_obj.SignWidth))
                {
                    return string.Format("{0}*{1}", _obj.SignWidth,_obj.SignHeight);
                }
                return "-"; }
        }

        //页面操作状态
        public int OperStatus
        {
            get
            {
                return _operStatus;
            }
        }

        public int ConnectStatus
        {
            get { return this._obj.ConnectStatus; }
            set
            {
                this._obj.ConnectStatus = value;
                OnPropertyChanged("ConnectStatus");
            }
        }

        public string Speed
        {
            get
            {
                // A negative ConnectSpeed gives "-"; otherwise the value gets a ms suffix, so 35
                // gives "35ms".
                if (_obj.ConnectSpeed < 0) {
                    return "-";
                }
                return string.Format("{0}ms", _obj.ConnectSpeed);
            }
        }

        public int IsSpeedSlow
        {
            // Returns the colour band from 0 to 3, not a yes/no flag.
            get { return this._colorMode; }
        }

        public string Duration
        {
            get
            {
                string str = "-";
                // Only a positive Duration is formatted by ConvertHelper.GetRunTimeUnit; zero or
                // negative shows "-".
                if (_obj.Duration > 0)
                {
                    str = ConvertHelper.GetRunTimeUnit(_obj.Duration);
                }
                return str;
            }
        }

        public int Status
        {
            get
            {
                return _obj.Status;
            }
            set
            {
                _obj.Status = value;
                OnPropertyChanged("StatusStr");
                // Maps the new status to a stage. Any status outside the four named ones gives 4
                // here, while the constructor leaves such statuses at 0.
                if (value == (int)AssistStatus.Fixed)
                {
                    this._operStatus = 3;
                }
                else if (value == (int)AssistStatus.Operating)
                {
                    this._operStatus = 2;
                }
                else if (value == (int)AssistStatus.Appoint || value == (int)AssistStatus.Browse)
                {
                    this._operStatus = 1;
                }
                else
                {
                    this._operStatus = 4;
                }
                OnPropertyChanged("OperStatus");
                // ShowAssign and ShowReassign read Status directly, so they must be announced here
                // for bound controls to update.
                OnPropertyChanged("ShowReassign");
                OnPropertyChanged("ShowAssign");
                OnPropertyChanged("Status");
            }
        }

        public string StatusStr
        {
            get {
                // Builds a resource key from the numeric status, so status 2 looks up
                // "ENUM_AssistStatus_2".
                string key = string.Format("ENUM_AssistStatus_{0}", Status);
                return ResourceHelper.GetString(key);
            }
        }

        public bool ShowAssign
        {
            get { return this._obj.Status == (int)AssistStatus.Appoint; }
        }

        public bool ShowReassign {
            get { return this._obj.Status == (int)AssistStatus.Browse; }
        }


        /// <summary>
        /// Blank record whose status starts at Appoint, so ShowAssign reads true. The stage stays 0
        /// until Status is set.
        /// </summary>
        public AppointmentRecordDto()
        {
            this._obj = new CzRamsAppointmentSignDto();
            _obj.Status = (int)AssistStatus.Appoint;
            _operStatus = 0;
            _colorMode = 0;
        }

        public AppointmentRecordDto(CzRamsAppointmentSignDto obj)
        {
            this._obj = obj;
            _operStatus = 0;
            _colorMode = 0;
            // Each check is independent, and a status that matches none leaves the stage at 0.
            if (_obj.Status == (int)AssistStatus.Browse || _obj.Status==(int)AssistStatus.Appoint)
            {
                _operStatus = 1;
            }
            if (_obj.Status == (int)AssistStatus.Operating)
            {
                _operStatus = 2;
            }
            if (_obj.Status == (int)AssistStatus.Fixed)
            {
                _operStatus = 3;
            }
            // For example, speed 120 fails the test for more than 200 but passes the test for more
            // than 50, giving band 2. Speed 50 gives 1, and speed -1 leaves 0.
            if (_obj.ConnectSpeed > 200)
            {
                _colorMode = 3;
            }
            else if (_obj.ConnectSpeed > 50)
            {
                _colorMode = 2;
            }
            else if (_obj.ConnectSpeed >= 0)
            {
                _colorMode = 1;
            }
        }
    }
}
