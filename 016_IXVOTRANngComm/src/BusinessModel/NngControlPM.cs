/*
 * Pairs a BoardPMType with its list of NngControlPMRange entries, which is created empty.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngControlPM
    {
        public BoardPMType BoardPMType { get; set; }
        public List<NngControlPMRange> Ranges { get; set; } = new List<NngControlPMRange>();
    }
}
