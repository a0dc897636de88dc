/*
 * Describes one selectable range: RangeId, range text with and without its unit, unit text, two
 * separate int indexes with a name, and an IsSelected flag.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngControlPMRange
    {
        public string RangeId { get; set; }
        public string RangeText { get; set; }
        public string RangeTextWithoutUnit { get; set; }
        public string UnitText { get; set; }
        public int RangeIndex { get; set; }
        public string RangeIndexName { get; set; }
        public int ControlRangeIndex { get; set; }
        public bool IsSelected { get; set; }
    }
}
