/*
 * WLAN interface GUID, on and connected flags, network name, signal strength and a nested
 * NngEthernet that stays null until set.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngWifi
    {
        public string WlanInterfaceGuid { get; set; }
        public bool WlanIsTurnOn { get; set; }
        public bool WiFiIsConnected { get; set; }
        public string WifiName { get; set; }
        public uint SignalStrength { get; set; }
        public NngEthernet Ethernet { get; set; }
    }
}
