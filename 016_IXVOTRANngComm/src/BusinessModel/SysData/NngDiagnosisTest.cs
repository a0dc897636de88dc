/*
 * An open flag and a byte list, which starts empty.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngDiagnosisTest
    {
        public bool IsOpen { get; set; }
        public List<byte> TestValues { get; set; } = new List<byte>();
    }
}
