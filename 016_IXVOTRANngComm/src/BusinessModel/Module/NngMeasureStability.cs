/*
 * Holds stability settings for one RangeId with an enable flag. Like NngStability it stores both a
 * percent value and an absolute value, but it carries no lower or upper bounds.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngMeasureStability
    {
        public string RangeId { get; set; }
        public bool Enabled { get; set; }
        public bool IsStabilityValueInPercent { get; set; }
        public double StabilityValueInPercent { get; set; }
        public double StabilityValue { get; set; }
        public int StabilityUnitId { get; set; }
        public int StabilityTime { get; set; }
    }
}
