// Stand-in for the panel PC's buzzer (a device): the prompts sound nothing here; from outside the process,
// the file over-range-alarm in the working directory is there while the over-range alarm sounds.
using System.IO;

namespace Xmas12.Platform.Aaeon
{
    public static class SoundManager
    {
        public static bool OverRangeAlarmEnable { get; set; } = true;
        public static bool SwitchActionPromptEnable { get; set; } = true;

        public static void StabilityPrompt() { }
        public static void OnlinePrompt() { }
        public static void OfflinePrompt() { }
        public static void PlayDeviceOnline() { }
        public static void SwitchActionPrompt() { }

        public static void StartOverRangeAlarm() => ShowAlarm(OverRangeAlarmEnable);
        public static void StopOverRangeAlarm() => ShowAlarm(false);

        private static void ShowAlarm(bool on)
        {
            if (on) File.WriteAllText("over-range-alarm", string.Empty);
            else File.Delete("over-range-alarm");
        }
    }
}
