/*
 * Holds lower and upper stability bounds three ways: as percents, as values with a unit id and
 * text, and as integer seconds.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngCustomStabilityThreshold
    {
        public double StabilityValueInPercentLower { get; set; }
        public double StabilityValueInPercentUpper { get; set; }
        public double StabilityValueLower { get; set; }
        public double StabilityValueUpper { get; set; }
        public int StabilityValueUnitId { get; set; }
        public string StabilityValueUnitText { get; set; }
        public int StabilitySecondLower { get; set; }
        public int StabilitySeccondUpper { get; set; }
    }
}
