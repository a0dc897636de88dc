/*
 * Pairs a target number with the unit id and PressureType in which it is given.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSetTarget
    {
        public double TargetValue { get; set; }
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
    }
}
