/*
 * Describes a self-calibration request as a byte type code, a start flag and a role. The
 * parameterless constructor leaves all three at their default values, while the three-argument
 * constructor sets them in a single call.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSelfCalibration
    {
        public NngSelfCalibration() { }

        public NngSelfCalibration(byte selfCalibrationType, bool isStart, NngCalibrationRole role)
        {
            SelfCalibrationType = selfCalibrationType;
            IsStart = isStart;
            Role = role;
        }

        public byte SelfCalibrationType { get; set; }
        public bool IsStart { get; set; }
        public NngCalibrationRole Role { get; set; }
    }
}
