/*
 * Requests a resolution, held as an int, for the range named by RangeId.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngSetResolution
    {
        public string RangeId { get; set; }
        public int Resolution { get; set; }
    }
}
