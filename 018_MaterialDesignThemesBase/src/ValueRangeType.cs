using System.Globalization;

namespace MaterialDesignThemesBase
{
    /// <summary>
    /// The values a numeric keyboard accepts: a range with its unit, each bound in or out of it.
    /// Built from a unit alone it has no bounds.
    /// </summary>
    public class ValueRangeType
    {
        public ValueRangeType()
        {
        }

        public ValueRangeType(double minValue, double maxValue, string unit, bool isContainMin = true, bool isContainMax = true)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Unit = unit;
            IsContainMin = isContainMin;
            IsContainMax = isContainMax;
            HasRange = true;
        }

        public ValueRangeType(string unit, bool isContainMin, bool isContainMax)
        {
            Unit = unit;
            IsContainMin = isContainMin;
            IsContainMax = isContainMax;
        }

        public double MinValue { get; }
        public double MaxValue { get; }
        public string Unit { get; } = string.Empty;
        public bool IsContainMin { get; }
        public bool IsContainMax { get; }
        public bool HasRange { get; }

        public bool IsInRange(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return false;
            if (!HasRange)
                return true;
            bool aboveMin = IsContainMin ? value >= MinValue : value > MinValue;
            bool belowMax = IsContainMax ? value <= MaxValue : value < MaxValue;
            return aboveMin && belowMax;
        }

        /// <summary>
        /// Parses the typed text and tells whether it is a number inside the range.
        /// </summary>
        public bool TryAccept(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && IsInRange(value);
        }

        /// <summary>
        /// The range as shown under the input, e.g. "[0, 100] %" or "(0, 100) %".
        /// </summary>
        public string RangeText => HasRange
            ? (IsContainMin ? "[" : "(") + MinValue + ", " + MaxValue + (IsContainMax ? "]" : ")") + Unit
            : Unit?.Trim() ?? string.Empty;
    }
}
