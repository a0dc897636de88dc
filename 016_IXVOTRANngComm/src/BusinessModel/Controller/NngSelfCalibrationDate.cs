/*
 * Pairs a self-calibration type and role with an optional date. There are three constructors: an
 * empty one, a date-only one that leaves type and role at their defaults, and a type-role-date one
 * whose date argument defaults to null, so omitting it leaves Date null.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSelfCalibrationDate
    {
        public NngSelfCalibrationDate() { }

        public NngSelfCalibrationDate(DateTime? date) { Date = date; }

        public NngSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role, DateTime? date = null)
        {
            SelfCalibrationType = selfCalibrationType;
            Role = role;
            Date = date;
        }

        public byte SelfCalibrationType { get; set; }
        public NngCalibrationRole Role { get; set; }
        public DateTime? Date { get; set; }
    }
}
