/*
 * Pressure switch test data: state and mode bytes plus lower and upper pressures.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngPressureSwitchTestInfo
    {
        public byte state { get; set; }
        public byte mode { get; set; }
        public double pressureLower { get; set; }
        public double PressureUpper { get; set; }
    }
}
