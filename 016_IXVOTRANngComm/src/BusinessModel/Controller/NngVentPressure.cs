/*
 * Describes a vent pressure as a number and as text, with its PressureType, a unit id and unit
 * text, and a pair of lower and upper bounds.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngVentPressure
    {
        public PressureType PType { get; set; }
        public double VentPressureValue { get; set; }
        public string VentPressureValueText { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public double VentPressureLower { get; set; }
        public double VentPressureUpper { get; set; }
    }
}
