/*
 * Represents one unit entry: an id and a name with enable, configured and customized flags.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngUnit
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enable { get; set; }
        public bool IsConfig { get; set; }
        public bool IsCustomized { get; set; }
    }
}
