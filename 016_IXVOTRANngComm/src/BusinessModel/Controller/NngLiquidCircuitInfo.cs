/*
 * Describes one liquid circuit snapshot: four pressures, each held twice as double (plain and
 * _KPa), followed by single-precision valve, pump and piston values. Nothing links a value to its
 * _KPa twin, so whoever fills one must also fill the other.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidCircuitInfo
    {
        public double PML { get; set; }
        public double PML_KPa { get; set; }
        public double PMH { get; set; }
        public double PMH_KPa { get; set; }
        public double Pin { get; set; }
        public double Pin_KPa { get; set; }
        public double Pctl { get; set; }
        public double Pctl_KPa { get; set; }
        /// <summary>
        /// From here on the fields are float, unlike the double pressures above, so they carry less
        /// precision.
        /// </summary>
        public float VinL { get; set; }
        public float VoutL { get; set; }
        public float VinH { get; set; }
        public float VoutH { get; set; }
        public byte OpenCloseValves { get; set; }
        public float PumpOut { get; set; }
        public float PumpRpm { get; set; }
        public float PumpCurrent { get; set; }
        public float PistonOut { get; set; }
        public float PistonPos { get; set; }
        public float PistonRpm { get; set; }
    }
}
