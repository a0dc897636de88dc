/*
 * Wraps the custom pressure units in a list that starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCustomPressureUnitList
    {
        public List<NngCustomPressureUnit> List { get; set; } = new List<NngCustomPressureUnit>();
    }
}
