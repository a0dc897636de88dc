// Stand-in for the host clock and time zone: a set time is kept as an offset to this machine's clock.
using System;

namespace Xmas12.OS
{
    public struct SystemTime
    {
        public ushort year, month, dayOfWeek, day, hour, minute, second, milliseconds;
    }

    public static class TimeUtil
    {
        private static TimeSpan _Offset = TimeSpan.Zero;

        public static DateTime GetLocalTime() => DateTime.Now + _Offset;

        public static SystemTime DateTime2SystemTime(DateTime t) => new SystemTime
        {
            year = (ushort)t.Year, month = (ushort)t.Month, dayOfWeek = (ushort)t.DayOfWeek, day = (ushort)t.Day,
            hour = (ushort)t.Hour, minute = (ushort)t.Minute, second = (ushort)t.Second, milliseconds = (ushort)t.Millisecond
        };

        public static DateTime SystemTime2DateTime(SystemTime t) =>
            new DateTime(t.year, t.month, t.day, t.hour, t.minute, t.second, t.milliseconds);

        public static bool SetLocalTime(SystemTime t)
        {
            try
            {
                _Offset = SystemTime2DateTime(t) - DateTime.Now;
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }
    }

    public static class SystemManagement
    {
        public static string BaseBoardVersion { get; set; } = "1.0";

        public static string GetBaseBoardVersion() => BaseBoardVersion;
    }
}

namespace Xmas12.OS.Linux
{
    public static class DateTimeUtil
    {
        public static string TimeZoneId { get; private set; } = TimeZoneInfo.Local.Id;

        /// <summary>Accepts a zone this machine knows; keeps its id.</summary>
        public static bool SetSystemTimeZone(string timeZoneId)
        {
            try
            {
                TimeZoneId = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).Id;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Xmas12.OS.Audio
{
    public static class VolumeHelper
    {
        public static int Volume { get; private set; } = 80;
        public static bool Mute { get; set; }

        public static bool SetSystemVolume(int percent)
        {
            if (percent < 0 || percent > 100) return false;
            Volume = percent;
            return true;
        }
    }
}
