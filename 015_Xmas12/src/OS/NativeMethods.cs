using System.Runtime.InteropServices;

namespace Xmas12.OS.Native
{
    /// <summary>
    /// Window and session calls of the panel PC's desktop. They act on Windows only; elsewhere
    /// there is no such desktop and they do nothing.
    /// </summary>
    public static class NativeMethods
    {
        private static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        [DllImport("user32.dll", EntryPoint = "ShowCursor")]
        private static extern int Win32ShowCursor(bool show);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static int ShowCursor(bool show) => IsWindows ? Win32ShowCursor(show) : 0;

        public static bool ForceForegroundWindow(IntPtr hWnd)
        {
            if (!IsWindows || hWnd == IntPtr.Zero)
                return false;
            const int SW_RESTORE = 9;
            ShowWindow(hWnd, SW_RESTORE);
            return SetForegroundWindow(hWnd);
        }
    }
}
