/*
 * Holds only the PNP device ID string.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngUDisksDelete
    {
        public string PNPDeviceID { get; set; }
    }
}
