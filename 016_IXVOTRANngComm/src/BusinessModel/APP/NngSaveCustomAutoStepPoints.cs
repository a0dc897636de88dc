/*
 * Custom auto-step values with pressure type and unit id; the list starts empty.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngSaveCustomAutoStepPoints
    {
        public PressureType PType { get; set; }
        public int UnitId { get; set; }
        public List<double> AutoStepPoints { get; set; } = new List<double>();
    }
}
