// Stand-in for the panel PC's system fan (a device): keeps the running mode and duty ratio it is given.
namespace Xmas12.Platform.Aaeon
{
    public static class FanManager
    {
        public enum SystemFanRunningMode { Normal, Fixed }

        public static SystemFanRunningMode RunningMode { get; private set; } = SystemFanRunningMode.Normal;

        private static float _Fan1DutyRatio = 50;

        public static bool SetRunningMode(SystemFanRunningMode mode)
        {
            RunningMode = mode;
            return true;
        }

        public static bool GetFan1DutyRatio(out float dutyRatio)
        {
            dutyRatio = _Fan1DutyRatio;
            return true;
        }

        /// <summary>Duty ratio in percent, 0..100.</summary>
        public static bool SetFan1DutyRatio(float dutyRatio)
        {
            if (dutyRatio < 0 || dutyRatio > 100) return false;
            _Fan1DutyRatio = dutyRatio;
            return true;
        }
    }
}
