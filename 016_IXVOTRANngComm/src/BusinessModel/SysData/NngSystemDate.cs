/*
 * A date as separate integer year, month and day.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngSystemDate
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }
}
