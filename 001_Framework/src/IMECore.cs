/*
 * Platform invoke declarations for a native pinyin engine. The library is loaded when one of these
 * functions is first called, so a missing DLL shows up then as DllNotFoundException. Most
 * functions take the context handle that ImeCreateContext returns.
 */
using System.Runtime.InteropServices;

namespace Localization
{
    /// <summary>
    /// The pinyin input engine of the alphabet keyboard: ImeCore.dll in resources\ime, shipped with
    /// the device and not part of this build.
    /// </summary>
    public static class IMECore
    {
        private const string Dll = "ImeCore.dll";

        [DllImport(Dll, CharSet = CharSet.Unicode)]
        public static extern void ImeSetWordLibraryRootDirectory(char[] path);

        [DllImport(Dll)]
        public static extern void ImeLoadResources();

        [DllImport(Dll)]
        public static extern nint ImeCreateContext();

        [DllImport(Dll)]
        public static extern void ImeResetContext(nint context);

        /// <summary>
        /// CharSet.Unicode passes key as a UTF-16 character.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Unicode)]
        public static extern void ImeProcessKeyEx(nint context, uint virtualKey, int flags, char key);

        [DllImport(Dll)]
        public static extern int ImeGetCandidateCount(nint context);

        /// <summary>
        /// [Out] copies back what the native side wrote into buffer; length gives it the buffer
        /// size.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Unicode)]
        public static extern void ImeGetCandidateString(nint context, int index, [Out] char[] buffer, int length);

        [DllImport(Dll)]
        public static extern int ImeGetInputStringLength(nint context);

        /// <summary>
        /// Converts the native 4-byte BOOL into a bool.
        /// </summary>
        [DllImport(Dll)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ImeSelectCandidate(nint context, int index, int pageSize);

        /// <summary>
        /// Returns a native pointer, not a managed string.
        /// </summary>
        [DllImport(Dll)]
        public static extern nint ImeGetResultString(nint context);

        [DllImport(Dll)]
        public static extern nint ImeGetComposeString(nint context);
    }
}
