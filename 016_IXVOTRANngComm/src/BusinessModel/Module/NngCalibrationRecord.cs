/*
 * Holds one calibration record: ID, name, a date string and a list of indicating/standard value
 * pairs. The list and RecordType are both created on construction, so neither is null unless it is
 * reassigned.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationRecord
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string CalibrationDate { get; set; }
        public List<NngCalibrationValues> CalibrationValues { get; set; } = new List<NngCalibrationValues>();
        public NngCalibrationRecordType RecordType { get; set; } = new NngCalibrationRecordType();
    }
}
