/*
 * Holds an enabled flag, current and old authorized dates, a bool list, minimum days left and a
 * prompt flag; all three lists start null.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngAuthorizationInfo
    {
        public bool Enabled { get; set; }
        public List<DateTime> AuthorizedDates { get; set; }
        public List<DateTime> Old_AuthorizedDates { get; set; }
        public List<bool> AuthorizedList { get; set; }
        public int minLeftDays { get; set; }
        public bool isNeedPrompt { get; set; }
    }
}
