/*
 * Holds a controller's settings for one run: pressure type, range and working mode, control and
 * vent slew rates, stability criteria, auto-vent and zero settings, setpoint limits, vessel volume
 * and reference choice, and the gas-liquid separator and zero-returner options. ControlOption
 * brings together ControlStabilityOption, SetpointLimits, SlewRateOption and the other option
 * types. Field initializers set the defaults. The feature constructor replaces only the setpoint
 * limits, deriving them from the board's pressure supply range. ControlOption copies itself
 * through a Json.NET round trip, and ControlStabilityOption copies by memberwise clone.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller
{
    public class ControlOption : ICloneable
    {
        private PressureType _PressureType = PressureType.Gauge;
        private RangeSelectionMode _RangeSelectionMode = RangeSelectionMode.Auto;

        private ControlWorkingPattern _ControllerMode = ControlWorkingPattern.AlwaysOnWithExHaust;

        public SlewRateOption ControlSlewRateOption { get; set; } = new SlewRateOption(SlewRateOption.MAXRATE_KPA_SEC);

        public SlewRateOption VentSlewRateOption { get; set; } = new SlewRateOption(SlewRateOption.MAXRATE_KPA_SEC);

        private ControlStabilityOption _StabilityOption = new ControlStabilityOption();
        private Double _AutoVentPressurekPa = 100;
        private bool _IsAutoZero = false;
        /// <summary>
        /// Starts as the shared SetpointLimits.Empty instance, whose bounds are infinite, until a
        /// constructor or the setter assigns another object.
        /// </summary>
        private SetpointLimits _SetpointLimits = SetpointLimits.Empty;
        private ZeroPointControlStrategy _ZeroPointCtrlStrategy = ZeroPointControlStrategy.Auto;
        private VesselVolumeType _VolumeType = VesselVolumeType.Adaption;
        private ATMReferenceType _ATMRefType = ATMReferenceType.InternalBMP;

        public GasLiquidSeparatorOption GasLiquidSeparatorOption { get; set; } = new GasLiquidSeparatorOption();

        public ZeroReturnerOption ZeroReturnerOption { get; set; } = ZeroReturnerOption.GetDefaultOption(PressureMedium.Water);

        public List<string> AuxiliaryInfo { get; set; } = new List<string>();

        public PressureType PressureType
        {
            get
            {
                return this._PressureType;
            }
            set
            {
                // Assigning PressureType.NaN stores Gauge instead, so the getter never returns
                // NaN.
                this._PressureType = (value == PressureType.NaN ? PressureType.Gauge : value);
            }
        }

        public RangeSelectionMode RangeSelectionMode
        {
            get
            {
                return this._RangeSelectionMode;
            }
            set
            {
                this._RangeSelectionMode = value;
            }
        }

        public ControlWorkingPattern ControllerMode
        {
            get
            {
                return this._ControllerMode;
            }
            set
            {
                this._ControllerMode = value;
            }
        }

        public ControlStabilityOption StabilityOption { get => _StabilityOption; set => _StabilityOption = value; }

        public Double AutoVentPressurekPa
        {
            get
            {
                return this._AutoVentPressurekPa;
            }
            set
            {
                this._AutoVentPressurekPa = value;
            }
        }

        public bool IsAutoZero
        {
            get
            {
                return this._IsAutoZero;
            }
            set
            {
                this._IsAutoZero = value;
            }
        }

        public SetpointLimits SetpointLimits { get => _SetpointLimits; set => _SetpointLimits = value; }

        /// <summary>
        /// 零点控制策略
        /// </summary>
        public ZeroPointControlStrategy ZeroPointCtrlStrategy
        {
            get
            {
                return this._ZeroPointCtrlStrategy;
            }
            set
            {
                this._ZeroPointCtrlStrategy = value;
            }
        }

        /// <summary>
        /// 容器体积类型
        /// </summary>
        public VesselVolumeType VolumeType { get => _VolumeType; set => _VolumeType = value; }

        /// <summary>
        /// 固定体积值(mL)
        /// </summary>
        public double VolumeML_Fixed { get; set; }

        /// <summary>
        /// 一级表 参考大气压类型（仅用于液位模式）
        /// </summary>
        public ATMReferenceType ATMRefType { get => _ATMRefType; set => _ATMRefType = value; }

        /// <summary>
        /// The limits start disabled and cover the board's absolute supply range. For example, a
        /// feature range of 0 to 700 kPa absolute gives stored gauge limits of -100 to 600 kPa (see
        /// the three-argument SetpointLimits constructor).
        /// </summary>
        public ControlOption(ControlBoardFeature feature)
        {
            this.SetpointLimits = new SetpointLimits(false, feature.PressureSupplyAbility_Lower_kPa_Abs, feature.PressureSupplyAbility_Upper_kPa_Abs);
        }

        public ControlOption()
        { }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public ControlOption Clone()
        {
            // The copy holds only what Json.NET serializes. ObjectCreationHandling.Replace makes
            // the deserializer build fresh nested objects and lists. Without it, Json.NET would
            // fill the instances the field initializers created, one of which is the shared
            // SetpointLimits.Empty.
            var optionClone = JsonConvert.DeserializeObject<ControlOption>(JsonConvert.SerializeObject(this), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            return optionClone;

        }
    }

    /// <summary>
    /// Holds a stability duration and a one-sided tolerance, given either as a percent of module
    /// span or as a fixed kPa value.
    /// </summary>
    public class ControlStabilityOption : ICloneable
    {
        private int _StabilityTimeSeconds = 5;
        /// <summary>
        /// 稳定持续时间参数
        /// </summary>
        public int StabilityTimeSeconds
        {
            get
            {
                return this._StabilityTimeSeconds;
            }
            set
            {
                this._StabilityTimeSeconds = value;
            }
        }

        /// <summary>
        /// This is a percent of span, so 0.005 means 0.005 %, not 0.5 %. The 0.01 factor in the
        /// methods below converts it to a fraction.
        /// </summary>
        private double _StablilityToleranceByFSPercent = 0.005d;
        /// <summary>
        /// [单边]稳定误差
        /// </summary>
        public double StablilityToleranceByFSPercent
        {
            get
            {
                return this._StablilityToleranceByFSPercent;
            }
            set
            {
                this._StablilityToleranceByFSPercent = value;
            }
        }

        private double _StablilityValuekPaInSingleSide = 0;
        public double StablilityValuekPaInSingleSide { get => _StablilityValuekPaInSingleSide; set => _StablilityValuekPaInSingleSide = value; }

        private bool _IsStabilityValueInPercent = true;
        public bool IsStabilityValueInPercent { get => _IsStabilityValueInPercent; set => _IsStabilityValueInPercent = value; }


        /// <summary>
        /// IsStabilityValueInPercent selects the source. For example, a span of 1000 kPa at 0.005 %
        /// gives 1000 × 0.005 × 0.01 = 0.05 kPa. The result has a floor of 5e-05 kPa, so a zero or
        /// negative setting still yields a positive band.
        /// </summary>
        public double GetStabilityValuekPaInSingleSide(double moduleSpan_kPa)
        {
            double value;
            if (IsStabilityValueInPercent)
                value = moduleSpan_kPa * StablilityToleranceByFSPercent * 0.01;
            else
                value = StablilityValuekPaInSingleSide;
            return Math.Max(value, 5e-05);
        }

        /// <summary>
        /// Unlike GetStabilityValuekPaInSingleSide, this always uses the percent setting and
        /// ignores both IsStabilityValueInPercent and the fixed kPa value. It keeps the same 5e-05
        /// kPa floor.
        /// </summary>
        public double CalculateStabilityTolerancekPa(double moduleSpan_kPa)
        {
            return Math.Max(moduleSpan_kPa * this.StablilityToleranceByFSPercent * 0.01, 5e-05);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// All fields are value types, so the memberwise copy does not share state with the
        /// original.
        /// </summary>
        public ControlStabilityOption Clone()
        {
            return (ControlStabilityOption)this.MemberwiseClone();
        }
        #endregion

    }
}
