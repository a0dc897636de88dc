/*
 * Marks one system status as selected or not, as an entry in the status-mode list of
 * NngExtendInterfaceDOOption.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngStatusModeSystemStatus
    {
        public ExtendInterfaceSystemStatus Status { get; set; }
        public bool Selected { get; set; }
    }
}
