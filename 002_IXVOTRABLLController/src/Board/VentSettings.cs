/*
 * Pairs an internal vent pressure in kPa with a slew rate option for venting. Defaults are 100 kPa
 * and a new option; the ControlOption constructor takes AutoVentPressurekPa and VentSlewRateOption
 * directly.
 */
namespace IXVOTRA.BLL.Controller.Board
{
    public class VentSettings
    {
        public double InternalVentPressure_kPa { get; private set; }

        public SlewRateOption VentSlewRateOption { get; private set; }

        public VentSettings()
        {
            InternalVentPressure_kPa = 100;

            VentSlewRateOption = new SlewRateOption();
        }

        public VentSettings(double internalVentPressure_kPa, SlewRateOption ventSlewRateOption)
        {
            InternalVentPressure_kPa = internalVentPressure_kPa;

            VentSlewRateOption = ventSlewRateOption;
        }

        public VentSettings(ControlOption ctrlOption) 
        {
            this.InternalVentPressure_kPa = ctrlOption.AutoVentPressurekPa;

            this.VentSlewRateOption = ctrlOption.VentSlewRateOption; 
        }

        public static VentSettings CreateVentSettingsForInternalVent(ControlOption ctrlOption) 
        {
            // Works on the result of Clone, setting its custom rate to its own maximum, then pairs
            // it with AutoVentPressurekPa.
            var srOption = ctrlOption.VentSlewRateOption.Clone();

            srOption.CustomSlewRate_kPa_sec = srOption.MaxSlewRate_kPa_sec;
             
            return new VentSettings(ctrlOption.AutoVentPressurekPa, srOption);
        }
    }
}
