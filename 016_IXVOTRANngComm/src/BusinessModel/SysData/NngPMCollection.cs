/*
 * A list of NngPMInfo modules, starting empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngPMCollection
    {
        public List<NngPMInfo> PModules { get; set; } = new List<NngPMInfo>();
    }
}
