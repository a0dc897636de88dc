// Stand-in for the panel PC board (a device): the backlight takes a brightness from 0 to 100 percent.
namespace Xmas12.Platform.Aaeon
{
    public static class Backlight
    {
        public static bool SetBrightness(int percent)
        {
            return percent >= 0 && percent <= 100;
        }
    }
}
