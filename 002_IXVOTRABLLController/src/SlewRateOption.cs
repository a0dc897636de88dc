/*
 * Holds a slew rate choice: either the maximum rate or a custom kPa/s value, with the maximum
 * itself configurable. It provides the rate for internal calculation and the value sent in control
 * commands, and the == operator compares by value.
 */
using System;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller
{
    public class SlewRateOption : ICloneable
    {
        /// <summary>
        /// Default maximum; ControlOption uses it for both its control and vent rates.
        /// </summary>
        public const double MAXRATE_KPA_SEC = 10000;

        public bool MaxRateEnable { get; set; } = true;

        public double SlewRate_kPa_sec_ForInternalCalc => MaxRateEnable ? MaxSlewRate_kPa_sec : CustomSlewRate_kPa_sec;
        /// <summary>
        /// With MaxRateEnable set, the command carries 0 rather than MaxSlewRate_kPa_sec; otherwise
        /// it carries the custom rate narrowed to float.
        /// </summary>
        public float SlewRate_kPa_sec_ForControlCommand => MaxRateEnable ? 0 : (float)CustomSlewRate_kPa_sec;

        public double MaxSlewRate_kPa_sec { get; set; }

        public double CustomSlewRate_kPa_sec { get; set; }

        /// <summary>
        /// Leaves MaxSlewRate_kPa_sec at 0, so the internal rate is 0 while max rate is enabled
        /// until the maximum is set.
        /// </summary>
        public SlewRateOption()
        { }

        public SlewRateOption(double maxSlewRate_kPa_sec)
        {
            MaxSlewRate_kPa_sec = maxSlewRate_kPa_sec;
        }

        public void Set(bool maxRateEnable, double customRate_kPa_sec)
        {
            MaxRateEnable = maxRateEnable;
            CustomSlewRate_kPa_sec = customRate_kPa_sec;
        }

        public void Set(bool maxRateEnable, double customRate_kPa_sec, double maxSlewRate_kPa_sec)
        {
            MaxRateEnable = maxRateEnable;
            CustomSlewRate_kPa_sec = customRate_kPa_sec;
            MaxSlewRate_kPa_sec = maxSlewRate_kPa_sec;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        public SlewRateOption Clone()
        {
            return (SlewRateOption)this.MemberwiseClone();
        }
        #endregion

        /// <summary>
        /// The same reference, including two nulls, is equal, while a single null is not. Otherwise
        /// all three settings must match under XMath.IsEqual.
        /// </summary>
        public static bool operator ==(SlewRateOption lSlewRateOption, SlewRateOption rSlewRateOption)
        {
            if (ReferenceEquals(lSlewRateOption, rSlewRateOption))
                return true;
            if (ReferenceEquals(lSlewRateOption, null) || ReferenceEquals(rSlewRateOption, null))
                return false;
            if (lSlewRateOption.MaxRateEnable == rSlewRateOption.MaxRateEnable &&
                XMath.IsEqual(lSlewRateOption.CustomSlewRate_kPa_sec, rSlewRateOption.CustomSlewRate_kPa_sec) &&
                XMath.IsEqual(lSlewRateOption.MaxSlewRate_kPa_sec, rSlewRateOption.MaxSlewRate_kPa_sec))
                return true;
            else
                return false;
        }

        public static bool operator !=(SlewRateOption lSlewRateOption, SlewRateOption rSlewRateOption)
        {
            return !(lSlewRateOption == rSlewRateOption);
        }
    }
}
