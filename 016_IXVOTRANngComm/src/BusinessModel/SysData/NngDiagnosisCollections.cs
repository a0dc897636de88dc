/*
 * A list of diagnosis entries, empty rather than null by default.
 */
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngDiagnosisCollections
    {
        public List<NngDiagnosis> DiagnosisList { get; set; } = new List<NngDiagnosis>();
    }
}
