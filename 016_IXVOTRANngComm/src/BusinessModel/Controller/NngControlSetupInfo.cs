/*
 * Controller setup: pressure type with a flag for whether it may be set, controller mode, range
 * selection, decimals, zero-point strategy, and objects for slew rates, vent pressure, stability,
 * target limit, height correction, tare and volume.
 */
using IXVOTRA.Common.Enum;
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngControlSetupInfo
    {
        public PressureType PType { get; set; }
        public bool EnableSetPType { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int Decimals { get; set; }
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }
        /// <summary>
        /// None of the object-typed properties has an initializer, so each is null until set.
        /// </summary>
        public NngSlewRate ControlSlewRate { get; set; }
        public NngSlewRate VentSlewRate { get; set; }
        public NngVentPressure VentPressure { get; set; }
        public NngStability Stability { get; set; }
        public NngTargetLimit TargetLimit { get; set; }
        public bool IsAutoZero { get; set; }
        public NngHeightCorrection HeightCorrection { get; set; }
        public NngTare Tare { get; set; }
        public NngVolumeOption VolumeOption { get; set; }
    }
}
