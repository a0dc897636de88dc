/*
 * Two fan modes, Normal as 0 and Fixed as 1.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public enum NngFanRunningMode
    {
        Normal,
        Fixed
    }
}
