/*
 * Wraps a list of NngCalibrationPM that is created empty on construction.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationPMs
    {
        public List<NngCalibrationPM> Modules { get; set; } = new List<NngCalibrationPM>();
    }
}
