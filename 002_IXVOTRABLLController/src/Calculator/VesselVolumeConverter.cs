using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public class VesselVolumeConverter
    {
        public static double GetVolumeValue(VesselVolumeType volumeType, double volume_mL_fixed)
        {
            double v;

            // Only Manual passes the caller's volume through; the other choices give fixed
            // negative values: -0.0 for LessThan100mL, -2 for all others.
            switch (volumeType)
            {
                case VesselVolumeType.Manual:
                    v = volume_mL_fixed; break;
                case VesselVolumeType.LessThan100mL:
                    v = -0.0; break;
                default:
                    v = -2; break;
            }
            return v;
        }
    }
}
