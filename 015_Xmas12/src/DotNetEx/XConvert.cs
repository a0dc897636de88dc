using System.Globalization;

namespace Xmas12.DotNetEx
{
    public static class XConvert
    {
        /// <summary>
        /// Formats a value rounded to decimals places; fixedDecimals keeps trailing zeros ("1.50"),
        /// otherwise they are dropped ("1.5").
        /// </summary>
        public static string ToString(double value, int decimals, bool fixedDecimals)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(CultureInfo.InvariantCulture);
            decimals = Math.Max(0, Math.Min(15, decimals));
            double r = Math.Round(value, decimals);
            if (r == 0) r = 0; // no "-0"
            return fixedDecimals ? r.ToString("F" + decimals, CultureInfo.InvariantCulture) : r.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats with the item's digits, falling back to the default digits when negative, at most maxDigits.
        /// </summary>
        public static string ToString(double value, int digits, int defaultDigits, int maxDigits)
        {
            int d = digits >= 0 ? digits : defaultDigits;
            if (maxDigits >= 0) d = Math.Min(d, maxDigits);
            return ToString(value, d, true);
        }

        /// <summary>With digits places, or decimals places when digits is negative.</summary>
        public static string ToString(double value, int digits, int decimals) => ToString(value, digits, decimals, -1);

        /// <summary>"lrv~urv", both with decimals places.</summary>
        public static string ToRangeString(float lrv, float urv, int decimals)
        {
            return ToString(lrv, decimals, true) + "~" + ToString(urv, decimals, true);
        }

        /// <summary>A number or invariant number text as float.</summary>
        public static float ToFloat(object value) => Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    public static class DoubleExtensions
    {
        public static string ToString(this double value, int decimals, bool fixedDecimals) => XConvert.ToString(value, decimals, fixedDecimals);

        public static string ToString(this float value, int decimals, bool fixedDecimals) => XConvert.ToString(value, decimals, fixedDecimals);
    }

    public static class XMath
    {
        /// <summary>Tolerance of the comparisons, well below any displayed resolution.</summary>
        public const double Epsilon = 1e-9;

        public static bool IsEqual(this double a, double b) => Math.Abs(a - b) <= Epsilon * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));

        public static bool IsEqual(this float a, double b) => IsEqual((double)a, b);

        public static bool IsGreater(this double a, double b) => a > b && !IsEqual(a, b);

        public static bool IsLess(this double a, double b) => a < b && !IsEqual(a, b);

        public static bool IsGreaterEqual(this double a, double b) => a > b || IsEqual(a, b);

        public static bool IsLessEqual(this double a, double b) => a < b || IsEqual(a, b);

        public static double Floor(double value, int decimals)
        {
            double f = Math.Pow(10, decimals);
            return Math.Floor(Math.Round(value * f, 6)) / f;
        }

        public static double Ceiling(double value, int decimals)
        {
            double f = Math.Pow(10, decimals);
            return Math.Ceiling(Math.Round(value * f, 6)) / f;
        }
    }

    /// <summary>
    /// BitConverter with a chosen byte order: isLittleEndian false gives big-endian (network)
    /// order, as the board's telegrams carry their numbers, and is the default.
    /// </summary>
    public static class XBitConverter
    {
        private static byte[] Order(byte[] bytes, bool isLittleEndian)
        {
            if (BitConverter.IsLittleEndian != isLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        private static byte[] Slice(byte[] value, int startIndex, int length, bool isLittleEndian)
        {
            var b = new byte[length];
            Array.Copy(value, startIndex, b, 0, length);
            return Order(b, isLittleEndian);
        }

        public static byte[] GetBytes(float value, bool isLittleEndian = false) => Order(BitConverter.GetBytes(value), isLittleEndian);

        public static byte[] GetBytes(ushort value, bool isLittleEndian = false) => Order(BitConverter.GetBytes(value), isLittleEndian);

        public static byte[] GetBytes(int value, bool isLittleEndian = false) => Order(BitConverter.GetBytes(value), isLittleEndian);

        public static float ToSingle(byte[] value, int startIndex, bool isLittleEndian = false) => BitConverter.ToSingle(Slice(value, startIndex, 4, isLittleEndian), 0);

        public static ushort ToUInt16(byte[] value, int startIndex, bool isLittleEndian = false) => BitConverter.ToUInt16(Slice(value, startIndex, 2, isLittleEndian), 0);

        public static int ToInt32(byte[] value, int startIndex, bool isLittleEndian = false) => BitConverter.ToInt32(Slice(value, startIndex, 4, isLittleEndian), 0);
    }
}
