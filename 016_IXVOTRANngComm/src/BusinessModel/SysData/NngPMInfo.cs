/*
 * One module: online flag, board type, SN, version, and its range list, which starts empty.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngPMInfo
    {
        public bool IsOnline { get; set; }
        public BoardPMType PMType { get; set; }
        public string SN { get; set; }
        public string Version { get; set; }
        public List<NngPMRangeInfo> Ranges { get; set; } = new List<NngPMRangeInfo>();
    }
}
