using System;

namespace Xmas12.OS
{
    /// <summary>The panel PC's clock in the fields of the host's SYSTEMTIME.</summary>
    public struct SystemTime
    {
        public ushort year, month, day, hour, minute, second, milliseconds;
    }

    /// <summary>
    /// Reads and sets the local clock; the host (HostClock) moves the clock itself.
    /// </summary>
    public static class TimeUtil
    {
        public static DateTime GetLocalTime() => DateTime.Now;

        public static SystemTime DateTime2SystemTime(DateTime t) => new SystemTime
        {
            year = (ushort)t.Year, month = (ushort)t.Month, day = (ushort)t.Day,
            hour = (ushort)t.Hour, minute = (ushort)t.Minute, second = (ushort)t.Second, milliseconds = (ushort)t.Millisecond
        };

        public static DateTime SystemTime2DateTime(SystemTime t) =>
            new DateTime(t.year, t.month, t.day, t.hour, t.minute, t.second, t.milliseconds);

        public static bool SetLocalTime(SystemTime t)
        {
            try
            {
                return HostClock.SetLocalTime(SystemTime2DateTime(t));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
