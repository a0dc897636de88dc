/*
 * Output of an auto-step point calculation: a success flag, range and control range bounds, and a
 * point list that starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngCalculateAutoStepPointsResult
    {
        public bool IsSuccess { get; set; }
        public double RangeLower { get; set; }
        public double RangeUpper { get; set; }
        public double ControlRangeLower { get; set; }
        public double ControlRangeUpper { get; set; }
        public NngAutoStepPointCollections StepPoints { get; set; } = new NngAutoStepPointCollections();
    }
}
