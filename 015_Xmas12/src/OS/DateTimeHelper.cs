using System;

namespace Xmas12.OS
{
    /// <summary>
    /// Shows stored UTC times in local time: for lists, CSV cells and file names.
    /// </summary>
    public static class DateTimeHelper
    {
        public static string Format_Local(DateTime utc) => utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");

        public static string Format_Local_WithoutSecond(long utcTicks) =>
            new DateTime(utcTicks, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm");

        public static string Format_Local_FileName(DateTime utc) => utc.ToLocalTime().ToString("yyyyMMdd_HHmmss");
    }
}
