// Stand-in for the panel PC's buzzer (a device): keeps the last prompt played and whether the alarm sounds.
// From outside the process, the file over-range-alarm in the working directory is there while the alarm sounds.
using System.IO;

namespace Xmas12.Platform.Aaeon
{
    public static class SoundManager
    {
        public static bool OverRangeAlarmEnable { get; set; } = true;
        public static bool SwitchActionPromptEnable { get; set; } = true;
        public static bool IsOverRangeAlarming { get; private set; }
        public static string LastPrompt { get; private set; } = string.Empty;

        public static void StabilityPrompt() => LastPrompt = nameof(StabilityPrompt);
        public static void OnlinePrompt() => LastPrompt = nameof(OnlinePrompt);
        public static void OfflinePrompt() => LastPrompt = nameof(OfflinePrompt);
        public static void PlayDeviceOnline() => LastPrompt = nameof(PlayDeviceOnline);

        public static void SwitchActionPrompt()
        {
            if (SwitchActionPromptEnable) LastPrompt = nameof(SwitchActionPrompt);
        }

        public static void StartOverRangeAlarm() => ShowAlarm(OverRangeAlarmEnable);
        public static void StopOverRangeAlarm() => ShowAlarm(false);

        private static void ShowAlarm(bool on)
        {
            IsOverRangeAlarming = on;
            if (on) File.WriteAllText("over-range-alarm", string.Empty);
            else File.Delete("over-range-alarm");
        }
    }
}
