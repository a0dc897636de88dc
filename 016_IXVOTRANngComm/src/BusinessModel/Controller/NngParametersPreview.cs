/*
 * Bundles the controller mode with five nested setting objects (slew rate, stability, height
 * correction, tare and filter) for one preview. None of them is created here, so each is null
 * until assigned.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Module;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngParametersPreview
    {
        public ControlWorkingPattern ControllerMode { get; set; }
        public NngSlewRate SlewRate { get; set; }
        public NngStability ControlStability { get; set; }
        public NngHeightCorrection HeightCorrection { get; set; }
        public NngTare Tare { get; set; }
        public NngFilter Filter { get; set; }
    }
}
