/*
 * A float fan ratio with the IsControlerByHost flag.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngBoardFan
    {
        public bool IsControlerByHost { get; set; }
        public float Ratio { get; set; }
    }
}
