/*
 * Defines a custom pressure unit by id, name and factor, stored next to a reference unit given by
 * RefId, RefName and RefFactor, with an IsUsed flag.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCustomPressureUnit
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int RefId { get; set; }
        public string RefName { get; set; }
        public double Factor { get; set; }
        public bool IsUsed { get; set; }
        public double RefFactor { get; set; }
    }
}
