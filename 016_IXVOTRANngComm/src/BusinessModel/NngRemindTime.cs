/*
 * One reminder: enable flag, remind type, a day count from 0 to 65535 and a date.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngRemindTime
    {
        public bool Enable { get; set; }
        public RemindType Type { get; set; }
        public ushort RemindDays { get; set; }
        public DateTime RemindDate { get; set; }
    }
}
