// Stand-in for the PInvoke.User32 and PInvoke.Kernel32 packages, which are not served here: the
// members the front end calls, with the packages' names, declared over user32.dll and kernel32.dll.
using System.Runtime.InteropServices;

namespace PInvoke
{
    /// <summary>
    /// This stub defines only ERROR_SUCCESS, unlike the package's Win32ErrorCode, which lists the
    /// Win32 error codes.
    /// </summary>
    public enum Win32ErrorCode
    {
        ERROR_SUCCESS = 0,
    }

    public class Win32Exception : System.ComponentModel.Win32Exception
    {
        public Win32Exception(int error) : base(error)
        {
        }
    }

    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();
    }

    public static class User32
    {
        /// <summary>
        /// This stub defines only WH_CALLWNDPROCRET, unlike the package's enum, which lists every
        /// hook type.
        /// </summary>
        public enum WindowsHookType
        {
            WH_CALLWNDPROCRET = 12,
        }

        /// <summary>
        /// This stub defines only WM_GETTEXT, where the package's WindowMessage lists the window
        /// messages.
        /// </summary>
        public enum WindowMessage : int
        {
            WM_GETTEXT = 0x000D,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public WindowMessage message;
            public IntPtr hwnd;
        }

        public delegate int WindowsHookDelegate(int nCode, IntPtr wParam, IntPtr lParam);

        public class SafeHookHandle : SafeHandle
        {
            public SafeHookHandle() : base(IntPtr.Zero, true)
            {
            }

            public override bool IsInvalid => handle == IntPtr.Zero;

            protected override bool ReleaseHandle() => UnhookWindowsHookEx(handle);
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern SafeHookHandle SetWindowsHookEx(WindowsHookType idHook, WindowsHookDelegate lpfn, IntPtr hmod, int dwThreadId);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
    }
}
