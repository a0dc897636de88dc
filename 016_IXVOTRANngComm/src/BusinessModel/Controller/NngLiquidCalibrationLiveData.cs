/*
 * Groups four raw single-precision readings reported with liquid live data, each reading 0 when
 * never assigned.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngLiquidCalibrationLiveData
    {
        public float IPMHRaw_kPa { get; set; }
        public float IPMLRaw_kPa { get; set; }
        public float PumpSourcePinRaw { get; set; }
        public float SuperchargeFrontPctlRaw { get; set; }
    }
}
