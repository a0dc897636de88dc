/*
 * Groups state and mode bytes with a float lower and upper pressure; no order between the two
 * pressures is checked.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSwitchTestPara
    {
        public byte State { get; set; }
        public byte Mode { get; set; }
        public float PressureLower { get; set; }
        public float PressureUpper { get; set; }
    }
}
