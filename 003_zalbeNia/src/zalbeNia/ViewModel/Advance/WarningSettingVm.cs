/*
 * Edits the current screen's warning configuration on top of the rule-page view model it extends.
 * InitData deep-copies the screen's stored warning config into the inherited _config and then runs
 * the base InitData. FetchData asks the device to refresh its settings and reloads on success.
 * SetWarningSetting calls the base version first, sends _config to the device, and on success
 * stores the returned config on the screen and leaves edit mode. FanList holds fan rows whose
 * Index values are kept equal to their positions.
 */
using System;
using System.Collections.ObjectModel;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel.Advance
{
    /// <summary>
    /// 单屏预警设置页：与预警规则页相同的设置项，读写当前屏幕的预警配置
    /// </summary>
    public class WarningSettingVm : WarningRulePageVm
    {
        /// <summary>
        /// Backing field for FanList; the setter raises change notification, so replacing the whole
        /// collection rebinds the view.
        /// </summary>
        private ObservableCollection<CzFanWarningDto> _fanList;

        /// <summary>
        /// 风扇温度-转速设置
        /// </summary>
        public ObservableCollection<CzFanWarningDto> FanList
        {
            get { return _fanList; }
            set
            {
                _fanList = value;
                OnPropertyChanged("FanList");
            }
        }

        public WarningSettingVm()
        {
            FanList = new ObservableCollection<CzFanWarningDto>();
            // The page starts read-only; ChangeEdit toggles the mode and a successful
            // SetWarningSetting returns to read-only.
            IsEdit = false;
        }

        /// <summary>
        /// 切换编辑模式
        /// </summary>
        public void ChangeEdit()
        {
            IsEdit = !IsEdit;
        }

        /// <summary>
        /// 用当前屏幕的预警配置初始化设置项
        /// </summary>
        public new void InitData()
        {
            // The null-conditional chain yields null both when there is no current screen config
            // and when it has no warning config; either case falls back to a new CzWarningConfig.
            var config = MagerScreenManage.Instance.GetCurrentScreenConfig()?.WarningConfig;
            // Serializing and deserializing builds a separate object, so edits on the page do not
            // touch the screen's stored config until SetWarningSetting succeeds and writes it
            // back.
            _config = config == null ? new CzWarningConfig()
                : SerializerHelper.DeserializeToObject<CzWarningConfig>(SerializerHelper.SerializeToString(config, false));
            // Because InitData is declared with new rather than override, a caller holding a
            // WarningRulePageVm reference reaches the base method and skips this copy step.
            base.InitData();
        }

        /// <summary>
        /// 刷新界面绑定
        /// </summary>
        public void RefreshControl()
        {
            // An empty property name tells WPF bindings that every property changed, so all bound
            // controls re-read their values.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 从设备读取预警配置
        /// </summary>
        public void FetchData()
        {
            // On failure the page keeps its current values; on success InitData re-reads the
            // current screen's config.
            var rst = MainHttpMethod.Instance.RefreshWarningSetting();
            if (rst == EErrorCode.Success)
            {
                InitData();
            }
        }

        /// <summary>
        /// 下发预警配置
        /// </summary>
        public new EErrorCode SetWarningSetting()
        {
            EErrorCode ret = EErrorCode.Success;
            try
            {
                base.SetWarningSetting();
                // The device's returned config is preferred over the one sent, and _config is the
                // fallback when ReturnData is null.
                var result = MainHttpMethod.Instance.SetWarningSetting(_config);
                ret = (EErrorCode)result.ErrorCode;
                if (ret == EErrorCode.Success)
                {
                    MagerScreenManage.Instance.GetCurrentScreenConfig().WarningConfig = result.ReturnData ?? _config;
                    IsEdit = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the base call or from GetCurrentScreenConfig
                // returning null, is logged and reported as EErrorCode.Error.
                LogHelper.Error("SetWarningSetting", ex);
                ret = EErrorCode.Error;
            }
            return ret;
        }

        /// <summary>
        /// 新增一条风扇设置
        /// </summary>
        public EErrorCode NewFanItem()
        {
            // A new row gets Index equal to its position; with 3 rows, the new row is Index 3.
            FanList.Add(new CzFanWarningDto { Index = FanList.Count });
            return EErrorCode.Success;
        }

        /// <summary>
        /// 删除一条风扇设置
        /// </summary>
        public void RemoveFanItem(int index)
        {
            // An out-of-range index is ignored without error.
            if (index < 0 || index >= FanList.Count)
            {
                return;
            }
            FanList.RemoveAt(index);
            // Renumbers the rows after the removed one so Index matches position; removing index 1
            // from rows 0,1,2,3 leaves three rows numbered 0,1,2.
            for (int i = index; i < FanList.Count; i++)
            {
                FanList[i].Index = i;
            }
        }
    }
}
