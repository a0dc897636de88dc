// Stand-in for the Windows registry that the back end's network handlers flush after writing adapter
// settings: the adapters (Network.cs) keep what is set, so there is nothing to flush. It lies in the
// back end's namespace so that its Microsoft.Win32.Registry binds here, not to the Windows-only one.
namespace IXVOTRA.BLL.NngService.Microsoft.Win32
{
    public sealed class Registry
    {
        public static Registry LocalMachine { get; } = new Registry();

        public void Flush() { }
    }
}
