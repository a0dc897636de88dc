/*
 * Joins date-time info and volume info; both start null.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSystemInfo
    {
        public NngDateTimeInfo DateTimeInfo { get; set; }
        public NngVolumeInfo VolumeInfo { get; set; }
    }
}
