/*
 * The current date and time with date format, time format and time zone name.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngDateTimeInfo
    {
        public DateTime DateTimeNow { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string TimeZoneName { get; set; }
    }
}
