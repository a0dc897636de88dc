/*
 * Gives a control pressure range as two double bounds with a unit id and unit text, and separately
 * as a ready-made ControlPressureRange string.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSystemControlPressureRange
    {
        public double ControlPressureLower { get; set; }
        public double ControlPressureUpper { get; set; }
        public int ControlPressureUnitId { get; set; }
        public string ControlPressureUnitText { get; set; }
        public string ControlPressureRange { get; set; }
    }
}
