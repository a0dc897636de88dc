/*
 * A list of WLAN points, starting empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngWlanPoints
    {
        public List<NngWlanPoint> WlanPoints { get; set; } = new List<NngWlanPoint>();
    }
}
