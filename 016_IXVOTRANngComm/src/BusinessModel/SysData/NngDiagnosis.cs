/*
 * One diagnosis entry: integer exception code, trigger type, level, string parameters and time;
 * ExceptionParams starts as an empty list.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Diagnosis;

namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngDiagnosis
    {
        public int ExceptionCode { get; set; }
        public TriggerType ExceptionTriggerType { get; set; }
        public ExceptionLevel Level { get; set; }
        public List<string> ExceptionParams { get; set; } = new List<string>();
        public DateTime ExceptionDateTime { get; set; }
    }
}
