/*
 * Describes one extend interface through its output mode, the list of modes offered, and two
 * switch states (manual and CPS), each paired with an enable flag. The mode list starts empty
 * rather than null.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core.Switch;

namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngExtendInterfaceCPSOption
    {
        public ExtendInterfaceType Type { get; set; }
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus CPSActiveState { get; set; }
        public bool CPSActiveStateEnable { get; set; }
    }
}
