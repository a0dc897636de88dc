/*
 * Pairs an enable flag with two sets of bounds, Lrv/Urv and LowerLimit/UpperLimit, each held as
 * doubles and again as display strings, plus the unit and PressureType they are given in. The text
 * and number fields are independent of each other.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngTargetLimit
    {
        public bool Enabled { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public string LrvText { get; set; }
        public string UrvText { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public PressureType PType { get; set; }
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        public string LowerLimitText { get; set; }
        public string UpperLimitText { get; set; }
    }
}
