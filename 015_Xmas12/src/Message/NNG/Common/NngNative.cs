/*
 * Declares, as P/Invoke calls, the native NNG functions that the socket classes use, plus two of
 * the library's constants. Each socket travels as its uint id: it is filled through an out
 * parameter on open and passed by value afterwards. Most calls return an int result code where 0
 * means success.
 */
using System;
using System.Runtime.InteropServices;

namespace Xmas12.Message.NNG.Common
{
    /// <summary>
    /// The NNG 1.5 C API (Debian libnng1). nng_socket is a struct holding one uint32 id.
    /// </summary>
    internal static class NngNative
    {
        /// <summary>
        /// This is a Linux shared-library name, which the runtime loads when the first of these
        /// functions is called.
        /// </summary>
        private const string Lib = "libnng.so.1";

        /// <summary>
        /// Makes nng_recv allocate the message buffer itself and return its pointer and size; the
        /// caller must then release it with nng_free.
        /// </summary>
        internal const int NNG_FLAG_ALLOC = 1;
        /// <summary>
        /// NNG's result code for a closed socket; the receive loop ends on it.
        /// </summary>
        internal const int NNG_ECLOSED = 7;

        [DllImport(Lib)] internal static extern int nng_rep0_open(out uint socket);
        [DllImport(Lib)] internal static extern int nng_req0_open(out uint socket);
        [DllImport(Lib)] internal static extern int nng_pub0_open(out uint socket);
        [DllImport(Lib)] internal static extern int nng_sub0_open(out uint socket);
        [DllImport(Lib)] internal static extern void nng_closeall();
        [DllImport(Lib)] internal static extern int nng_listen(uint socket, string url, IntPtr listener, int flags);
        [DllImport(Lib)] internal static extern int nng_dial(uint socket, string url, IntPtr dialer, int flags);
        [DllImport(Lib)] internal static extern int nng_send(uint socket, byte[] data, UIntPtr size, int flags);
        [DllImport(Lib)] internal static extern int nng_recv(uint socket, ref IntPtr data, ref UIntPtr size, int flags);
        [DllImport(Lib)] internal static extern void nng_free(IntPtr data, UIntPtr size);
        [DllImport(Lib)] internal static extern int nng_socket_set_ms(uint socket, string option, int ms);
        [DllImport(Lib)] internal static extern int nng_socket_set(uint socket, string option, byte[] value, UIntPtr size);
        [DllImport(Lib)] internal static extern IntPtr nng_strerror(int code);

        internal static string StrError(int code)
        {
            // The returned text is read into a managed string and is not freed here.
            return Marshal.PtrToStringAnsi(nng_strerror(code));
        }
    }
}
