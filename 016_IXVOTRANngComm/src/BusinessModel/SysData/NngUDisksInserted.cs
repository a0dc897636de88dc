/*
 * Disk root strings, a drive type string and the PNP device ID.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngUDisksInserted
    {
        public List<string> DiskRoot { get; set; }
        public string DriveType { get; set; }
        public string PNPDeviceID { get; set; }
    }
}
