using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Xmas12.OS.Native
{
    /// <summary>
    /// Restarts the panel PC (after a time zone or system change). Windows only; elsewhere it does
    /// nothing.
    /// </summary>
    public static class ExitWindows
    {
        public static bool Reboot(bool force)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return false;
            Process.Start(new ProcessStartInfo("shutdown", force ? "/r /f /t 0" : "/r /t 0") { CreateNoWindow = true, UseShellExecute = false });
            return true;
        }
    }
}
