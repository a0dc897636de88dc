/*
 * Answers NNG requests about controller setup for RepMgr. Each private handler unpacks a typed
 * model from the NngCommMsg, calls the liquid control board commands, the ServiceManager
 * controller or a configuration manager, and wraps the outcome in an NNG business model for the
 * reply. The self-calibration handlers pass calibration type, start flag, role and date to
 * LiquidControlBoard.Commands, mapping the NNG role through GetCalibrationRole. GetRangeInfo and
 * GetNngControlSetupInfo read a clone of the controller's ControlOption, so building a reply
 * leaves the live options untouched. Range selection and volume changes go through the controller
 * first and then write configuration; SetRangeSelectedIndex also stops and reconfigures the
 * auto-step manager around the switch.
 */
using System;
using System.Linq;
using IXVOTRA.BLL.App.Steps.Auto;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Starts or stops a self-calibration of the requested type through the static
        /// LiquidControlBoard.Commands, whatever board is fitted, and returns the command's boolean
        /// as the reply.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetSelfCalibration(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Controller.NngSelfCalibration>();
            var result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.SelfCalibration(model.SelfCalibrationType, model.IsStart, GetCalibrationRole(model.Role));
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel RestoreSelfCalibration(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngIntgerModel>();
            // The integer from the message is cast to byte, so in the default unchecked context
            // only its low 8 bits reach the board; for example, 257 becomes 1.
            var result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.RestoreCalibration((byte)model.IntgerValue);
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetSelfCalibrationDate(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Controller.NngSelfCalibrationDate>();
            // Date.Value throws InvalidOperationException when the request carries no date, so a
            // caller must always send one.
            var result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.SetSelfCalibrationDate(model.SelfCalibrationType, GetCalibrationRole(model.Role), model.Date.Value);
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        private static IXVOTRA.NngComm.BusinessModel.Controller.NngSelfCalibrationDate GetSelfCalibrationDate(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Controller.NngSelfCalibrationDate>();
            // The request model supplies only the calibration type and role; the reply is a new
            // NngSelfCalibrationDate built from the date alone.
            var result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.GetSelfCalibrationDate(model.SelfCalibrationType, GetCalibrationRole(model.Role), out DateTime time);
            // When the board read fails, the reply carries null rather than whatever was left in
            // the out value, so a client can tell "no date read" from a real date.
            DateTime? date = result ? time : null;
            return new IXVOTRA.NngComm.BusinessModel.Controller.NngSelfCalibrationDate(date);
        }

        /// <summary>
        /// Used by the set, set-date and get-date handlers, so all three translate roles the same
        /// way.
        /// </summary>
        private static Xmas12.Core.CalibrationRole GetCalibrationRole(IXVOTRA.Common.Enum.NngCalibrationRole nngRole)
        {
            // Every role other than User maps to FACTORY.
            return nngRole == IXVOTRA.Common.Enum.NngCalibrationRole.User ? Xmas12.Core.CalibrationRole.OWNER : Xmas12.Core.CalibrationRole.FACTORY;
        }

        /// <summary>
        /// Groups the selectable control ranges by pressure module. A liquid board reports its PMH
        /// module and the first external module as ExtA; a gas board reports PMH and PML. A module
        /// that is offline is left out. Any other board type gets a reply holding only the mode and
        /// the selected index.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngControlRangeInfo GetRangeInfo(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            IXVOTRA.NngComm.BusinessModel.NngControlRangeInfo result = new IXVOTRA.NngComm.BusinessModel.NngControlRangeInfo();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            result.Mode = opt.RangeSelectionMode;
            // The selection is recorded as a LogicalId, and each range entry compares against it
            // to set IsSelected.
            result.SelectedControlRangeIndex = ServiceManager.Controller.SelectedControllingFuncItem.LogicalId;
            var board = ServiceManager.Controller.Board;
            if (board is IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard liquidBoard)
            {
                if (liquidBoard.IPMH.IsOnline)
                {
                    var ipm = new IXVOTRA.NngComm.BusinessModel.NngControlPM();
                    ipm.BoardPMType = Common.Enum.BoardPMType.PMH;
                    // An item belongs to a module when its channel's module Id matches the
                    // module's Id; each matching item yields exactly one range entry.
                    var items = ServiceManager.Controller.ControlableFuncItems.Where(o => o.Channel.Module.Id == liquidBoard.IPMH.Id);
                    foreach (var item in items)
                    {
                        var range = new IXVOTRA.NngComm.BusinessModel.NngControlPMRange();
                        range.RangeId = item.Id.ToString();
                        range.RangeText = item.RangeText;
                        range.RangeTextWithoutUnit = item.RangeTextWithoutUnit;
                        range.UnitText = item.PUnit.Name;
                        // RangeIndex is the last decimal digit of LogicalId. For example,
                        // LogicalId 23 gives RangeIndex 3 and the name "R3", while
                        // ControlRangeIndex keeps the full 23 that SetRangeSelectedIndex expects.
                        range.RangeIndex = item.LogicalId % 10;
                        range.RangeIndexName = $"R{range.RangeIndex}";
                        range.IsSelected = result.SelectedControlRangeIndex == item.LogicalId;
                        range.ControlRangeIndex = item.LogicalId;
                        ipm.Ranges.Add(range);
                    }
                    result.Modules.Add(ipm);
                }
                if (liquidBoard.IsExternalModuleOnline)
                {
                    var epm = new IXVOTRA.NngComm.BusinessModel.NngControlPM();
                    epm.BoardPMType = IXVOTRA.Common.Enum.BoardPMType.ExtA;
                    // Only ExternalModules[0] is listed, which relies on that list having at least
                    // one entry whenever IsExternalModuleOnline is true.
                    var items = ServiceManager.Controller.ControlableFuncItems.Where(o => o.Channel.Module.Id == liquidBoard.ExternalModules[0].Id);
                    foreach (var item in items)
                    {
                        var range = new IXVOTRA.NngComm.BusinessModel.NngControlPMRange();
                        range.RangeId = item.Id.ToString();
                        range.RangeText = item.RangeText;
                        range.RangeTextWithoutUnit = item.RangeTextWithoutUnit;
                        range.UnitText = item.PUnit.Name;
                        range.RangeIndex = item.LogicalId % 10;
                        range.RangeIndexName = $"R{range.RangeIndex}";
                        range.IsSelected = result.SelectedControlRangeIndex == item.LogicalId;
                        range.ControlRangeIndex = item.LogicalId;
                        epm.Ranges.Add(range);
                    }
                    result.Modules.Add(epm);
                }
            }
            else if (board is IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard gasBoard)
            {
                if (gasBoard.IPMH.IsOnline)
                {
                    var ipm = new IXVOTRA.NngComm.BusinessModel.NngControlPM();
                    ipm.BoardPMType = IXVOTRA.Common.Enum.BoardPMType.PMH;
                    var items = ServiceManager.Controller.ControlableFuncItems.Where(o => o.Channel.Module.Id == gasBoard.IPMH.Id);
                    foreach (var item in items)
                    {
                        var range = new IXVOTRA.NngComm.BusinessModel.NngControlPMRange();
                        range.RangeId = item.Id.ToString();
                        range.RangeText = item.RangeText;
                        range.RangeTextWithoutUnit = item.RangeTextWithoutUnit;
                        range.UnitText = item.PUnit.Name;
                        range.RangeIndex = item.LogicalId % 10;
                        range.RangeIndexName = $"R{range.RangeIndex}";
                        range.IsSelected = result.SelectedControlRangeIndex == item.LogicalId;
                        range.ControlRangeIndex = item.LogicalId;
                        ipm.Ranges.Add(range);
                    }
                    result.Modules.Add(ipm);
                }
                // On gas boards the PML module takes the place of the external module; its items
                // are mapped exactly as for PMH.
                if (gasBoard.IPML.IsOnline)
                {
                    var ipm = new IXVOTRA.NngComm.BusinessModel.NngControlPM();
                    ipm.BoardPMType = IXVOTRA.Common.Enum.BoardPMType.PML;
                    var items = ServiceManager.Controller.ControlableFuncItems.Where(o => o.Channel.Module.Id == gasBoard.IPML.Id);
                    foreach (var item in items)
                    {
                        var range = new IXVOTRA.NngComm.BusinessModel.NngControlPMRange();
                        range.RangeId = item.Id.ToString();
                        range.RangeText = item.RangeText;
                        range.RangeTextWithoutUnit = item.RangeTextWithoutUnit;
                        range.UnitText = item.PUnit.Name;
                        range.RangeIndex = item.LogicalId % 10;
                        range.RangeIndexName = $"R{range.RangeIndex}";
                        range.IsSelected = result.SelectedControlRangeIndex == item.LogicalId;
                        range.ControlRangeIndex = item.LogicalId;
                        ipm.Ranges.Add(range);
                    }
                    result.Modules.Add(ipm);
                }
            }
            return result;
        }

        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetRangeSelectedIndex(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            bool result = false;
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngIntgerModel>();

            // The integer in the message is taken as a LogicalId, and the overload below does all
            // the work.
            result = SetRangeSelectedIndex(model.IntgerValue);

            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }
        /// <summary>
        /// Returns false, and saves nothing, when no controllable item has this LogicalId. It
        /// returns true early, changing and saving nothing, when the item is already selected or
        /// when range selection is Auto. In Auto, a gas board always returns here, and a liquid
        /// board does so only when the item sits on the same module as the current selection.
        /// </summary>
        internal static bool SetRangeSelectedIndex(int LogicalId)
        {
            bool result = false;
            var item = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == LogicalId);
            if (item != null)
            {
                if (ServiceManager.Controller.SelectedControllingFuncItem.Id == item.Id)
                {
                    return true;
                }
                if (ServiceManager.Controller.ControlOption.RangeSelectionMode == IXVOTRA.Common.Enum.RangeSelectionMode.Auto)
                {
                    if (ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        if (item.Channel.Module.Id == ServiceManager.Controller.SelectedControllingFuncItem.Channel.Module.Id)
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }

                // Stops the auto-step manager before the controlled item changes, so no automatic
                // step keeps running against the old range.
                if (AutoStepManager.Instance.RunningState != Common.Enum.AutoStepRunningState.Stopped || AutoStepManager.Instance.RunningState != Common.Enum.AutoStepRunningState.Unkown)
                {
                    AutoStepManager.Instance.Stop();
                }

                if (ServiceManager.Controller.SelectedControllingFuncItem.Id != item.Id)
                {
                    // SetMeasure is called on the controller before the switch. The return value
                    // of SetSelectedPressureFunctionItem then becomes the method's result.
                    ServiceManager.Controller.SetMeasure();
                    result = ServiceManager.Controller.SetSelectedPressureFunctionItem(item);
                    if (result)
                    {
                        // Only after a successful switch is the setpoint range for the new item
                        // computed and combined with the stored auto-step config, so auto steps
                        // take that new range from then on.
                        var rangeSetting = ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(item);
                        AutoStepManager.Instance.SetOption(ConfigHelper.AutoStepConfigHelper.ConvertAutoStepOption(ConfigCenter.UserConfigManager.GetAutoStepConfig(), rangeSetting));
                    }
                }
                else
                {
                    result = true;
                }
                // Runs after either branch once the item exists and no early return happened,
                // including when SetSelectedPressureFunctionItem returned false.
                ConfigHelper.ControllerConfigHelper.SaveRangeSlectionConfig(LogicalId);
            }

            return result;
        }

        private static IXVOTRA.NngComm.BusinessModel.Controller.NngControlSetupInfo GetControlSetupInfo(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            // The message content is not read; every request gets the same snapshot.
            return GetNngControlSetupInfo();
        }

        /// <summary>
        /// Collects every control setting in one reply. Values stored in kPa are converted to the
        /// controller's current pressure unit. Rates are further converted from per-second to the
        /// user's rate unit, and most bounds come from the special board feature config.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.Controller.NngControlSetupInfo GetNngControlSetupInfo()
        {
            IXVOTRA.NngComm.BusinessModel.Controller.NngControlSetupInfo result = new IXVOTRA.NngComm.BusinessModel.Controller.NngControlSetupInfo();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            var pUnit = ServiceManager.Controller.PressureUnit;
            var unitName = ServiceManager.Controller.PressureUnitName;
            var pType = opt.PressureType;

            var config = ConfigCenter.UserConfigManager.GetPersonalizationConfig();
            var specConfig = ConfigHelper.ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            result.PType = pType;
            var productConfig = ConfigCenter.MfrConfigManager.GetProductFeatureConfig();
            // This is the same test GetEnableSetPType uses: the product must support changing
            // pressure type and the ATM reference module must be online.
            if (productConfig.IsSupportPressureTypeChange && ServiceManager.Controller.Board.ATMRefModule.IsOnline)
            {
                result.EnableSetPType = true;
            }
            result.ControllerMode = opt.ControllerMode;
            result.RangeSelectionMode = opt.RangeSelectionMode;

            result.Decimals = ServiceManager.Controller.Decimals;
            result.ZeroPointCtrlStrategy = opt.ZeroPointCtrlStrategy;
            result.ControlSlewRate = new IXVOTRA.NngComm.BusinessModel.Controller.NngSlewRate();
            // SlewRateType 0 means the maximum rate is enabled; 1 means the option's own rate
            // applies.
            result.ControlSlewRate.SlewRateType = (byte)(opt.ControlSlewRateOption.MaxRateEnable ? 0 : 1);
            var scRateConfig = ConfigCenter.UserConfigManager.GetControllerSlewRateConfig();
            // With the maximum rate enabled the value comes from the user's slew-rate config;
            // otherwise it comes from the option's internal-calculation rate. Both are kPa per
            // second.
            var scRateInkPA = opt.ControlSlewRateOption.MaxRateEnable ? scRateConfig.SlewRatekPaPerSeconds : opt.ControlSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;
            // First kPa/s becomes the pressure unit per second, then the time base moves from
            // per-second to config.RUnit. SlewRateValuePerSecond below keeps the per-second
            // figure.
            result.ControlSlewRate.SlewRateValuePerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(scRateInkPA, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);
            result.ControlSlewRate.SlewRateValuePerTimeText = Xmas12.DotNetEx.XConvert.ToString(result.ControlSlewRate.SlewRateValuePerTime, result.Decimals, true);
            result.ControlSlewRate.SlewRateValuePerSecond = Xmas12.Core.PressureUnit.ConvertFromKPa(scRateInkPA, pUnit);
            result.ControlSlewRate.ControlPressureRateLowerPerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.ControlRateLower_kPaPreSecond, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);
            result.ControlSlewRate.ControlPressureRateUpperPerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.ControlRateUpper_kPaPreSecond, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);

            result.ControlSlewRate.PressureUnitId = pUnit.Id;
            result.ControlSlewRate.PressureUnitText = pUnit.Name;
            result.ControlSlewRate.RateUnitId = config.RUnit.Id;
            result.ControlSlewRate.RateUnitText = config.RUnit.Name;
            // Every "1" character is removed from the rate unit name before it is appended to the
            // pressure unit name.
            result.ControlSlewRate.UnitText = pUnit.Name + config.RUnit.Name.Replace("1", "");

            // The vent slew rate is filled only for non-liquid boards; on liquid boards
            // VentSlewRate stays as the model leaves it. The vent rate reuses the control-rate
            // bounds from specConfig.
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                result.VentSlewRate = new IXVOTRA.NngComm.BusinessModel.Controller.NngSlewRate();
                result.VentSlewRate.SlewRateType = (byte)(opt.VentSlewRateOption.MaxRateEnable ? 0 : 1);
                var rateConfig = ConfigCenter.UserConfigManager.GetVentSlewRateConfig();
                var rateInkPA = opt.VentSlewRateOption.MaxRateEnable ? rateConfig.SlewRatekPaPerSeconds : opt.VentSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;
                result.VentSlewRate.SlewRateValuePerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(rateInkPA, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);
                result.VentSlewRate.SlewRateValuePerTimeText = Xmas12.DotNetEx.XConvert.ToString(result.VentSlewRate.SlewRateValuePerTime, result.Decimals, true);
                result.VentSlewRate.SlewRateValuePerSecond = Xmas12.Core.PressureUnit.ConvertFromKPa(rateInkPA, pUnit);
                result.VentSlewRate.ControlPressureRateLowerPerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.ControlRateLower_kPaPreSecond, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);
                result.VentSlewRate.ControlPressureRateUpperPerTime = Xmas12.Core.Units.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.ControlRateUpper_kPaPreSecond, pUnit), Xmas12.Core.RateUnit._1_s, config.RUnit);
                result.VentSlewRate.PressureUnitId = pUnit.Id;
                result.VentSlewRate.PressureUnitText = pUnit.Name;
                result.VentSlewRate.RateUnitId = config.RUnit.Id;
                result.VentSlewRate.RateUnitText = config.RUnit.Name;
                result.VentSlewRate.UnitText = pUnit.Name + config.RUnit.Name.Replace("1", "");

            }
            result.VentPressure = new IXVOTRA.NngComm.BusinessModel.Controller.NngVentPressure();
            result.VentPressure.PType = pType;
            var ventPkPV = opt.AutoVentPressurekPa;
            // For gauge pressure type, 100 kPa is added before conversion. For example, a stored
            // 20 kPa becomes 120 kPa and is then converted to pUnit.
            if (pType == Xmas12.Core.PressureType.Gauge)
                ventPkPV += 100;
            result.VentPressure.VentPressureValue = Xmas12.Core.PressureUnit.ConvertFromKPa(ventPkPV, pUnit);
            result.VentPressure.VentPressureValueText = Xmas12.DotNetEx.XConvert.ToString(result.VentPressure.VentPressureValue, result.Decimals, true);
            result.VentPressure.UnitId = pUnit.Id;
            result.VentPressure.UnitText = unitName;

            // ventPkPVUpper holds VentPressureLower_KPa and feeds VentPressureLower below, while
            // ventPkPVLower feeds VentPressureUpper. Each value therefore reaches the like-named
            // result field, each with the same gauge offset.
            var ventPkPVUpper = specConfig.VentPressureLower_KPa;
            var ventPkPVLower = specConfig.VentPressureUpper_KPa;
            if (pType == Xmas12.Core.PressureType.Gauge)
            {
                ventPkPVUpper += 100;
                ventPkPVLower += 100;
            }

            // The bounds are rounded to Decimals, whereas VentPressureValue above stays unrounded
            // and only its text is formatted.
            result.VentPressure.VentPressureLower = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(ventPkPVUpper, pUnit), result.Decimals);
            result.VentPressure.VentPressureUpper = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(ventPkPVLower, pUnit), result.Decimals);

            result.Stability = new IXVOTRA.NngComm.BusinessModel.Controller.NngStability();
            result.Stability.IsStabilityValueInPercent = opt.StabilityOption.IsStabilityValueInPercent;
            result.Stability.StabilityValueInPercent = opt.StabilityOption.StablilityToleranceByFSPercent;
            result.Stability.StabilityValueInPercentLower = specConfig.StabilityInPercentLower;
            result.Stability.StabilityValueInPercentUpper = specConfig.StabilityInPercentUpper;
            // The single-sided stability value and its bounds are converted from kPa and rounded.
            // The percent values and the seconds bounds pass through unconverted.
            result.Stability.StabilityValue = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(opt.StabilityOption.StablilityValuekPaInSingleSide, pUnit), result.Decimals);
            result.Stability.StabilityValueLower = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.StabilityValueInSingleSideLower_kPa, pUnit), result.Decimals);
            result.Stability.StabilityValueUpper = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(specConfig.StabilityValueInSingleSideUpper_kPa, pUnit), result.Decimals);
            result.Stability.StabilityUnitId = pUnit.Id;
            result.Stability.StabilityUnitText = pUnit.Name;
            result.Stability.StabilityTime = opt.StabilityOption.StabilityTimeSeconds;
            result.Stability.StabilitySecondLower = specConfig.StabilitySecondLower;
            result.Stability.StabilitySecondUpper = specConfig.StabilitySecondUpper;
            result.TargetLimit = new IXVOTRA.NngComm.BusinessModel.Controller.NngTargetLimit();
            result.TargetLimit.Enabled = opt.SetpointLimits.Enabled;
            // GetLowerValue and GetUpperValue pick the value for the current pressure type. The
            // texts are formatted with the controller's Digits and Decimals rather than the
            // Decimals-and-true form used elsewhere.
            result.TargetLimit.Lrv = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.GetLowerValue(pType), pUnit);
            result.TargetLimit.LrvText = Xmas12.DotNetEx.XConvert.ToString(result.TargetLimit.Lrv, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals, 7);
            result.TargetLimit.Urv = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.GetUpperValue(pType), pUnit);
            result.TargetLimit.UrvText = Xmas12.DotNetEx.XConvert.ToString(result.TargetLimit.Urv, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals, 7);
            result.TargetLimit.UnitId = pUnit.Id;
            result.TargetLimit.UnitText = unitName;
            result.TargetLimit.PType = pType;

            // These bounds are read from SetpointLimits.Option for the current pressure type,
            // separately from the Lrv and Urv values above.
            result.TargetLimit.LowerLimit = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.Option.GetLowerLimitValue(pType), pUnit);
            result.TargetLimit.LowerLimitText = Xmas12.DotNetEx.XConvert.ToString(result.TargetLimit.LowerLimit, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals, 7);
            result.TargetLimit.UpperLimit = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.Option.GetUpperLimitValue(pType), pUnit);
            result.TargetLimit.UpperLimitText = Xmas12.DotNetEx.XConvert.ToString(result.TargetLimit.UpperLimit, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals, 7);
            result.IsAutoZero = opt.IsAutoZero;
            // Height, density and gravity are passed through from the user config unconverted;
            // only temperature is converted.
            var config1 = ConfigCenter.UserConfigManager.GetHeightCorrectionConfig();
            IXVOTRA.NngComm.BusinessModel.Controller.NngHeightCorrection hc = new IXVOTRA.NngComm.BusinessModel.Controller.NngHeightCorrection();
            hc.Enabled = config1.Enable;
            hc.IsMetric = config1.UnitsType == Xmas12.Business.Config.UnitsType.METRIC;
            hc.Height = config1.Height;
            hc.Density = config1.Density;
            hc.Gravity = config1.Gravity;
            // The personalization config is read again here; its TUnit drives every temperature
            // conversion below.
            var config2 = ConfigCenter.UserConfigManager.GetPersonalizationConfig();
            hc.Temperature_Celsius = config1.TemperatureValue;
            hc.Temperature = Xmas12.Core.TemperatureUnit.ConvertFromCelsius(config1.TemperatureValue, config2.TUnit);
            // The allowed temperature range is fixed at 0 to 50 degrees Celsius, converted to
            // TUnit and rounded to 2 decimals.
            hc.TemperatureLowerLimit = Math.Round(Xmas12.Core.TemperatureUnit.ConvertFromCelsius(0, config2.TUnit), 2);
            hc.TemperatureUpperLimit = Math.Round(Xmas12.Core.TemperatureUnit.ConvertFromCelsius(50, config2.TUnit), 2);
            hc.TemperatureUnitId = config2.TUnit.Id;
            hc.TemperatureUnitText = config2.TUnit.Name;
            result.HeightCorrection = hc;

            var tare = new IXVOTRA.NngComm.BusinessModel.Controller.NngTare();
            var tareConfig = ConfigCenter.UserConfigManager.GetTareConfig();
            tare.Enabled = tareConfig.Enable;
            // The tare is stored in kPa and converted to pUnit. Unlike the vent pressure, no gauge
            // offset is added.
            tare.TareValue = Xmas12.Core.PressureUnit.ConvertFromKPa(tareConfig.TareValue, pUnit);
            tare.TareValueText = Xmas12.DotNetEx.XConvert.ToString(tare.TareValue, result.Decimals, true);
            tare.TareUnitId = pUnit.Id;
            tare.TareUnitText = unitName;
            result.Tare = tare;

            var volumeConfig = new IXVOTRA.NngComm.BusinessModel.Controller.NngVolumeOption();

            // Manual volume type is reported as fixed, and the int cast drops any fractional part
            // of VolumeML_Fixed.
            volumeConfig.VolumeTypeIsFixed = opt.VolumeType == IXVOTRA.Common.Enum.VesselVolumeType.Manual;
            volumeConfig.VolumeML = (int)opt.VolumeML_Fixed;
            result.VolumeOption = volumeConfig;
            return result;
        }
        /// <summary>
        /// Lets a client query the pressure-type-change flag alone, using the same test as the
        /// setup snapshot.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel GetEnableSetPType(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            bool result = false;
            var productConfig = ConfigCenter.MfrConfigManager.GetProductFeatureConfig();
            if (productConfig.IsSupportPressureTypeChange && ServiceManager.Controller.Board.ATMRefModule.IsOnline)
            {
                result = true;
            }
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        /// <summary>
        /// Edits a clone of ControlOption and applies it through SetControlOption, so nothing
        /// changes unless the controller accepts the whole option. This is the reverse of the
        /// mapping in GetNngControlSetupInfo.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetVolumeOption(Xmas12.Message.NNG.CommMsg.NngCommMsg msg)
        {
            var model = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Controller.NngVolumeOption>();
            var opt = ServiceManager.Controller.ControlOption.Clone();
            opt.VolumeType = model.VolumeTypeIsFixed ? IXVOTRA.Common.Enum.VesselVolumeType.Manual : IXVOTRA.Common.Enum.VesselVolumeType.Adaption;
            opt.VolumeML_Fixed = model.VolumeML;
            var result = false;
            result = ServiceManager.Controller.SetControlOption(opt);
            if (result)
            {
                // SaveVolumeOptionConfig takes no arguments and is called only after
                // SetControlOption succeeded; a rejected option is never saved.
                ConfigHelper.ControllerConfigHelper.SaveVolumeOptionConfig();
            }
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }
    }
}
