/*
 * One auto-step point value plus a flag that marks it enabled.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngAutoStepPoint
    {
        public double PointValue { get; set; }
        public bool IsEnable { get; set; }
    }
}
