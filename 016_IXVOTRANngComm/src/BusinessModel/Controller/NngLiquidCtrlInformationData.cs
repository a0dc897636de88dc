/*
 * Holds controller output values for a liquid board as eleven settable fields, all float except
 * the single OpenCloseValves byte; an instance left unset reports zeros rather than missing data.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidCtrlInformationData
    {
        public float ControlPMLPressure { get; set; }
        public float ControlPMHPressure { get; set; }
        public byte OpenCloseValves { get; set; }
        public float ControlValveVinL { get; set; }
        public float ControlValveVoutL { get; set; }
        public float ControlValveVinH { get; set; }
        public float ControlValveVoutH { get; set; }
        public float PumpSourceOutput { get; set; }
        public float PistonOutput { get; set; }
        public float PumpSpeed { get; set; }
        public float PistonSpeed { get; set; }
    }
}
