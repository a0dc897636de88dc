/*
 * Builds the manual pressure-step manager from the stored manual step config and installs it as
 * ServiceManager.ManualStep. Only Value mode creates a concrete step. It starts from the
 * controller's target pressure and steps by the configured kPa amount, converted and rounded. For
 * every other mode the manager is built with a null step and just the mode.
 */
namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    using IXVOTRA.BLL.App.Steps.Manual;
    using IXVOTRA.ConfigCenter;
    using System;
    using Xmas12.Core;

    internal static class ManualStepConfigHelper
    {
        internal static void LoadManualStepConfig()
        {
            var config = UserConfigManager.GetControllerManualStepConfig();
            ServiceManager.ManualStep = GetManualStepManager(config);
        }

        internal static ManualStepManager GetManualStepManager(ConfigCenter.Config.ManualStepConfig mconfig)
        {
            IManualStep step = null;
            switch (mconfig.ManualStepMode)
            {
                case Common.Enum.StepMode.Value:
                    // The step is converted from kPa into the controller's unit and then rounded
                    // to its decimals. For example, 1 kPa in bar is 0.01, which stays 0.01 at 3
                    // decimals.
                    step = new ValueStep(ServiceManager.Controller)
                        .SetCurrent(ServiceManager.Controller.PressureUnit, ServiceManager.Controller.TargetPressure)
                        .SetStep(Math.Round(PressureUnit.ConvertFromKPa(mconfig.ValueModeStepValueKPa, ServiceManager.Controller.PressureUnit), ServiceManager.Controller.Decimals));
                    break;
                case Common.Enum.StepMode.Percent:
                    break;
                case Common.Enum.StepMode.CombineSmallMode:
                case Common.Enum.StepMode.CombineMediumMode:
                case Common.Enum.StepMode.CombineLargeMode:
                    break;
                default:
                    break;
            }
            // For Percent, the combine modes and any unknown mode, step is still null at this
            // point.
            ManualStepManager sManager = new ManualStepManager(step, mconfig.ManualStepMode);
            return sManager;
        }
    }
}
