/*
 * Input for computing auto-step points: the range choice, step mode and step value, lower and
 * upper bounds, and pressure unit id.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngCalculateAutoStepPointsParameter
    {
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int SelectedRangeLogicalId { get; set; }
        public StepMode StepMode { get; set; }
        public double StepValue { get; set; }
        public double RangeLower { get; set; }
        public double RangeUpper { get; set; }
        public int PUnitId { get; set; }
    }
}
