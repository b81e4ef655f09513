/*
 * Holds one monitoring snapshot of an LED screen: screen info plus per-device state lists for
 * hubs, fans and modules, which other code reads as a data exchange object. Fan entries are first
 * built from port configuration by SetFanList(List<CzPortFanConfig>), while hub and module entries
 * must already exist in their lists before their Set and Reset methods can do anything. The Set
 * methods apply a batch of device reports to matching entries. The Reset methods walk every
 * existing entry: ones found in the batch are updated, and absent ones are cleared to a
 * disconnected state. Hubs, modules and fans all derive their status the same way: LinkStatus 1
 * gives Err, then ErrorStatus > 0 gives Error, then WarnStatus > 0 gives Warning, otherwise
 * Normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;

using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.ScreenModel.Models.HttpUtilities;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 显控监控的数据交换结构
    /// </summary>
    public class MagerScreen
    {
        #region 公有属性

        /// <summary>
        /// 屏幕工作模式
        /// </summary>
        public EMagerModelType ModelType { get; set; }

        /// <summary>
        /// 屏体基础信息
        /// </summary>
        public JalnoRoScreenDto ScreenInfo { get; set; }

        /// <summary>
        /// 所有 HUB 盒的当前状态信息
        /// </summary>
        public List<JalnoRoHubDto> HubInfoList { get; set; }

        /// <summary>
        /// 所有 风扇的当前状态信息
        /// </summary>
        public List<JalnoRoFanDto> FanInfoList { get; set; }

        /// <summary>
        /// 所有 单元盒的当前状态信息
        /// </summary>
        public List<JalnoRoModuleDto> ModuleInfoList { get; set; }

        #endregion

        #region 基本构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MagerScreen()
        {
            // The Set and Reset methods iterate and search these lists without null checks, so
            // they are created here and never left null by this class.
            this.ScreenInfo = new JalnoRoScreenDto();
            this.HubInfoList = new List<JalnoRoHubDto>();
            this.FanInfoList = new List<JalnoRoFanDto>();
            this.ModuleInfoList = new List<JalnoRoModuleDto>();
        }
        
        #endregion

        #region 更新Fan获取

        /// <summary>
        /// 通过配置信息设置风扇列表基础信息
        /// </summary>
        /// <param name="portFans"></param>
        public void SetFanList(List<CzPortFanConfig> portFans)
        {
            // Rebuilds the fan list from scratch, so entries added earlier by
            // SetFanList(List<CzFanBody>) are dropped too.
            this.FanInfoList.Clear();

            // Numbers fans 1..FanNum within each port. For example, port 1 with FanNum 3 and port
            // 2 with FanNum 2 give five entries: (1,1) (1,2) (1,3) (2,1) (2,2). A FanNum of 0 or
            // less adds nothing for that port.
            foreach (CzPortFanConfig t in portFans)
            {
                for (int x = 0; x < t.FanNum; x++)
                {
                    JalnoRoFanDto fanInfo = new JalnoRoFanDto();
                    fanInfo.Port = t.PortNo;
                    fanInfo.FanId = x + 1;
                    // Status 4 and BlowerStatus 0 are the starting values until a fan report
                    // reaches UpdateFanInfo, which overwrites both.
                    fanInfo.Status = 4;
                    fanInfo.BlowerStatus = 0;
                    this.FanInfoList.Add(fanInfo);
                }
            }
        }
        
        #endregion

        #region 更新集控hub格式数据

        /// <summary>
        /// 设置Hub列表
        /// </summary>
        /// <param name="hubList"></param>
        public void SetHubList(List<CzHubBody> hubList)
        {
            // Only updates entries already in HubInfoList. Reports with no matching entry are
            // ignored, and hubs missing from the batch keep their previous values.
            for (int i = 0; i < hubList.Count; i++)
            {
                CzHubBody hubItem = hubList[i];
                // Entries flagged IsBackup are skipped here. If several entries share a Port and
                // HubId, only the first is updated.
                JalnoRoHubDto dto = this.HubInfoList.FirstOrDefault(t => t.Port == hubItem.Port && t.HubId == hubItem.HubId && (!t.IsBackup));
                if (dto != null)
                {
                    this.UpdateHubInfo(dto, hubItem);
                }
            }
        }

        /// <summary>
        /// 重置所有Hub的状态为离线状态
        /// </summary>
        /// <param name="hubList"></param>
        public void ResetHubList(List<CzHubBody> hubList)
        {
            // Unlike SetHubList, the lookup here ignores IsBackup, so backup entries are also
            // updated or cleared. It compares every entry with the batch, which costs entries ×
            // reports comparisons.
            foreach (JalnoRoHubDto dto in this.HubInfoList)
            {
                CzHubBody body = hubList.FirstOrDefault(t => t.Port == dto.Port && t.HubId == dto.HubId);

                if (body == null)
                {
                    //重置hub 为离线状态
                    dto.Fps = dto.GammaIdx = dto.LinkStatus = dto.AvgTemp = 0;
                    dto.Ph2RxErr = dto.Ph1RxErr = dto.PhyReset = 0L;
                    dto.PowVoltage1 = dto.PowVoltage2 = 0.0;

                    dto.CpuVersion = dto.FpgaVersion = dto.SN = dto.Temperature = dto.Brightness = dto.Consumption = dto.Current = string.Empty;
                    dto.WarnStatus = dto.ErrorStatus = 0;
                    // A hub missing from the batch is marked Err, the same status UpdateHubInfo
                    // gives when LinkStatus is 1.
                    dto.HubStatus = (int)EMagerStatus.Err;

                    dto.ReceiveCardNum = dto.OutputNum = 0;
                }
                else
                {
                    this.UpdateHubInfo(dto, body);
                }
            }
        }

        /// <summary>
        /// 更新hub的状态
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="hubItem"></param>
        private void UpdateHubInfo(JalnoRoHubDto dto, CzHubBody hubItem)
        {
            // Bit 0 of EthernetStatus gives the first half of the text and bit 1 the second. For
            // example, a value of 2 gives "Err/OK" and 3 gives "OK/OK".
            dto.EthStatus = String.Format("{0}/{1}", 
                ((hubItem.HubStatus.EthernetStatus & 0x01) > 0 ? "OK" : "Err"),
                 ((hubItem.HubStatus.EthernetStatus & 0x02) > 0 ? "OK" : "Err"));
            dto.LinkStatus = hubItem.HubStatus.LinkStatus;
            // Formats as four-digit uppercase hex, so 0x12 becomes "0x0012". Values above 0xFFFF
            // simply print more digits.
            dto.MainboardType = String.Format("0x{0:X4}", hubItem.HubInfo.HardwareVersion);
            dto.CpuVersion = String.Format("0x{0:X4}", hubItem.HubInfo.CpuVersion);
            dto.FpgaVersion = String.Format("0x{0:X4}", hubItem.HubInfo.FpgaVersion);
            dto.AvgTemp = hubItem.HubTemperature.Temperature;
            // Dividing by 1000.0 forces floating-point division, so 5100 becomes 5.1 rather than
            // 5.
            dto.PowVoltage1 = hubItem.HubPower.Voltage1 / 1000.0;
            dto.PowVoltage2 = hubItem.HubPower.Voltage2 / 1000.0;

            dto.Fps = (int)hubItem.HubInfo.Frequence;
            // Keeps only letters, digits, underscore and hyphen, so "AB 12#x" becomes "AB12x".
            dto.SN = Regex.Replace(hubItem.HubInfo.SN, @"[^a-zA-Z0-9_-]", "");
            dto.GammaIdx = hubItem.HubInfo.GammaIndex;
            // The target fields do not share the source names: PhyErrorNum goes to FrameError,
            // PhyCheckErrorNum to Ph1RxErr, PhyResetTime to Ph2RxErr and PhyResetNum to PhyReset.
            dto.FrameError = hubItem.HubStatus.PhyErrorNum;
            dto.Ph1RxErr = hubItem.HubStatus.PhyCheckErrorNum;
            dto.Ph2RxErr = hubItem.HubStatus.PhyResetTime;
            dto.PhyReset = hubItem.HubStatus.PhyResetNum;
            dto.Temperature = String.Format("[{0}],[{1}]", hubItem.HubTemperature.TemperatureLeft, 
                hubItem.HubTemperature.TemperatureRight);

            // When no brightness block is reported, Brightness keeps its previous text, which may
            // be the empty string set by ResetHubList.
            if (hubItem.HubBright != null)
            {
                dto.Brightness = String.Format("{0}/{1}/{2}", hubItem.HubBright.Red, hubItem.HubBright.Green, hubItem.HubBright.Blue);
            }

            // Sums Current and Consumption over every power entry, divides each total by 1000 and
            // formats it with two decimals. A null or empty list leaves both strings unchanged.
            if ((hubItem.HubPower?.PowerList != null) && (hubItem.HubPower.PowerList.Count > 0))
            {
                dto.Current = (hubItem.HubPower.PowerList.Sum(t => t.Current) / 1000).ToString("F2");
                dto.Consumption = (hubItem.HubPower.PowerList.Sum(t => t.Consumption) / 1000).ToString("F2");
            }

            dto.WarnStatus = hubItem.HubStatus.WarnStatus;
            dto.ErrorStatus = hubItem.HubStatus.ErrorStatus;

            // New lists are created on every update, so details from an earlier report never build
            // up or linger.
            dto.ErrorList = new List<CzAbnormalItemDto>();
            dto.WarnList = new List<CzAbnormalItemDto>();
            if (hubItem.HubStatus.ErrorDetail != null)
            {
                foreach (JalnoRoAbnormalDetail t in hubItem.HubStatus.ErrorDetail)
                {
                    dto.ErrorList.Add(new CzAbnormalItemDto()
                    {
                        Event = t.Event,
                        Suggest = t.Suggest,
                    });
                }
            }
            if (hubItem.HubStatus.WarnDetail != null)
            {
                foreach (JalnoRoAbnormalDetail t in hubItem.HubStatus.WarnDetail)
                {
                    dto.WarnList.Add(new CzAbnormalItemDto()
                    {
                        Event = t.Event,
                        Suggest = t.Suggest,
                    });
                }
            }
            dto.RunTime = hubItem.HubStatus.RunTime;

            // The checks are ordered, so link loss wins. For example, LinkStatus 1 together with
            // ErrorStatus 5 still gives Err, not Error.
            dto.HubStatus = (int)EMagerStatus.Normal;
            if (hubItem.HubStatus.LinkStatus == 1)
            {
                dto.HubStatus = (int)EMagerStatus.Err;
            }
            else if (hubItem.HubStatus.ErrorStatus > 0)
            {
                dto.HubStatus = (int)EMagerStatus.Error;
            }
            else if (hubItem.HubStatus.WarnStatus > 0)
            {
                dto.HubStatus = (int)EMagerStatus.Warning;
            }

            // Both counts get the same product. For example, 4 columns by 3 rows gives 12.
            dto.ReceiveCardNum = dto.OutputNum = (int)(hubItem.HubInfo.ModuleColumn * hubItem.HubInfo.ModuleRow);
          
        }
        
        #endregion

        #region 更新单元盒格式数据

        /// <summary>
        /// 设置单元盒列表
        /// </summary>
        /// <param name="tileList"></param>
        public void SetModuleList(List<CzModuleBody> tileList)
        {
            // Matches on Port, HubId and TileNum == ModuleId, and only updates existing entries.
            // Unknown modules are ignored.
            for (int i = 0; i < tileList.Count; i++)
            {
                CzModuleBody tileItem = tileList[i];
                JalnoRoModuleDto tileInfo = this.ModuleInfoList.FirstOrDefault(t => t.Port == tileItem.Port &&
                        t.HubId == tileItem.HubId && t.TileNum == tileItem.ModuleId);
                if (tileInfo != null)
                {
                    this.UpdateModuleInfo(tileInfo, tileItem);
                }
            }
        }
        
        /// <summary>
        /// 重置单元盒状态
        /// </summary>
        /// <param name="tileList"></param>
        public void ResetModuleList(List<CzModuleBody> tileList)
        {
            // Modules absent from the batch are cleared and marked Err. ColorStatus, EthStatus,
            // FrameErrorNum and the error and warning lists are not touched here.
            foreach (JalnoRoModuleDto dto in this.ModuleInfoList)
            {
                CzModuleBody item = tileList.FirstOrDefault(t => t.Port == dto.Port 
                    && t.HubId == dto.HubId && t.ModuleId == dto.TileNum);
                if (item == null)
                {
                    //重置为断开状态
                    dto.Temperature = String.Format("{0}℃", 0);
                    dto.PixelError = String.Format("R:{0}; G:{0}; B:{0}", 0);
                    dto.Voltage = String.Format("{0}V", 0);
                   
                    dto.WarnStatus = dto.ErrorStatus = 0;
                    dto.GammaIndex = dto.Fps = 0;
                    dto.DeadLedRed = dto.DeadLedGreen = dto.DeadLedBlue = dto.LinkStatus = 0;
                    dto.FpgaVersion = dto.CpuVersion = dto.PowerL = dto.PowerR = dto.Runtime = dto.Brightness = string.Empty;
                    dto.AdValue = dto.BIN = dto.WaterIn = dto.SN = string.Empty;
                    dto.SignalError = 0;
                    dto.PhyErrorNum = dto.PhyP2ErrorNum = 0;
                    dto.Status = (int)EMagerStatus.Err;
                }
                else
                {
                    this.UpdateModuleInfo(dto, item);
                }
            }

        }

        /// <summary>
        /// 更新单元盒状态
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="tileItem"></param>
        private void UpdateModuleInfo(JalnoRoModuleDto dto, CzModuleBody tileItem)
        {
            // If TileTemperature is null, the argument is null and String.Format prints it as
            // empty, giving just "℃".
            dto.Temperature = String.Format("{0}℃", tileItem.TileTemperature?.Temperature);
            // Masking with 0x7FFFFFFF clears the top bit before the int cast, so 0x80000005 shows
            // as 5. DeadLedRed/Green/Blue further down cast without this mask, so they can differ
            // from the PixelError text when that bit is set.
            long ledRedDeadNum = (int)((tileItem.TileStatus?.LedRDeadNum ?? 0) & 0x7FFFFFFF);
            long ledGreenDeadNum = (int)((tileItem.TileStatus?.LedGDeadNum ?? 0) & 0x7FFFFFFF);
            long ledblueDeadNum = (int)((tileItem.TileStatus?.LedBDeadNum ?? 0) & 0x7FFFFFFF);
            dto.PixelError = String.Format("R:{0}; G:{1}; B:{2}", ledRedDeadNum, ledGreenDeadNum, ledblueDeadNum);
            // Multiplies nothing but divides by 1000.0. For example, 12000 prints as "[12.00V]". A
            // null TilePower yields null values, which format as empty, giving "[V] [V]".
            dto.Voltage = String.Format("[{0:F2}V] [{1:F2}V]", tileItem.TilePower?.Voltage1 / 1000.0, tileItem.TilePower?.Voltage2 / 1000.0);
            dto.WarnStatus = tileItem.TileStatus?.WarnStatus ?? 0;
            dto.ErrorStatus = tileItem.TileStatus?.ErrorStatus ?? 0;
            // With TileStatus null, the lifted & gives null and null > 0 is false, so the result
            // is "Err/Err".
            dto.EthStatus = String.Format("{0}/{1}",
               ((tileItem.TileStatus?.EthernetStatus & 0x01) > 0 ? "OK" : "Err"),
                ((tileItem.TileStatus?.EthernetStatus & 0x02) > 0 ? "OK" : "Err"));

            // Every numeric read below falls back to 0 through ?? so that a missing sub-block
            // still produces a complete DTO.
            dto.LinkStatus = tileItem.TileStatus?.LinkStatus ?? 0;
            dto.CpuVersion = String.Format("0x{0:X4}", tileItem.TileInfo?.CpuVersion ?? 0);
            dto.FpgaVersion = String.Format("0x{0:X4}", tileItem.TileInfo?.FpgaVersion ?? 0);

            dto.GammaIndex = tileItem.TileInfo?.GammaIndex ?? 0;

            // Brightness is only replaced when a brightness block is present. Otherwise the
            // previous text stays.
            if(tileItem.TileBright != null)
            {

                dto.Brightness = String.Format("{0}/{1}/{2}", tileItem.TileBright.Red, tileItem.TileBright.Green, tileItem.TileBright.Blue);
            }

            // Same source values as Voltage, but as bare two-decimal numbers. For example, 5000
            // gives "5.00", and a missing power block gives "0.00".
            dto.PowerL = ((tileItem.TilePower?.Voltage1 ?? 0) / 1000.0).ToString("F2");
            dto.PowerR = ((tileItem.TilePower?.Voltage2 ?? 0) / 1000.0).ToString("F2");
            dto.Fps = (int)(tileItem.TileInfo?.Frequence ?? 0);
            // AdValue becomes null, not empty, when TileLight is null.
            dto.AdValue = tileItem.TileLight?.LightSensorValue.ToString();
            dto.FrameErrorNum = tileItem.TileStatus?.PhyErrorNum ?? 0;
            dto.PhyErrorNum = tileItem.TileStatus?.PhyCheckErrorNum ?? 0;
            dto.PhyP2ErrorNum = tileItem.TileStatus?.PhyResetNum ?? 0;
            dto.DeadLedRed = (int)(tileItem.TileStatus?.LedRDeadNum ?? 0);
            dto.DeadLedGreen = (int)(tileItem.TileStatus?.LedGDeadNum ?? 0);
            dto.DeadLedBlue = (int)(tileItem.TileStatus?.LedBDeadNum ?? 0);
            dto.SN = Regex.Replace(tileItem.TileInfo?.Sn ?? string.Empty, @"[^a-zA-Z0-9_-]", "");
            dto.BIN = Regex.Replace(tileItem.TileInfo?.Bin ?? string.Empty, @"[^a-zA-Z0-9_-]", "");
            // Only a status of exactly 1 reads as "YES". Null or any other value gives "NO".
            dto.WaterIn = (tileItem.TileStatus?.WaterInStatus == 1) ? "YES" : "NO";
            dto.Temperature = String.Format("{0}℃", tileItem.TileTemperature?.Temperature);
            // RunTime text comes from ConvertHelper.GetRunTimeUnit, which is passed 0 when there
            // is no status block.
            dto.Runtime = ConvertHelper.GetRunTimeUnit(tileItem.TileStatus?.RunTime ?? 0);
            // Both statuses start at Normal and are only downgraded by the checks below. They stay
            // Normal if TileStatus is null, because the method returns before any check.
            dto.Status = (int)EMagerStatus.Normal;
            dto.ColorStatus = (int)EMagerStatus.Normal;
            dto.ErrorStatus = tileItem.TileStatus?.ErrorStatus ?? 0;
            dto.WarnStatus = tileItem.TileStatus?.WarnStatus ?? 0;

            dto.ErrorList = new List<CzAbnormalItemDto>();
            if (tileItem.TileStatus?.ErrorDetail != null)
            {
                foreach(JalnoRoAbnormalDetail t in tileItem.TileStatus.ErrorDetail)
                {
                    dto.ErrorList.Add(new CzAbnormalItemDto()
                    {
                        Event = t.Event,
                        Suggest = t.Suggest,
                    });
                }
            }

            dto.WarnList = new List<CzAbnormalItemDto>();
            if (tileItem.TileStatus?.WarnDetail!=null)
            {
                foreach (JalnoRoAbnormalDetail t in tileItem.TileStatus.WarnDetail)
                {
                    dto.WarnList.Add(new CzAbnormalItemDto()
                    {
                        Event = t.Event,
                        Suggest = t.Suggest,
                    });
                }
            }

            dto.SignalError = tileItem.TileStatus?.SignalErrorType ?? 0;
            if (tileItem.TileStatus == null)
            {
                return;
            }
            // Link loss sets both statuses to Err and returns early, so the color classification
            // below is skipped.
            if (tileItem.TileStatus.LinkStatus == 1)
            {
                dto.Status = (int)EMagerStatus.Err;
                dto.ColorStatus = (int)EMagerStatus.Err;
                return;
            }
            else if (tileItem.TileStatus.ErrorStatus > 0)
                dto.Status = (int)EMagerStatus.Error;
            else if (tileItem.TileStatus.WarnStatus > 0)
                dto.Status = (int)EMagerStatus.Warning;

            // ColorStatus checks run in priority order on either word. First any bit in 0xC00000
            // gives PixelErrorAcross, then bit 0x8000 gives SameData, then bit 0x200000 gives
            // BrightError, then general Error and Warning. For example, WarnStatus 0x400000 gives
            // Status Warning but ColorStatus PixelErrorAcross.
            if ((tileItem.TileStatus.WarnStatus & 0xC00000) > 0 || (tileItem.TileStatus.ErrorStatus & 0xC00000) > 0)
            {
                dto.ColorStatus = (int)EMagerStatus.PixelErrorAcross;
            }
            else if ((tileItem.TileStatus.WarnStatus & 0x8000) > 0 || (tileItem.TileStatus.ErrorStatus & 0x8000) > 0)
            {
                dto.ColorStatus = (int)EMagerStatus.SameData;

            }
            else if ((tileItem.TileStatus.WarnStatus & 0x200000) > 0 || (tileItem.TileStatus.ErrorStatus & 0x200000) > 0)
            {
                dto.ColorStatus = (int)EMagerStatus.BrightError;
            }
            else if (tileItem.TileStatus.ErrorStatus > 0)
            {
                dto.ColorStatus = (int)EMagerStatus.Error;
            }
            else if (tileItem.TileStatus.WarnStatus > 0)
            {
                dto.ColorStatus = (int)EMagerStatus.Warning;
            }

        }
        
        #endregion

        #region 更新风扇格式数据

        /// <summary>
        /// 设置风扇列表
        /// </summary>
        /// <param name="fanList"></param>
        public void SetFanList(List<CzFanBody> fanList)
        {
            // Unlike hubs and modules, an unknown Port and FanId pair is appended as a new entry
            // before updating. For example, a report for fan 4 on a port configured with three
            // fans adds a fourth entry.
            for (int i = 0; i < fanList.Count; i++)
            {
                CzFanBody fanItem = fanList[i];
                JalnoRoFanDto fanInfo = this.FanInfoList.FirstOrDefault(t => t.Port == fanItem.Port && t.FanId == fanItem.FanId);
                if (fanInfo == null)
                {
                    fanInfo = new JalnoRoFanDto();
                    fanInfo.Port = fanItem.Port;
                    fanInfo.FanId = fanItem.FanId;
                    this.FanInfoList.Add(fanInfo);
                }

                this.UpdateFanInfo(fanInfo, fanItem);
            }
        }

        /// <summary>
        /// 重置风扇数据
        /// </summary>
        /// <param name="fanList"></param>
        public void ResetFanList(List<CzFanBody> fanList)
        {
            // Fans absent from the batch get LinkStatus 1, the value UpdateFanInfo treats as Err.
            // Their Status field is not changed here, though.
            foreach (JalnoRoFanDto dto in this.FanInfoList)
            {
                CzFanBody item = fanList.FirstOrDefault(t => t.Port == dto.Port && t.FanId == dto.FanId);
                if (item == null)
                {
                    //重置为断开状态
                    dto.SN = string.Empty;
                    dto.LinkStatus = 1;
                    // Zeroes the readings and versions. Status, PhyCheckErrorNum, PhyResetTime and
                    // PhyResetNum keep their last reported values.
                    dto.RunTime = dto.EthernetStatus = dto.Temp = dto.Voltage1 = dto.Voltage2 = 0;
                    dto.BlowerStatus = dto.FpgaVersion = dto.CpuVersion = dto.Voltage1 = dto.Voltage2 = 0;
                    dto.CpuVersion = dto.FpgaVersion = dto.HardwareVersion = 0;
                }
                else
                {
                    this.UpdateFanInfo(dto, item);
                }
            }
        }

        /// <summary>
        /// 更新风扇信息
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="fanItem"></param>
        private void UpdateFanInfo(JalnoRoFanDto dto, CzFanBody fanItem)
        {
            // Status, Blower, Info, Power and Temperature are dereferenced without null checks, so
            // each must be present in the report. Status priority is LinkStatus 1, then
            // ErrorStatus > 0, then WarnStatus > 0.
            dto.Status = (int)EMagerStatus.Normal;
            if (fanItem.Status.LinkStatus == 1)
            {
                dto.Status = (int)EMagerStatus.Err;
            }
            else if (fanItem.Status.ErrorStatus > 0)
            {
                dto.Status = (int)EMagerStatus.Error;
            }
            else if (fanItem.Status.WarnStatus > 0)
            {
                dto.Status = (int)EMagerStatus.Warning;
            }

            // Fan values are copied as raw numbers, without the hex formatting or voltage scaling
            // used for hubs and modules.
            dto.BlowerStatus = fanItem.Blower.Enable;
            dto.HardwareVersion = fanItem.Info.HardwareVersion;
            dto.CpuVersion = fanItem.Info.CpuVersion;
            dto.FpgaVersion = fanItem.Info.FpgaVersion;
            dto.SN = fanItem.Info.SN;
            dto.Voltage1 = fanItem.Power.Voltage1;
            dto.Voltage2 = fanItem.Power.Voltage2;
            dto.Temp = fanItem.Temperature.Temp;
            
            //Status
            dto.EthernetStatus = fanItem.Status.EthernetStatus;
            // The raw LinkStatus is stored along with the derived Status, so a later ResetFanList
            // can overwrite it with 1 independently of Status.
            dto.LinkStatus = fanItem.Status.LinkStatus;
            dto.RunTime = fanItem.Status.RunTime;
            dto.PhyCheckErrorNum = fanItem.Status.PhyCheckErrorNum;
            dto.PhyResetTime = fanItem.Status.PhyResetTime;
            dto.PhyResetNum = fanItem.Status.PhyResetNum;
        }
        #endregion

    }
}
