/*
 * A protocol name with the path of its dll.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngCommunicationProtocolInfo
    {
        public string Name { get; set; }
        public string dllPath { get; set; }
    }
}
