/*
 * Turns the stored auto-step settings into an AutoStepOption that uses the controller's current
 * pressure unit, decimals and pressure type, and installs it on the shared AutoStepManager.
 * LoadAutoStepConfig reads the config and asks the controller for the setpoint range of its
 * selected function item. It passes both to ConvertAutoStepOption, sets the result as the
 * manager's option with the controller as output, and wires the controller's pressure-type change
 * event to the manager.
 */
using IXVOTRA.BLL.App.Steps;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.Controller;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System.Linq;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    public class AutoStepConfigHelper
    {
        internal static void LoadAutoStepConfig()
        {
            var cfg = IXVOTRA.ConfigCenter.UserConfigManager.GetAutoStepConfig();
            // The range is computed for whichever function item is selected at call time, so the
            // limits follow the current controller selection.
            var option = ConvertAutoStepOption(cfg, ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(ServiceManager.Controller.SelectedControllingFuncItem));
            AutoStepManager.Instance.SetOption(option)
                .SetOutput(ServiceManager.Controller);
            // Removing the handler before adding it keeps a single subscription when this method
            // runs more than once; without the removal every reload would add another call on
            // PressureTypeChanged.
            ServiceManager.Controller.PressureTypeChanged -= AutoStepManager.Instance.PressureTypeChanged;
            ServiceManager.Controller.PressureTypeChanged += AutoStepManager.Instance.PressureTypeChanged;
        }

        internal static AutoStepOption ConvertAutoStepOption(AutoStepConfig config, Controller.Calculator.SetpointRangeCalculator.SetpointRangeInfo setpointRangeInfo)
        {
            // Stays null when StepMode matches none of the four cases below, so callers can
            // receive null.
            AutoStepOption option = null;

            var unit = ServiceManager.Controller.PressureUnit;
            var decimals = ServiceManager.Controller.Decimals;
            var pType = ServiceManager.Controller.ControlOption.PressureType;

            // In gauge mode the stored bounds are shifted by +100 kPa before conversion, on copies
            // so config is left unchanged. For example, 0 to 500 kPa becomes 100 to 600 kPa; in kPa
            // with 1 decimal that gives 100.0 and 600.0.
            var rangeLower_kPa = config.RangeLower_kPa;
            var rangeUpper_kPa = config.RangeUpper_kPa;
            if (pType == Xmas12.Core.PressureType.Guage)
            {
                rangeLower_kPa = rangeLower_kPa + 100;
                rangeUpper_kPa = rangeUpper_kPa + 100;
            }

            // Bounds are converted from kPa to the controller unit and rounded to its decimals
            // before they are compared with the setpoint range.
            var Lrv = System.Math.Round(PressureUnit.ConvertFromKPa(rangeLower_kPa, unit), decimals);
            var Urv = System.Math.Round(PressureUnit.ConvertFromKPa(rangeUpper_kPa, unit), decimals);

            // A configured lower bound at or below the unrestricted lower limit is replaced by the
            // setpoint range's Lrv. Likewise, an upper bound at or above the unrestricted upper
            // limit becomes its Urv. Bounds strictly inside the limits are kept as configured.
            if (XMath.IsLessEqual(Lrv, setpointRangeInfo.LrvWithoutSetpointLimit))
            {
                Lrv = setpointRangeInfo.Lrv;
            }
            if (XMath.IsLessEqual(setpointRangeInfo.UrvWithouSetpointLimit, Urv))
            {
                Urv = setpointRangeInfo.Urv;
            }


            switch (config.StepMode)
            {
                case IXVOTRA.Common.Enum.StepMode.Custom:
                    // Custom points get the same gauge shift, conversion and rounding as the
                    // bounds. Points outside [Lrv, Urv] are then dropped, so the list can end up
                    // empty. For example, in absolute mode with unit kPa, points 50, 200 and 700
                    // with bounds 100 to 600 leave only 200.
                    var points = config.CustomPoints_kPa.Select(
                        o =>
                        {
                            if (pType == Xmas12.Core.PressureType.Guage)
                                o = o + 100;
                            return System.Math.Round(PressureUnit.ConvertFromKPa(o, unit), decimals);
                        }).ToList();
                    option = new CustomAutoStepOption(config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        Lrv, Urv, unit, pType,
                        points.Where(o => o >= Lrv && o <= Urv).ToList());
                    break;
                case IXVOTRA.Common.Enum.StepMode.Point:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        Lrv, Urv, unit, pType, config.PointCount);
                    break;
                case IXVOTRA.Common.Enum.StepMode.Percent:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        Lrv, Urv, unit, pType, config.PercentValue);
                    break;
                // The step value is converted and rounded but not shifted by 100 kPa in gauge
                // mode, unlike the bounds and custom points.
                case IXVOTRA.Common.Enum.StepMode.Value:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        Lrv, Urv, unit, pType, System.Math.Round(PressureUnit.ConvertFromKPa(config.StepValue_kPa, unit), decimals));
                    break;
            }
            return option;
        }
    }
}
