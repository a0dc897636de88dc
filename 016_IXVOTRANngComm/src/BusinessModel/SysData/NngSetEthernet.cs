/*
 * Names an adapter, whether DHCP is chosen, and the IP address, subnet mask and gateway strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSetEthernet
    {
        public string AdapterName { get; set; }
        public bool IsSelectedDHCP { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
    }
}
