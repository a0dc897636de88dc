/*
 * Describes one extend interface through its output mode and the modes offered, a manual switch
 * state and a status-mode switch state, each with an enable flag, and a list of system statuses,
 * each marked as selected or not. Both lists start empty, so entries can be added without creating
 * them first.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngExtendInterfaceDOOption
    {
        public ExtendInterfaceType Type { get; set; }
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus StatusModeActiveState { get; set; }
        public bool StatusModeActiveStateEnable { get; set; }
        public bool StatusModeExistVaccumAndSupply { get; set; }
        public List<NngStatusModeSystemStatus> StatusModeSystemStatusList { get; set; } = new List<NngStatusModeSystemStatus>();
    }
}
