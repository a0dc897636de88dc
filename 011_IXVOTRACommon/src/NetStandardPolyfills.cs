#if NETSTANDARD2_0
// .NET 6 APIs that CommonMethod calls, supplied for netstandard2.0 (Remote loads this
// library under Mono), so that the given files stay as they are.
namespace IXVOTRA.Common
{
    internal sealed class FileStreamOptions
    {
        public FileMode Mode { get; set; } = FileMode.Open;
        public FileAccess Access { get; set; } = FileAccess.Read;
        public FileShare Share { get; set; } = FileShare.Read;
        public FileOptions Options { get; set; } = FileOptions.None;
        public int BufferSize { get; set; } = 4096;
    }

    internal static class NetStandardPolyfills
    {
        extension(Convert)
        {
            public static string ToHexString(byte[] inArray) =>
                BitConverter.ToString(inArray).Replace("-", string.Empty);
        }

        extension(File)
        {
            public static FileStream Open(string path, FileStreamOptions options) =>
                new FileStream(path, options.Mode, options.Access, options.Share, options.BufferSize, options.Options);
        }
    }
}
#endif
