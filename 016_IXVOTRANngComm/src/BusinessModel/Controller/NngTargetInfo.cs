/*
 * Describes target limits as three bound pairs: Lrv and Urv, a pair named without setpoint limit
 * (one spelled UrvWithouSetpointLimit), and an alarm pair. The target itself is kept only as text,
 * with its PressureType and unit.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngTargetInfo
    {
        public string TargetValueText { get; set; }
        public PressureType PType { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public double LrvWithoutSetpointLimit { get; set; }
        public double UrvWithouSetpointLimit { get; set; }
        public double Alarm_Lrv { get; set; }
        public double Alarm_Urv { get; set; }
    }
}
