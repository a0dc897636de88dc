/*
 * Holds the options of an auto-step run as plain settable properties with no checks: range choice,
 * digits and decimals, pressure unit and type, travel and step modes, cycle count, timings, range
 * and control range bounds, point counts and step sizes.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngAutoStepOption
    {
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int SelectedRangeLogicalId { get; set; }
        public int Digits { get; set; }
        public int Decimals { get; set; }
        public int PUnitId { get; set; }
        public string PUnitName { get; set; }
        public PressureType PType { get; set; }
        public TravelMode TravelMode { get; set; }
        public int Cycles { get; set; }
        /// <summary>
        /// Both timings are whole seconds, as their names state.
        /// </summary>
        public int DwellTimeSeconds { get; set; }
        public int CyclesIntervalTimeSeconds { get; set; }
        public StepMode StepMode { get; set; }
        public double ControlRangeLower { get; set; }
        public double ControlRangeUpper { get; set; }
        public double RangeLower { get; set; }
        public double RangeUpper { get; set; }
        public int PointCount { get; set; }
        public int PointCountUpper { get; set; }
        public double PercentValue { get; set; }
        public double StepValue { get; set; }
    }
}
