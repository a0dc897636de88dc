/*
 * Height correction settings: enable and metric flags, height, density and gravity, and a
 * temperature kept both in Celsius and as a second value, with lower and upper limits, a unit id
 * and unit text.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngHeightCorrection
    {
        public bool Enabled { get; set; }
        public bool IsMetric { get; set; }
        public double Height { get; set; }
        public double Density { get; set; }
        public double Gravity { get; set; }
        public double Temperature_Celsius { get; set; }
        public double Temperature { get; set; }
        public double TemperatureLowerLimit { get; set; }
        public double TemperatureUpperLimit { get; set; }
        public int TemperatureUnitId { get; set; }
        public string TemperatureUnitText { get; set; }
    }
}
