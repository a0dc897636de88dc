/*
 * One product module: board type, SN, version and a list of ranges that starts empty.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngProductPM
    {
        public BoardPMType PMType { get; set; }
        public string SN { get; set; }
        public string Version { get; set; }
        public List<NngProductPMRange> Ranges { get; set; } = new List<NngProductPMRange>();
    }
}
