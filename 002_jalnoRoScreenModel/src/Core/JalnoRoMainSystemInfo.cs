/*
 * Fills the shared controller state. Each setter ignores a null argument, so a previous value
 * survives a failed fetch. SetSystemStatus also rebuilds the error and warning lists from the
 * status events and derives the overall Status from them.
 */
using System.Collections.Generic;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace jalnoRo.ScreenModel.Models
{
    public partial class JalnoRoMainSystemInfo
    {
        /// <summary>
        /// 保存系统信息
        /// </summary>
        public void SetInformation(GetSystemInfoResponseData info)
        {
            if (info != null)
            {
                SystemInfo = info;
            }
        }

        /// <summary>
        /// 保存系统基础信息
        /// </summary>
        public void SetInformation(GetSystemBaseInfoResponseData info)
        {
            if (info != null)
            {
                BaseInfo = info;
            }
        }

        /// <summary>
        /// 保存网络信息
        /// </summary>
        public void SetSystemNetwork(CzNetworkIndex network)
        {
            if (network != null)
            {
                Network = network;
            }
        }

        /// <summary>
        /// 保存系统状态，整理发送卡的故障/预警
        /// </summary>
        public void SetSystemStatus(GetSystemStatusReponseData status)
        {
            if (status == null)
            {
                return;
            }
            SystemStatus = status;
            // New lists are assigned rather than cleared, so a caller still holding the old lists
            // keeps the previous snapshot.
            ErrorList = new List<CzAbnormalItemDto>();
            WarnList = new List<CzAbnormalItemDto>();
            if (status.ErrorList != null)
            {
                foreach (CzStatusEvent t in status.ErrorList)
                {
                    ErrorList.Add(new CzAbnormalItemDto() { Event = t.Event, Suggest = t.Suggest });
                }
            }
            if (status.WarningList != null)
            {
                foreach (CzStatusEvent t in status.WarningList)
                {
                    WarnList.Add(new CzAbnormalItemDto() { Event = t.Event, Suggest = t.Suggest });
                }
            }
            // Errors outrank warnings: one error with three warnings gives Error, and no errors
            // with two warnings gives Warn. Both empty, including when the status lists are null,
            // gives Normal.
            Status = ErrorList.Count > 0 ? EErrorStatus.Error : (WarnList.Count > 0 ? EErrorStatus.Warn : EErrorStatus.Normal);
        }
    }
}
