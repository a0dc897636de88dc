/*
 * Wraps the list of calibration records, which is created empty on construction.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationRecords
    {
        public List<NngCalibrationRecord> CalRecords { get; set; } = new List<NngCalibrationRecord>();
    }
}
