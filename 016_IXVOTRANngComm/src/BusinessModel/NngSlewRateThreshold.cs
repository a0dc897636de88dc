/*
 * Lower and upper slew rate bounds with the pressure unit's id and text.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngSlewRateThreshold
    {
        public double SlewRateLower { get; set; }
        public double SlewRateUpper { get; set; }
        public int PressureUnitId { get; set; }
        public string PressureUnitText { get; set; }
    }
}
