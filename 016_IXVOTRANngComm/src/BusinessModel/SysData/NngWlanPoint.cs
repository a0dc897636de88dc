/*
 * One visible network: name, signal strength, and flags for connecting, having a profile and
 * needing a password.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngWlanPoint
    {
        public string WIFIName { get; set; }
        public uint SignalStrength { get; set; }
        public bool IsConnecting { get; set; }
        public bool HasProfile { get; set; }
        public bool IsPasswordRequired { get; set; }
    }
}
