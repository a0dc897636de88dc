/*
 * Holds the range selection mode, selected control range index and modules; Modules starts empty,
 * not null.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngControlRangeInfo
    {
        public RangeSelectionMode Mode { get; set; }
        public int SelectedControlRangeIndex { get; set; }
        public List<NngControlPM> Modules { get; set; } = new List<NngControlPM>();
    }
}
