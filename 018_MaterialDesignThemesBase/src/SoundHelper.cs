using System.IO;
using System.Media;

namespace MaterialDesignThemesBase
{
    /// <summary>
    /// Plays the key and prompt tones from resources/sounds beside the program, when they are enabled.
    /// Key tones closer together than KeyToneInterval play once.
    /// </summary>
    public static class SoundHelper
    {
        private static readonly TimeSpan KeyToneInterval = TimeSpan.FromMilliseconds(100);
        private static DateTime _lastClickTime = DateTime.MinValue;

        public static bool IsEnableKeyTone { get; set; } = true;
        public static bool IsEnablePromptTone { get; set; } = true;

        public static void PlayKeyTone()
        {
            if (!IsEnableKeyTone)
                return;
            DateTime now = DateTime.Now;
            if (now - _lastClickTime < KeyToneInterval)
                return;
            _lastClickTime = now;
            Play("KeyTone.wav");
        }

        public static void PlayShowDialog()
        {
            if (IsEnablePromptTone)
                Play("ShowDialog.wav");
        }

        public static void PlayScreenShot()
        {
            Play("ScreenShot.wav");
        }

        /// <summary>
        /// Forgets the last key time, e.g. after the system clock was set.
        /// </summary>
        public static void ResetLastClickTime()
        {
            _lastClickTime = DateTime.MinValue;
        }

        private static void Play(string fileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "resources", "sounds", fileName);
            if (!File.Exists(path))
                return;
            try
            {
                using var player = new SoundPlayer(path);
                player.Play();
            }
            catch (Exception)
            {
                // A tone that cannot play is skipped.
            }
        }
    }
}
