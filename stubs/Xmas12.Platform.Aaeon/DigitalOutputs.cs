// Stand-in for the panel PC's digital outputs (a device): each output keeps the level it is set to.
namespace Xmas12.Platform.Aaeon
{
    public static class DigitalOutputs
    {
        public const int Count = 8;
        private static readonly bool[] _Levels = new bool[Count];

        public static bool Get(int index) => index >= 0 && index < Count && _Levels[index];

        public static bool Set(int index, bool isOn)
        {
            if (index < 0 || index >= Count) return false;
            _Levels[index] = isOn;
            return true;
        }
    }
}
