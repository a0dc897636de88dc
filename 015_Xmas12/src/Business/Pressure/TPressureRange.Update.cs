using Xmas12.Core;

namespace Xmas12.Business.Pressure
{
    public partial class TPressureRange
    {
        public static readonly TPressureRange Empty = new TPressureRange();

        public TPressureRange() : this(0, 0, PressureType.Gauge, 0)
        {
        }

        /// <summary>A range given in unit, shown with digits decimals in that unit.</summary>
        public TPressureRange(string name, PressureType pType, PressureUnit unit, double lrv, double urv, int digits)
            : this(PressureUnit.ConverttoKPa(lrv, unit), PressureUnit.ConverttoKPa(urv, unit), pType, DecimalsOf(digits, unit), double.NaN, unit)
        {
        }

        /// <summary>Makes target the source range shown in pUnit with pType and digits decimals.</summary>
        public static void Update(TPressureRange target, TPressureRange source, PressureType pType, PressureUnit pUnit, int digits)
        {
            pUnit = pUnit ?? PressureUnit.kPa;
            target.LRV_kPa = source.LRV_kPa;
            target.URV_kPa = source.URV_kPa;
            target.Accuracy = source.Accuracy;
            target.PType = pType;
            target.PUnit = pUnit;
            target.Decimals = DecimalsOf(digits, pUnit);
        }

        private static int DecimalsOf(int digits, PressureUnit unit)
            => digits - (int)Math.Round(Math.Log10(PressureUnit.ConverttoKPa(1d, unit ?? PressureUnit.kPa)));
    }

    public partial class PressureFunctionalItem
    {
        public static readonly PressureFunctionalItem Empty = new PressureFunctionalItem(null, string.Empty, TPressureRange.Empty);

        /// <summary>Largest offset (in % of full scale) that zeroing may take away.</summary>
        public double ZeroLimitPercentFS { get; set; } = 5;

        /// <summary>True when the present reading is close enough to zero for zeroing.</summary>
        public bool IsZeroLimitedMatched
        {
            get
            {
                double v = VarMgr["SensorTrimmed"].Value_kPa;
                double fs = Math.Max(Math.Abs(InnerRange.LRV_kPa), Math.Abs(InnerRange.URV_kPa));
                return !double.IsNaN(v) && Math.Abs(v) <= fs * ZeroLimitPercentFS / 100;
            }
        }
    }
}
