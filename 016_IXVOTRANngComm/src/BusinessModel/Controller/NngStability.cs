/*
 * Holds a stability criterion in two forms, a percentage and an absolute value, each with its own
 * lower and upper bounds, plus a time with bounds in seconds. IsStabilityValueInPercent is stored
 * beside both forms, and this class neither clears the unused form nor enforces any bound.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngStability
    {
        public bool IsStabilityValueInPercent { get; set; }
        public double StabilityValueInPercent { get; set; }
        public double StabilityValueInPercentLower { get; set; }
        public double StabilityValueInPercentUpper { get; set; }
        public double StabilityValue { get; set; }
        public double StabilityValueLower { get; set; }
        public double StabilityValueUpper { get; set; }
        public int StabilityUnitId { get; set; }
        public string StabilityUnitText { get; set; }
        /// <summary>
        /// StabilityTime and its bounds are ints, so fractional seconds cannot be held.
        /// </summary>
        public int StabilityTime { get; set; }
        public int StabilitySecondLower { get; set; }
        public int StabilitySecondUpper { get; set; }
    }
}
