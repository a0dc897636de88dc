/*
 * Holds only the WifiPowerStae flag.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngWlan
    {
        public bool WifiPowerStae { get; set; }
    }
}
