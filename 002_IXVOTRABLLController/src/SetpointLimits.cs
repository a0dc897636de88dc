/*
 * Keeps the lower and upper setpoint limits as gauge kPa and converts them to or from absolute
 * with a fixed 100 kPa offset. Each limit is clamped against the attached SetpointLimitsOption
 * when it is set. GetSetpointLimits narrows the limits further to the option's range and adds its
 * alarm bounds, converted to a chosen unit and precision. The == operator compares the enabled
 * flag and both limits but not Option.
 */
using Newtonsoft.Json;
using System;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller
{
    public class SetpointLimits : ICloneable
    {
        /// <summary>
        /// Shared instance whose limits and option are all infinite, so no clamping applies. Its
        /// limits can still be changed through SetLowerValue and SetUpperValue.
        /// </summary>
        public static readonly SetpointLimits Empty
            = new SetpointLimits(false,
            double.NegativeInfinity,
            double.PositiveInfinity,
            PressureType.Gauge,
            SetpointLimitsOption.Empty);

        public SetpointLimitsOption Option { get; set; }

        private bool enabled;
        public bool Enabled { get => enabled; set => enabled = value; }


        /// <summary>
        /// Holds gauge kPa, because the setter is only reached with the output of
        /// ConvertValue_PType_To_G.
        /// </summary>
        private double _Lower_kPa;//内部测量：绝对
        [JsonProperty]
        public double Lower_kPa
        {
            get
            {
                return this._Lower_kPa;
            }

            // The setter is private but tagged JsonProperty, so Json.NET can restore it. A value
            // below Option.LowerLimit_kPa is raised to that limit, and values above the option's
            // upper limit are kept.
            private set
            {
                if (Option != null)
                {
                    if (value < Option.LowerLimit_kPa)
                        value = Option.LowerLimit_kPa;
                }

                this._Lower_kPa = value;
            }
        }

        private double _Upper_kPa;//内部测量：绝对
        [JsonProperty]
        public double Upper_kPa
        {
            get
            {
                return this._Upper_kPa;
            }

            // A value below the option's lower limit or above its upper limit is replaced by the
            // upper limit. For example, with an option of -100 to 600 kPa, both 700 and -150 store
            // 600.
            private set
            {
                if (Option != null)
                {
                    if (value < Option.LowerLimit_kPa || value > Option.UpperLimit_kPa)
                        value = Option.UpperLimit_kPa;
                }
                this._Upper_kPa = value;
            }
        }

        /// <summary>
        /// Option is assigned first because both setters clamp against it.
        /// </summary>
        public SetpointLimits(bool enable, double lowerkPa, double upperkPa, PressureType pType, SetpointLimitsOption option)
        {
            this.Option = option;
            this.Enabled = enable;
            SetLowerValue(lowerkPa, pType);
            SetUpperValue(upperkPa, pType);
        }

        public SetpointLimits(bool enable, double pressureSupplyAbility_lower_kPa_abs, double pressureSupplyAbility_upper_kPa_abs)
        {
            this.Option = new SetpointLimitsOption(PressureType.Absolute, pressureSupplyAbility_lower_kPa_abs, pressureSupplyAbility_upper_kPa_abs, double.NegativeInfinity, double.PositiveInfinity);
            this.Enabled = enable;
            SetLowerValue(Option.GetLowerLimitValue(PressureType.Gauge), PressureType.Gauge);
            SetUpperValue(Option.GetUpperLimitValue(PressureType.Gauge), PressureType.Gauge);
        }

        public SetpointLimits()
        { }

        /// <summary>
        /// Example: -50 kPa gauge gives 50 kPa absolute, while -120 gives -20, which is clamped to
        /// 0, so absolute results are never negative. Infinite inputs stay infinite.
        /// </summary>
        public static double ConvertValue_G_To_PType(double value_G, PressureType pType)
        {
            if (pType == PressureType.Absolute)
            {
                double result = value_G + 100;
                return result < 0 ? 0 : result;
            }
            else
            {
                return value_G;
            }
        }

        /// <summary>
        /// No clamp applies in this direction, so 0 kPa absolute becomes -100 kPa gauge.
        /// </summary>
        public static double ConvertValue_PType_To_G(double value_pType, PressureType pType)
        {
            if (pType == PressureType.Absolute)
            {
                return value_pType - 100;
            }
            else
            {
                return value_pType;
            }
        }

        public double GetLowerValue(PressureType pType)
        {
            return ConvertValue_G_To_PType(Lower_kPa, pType);
        }

        public double GetUpperValue(PressureType pType)
        {
            return ConvertValue_G_To_PType(Upper_kPa, pType);
        }

        public void SetLowerValue(double lowerkPa, PressureType pType)
        {
            Lower_kPa = ConvertValue_PType_To_G(lowerkPa, pType);
        }

        public void SetUpperValue(double upperkPa, PressureType pType)
        {
            Upper_kPa = ConvertValue_PType_To_G(upperkPa, pType);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// A null on either side falls back to object.Equals, so two nulls are equal and a null
        /// against an instance is not.
        /// </summary>
        public static bool operator ==(SetpointLimits limits1, SetpointLimits limits2)
        {
            if (object.Equals(limits1, null)
                || object.Equals(limits2, null))
            {
                return object.Equals(limits1, limits2);
            }
            else if (limits1.Enabled == limits2.enabled
                && XMath.IsEqual(limits1._Upper_kPa, limits2._Upper_kPa)
                && XMath.IsEqual(limits1._Lower_kPa, limits2._Lower_kPa))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool operator !=(SetpointLimits limits1, SetpointLimits limits2)
        {
            return !(limits1 == limits2);
        }

        /// <summary>
        /// Requires a non-null Option, which the parameterless constructor leaves null. Example
        /// with stored limits of -50 and 600 kPa gauge, an option of -100 to 600 and target
        /// Absolute: lower = max(50, 0) = 50 and upper = min(700, 700) = 700, before unit
        /// conversion and rounding. The swaps keep each returned pair ascending.
        /// </summary>
        public (double lowerValue, double upperValue, double lowerAlarmValue, double upperAlarmValue) GetSetpointLimits(PressureType targetPType,
            PressureUnit targetUnit, int decimals)
        {
            double lowerLimitValue, upperLimitValue, lowerAlarmValue, upperAlarmValue;

            double _Lower = Math.Max(GetLowerValue(targetPType), Option.GetLowerLimitValue(targetPType));
            double _Upper = Math.Min(GetUpperValue(targetPType), Option.GetUpperLimitValue(targetPType));

            lowerLimitValue = Math.Round(PressureUnit.ConvertFromKPa(_Lower, targetUnit), decimals);
            upperLimitValue = Math.Round(PressureUnit.ConvertFromKPa(_Upper, targetUnit), decimals);

            if (targetPType == PressureType.Absolute)
            {
                lowerAlarmValue = Math.Round(PressureUnit.ConvertFromKPa(Option.AlarmLowerAbs_kPa, targetUnit), decimals);
                upperAlarmValue = Math.Round(PressureUnit.ConvertFromKPa(Option.AlarmUpperAbs_kPa, targetUnit), decimals);
            }
            else
            {
                lowerAlarmValue = Math.Round(PressureUnit.ConvertFromKPa(Option.AlarmLower_kPa, targetUnit), decimals);
                upperAlarmValue = Math.Round(PressureUnit.ConvertFromKPa(Option.AlarmUpper_kPa, targetUnit), decimals);
            }

            if (lowerLimitValue > upperLimitValue)
            {
                var temp = lowerLimitValue;
                lowerLimitValue = upperLimitValue;
                upperLimitValue = temp;
            }

            if (lowerAlarmValue > upperAlarmValue)
            {
                var temp = lowerAlarmValue;
                lowerAlarmValue = upperAlarmValue;
                upperAlarmValue = temp;
            }

            return (lowerLimitValue, upperLimitValue, lowerAlarmValue, upperAlarmValue);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public SetpointLimits Clone()
        {
            // Json.NET writes Option and the JsonProperty limits and reads them back. The limit
            // setters clamp against whatever Option holds when they run.
            var optionClone = JsonConvert.DeserializeObject<SetpointLimits>(JsonConvert.SerializeObject(this));
            return optionClone;

        }
    }
}
