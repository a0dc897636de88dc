/*
 * Controller SN with hardware and firmware version strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductControllerInfo
    {
        public string SN { get; set; }
        public string HardWareVersion { get; set; }
        public string FirmwareVersion { get; set; }
    }
}
