/*
 * A time as separate integer hour, minute and second.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSystemTime
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
    }
}
