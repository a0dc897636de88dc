/*
 * An adapter GUID string with an enable flag.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSetWLANTurnOnOff
    {
        public string AdapterGuid { get; set; }
        public bool Enable { get; set; }
    }
}
