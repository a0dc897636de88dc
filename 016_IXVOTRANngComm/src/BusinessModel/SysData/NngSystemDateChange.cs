/*
 * Pairs an old and a new system date.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSystemDateChange
    {
        public NngSystemDate OldSystemDate { get; set; }
        public NngSystemDate NewSystemDate { get; set; }
    }
}
