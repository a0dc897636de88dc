/*
 * Describes one extend interface through its output mode and the modes offered, followed by four
 * switch states (manual, remote control, vacuum pump and positive supply), each paired with an
 * enable flag. ExistVacuumPumpAndPositiveSupply is stored next to the last two pairs, and this
 * class does not clear them when it is false. The mode list starts empty.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngExtendInterfaceDRVOption
    {
        public ExtendInterfaceType Type { get; set; }
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus RemoteControlActiveState { get; set; }
        public bool RemoteControlStateActiveEnable { get; set; }
        public bool ExistVacuumPumpAndPositiveSupply { get; set; }
        public SwitchStatus VacuumPumpActiveState { get; set; }
        public bool VacuumPumpActiveStateEnable { get; set; }
        public SwitchStatus PositiveSupplyActiveState { get; set; }
        public bool PositiveSupplyActiveStateEnable { get; set; }
    }
}
