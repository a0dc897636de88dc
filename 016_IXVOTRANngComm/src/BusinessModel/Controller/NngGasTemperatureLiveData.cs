/*
 * Pump RPM and valve terminal sensor temperature, both as floats.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngGasTemperatureLiveData
    {
        public float PumpRPM { get; set; }
        public float SensorValveTerminalTemperature { get; set; }
    }
}
