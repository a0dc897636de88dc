using Xmas12.DotNetEx;

namespace Xmas12.Core
{
    public static class UnitComponent
    {
        /// <summary>A value shown with digits decimals (decimals when digits is negative), at most maxDigits.</summary>
        public static string ToString(this double value, int digits, int decimals, int maxDigits) => XConvert.ToString(value, digits, decimals, maxDigits);
    }
}
