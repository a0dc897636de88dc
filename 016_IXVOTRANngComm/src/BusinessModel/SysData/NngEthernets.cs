/*
 * A list of adapters, held in Enthernets, starting empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngEthernets
    {
        public List<NngEthernet> Enthernets { get; set; } = new List<NngEthernet>();
    }
}
