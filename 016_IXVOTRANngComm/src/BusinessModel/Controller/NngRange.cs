/*
 * Describes a range as two double bounds, with the unit given both as a numeric id and as display
 * text.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngRange
    {
        public double LRV { get; set; }
        public double URV { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
    }
}
