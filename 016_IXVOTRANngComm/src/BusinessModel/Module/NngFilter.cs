/*
 * Holds filter settings for one RangeId: an enable flag, a filter type, a double first-order
 * factor and an int filter time.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngFilter
    {
        public string RangeId { get; set; }
        public bool Enabled { get; set; }
        public NngFilterType FilterType { get; set; }
        public double FirstOrderFilterFactor { get; set; }
        public int FilterTime { get; set; }
    }
}
