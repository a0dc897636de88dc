/*
 * Pairs a byte address with a command string.
 */
namespace IXVOTRA.NngComm.BusinessModel.Remote
{
    public class NngRemoteForwardRequest
    {
        public byte Address { get; set; }
        public string Cmd { get; set; }
    }
}
