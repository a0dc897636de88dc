/*
 * One pressure unit with its id, name and a coefficient.
 */
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngPressureUnitCoefficient
    {
        public int UnitId { get; set; }
        public string UnitName { get; set; }
        public double Coefficient { get; set; }
    }
}
