/*
 * Describes a pressure range whose bounds are stored in kPa and shown in a chosen unit. LRV and
 * URV are converted from the kPa bounds on every read. Digits carries the kPa resolution
 * (Decimals) into the display unit by the base-10 logarithm of one unit's size in kPa, and that
 * count then drives all the range text. All setters are private, so showing the range in another
 * unit builds a new instance.
 */
using System.Globalization;
using Xmas12.Core;

namespace Xmas12.Business.Pressure
{
    /// <summary>
    /// Per-range display limit: DigitsMax caps Digits and is the bound that IsQualifiedPressureUnit
    /// checks against.
    /// </summary>
    public class RangeOption
    {
        public int DigitsMax { get; set; } = 6;
    }

    /// <summary>
    /// A pressure range: bounds kept in kPa, shown in PUnit. Decimals is the resolution in kPa;
    /// Digits is that resolution carried over to PUnit.
    /// </summary>
    public partial class TPressureRange
    {
        public TPressureRange(double lrv_kPa, double urv_kPa, PressureType pType, int decimals, double accuracy = double.NaN)
            : this(lrv_kPa, urv_kPa, pType, decimals, accuracy, PressureUnit.kPa)
        {
        }

        /// <summary>A copy of range, in the same unit.</summary>
        public TPressureRange(TPressureRange range) : this(range.LRV_kPa, range.URV_kPa, range.PType, range.Decimals, range.Accuracy, range.PUnit)
        {
        }

        private TPressureRange(double lrv_kPa, double urv_kPa, PressureType pType, int decimals, double accuracy, PressureUnit unit)
        {
            LRV_kPa = lrv_kPa;
            URV_kPa = urv_kPa;
            PType = pType;
            Decimals = decimals;
            Accuracy = accuracy;
            // A null unit falls back to kPa, so ConvertTo(null) yields a kPa range rather than a
            // null PUnit.
            PUnit = unit ?? PressureUnit.kPa;
        }

        public double LRV_kPa { get; private set; }
        public double URV_kPa { get; private set; }
        public double Span_kPa => URV_kPa - LRV_kPa;
        public PressureType PType { get; private set; }
        public bool IsAbsolute => PType == PressureType.Absolute;
        public int Decimals { get; private set; }
        /// <summary>Accuracy in % of full scale.</summary>
        public double Accuracy { get; private set; }
        public PressureUnit PUnit { get; private set; }
        public Unit Unit => PUnit;
        /// <summary>
        /// Each instance gets a fresh option, and the private constructor does not copy it, so a
        /// DigitsMax changed here is lost in copies and in ConvertTo results.
        /// </summary>
        public RangeOption Option { get; } = new RangeOption();

        public double LRV => PressureUnit.ConvertFromKPa(LRV_kPa, PUnit);
        public double URV => PressureUnit.ConvertFromKPa(URV_kPa, PUnit);
        public double Span => URV - LRV;
        public double MaxAbsValue => Math.Max(Math.Abs(LRV), Math.Abs(URV));

        public int Digits
        {
            get
            {
                double kPaPerUnit = PressureUnit.ConverttoKPa(1d, PUnit);
                // Shifts the decimals by the unit's size: with Decimals 3 and a unit worth 1000
                // kPa, log10 is 3 and d is 6; with a unit worth 0.001 kPa, d is 0.
                int d = Decimals + (int)Math.Round(Math.Log10(kPaPerUnit));
                // Clamped to 0..DigitsMax, so a very small unit never asks for negative decimals
                // and a very large one never exceeds the cap.
                return Math.Max(0, Math.Min(Option.DigitsMax, d));
            }
        }

        /// <summary>Full-scale class, by the largest absolute bound in kPa.</summary>
        public PressueRangeLevel RangeLevel
        {
            get
            {
                // The class uses the larger magnitude of the two bounds, so a range of −50..200
                // kPa gives fs 200 and falls in Middle.
                double fs = Math.Max(Math.Abs(LRV_kPa), Math.Abs(URV_kPa));
                if (fs <= 2) return PressueRangeLevel.Extremely_Low;
                if (fs <= 10) return PressueRangeLevel.Ultra_Low;
                if (fs <= 100) return PressueRangeLevel.Low;
                if (fs <= 1000) return PressueRangeLevel.Middle;
                if (fs <= 10000) return PressueRangeLevel.High;
                if (fs <= 100000) return PressueRangeLevel.Ultra_High;
                return PressueRangeLevel.Extremely_High;
            }
        }

        /// <summary>
        /// Bounds are printed with the invariant culture and Digits decimals, for example
        /// 0.000~100.000 when Digits is 3.
        /// </summary>
        public string RangeTextWithoutUnit => $"{Format(LRV)}~{Format(URV)}";

        /// <summary>
        /// Absolute ranges get ".a" after the unit name; gauge ranges get nothing.
        /// </summary>
        public string RangeText => $"{RangeTextWithoutUnit} {PUnit.Name}{(IsAbsolute ? ".a" : string.Empty)}";

        /// <summary>The same range shown in unit.</summary>
        public TPressureRange ConvertTo(PressureUnit unit) => new TPressureRange(LRV_kPa, URV_kPa, PType, Decimals, Accuracy, unit);

        /// <summary>A unit is qualified when it can show the range's resolution within DigitsMax.</summary>
        public bool IsQualifiedPressureUnit(PressureUnit unit)
        {
            if (unit == null) return false;
            double kPaPerUnit = PressureUnit.ConverttoKPa(1d, unit);
            // Uses the unrounded logarithm, and a NaN or non-positive unit size disqualifies the
            // unit.
            return !double.IsNaN(kPaPerUnit) && kPaPerUnit > 0 && Decimals + Math.Log10(kPaPerUnit) <= Option.DigitsMax;
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public bool Contains_kPa(double value_kPa) => value_kPa >= LRV_kPa && value_kPa <= URV_kPa;

        private string Format(double v) => v.ToString("F" + Digits, CultureInfo.InvariantCulture);
    }
}
