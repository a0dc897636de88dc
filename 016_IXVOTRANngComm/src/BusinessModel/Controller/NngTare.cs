/*
 * Holds a tare enable flag with the tare value as a number and as text, and its unit as an id and
 * as text.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngTare
    {
        public bool Enabled { get; set; }
        public double TareValue { get; set; }
        public string TareValueText { get; set; }
        public int TareUnitId { get; set; }
        public string TareUnitText { get; set; }
    }
}
