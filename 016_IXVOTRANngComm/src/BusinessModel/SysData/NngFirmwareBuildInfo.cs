/*
 * Firmware build time and CRC check code, both as strings.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngFirmwareBuildInfo
    {
        public string FirmwareBuildTime { get; set; }
        public string FirmwareCrcCheckCode { get; set; }
    }
}
