/*
 * Controller parameters: medium, front door check flag, volume type and size, system control
 * pressure range, and current and available logo names; the range and name list start non-null.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngControlParameters
    {
        public PressureMedium Medium { get; set; }
        public bool CheckFrontDoor { get; set; }
        public bool VolumeTypeIsFixed { get; set; }
        public int VolumeML { get; set; }
        public NngSystemControlPressureRange SystemControlPressureRange { get; set; } = new NngSystemControlPressureRange();
        public string CurrentLogoName { get; set; }
        public List<string> LogoNames { get; set; } = new List<string>();
    }
}
