/*
 * Holds a port name, device ID, product text and integer address.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngGPIBInfo
    {
        public string PortName { get; set; }
        public string DeviceID { get; set; }
        public string Product { get; set; }
        public int Address { get; set; }
    }
}
