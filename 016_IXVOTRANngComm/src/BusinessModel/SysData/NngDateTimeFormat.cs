/*
 * Three strings: date format, time format and date separator.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngDateTimeFormat
    {
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string DateSeparator { get; set; }
    }
}
