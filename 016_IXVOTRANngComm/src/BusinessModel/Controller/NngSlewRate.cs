/*
 * Describes a slew rate both per configured time and per second, with lower and upper limits per
 * time and with separate pressure and rate units. Nothing here converts between the per-time and
 * per-second values or checks the rate against its limits.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSlewRate
    {
        public byte SlewRateType { get; set; }
        public double SlewRateValuePerTime { get; set; }
        public string SlewRateValuePerTimeText { get; set; }
        public double SlewRateValuePerSecond { get; set; }
        public double ControlPressureRateLowerPerTime { get; set; }
        public double ControlPressureRateUpperPerTime { get; set; }
        public int PressureUnitId { get; set; }
        public string PressureUnitText { get; set; }
        public int RateUnitId { get; set; }
        public string RateUnitText { get; set; }
        public string UnitText { get; set; }
    }
}
