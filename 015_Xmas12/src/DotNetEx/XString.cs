/*
 * Splits text such as a measured value into its number, read with the invariant culture, and the
 * unit after it; it returns false when no number comes first.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xmas12.DotNetEx
{
    public static class XString
    {
        /// <summary>
        /// Example: " 1.5 bar " gives v "1.5" and u "bar", and "350" gives an empty unit; the lazy
        /// unit group leaves trailing spaces out.
        /// </summary>
        private static readonly Regex _ValueWithUnit = new Regex(@"^\s*(?<v>[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(?<u>.*?)\s*$");

        /// <summary>Splits text such as "350kPa" or "1.5 bar" into its number and unit text.</summary>
        public static bool ParseValueWithUnitText(string text, out double value, out string unit)
        {
            value = double.NaN;
            unit = string.Empty;
            var m = _ValueWithUnit.Match(text ?? string.Empty);
            if (!m.Success || !double.TryParse(m.Groups["v"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            unit = m.Groups["u"].Value;
            return true;
        }
    }
}
