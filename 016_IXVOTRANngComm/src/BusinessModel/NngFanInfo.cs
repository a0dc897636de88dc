/*
 * Pairs a fan running mode with a float fan ratio.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngFanInfo
    {
        public NngFanRunningMode FanRunningMode { get; set; }
        public float FanRatio { get; set; }
    }
}
