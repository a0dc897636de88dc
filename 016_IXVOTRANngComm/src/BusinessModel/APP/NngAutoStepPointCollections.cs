/*
 * Wraps a list of auto-step points that starts empty rather than null.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngAutoStepPointCollections
    {
        public List<NngAutoStepPoint> Points { get; set; } = new List<NngAutoStepPoint>();
    }
}
