/*
 * A reference unit plus a list of units; both start as new objects rather than null.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngPressureUnitConvert
    {
        public NngPressureUnitCoefficient RefUnit { get; set; } = new NngPressureUnitCoefficient();
        public List<NngPressureUnitCoefficient> Units { get; set; } = new List<NngPressureUnitCoefficient>();
    }
}
