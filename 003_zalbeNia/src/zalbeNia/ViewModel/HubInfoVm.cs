/*
 * Turns one hub status record from the server into display strings and a list of problem
 * descriptions with suggestions for a hub detail view. The constructor copies the record's numbers
 * into formatted text properties. For warnings and for errors alike, it uses the record's
 * ready-made list when there is one; otherwise it tests fixed bits in a status word and looks up
 * localized text per matched risk. Setting State also builds the bracketed text that StateStr
 * shows, so the two stay in step.
 */
using System.Collections.ObjectModel;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    public class HubInfoVm: ViewModelBase
    {
        /// <summary>
        /// Filled from the record's HubId, not its Position, which only appears in Title.
        /// </summary>
        public int HubNo { get; set; }
        public int Port { get; set; }

        private string _temp;
        /// <summary>
        /// 实时温度
        /// </summary>
        public string Temperature
        {
            get
            {
                return _temp;
            }
            set
            {
                _temp = value;
                OnPropertyChanged("Temperature");
            }
        }

        private string _volt1;
        /// <summary>
        /// 实时电压1
        /// </summary>
        public string Voltage1
        {
            get
            {
                return _volt1;
            }
            set
            {
                _volt1 = value;
                OnPropertyChanged("Voltage1");
            }
        }

        private string _volt2;

        /// <summary>
        /// 实时电压2
        /// </summary>
        public string Voltage2
        {
            get
            {
                return _volt2;
            }
            set
            {
                _volt2 = value;
                OnPropertyChanged("Voltage2");
            }
        }

        /// <summary>
        /// 风险
        /// </summary>
        private int _stateIndex;
        private string _state;
        public int State
        {
            get
            {
                return _stateIndex;
            }
            set
            {
                _stateIndex = value;
                // The text comes from a resource key built from the number, so state 2 looks up
                // "ENUM_OvStatus_2" and the result is wrapped in 【】.
                _state =$"【{ResourceHelper.GetString("ENUM_OvStatus_"+value.ToString())}】";
                OnPropertyChanged("State");
                // StateStr has no setter, so this second notification is what makes a bound view
                // refresh it.
                OnPropertyChanged("StateStr");
            }
        }

        public string StateStr
        {
            get
            {
                return _state;
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _outputNum;
        public string OutputNum
        {
            get
            {
                return _outputNum;
            }
            set { _outputNum = value; OnPropertyChanged("OutputNum"); }
        }
        private string _receiveCard;
        public string ReceiveCard
        {
            get
            {
                return _receiveCard;
            }
            set { _receiveCard = value; OnPropertyChanged("ReceiveCard"); }
        }

        private ObservableCollection<SuggestItemDto> _suggest;
        /// <summary>
        /// 风险/错误建议
        /// </summary>
        public ObservableCollection<SuggestItemDto> SuggestList
        {
            get { return _suggest; }
            set
            {
                _suggest = value;
                OnPropertyChanged("SuggestList");
            }
        }

        public HubInfoVm()
        {
            // The parameterless form leaves every display field null and only makes the list
            // ready.
            SuggestList = new ObservableCollection<SuggestItemDto>();
        }

        public HubInfoVm(JalnoRoHubDto itemDto)
        {
            SuggestList = new System.Collections.ObjectModel.ObservableCollection<SuggestItemDto>();
            Port = itemDto.Port;
            HubNo = itemDto.HubId;
            Title = string.Format("{0} {1}", ResourceHelper.GetString("Key_Hub"), itemDto.Position);
            State = itemDto.HubStatus;
            // Two decimals plus a unit, so 4.5 becomes "4.50V"; Temperature below uses the raw
            // value with no fixed precision.
            Voltage1 = string.Format("{0:F2}V", itemDto.PowVoltage1);
            Voltage2 = string.Format("{0:F2}V", itemDto.PowVoltage2);
            Temperature = string.Format("{0}℃", itemDto.AvgTemp);
            OutputNum = $"{itemDto.OutputNum}";
            ReceiveCard = $"{itemDto.ReceiveCardNum}";
            // Every use below assigns riskCode first, so this starting value never reaches a
            // resource key.
            EHubRiskType riskCode = EHubRiskType.Hub_Risk_LargerBandwidth;
            //风险信息
            if (itemDto.WarnList != null)
            {
                // A non-null WarnList wins over WarnStatus; the status bits are tested only when
                // the list is null, so an empty list yields no warning entries even if bits are
                // set.
                foreach (var warn in itemDto.WarnList)
                {
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = warn.Event,
                        Suggest = warn.Suggest
                    });
                }
            }
            else if (itemDto.WarnStatus > 0)
            {
                // Any set bit inside the mask adds the entry once; each test runs on its own, so
                // one status can add several entries.
                if ((itemDto.WarnStatus & 24576) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_ZeroDetectIC;
                    // Both texts come from keys built from the enum's integer, one for the
                    // description and one for the suggestion.
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.WarnStatus & 1048576) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_LossDetectIc;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.WarnStatus & 2097152) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_LessOutFrq;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
            }
            //发生错误
            if (itemDto.ErrorList != null)
            {
                // Errors follow the same list-over-bits rule and are appended after the warnings,
                // so warnings always appear first in SuggestList.
                foreach (var err in itemDto.ErrorList)
                {
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = err.Event,
                        Suggest = err.Suggest
                    });
                }
            }
            else if (itemDto.ErrorStatus > 0)
            {
                //带宽不足
                if ((itemDto.ErrorStatus & 3) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_LargerBandwidth;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.ErrorStatus & 1024) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_SameCfgC;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.ErrorStatus & 28672) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_SameCTemp;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                // Example: ErrorStatus 1027 matches mask 3 (1027 & 3 = 3) and mask 1024, so it
                // adds LargerBandwidth then SameCfgC, and no later test matches.
                if ((itemDto.ErrorStatus & 1048576) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_LessPowerCable;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.ErrorStatus & 2097152) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_TempSenorErr;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.ErrorStatus & 4194304) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_TocErr;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
                if ((itemDto.ErrorStatus & 8388608) > 0)
                {
                    riskCode = EHubRiskType.Hub_Risk_DetectIc_TooMore;
                    SuggestList.Add(new SuggestItemDto
                    {
                        ErrorDesc = ResourceHelper.GetString("ENUM_HubRisk_" + (int)riskCode),
                        Suggest = ResourceHelper.GetString("ENUM_HubSuggest_" + (int)riskCode)
                    });
                }
            }
        }
    }
}
