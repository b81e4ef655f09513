/*
 * Wraps an engineer record as a selectable row in an assignment list. It turns the workload into
 * text and the two boolean flags into localized labels through resource lookups.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;

using System.Text;

namespace zalbeNia.ViewModel.Dtos
{
    public class CzAssignUserDto:NotifyPropertyBase
    {
        private AssignEngineerDto _obj;
        private bool _isSelected;

        /// <summary>
        /// Returns the wrapped record itself.
        /// </summary>
        public AssignEngineerDto GetData()
        {
            return _obj;
        }

        public string Name {
            get { return this._obj.UserName; }
        }

        public string Workload
        {
            get { return this._obj.Workload.ToString(); }
        }

        public string WorkStatus
        {
            get {

                // Based on IsOnline, while Online below uses the separate IsOn flag, so the two
                // labels can disagree.
                if (!_obj.IsOnline)
                {
                    return ResourceHelper.GetString("Key_不可用");

                }
                return ResourceHelper.GetString("Key_可用");
            }
        }

        public string Online {
            get {
                if (!this._obj.IsOn)
                {
                    return ResourceHelper.GetString("Key_离线");
                }
                return ResourceHelper.GetString("Key_在线");
            }
        }


        /// <summary>
        /// Selection is kept only in this object, not in the wrapped record.
        /// </summary>
        public bool IsSelected
        {
            get {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        

        public CzAssignUserDto(AssignEngineerDto eng) {
            _obj = eng;
        }
    }
}
