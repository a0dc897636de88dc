/*
 * One network adapter: its name and physical address, enable flags, and two address sets, the
 * Dhcp-prefixed ones and the plain ones, each with IP address, subnet mask and gateway strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngEthernet
    {
        public string AdapterName { get; set; }
        public string PhysicalAddress { get; set; }
        public bool IPEnabled { get; set; }
        public bool DhcpEnabled { get; set; }
        public string DhcpIpAddress { get; set; }
        public string DhcpSubnetMask { get; set; }
        public string DhcpGateway { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public bool AdapterEnabled { get; set; }
    }
}
