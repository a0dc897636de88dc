/*
 * Handles remote requests that change or read controller settings, manual stepping, process
 * diagnostics, fans and switch tests, and registers the groups of message handlers. Each setter
 * unpacks a typed model from the incoming NngCommMsg and, for control options, clones the
 * controller's current ControlOption, changes the clone and hands it to SetControlOption.
 * Configuration is saved only when SetControlOption accepts the clone, so a rejected request
 * leaves both the live option and the saved config as they were. Enum requests are checked with
 * both TryParse and IsDefined before use. Replies are boolean, result, range or info models built
 * from the outcome.
 */
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Remote;
using Xmas12.Platform.Aaeon;
using System;
using Xmas12.Business;
using Xmas12.Business.Config;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;
using Xmas12.Message.NNG.CommMsg;
using XBusiness = Xmas12.Business;
using XConvert = Xmas12.DotNetEx.XConvert;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Applies a zero-point control strategy given by name. It returns false if the text does
        /// not parse, if it names no defined member, or if the controller rejects the changed
        /// option.
        /// </summary>
        private static NngBooleanModel SetZeroPointControlStrategy(NngCommMsg msg)
        {
            bool ret = false;

            var param = msg.GetNngModel<NngStringModel>();
            // Enum.TryParse also accepts numeric text such as "99", so the IsDefined check below
            // is what rejects values outside the enum.
            if (Enum.TryParse(param.StringValue, out ZeroPointControlStrategy zpcs))
            {
                if (Enum.IsDefined(zpcs))
                {
                    var zeroPointControlStrategy = zpcs;

                    var cloned = ServiceManager.Controller.ControlOption.Clone();
                    cloned.ZeroPointCtrlStrategy = zeroPointControlStrategy;
                    ret = ServiceManager.Controller.SetControlOption(cloned);
                    if (ret)
                    {
                        ControllerConfigHelper.SaveControllerConfig();
                    }
                }
            }

            return new NngBooleanModel(ret);
        }

        private static NngBooleanModel SetHeightCorrection(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngHeightCorrection>();
            bool ret = false;
            // IsMetric picks the Metric unit system, otherwise English. The temperature unit comes
            // from the request's unit id.
            ServiceManager.SetBoardHeightCorrection(param.Enabled, param.IsMetric ? XBusiness.Config.UnitsType.Metric : XBusiness.Config.UnitsType.English,
                param.Height,
                param.Density,
                param.Gravity,
                param.Temperature,
                Units.GetUnitById(param.TemperatureUnitId) as TemperatureUnit);

            ControllerConfigHelper.SaveHeightCorrectionConfig(param);
            // The correction is applied and saved whatever the state. Control is re-sent only
            // while the controller is in control, and the handler always reports success.
            if (ServiceManager.Controller.Status == ControllerRunningStatus.Control)
            {
                ServiceManager.Controller.SetControl();
            }
            ret = true;
            return new NngBooleanModel(ret);
        }

        private static NngBooleanModel SetTare(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngTare>();
            bool ret = false;
            // The tare value is passed with the pressure unit looked up from the request's unit
            // id, so it is not converted here.
            ServiceManager.SetBoardTare(param.Enabled, param.TareValue, Units.GetUnitById(param.TareUnitId) as PressureUnit);

            ControllerConfigHelper.SaveTareConfig(param);
            // The tare is applied and saved whatever the state. Control is re-sent only while the
            // controller is in control, and the handler always reports success.
            if (ServiceManager.Controller.Status == ControllerRunningStatus.Control)
            {
                ServiceManager.Controller.SetControl();
            }
            ret = true;
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Validates the requested range selection mode by name and by IsDefined, then delegates
        /// the update to the overload below.
        /// </summary>
        private static NngBooleanModel SetRangeSelectionMode(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngStringModel>();
            if (!Enum.TryParse(param.StringValue, out RangeSelectionMode mode))
            {
                return new NngBooleanModel(false);
            }

            if (!Enum.IsDefined(mode))
            {
                return new NngBooleanModel(false);
            }

            var ret = SetRangeSelectionMode(mode);

            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Changes only RangeSelectionMode on a clone of the options. On success it saves the
        /// controller config and also the range selection for the logical id of the controlling
        /// function item selected at that moment.
        /// </summary>
        private static bool SetRangeSelectionMode(RangeSelectionMode mode)
        {
            var cloned = ServiceManager.Controller.ControlOption.Clone();
            cloned.RangeSelectionMode = mode;
            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveControllerConfig();
                ControllerConfigHelper.SaveRangeSlectionConfig(ServiceManager.Controller.SelectedControllingFuncItem.LogicalId);
            }
            return ret;
        }

        /// <summary>
        /// Switches the working pattern and rebuilds the slew-rate and stability options to match
        /// it. Fast and Standard both enable the slew rate at the board feature's upper rate bound
        /// and use that mode's percent tolerance and seconds from the board feature config. Custom
        /// reloads the values the user saved earlier. Any other defined pattern changes only
        /// ControllerMode and keeps the cloned slew-rate and stability values.
        /// </summary>
        private static NngBooleanModel SetControllerMode(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngStringModel>();
            if (!Enum.TryParse(param.StringValue, out ControlWorkingPattern workingMode))
            {
                return new NngBooleanModel(false);
            }

            if (!Enum.IsDefined<ControlWorkingPattern>(workingMode))
            {
                return new NngBooleanModel(false);
            }

            // Board limits and the preset tolerances for Fast and Standard come from the special
            // board feature config.
            var specialBoardFeature = ControllerConfigHelper.GetSpecialBoardFeatureConfig();

            var cloned = ServiceManager.Controller.ControlOption.Clone();
            cloned.ControllerMode = workingMode;

            if (workingMode == ControlWorkingPattern.Fast)
            {
                cloned.ControlSlewRateOption.Set(true, specialBoardFeature.ControlRateUpper_kPaPreSecond);
            }
            else if (workingMode == ControlWorkingPattern.Standard)
            {
                cloned.ControlSlewRateOption.Set(true, specialBoardFeature.ControlRateUpper_kPaPreSecond);
            }
            else if (workingMode == ControlWorkingPattern.Custom)
            {
                var slewRateConfig = UserConfigManager.GetControllerSlewRateConfig();
                // The flag passed to Set is true only when the saved slew-rate type is Fast_Type.
                // The rate is already stored in kPa per second.
                cloned.ControlSlewRateOption.Set(slewRateConfig.SlewRateType == XBusiness.Config.SlewRateType.Fast_Type, slewRateConfig.SlewRatekPaPerSeconds);
            }

            if (workingMode == ControlWorkingPattern.Fast)
            {
                cloned.StabilityOption.IsStabilityValueInPercent = true;
                cloned.StabilityOption.StablilityToleranceByFSPercent = specialBoardFeature.FastModeStabilityInPercent;
                cloned.StabilityOption.StabilityTimeSeconds = specialBoardFeature.FastModeStabilitySeconds;
            }
            else if (workingMode == ControlWorkingPattern.Standard)
            {
                cloned.StabilityOption.IsStabilityValueInPercent = true;
                cloned.StabilityOption.StablilityToleranceByFSPercent = specialBoardFeature.StandardModeStabilityInPercent;
                cloned.StabilityOption.StabilityTimeSeconds = specialBoardFeature.StandardModeStablilitySeconds;
            }
            else if (workingMode == ControlWorkingPattern.Custom)
            {
                // Custom keeps both the percent tolerance and the single-side kPa value, so either
                // can be used according to IsStabilityValueInPercent.
                var stabilityConfig = UserConfigManager.GetControllerStabilityConfig();
                cloned.StabilityOption.IsStabilityValueInPercent = stabilityConfig.IsStabilityValueInPercent;
                cloned.StabilityOption.StablilityToleranceByFSPercent = stabilityConfig.StabilityValueInPercent;

                // The saved stability value is in its own pressure unit and is converted to kPa
                // before it is stored in the option.
                var value = PressureUnit.ConverttoKPa(stabilityConfig.StabilityValue, stabilityConfig.StabilityUnit as PressureUnit);
                cloned.StabilityOption.StablilityValuekPaInSingleSide = value;

                cloned.StabilityOption.StabilityTimeSeconds = stabilityConfig.StabilityTimeSeconds;
            }

            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }

            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Changes the pressure type only when the product supports it and the atmospheric
        /// reference module is online. In any other case nothing changes and false is returned.
        /// </summary>
        private static NngBooleanModel SetPressureType(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngSetPType>();

            bool ret = false;
            var homogeneousConfig = MfrConfigManager.GetProductFeatureConfig();
            if (homogeneousConfig.IsSupportPressureTypeChange)
            {
                if (ServiceManager.Controller.Board.ATMRefModule.IsOnline)
                {
                    // A running or paused auto-step sequence is stopped before the pressure type
                    // changes.
                    if (AutoStepManager.Instance.RunningState == AutoStepRunningState.Running ||
                        AutoStepManager.Instance.RunningState == AutoStepRunningState.Pausing)
                    {
                        AutoStepManager.Instance.Stop();
                    }

                    // The request's type is converted by name through its string form.
                    var ptype = Enum.Parse<PressureType>(param.PType.ToString());
                    var cloned = ServiceManager.Controller.ControlOption.Clone();
                    cloned.PressureType = ptype;
                    ret = ServiceManager.Controller.SetControlOption(cloned);
                    if (ret)
                    {
                        // After a successful change the statistics process function, if there is
                        // one, is reset along with saving the config.
                        ControllerConfigHelper.SaveControllerConfig();

                        ((ProcessFunction)ServiceManager.Controller.Statistics)?.Reset();
                    }
                }
            }
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Sets the control slew rate. It is accepted only in Custom mode, which keeps the Fast and
        /// Standard presets from being overwritten.
        /// </summary>
        private static NngBooleanModel SetSlewRate(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngSlewRate>();
            var slewRateConfig = ControllerConfigHelper.GetSpecialBoardFeatureConfig();

            var cloned = ServiceManager.Controller.ControlOption.Clone();
            if (cloned.ControllerMode != ControlWorkingPattern.Custom)
            {
                return new NngBooleanModel(false);
            }

            // The value is first converted to a per-second rate in the request's rate unit and
            // then to kPa in the request's pressure unit. For example, 60 per minute becomes 1 per
            // second before the pressure conversion.
            var slewRateInKpa = PressureUnit.ConverttoKPa(Units.Convert(param.SlewRateValuePerTime, Units.GetUnitById(param.RateUnitId), RateUnit._1_s),
                   Units.GetUnitById(param.PressureUnitId) as PressureUnit);
            // Both bounds are inclusive, so a rate equal to the lower or upper limit is accepted.
            if (slewRateInKpa < slewRateConfig.ControlRateLower_kPaPreSecond || slewRateInKpa > slewRateConfig.ControlRateUpper_kPaPreSecond)
            {
                return new NngBooleanModel(false);
            }

            // Type 0 sets the same flag that Fast_Type sets in SetControllerMode. Any other value
            // clears it.
            cloned.ControlSlewRateOption.Set(param.SlewRateType == 0, slewRateInKpa);
            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveSlewRateConfig();
            }
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Sets the vent slew rate the same way, but with no working-pattern check. It is limited
        /// by the control-rate bounds of the board feature config and saved to its own vent
        /// slew-rate config.
        /// </summary>
        private static NngBooleanModel SetVentSlewRate(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngSlewRate>();
            var slewRateConfig = ControllerConfigHelper.GetSpecialBoardFeatureConfig();

            var cloned = ServiceManager.Controller.ControlOption.Clone();

            var slewRateInKpa = PressureUnit.ConverttoKPa(Units.Convert(param.SlewRateValuePerTime, Units.GetUnitById(param.RateUnitId), RateUnit._1_s),
                Units.GetUnitById(param.PressureUnitId) as PressureUnit);
            if (slewRateInKpa < slewRateConfig.ControlRateLower_kPaPreSecond ||
                slewRateInKpa > slewRateConfig.ControlRateUpper_kPaPreSecond)
            {
                return new NngBooleanModel(false);
            }
            cloned.VentSlewRateOption.Set(param.SlewRateType == 0, slewRateInKpa);
            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveVentSlewRateConfig();
            }
            return new NngBooleanModel(ret);
        }

        private static NngBooleanModel SetVentPressure(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngVentPressure>();
            // The vent pressure is converted to kPa using the request's unit.
            var ventPressure = PressureUnit.ConverttoKPa(param.VentPressureValue, Units.GetUnitById(param.UnitId) as PressureUnit);
            if (param.PType == PressureType.Gauge)
            {
                // For a gauge request the offset of 100 is subtracted from the value after it
                // has been converted to kPa.
                ventPressure -= 100;
            }
            var cloned = ServiceManager.Controller.ControlOption.Clone();
            cloned.AutoVentPressurekPa = ventPressure;
            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Sets stability criteria, and only in Custom mode. The percent tolerance, the single-side
        /// kPa value and the time must each lie within the inclusive board limits. All three are
        /// checked whichever form IsStabilityValueInPercent selects, so one out-of-range value
        /// rejects the whole request.
        /// </summary>
        private static NngBooleanModel SetStability(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngStability>();

            var cloned = ServiceManager.Controller.ControlOption.Clone();
            if (cloned.ControllerMode != ControlWorkingPattern.Custom)
            {
                return new NngBooleanModel(false);
            }

            var stabilitConfig = ControllerConfigHelper.GetSpecialBoardFeatureConfig();

            var stabilityValueInPercent = param.StabilityValueInPercent;
            var stabilityValueInKPa = PressureUnit.ConverttoKPa(param.StabilityValue, Units.GetUnitById(param.StabilityUnitId) as PressureUnit);

            if (stabilityValueInPercent < stabilitConfig.StabilityInPercentLower ||
                stabilityValueInPercent > stabilitConfig.StabilityInPercentUpper)
            {
                return new NngBooleanModel(false);
            }

            if (stabilityValueInKPa < stabilitConfig.StabilityValueInSingleSideLower_kPa ||
                stabilityValueInKPa > stabilitConfig.StabilityValueInSingleSideUpper_kPa)
            {
                return new NngBooleanModel(false);
            }

            if (param.StabilityTime < stabilitConfig.StabilitySecondLower ||
                param.StabilityTime > stabilitConfig.StabilitySecondUpper)
            {
                return new NngBooleanModel(false);
            }

            // The percent and kPa values are stored side by side, and the flag from the request
            // chooses which one applies.
            cloned.StabilityOption.IsStabilityValueInPercent = param.IsStabilityValueInPercent;
            cloned.StabilityOption.StablilityToleranceByFSPercent = stabilityValueInPercent;
            cloned.StabilityOption.StablilityValuekPaInSingleSide = stabilityValueInKPa;
            cloned.StabilityOption.StabilityTimeSeconds = param.StabilityTime;

            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveStabilityConfig();
            }

            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Replaces the auxiliary info ids in the control option with the list from the request.
        /// </summary>
        private static NngBooleanModel SetOperationInfo(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngSetExtendInfo>();

            var cloned = ServiceManager.Controller.ControlOption.Clone();
            cloned.AuxiliaryInfo = param.ExtendInfoIds;
            var ret = ServiceManager.Controller.SetControlOption(cloned);
            if (ret)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }

            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Resets the statistics process function, if there is one, and the board's switch action
        /// counters. It always reports success.
        /// </summary>
        private static NngBooleanModel SetOperationInfoReset(NngCommMsg msg)
        {
            ((ProcessFunction)ServiceManager.Controller.Statistics)?.Reset();
            ServiceManager.Controller.Board.SwitchAction.Reset();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Builds the range allowed for a manual step value in the controller's current pressure
        /// unit. The upper value is the setpoint range's URV, and the lower value is one count of
        /// the last displayed decimal: with Decimals 3 the LRV is 10^-3 = 0.001.
        /// </summary>
        private static NngRange GetManualStepRange(NngCommMsg msg)
        {
            NngRange nngRange = new NngRange();
            var setpointRangeInfo = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            nngRange.URV = setpointRangeInfo.Urv;
            nngRange.LRV = Math.Pow(10, ServiceManager.Controller.Decimals * -1);
            nngRange.UnitId = ServiceManager.Controller.PressureUnit.Id;
            nngRange.UnitText = ServiceManager.Controller.PressureUnitName;
            return nngRange;
        }

        /// <summary>
        /// Stores a new step value for the value-type step modes and always reports success. In any
        /// other mode the manual-step config is written back unchanged.
        /// </summary>
        private static NngBooleanModel SetValueModeStepValue(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngValueModeStepValue>();
            var conf = UserConfigManager.GetControllerManualStepConfig();

            switch (ServiceManager.ManualStep.ManualStepMode)
            {
                case StepMode.FormalAtmRef:
                case StepMode.PostAtmRef:
                case StepMode.Value:
                    // The saved config keeps the step in kPa, so later moves can convert it into
                    // whatever unit the controller uses then.
                    conf.ValueModeStepValueKPa = PressureUnit.ConverttoKPa(param.StepValue, Units.GetUnitById(param.PressureUnitId) as PressureUnit);

                    {
                        // The live step keeps the request's own number, rounded to the
                        // controller's decimals: 2.3456 with Decimals 2 becomes 2.35. In these
                        // modes the active manual step is used as a ValueStep.
                        var stepValue = Math.Round(param.StepValue, ServiceManager.Controller.Decimals);
                        ((ValueStep)ServiceManager.ManualStep.ManualStep).SetStep(stepValue);
                    }

                    break;
                default:
                    break;
            }

            UserConfigManager.SetControllerManualStepConfig(conf);
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Moves the target down by one step in the value-type modes. The step is the saved kPa
        /// value converted to the controller's current unit and rounded to its decimals. In any
        /// other mode the result model from the parameterless constructor is returned unchanged.
        /// </summary>
        private static NngResultModel SetMoveToThePrevious(NngCommMsg msg)
        {
            var control = ServiceManager.Controller;
            var setpointRangeInfo = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();

            var conf = UserConfigManager.GetControllerManualStepConfig();
            NngResultModel nngResult = new NngResultModel();
            switch (ServiceManager.ManualStep.ManualStepMode)
            {
                case StepMode.FormalAtmRef:
                case StepMode.PostAtmRef:
                case StepMode.Value:
                    {
                        var step = Math.Round(PressureUnit.ConvertFromKPa(conf.ValueModeStepValueKPa, control.PressureUnit), control.Decimals);

                        // The move is refused when it would go below the setpoint LRV. For
                        // example, with a target of 5.0, a step of 1.0 and an LRV of 4.5, the
                        // result 4.0 is too low and ReachedLower is reported. A result exactly
                        // equal to the LRV is allowed.
                        if ((control.TargetPressure - step) < setpointRangeInfo.Lrv)
                        {
                            nngResult.IsSuccess = false;
                            nngResult.CodeInfo = APIResultCode.ManualStep_ReachedLower;
                        }
                        else
                        {
                            // The step object is first synced to the controller's unit and current
                            // target, so the move starts from the live setpoint and not from an
                            // older value.
                            var ret = ((ValueStep)ServiceManager.ManualStep.ManualStep)
                            .SetCurrent(control.PressureUnit, control.TargetPressure)
                            .SetStep(step).MoveToThePrevious();
                            if (ret)
                            {
                                nngResult = new NngResultModel(true);
                            }
                            else
                            {
                                nngResult = new NngResultModel(false);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            return nngResult;
        }

        /// <summary>
        /// Mirrors SetMoveToThePrevious upward. A target plus step above URV returns ReachedUpper,
        /// and landing exactly on URV is allowed. Outside the value-type modes it returns false.
        /// </summary>
        private static NngResultModel SetMoveToTheNext(NngCommMsg msg)
        {
            var control = ServiceManager.Controller;
            var ret = false;
            var setpointRangeInfo = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            var conf = UserConfigManager.GetControllerManualStepConfig();
            switch (ServiceManager.ManualStep.ManualStepMode)
            {
                case StepMode.FormalAtmRef:
                case StepMode.PostAtmRef:
                case StepMode.Value:
                    {
                        var stepValue = Math.Round(PressureUnit.ConvertFromKPa(conf.ValueModeStepValueKPa, control.PressureUnit), control.Decimals);
                        if ((control.TargetPressure + stepValue) > setpointRangeInfo.Urv)
                        {
                            return new NngResultModel(false, APIResultCode.ManualStep_ReachedUpper);
                        }
                        ret = ((ValueStep)ServiceManager.ManualStep.ManualStep)
                            .SetCurrent(control.PressureUnit, control.TargetPressure)
                            .SetStep(stepValue).MoveToTheNext();
                    }
                    break;
                default:
                    break;
            }
            return new NngResultModel(ret);
        }

        /// <summary>
        /// Switches the manual step mode by integer. The live manual step manager is rebuilt from
        /// the updated config before that config is saved, so later step requests use the new mode.
        /// </summary>
        private static NngBooleanModel SetManualStepMode(NngCommMsg msg)
        {
            var conf = UserConfigManager.GetControllerManualStepConfig();
            var control = ServiceManager.Controller;
            var param = msg.GetNngModel<NngIntgerModel>();
            // The integer is parsed through its text form, and any number parses that way, so
            // IsDefined is what rejects unknown modes.
            if (Enum.TryParse(param.IntgerValue.ToString(), out StepMode stepMode) && Enum.IsDefined(stepMode))
            {
                conf.ManualStepMode = stepMode;
                ServiceManager.ManualStep = ManualStepConfigHelper.GetManualStepManager(conf);
                UserConfigManager.SetControllerManualStepConfig(conf);
                return new NngBooleanModel(true);
            }
            return new NngBooleanModel(false);
        }

        private static NngBooleanModel SetProcessDiagnosticItem(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngByteModel>();
            // The requested byte is passed straight to the liquid board command, and its result is
            // returned.
            var ret = LiquidControlBoard.Commands.SetProcessDiagnosticItem(param.ByteValue);
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Reads the status of a process test chosen by the request byte. For any board other than
        /// a liquid control board, an empty result model is returned.
        /// </summary>
        private static NngProcessDiagnosticMessages GetProcessDiagnosticMessages(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngByteModel>();
            var ret = new NngProcessDiagnosticMessages();
            if (ServiceManager.Controller.Board is LiquidControlBoard)
            {
                ret.DiagnosticResult = LiquidControlBoard.Instance.GetProcessTestStatus((ControllerProcessTestType)param.ByteValue, out var message);
                ret.DiagnosticMessage = message;
            }
            return ret;
        }

        /// <summary>
        /// Reports fan 1's duty ratio and mode. Every running mode other than Normal is reported as
        /// Fixed.
        /// </summary>
        private static NngFanInfo GetFanInfo(NngCommMsg msg)
        {
            var ret = new NngFanInfo();
            FanManager.GetFan1DutyRatio(out float dutyRatio);
            ret.FanRatio = dutyRatio;
            ret.FanRunningMode = FanManager.RunningMode == FanManager.SystemFanRunningMode.Normal ?
                NngFanRunningMode.Normal : NngFanRunningMode.Fixed;
            return ret;
        }

        /// <summary>
        /// Sets the fan running mode first. The duty ratio is applied only if that succeeds, and
        /// its own result becomes the reply.
        /// </summary>
        private static NngBooleanModel SetFanInfo(NngCommMsg msg)
        {
            var param = msg.GetNngModel<NngFanInfo>();
            var fanRunningMode = param.FanRunningMode == NngFanRunningMode.Normal ?
                FanManager.SystemFanRunningMode.Normal : FanManager.SystemFanRunningMode.Fixed;
            if (FanManager.SetRunningMode(fanRunningMode))
            {
                return new NngBooleanModel(FanManager.SetFan1DutyRatio(param.FanRatio));
            }
            return new NngBooleanModel(false);
        }

        /// <summary>
        /// Starts a pressure switch test on whichever board is fitted. The state and mode bytes are
        /// passed through unchanged.
        /// </summary>
        private static NngBooleanModel SetSwitchTest(NngCommMsg arg)
        {
            var param = arg.GetNngModel<NngSwitchTestPara>();
            byte state = param.State;
            byte mode = param.Mode;
            float pressL = 0;
            float pressU = 0;
            float step = 0;
            ControlOption control = ServiceManager.Controller.ControlOption.Clone();
            if (control != null)
            {
                pressL = XConvert.ToFloat(param.PressureLower);
                pressU = XConvert.ToFloat(param.PressureUpper);
                // The step is a tenth of the span: lower 0 and upper 200 give a step of 20. If
                // lower is above upper, the step is negative.
                step = (pressU - pressL) * 0.1f;
                // A liquid control board handles the test on its own instance. Any other board
                // gets the gas control board's parameter command.
                if (ServiceManager.Controller.Board is LiquidControlBoard liquidBoard)
                {
                    return new NngBooleanModel(liquidBoard.SetSwitchTest(state, mode, pressL, pressU, step));
                }
                else
                {
                    return new NngBooleanModel(GasControlBoard.Commands.SetSwichTestParameters(state, mode, pressL, pressU, step));
                }
            }
            return new NngBooleanModel(false);
        }

        /// <summary>
        /// Entry point that wires every message handler group into the reply service.
        /// </summary>
        internal static void Initialize()
        {
            RegisterMessageHandler();
        }

        /// <summary>
        /// Registers each handler group in turn: controller, system, communication,
        /// personalization, remote, module, calibration, extend interface, the auto-step, unit
        /// converter and switch-test apps, the SC handlers, configuration management and
        /// thresholds.
        /// </summary>
        private static void RegisterMessageHandler()
        {
            InitHandler_Controller();
            InitHandler_System();
            InitHandler_Communication();
            InitHandler_Personalization();
            InitHandler_Remote();
            InitHandler_Module();
            InitHandler_Calibration();
            InitHandler_ExtendInterface();
            InitHandler_APP_AutoStep();
            InitHandler_APP_PressureUnitConverter();
            InitHandler_APP_PressureSwitchTest();
            InitializeSCRepMgr();
            InitHandler_ConfigurationManagement();
            InitHandler_SettingThreshold();
        }

        /// <summary>
        /// Maps the extend-interface method names to their handlers: test start and end, digital
        /// output on/off, option reset, and get/set pairs for the CPS, DRV and DO options.
        /// </summary>
        private static void InitHandler_ExtendInterface()
        {
            RepService.RegisterMessageHandler(MethodName.ExtendInterfaceTestStart, ExtendInterfaceTestStart);
            RepService.RegisterMessageHandler(MethodName.ExtendInterfaceTestEnd, ExtendInterfaceTestEnd);
            RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDOIsOn, SetExtendInterfaceDOIsOn);
            RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceOptionReset, SetExtendInterfaceOptionReset);
            RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceCPSOption, GetExtendInterfaceCPSOption);
            RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceCPSOption, SetExtendInterfaceCPSOption);
            RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceDRVOption, GetExtendInterfaceDRVOption);
            RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDRVOption, SetExtendInterfaceDRVOption);
            RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceDOOption, GetExtendInterfaceDOOption);
            RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDOOption, SetExtendInterfaceDOOption);
        }
    }
}
