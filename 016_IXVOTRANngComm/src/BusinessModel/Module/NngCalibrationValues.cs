/*
 * Represents one pair of indicating and standard values, both held as strings rather than numbers.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationValues
    {
        public string IndicatingValues { get; set; }
        public string StandardValues { get; set; }
    }
}
