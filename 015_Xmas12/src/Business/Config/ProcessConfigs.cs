using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;

namespace Xmas12.Business.Config
{
    public enum UnitsType
    {
        si = 0,
        METRIC = 0,
        Metric = 0,
        uscustomary = 1,
        English = 1,
    }

    /// <summary>Values of a slew rate config's SlewRateType byte: Fast_Type runs at the maximum rate, any other at the set rate.</summary>
    public static class SlewRateType
    {
        public const byte Fast_Type = 0;
    }

    public class FilterConfig
    {
        public bool Enable { get; set; }
        public FilterType FilterType { get; set; } = FilterType.First;
        public double FirstOrderFilterFactor { get; set; } = 0.5;
        public int FilterTimeSeconds { get; set; } = 1;
        /// <summary>A step larger than MaxDelta restarts the filter at the new value.</summary>
        public double MaxDelta { get; set; } = double.PositiveInfinity;
        public Unit MaxDeltaUnit { get; set; } = PressureUnit.kPa;
    }

    public class TareConfig
    {
        public bool Enable { get; set; }
        /// <summary>Tare in kPa; Unit names it for the callers.</summary>
        public double TareValue { get; set; }
        public Unit Unit { get; set; } = PressureUnit.kPa;
    }

    public class HeightCorrectionConfig
    {
        public bool Enable { get; set; }
        public UnitsType UnitsType { get; set; }
        /// <summary>Height in cm (METRIC) or in, as the head height screen enters it.</summary>
        public double Height { get; set; }
        /// <summary>Medium density in kg/m³ (METRIC) or lb/ft³.</summary>
        public double Density { get; set; } = 1000;
        /// <summary>Gravity in m/s² (METRIC) or ft/s².</summary>
        public double Gravity { get; set; } = 9.80665;
        public Unit TemperatureUnit { get; set; }
        public double TemperatureValue { get; set; } = 20;

        public double GetHeight_SI() => UnitsType == UnitsType.METRIC ? Height / 100 : Height * 0.0254;
        public double GetDensity_SI() => UnitsType == UnitsType.METRIC ? Density : Density * 16.018463;
        public double GetGravity_SI() => UnitsType == UnitsType.METRIC ? Gravity : Gravity * 0.3048;
    }

    public class StabilityConfig
    {
        public StabilityConfig()
        {
        }

        public StabilityConfig(StabilityType type, double stabilityValue, Unit stabilityUnit, int stabilityTimeSeconds)
        {
            StabilityType = type;
            StabilityValue = stabilityValue;
            StabilityUnit = stabilityUnit;
            StabilityTimeSeconds = stabilityTimeSeconds;
        }

        public bool Enable { get; set; }
        public StabilityType StabilityType { get; set; } = StabilityType.Range;
        public bool IsStabilityValueInPercent { get; set; }
        public double StabilityValueInPercent { get; set; }
        public double StabilityValue { get; set; }
        public Unit StabilityUnit { get; set; } = PressureUnit.kPa;
        public int StabilityTimeSeconds { get; set; } = 10;
    }
}
