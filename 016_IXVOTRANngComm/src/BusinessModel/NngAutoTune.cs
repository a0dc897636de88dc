/*
 * Pairs a calibration role with an optional date; Date stays null when it is not set.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngAutoTune
    {
        public NngCalibrationRole Role { get; set; }
        public DateTime? Date { get; set; }
    }
}
