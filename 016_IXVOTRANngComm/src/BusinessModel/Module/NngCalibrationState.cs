/*
 * Reports an IsOK flag, Manufacturer and User flags, and a calibration point count.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngCalibrationState
    {
        public bool IsOK { get; set; }
        public bool Manufacturer { get; set; }
        public bool User { get; set; }
        public int CalPointCount { get; set; }
    }
}
