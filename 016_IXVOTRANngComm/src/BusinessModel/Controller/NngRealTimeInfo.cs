/*
 * Holds real-time readings: accumulator and circuit values, switch values that each carry their
 * own decimal count, and four sensor channels (IPMH, IPML, Baro and ExtPM) that repeat the same
 * five-field shape. Each channel keeps a number, an over-range flag and three strings, and none of
 * the strings is derived from the number here.
 */
using Xmas12.Core.Switch;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngRealTimeInfo
    {
        /// <summary>
        /// Only this field has a unit in its name; no unit is recorded for the other numeric values
        /// in this class.
        /// </summary>
        public double Accumulator_MPa { get; set; }
        public bool AccumulatorOverWorkRange { get; set; }
        public double Pin { get; set; }
        public double Pctl { get; set; }
        public double PistonPosition { get; set; }
        public double SwitchOpenValue { get; set; }
        /// <summary>
        /// The open and close values each carry their own decimal count, so the two can be shown
        /// with different precision.
        /// </summary>
        public int SwitchOpenValueDecimals { get; set; }
        public double SwitchCloseValue { get; set; }
        public int SwitchCloseValueDecimals { get; set; }
        public SwitchingValueType SwitchingValueType { get; set; }
        public double SwitchActionValue { get; set; }
        public SwitchStatus SwitchStatus { get; set; }
        /// <summary>
        /// A channel's over-range flag is stored separately from its value and is not computed from
        /// it in this class.
        /// </summary>
        public double IPMH_PValue { get; set; }
        public bool IPMH_IsOverRange { get; set; }
        public string IPMH_PValueText { get; set; }
        public string IPMH_FilterPValueText { get; set; }
        public string IPMH_UnitText { get; set; }
        public double IPML_PValue { get; set; }
        public bool IPML_IsOverRange { get; set; }
        public string IPML_PValueText { get; set; }
        public string IPML_FilterPValueText { get; set; }
        public string IPML_UnitText { get; set; }
        public double Baro_PValue { get; set; }
        public bool Baro_IsOverRange { get; set; }
        public string Baro_PValueText { get; set; }
        public string Baro_FilterPValueText { get; set; }
        public string Baro_UnitText { get; set; }
        public double ExtPM_PValue { get; set; }
        public bool ExtPM_IsOverRange { get; set; }
        public string ExtPM_PValueText { get; set; }
        public string ExtPM_FilterPValueText { get; set; }
        public string ExtPM_UnitText { get; set; }
        public double S1 { get; set; }
        public string S1ValueText { get; set; }
        public double S2 { get; set; }
        public string S2ValueText { get; set; }
    }
}
