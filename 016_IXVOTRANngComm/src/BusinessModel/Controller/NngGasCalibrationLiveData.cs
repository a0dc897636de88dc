/*
 * Raw kPa readings of six pressure modules, kept as floats for calibration live data.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngGasCalibrationLiveData
    {
        public float IPMHRaw_kPa { get; set; }
        public float IPMLRaw_kPa { get; set; }
        public float BPMRaw_kPa { get; set; }
        public float PSupplyRaw_kPa { get; set; }
        public float VSupplyRaw_kPa { get; set; }
        public float EPMRaw_kPa { get; set; }
    }
}
