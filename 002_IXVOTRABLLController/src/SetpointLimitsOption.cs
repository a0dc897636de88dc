/*
 * Describes the allowed setpoint range and the alarm bounds, all stored as gauge kPa. Absolute
 * views are derived by adding 100 kPa. The constructor accepts values in either pressure type.
 * SetpointLimits uses these limits to clamp and narrow user limits, and reads the alarm bounds
 * when building display values.
 */
using Newtonsoft.Json;
using System;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller
{
    public class SetpointLimitsOption : ICloneable
    {
        /// <summary>
        /// All bounds are infinite, so this option restricts nothing.
        /// </summary>
        public static readonly SetpointLimitsOption Empty
            = new SetpointLimitsOption(PressureType.Gauge,
                double.NegativeInfinity,
                double.PositiveInfinity,
                double.NegativeInfinity,
                double.PositiveInfinity);

        public double LowerLimit_kPa { get; set; }
        public double LowerLimitAbs_kPa
        {
            get
            {
                // The Abs getters add 100 and clamp at 0. For example, a gauge lower limit of -120
                // reads as 0 absolute.
                double result = LowerLimit_kPa + 100;
                return result < 0 ? 0 : result;
            }

            // The setter is private, so outside this class only LowerLimit_kPa or
            // SetLowerLimitValue change the lower limit.
            private set
            {
                LowerLimit_kPa = value - 100;
            }
        }
        public double UpperLimit_kPa { get; set; }
        public double UpperLimitAbs_kPa
        {
            get
            {
                double result = UpperLimit_kPa + 100;
                return result < 0 ? 0 : result;
            }
            set
            {
                UpperLimit_kPa = value - 100;
            }
        }

        private double _AlarmLower_kPa;
        public double AlarmLower_kPa
        {
            get
            {
                return this._AlarmLower_kPa;
            }
            set
            {
                this._AlarmLower_kPa = value;
            }
        }
        public double AlarmLowerAbs_kPa
        {
            get
            {
                double result = AlarmLower_kPa + 100;
                return result < 0 ? 0 : result;
            }
            set
            {
                AlarmLower_kPa = value - 100;
            }
        }

        private double _AlarmUpper_kPa;
        public double AlarmUpper_kPa
        {
            get
            {
                return this._AlarmUpper_kPa;
            }
            set
            {
                this._AlarmUpper_kPa = value;
            }
        }
        public double AlarmUpperAbs_kPa
        {
            get
            {
                // Unlike the other Abs getters, this one adds 100 without clamping at 0.
                return AlarmUpper_kPa + 100;
            }
            set
            {
                AlarmUpper_kPa = value - 100;
            }
        }

        /// <summary>
        /// Absolute inputs go through the Abs setters and are stored minus 100; for example,
        /// Absolute 0 and 700 store -100 and 600. Infinite inputs remain infinite.
        /// </summary>
        public SetpointLimitsOption(PressureType pType, double lowerLimit_kPa, double upperLimit_kPa, double alarmLower_kPa, double alarmUpper_kPa)
        {
            if (pType == PressureType.Absolute)
            {
                LowerLimitAbs_kPa = lowerLimit_kPa;
                UpperLimitAbs_kPa = upperLimit_kPa;
                AlarmLowerAbs_kPa = alarmLower_kPa;
                AlarmUpperAbs_kPa = alarmUpper_kPa;
            }
            else
            {
                LowerLimit_kPa = lowerLimit_kPa;
                UpperLimit_kPa = upperLimit_kPa;
                AlarmLower_kPa = alarmLower_kPa;
                AlarmUpper_kPa = alarmUpper_kPa;
            }
        }

        public SetpointLimitsOption()
        {
        }

        public double GetLowerLimitValue(PressureType pType)
        {
            return Controller.SetpointLimits.ConvertValue_G_To_PType(LowerLimit_kPa, pType);
        }

        public double GetUpperLimitValue(PressureType pType)
        {
            return Controller.SetpointLimits.ConvertValue_G_To_PType(UpperLimit_kPa, pType);
        }

        public void SetLowerLimitValue(double lowerLimit_kPa, PressureType pType)
        {
            LowerLimit_kPa = Controller.SetpointLimits.ConvertValue_PType_To_G(lowerLimit_kPa, pType);
        }

        public void SetUpperLimitValue(double upperLimit_kPa, PressureType pType)
        {
            UpperLimit_kPa = Controller.SetpointLimits.ConvertValue_PType_To_G(upperLimit_kPa, pType);
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Only doubles are held, so the memberwise copy does not share state with the original.
        /// </summary>
        public SetpointLimitsOption Clone()
        {
            return (SetpointLimitsOption)this.MemberwiseClone();
        }
        #endregion
    }
}
