/*
 * The selected protocol name and the protocol list, which starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngCommunicationProtocolList
    {
        public string Selected { get; set; }
        public List<string> ProtocolList { get; set; } = new List<string>();
    }
}
