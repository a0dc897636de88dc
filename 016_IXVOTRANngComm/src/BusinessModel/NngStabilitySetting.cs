/*
 * One stability setting: percent value, seconds and unit text.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngStabilitySetting
    {
        public double StabilityValueInPercent { get; set; }
        public int StabilitySecond { get; set; }
        public string UnitText { get; set; }
    }
}
