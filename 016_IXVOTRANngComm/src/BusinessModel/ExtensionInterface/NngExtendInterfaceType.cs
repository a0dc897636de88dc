/*
 * Reports an extend interface type together with an on flag and a remote-mode flag.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngExtendInterfaceType
    {
        public ExtendInterfaceType Type { get; set; }
        public bool IsOn { get; set; }
        public bool IsRemoteMode { get; set; }
    }
}
