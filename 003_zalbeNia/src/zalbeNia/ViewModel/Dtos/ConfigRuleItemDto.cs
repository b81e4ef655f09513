/*
 * Wraps a configuration rule record for a list row, passing its fields through and turning the
 * distribute status into localized text. GetData hands back the wrapped record itself, not a
 * separate object.
 */
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;

using System.Text;

namespace zalbeNia.ViewModel.Dtos
{
    //规则列表展示
    public class ConfigRuleItemDto:NotifyPropertyBase
    {
        public ConfigRuleItemDto()
        {
            _obj = new CmConfigRuleDto();
        }

        public ConfigRuleItemDto(CmConfigRuleDto obj)
        {
            _obj = obj;
        }

        public CmConfigRuleDto GetData()
        {
            return this._obj;
        }

        private CmConfigRuleDto _obj;



        public string RuleId
        {
            get { return _obj.RuleId; }
        }

        public string RuleName
        {
            get { return _obj.RuleName; }
        }

        public string Status
        {
            get {
                // Builds the resource key from the raw status number, so 1 looks up
                // "ENUM_CONFIG_STATUS_1".
                string key = string.Format("ENUM_CONFIG_STATUS_{0}", _obj.DistributeStatus);
                return ResourceHelper.GetString(key);
            }
        }

        public string Operator {
            get { return _obj.Operator; }
        }

        public string UpdateTime
        {
            get
            {
                return _obj.UpdateTime;
            }
        }
    }
}
