// Stand-in for the host clock and time zone: a set time moves this process's clock (libfaketime), not this machine's.
using System;
using System.Globalization;
using System.IO;

namespace Xmas12.OS
{
    /// <summary>
    /// Sets this process's clock. MPC.BLL runs under libfaketime (start-backend.sh): the offset to
    /// this machine's clock, in seconds, is kept in the file FAKETIME_TIMESTAMP_FILE names.
    /// </summary>
    public static class HostClock
    {
        public static bool SetLocalTime(DateTime t)
        {
            var file = Environment.GetEnvironmentVariable("FAKETIME_TIMESTAMP_FILE");
            if (string.IsNullOrEmpty(file)) return false;
            double offset = double.Parse(File.ReadAllText(file), CultureInfo.InvariantCulture);
            offset += (t.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
            File.WriteAllText(file, offset.ToString("+0.###;-0.###", CultureInfo.InvariantCulture));
            return true;
        }
    }

    public static class SystemManagement
    {
        public static string BaseBoardVersion { get; } = "1.0";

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
        public static bool Mute { get; set; }

        public static bool SetSystemVolume(int percent)
        {
            return percent >= 0 && percent <= 100;
        }
    }
}
