/*
 * Pairs the auto-step options with their point list; both start as new objects, not null.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngAutoStepSettting
    {
        public NngAutoStepOption AutoStepOption { get; set; } = new NngAutoStepOption();
        public NngAutoStepPointCollections AutoStepPoints { get; set; } = new NngAutoStepPointCollections();
    }
}
