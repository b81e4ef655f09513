/*
 * Backs an editing page for one warning rule: bindable flags and thresholds for environment
 * sensors, pixel checks, reboot, display units, module boards and the fan. InitData copies a
 * CzWarningConfig into these properties, turning 1/0 fields into bools, and SetWarningSetting
 * writes every property back into the same _config object. SetConfigData loads a rule record,
 * deserializing its ConfigJson into _config and then calling InitData. SaveConfig and
 * HasDataModify both run SetWarningSetting first and then serialize _config, either to send it to
 * the server or to compare it with the loaded JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using jalnoRo.Common.EnumFiles;
using jalnoRo.Common;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// View model for one warning rule. State flows one way on load (config object to properties,
    /// through InitData) and the other way on save or compare (properties to config object, through
    /// SetWarningSetting). Setters on most numeric thresholds reject out-of-range input by keeping
    /// the old value. Every setter raises the change notification, so bound controls re-read the
    /// property. Several master enable setters force their dependent flags to false when switched
    /// off.
    /// </summary>
    public class WarningRulePageVm : ViewModelBase
    {
        #region Property
        #region 环境预警
        /// <summary>
        /// 云端监测
        /// </summary>
        private bool _cloudMonitorEnable = false;
        /// <summary>
        /// Loaded from SensorInfo.CloudMonitor with a null-conditional read, so a missing
        /// CloudMonitor section shows as false. On save it is written back as a byte, 1 or 0.
        /// </summary>
        public bool CloudMonitorEnable
        {
            get { return _cloudMonitorEnable; }
            set
            {
                _cloudMonitorEnable = value;
                OnPropertyChanged("CloudMonitorEnable");
            }
        }
        /// <summary>
        /// 电源监测
        /// </summary>
        private bool _powerCheckEnable = false;
        /// <summary>
        /// Like CloudMonitorEnable, this flag reads as false when the Power section is absent.
        /// SetWarningSetting writes it to SensorInfo.Power.Enable.
        /// </summary>
        public bool PowerCheckEnable
        {
            get { return _powerCheckEnable; }
            set
            {
                _powerCheckEnable = value;
                OnPropertyChanged("PowerCheckEnable");
            }
        }
        /// <summary>
        /// Oled监测
        /// </summary>
        private bool _oledCheckEnable = false;
        /// <summary>
        /// Read from SensorInfo.Oled with a fallback of 0, so it shows false when that section is
        /// missing.
        /// </summary>
        public bool OledCheckEnable
        {
            get { return _oledCheckEnable; }
            set
            {
                _oledCheckEnable = value;
                OnPropertyChanged("OledCheckEnable");
            }
        }
        /// <summary>
        /// HDMI监测
        /// </summary>
        private bool _hdmiCheckEnable = false;
        /// <summary>
        /// This flag and the next two share the SensorInfo.Port section. Each is read with its own
        /// null-conditional, so a missing Port section turns all three off.
        /// </summary>
        public bool HdmiCheckEnable
        {
            get { return _hdmiCheckEnable; }
            set
            {
                _hdmiCheckEnable = value;
                OnPropertyChanged("HdmiCheckEnable");
            }
        }
        /// <summary>
        /// 以太网监测
        /// </summary>
        private bool _ethernetCheckEnable = false;
        /// <summary>
        /// Second of the three Port flags. It is loaded and saved independently of HdmiCheckEnable.
        /// </summary>
        public bool EthernetCheckEnable
        {
            get { return _ethernetCheckEnable; }
            set
            {
                _ethernetCheckEnable = value;
                OnPropertyChanged("EthernetCheckEnable");
            }
        }
        /// <summary>
        /// 屏幕监测
        /// </summary>
        private bool _screenCheckEnable = false;
        /// <summary>
        /// Third Port flag. It is written to SensorInfo.Port.ScreenCheckEnable on save.
        /// </summary>
        public bool ScreenCheckEnable
        {
            get { return _screenCheckEnable; }
            set
            {
                _screenCheckEnable = value;
                OnPropertyChanged("ScreenCheckEnable");
            }
        }
        /// <summary>
        /// 内部温度预警
        /// </summary>
        private bool _insideTempWarning = false;
        /// <summary>
        /// The inside-temperature group has no master enable property, so nothing clears this flag
        /// automatically. On save it is stored as the InsideTempWarning.WarnEnable byte.
        /// </summary>
        public bool InsideTempWarning
        {
            get { return _insideTempWarning; }
            set
            {
                _insideTempWarning = value;
                OnPropertyChanged("InsideTempWarning");
            }
        }
        /// <summary>
        /// 内部温度低温阈值
        /// </summary>
        private int _insideTempLowWarnThreshold = 0;
        /// <summary>
        /// The setter keeps only values from -128 to 127, the span of a signed byte. Setting 200
        /// leaves the old value in place, but the notification still fires, so the binding shows
        /// the kept number again. The low and high thresholds are not checked against each other.
        /// </summary>
        public int InsideTempLowWarnThreshold
        {
            get { return _insideTempLowWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _insideTempLowWarnThreshold = value;
                }
                OnPropertyChanged("InsideTempLowWarnThreshold");
            }
        }
        /// <summary>
        /// 内部温度高温阈值
        /// </summary>
        private int _insideTempHighWarnThreshold = 0;
        /// <summary>
        /// Same -128 to 127 guard as the low threshold. A loaded HighTempWarnThresholdValue outside
        /// that span is dropped, and the property keeps whatever it held before InitData ran.
        /// </summary>
        public int InsideTempHighWarnThreshold
        {
            get { return _insideTempHighWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _insideTempHighWarnThreshold = value;
                }
                OnPropertyChanged("InsideTempHighWarnThreshold");
            }
        }
        /// <summary>
        /// 内部温度回差阈值
        /// </summary>
        private int _insideTempWarnBacklashThreshold = 0;
        /// <summary>
        /// No range check: any int is stored and later written to WarnBacklashThresholdValue
        /// unchanged.
        /// </summary>
        public int InsideTempWarnBacklashThreshold
        {
            get { return _insideTempWarnBacklashThreshold; }
            set
            {
                _insideTempWarnBacklashThreshold = value;
                OnPropertyChanged("InsideTempWarnBacklashThreshold");
            }
        }
        /// <summary>
        /// 内部温度亮度限制
        /// </summary>
        private bool _insideTempWarnBrightLimit = false;
        /// <summary>
        /// A plain on/off flag. Its threshold is the next property, and the two are saved as
        /// WarnBrightLimitEnable and WarnBrightLimitValue.
        /// </summary>
        public bool InsideTempWarnBrightLimit
        {
            get { return _insideTempWarnBrightLimit; }
            set
            {
                _insideTempWarnBrightLimit = value;
                OnPropertyChanged("InsideTempWarnBrightLimit");
            }
        }
        /// <summary>
        /// 内部温度亮度阈值
        /// </summary>
        private int _insideTempWarnBriLimitThreshold = 0;
        /// <summary>
        /// Accepts 0 to 100 inclusive, the same span shown in the MaxLevel text. For example,
        /// setting 101 leaves the previous value, and setting 0 is accepted.
        /// </summary>
        public int InsideTempWarnBriLimitThreshold
        {
            get { return _insideTempWarnBriLimitThreshold; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _insideTempWarnBriLimitThreshold = value;
                }
                OnPropertyChanged("InsideTempWarnBriLimitThreshold");
            }
        }
        /// <summary>
        /// 环温传感器启用
        /// </summary>
        private bool _outsideTempEnable = false;
        /// <summary>
        /// Turning this off also sets OutsideTempWarning and OutsideTempWarnBrightLimit to false
        /// through their setters, so both raise notifications. Turning it back on restores neither
        /// flag. It is the only outside-temperature value that stores its own Enable byte.
        /// </summary>
        public bool OutsideTempEnable
        {
            get { return _outsideTempEnable; }
            set
            {
                _outsideTempEnable = value;
                if (!value)
                {
                    OutsideTempWarning = false;
                    OutsideTempWarnBrightLimit = false;
                }
                OnPropertyChanged("OutsideTempEnable");
            }
        }
        /// <summary>
        /// 环境温度预警
        /// </summary>
        private bool _outsideTempWarning = false;
        /// <summary>
        /// Cleared whenever OutsideTempEnable is set to false. InitData assigns it after
        /// OutsideTempEnable, so the loaded WarnEnable value is what remains.
        /// </summary>
        public bool OutsideTempWarning
        {
            get { return _outsideTempWarning; }
            set
            {
                _outsideTempWarning = value;
                OnPropertyChanged("OutsideTempWarning");
            }
        }
        /// <summary>
        /// 环境温度低温阈值
        /// </summary>
        private int _outsideTempLowWarnThreshold = 0;
        /// <summary>
        /// Uses the same -128 to 127 guard as the inside thresholds. A rejected value still raises
        /// the notification.
        /// </summary>
        public int OutsideTempLowWarnThreshold
        {
            get { return _outsideTempLowWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _outsideTempLowWarnThreshold = value;
                }
                OnPropertyChanged("OutsideTempLowWarnThreshold");
            }
        }
        /// <summary>
        /// 环境温度高温阈值
        /// </summary>
        private int _outsideTempHighWarnThreshold = 0;
        /// <summary>
        /// High limit for the outside sensor. It has the same range rule and is not compared with
        /// the low limit.
        /// </summary>
        public int OutsideTempHighWarnThreshold
        {
            get { return _outsideTempHighWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _outsideTempHighWarnThreshold = value;
                }
                OnPropertyChanged("OutsideTempHighWarnThreshold");
            }
        }
        /// <summary>
        /// 环境温度回差阈值
        /// </summary>
        private int _outsideTempWarnBacklashThreshold = 0;
        /// <summary>
        /// Unchecked like the inside backlash value: any int is stored and saved.
        /// </summary>
        public int OutsideTempWarnBacklashThreshold
        {
            get { return _outsideTempWarnBacklashThreshold; }
            set
            {
                _outsideTempWarnBacklashThreshold = value;
                OnPropertyChanged("OutsideTempWarnBacklashThreshold");
            }
        }
        /// <summary>
        /// 环境温度亮度限制
        /// </summary>
        private bool _outsideTempWarnBrightLimit = false;
        /// <summary>
        /// Cleared together with OutsideTempWarning when OutsideTempEnable goes false.
        /// </summary>
        public bool OutsideTempWarnBrightLimit
        {
            get { return _outsideTempWarnBrightLimit; }
            set
            {
                _outsideTempWarnBrightLimit = value;
                OnPropertyChanged("OutsideTempWarnBrightLimit");
            }
        }
        /// <summary>
        /// 环境温度亮度阈值
        /// </summary>
        private int _outsideTempWarnBriLimitThreshold = 0;
        /// <summary>
        /// Accepts only 0 to 100. For example, -5 is ignored and the old value stays.
        /// </summary>
        public int OutsideTempWarnBriLimitThreshold
        {
            get { return _outsideTempWarnBriLimitThreshold; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _outsideTempWarnBriLimitThreshold = value;
                }
                OnPropertyChanged("OutsideTempWarnBriLimitThreshold");
            }
        }
        /// <summary>
        /// 门控检测
        /// </summary>
        private bool _doorCheckEnable = false;
        /// <summary>
        /// Switching door checking off forces DoorCheckWarning and DoorCheckBlack to false.
        /// Switching it on leaves them as they are.
        /// </summary>
        public bool DoorCheckEnable
        {
            get { return _doorCheckEnable; }
            set
            {
                _doorCheckEnable = value;
                if (!value)
                {
                    DoorCheckWarning = false;
                    DoorCheckBlack = false;
                }
                OnPropertyChanged("DoorCheckEnable");
            }
        }
        /// <summary>
        /// 门控检测预警启用
        /// </summary>
        private bool _doorCheckWarning = false;
        /// <summary>
        /// Dependent on DoorCheckEnable. It is saved as DoorWarning.WarnEnable.
        /// </summary>
        public bool DoorCheckWarning
        {
            get { return _doorCheckWarning; }
            set
            {
                _doorCheckWarning = value;
                OnPropertyChanged("DoorCheckWarning");
            }
        }
        /// <summary>
        /// 门控检测下黑启用
        /// </summary>
        private bool _doorCheckBlack = false;
        /// <summary>
        /// Second dependent of DoorCheckEnable. It is saved as DoorWarning.BlackEnable.
        /// </summary>
        public bool DoorCheckBlack
        {
            get { return _doorCheckBlack; }
            set
            {
                _doorCheckBlack = value;
                OnPropertyChanged("DoorCheckBlack");
            }
        }
        /// <summary>
        /// LC传感器启用
        /// </summary>
        private bool _lcEnable = false;
        /// <summary>
        /// Turning the LC sensor off clears LcWarning only. The default brightness mode and level
        /// keep their values.
        /// </summary>
        public bool LcEnable
        {
            get { return _lcEnable; }
            set
            {
                _lcEnable = value;
                if (!value)
                {
                    LcWarning = false;
                }
                OnPropertyChanged("LcEnable");
            }
        }
        /// <summary>
        /// LC传感器预警启用
        /// </summary>
        private bool _lcWarning = false;
        /// <summary>
        /// Cleared by LcEnable going false. InitData loads it right after LcEnable, so the loaded
        /// value wins.
        /// </summary>
        public bool LcWarning
        {
            get { return _lcWarning; }
            set
            {
                _lcWarning = value;
                OnPropertyChanged("LcWarning");
            }
        }

        /// <summary>
        /// 默认亮度模式
        /// </summary>
        private int _lcErrorDefaultBriMode = 0;
        /// <summary>
        /// No range check here, but SetWarningSetting casts the value to byte, so only its low 8
        /// bits reach the config. For example, 258 would be stored as 2.
        /// </summary>
        public int LcErrorDefaultBriMode
        {
            get { return _lcErrorDefaultBriMode; }
            set
            {
                _lcErrorDefaultBriMode = value;
                OnPropertyChanged("LcErrorDefaultBriMode");
            }
        }
        /// <summary>
        /// 错误亮度等级
        /// </summary>
        private int _lcErrorDefaultBriLevel = 0;
        /// <summary>
        /// Accepts 0 to 100. It is saved unchanged as LcWarning.DefaultBrightness.
        /// </summary>
        public int LcErrorDefaultBriLevel
        {
            get { return _lcErrorDefaultBriLevel; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _lcErrorDefaultBriLevel = value;
                }
                OnPropertyChanged("LcErrorDefaultBriLevel");
            }
        }

        /// <summary>
        /// 自动像素检测启用
        /// </summary>
        private bool _autoPixelCheckEnable = false;
        /// <summary>
        /// Turning automatic pixel checking off clears both PixelCheckWarnEnable and
        /// PixelCheckBlackEnable. The check time, type and percentages keep their values.
        /// </summary>
        public bool AutoPixelCheckEnable
        {
            get { return _autoPixelCheckEnable; }
            set
            {
                _autoPixelCheckEnable = value;
                if (!value)
                {
                    PixelCheckWarnEnable = false;
                    PixelCheckBlackEnable = false;
                }
                OnPropertyChanged("AutoPixelCheckEnable");
            }
        }
        /// <summary>
        /// 自动像素检测时间
        /// </summary>
        private int _autoPixelCheckTime = 0;
        /// <summary>
        /// Holds a time as an hhmm integer: "08:30" loads as 830. SetWarningSetting splits it back
        /// with /100 and %100, so 830 becomes "08:30". No range check is applied, so 875 would save
        /// as "08:75".
        /// </summary>
        public int AutoPixelCheckTime
        {
            get { return _autoPixelCheckTime; }
            set
            {
                _autoPixelCheckTime = value;
                OnPropertyChanged("AutoPixelCheckTime");
            }
        }
        /// <summary>
        /// 检测信号类型 R|G|B
        /// </summary>
        private int _pixelCheckType = 0;
        /// <summary>
        /// Loaded bitmask of channels: 0x01 blue, 0x02 green, 0x04 red. Only InitData reads it, to
        /// set the three Signal*PixelChecked flags. On save, ValidCheckSignalType is rebuilt from
        /// those flags, not from this property.
        /// </summary>
        public int PixelCheckType
        {
            get { return _pixelCheckType; }
            set
            {
                _pixelCheckType = value;
                OnPropertyChanged("PixelCheckType");
            }
        }
        /// <summary>
        /// 像素检测预警启用
        /// </summary>
        private bool _pixelCheckWarnEnable = false;
        /// <summary>
        /// Cleared when AutoPixelCheckEnable is switched off.
        /// </summary>
        public bool PixelCheckWarnEnable
        {
            get { return _pixelCheckWarnEnable; }
            set
            {
                _pixelCheckWarnEnable = value;
                OnPropertyChanged("PixelCheckWarnEnable");
            }
        }
        /// <summary>
        /// 像素检测预警阈值
        /// </summary>
        private int _pixelCheckWarnPercent = 0;
        /// <summary>
        /// Accepts 0 to 100. Out-of-range input keeps the prior percentage.
        /// </summary>
        public int PixelCheckWarnPercent
        {
            get { return _pixelCheckWarnPercent; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _pixelCheckWarnPercent = value;
                }
                OnPropertyChanged("PixelCheckWarnPercent");
            }
        }
        /// <summary>
        /// 像素检测下黑启用
        /// </summary>
        private bool _pixelCheckBlackEnable = false;
        /// <summary>
        /// Second dependent of AutoPixelCheckEnable, cleared with the warning flag.
        /// </summary>
        public bool PixelCheckBlackEnable
        {
            get { return _pixelCheckBlackEnable; }
            set
            {
                _pixelCheckBlackEnable = value;
                OnPropertyChanged("PixelCheckBlackEnable");
            }
        }
        /// <summary>
        /// 像素检测下黑阈值
        /// </summary>
        private int _pixelCheckBlackPercent = 0;
        /// <summary>
        /// Unlike PixelCheckWarnPercent, this setter has no range check, so any int is stored and
        /// saved as BlackPercent.
        /// </summary>
        public int PixelCheckBlackPercent
        {
            get { return _pixelCheckBlackPercent; }
            set
            {
                _pixelCheckBlackPercent = value;
                OnPropertyChanged("PixelCheckBlackPercent");
            }
        }
        /// <summary>
        /// 定时重启启用
        /// </summary>
        private bool _rebootEnable = false;
        /// <summary>
        /// Saved as RebootInfo.Enable. Nothing else depends on it.
        /// </summary>
        public bool RebootEnable
        {
            get { return _rebootEnable; }
            set
            {
                _rebootEnable = value;
                OnPropertyChanged("RebootEnable");
            }
        }
        /// <summary>
        /// 重启时间
        /// </summary>
        private int _rebootTime = 0;
        /// <summary>
        /// Same hhmm encoding as AutoPixelCheckTime. For example, 2300 is written as "23:00", and 5
        /// as "00:05".
        /// </summary>
        public int RebootTime
        {
            get { return _rebootTime; }
            set
            {
                _rebootTime = value;
                OnPropertyChanged("RebootTime");
            }
        }
        #endregion

        #region 显示单元预警设置
        /// <summary>
        /// 通讯连续错误启用
        /// </summary>
        private bool _tileLoopBackErrorEnable = false;
        /// <summary>
        /// Stored in SignalInfo.LoopbackErrEnable. It is not tied to TileSignalCheckEnable, so
        /// switching that off leaves this flag alone.
        /// </summary>
        public bool TileLoopBackErrorEnable
        {
            get { return _tileLoopBackErrorEnable; }
            set
            {
                _tileLoopBackErrorEnable = value;
                OnPropertyChanged("TileLoopBackErrorEnable");
            }
        }
        /// <summary>
        /// 驱动IC故障表现启用
        /// </summary>
        private bool _tileDriveSignalCheckEnable = false;
        /// <summary>
        /// The property name differs from its backing field, but it maps to
        /// SignalInfo.DrvIcSignalCheckEnable on both load and save.
        /// </summary>
        public bool TileDrvIcSignalCheckEnable
        {
            get { return _tileDriveSignalCheckEnable; }
            set
            {
                _tileDriveSignalCheckEnable = value;
                OnPropertyChanged("TileDrvIcSignalCheckEnable");
            }
        }
        /// <summary>
        /// 驱动IC故障检测启用
        /// </summary>
        private bool _tileDriveCheckEnable = false;
        /// <summary>
        /// Maps to SignalInfo.DrvIcCheckEnable. Like the loopback flag, no master flag clears it.
        /// </summary>
        public bool TileDrvIcCheckEnable
        {
            get { return _tileDriveCheckEnable; }
            set
            {
                _tileDriveCheckEnable = value;
                OnPropertyChanged("TileDrvIcCheckEnable");
            }
        }
        /// <summary>
        /// 显示单元像素检测
        /// </summary>
        private bool _tilePixelCheckEnable = false;
        /// <summary>
        /// Switching display-unit pixel checking off clears TilePixelCheckWarnEnable. The
        /// percentage is kept.
        /// </summary>
        public bool TilePixelCheckEnable
        {
            get { return _tilePixelCheckEnable; }
            set
            {
                _tilePixelCheckEnable = value;
                if (!value)
                {
                    TilePixelCheckWarnEnable = false;
                }
                OnPropertyChanged("TilePixelCheckEnable");
            }
        }
        /// <summary>
        /// 显示单元像素检测预警启用
        /// </summary>
        private bool _tilePixelCheckWarnEnable = false;
        /// <summary>
        /// Dependent of TilePixelCheckEnable. It is loaded with a null-conditional, so a missing
        /// TilePixel section reads as false.
        /// </summary>
        public bool TilePixelCheckWarnEnable
        {
            get { return _tilePixelCheckWarnEnable; }
            set
            {
                _tilePixelCheckWarnEnable = value;
                OnPropertyChanged("TilePixelCheckWarnEnable");
            }
        }
        /// <summary>
        /// 显示单元像素检测阈值
        /// </summary>
        private int _tilePixelCheckWarnPercent = 0;
        /// <summary>
        /// Accepts 0 to 100. When TilePixel is missing at load, InitData passes 0, which is
        /// accepted.
        /// </summary>
        public int TilePixelCheckWarnPercent
        {
            get { return _tilePixelCheckWarnPercent; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _tilePixelCheckWarnPercent = value;
                }
                OnPropertyChanged("TilePixelCheckWarnPercent");
            }
        }
        /// <summary>
        /// 复位记录启用
        /// </summary>
        private bool _tileResetLogEnable = false;
        /// <summary>
        /// Read from TileReset with a fallback of 0, so it shows false when that section is absent.
        /// </summary>
        public bool TileResetLogEnable
        {
            get { return _tileResetLogEnable; }
            set
            {
                _tileResetLogEnable = value;
                OnPropertyChanged("TileResetLogEnable");
            }
        }
        /// <summary>
        /// 物理链路检查启用
        /// </summary>
        private bool _tileSignalCheckEnable = false;
        /// <summary>
        /// Turning the physical-link check off clears both its warning and black flags. The two
        /// thresholds are kept.
        /// </summary>
        public bool TileSignalCheckEnable
        {
            get { return _tileSignalCheckEnable; }
            set
            {
                _tileSignalCheckEnable = value;
                if (!value)
                {
                    TileSignalCheckWarning = false;
                    TileSignalCheckBlack = false;
                }
                OnPropertyChanged("TileSignalCheckEnable");
            }
        }
        /// <summary>
        /// 物理链路预警启用
        /// </summary>
        private bool _tileSignalCheckWarning = false;
        /// <summary>
        /// Cleared when TileSignalCheckEnable goes false.
        /// </summary>
        public bool TileSignalCheckWarning
        {
            get { return _tileSignalCheckWarning; }
            set
            {
                _tileSignalCheckWarning = value;
                OnPropertyChanged("TileSignalCheckWarning");
            }
        }
        /// <summary>
        /// 物理链路故障阈值
        /// </summary>
        private int _tileSignalCheckWarnThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535, the span of an unsigned 16-bit value. For example, 70000 is ignored.
        /// </summary>
        public int TileSignalCheckWarnThreshold
        {
            get { return _tileSignalCheckWarnThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileSignalCheckWarnThreshold = value;
                }
                OnPropertyChanged("TileSignalCheckWarnThreshold");
            }
        }
        /// <summary>
        /// 物理链路下黑启用
        /// </summary>
        private bool _tileSignalCheckBlack = false;
        /// <summary>
        /// Second dependent of TileSignalCheckEnable.
        /// </summary>
        public bool TileSignalCheckBlack
        {
            get { return _tileSignalCheckBlack; }
            set
            {
                _tileSignalCheckBlack = value;
                OnPropertyChanged("TileSignalCheckBlack");
            }
        }
        /// <summary>
        /// 物理链路下黑阈值
        /// </summary>
        private int _tileSignalCheckBlackThreshold = 0;
        /// <summary>
        /// Same 0 to 65535 rule as the warning threshold.
        /// </summary>
        public int TileSignalCheckBlackThreshold
        {
            get { return _tileSignalCheckBlackThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileSignalCheckBlackThreshold = value;
                }
                OnPropertyChanged("TileSignalCheckBlackThreshold");
            }
        }
        /// <summary>
        /// 显示单元温度启用
        /// </summary>
        private bool _tileTempEnable = false;
        /// <summary>
        /// Turning display-unit temperature off clears TileTempWarning and TileWarnBrightLimit. The
        /// thresholds and count keep their values.
        /// </summary>
        public bool TileTempEnable
        {
            get { return _tileTempEnable; }
            set
            {
                _tileTempEnable = value;
                if (!value)
                {
                    TileTempWarning = false;
                    TileWarnBrightLimit = false;
                }
                OnPropertyChanged("TileTempEnable");
            }
        }
        /// <summary>
        /// 显示单元温度预警启用
        /// </summary>
        private bool _tileTempWarning = false;
        /// <summary>
        /// Dependent of TileTempEnable. InitData sets it right after the enable flag.
        /// </summary>
        public bool TileTempWarning
        {
            get { return _tileTempWarning; }
            set
            {
                _tileTempWarning = value;
                OnPropertyChanged("TileTempWarning");
            }
        }
        /// <summary>
        /// 温度阈值
        /// </summary>
        private int _tileHighTempWarnThreshold = 0;
        /// <summary>
        /// Accepts -128 to 127. Loaded from Temperature.HighTempWarnThresholdValue.
        /// </summary>
        public int TileHighTempWarnThreshold
        {
            get { return _tileHighTempWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _tileHighTempWarnThreshold = value;
                }
                OnPropertyChanged("TileHighTempWarnThreshold");
            }
        }
        /// <summary>
        /// 温度阈值
        /// </summary>
        private int _tileLowTempWarnThreshold = 0;
        /// <summary>
        /// Same signed-byte span as the high threshold. The two are not cross-checked.
        /// </summary>
        public int TileLowTempWarnThreshold
        {
            get { return _tileLowTempWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _tileLowTempWarnThreshold = value;
                }
                OnPropertyChanged("TileLowTempWarnThreshold");
            }
        }
        /// <summary>
        /// 显示单元温度回差阈值
        /// </summary>
        private int _tileBacklashWarnThreshold = 0;
        /// <summary>
        /// No range check. Both InitData and SetWarningSetting map it to
        /// BacklashWarnThresholdValue.
        /// </summary>
        public int TileTempBacklashWarnThreshold
        {
            get { return _tileBacklashWarnThreshold; }
            set
            {
                _tileBacklashWarnThreshold = value;
                OnPropertyChanged("TileTempBacklashWarnThreshold");
            }
        }
        /// <summary>
        /// 显示单元温度预警次数阈值
        /// </summary>
        private int _tileTempWarnCountThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535. It is saved as WarnCountThresholdValue.
        /// </summary>
        public int TileTempWarnCountThreshold
        {
            get { return _tileTempWarnCountThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileTempWarnCountThreshold = value;
                }
                OnPropertyChanged("TileTempWarnCountThreshold");
            }
        }
        /// <summary>
        /// 显示单元温度亮度限制启用
        /// </summary>
        private bool _tileWarnBrightLimit = false;
        /// <summary>
        /// Cleared along with TileTempWarning when TileTempEnable is set false. It is saved as
        /// Temperature.LimitBrightWarnEnable.
        /// </summary>
        public bool TileWarnBrightLimit
        {
            get { return _tileWarnBrightLimit; }
            set
            {
                _tileWarnBrightLimit = value;
                OnPropertyChanged("TileWarnBrightLimit");
            }
        }
        /// <summary>
        /// 显示单元温度亮度阈值
        /// </summary>
        private int _tileWarnBriLimitThreshold = 0;
        /// <summary>
        /// Accepts 0 to 100. It is saved as Temperature.MaxBrightLimitValue.
        /// </summary>
        public int TileWarnBriLimitThreshold
        {
            get { return _tileWarnBriLimitThreshold; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _tileWarnBriLimitThreshold = value;
                }
                OnPropertyChanged("TileWarnBriLimitThreshold");
            }
        }
        /// <summary>
        /// 显示单元电压范围监测启用
        /// </summary>
        private bool _tileVoltEnable = false;
        /// <summary>
        /// Turning voltage monitoring off clears TileVoltWarning. The min and max are kept.
        /// </summary>
        public bool TileVoltEnable
        {
            get { return _tileVoltEnable; }
            set
            {
                _tileVoltEnable = value;
                if (!value)
                {
                    TileVoltWarning = false;
                }
                OnPropertyChanged("TileVoltEnable");
            }
        }
        /// <summary>
        /// 显示单元电压预警启用
        /// </summary>
        private bool _tileVoltWarning = false;
        /// <summary>
        /// Dependent of TileVoltEnable.
        /// </summary>
        public bool TileVoltWarning
        {
            get { return _tileVoltWarning; }
            set
            {
                _tileVoltWarning = value;
                OnPropertyChanged("TileVoltWarning");
            }
        }
        /// <summary>
        /// 显示单元电压阈值
        /// </summary>
        private int _tileVoltWarnMinThreshold = 0;
        /// <summary>
        /// Accepts 1000 to 10000 inclusive. The field starts at 0, which this setter itself would
        /// refuse, so an out-of-range loaded value leaves 0 or the previous value in place.
        /// </summary>
        public int TileVoltWarnMinThreshold
        {
            get { return _tileVoltWarnMinThreshold; }
            set
            {
                if (value >= 1000 && value <= 10000)
                {
                    _tileVoltWarnMinThreshold = value;
                }
                OnPropertyChanged("TileVoltWarnMinThreshold");
            }
        }
        /// <summary>
        /// 显示单元电压阈值
        /// </summary>
        private int _tileVoltWarnMaxThreshold = 0;
        /// <summary>
        /// Same 1000 to 10000 rule as the minimum. Min and max are not compared, so a max below the
        /// min is stored as given.
        /// </summary>
        public int TileVoltWarnMaxThreshold
        {
            get { return _tileVoltWarnMaxThreshold; }
            set
            {
                if (value >= 1000 && value <= 10000)
                {
                    _tileVoltWarnMaxThreshold = value;
                }
                OnPropertyChanged("TileVoltWarnMaxThreshold");
            }
        }
        /// <summary>
        /// 显示单元浸水启用
        /// </summary>
        private bool _tileWaterIn = false;
        /// <summary>
        /// Saved as WaterIn.Enable. It has no dependents.
        /// </summary>
        public bool TileWaterIn
        {
            get { return _tileWaterIn; }
            set
            {
                _tileWaterIn = value;
                OnPropertyChanged("TileWaterIn");
            }
        }
        /// <summary>
        /// 驱动IC硬件检查启用
        /// </summary>
        private bool _tileHwCheckEnable = false;
        /// <summary>
        /// This flag and the seven after it map one-to-one onto TileFile check fields. Each is
        /// loaded as "== 1" and saved as a 1/0 byte.
        /// </summary>
        public bool TileHwCheckEnable
        {
            get { return _tileHwCheckEnable; }
            set
            {
                _tileHwCheckEnable = value;
                OnPropertyChanged("TileHwCheckEnable");
            }
        }
        /// <summary>
        /// 驱动IC软件检查启用
        /// </summary>
        private bool _tileCpuCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.CpuCheck.
        /// </summary>
        public bool TileCpuCheckEnable
        {
            get { return _tileCpuCheckEnable; }
            set
            {
                _tileCpuCheckEnable = value;
                OnPropertyChanged("TileCpuCheckEnable");
            }
        }
        /// <summary>
        /// FPGA检查启用
        /// </summary>
        private bool _tileFpgaCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.FpgaCheck.
        /// </summary>
        public bool TileFpgaCheckEnable
        {
            get { return _tileFpgaCheckEnable; }
            set
            {
                _tileFpgaCheckEnable = value;
                OnPropertyChanged("TileFpgaCheckEnable");
            }
        }
        /// <summary>
        /// 配置文件检查启用
        /// </summary>
        private bool _tileConfigCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.ConfigCheck.
        /// </summary>
        public bool TileConfigCheckEnable
        {
            get { return _tileConfigCheckEnable; }
            set
            {
                _tileConfigCheckEnable = value;
                OnPropertyChanged("TileConfigCheckEnable");
            }
        }
        /// <summary>
        /// Gamma文件检查启用
        /// </summary>
        private bool _tileGammaCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.GammaCheck.
        /// </summary>
        public bool TileGammaCheckEnable
        {
            get { return _tileGammaCheckEnable; }
            set
            {
                _tileGammaCheckEnable = value;
                OnPropertyChanged("TileGammaCheckEnable");
            }
        }
        /// <summary>
        /// 驱动类型检查已启用
        /// </summary>
        private bool _tileDrvCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.DrivenCheck.
        /// </summary>
        public bool TileDrvCheckEnable
        {
            get { return _tileDrvCheckEnable; }
            set
            {
                _tileDrvCheckEnable = value;
                OnPropertyChanged("TileDrvCheckEnable");
            }
        }

        /// <summary>
        /// 一致性数据文件检查启用
        /// </summary>
        private bool _tileChromaCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.ChromaCheck.
        /// </summary>
        public bool TileChromaCheckEnable
        {
            get { return _tileChromaCheckEnable; }
            set
            {
                _tileChromaCheckEnable = value;
                OnPropertyChanged("TileChromaCheckEnable");
            }
        }
        /// <summary>
        /// 物理大小检查已启用
        /// </summary>
        private bool _tileSizeCheckEnable = false;
        /// <summary>
        /// Maps to TileFile.SizeCheck, the last of the TileFile group.
        /// </summary>
        public bool TileSizeCheckEnable
        {
            get { return _tileSizeCheckEnable; }
            set
            {
                _tileSizeCheckEnable = value;
                OnPropertyChanged("TileSizeCheckEnable");
            }
        }
        /// <summary>
        /// 通讯连续错误已启用
        /// </summary>
        private bool _tileCommunicateEnable = false;
        /// <summary>
        /// Turning communication checks off clears three flags: frame loss, Ethernet warning and
        /// Ethernet error. The frequency and the P1/P2 thresholds are not touched.
        /// </summary>
        public bool TileCommunicateEnable
        {
            get { return _tileCommunicateEnable; }
            set
            {
                _tileCommunicateEnable = value;
                if (!value)
                {
                    TileFrameLossWarnEnable = false;
                    TileEthernetWarnEnable = false;
                    TileEthernetErrorEnable = false;
                }
                OnPropertyChanged("TileCommunicateEnable");
            }
        }
        /// <summary>
        /// 0x93丢帧计数启用
        /// </summary>
        private bool _tileFrameLossWarnEnable = false;
        /// <summary>
        /// Cleared by TileCommunicateEnable going false.
        /// </summary>
        public bool TileFrameLossWarnEnable
        {
            get { return _tileFrameLossWarnEnable; }
            set
            {
                _tileFrameLossWarnEnable = value;
                OnPropertyChanged("TileFrameLossWarnEnable");
            }
        }
        /// <summary>
        /// 0x93丢帧计数统计频率
        /// </summary>
        private int _tileFrameLossCheckFrequency = 0;
        /// <summary>
        /// Accepts 0 to 65535. It is saved as Communicate.FrameLossCheckFrequency.
        /// </summary>
        public int TileFrameLossCheckFrequency
        {
            get { return _tileFrameLossCheckFrequency; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileFrameLossCheckFrequency = value;
                }
                OnPropertyChanged("TileFrameLossCheckFrequency");
            }
        }
        /// <summary>
        /// 0x93丢帧计数预警阈值
        /// </summary>
        private int _tileFrameLossWarnThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535. It is saved as FrameLossWarnThresholdValue.
        /// </summary>
        public int TileFrameLossWarnThreshold
        {
            get { return _tileFrameLossWarnThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileFrameLossWarnThreshold = value;
                }
                OnPropertyChanged("TileFrameLossWarnThreshold");
            }
        }
        /// <summary>
        /// Ethernet物理连接预警已启用
        /// </summary>
        private bool _tileEthernetWarnEnable = false;
        /// <summary>
        /// One of the three flags cleared by TileCommunicateEnable.
        /// </summary>
        public bool TileEthernetWarnEnable
        {
            get { return _tileEthernetWarnEnable; }
            set
            {
                _tileEthernetWarnEnable = value;
                OnPropertyChanged("TileEthernetWarnEnable");
            }
        }
        /// <summary>
        /// Ethernet物理连接错误已启用
        /// </summary>
        private bool _tileEthernetErrorEnable = false;
        /// <summary>
        /// Last of the flags cleared when communication checking is switched off.
        /// </summary>
        public bool TileEthernetErrorEnable
        {
            get { return _tileEthernetErrorEnable; }
            set
            {
                _tileEthernetErrorEnable = value;
                OnPropertyChanged("TileEthernetErrorEnable");
            }
        }
        /// <summary>
        /// P1Count阈值
        /// </summary> 
        private int _tileP1RxErrorWarnThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535. No flag in this view model clears or disables it.
        /// </summary>
        public int TileP1RxErrorWarnThreshold
        {
            get { return _tileP1RxErrorWarnThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileP1RxErrorWarnThreshold = value;
                }
                OnPropertyChanged("TileP1RxErrorWarnThreshold");
            }
        }
        /// <summary>
        /// P2Count阈值
        /// </summary>
        private int _tileP2RxErrorWarnThreshold = 0;
        /// <summary>
        /// Same 0 to 65535 rule as the P1 threshold.
        /// </summary>
        public int TileP2RxErrorWarnThreshold
        {
            get { return _tileP2RxErrorWarnThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _tileP2RxErrorWarnThreshold = value;
                }
                OnPropertyChanged("TileP2RxErrorWarnThreshold");
            }
        }
        #endregion

        #region ModulePortBoard预警设置
        /// <summary>
        /// 模块通讯异常启用
        /// </summary>
        private bool _hubCommunicateEnable = false;
        /// <summary>
        /// Read from HubWarning.ModuleCommunicate with a fallback of 0, so a missing section shows
        /// as false.
        /// </summary>
        public bool HubCommunicateEnable
        {
            get { return _hubCommunicateEnable; }
            set
            {
                _hubCommunicateEnable = value;
                OnPropertyChanged("HubCommunicateEnable");
            }
        }

        /// <summary>
        /// 复位记录启用
        /// </summary>
        private bool _hubResetLogEnable = false;
        /// <summary>
        /// Read from HubReset with a fallback of 0.
        /// </summary>
        public bool HubResetLogEnable
        {
            get { return _hubResetLogEnable; }
            set
            {
                _hubResetLogEnable = value;
                OnPropertyChanged("HubResetLogEnable");
            }
        }
        /// <summary>
        /// 模块温度已启用
        /// </summary>
        private bool _hubTempEnable = false;
        /// <summary>
        /// Turning module temperature off clears HubTempWarning and HubWarnBrightLimit. This
        /// mirrors the display-unit temperature group.
        /// </summary>
        public bool HubTempEnable
        {
            get { return _hubTempEnable; }
            set
            {
                _hubTempEnable = value;
                if (!value)
                {
                    HubTempWarning = false;
                    HubWarnBrightLimit = false;
                }
                OnPropertyChanged("HubTempEnable");
            }
        }
        /// <summary>
        /// 模块温度预警启用
        /// </summary>
        private bool _hubTempWarning = false;
        /// <summary>
        /// Dependent of HubTempEnable.
        /// </summary>
        public bool HubTempWarning
        {
            get { return _hubTempWarning; }
            set
            {
                _hubTempWarning = value;
                OnPropertyChanged("HubTempWarning");
            }
        }
        /// <summary>
        /// 温度告警阈值
        /// </summary>
        private int _hubHighTempWarnThreshold = 0;
        /// <summary>
        /// Accepts -128 to 127.
        /// </summary>
        public int HubHighTempWarnThreshold
        {
            get { return _hubHighTempWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _hubHighTempWarnThreshold = value;
                }
                OnPropertyChanged("HubHighTempWarnThreshold");
            }
        }
        /// <summary>
        /// 温度告警阈值
        /// </summary>
        private int _hubLowTempWarnThreshold = 0;
        /// <summary>
        /// Same range as the high threshold. Nothing compares low against high.
        /// </summary>
        public int HubLowTempWarnThreshold
        {
            get { return _hubLowTempWarnThreshold; }
            set
            {
                if (value >= -128 && value <= 127)
                {
                    _hubLowTempWarnThreshold = value;
                }
                OnPropertyChanged("HubLowTempWarnThreshold");
            }
        }
        /// <summary>
        /// 模块温度回差阈值
        /// </summary>
        private int _hubBacklashWarnThreshold = 0;
        public int HubTempBacklashWarnThreshold
        {
            get { return _hubBacklashWarnThreshold; }
            set
            {
                _hubBacklashWarnThreshold = value;
                OnPropertyChanged("HubTempBacklashWarnThreshold");
            }
        }
        /// <summary>
        /// 温度计数阈值
        /// </summary>
        private int _hubTempWarnCountThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535.
        /// </summary>
        public int HubTempWarnCountThreshold
        {
            get { return _hubTempWarnCountThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _hubTempWarnCountThreshold = value;
                }
                OnPropertyChanged("HubTempWarnCountThreshold");
            }
        }
        /// <summary>
        /// 温度预警亮度限制启用
        /// </summary>
        private bool _hubWarnBrightLimit = false;
        /// <summary>
        /// Cleared by HubTempEnable. InitData sets it after the enable flag, a few lines further
        /// down.
        /// </summary>
        public bool HubWarnBrightLimit
        {
            get { return _hubWarnBrightLimit; }
            set
            {
                _hubWarnBrightLimit = value;
                OnPropertyChanged("HubWarnBrightLimit");
            }
        }

        /// <summary>
        /// 预警亮度告警阈值
        /// </summary>
        private int _hubWarnBriLimitThreshold = 0;
        /// <summary>
        /// Accepts 0 to 100.
        /// </summary>
        public int HubWarnBriLimitThreshold
        {
            get { return _hubWarnBriLimitThreshold; }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    _hubWarnBriLimitThreshold = value;
                }
                OnPropertyChanged("HubWarnBriLimitThreshold");
            }
        }
        /// <summary>
        /// 模块电压范围监测启用
        /// </summary>
        private bool _hubVoltEnable = false;
        /// <summary>
        /// Turning module voltage monitoring off clears HubVoltWarning only.
        /// </summary>
        public bool HubVoltEnable
        {
            get { return _hubVoltEnable; }
            set
            {
                _hubVoltEnable = value;
                if (!value)
                {
                    HubVoltWarning = false;
                }
                OnPropertyChanged("HubVoltEnable");
            }
        }
        /// <summary>
        /// 模块电压预警启用
        /// </summary>
        private bool _hubVoltWarning = false;
        /// <summary>
        /// Dependent of HubVoltEnable.
        /// </summary>
        public bool HubVoltWarning
        {
            get { return _hubVoltWarning; }
            set
            {
                _hubVoltWarning = value;
                OnPropertyChanged("HubVoltWarning");
            }
        }
        /// <summary>
        /// 模块电压阈值
        /// </summary>
        private int _hubVoltWarnMinThreshold = 0;
        /// <summary>
        /// Accepts 1000 to 10000. Like the tile voltages, its starting value of 0 lies outside that
        /// range.
        /// </summary>
        public int HubVoltWarnMinThreshold
        {
            get { return _hubVoltWarnMinThreshold; }
            set
            {
                if (value >= 1000 && value <= 10000)
                {
                    _hubVoltWarnMinThreshold = value;
                }
                OnPropertyChanged("HubVoltWarnMinThreshold");
            }
        }
        /// <summary>
        /// 模块电压阈值
        /// </summary>
        private int _hubVoltWarnMaxThreshold = 0;
        /// <summary>
        /// Same 1000 to 10000 rule. It is not compared with the minimum.
        /// </summary>
        public int HubVoltWarnMaxThreshold
        {
            get { return _hubVoltWarnMaxThreshold; }
            set
            {
                if (value >= 1000 && value <= 10000)
                {
                    _hubVoltWarnMaxThreshold = value;
                }
                OnPropertyChanged("HubVoltWarnMaxThreshold");
            }
        }

        /// <summary>
        /// 主板硬件检查
        /// </summary>
        private bool _hubHwCheckEnable = false;
        /// <summary>
        /// Start of eight HubFile flags, each a direct 1/0 mapping to one HubFile check field.
        /// </summary>
        public bool HubHwCheckEnable
        {
            get { return _hubHwCheckEnable; }
            set
            {
                _hubHwCheckEnable = value;
                OnPropertyChanged("HubHwCheckEnable");
            }
        }
        /// <summary>
        /// 主板软件检查
        /// </summary>
        private bool _hubCpuCheckEnable = false;
        public bool HubCpuCheckEnable
        {
            get { return _hubCpuCheckEnable; }
            set
            {
                _hubCpuCheckEnable = value;
                OnPropertyChanged("HubCpuCheckEnable");
            }
        }
        /// <summary>
        /// 主板FPGA检查
        /// </summary>
        private bool _hubFpgaCheckEnable = false;
        public bool HubFpgaCheckEnable
        {
            get { return _hubFpgaCheckEnable; }
            set
            {
                _hubFpgaCheckEnable = value;
                OnPropertyChanged("HubFpgaCheckEnable");
            }
        }
        /// <summary>
        /// 主板配置文件检查
        /// </summary>
        private bool _hubConfigCheckEnable = false;
        public bool HubConfigCheckEnable
        {
            get { return _hubConfigCheckEnable; }
            set
            {
                _hubConfigCheckEnable = value;
                OnPropertyChanged("HubConfigCheckEnable");
            }
        }
        /// <summary>
        /// 主板Gamma文件检查
        /// </summary>
        private bool _hubGammaCheckEnable = false;
        public bool HubGammaCheckEnable
        {
            get { return _hubGammaCheckEnable; }
            set
            {
                _hubGammaCheckEnable = value;
                OnPropertyChanged("HubGammaCheckEnable");
            }
        }
        /// <summary>
        /// 主板驱动配置文件类型检查
        /// </summary>
        private bool _hubDrvCheckEnable = false;
        public bool HubDrvCheckEnable
        {
            get { return _hubDrvCheckEnable; }
            set
            {
                _hubDrvCheckEnable = value;
                OnPropertyChanged("HubDrvCheckEnable");
            }
        }
        /// <summary>
        /// 主板一致性数据检查
        /// </summary>
        private bool _hubChromaCheckEnable = false;
        public bool HubChromaCheckEnable
        {
            get { return _hubChromaCheckEnable; }
            set
            {
                _hubChromaCheckEnable = value;
                OnPropertyChanged("HubChromaCheckEnable");
            }
        }
        /// <summary>
        /// 主板尺寸检查
        /// </summary>
        private bool _hubSizeCheckEnable = false;
        public bool HubSizeCheckEnable
        {
            get { return _hubSizeCheckEnable; }
            set
            {
                _hubSizeCheckEnable = value;
                OnPropertyChanged("HubSizeCheckEnable");
            }
        }
        /// <summary>
        /// 主板信号异常1启用
        /// </summary>
        private bool _hubSignal1WarnEnable = false;
        /// <summary>
        /// Saved as Communicate.Signal1WarnEnable. It has no parent flag.
        /// </summary>
        public bool HubSignal1WarnEnable
        {
            get { return _hubSignal1WarnEnable; }
            set
            {
                _hubSignal1WarnEnable = value;
                OnPropertyChanged("HubSignal1WarnEnable");
            }
        }
        /// <summary>
        /// 主板信号异常2启用
        /// </summary>
        private bool _hubSignal2WarnEnable = false;
        /// <summary>
        /// Saved as Communicate.Signal2WarnEnable.
        /// </summary>
        public bool HubSignal2WarnEnable
        {
            get { return _hubSignal2WarnEnable; }
            set
            {
                _hubSignal2WarnEnable = value;
                OnPropertyChanged("HubSignal2WarnEnable");
            }
        }
        /// <summary>
        /// 主板P1端口接收故障检查启用
        /// </summary>
        private bool _hubP1RxWarnEnable = false;
        /// <summary>
        /// Enables the P1 receive check. The two P1 thresholds below are kept whether it is on or
        /// off.
        /// </summary>
        public bool HubP1RxWarnEnable
        {
            get { return _hubP1RxWarnEnable; }
            set
            {
                _hubP1RxWarnEnable = value;
                OnPropertyChanged("HubP1RxWarnEnable");
            }
        }
        /// <summary>
        /// P1端口RX故障预警
        /// </summary>
        private int _hubP1RxWarnThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535.
        /// </summary>
        public int HubP1RxWarnThreshold
        {
            get { return _hubP1RxWarnThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _hubP1RxWarnThreshold = value;
                }
                OnPropertyChanged("HubP1RxWarnThreshold");
            }
        }
        /// <summary>
        /// P1端口RX异常告警阈值
        /// </summary>
        private int _hubP1RxErrorThreshold = 0;
        /// <summary>
        /// Accepts 0 to 65535. It is saved as P1RxErrorThresholdValue.
        /// </summary>
        public int HubP1RxErrorThreshold
        {
            get { return _hubP1RxErrorThreshold; }
            set
            {
                if (value >= 0 && value <= 65535)
                {
                    _hubP1RxErrorThreshold = value;
                }
                OnPropertyChanged("HubP1RxErrorThreshold");
            }
        }
        #endregion
        
        /// <summary>
        /// 风扇异常启用
        /// </summary>
        private bool _fanEnable = false;
        /// <summary>
        /// Loaded only when FanInfo is non-null, and saved to FanInfo.Enable.
        /// </summary>
        public bool FanEnable
        {
            get { return _fanEnable; }
            set
            {
                _fanEnable = value;
                OnPropertyChanged("FanEnable");
            }
        }
        /// <summary>
        /// 最大亮度
        /// </summary>
        public string MaxLevel { get; set; } = "[0,100]";

        /// <summary>
        /// 红色通道 已开启
        /// </summary>
        private bool _signalRedPixelChecked = false;
        /// <summary>
        /// Corresponds to bit 0x04 of the pixel-check signal mask. On save a true value adds 4.
        /// </summary>
        public bool SignalRedPixelChecked
        {
            get { return _signalRedPixelChecked; }
            set
            {
                _signalRedPixelChecked = value;
                OnPropertyChanged("SignalRedPixelChecked");
            }
        }
        /// <summary>
        /// 绿色信号
        /// </summary>
        private bool _signalGreenPixelChecked = false;
        /// <summary>
        /// Corresponds to bit 0x02 of the signal mask.
        /// </summary>
        public bool SignalGreenPixelChecked
        {
            get { return _signalGreenPixelChecked; }
            set
            {
                _signalGreenPixelChecked = value;
                OnPropertyChanged("SignalGreenPixelChecked");
            }
        }
        /// <summary>
        /// 蓝色通道 已开启
        /// </summary>
        private bool _signalBluePixelChecked = false;
        /// <summary>
        /// Corresponds to bit 0x01 of the signal mask.
        /// </summary>
        public bool SignalBluePixelChecked
        {
            get { return _signalBluePixelChecked; }
            set
            {
                _signalBluePixelChecked = value;
                OnPropertyChanged("SignalBluePixelChecked");
            }
        }
        /// <summary>
        /// 规则名称
        /// </summary>
        private string _ruleName;
        /// <summary>
        /// SaveConfig refuses to run while this is null or empty. HasDataModify counts a change
        /// here as a modification even when the config JSON is the same.
        /// </summary>
        public string RuleName
        {
            get { return _ruleName; }
            set
            {
                _ruleName = value;
                OnPropertyChanged("RuleName");
            }
        }
        /// <summary>
        /// 是否为编辑模式
        /// </summary>
        private bool _isEdit;
        /// <summary>
        /// False only after SetConfigData with View. While false, HasDataModify reports no change
        /// without touching _config.
        /// </summary>
        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        /// <summary>
        /// Working config object. InitData reads from it, and SetWarningSetting writes into it.
        /// SetConfigData replaces it with a freshly deserialized instance.
        /// </summary>
        protected CzWarningConfig _config;
        /// <summary>
        /// The rule record being edited. Its RuleId picks the operation type in SaveConfig, and its
        /// ConfigJson and RuleName are the baseline HasDataModify compares against.
        /// </summary>
        private CmConfigRuleDto _initObj;
        #endregion

        #region ctor
        /// <summary>
        /// Prepares an empty rule record with no screens and a new config, starts in edit mode, and
        /// runs InitData. InitData copies only the sections of the new config that are non-null.
        /// </summary>
        public WarningRulePageVm()
        {
            _initObj = new CmConfigRuleDto();
            // The rule record is created with ConfigType 1. SaveConfig copies this value into the
            // request unchanged.
            _initObj.ConfigType = 1;
            // Giving Screens an empty list lets SaveConfig project screen IDs even when no screens
            // were assigned.
            _initObj.Screens = new List<DataItemDto>();

            _config = new CzWarningConfig();
            IsEdit = true;
            InitData();
        }

        /// <summary>
        /// Copies _config into the properties. Each top-level section (SystemInfo, TileWarning,
        /// HubWarning, FanInfo) is read only when it is non-null; otherwise its properties keep
        /// their current values. Values go through the property setters, so range guards and enable
        /// cascades apply during loading too.
        /// </summary>
        public void InitData()
        {
            // SystemInfo holds three optional parts: sensors, pixel check and reboot. Each is
            // checked for null separately.
            if (_config.SystemInfo != null)
            {
                var sys = _config.SystemInfo;
                if (sys.SensorInfo != null)
                {
                    var senti = sys.SensorInfo;
                    // Only the value 1 counts as enabled. For example, a stored 2 loads as false.
                    InsideTempWarning = (senti.InsideTempWarning.WarnEnable == 1);
                    // An out-of-range stored threshold is dropped by the setter, so the property
                    // keeps its earlier value instead of taking the stored one.
                    InsideTempLowWarnThreshold = senti.InsideTempWarning.LowTempWarnThresholdValue;
                    InsideTempHighWarnThreshold = senti.InsideTempWarning.HighTempWarnThresholdValue;
                    InsideTempWarnBacklashThreshold = senti.InsideTempWarning.WarnBacklashThresholdValue;
                    InsideTempWarnBrightLimit = (senti.InsideTempWarning.WarnBrightLimitEnable == 1);
                    InsideTempWarnBriLimitThreshold = senti.InsideTempWarning.WarnBrightLimitValue;

                    // The enable flag is assigned before its dependents. Any clearing it causes is
                    // then overwritten by the loaded WarnEnable and WarnBrightLimitEnable values.
                    OutsideTempEnable = (senti.OutsideTempWarning.Enable == 1);
                    OutsideTempWarning = (senti.OutsideTempWarning.WarnEnable == 1);
                    OutsideTempLowWarnThreshold = senti.OutsideTempWarning.LowTempWarnThresholdValue;
                    OutsideTempHighWarnThreshold = senti.OutsideTempWarning.HighTempWarnThresholdValue;
                    OutsideTempWarnBacklashThreshold = senti.OutsideTempWarning.WarnBacklashThresholdValue;
                    OutsideTempWarnBrightLimit = (senti.OutsideTempWarning.WarnBrightLimitEnable == 1);
                    OutsideTempWarnBriLimitThreshold = senti.OutsideTempWarning.WarnBrightLimitValue;

                    DoorCheckEnable = (senti.DoorWarning.Enable == 1);
                    DoorCheckWarning = (senti.DoorWarning.WarnEnable == 1);
                    DoorCheckBlack = (senti.DoorWarning.BlackEnable == 1);

                    LcEnable = (senti.LcWarning.Enable == 1);
                    LcWarning = (senti.LcWarning.WarnEnable == 1);
                    LcErrorDefaultBriMode = senti.LcWarning.DefaultBrightMode;
                    LcErrorDefaultBriLevel = senti.LcWarning.DefaultBrightness;

                    // These five sections may be absent from the JSON. "?? 0" turns a missing
                    // section into 0, which the "== 1" test reads as disabled.
                    CloudMonitorEnable = (senti.CloudMonitor?.Enable ?? 0) == 1;

                    PowerCheckEnable = (senti.Power?.Enable ?? 0) == 1;

                    OledCheckEnable = (senti.Oled?.Enable ?? 0)  == 1;
                    HdmiCheckEnable = (senti.Port?.HdmiCheckEnable ?? 0 )== 1;
                    EthernetCheckEnable = (senti.Port?.EthernetCheckEnable ?? 0)== 1;
                    ScreenCheckEnable = (senti.Port?.ScreenCheckEnable ?? 0)== 1;
                }
                if (sys.PixelCheckInfo != null)
                {
                    var pci = sys.PixelCheckInfo;
                    AutoPixelCheckEnable = (pci.AutoCheckEnable == 1);
                    // "08:30" becomes "0830" after the colon is removed, and then the integer 830.
                    // ConvertHelper.ToInt32 receives 0 as its second argument.
                    AutoPixelCheckTime = ConvertHelper.ToInt32(pci.AutoCheckTime.Replace(":", ""), 0000);
                    PixelCheckType = pci.ValidCheckSignalType;
                    // Each set bit switches its channel flag on. A clear bit leaves the flag as it
                    // was. For example, a mask of 5 (0x01 + 0x04) turns on blue and red.
                    if ((PixelCheckType & 0x01) > 0)
                    {
                        SignalBluePixelChecked = true;
                    }
                    if ((PixelCheckType & 0x02) > 0)
                    {
                        SignalGreenPixelChecked = true;
                    }
                    if ((PixelCheckType & 0x04) > 0)
                    {
                        SignalRedPixelChecked = true;
                    }
                    PixelCheckWarnEnable = (pci.WarningEnable == 1);
                    PixelCheckWarnPercent = pci.WarnPercent;
                    PixelCheckBlackEnable = (pci.BlackEnable == 1);
                    PixelCheckBlackPercent = pci.BlackPercent;
                }
                if (sys.RebootInfo != null)
                {
                    RebootEnable = (sys.RebootInfo.Enable == 1);
                    // Same hhmm parsing as the pixel check time. For example, "23:00" loads as
                    // 2300.
                    RebootTime = ConvertHelper.ToInt32(sys.RebootInfo.RebootTime.Replace(":", ""), 0000);
                }
            }

            if (_config.TileWarning != null)
            {
                var tileWarn = _config.TileWarning;
                // Temperature, WaterIn, Voltage, TileFile, SignalInfo and Communicate are read
                // without null checks. TilePixel and TileReset further down are read as optional.
                TileTempEnable = (tileWarn.Temperature.Enable == 1);
                TileTempWarning = (tileWarn.Temperature.WarnEnable == 1);
                TileHighTempWarnThreshold = tileWarn.Temperature.HighTempWarnThresholdValue;
                TileLowTempWarnThreshold = tileWarn.Temperature.LowTempWarnThresholdValue;
                TileTempBacklashWarnThreshold = tileWarn.Temperature.BacklashWarnThresholdValue;
                TileWarnBrightLimit = (tileWarn.Temperature.LimitBrightWarnEnable == 1);
                TileTempWarnCountThreshold = tileWarn.Temperature.WarnCountThresholdValue;
                TileWarnBriLimitThreshold = tileWarn.Temperature.MaxBrightLimitValue;
                
                TileWaterIn = (tileWarn.WaterIn.Enable == 1);

                TileVoltEnable = (tileWarn.Voltage.Enable == 1);
                TileVoltWarning = (tileWarn.Voltage.WarnEnable == 1);
                TileVoltWarnMinThreshold = tileWarn.Voltage.MinWarnVolt;
                TileVoltWarnMaxThreshold = tileWarn.Voltage.MaxWarnVolt;

                TileHwCheckEnable = (tileWarn.TileFile.HardwareCheck == 1);
                TileCpuCheckEnable = (tileWarn.TileFile.CpuCheck == 1);
                TileFpgaCheckEnable = (tileWarn.TileFile.FpgaCheck == 1);
                TileConfigCheckEnable = (tileWarn.TileFile.ConfigCheck == 1);
                TileGammaCheckEnable = (tileWarn.TileFile.GammaCheck == 1);
                TileDrvCheckEnable = (tileWarn.TileFile.DrivenCheck == 1);
                TileChromaCheckEnable = (tileWarn.TileFile.ChromaCheck == 1);
                TileSizeCheckEnable = (tileWarn.TileFile.SizeCheck == 1);

                TileSignalCheckEnable = (tileWarn.SignalInfo.Enable == 1);
                TileSignalCheckWarning = (tileWarn.SignalInfo.WarnEnable == 1);
                TileSignalCheckWarnThreshold = tileWarn.SignalInfo.WarnThresholdValue;
                TileSignalCheckBlack = (tileWarn.SignalInfo.BlackEnable == 1);
                TileSignalCheckBlackThreshold = tileWarn.SignalInfo.BlackThresholdValue;
                TileLoopBackErrorEnable = (tileWarn.SignalInfo.LoopbackErrEnable == 1);
                TileDrvIcCheckEnable = (tileWarn.SignalInfo.DrvIcCheckEnable == 1);
                TileDrvIcSignalCheckEnable = (tileWarn.SignalInfo.DrvIcSignalCheckEnable == 1);

                // The enable flag is loaded before the three flags it clears, so their stored
                // values are what remain.
                TileCommunicateEnable = (tileWarn.Communicate.Enable == 1);
                TileFrameLossWarnEnable = (tileWarn.Communicate.FrameLossWarnEnable == 1);
                TileFrameLossCheckFrequency = tileWarn.Communicate.FrameLossCheckFrequency;
                TileFrameLossWarnThreshold = tileWarn.Communicate.FrameLossWarnThresholdValue;
                TileEthernetWarnEnable = tileWarn.Communicate.EthernetWarnEnable == 1;
                TileEthernetErrorEnable = tileWarn.Communicate.EthernetErrorEnable == 1;
                TileP1RxErrorWarnThreshold = tileWarn.Communicate.P1RxErrorWarnThresholdValue;
                TileP2RxErrorWarnThreshold = tileWarn.Communicate.P2RxErrorWarnThresholdValue;

                // TilePixel and TileReset may be missing. In that case all four properties load as
                // false or 0.
                TilePixelCheckEnable = (tileWarn.TilePixel?.Enable ?? 0) == 1;
                TilePixelCheckWarnEnable = (tileWarn.TilePixel?.WarnEnable ?? 0) == 1;
                TilePixelCheckWarnPercent = tileWarn.TilePixel?.WarnPercent ?? 0;
                TileResetLogEnable = (tileWarn.TileReset?.Enable ?? 0) == 1;
            }

            if (_config.HubWarning != null)
            {
                // The local variable shares the section's name; it refers to the HubWarning
                // section of _config.
                var HubWarning = _config.HubWarning;
                HubTempEnable = (HubWarning.Temperature.Enable == 1);
                HubTempWarning = (HubWarning.Temperature.WarnEnable == 1);
                HubHighTempWarnThreshold = HubWarning.Temperature.HighTempWarnThresholdValue;
                HubLowTempWarnThreshold = HubWarning.Temperature.LowTempWarnThresholdValue;
                // ModuleCommunicate and HubReset are optional sections, read with a fallback of 0.
                // The Temperature reads around them are not null-guarded.
                HubCommunicateEnable = (HubWarning.ModuleCommunicate?.Enable ?? 0) == 1;
                HubResetLogEnable = (HubWarning.HubReset?.Enable ?? 0) == 1;
                HubWarnBrightLimit = (HubWarning.Temperature.LimitBrightWarnEnable == 1);
                HubTempWarnCountThreshold = HubWarning.Temperature.WarnCountThresholdValue;
                HubWarnBriLimitThreshold = HubWarning.Temperature.MaxBrightLimitValue;

                HubVoltEnable = (HubWarning.Voltage.Enable == 1);
                HubVoltWarning = (HubWarning.Voltage.WarnEnable == 1);
                HubVoltWarnMinThreshold = HubWarning.Voltage.MinWarnVolt;
                HubVoltWarnMaxThreshold = HubWarning.Voltage.MaxWarnVolt;

                HubHwCheckEnable = (HubWarning.HubFile.HardwareCheck == 1);
                HubCpuCheckEnable = (HubWarning.HubFile.CpuCheck == 1);
                HubFpgaCheckEnable = (HubWarning.HubFile.FpgaCheck == 1);
                HubConfigCheckEnable = (HubWarning.HubFile.ConfigCheck == 1);
                HubGammaCheckEnable = (HubWarning.HubFile.GammaCheck == 1);
                HubDrvCheckEnable = (HubWarning.HubFile.DrivenCheck == 1);
                HubChromaCheckEnable = (HubWarning.HubFile.ChromaCheck == 1);
                HubSizeCheckEnable = (HubWarning.HubFile.SizeCheck == 1);

                HubSignal1WarnEnable = (HubWarning.Communicate.Signal1WarnEnable == 1);
                HubSignal2WarnEnable = (HubWarning.Communicate.Signal2WarnEnable == 1);
                HubP1RxWarnEnable = (HubWarning.Communicate.P1ReceiveEnable == 1);
                HubP1RxWarnThreshold = HubWarning.Communicate.P1RxWarnThresholdValue;
                HubP1RxErrorThreshold = HubWarning.Communicate.P1RxErrorThresholdValue;
            }
            // The fan section is optional, and FanEnable keeps its value when the section is
            // missing.
            if(_config.FanInfo != null)
            {
                FanEnable = (_config.FanInfo.Enable == 1);
            }
        }

        /// <summary>
        /// Validates the rule name, writes the properties into _config, serializes it and sends a
        /// create-or-update request. It blocks until the server call completes and returns that
        /// call's error code. _initObj's RuleName and ConfigJson are updated before the request, so
        /// later HasDataModify calls compare against what was sent.
        /// </summary>
        public EErrorCode SaveConfig()
        {
            // An empty name returns FetchDataEmpty before _config or _initObj is touched.
            if(string.IsNullOrEmpty(RuleName))
            {
                return EErrorCode.FetchDataEmpty;
            }
            // SetWarningSetting must run before serialization, or the JSON would carry the values
            // from the last load instead of the current edits.
            SetWarningSetting();
            _initObj.RuleName = RuleName;
            _initObj.ConfigJson = SerializerHelper.SerializeToString(_config, false);

            ConfigRuleParam reqObj = new ConfigRuleParam();
            // OperType is 2 when the record has a RuleId and 1 when RuleId is null or empty.
            reqObj.OperType = 2;
            reqObj.RuleId = _initObj.RuleId;
            if (string.IsNullOrEmpty(_initObj.RuleId))
            {
                reqObj.OperType = 1;
            }
            reqObj.ConfigType = _initObj.ConfigType;
            reqObj.RuleName = _initObj.RuleName;
            reqObj.ConfigJson = _initObj.ConfigJson;
            // Each screen's ItemId string is converted to an int, with 0 passed as the second
            // argument. The list is then serialized; for example, screens "3" and "7" give the
            // list 3, 7.
            reqObj.ScreenIds = SerializerHelper.SerializeToString(_initObj.Screens.Select((p)=>
            {
                return ConvertHelper.ToInt32(p.ItemId, 0);
            }).ToList(), false);
            var task = MainHttpMethod.Instance.ManageConfigRule(reqObj);
            // Wait blocks the calling thread until ManageConfigRule finishes, and Result is the
            // EErrorCode it produced.
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Writes every property back into the existing _config sections, reversing InitData.
        /// Unlike InitData, it checks no section for null, so every section used below must exist
        /// on _config. Booleans become 1/0 bytes, and the two times become "HH:mm" strings.
        /// </summary>
        protected void SetWarningSetting()
        {
            // 830 / 100 = 8 and 830 % 100 = 30, formatted with two digits each as "08:30". For
            // example, 0 becomes "00:00".
            _config.SystemInfo.RebootInfo.RebootTime = string.Format("{0:D2}:{1:D2}", RebootTime / 100, RebootTime % 100);
            _config.SystemInfo.RebootInfo.Enable = (byte)(RebootEnable ? 1 : 0);

            _config.SystemInfo.PixelCheckInfo.AutoCheckEnable = (byte)(AutoPixelCheckEnable ? 1 : 0);
            _config.SystemInfo.PixelCheckInfo.AutoCheckTime = string.Format("{0:D2}:{1:D2}", AutoPixelCheckTime / 100, AutoPixelCheckTime % 100);
            // The mask is rebuilt only from the three channel flags. For example, green and red
            // checked gives 0x02 + 0x04 = 6. The PixelCheckType property is not used here.
            _config.SystemInfo.PixelCheckInfo.ValidCheckSignalType = (SignalBluePixelChecked ? 0x01 : 0) +
                (SignalGreenPixelChecked ? 0x02 : 0) + (SignalRedPixelChecked ? 0x04 : 0);
            _config.SystemInfo.PixelCheckInfo.WarningEnable = (byte)(PixelCheckWarnEnable ? 1 : 0);
            _config.SystemInfo.PixelCheckInfo.WarnPercent = PixelCheckWarnPercent;
            _config.SystemInfo.PixelCheckInfo.BlackEnable = (byte)(PixelCheckBlackEnable ? 1 : 0);
            _config.SystemInfo.PixelCheckInfo.BlackPercent = PixelCheckBlackPercent;

            // The inside-temperature group has no Enable field written here. Only its warning,
            // thresholds and brightness limit are saved.
            _config.SystemInfo.SensorInfo.InsideTempWarning.WarnEnable = (byte)(InsideTempWarning ? 1 : 0);
            _config.SystemInfo.SensorInfo.InsideTempWarning.LowTempWarnThresholdValue = InsideTempLowWarnThreshold;
            _config.SystemInfo.SensorInfo.InsideTempWarning.HighTempWarnThresholdValue = InsideTempHighWarnThreshold;
            _config.SystemInfo.SensorInfo.InsideTempWarning.WarnBacklashThresholdValue = InsideTempWarnBacklashThreshold;
            _config.SystemInfo.SensorInfo.InsideTempWarning.WarnBrightLimitEnable = (InsideTempWarnBrightLimit ? 1 : 0);
            _config.SystemInfo.SensorInfo.InsideTempWarning.WarnBrightLimitValue = InsideTempWarnBriLimitThreshold;

            _config.SystemInfo.SensorInfo.OutsideTempWarning.Enable = (byte)(OutsideTempEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.OutsideTempWarning.WarnEnable = (byte)(OutsideTempWarning ? 1 : 0);
            _config.SystemInfo.SensorInfo.OutsideTempWarning.LowTempWarnThresholdValue = OutsideTempLowWarnThreshold;
            _config.SystemInfo.SensorInfo.OutsideTempWarning.HighTempWarnThresholdValue = OutsideTempHighWarnThreshold;
            _config.SystemInfo.SensorInfo.OutsideTempWarning.WarnBacklashThresholdValue = OutsideTempWarnBacklashThreshold;
            _config.SystemInfo.SensorInfo.OutsideTempWarning.WarnBrightLimitEnable = (OutsideTempWarnBrightLimit ? 1 : 0);
            _config.SystemInfo.SensorInfo.OutsideTempWarning.WarnBrightLimitValue = OutsideTempWarnBriLimitThreshold;

            _config.SystemInfo.SensorInfo.DoorWarning.Enable = (byte)(DoorCheckEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.DoorWarning.WarnEnable = (byte)(DoorCheckWarning ? 1 : 0);
            _config.SystemInfo.SensorInfo.DoorWarning.BlackEnable = (byte)(DoorCheckBlack ? 1 : 0);

            _config.SystemInfo.SensorInfo.LcWarning.Enable = (byte)(LcEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.LcWarning.WarnEnable = (byte)(LcWarning ? 1 : 0);
            // Only the low byte of the mode is kept; a value of 256 would be stored as 0.
            _config.SystemInfo.SensorInfo.LcWarning.DefaultBrightMode = (byte)LcErrorDefaultBriMode;
            _config.SystemInfo.SensorInfo.LcWarning.DefaultBrightness = LcErrorDefaultBriLevel;

            // These sections were read as optional in InitData, but here they are written
            // directly.
            _config.SystemInfo.SensorInfo.CloudMonitor.Enable = (byte)(CloudMonitorEnable ? 1 : 0);

            _config.SystemInfo.SensorInfo.Power.Enable = (byte)(PowerCheckEnable ? 1 : 0);

            _config.SystemInfo.SensorInfo.Oled.Enable = (byte)(OledCheckEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.Port.HdmiCheckEnable = (byte)(HdmiCheckEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.Port.EthernetCheckEnable = (byte)(EthernetCheckEnable ? 1 : 0);
            _config.SystemInfo.SensorInfo.Port.ScreenCheckEnable = (byte)(ScreenCheckEnable ? 1 : 0);

            // The tile block writes the same fields InitData read, section by section:
            // temperature, voltage, signal, water-in, communication, file checks, pixel and reset.
            _config.TileWarning.Temperature.Enable = (byte)(TileTempEnable ? 1 : 0);
            _config.TileWarning.Temperature.WarnEnable = (byte)(TileTempWarning ? 1 : 0);
            _config.TileWarning.Temperature.HighTempWarnThresholdValue = TileHighTempWarnThreshold;
            _config.TileWarning.Temperature.LowTempWarnThresholdValue = TileLowTempWarnThreshold;
            _config.TileWarning.Temperature.BacklashWarnThresholdValue = TileTempBacklashWarnThreshold;
            _config.TileWarning.Temperature.LimitBrightWarnEnable = (byte)(TileWarnBrightLimit ? 1 : 0);
            _config.TileWarning.Temperature.WarnCountThresholdValue = TileTempWarnCountThreshold;
            _config.TileWarning.Temperature.MaxBrightLimitValue = TileWarnBriLimitThreshold;

            _config.TileWarning.Voltage.Enable = (byte)(TileVoltEnable ? 1 : 0);
            _config.TileWarning.Voltage.WarnEnable = (byte)(TileVoltWarning ? 1 : 0);
            _config.TileWarning.Voltage.MinWarnVolt = TileVoltWarnMinThreshold;
            _config.TileWarning.Voltage.MaxWarnVolt = TileVoltWarnMaxThreshold;

            _config.TileWarning.SignalInfo.Enable = (byte)(TileSignalCheckEnable ? 1 : 0);
            _config.TileWarning.SignalInfo.WarnEnable = (byte)(TileSignalCheckWarning ? 1 : 0);
            _config.TileWarning.SignalInfo.WarnThresholdValue = TileSignalCheckWarnThreshold;
            _config.TileWarning.SignalInfo.BlackEnable = (byte)(TileSignalCheckBlack ? 1 : 0);
            _config.TileWarning.SignalInfo.BlackThresholdValue = TileSignalCheckBlackThreshold;
            _config.TileWarning.SignalInfo.LoopbackErrEnable = (byte)(TileLoopBackErrorEnable ? 1 : 0);
            _config.TileWarning.SignalInfo.DrvIcCheckEnable = (byte)(TileDrvIcCheckEnable ? 1 : 0);
            _config.TileWarning.SignalInfo.DrvIcSignalCheckEnable = (byte)(TileDrvIcSignalCheckEnable ? 1 : 0);

            _config.TileWarning.WaterIn.Enable = (byte)(TileWaterIn ? 1 : 0);

            _config.TileWarning.Communicate.Enable = (byte)(TileCommunicateEnable ? 1 : 0);
            _config.TileWarning.Communicate.FrameLossWarnEnable = (byte)(TileFrameLossWarnEnable ? 1 : 0);
            _config.TileWarning.Communicate.FrameLossCheckFrequency = TileFrameLossCheckFrequency;
            _config.TileWarning.Communicate.FrameLossWarnThresholdValue = TileFrameLossWarnThreshold;
            _config.TileWarning.Communicate.EthernetWarnEnable = (byte)(TileEthernetWarnEnable ? 1 : 0);
            _config.TileWarning.Communicate.EthernetErrorEnable = (byte)(TileEthernetErrorEnable ? 1 : 0);
            _config.TileWarning.Communicate.P1RxErrorWarnThresholdValue = TileP1RxErrorWarnThreshold;
            _config.TileWarning.Communicate.P2RxErrorWarnThresholdValue = TileP2RxErrorWarnThreshold;

            _config.TileWarning.TileFile.HardwareCheck = (byte)(TileHwCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.CpuCheck = (byte)(TileCpuCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.FpgaCheck = (byte)(TileFpgaCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.ConfigCheck = (byte)(TileConfigCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.GammaCheck = (byte)(TileGammaCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.DrivenCheck = (byte)(TileDrvCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.ChromaCheck = (byte)(TileChromaCheckEnable ? 1 : 0);
            _config.TileWarning.TileFile.SizeCheck = (byte)(TileSizeCheckEnable ? 1 : 0);

            // TilePixel and TileReset were optional when loading but are written without a null
            // check here.
            _config.TileWarning.TilePixel.Enable = (byte)(TilePixelCheckEnable ? 1 : 0);
            _config.TileWarning.TilePixel.WarnEnable = (byte)(TilePixelCheckWarnEnable ? 1 : 0);
            _config.TileWarning.TilePixel.WarnPercent = TilePixelCheckWarnPercent;
            _config.TileWarning.TileReset.Enable = (byte)(TileResetLogEnable ? 1 : 0);

            // The hub block mirrors the tile block. ModuleCommunicate and HubReset are written
            // directly, unlike the null-conditional reads in InitData.
            _config.HubWarning.Temperature.Enable = (byte)(HubTempEnable ? 1 : 0);
            _config.HubWarning.Temperature.WarnEnable = (byte)(HubTempWarning ? 1 : 0);
            _config.HubWarning.Temperature.HighTempWarnThresholdValue = HubHighTempWarnThreshold;
            _config.HubWarning.Temperature.LowTempWarnThresholdValue = HubLowTempWarnThreshold;
            _config.HubWarning.Temperature.LimitBrightWarnEnable = (byte)(HubWarnBrightLimit ? 1 : 0);
            _config.HubWarning.Temperature.WarnCountThresholdValue = HubTempWarnCountThreshold;
            _config.HubWarning.Temperature.MaxBrightLimitValue = HubWarnBriLimitThreshold;
            _config.HubWarning.ModuleCommunicate.Enable = (byte)(HubCommunicateEnable ? 1 : 0);
            _config.HubWarning.HubReset.Enable = (byte)(HubResetLogEnable ? 1 : 0);

            _config.HubWarning.Voltage.Enable = (byte)(HubVoltEnable ? 1 : 0);
            _config.HubWarning.Voltage.WarnEnable = (byte)(HubVoltWarning ? 1 : 0);
            _config.HubWarning.Voltage.MinWarnVolt = HubVoltWarnMinThreshold;
            _config.HubWarning.Voltage.MaxWarnVolt = HubVoltWarnMaxThreshold;

            _config.HubWarning.Communicate.Signal1WarnEnable = (byte)(HubSignal1WarnEnable ? 1 : 0);
            _config.HubWarning.Communicate.Signal2WarnEnable = (byte)(HubSignal2WarnEnable ? 1 : 0);
            _config.HubWarning.Communicate.P1ReceiveEnable = (byte)(HubP1RxWarnEnable ? 1 : 0);
            _config.HubWarning.Communicate.P1RxWarnThresholdValue = HubP1RxWarnThreshold;
            _config.HubWarning.Communicate.P1RxErrorThresholdValue = HubP1RxErrorThreshold;

            _config.HubWarning.HubFile.HardwareCheck = (byte)(HubHwCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.CpuCheck = (byte)(HubCpuCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.FpgaCheck = (byte)(HubFpgaCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.ConfigCheck = (byte)(HubConfigCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.GammaCheck = (byte)(HubGammaCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.DrivenCheck = (byte)(HubDrvCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.ChromaCheck = (byte)(HubChromaCheckEnable ? 1 : 0);
            _config.HubWarning.HubFile.SizeCheck = (byte)(HubSizeCheckEnable ? 1 : 0);

            // FanInfo is written unconditionally, although InitData skips it when null.
            _config.FanInfo.Enable = (byte)(FanEnable ? 1 : 0);
        }

        /// <summary>
        /// Sets edit mode from the operation type and, unless the operation is delete, loads the
        /// given rule record. Delete therefore leaves the current rule, config and properties as
        /// they were and only sets IsEdit to true.
        /// </summary>
        public void SetConfigData(EOperationType operType, CmConfigRuleDto data)
        {
            // Only View makes the page read-only. Every other operation type, delete included,
            // sets IsEdit to true.
            if(operType == EOperationType.View)
            {
                IsEdit = false;
            }
            else
            {
                IsEdit = true;
            }
            if(operType != EOperationType.delete)
            {
                // The passed record becomes the baseline that SaveConfig updates and HasDataModify
                // compares against.
                _initObj = data;
                RuleName = data.RuleName;
                // A new config is deserialized from the record's JSON, replacing any earlier
                // _config. InitData then refreshes the properties from it.
                _config = SerializerHelper.DeserializeToObject<CzWarningConfig>(data.ConfigJson);
                InitData();
            }
        }

        /// <summary>
        /// Reports whether the edited values differ from the loaded rule. It re-serializes the
        /// current properties and compares the text with the record's ConfigJson, and also compares
        /// the rule names.
        /// </summary>
        public bool HasDataModify()
        {
            bool has = false;
            // In view mode it returns false at once, before SetWarningSetting can write into
            // _config.
            if(!IsEdit)
            {
                return has;
            }
            // This writes the current properties into _config as a side effect, the same step
            // SaveConfig performs.
            SetWarningSetting();
            string json = SerializerHelper.SerializeToString(_config, false);
            // The comparison is on serialized text, so any difference in the JSON string counts as
            // a modification, as does any change of RuleName.
            if(_initObj.ConfigJson != json || _initObj.RuleName != RuleName)
            {
                has = true;
            }
            return has;
        }
        #endregion

    }
}
