/*
 * Builds observable view models of the controller and measurement settings for the UI and fills
 * them from the controller and module APIs. ControlSetupInfo and its nested SlewRate, VentRate,
 * Stability, TargetLimit and VentPressure objects raise change notifications through
 * ObservableObject.SetProperty, and LiveDiagnosis holds an exception code with its parameters and
 * time. CommonData.GetControlSetupInfo reads one snapshot from ControllerAPI and copies it into a
 * new ControlSetupInfo. Along the way it rounds pressure values to the controller's decimal count
 * and builds display strings from LanguageHelper resources and unit texts. GetMeasureSetupInfo
 * does the same for one range through ModuleAPI, and stores the range id in the shared static
 * RangeId so that later calls without an argument reuse it.
 */
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using System;
using System.Collections.Generic;

namespace IXVOTRA.UI
{
    /// <summary>
    /// 控制器设置信息
    /// </summary>
    public class ControlSetupInfo : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 量程选择的模式
        /// </summary>
        private RangeSelectionMode _RangeSelectionMode;
        /// <summary>
        /// 量程选择的模式
        /// </summary>
        public RangeSelectionMode RangeSelectionMode
        {
            // GetControlSetupInfo copies this value from the controller. Like the other wrapped
            // properties of this class, it is set through SetProperty, which raises
            // PropertyChanging and PropertyChanged only when the new value differs from the stored
            // one by default equality. Assigning the same value again stays silent.
            get => _RangeSelectionMode;
            set => SetProperty(ref _RangeSelectionMode, value);
        }
        /// <summary>
        /// 压力类型
        /// </summary>
        private Xmas12.Core.PressureType _PType;
        /// <summary>
        /// 压力类型
        /// </summary>
        public Xmas12.Core.PressureType PType
        {
            get => _PType;
            // GetControlSetupInfo assigns PType and PTypeText together, but setting PType here
            // does not refresh PTypeText. A caller that changes PType must update the text as
            // well.
            set => SetProperty(ref _PType, value);
        }
        /// <summary>
        /// 允许设置压力类型
        /// </summary>
        private bool _EnableSetPType;
        /// <summary>
        /// 允许设置压力类型
        /// </summary>
        public bool EnableSetPType
        {
            get => _EnableSetPType;
            // GetControlSetupInfo copies this flag from the controller as it is, with no check
            // against PType or ControllerMode.
            set => SetProperty(ref _EnableSetPType, value);
        }
        /// <summary>
        /// 压力类型 TEXT
        /// </summary>
        private string _PTypeText;
        /// <summary>
        /// 压力类型 TEXT
        /// </summary>
        public string PTypeText
        {
            get => _PTypeText;
            // GetControlSetupInfo fills this text only for Gauge and Absolute. For any other
            // pressure type it stays null, because the backing field has no initializer.
            set => SetProperty(ref _PTypeText, value);
        }
        /// <summary>
        /// 控制工作模式
        /// </summary>
        private ControlWorkingPattern _ControllerMode;
        /// <summary>
        /// 控制工作模式
        /// </summary>
        public ControlWorkingPattern ControllerMode
        {
            get => _ControllerMode;
            // GetControlSetupInfo derives EnableSetStability and EnableSetSlewRate from this mode,
            // but only once, while filling the object. Setting ControllerMode afterwards does not
            // update those two flags.
            set => SetProperty(ref _ControllerMode, value);
        }
        /// <summary>
        /// 允许设置稳定度
        /// </summary>
        private bool _EnableSetStability;
        /// <summary>
        /// 允许设置稳定度
        /// </summary>
        public bool EnableSetStability
        {
            get => _EnableSetStability;
            // This flag becomes true only for the Custom working mode. Fast, Standard and any
            // unmatched mode leave it false.
            set => SetProperty(ref _EnableSetStability, value);
        }
        /// <summary>
        /// 允许设置控制速率
        /// </summary>
        private bool _EnableSetSlewRate;
        /// <summary>
        /// 允许设置控制速率
        /// </summary>
        public bool EnableSetSlewRate
        {
            get => _EnableSetSlewRate;
            // This flag follows the same mode rule as EnableSetStability and is set in the same
            // switch. It does not reflect SlewRate.Enabled, which comes from the slew rate type.
            set => SetProperty(ref _EnableSetSlewRate, value);
        }
        /// <summary>
        /// 控制速率
        /// </summary>
        private SlewRate _SlewRate;
        /// <summary>
        /// 控制速率
        /// </summary>
        public SlewRate SlewRate
        {
            get => _SlewRate;
            // SetProperty compares object references here. Replacing the whole SlewRate raises a
            // notification on this class, but a change to one of its inner properties notifies
            // only listeners of the SlewRate instance itself.
            set => SetProperty(ref _SlewRate, value);
        }
        /// <summary>
        /// 排气速率
        /// </summary>
        private VentRate _VentRate;
        /// <summary>
        /// 排气速率
        /// </summary>
        public VentRate VentRate
        {
            get => _VentRate;
            // GetControlSetupInfo builds this object only when ControllerAPI.IsLiquidControl is
            // false. For liquid control it stays null, so bindings and callers must allow null.
            set => SetProperty(ref _VentRate, value);
        }
        /// <summary>
        /// 稳定度
        /// </summary>
        private Stability _Stability;
        /// <summary>
        /// 稳定度
        /// </summary>
        public Stability Stability
        {
            get => _Stability;
            // This is a new instance on each GetControlSetupInfo call. Its bound limits are plain
            // auto-properties that raise no notification.
            set => SetProperty(ref _Stability, value);
        }
        /// <summary>
        /// 目标范围
        /// </summary>
        private TargetLimit _TargetLimit;
        /// <summary>
        /// 目标范围
        /// </summary>
        public TargetLimit TargetLimit
        {
            get => _TargetLimit;
            // GetControlSetupInfo rounds Lrv and Urv to the controller decimals but copies
            // LowerLimit and UpperLimit without rounding.
            set => SetProperty(ref _TargetLimit, value);
        }
        /// <summary>
        /// 自动校零
        /// </summary>        
        private bool _IsAutoZero;
        /// <summary>
        /// 自动校零
        /// </summary>
        public bool IsAutoZero
        {
            get => _IsAutoZero;
            // This value is copied from the controller's IsAutoZero, with no display text built
            // for it.
            set => SetProperty(ref _IsAutoZero, value);
        }
        /// <summary>
        /// 排气
        /// </summary>
        private VentPressure _VentPressure;
        /// <summary>
        /// 排气
        /// </summary>
        public VentPressure VentPressure
        {
            get => _VentPressure;
            // Like VentRate, this is built only for non-liquid control and otherwise stays null.
            set => SetProperty(ref _VentPressure, value);
        }

        /// <summary>
        /// 高度修正
        /// </summary>
        private HeightCorrection _HeightCorrection;
        /// <summary>
        /// 高度修正
        /// </summary>
        public HeightCorrection HeightCorrection
        {
            get => _HeightCorrection;
            // The DensityName, DensityText, GravityText and TemperatureText of this object are
            // filled after it is constructed, in GetControlSetupInfo.
            set => SetProperty(ref _HeightCorrection, value);
        }
        /// <summary>
        /// 高度修正
        /// </summary>
        private string _HeightCorrectionText;
        /// <summary>
        /// 高度修正
        /// </summary>
        public string HeightCorrectionText
        {
            get => _HeightCorrectionText;
            // This text holds the height with " in" or " cm" when height correction is enabled,
            // and the "Closed" resource text otherwise.
            set => SetProperty(ref _HeightCorrectionText, value);
        }

        /// <summary>
        /// Tare
        /// </summary>
        private Tare _Tare;
        /// <summary>
        /// Tare
        /// </summary>
        public Tare Tare
        {
            get => _Tare;
            // GetControlSetupInfo stores the tare value rounded to the controller decimals,
            // together with its unit.
            set => SetProperty(ref _Tare, value);
        }
        /// <summary>
        /// Tare 文本
        /// </summary>        
        private string _TareText;
        /// <summary>
        /// Tare 文本
        /// </summary>
        public string TareText
        {
            get => _TareText;
            // This holds the tare's own value text when Tare.Enabled is true, and the "Closed"
            // resource text otherwise.
            set => SetProperty(ref _TareText, value);
        }
        /// <summary>
        /// 为定容型
        /// </summary>
        private bool _IsFixedCavity;
        /// <summary>
        /// 为定容型
        /// </summary>
        public bool IsFixedCavity
        {
            get => _IsFixedCavity;
            // This flag is taken from VolumeOption.VolumeTypeIsFixed of the controller snapshot.
            set => SetProperty(ref _IsFixedCavity, value);
        }
        /// <summary>
        /// 空腔容积
        /// </summary>
        private int _VolumeOfCavity;
        /// <summary>
        /// 空腔容积
        /// </summary>
        public int VolumeOfCavity
        {
            get => _VolumeOfCavity;
            // This value is taken from VolumeOption.VolumeML, so it holds millilitres as a whole
            // number.
            set => SetProperty(ref _VolumeOfCavity, value);
        }
        /// <summary>
        /// 零点跟踪模式
        /// </summary>
        private ZeroPointControlStrategy _ZeroPointControlMode;
        /// <summary>
        /// 零点跟踪模式
        /// </summary>
        public ZeroPointControlStrategy ZeroPointControlMode
        {
            get => _ZeroPointControlMode;
            // This is copied unchanged from the controller's ZeroPointCtrlStrategy.
            set => SetProperty(ref _ZeroPointControlMode, value);
        }
    }
    /// <summary>
    /// 控制速率
    /// </summary>
    public class SlewRate : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 启用
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// 启用
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            // GetControlSetupInfo sets this only when the controller's SlewRateType equals 1. Any
            // other type gives false and a text of the ControlRate_Max resource instead of a
            // number.
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// 控制速率
        /// </summary>
        private double _SlewRatePerSeconds;
        /// <summary>
        /// 控制速率
        /// </summary>
        public double SlewRatePerSeconds
        {
            get => _SlewRatePerSeconds;
            // This rate is rounded to the controller's Decimals. For example, 1.23456 with 2
            // decimals becomes 1.23.
            set => SetProperty(ref _SlewRatePerSeconds, value);
        }
        /// <summary>
        /// 速率文本
        /// </summary>
        private string _SlewRatePerSecondsText;
        /// <summary>
        /// 速率文本
        /// </summary>
        public string SlewRatePerSecondsText
        {
            get => _SlewRatePerSecondsText;
            // This text is the rounded rate plus a space and UnitText, or the ControlRate_Max
            // resource when Enabled is false. Changing SlewRatePerSeconds does not rebuild it.
            set => SetProperty(ref _SlewRatePerSecondsText, value);
        }
        /// <summary>
        /// 速率下限
        /// </summary>
        private double _SlewRateLower;
        /// <summary>
        /// 速率下限
        /// </summary>
        public double SlewRateLower
        {
            get => _SlewRateLower;
            // The lower and upper bounds are rounded with the same decimal count as the rate. This
            // means a bound can move by up to half a unit of the last kept decimal.
            set => SetProperty(ref _SlewRateLower, value);
        }
        /// <summary>
        /// 速率上限
        /// </summary>
        private double _SlewRateUpper;
        /// <summary>
        /// 速率上限
        /// </summary>
        public double SlewRateUpper
        {
            get => _SlewRateUpper;
            set => SetProperty(ref _SlewRateUpper, value);
        }
        /// <summary>
        /// 单位 ID
        /// </summary>
        private int _UnitId;
        /// <summary>
        /// 单位 ID
        /// </summary>
        public int UnitId
        {
            get => _UnitId;
            // This is taken from the controller's PressureUnitId, kept separately from RateUnitId,
            // which holds the time base of the rate.
            set => SetProperty(ref _UnitId, value);
        }
        /// <summary>
        /// 速率单位
        /// </summary>
        private int _RateUnitId;
        /// <summary>
        /// 速率单位
        /// </summary>
        public int RateUnitId
        {
            get => _RateUnitId;
            set => SetProperty(ref _RateUnitId, value);
        }
        /// <summary>
        /// 单位
        /// </summary>
        private string _UnitText;
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitText
        {
            get => _UnitText;
            set => SetProperty(ref _UnitText, value);
        }
    }
    /// <summary>
    /// 排气速率
    /// </summary>
    public class VentRate : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 启用
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// 启用
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            // VentRate mirrors SlewRate field for field but is a separate type.
            // GetControlSetupInfo fills it from VentSlewRate using the same type-1 rule for
            // Enabled and for the text.
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// 控制速率
        /// </summary>
        private double _SlewRatePerSeconds;
        /// <summary>
        /// 控制速率
        /// </summary>
        public double SlewRatePerSeconds
        {
            get => _SlewRatePerSeconds;
            set => SetProperty(ref _SlewRatePerSeconds, value);
        }
        /// <summary>
        /// 速率文本
        /// </summary>
        private string _SlewRatePerSecondsText;
        /// <summary>
        /// 速率文本
        /// </summary>
        public string SlewRatePerSecondsText
        {
            get => _SlewRatePerSecondsText;
            set => SetProperty(ref _SlewRatePerSecondsText, value);
        }
        /// <summary>
        /// 速率下限
        /// </summary>
        private double _SlewRateLower;
        /// <summary>
        /// 速率下限
        /// </summary>
        public double SlewRateLower
        {
            get => _SlewRateLower;
            set => SetProperty(ref _SlewRateLower, value);
        }
        /// <summary>
        /// 速率上限
        /// </summary>
        private double _SlewRateUpper;
        /// <summary>
        /// 速率上限
        /// </summary>
        public double SlewRateUpper
        {
            get => _SlewRateUpper;
            set => SetProperty(ref _SlewRateUpper, value);
        }
        /// <summary>
        /// 单位 ID
        /// </summary>
        private int _UnitId;
        /// <summary>
        /// 单位 ID
        /// </summary>
        public int UnitId
        {
            get => _UnitId;
            set => SetProperty(ref _UnitId, value);
        }
        /// <summary>
        /// 速率单位
        /// </summary>
        private int _RateUnitId;
        /// <summary>
        /// 速率单位
        /// </summary>
        public int RateUnitId
        {
            get => _RateUnitId;
            set => SetProperty(ref _RateUnitId, value);
        }
        /// <summary>
        /// 单位
        /// </summary>
        private string _UnitText;
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitText
        {
            get => _UnitText;
            set => SetProperty(ref _UnitText, value);
        }
    }
    /// <summary>
    /// 稳定度
    /// </summary>
    public class Stability : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 输入 %FS 的稳定值
        /// </summary>
        private bool _IsStabilityValueInPercent;
        /// <summary>
        /// 输在 %FS 的稳定值
        /// </summary>
        public bool IsStabilityValueInPercent
        {
            get => _IsStabilityValueInPercent;
            // This flag chooses which value the StabilityText shows. When it is true the text uses
            // StabilityValueInPercent with a "±" prefix, otherwise StabilityValue with the unit
            // text and no prefix.
            set => SetProperty(ref _IsStabilityValueInPercent, value);
        }
        /// <summary>
        /// 稳定度数值(% FS)
        /// </summary>
        private double _StabilityValueInPercent;
        /// <summary>
        /// 稳定度数值(% FS)
        /// </summary>
        public double StabilityValueInPercent
        {
            get => _StabilityValueInPercent;
            // This value is copied without rounding, unlike the slew rate values.
            set => SetProperty(ref _StabilityValueInPercent, value);
        }
        /// <summary>
        /// 稳定度数值(% 压力单位)
        /// </summary>
        private double _StabilityValue;
        /// <summary>
        /// 稳定度数值(% 压力单位)
        /// </summary>
        public double StabilityValue
        {
            get => _StabilityValue;
            // This is the absolute stability, shown in StabilityUnitText. GetControlSetupInfo
            // copies it without rounding.
            set => SetProperty(ref _StabilityValue, value);
        }
        /// <summary>
        /// 稳定文本
        /// </summary>
        private string _StabilityText;
        /// <summary>
        /// 稳定文本
        /// </summary>
        public string StabilityText
        {
            get => _StabilityText;
            // GetControlSetupInfo composes this text once. It is not rebuilt when the value or the
            // percent flag changes later.
            set => SetProperty(ref _StabilityText, value);
        }
        /// <summary>
        /// 换算的压力的上下限 - 稳定值 (% FS)
        /// </summary>
        public double StabilityValueInPercentLower { get; set; } = 0d;
        /// <summary>
        /// 换算的压力的上下限 - 稳定值 (% FS)
        /// </summary>
        public double StabilityValueInPercentUpper { get; set; } = 0d;
        /// <summary>
        /// 换算的压力的上下限 - 稳定值 (设置的压力的单位)
        /// </summary>
        public double StabilityValueLower { get; set; } = 0d;
        /// <summary>
        /// 换算的压力的上下限 - 稳定值 (设置的压力的单位)
        /// </summary>
        public double StabilityValueUpper { get; set; } = 0d;
        /// <summary>
        /// 压力单位
        /// </summary>
        private int _StabilityUnitId;
        /// <summary>
        /// 压力单位
        /// </summary>
        public int StabilityUnitId
        {
            get => _StabilityUnitId;
            // The four Lower and Upper bounds above are plain auto-properties, so changing them
            // raises no notification.
            set => SetProperty(ref _StabilityUnitId, value);
        }
        /// <summary>
        /// 文本
        /// </summary>
        private string _StabilityUnitText;
        /// <summary>
        /// 文本
        /// </summary>
        public string StabilityUnitText
        {
            get => _StabilityUnitText;
            set => SetProperty(ref _StabilityUnitText, value);
        }
        /// <summary>
        /// 稳定计算时间 (秒)
        /// </summary>
        private int _StabilityTime;
        /// <summary>
        /// 稳定计算时间 (秒)
        /// </summary>
        public int StabilityTime
        {
            get => _StabilityTime;
            // This is a whole number of seconds, shown in StabilityTimeText as, for example, "5
            // s".
            set => SetProperty(ref _StabilityTime, value);
        }
        /// <summary>
        /// 稳定计算时间
        /// </summary>
        private string _StabilityTimeText;
        /// <summary>
        /// 稳定计算时间
        /// </summary>
        public string StabilityTimeText
        {
            get => _StabilityTimeText;
            set => SetProperty(ref _StabilityTimeText, value);
        }
        /// <summary>
        /// 换算的压力的秒上下限
        /// </summary>
        public double StabilitySecondLower { get; set; } = 0d;
        /// <summary>
        /// 换算的压力的秒上下限
        /// </summary>
        public double StabilitySecondUpper { get; set; } = 0d;
    }
    /// <summary>
    /// 目标范围
    /// </summary>
    public class TargetLimit : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 启用
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// 启用
        /// </summary>
        public bool Enabled
        {
            get => _Enabled;
            // This flag decides the TargetLimitText: when true it shows the range with its unit,
            // when false the "Closed" resource text.
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// 下限
        /// </summary>
        private double _Lrv;
        /// <summary>
        /// 下限
        /// </summary>
        public double Lrv
        {
            get => _Lrv;
            // Lrv and Urv are the rounded bounds used for display. Their rounding follows the
            // controller decimals.
            set => SetProperty(ref _Lrv, value);
        }
        /// <summary>
        /// 上限
        /// </summary>
        private double _Urv;
        /// <summary>
        /// 上限
        /// </summary>
        public double Urv
        {
            get => _Urv;
            set => SetProperty(ref _Urv, value);
        }
        /// <summary>
        /// ID
        /// </summary>
        private int _UnitId;
        /// <summary>
        /// UnitId
        /// </summary>
        public int UnitId
        {
            get => _UnitId;
            set => SetProperty(ref _UnitId, value);
        }
        /// <summary>
        /// 压力单位
        /// </summary>
        private string _UnitText;
        /// <summary>
        /// 压力单位
        /// </summary>
        public string UnitText
        {
            get => _UnitText;
            set => SetProperty(ref _UnitText, value);
        }
        /// <summary>
        /// 压力类型
        /// </summary>
        private Xmas12.Core.PressureType _PType;/// <summary>
                                                /// 压力类型
                                                /// </summary>
        public Xmas12.Core.PressureType PType
        {
            get => _PType;
            set => SetProperty(ref _PType, value);
        }
        /// <summary>
        /// 下限值
        /// </summary>
        private double _LowerLimit;
        /// <summary>
        /// 下限值
        /// </summary>
        public double LowerLimit
        {
            get => _LowerLimit;
            // LowerLimit and UpperLimit are copied from the controller without rounding, unlike
            // Lrv and Urv.
            set => SetProperty(ref _LowerLimit, value);
        }
        /// <summary>
        /// 上限值
        /// </summary>
        private double _UpperLimit;
        /// <summary>
        /// 上限值
        /// </summary>
        public double UpperLimit
        {
            get => _UpperLimit;
            set => SetProperty(ref _UpperLimit, value);
        }
        /// <summary>
        /// 下限值
        /// </summary>
        private string _TargetLimitText;
        /// <summary>
        /// 下限值
        /// </summary>
        public string TargetLimitText
        {
            get => _TargetLimitText;
            // For example, with Lrv 0, Urv 100 and UnitText "kPa" this text reads "(0~100) kPa".
            set => SetProperty(ref _TargetLimitText, value);
        }
    }
    /// <summary>
    /// VentPressure
    /// </summary>
    public class VentPressure : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// This holds the vent pressure after GetControlSetupInfo rounds it to the controller
        /// decimals.
        /// </summary>
        private double _VentPressureValue;
        /// <summary>
        /// 值
        /// </summary>
        public double VentPressureValue
        {
            get => _VentPressureValue;
            set => SetProperty(ref _VentPressureValue, value);
        }
        /// <summary>
        /// This field starts as an empty string, unlike most text fields here, so it is not null
        /// before it is filled.
        /// </summary>
        private string _VentPressureValueText = string.Empty;
        /// <summary>
        /// 值
        /// </summary>
        public string VentPressureValueText
        {
            get => _VentPressureValueText;
            // The UnitId, UnitText, PType and bound members after this are plain auto-properties,
            // so changing them raises no notification.
            set => SetProperty(ref _VentPressureValueText, value);
        }
        /// <summary>
        /// 单位
        /// </summary>
        public int UnitId { get; set; } = 0;

        /// <summary>
        /// 单位
        /// </summary>
        public string UnitText { get; set; } = string.Empty;

        /// <summary>
        /// 压力类型
        /// </summary>
        public Xmas12.Core.PressureType PType { get; set; } = Xmas12.Core.PressureType.Gauge;
        /// <summary>
        /// 最小值
        /// </summary>
        public double VentPressureLower { get; set; } = 0.0;
        /// <summary>
        /// 最大值
        /// </summary>
        public double VentPressureUpper { get; set; } = 0.0;
    }

    /// <summary>
    /// 现场诊断 （通道展示用，不影响通道记录与回显，只要管道名称不变，就不变）
    /// </summary>
    public class LiveDiagnosis : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 异常代码: 0不存在异常
        /// </summary>
        private int _ExceptionCode;
        /// <summary>
        /// 异常代码: 0不存在异常
        /// </summary>
        public int ExceptionCode
        {
            get => _ExceptionCode;
            // Zero means no exception is present.
            set => SetProperty(ref _ExceptionCode, value);
        }
        /// <summary>
        /// 异常参数
        /// </summary>
        private List<string> _ExceptionParams = new List<string>();
        /// <summary>
        /// 异常参数
        /// </summary>
        public List<string> ExceptionParams
        {
            get => _ExceptionParams;
            // SetProperty compares the list by reference, so assigning a new list notifies
            // listeners. Adding or removing items in the current list does not.
            set => SetProperty(ref _ExceptionParams, value);
        }
        /// <summary>
        /// 异常时间
        /// </summary>
        private DateTime _ExceptionDateTime;
        /// <summary>
        /// 异常时间
        /// </summary>
        public DateTime ExceptionDateTime
        {
            get => _ExceptionDateTime;
            // This holds DateTime.MinValue until it is assigned, since DateTime is a value type.
            set => SetProperty(ref _ExceptionDateTime, value);
        }
    }
    /// <summary>
    /// 自定义一些全局参数
    /// </summary>
    public static class CommonData
    {
        //单位的 Text 和 Id，对于量程设置来说，初始显示的是系统的，如果选择了基于设备，显示设备量程的 Text ，Id 也是同样处理。
        public static int UnitId = -1;
        /// <summary>
        /// These fields are static and shared by every caller. UnitId starts at -1 and UnitText
        /// empty, and neither GetControlSetupInfo nor GetMeasureSetupInfo reads or writes them.
        /// </summary>
        public static string UnitText = string.Empty;

        //对于量程类型的处理，如果是基于系统量程的模式（或没有打开量程模式开关），需要下发一次初始化量程，此处设置为空，控制器会置空相同，就不会触发任何修改
        public static string RangeId = string.Empty;/// <summary>
                                                    /// 获取实时的控制器设置信息 (不改变 CommonData 中的量程量程信息)
                                                    /// </summary>
                                                    /// <returns></returns>
        public static ControlSetupInfo GetControlSetupInfo()
        {
            // Each call returns a new ControlSetupInfo. If the controller returns no snapshot,
            // this object is returned with defaults, and all its nested objects stay null.
            ControlSetupInfo info = new ControlSetupInfo();            
            // This is the only controller read in the method. Every value below comes from this
            // one snapshot.
            NngControlSetupInfo nngControlSetupInfo = ControllerAPI.GetControlSetupInfo();
            if (nngControlSetupInfo != null)
            {
                // Display texts are looked up by key from the current language resource at call
                // time, so a later language change does not update an object that was already
                // built.
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                // This Gauge value is only a starting value. It is overwritten from the snapshot
                // before the switch reads it.
                Xmas12.Core.PressureType currProType = Xmas12.Core.PressureType.Gauge;//当前压力类型(绝对，差压)
                                                                                      //以下就是进行单位取舍计算的
                int decimalsValue = nngControlSetupInfo.Decimals;//当前控制器的返回的小数点保留几位，压力变压器的取值也是如此

                // This is copied unchanged, and this method does not use it to pick anything else.
                info.RangeSelectionMode = nngControlSetupInfo.RangeSelectionMode;//量程选择的模式

                //压力类型                        
                info.PType = nngControlSetupInfo.PType;
                currProType = info.PType;
                // Only Gauge and Absolute have texts here. Baro, Vacuum and Compound leave
                // PTypeText unset.
                switch (currProType)
                {
                    case (Xmas12.Core.PressureType.Gauge):
                        info.PTypeText = languageResource["Gauge"];
                        break;
                    case (Xmas12.Core.PressureType.Baro):
                        break;
                    case (Xmas12.Core.PressureType.Absolute):
                        info.PTypeText = languageResource["Absolute"];
                        break;
                    case (Xmas12.Core.PressureType.Vacuum):
                        break;
                    case (Xmas12.Core.PressureType.Compound):
                        break;
                }

                info.EnableSetPType = nngControlSetupInfo.EnableSetPType;

                //控制工作模式
                info.ControllerMode = nngControlSetupInfo.ControllerMode;
                ControlWorkingPattern currControllerMode = info.ControllerMode; //当前控制工作模式  
                // This switch turns the working mode into the two editability flags. Only Custom
                // enables them, and any mode not listed keeps the false defaults.
                switch (currControllerMode)
                {
                    case (ControlWorkingPattern.Fast):// 测量模式
                        info.EnableSetStability = false;//控制稳定度可设置标识
                        info.EnableSetSlewRate = false;//控制速率可设置标识                            
                        break;
                    case (ControlWorkingPattern.Standard):// 气源模式
                        info.EnableSetStability = false;//控制稳定度可设置标识
                        info.EnableSetSlewRate = false;//控制速率可设置标识
                        break;
                    case (ControlWorkingPattern.Custom):// 控制器模式
                        info.EnableSetStability = true;//控制稳定度可设置标识
                        info.EnableSetSlewRate = true;//控制速率可设置标识
                        break;
                }

                //控制稳定度
                info.Stability = new Stability()
                {
                    IsStabilityValueInPercent = nngControlSetupInfo.Stability.IsStabilityValueInPercent,
                    StabilityValueInPercent = nngControlSetupInfo.Stability.StabilityValueInPercent,
                    StabilityValue = nngControlSetupInfo.Stability.StabilityValue,
                    StabilityUnitId = nngControlSetupInfo.Stability.StabilityUnitId,
                    StabilityUnitText = nngControlSetupInfo.Stability.StabilityUnitText,
                    StabilityTime = nngControlSetupInfo.Stability.StabilityTime
                };
                // Only one of the two stored values appears in the text, and the percent flag
                // decides which.
                if (info.Stability.IsStabilityValueInPercent)
                {
                    // For example, StabilityValueInPercent 0.02 gives "±0.02 %FS". double.ToString
                    // uses the current culture, so the decimal separator can be a comma.
                    info.Stability.StabilityText = "±" + info.Stability.StabilityValueInPercent.ToString() + " %FS";
                }
                else
                {
                    // For example, StabilityValue 0.5 with unit text "kPa" gives "0.5 kPa", with
                    // no "±" prefix.
                    info.Stability.StabilityText = info.Stability.StabilityValue.ToString() + " " + info.Stability.StabilityUnitText;
                }

                // The percent and unit bounds are copied after construction, without rounding.
                info.Stability.StabilityValueInPercentLower = nngControlSetupInfo.Stability.StabilityValueInPercentLower;
                info.Stability.StabilityValueInPercentUpper = nngControlSetupInfo.Stability.StabilityValueInPercentUpper;
                info.Stability.StabilityValueLower = nngControlSetupInfo.Stability.StabilityValueLower;
                info.Stability.StabilityValueUpper = nngControlSetupInfo.Stability.StabilityValueUpper;

                // For example, a StabilityTime of 10 gives "10 s".
                info.Stability.StabilityTimeText = info.Stability.StabilityTime.ToString() + " s";
                info.Stability.StabilitySecondLower = nngControlSetupInfo.Stability.StabilitySecondLower;
                info.Stability.StabilitySecondUpper = nngControlSetupInfo.Stability.StabilitySecondUpper;

                //控制速率
                info.SlewRate = new SlewRate()
                {
                    SlewRatePerSeconds = Math.Round(nngControlSetupInfo.ControlSlewRate.SlewRateValuePerTime, decimalsValue),
                    SlewRateLower = Math.Round(nngControlSetupInfo.ControlSlewRate.ControlPressureRateLowerPerTime, decimalsValue),
                    SlewRateUpper = Math.Round(nngControlSetupInfo.ControlSlewRate.ControlPressureRateUpperPerTime, decimalsValue),
                    UnitId = nngControlSetupInfo.ControlSlewRate.PressureUnitId,//压力单位
                    RateUnitId = nngControlSetupInfo.ControlSlewRate.RateUnitId,//速率单位
                    UnitText = nngControlSetupInfo.ControlSlewRate.UnitText,
                    SlewRatePerSecondsText = nngControlSetupInfo.ControlSlewRate.SlewRateType == 1 ? Math.Round(nngControlSetupInfo.ControlSlewRate.SlewRateValuePerTime, decimalsValue).ToString() + " " + nngControlSetupInfo.ControlSlewRate.UnitText : languageResource["ControlRate_Max"],
                    Enabled = nngControlSetupInfo.ControlSlewRate.SlewRateType == 1,
                };

                //排气速率
                if (!ControllerAPI.IsLiquidControl)
                {
                    // Like the control slew rate built just before it, each value is rounded with
                    // Math.Round to the controller's Decimals. Math.Round rounds halves to even,
                    // so 0.125 becomes 0.12 at 2 decimals, and it throws
                    // ArgumentOutOfRangeException when Decimals is outside 0 to 15.
                    info.VentRate = new VentRate()
                    {
                        SlewRatePerSeconds = Math.Round(nngControlSetupInfo.VentSlewRate.SlewRateValuePerTime, decimalsValue),
                        SlewRateLower = Math.Round(nngControlSetupInfo.VentSlewRate.ControlPressureRateLowerPerTime, decimalsValue),
                        SlewRateUpper = Math.Round(nngControlSetupInfo.VentSlewRate.ControlPressureRateUpperPerTime, decimalsValue),
                        UnitId = nngControlSetupInfo.VentSlewRate.PressureUnitId,//压力单位
                        RateUnitId = nngControlSetupInfo.VentSlewRate.RateUnitId,//速率单位
                        UnitText = nngControlSetupInfo.VentSlewRate.UnitText,
                        SlewRatePerSecondsText = nngControlSetupInfo.VentSlewRate.SlewRateType == 1 ? Math.Round(nngControlSetupInfo.VentSlewRate.SlewRateValuePerTime, decimalsValue).ToString() + " " + nngControlSetupInfo.VentSlewRate.UnitText : languageResource["ControlRate_Max"],
                        Enabled = nngControlSetupInfo.VentSlewRate.SlewRateType == 1,
                    };
                }

                //排气
                if (!ControllerAPI.IsLiquidControl)
                {
                    // The value text repeats the rounding of VentPressureValue, so that the number
                    // and the text agree. For example, 101.3256 at 2 decimals with "kPa" gives
                    // "101.33 kPa".
                    info.VentPressure = new VentPressure()
                    {
                        VentPressureValue = Math.Round(nngControlSetupInfo.VentPressure.VentPressureValue, decimalsValue),
                        UnitId = nngControlSetupInfo.VentPressure.UnitId,//压力单位                        
                        UnitText = nngControlSetupInfo.VentPressure.UnitText,
                        PType = nngControlSetupInfo.VentPressure.PType,
                        VentPressureValueText = Math.Round(nngControlSetupInfo.VentPressure.VentPressureValue, decimalsValue).ToString() + " " + nngControlSetupInfo.VentPressure.UnitText,
                        VentPressureLower = Math.Round(nngControlSetupInfo.VentPressure.VentPressureLower, decimalsValue),
                        VentPressureUpper = Math.Round(nngControlSetupInfo.VentPressure.VentPressureUpper, decimalsValue),
                    };
                }

                //目标范围 
                info.TargetLimit = new TargetLimit()
                {
                    Enabled = nngControlSetupInfo.TargetLimit.Enabled,
                    Lrv = Math.Round(nngControlSetupInfo.TargetLimit.Lrv, decimalsValue),
                    Urv = Math.Round(nngControlSetupInfo.TargetLimit.Urv, decimalsValue),
                    UnitId = nngControlSetupInfo.TargetLimit.UnitId,
                    UnitText = nngControlSetupInfo.TargetLimit.UnitText,
                    PType = nngControlSetupInfo.TargetLimit.PType,
                    LowerLimit = nngControlSetupInfo.TargetLimit.LowerLimit,
                    UpperLimit = nngControlSetupInfo.TargetLimit.UpperLimit,
                };
                // This text uses the rounded Lrv and Urv, so it matches the stored bounds rather
                // than the raw controller values.
                if (info.TargetLimit.Enabled)
                {
                    info.TargetLimit.TargetLimitText = "(" + info.TargetLimit.Lrv.ToString() + "~" + info.TargetLimit.Urv.ToString() + ") " + info.TargetLimit.UnitText;
                }
                else
                {
                    // With the limit disabled the bounds are still kept, and only the text
                    // changes.
                    info.TargetLimit.TargetLimitText = languageResource["Closed"];
                }

                //自动校零
                info.IsAutoZero = nngControlSetupInfo.IsAutoZero;

                //高度修正
                info.HeightCorrection = new HeightCorrection()
                {
                    Enabled = nngControlSetupInfo.HeightCorrection.Enabled,
                    IsMetric = nngControlSetupInfo.HeightCorrection.IsMetric,
                    Height = nngControlSetupInfo.HeightCorrection.Height,
                    HeightText = nngControlSetupInfo.HeightCorrection.Height.ToString() + (nngControlSetupInfo.HeightCorrection.IsMetric == false ? " in" : " cm"),
                    Density = nngControlSetupInfo.HeightCorrection.Density,
                };

                // Preset density names depend on both the unit system and the medium. Metric
                // densities are matched in kg/m³, and the others in lb/ft³, as DensityText shows.
                if (info.HeightCorrection.IsMetric)
                {
                    if (!ControllerAPI.IsLiquidControl)
                    {
                        // A switch on a double matches only exact equality. A density such as
                        // 1.2930001 does not match 1.293 and falls to "Custom".
                        switch (info.HeightCorrection.Density)
                        {
                            // 1.293 maps to Air and 1.251 to Nitrogen in the metric gas table.
                            case 1.293:
                                info.HeightCorrection.DensityName = languageResource["Air"];
                                break;
                            case 1.251:
                                info.HeightCorrection.DensityName = languageResource["Nitrogen"];
                                break;
                            default:
                                info.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                    else
                    {
                        // For liquid control in metric units, 1000 maps to DeionizedWater and 915
                        // to DiethylhexylSebacateOil.
                        switch (info.HeightCorrection.Density)
                        {
                            case 1000:
                                info.HeightCorrection.DensityName = languageResource["DeionizedWater"];
                                break;
                            case 915:
                                info.HeightCorrection.DensityName = languageResource["DiethylhexylSebacateOil"];
                                break;
                            default:
                                info.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                }
                else
                {
                    if (!ControllerAPI.IsLiquidControl)
                    { 
                        // For imperial gas, 0.081 maps to Air and 0.078 to Nitrogen. Any other
                        // value is shown as Custom.
                        switch (info.HeightCorrection.Density)
                        {
                            case 0.081:
                                info.HeightCorrection.DensityName = languageResource["Air"];
                                break;
                            case 0.078:
                                info.HeightCorrection.DensityName = languageResource["Nitrogen"];
                                break;
                            default:
                                info.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                    else
                    {
                        // For imperial liquid, 62.422 maps to DeionizedWater and 57.116 to
                        // DiethylhexylSebacateOil.
                        switch (info.HeightCorrection.Density)
                        {
                            case 62.422:
                                info.HeightCorrection.DensityName = languageResource["DeionizedWater"];
                                break;
                            case 57.116:
                                info.HeightCorrection.DensityName = languageResource["DiethylhexylSebacateOil"];
                                break;
                            default:
                                info.HeightCorrection.DensityName = languageResource["Custom"];
                                break;
                        }
                    }
                }

                // The unit suffix follows the snapshot's IsMetric flag: " kg/m³" when it is true,
                // " lb/ft³" when it is false.
                info.HeightCorrection.DensityText = info.HeightCorrection.Density.ToString() + (nngControlSetupInfo.HeightCorrection.IsMetric == false ? " lb/ft³" : " kg/m³"); ;
                info.HeightCorrection.Gravity = nngControlSetupInfo.HeightCorrection.Gravity;
                // The gravity suffix uses the same flag: " m/s²" for metric, " ft/s²" otherwise.
                info.HeightCorrection.GravityText = info.HeightCorrection.Gravity.ToString() + (nngControlSetupInfo.HeightCorrection.IsMetric == false ? " ft/s²" : " m/s²"); ;
                info.HeightCorrection.Temperature = nngControlSetupInfo.HeightCorrection.Temperature;
                // The temperature unit comes from the controller's unit text rather than from
                // IsMetric.
                info.HeightCorrection.TemperatureText = info.HeightCorrection.Temperature.ToString() + " " + nngControlSetupInfo.HeightCorrection.TemperatureUnitText;
                info.HeightCorrection.TemperatureLowerLimit = nngControlSetupInfo.HeightCorrection.TemperatureLowerLimit;
                info.HeightCorrection.TemperatureUpperLimit = nngControlSetupInfo.HeightCorrection.TemperatureUpperLimit;
                info.HeightCorrection.TemperatureUnitId = nngControlSetupInfo.HeightCorrection.TemperatureUnitId;
                info.HeightCorrection.TemperatureUnitText = nngControlSetupInfo.HeightCorrection.TemperatureUnitText;

                // The height is shown unrounded with " cm" or " in", the same way as HeightText.
                if (info.HeightCorrection.Enabled)
                {
                    info.HeightCorrectionText = info.HeightCorrection.Height.ToString() + (nngControlSetupInfo.HeightCorrection.IsMetric == false ? " in" : " cm");
                }
                else
                {
                    info.HeightCorrectionText = languageResource["Closed"];
                }

                //Tare
                info.Tare = new Tare()
                {
                    Enabled = nngControlSetupInfo.Tare.Enabled,
                    TareValue = Math.Round(nngControlSetupInfo.Tare.TareValue, decimalsValue),
                    TareUnitId = nngControlSetupInfo.Tare.TareUnitId,
                    TareUnitText = nngControlSetupInfo.Tare.TareUnitText,
                    TareValueText = Math.Round(nngControlSetupInfo.Tare.TareValue, decimalsValue).ToString() + " " + nngControlSetupInfo.Tare.TareUnitText
                };
                // TareText reuses the already-rounded TareValueText, so both texts agree.
                if (info.Tare.Enabled)
                {
                    info.TareText = info.Tare.TareValueText;
                }
                else
                {
                    info.TareText = languageResource["Closed"];
                }

                // The volume type and the volume are copied together from VolumeOption without
                // checks.
                info.IsFixedCavity = nngControlSetupInfo.VolumeOption.VolumeTypeIsFixed;
                info.VolumeOfCavity = nngControlSetupInfo.VolumeOption.VolumeML;

                // This is the last copied setting. No display text is built for it.
                info.ZeroPointControlMode = nngControlSetupInfo.ZeroPointCtrlStrategy;
            }
            // The returned object is not cached. Every call reads the controller again.
            return info;
        }
        /// <summary>
        /// 获取实时的测量设置信息 (不改变 CommonData 中的量程量程信息)
        /// </summary>
        /// <returns></returns>
        public static MeasureSetupInfo GetMeasureSetupInfo(string rangeId = "")
        {
            // An empty argument means "use the stored RangeId". A non-empty one replaces
            // CommonData.RangeId, so later calls without an argument read the same range. A null
            // argument is not equal to "", so it is stored and passed on.
            if (rangeId == "") rangeId = RangeId; else RangeId = rangeId;
            MeasureSetupInfo info = new MeasureSetupInfo();
            // If the module returns nothing, the method returns an empty MeasureSetupInfo, but
            // RangeId has already been updated.
            NngMeasureSetupInfo nngMeasureSetupInfo = ModuleAPI.GetMeasureSetupInfo(rangeId);
            if (nngMeasureSetupInfo != null)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                int decimalsValue = nngMeasureSetupInfo.Decimals;//当前控制器的返回的小数点保留几位，压力变压器的取值也是如此

                //单位，量程
                info.RangeText = nngMeasureSetupInfo.RangeText;
                // The range's unit id and unit text are stored here, and the stability text below
                // reuses this UnitText.
                info.UnitId = nngMeasureSetupInfo.UnitId;
                info.UnitText = nngMeasureSetupInfo.UnitText;
                // Resolution is copied unchanged.
                info.Resolution = nngMeasureSetupInfo.Resolution;
                // FilterTimeText is built from the raw FilterTime. For example, 2 gives "2 s".
                info.Filter = new Filter()
                {
                    RangeId = nngMeasureSetupInfo.Filter.RangeId,
                    Enabled = nngMeasureSetupInfo.Filter.Enabled,
                    FilterType = nngMeasureSetupInfo.Filter.FilterType,
                    FirstOrderFilterFactor = nngMeasureSetupInfo.Filter.FirstOrderFilterFactor,
                    FilterTime = nngMeasureSetupInfo.Filter.FilterTime,
                    FilterTimeText = nngMeasureSetupInfo.Filter.FilterTime.ToString() + " s",
                };

                // A first-order filter shows its factor, and any other filter type shows the
                // averaging time. For example, factor 0.5 gives the FirstOrderFiltering text
                // followed by ", 0.5".
                if (info.Filter.Enabled)
                {
                    info.FilterText = nngMeasureSetupInfo.Filter.FilterType == NngFilterType.FirstOrder ? LanguageHelper.LanguageResource["FirstOrderFiltering"] + ", " + info.Filter.FirstOrderFilterFactor.ToString() : LanguageHelper.LanguageResource["AverageFiltering"] + ", " + info.Filter.FilterTimeText;
                }
                else
                {
                    info.FilterText = languageResource["Closed"];
                }

                // The range's own stability, in the range's unit, as the measure stability screen shows it.
                var st = nngMeasureSetupInfo.Stability;
                // StabilityUnitId comes from the range stability, but StabilityUnitText is set to
                // the range's UnitText. The id and the text can therefore come from different
                // sources.
                info.Stability = new MeasureStability()
                {
                    RangeId = st.RangeId,
                    Enabled = st.Enabled,
                    IsStabilityValueInPercent = st.IsStabilityValueInPercent,
                    StabilityValueInPercent = st.StabilityValueInPercent,
                    StabilityValue = st.StabilityValue,
                    StabilityUnitId = st.StabilityUnitId,
                    StabilityUnitText = info.UnitText,
                    StabilityTime = st.StabilityTime,
                    StabilityTimeText = st.StabilityTime.ToString() + " s",
                };
                // This is built the same way as the controller stability text, using the range
                // unit. For example, 0.1 with "bar" gives "0.1 bar", and a 0.05 percent value
                // gives "±0.05 %FS".
                info.Stability.StabilityText = st.IsStabilityValueInPercent ? "±" + st.StabilityValueInPercent.ToString() + " %FS" : st.StabilityValue.ToString() + " " + info.UnitText;
            }
            // A new object is returned on every call, while the only state kept between calls is
            // RangeId.
            return info;
        }
    }
}
