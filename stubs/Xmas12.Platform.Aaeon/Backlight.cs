// Stand-in for the panel PC board (a device): the backlight keeps the brightness it is given.
namespace Xmas12.Platform.Aaeon
{
    public static class Backlight
    {
        /// <summary>Brightness in percent, 0..100.</summary>
        public static int Brightness { get; private set; } = 100;

        public static bool SetBrightness(int percent)
        {
            if (percent < 0 || percent > 100) return false;
            Brightness = percent;
            return true;
        }
    }
}
