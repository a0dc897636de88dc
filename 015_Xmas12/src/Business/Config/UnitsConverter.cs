namespace Xmas12.Business.Config
{
    /// <summary>
    /// Head height correction quantities between SI (cm, kg/m³, m/s²) and British imperial
    /// (in, lb/ft³, ft/s²) units.
    /// </summary>
    public static class UnitsConverter
    {
        private const double CM_PER_INCH = 2.54;
        private const double KG_M3_PER_LB_FT3 = 16.018463373960138;
        private const double M_PER_FOOT = 0.3048;

        public static double ToSIHeight(double inch) => inch * CM_PER_INCH;
        public static double ToBIHeight(double cm) => cm / CM_PER_INCH;
        public static double ToSIDensity(double lbPerFt3) => lbPerFt3 * KG_M3_PER_LB_FT3;
        public static double ToBIDensity(double kgPerM3) => kgPerM3 / KG_M3_PER_LB_FT3;
        public static double ToSIGravity(double ftPerS2) => ftPerS2 * M_PER_FOOT;
        public static double ToBIGravity(double mPerS2) => mPerS2 / M_PER_FOOT;
    }
}
