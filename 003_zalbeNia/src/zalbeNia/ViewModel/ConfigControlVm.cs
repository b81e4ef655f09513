/*
 * Pages through the server's configuration rules of one type and turns a rule into per-screen
 * maintenance requests. Callers run QueryData for a page, which blocks on the HTTP call and stores
 * the rows and total on success. They then run RefreshData to rebuild RuleList and the page count
 * from what was stored. DeleteConfig removes one rule through the same service. GetConfigParams
 * matches each screen named in a rule against the shared remote screen list to fill in its address
 * and decoded configuration.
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

namespace zalbeNia.ViewModel.ControlVM
{
    public class ConfigListPageVm : ViewModelBase
    {
        private ObservableCollection<ConfigRuleItemDto> _ruleList = null;
        /// <summary>
        /// Rows per page; also the divisor for TotalIndex, so it must not be zero when RefreshData
        /// runs.
        /// </summary>
        private int _pageSize;
        private int _pageNo;
        private string _turnPageNo;
        private int _totalPage;
        private string _searchTxt;
        private int _totalRow = 0;
        /// <summary>
        /// Rows from the last successful query; RefreshData reads only this field and _totalRow.
        /// </summary>
        private List<CmConfigRuleDto> _configList = null;
        public ObservableCollection<ConfigRuleItemDto> RuleList
        {
            get { return _ruleList; }
            set { _ruleList = value; OnPropertyChanged(); }
        }
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; OnPropertyChanged(); }
        }
        public int CurrentIndex
        {
            get { return _pageNo; }
            set
            {
                _pageNo = value;
                OnPropertyChanged();
            }
        }

        public string TurnPageNo
        {
            get { return _turnPageNo; }
            set
            {
                _turnPageNo = value;
                OnPropertyChanged();
            }
        }
        public int TotalIndex
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                OnPropertyChanged();
            }
        }
        public string SearchText
        {
            get { return _searchTxt; }
            set { _searchTxt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Narrowed to a byte whenever it is sent with a query or delete.
        /// </summary>
        public int ConfigType { get; set; }

        public ConfigListPageVm(int configType)
        {
            ConfigType = configType;
            PageSize = 10;
            // Page numbers start at 1.
            CurrentIndex = 1;
            RuleList = new ObservableCollection<ConfigRuleItemDto>();
            _configList = new List<CmConfigRuleDto>();
        }

        /// <summary>
        /// The page number comes from the argument, not from CurrentIndex, and CurrentIndex is not
        /// updated here.
        /// </summary>
        public EErrorCode QueryData(int pageNo)
        {
            var eCode = EErrorCode.success;
            var sender = new CzCloudQueryConfigRuleParam();
            sender.ConfigType = (byte)ConfigType;
            sender.PageNo = pageNo;
            sender.PageRow = PageSize;
            sender.Keyword = SearchText;
            try
            {
                var t = MainHttpMethod.Instance.QueryConfigRuleList(sender);
                t.Wait();
                var res = t.Result;
                eCode = (EErrorCode)res.ErrorCode;
                // On failure or exception the stored rows and total keep their previous values, so
                // a following RefreshData shows the last good page.
                if(eCode == EErrorCode.success)
                {
                    _configList = res.Data.RuleList;
                    _totalRow = res.Data.Total;
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex);
                eCode = EErrorCode.errorException;
            }
            return eCode;
        }

        public void RefreshData()
        {
            // Rounds up: 25 rows at 10 per page gives 2 + 1 = 3 pages, while 20 rows gives exactly
            // 2.
            TotalIndex = _totalRow / PageSize + (_totalRow % PageSize != 0 ? 1 : 0);
            if (_totalRow == 0)
            {
                // An empty result still reports one page.
                TotalIndex = 1;
            }
            RuleList.Clear();
            foreach (var item in _configList)
            {
                var itemVm = new ConfigRuleItemDto(item);
                RuleList.Add(itemVm);
            }
        }

        /// <summary>
        /// There is no try/catch here, so a failed request reaches the caller as an exception;
        /// otherwise the task's result is returned as the outcome.
        /// </summary>
        public EErrorCode DeleteConfig(ConfigRuleItemDto dto)
        {
            var sender = new ConfigRuleParam();
            sender.OperType = 3;
            sender.RuleId = dto.RuleId;
            sender.ConfigType = (byte) ConfigType;
            var t = MainHttpMethod.Instance.ManageConfigRule(sender);
            t.Wait();
            return t.Result;
        }
        /// <summary>
        /// Returns one request for each screen in the rule that is found among the remote screens;
        /// screens not found are left out.
        /// </summary>
        public List<ScreenMaintainReqDto> GetConfigParams(CmConfigRuleDto objData)
        {
            var list = new List<ScreenMaintainReqDto>();
            foreach (var item in objData.Screens)
            {
                var config = new ScreenMaintainReqDto();
                config.ScreenId = Convert.ToInt32(item.ItemId);
                config.ScreenName = item.ItemName;
                bool find = false;
                foreach (var g in MagerScreenManage.Instance.RemoteScreenList)
                {
                    foreach (var s in g.ScreenList)
                    {
                        if (s.ScreenId == item.ItemId)
                        {
                            config.HttpPort = s.HttpRequestPort;
                            config.HttpIp = s.HttpRequestIp;
                            find = true;
                            // Leaves only the inner loop; later groups are still scanned, so a
                            // screen found again overwrites the port and address.
                            break;
                        }
                    }
                }
                if (find)
                {
                    // Type 1 decodes the JSON as a warning config and type 2 as an advance config;
                    // any other type adds the request with OperType and RequestParam left at their
                    // defaults.
                    if (objData.ConfigType == 1)
                    {
                        config.OperType = EProcessType.Type_WarnConfig;
                        config.RequestParam = SerializerHelper.DeserializeToObject<CzWarningConfig>(objData.ConfigJson);
                    }
                    else if (objData.ConfigType == 2)
                    {
                        config.OperType = EProcessType.Type_AdvanceConfig;
                        config.RequestParam = SerializerHelper.DeserializeToObject<CmAdvanceConfig>(objData.ConfigJson);
                    }
                    
                    list.Add(config);
                }

            }

            return list;
        }
    }
}
