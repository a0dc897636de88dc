/*
 * Serves the auto-step feature over the message service. Handlers registered under method names
 * read, edit and save the auto-step settings, and drive the shared AutoStepManager singleton
 * through start, pause, continue, stop and point-by-point moves. SetAutoStepOption and
 * SetCustomAutoStepPoints convert incoming values to kPa and save them to the user auto-step
 * config. GetAutoStepSettting and GetCalculateAutoStepPoints convert ranges back into a display
 * unit, clamp them to the controller's setpoint range, and build the point list through
 * GetNngAutoStepPointCollections. EnterAutoStep and ExitAutoStep set and clear the ServiceManager
 * running flag.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using Xmas12.Core;
using Xmas12.DotNetEx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
    /// <summary>
    /// Binds each auto-step method name to its handler. Each handler takes the incoming message and
    /// returns a result model.
    /// </summary>
    private static void InitHandler_APP_AutoStep()
    {
        RepService.RegisterMessageHandler(MethodName.EnterAutoStep, EnterAutoStep);
        RepService.RegisterMessageHandler(MethodName.ExitAutoStep, ExitAutoStep);
        RepService.RegisterMessageHandler(MethodName.GetAutoStepSettting, GetAutoStepSettting);
        RepService.RegisterMessageHandler(MethodName.SetAutoStepOption, SetAutoStepOption);
        RepService.RegisterMessageHandler(MethodName.AutoStepStart, AutoStepStart);
        RepService.RegisterMessageHandler(MethodName.AutoStepPause, AutoStepPause);
        RepService.RegisterMessageHandler(MethodName.AutoStepContinue, AutoStepContinue);
        RepService.RegisterMessageHandler(MethodName.AutoStepStop, AutoStepStop);
        RepService.RegisterMessageHandler(MethodName.AutoStepPrevious, AutoStepPrevious);
        RepService.RegisterMessageHandler(MethodName.AutoStepNext, AutoStepNext);
        RepService.RegisterMessageHandler(MethodName.GetCalculateAutoStepPoints, GetCalculateAutoStepPoints);
        RepService.RegisterMessageHandler(MethodName.SetCustomAutoStepPoints, SetCustomAutoStepPoints);
    }

    /// <summary>
    /// 进入自动调节
    /// </summary>
    private static NngBooleanModel EnterAutoStep(NngCommMsg msg)
    {
        // Any state other than Stopped or Finished counts as an active run, so a running or paused
        // run is stopped before the config is reloaded.
        if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Stopped && AutoStepManager.Instance.RunningState != AutoStepRunningState.Finished)
        {
            AutoStepManager.Instance.Stop();
        }

        AutoStepConfigHelper.LoadAutoStepConfig();

        // The flag stays set until ExitAutoStep clears it. Neither handler checks the current
        // value, so repeated Enter or Exit calls simply report true.
        ServiceManager.IsAutoStepRunning = true;

        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 退出自动调节
    /// </summary>
    private static NngBooleanModel ExitAutoStep(NngCommMsg msg)
    {
        ServiceManager.IsAutoStepRunning = false;
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 获取自动调节设置
    /// </summary>
    private static NngAutoStepSettting GetAutoStepSettting(NngCommMsg msg)
    {
        // The reply draws on three sources: controller range and unit data, the live
        // AutoStepManager option, and the saved config for point count, percent and step value.
        var result = new NngAutoStepSettting();
        var autoStepOption = new NngAutoStepOption();

        var cfg = UserConfigManager.GetAutoStepConfig();
        var pUnit = ServiceManager.Controller.PressureUnit;
        var option = AutoStepManager.Instance.Option;

        // 控制器量程
        autoStepOption.RangeSelectionMode = ServiceManager.Controller.ControlOption.RangeSelectionMode;
        autoStepOption.SelectedRangeLogicalId = ServiceManager.Controller.SelectedControllingFuncItem.LogicalId;
        autoStepOption.Digits = ServiceManager.Controller.Digits;
        autoStepOption.Decimals = ServiceManager.Controller.Decimals;
        autoStepOption.PUnitId = pUnit.Id;
        autoStepOption.PUnitName = ServiceManager.Controller.PressureUnitName;
        autoStepOption.PType = ServiceManager.Controller.PressureType;
        autoStepOption.TravelMode = option.TravelMode;
        autoStepOption.Cycles = option.Cycles;
        autoStepOption.DwellTimeSeconds = option.DwellTimeSeconds;
        autoStepOption.CyclesIntervalTimeSeconds = option.CyclesIntervalTimeSeconds;
        autoStepOption.StepMode = option.StepMode;
        var controlSetpointRangeInfo = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
        // The control range is the selected item's setpoint range without setpoint limits. It is
        // converted from the range's own unit into the controller's pressure unit and rounded to
        // the controller's decimals.
        autoStepOption.ControlRangeLower = Math.Round(Unit.Convert(controlSetpointRangeInfo.LrvWithoutSetpointLimit, controlSetpointRangeInfo.PUnit, pUnit),
            autoStepOption.Decimals);
        autoStepOption.ControlRangeUpper = Math.Round(Unit.Convert(controlSetpointRangeInfo.UrvWithouSetpointLimit, controlSetpointRangeInfo.PUnit, pUnit),
            autoStepOption.Decimals);
        autoStepOption.RangeLower = Math.Round(Unit.Convert(option.RangeLower, option.RangeUnit, ServiceManager.Controller.PressureUnit), autoStepOption.Decimals);
        autoStepOption.RangeUpper = Math.Round(Unit.Convert(option.RangeUpper, option.RangeUnit, ServiceManager.Controller.PressureUnit), autoStepOption.Decimals);
        // The option's range is clamped into the control range. For example, a control range of 0
        // to 600 and an option range of -50 to 700 give 0 to 600.
        if (autoStepOption.RangeLower.IsLess(autoStepOption.ControlRangeLower)) autoStepOption.RangeLower = autoStepOption.ControlRangeLower;
        if (autoStepOption.RangeUpper.IsGreater(autoStepOption.ControlRangeUpper)) autoStepOption.RangeUpper = autoStepOption.ControlRangeUpper;

        autoStepOption.PointCount = cfg.PointCount;
        autoStepOption.PercentValue = cfg.PercentValue;
        // The saved step is in kPa. It is converted to the display unit and then held between one
        // twentieth of the range span and the whole span.
        autoStepOption.StepValue = Math.Round(PressureUnit.ConvertFromKPa(cfg.StepValue_kPa, pUnit), autoStepOption.Decimals);
        var difference = autoStepOption.RangeUpper - autoStepOption.RangeLower;
        // Example: a range of 0 to 200 has a span of 200, so a saved step of 5 is raised to 10,
        // and a step of 250 is cut to 200 below.
        var medive = difference / 20.0;
        if (autoStepOption.StepValue.IsLess(medive))
        {
            autoStepOption.StepValue = Math.Round(medive, autoStepOption.Decimals);
        }
        if (autoStepOption.StepValue.IsGreater(difference))
        {
            autoStepOption.StepValue = Math.Round(difference, autoStepOption.Decimals);
        }

        result.AutoStepOption = autoStepOption;
        result.AutoStepPoints.Points = new List<NngAutoStepPoint>();

        // Points are built over the clamped range. Only Value mode uses the bounded step computed
        // above; the other modes pass the option's own StepValue unchanged.
        result.AutoStepPoints = GetNngAutoStepPointCollections(option.StepMode, pUnit.Id,
            autoStepOption.RangeLower, autoStepOption.RangeUpper, option.StepMode == StepMode.Value ? autoStepOption.StepValue : option.StepValue);

        return result;
    }

    /// <summary>
    /// 设置自动调节选项
    /// </summary>
    private static NngBooleanModel SetAutoStepOption(NngCommMsg msg)
    {
        var result = false;
        var para = msg.GetNngModel<NngAutoStepOption>();

        // Range selection mode and selected range are applied to the controller only when they
        // differ. A failure in either returns false before any config is touched.
        if (para.RangeSelectionMode != ServiceManager.Controller.ControlOption.RangeSelectionMode)
        {
            if (!SetRangeSelectionMode(para.RangeSelectionMode))
                return new NngBooleanModel(false);
        }

        if (para.SelectedRangeLogicalId != ServiceManager.Controller.SelectedControllingFuncItem.LogicalId)
        {
            if (!SetRangeSelectedIndex(para.SelectedRangeLogicalId))
                return new NngBooleanModel(false);
        }

        // The item is looked up by the requested id rather than the controller's current
        // selection, so an id that no controllable item carries returns false.
        var item = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == para.SelectedRangeLogicalId);
        if (item is null) return new NngBooleanModel(false);

        var pType = ServiceManager.Controller.ControlOption.PressureType;
        var decimals = ServiceManager.Controller.Decimals;

        var cfg = UserConfigManager.GetAutoStepConfig();
        cfg.StepMode = para.StepMode;
        cfg.TravelMode = para.TravelMode;
        cfg.Cycles = para.Cycles;
        cfg.DwellTimeSeconds = para.DwellTimeSeconds;
        cfg.CyclesIntervalTimeSeconds = para.CyclesIntervalTimeSeconds;
        // Convert to kpa
        var unit = (PressureUnit)Units.GetUnitById(para.PUnitId)!;
        var rangeLower = Math.Round(PressureUnit.ConverttoKPa(para.RangeLower, unit), decimals);
        var rangeUpper = Math.Round(PressureUnit.ConverttoKPa(para.RangeUpper, unit), decimals);
        // For gauge pressure both range ends are saved 100 kPa lower, after rounding.
        // SetCustomAutoStepPoints subtracts the same offset from custom points, and the custom
        // branch of GetNngAutoStepPointCollections adds it back.
        if (pType == PressureType.Gauge)
        {
            rangeLower -= 100; // 0.1
            rangeUpper -= 100;
        }
        cfg.RangeLower_kPa = rangeLower;
        cfg.RangeUpper_kPa = rangeUpper;

        cfg.PointCount = para.PointCount;
        cfg.PercentValue = para.PercentValue;
        // The step value gets no gauge offset, unlike the range ends.
        cfg.StepValue_kPa = Math.Round(PressureUnit.ConverttoKPa(para.StepValue, unit), decimals);

        // Update AutoStepManager option
        var autoStepOption = AutoStepConfigHelper.ConvertAutoStepOption(cfg, ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(item));
        // The manager option is built from the updated config and the requested item's setpoint
        // range, and applied before the config is saved. If SetOption throws, nothing is saved.
        AutoStepManager.Instance.SetOption(autoStepOption);

        UserConfigManager.SetAutoStepConfig(cfg);

        result = true;
        return new NngBooleanModel(result);
    }

    /// <summary>
    /// Start
    /// </summary>
    private static NngResultModel AutoStepStart(NngCommMsg msg)
    {
        // Start is refused with AutoStep_NoAvailablePoint when the running info holds no step
        // points. This reply carries a code, unlike the boolean replies.
        if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
        {
            return new NngResultModel(false, APIResultCode.AutoStep_NoAvailablePoint);
        }
        AutoStepManager.Instance.Start();
        return new NngResultModel(true);
    }

    /// <summary>
    /// Next
    /// </summary>
    private static NngBooleanModel AutoStepNext(NngCommMsg msg)
    {
        // Next is accepted only while running or paused. Other states, and an empty point list,
        // return false.
        if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Pausing
             && AutoStepManager.Instance.RunningState != AutoStepRunningState.Running)
        {
            return new NngBooleanModel(false);
        }
        if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
        {
            return new NngBooleanModel(false);
        }

        var cycles = AutoStepManager.Instance.RunningInfo.Cycles;
        var cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
        var stepPointsIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
        var stepPointsCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;
        // At the last point of the last cycle the move is skipped but true is still returned.
        // Example: Cycles 3, CycleIndex 2 and StepPointsIndex 4 of 5 points is the end. With
        // Cycles 0 this test never matches, so Next always moves on.
        if ((cycles != 0) && (cycleIndex >= cycles - 1) && stepPointsIndex >= stepPointsCount - 1)
        {
            return new NngBooleanModel(true);
        }

        // A paused run is continued before the move, so Next also resumes it.
        if (AutoStepManager.Instance.RunningState == AutoStepRunningState.Pausing)
        {
            AutoStepManager.Instance.Continue();
        }
        AutoStepManager.Instance.MoveToTheNextPoint();
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// Previous
    /// </summary>
    private static NngBooleanModel AutoStepPrevious(NngCommMsg msg)
    {
        if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Pausing
            && AutoStepManager.Instance.RunningState != AutoStepRunningState.Running)
        {
            return new NngBooleanModel(false);
        }
        if (AutoStepManager.Instance.RunningInfo.StepPoints.Count < 1)
        {
            return new NngBooleanModel(false);
        }

        var cycles = AutoStepManager.Instance.RunningInfo.Cycles;
        var cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
        var stepPointsIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
        var stepPointsCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;

        // At the first point of the first cycle nothing comes before it, so true is returned
        // without moving.
        if (stepPointsIndex == 0 && cycleIndex <= 0)
        {
            return new NngBooleanModel(true);
        }

        if (AutoStepManager.Instance.RunningState == AutoStepRunningState.Pausing)
        {
            AutoStepManager.Instance.Continue();
        }
        AutoStepManager.Instance.MoveToThePrevPoint();
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// Pause
    /// </summary>
    private static NngBooleanModel AutoStepPause(NngCommMsg msg)
    {
        // Pause, Continue and Stop pass straight to the manager with no state check and always
        // report success.
        AutoStepManager.Instance.Pause();
        return new NngBooleanModel(true);
    }
    
    /// <summary>
    /// Continue
    /// </summary>
    private static NngResultModel AutoStepContinue(NngCommMsg msg)
    {
        AutoStepManager.Instance.Continue();
        return new NngResultModel(true);
    }

    /// <summary>
    /// Stop
    /// </summary>
    private static NngBooleanModel AutoStepStop(NngCommMsg msg)
    {
        // The same Stop is used by EnterAutoStep to end an active run.
        AutoStepManager.Instance.Stop();
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// Previews points for the caller's parameters without saving anything. The range is clamped to
    /// the requested item's setpoint range in the requested unit, and both the clamped range and
    /// the full control range are returned.
    /// </summary>
    private static NngCalculateAutoStepPointsResult GetCalculateAutoStepPoints(NngCommMsg msg)
    {
        var result = new NngCalculateAutoStepPointsResult();
        var para = msg.GetNngModel<NngCalculateAutoStepPointsParameter>();

        var item = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == para.SelectedRangeLogicalId);
        if (item is null)
        {
            result.IsSuccess = false;
        }
        else
        {
            var pUnit = ServiceManager.Controller.PressureUnit;
            var pType = ServiceManager.Controller.PressureType;
            var targetUnit = (PressureUnit)Units.GetUnitById(para.PUnitId);
            // The flag passed is true only in Auto range selection mode.
            var rangeinfo = ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(item, para.RangeSelectionMode == RangeSelectionMode.Auto);
            double rangeLower = para.RangeLower;
            double rangeUpper = para.RangeUpper;
            var lrvWithoutSetpointLimitConvert = Unit.Convert(rangeinfo.LrvWithoutSetpointLimit, rangeinfo.PUnit, targetUnit);
            var urvWithouSetpointLimitConvert = Unit.Convert(rangeinfo.UrvWithouSetpointLimit, rangeinfo.PUnit, targetUnit);
            if (rangeLower.IsLess(lrvWithoutSetpointLimitConvert))
            {
                rangeLower = lrvWithoutSetpointLimitConvert;
            }
            if (rangeUpper.IsGreater(urvWithouSetpointLimitConvert))
            {
                rangeUpper = urvWithouSetpointLimitConvert;
            }

            result.RangeUpper = rangeUpper;
            result.RangeLower = rangeLower;
            result.ControlRangeLower = lrvWithoutSetpointLimitConvert;
            result.ControlRangeUpper = urvWithouSetpointLimitConvert;

            // Unlike GetAutoStepSettting, this passes the caller's step value for every mode,
            // without the span bounds.
            result.StepPoints = GetNngAutoStepPointCollections(para.StepMode, para.PUnitId, result.RangeLower, result.RangeUpper, para.StepValue);

            result.IsSuccess = true;
        }

        return result;
    }

    /// <summary>
    /// Point, Percent and Value modes generate points from the range and step. Custom reads the
    /// saved kPa points and ignores stepValue. Any other mode returns an empty collection.
    /// </summary>
    private static NngAutoStepPointCollections GetNngAutoStepPointCollections(StepMode stepMode, int pUnitId, double rangeLower, double rangeUpper, double stepValue)
    {
        var nngAutoStepPointCollections = new NngAutoStepPointCollections();
        var decimals = ServiceManager.Controller.Decimals;

        switch (stepMode)
        {
            case StepMode.Point:
            case StepMode.Percent:
            case StepMode.Value:
                var points = AutoStepOption.GetStepPoints(stepMode, rangeLower, rangeUpper, stepValue);
                foreach (var point in points)
                {
                    // Each point is flagged by its unrounded value. A generated point outside the
                    // range stays in the list but is disabled.
                    nngAutoStepPointCollections.Points.Add(new NngAutoStepPoint() { PointValue = Math.Round(point, decimals), IsEnable = (point >= rangeLower && point <= rangeUpper) });
                }
                break;
            case StepMode.Custom:
                var cfg = UserConfigManager.GetAutoStepConfig();
                // An id that is not a pressure unit yields no custom points rather than an error.
                if (Units.GetUnitById(pUnitId) is PressureUnit unit)
                {
                    var pType = ServiceManager.Controller.ControlOption.PressureType;
                    foreach (var item in cfg.CustomPoints_kPa)
                    {
                        var point = new NngAutoStepPoint();
                        var temp = item;
                        // Adds back the 100 kPa subtracted when gauge points are saved. For
                        // example, a stored -20 becomes 80 kPa before conversion.
                        if (pType == PressureType.Gauge)
                        {
                            temp += 100;
                        }
                        point.PointValue = Math.Round(PressureUnit.ConvertFromKPa(temp, unit), decimals);
                        // Custom points are checked after rounding, against the range in the
                        // requested unit. Points outside it are kept but disabled.
                        point.IsEnable = (point.PointValue >= rangeLower && point.PointValue <= rangeUpper);

                        nngAutoStepPointCollections.Points.Add(point);
                    }
                }
                break;
        }

        return nngAutoStepPointCollections;
    }

    /// <summary>
    /// Replaces the whole saved custom list, so an empty request clears it. Each value is converted
    /// from the given unit to kPa and, for a gauge type, lowered by 100. Here the pressure type
    /// comes from the request, while the read path uses the controller's type.
    /// </summary>
    private static NngBooleanModel SetCustomAutoStepPoints(NngCommMsg msg)
    {
        var para = msg.GetNngModel<NngSaveCustomAutoStepPoints>();

        var cfg = UserConfigManager.GetAutoStepConfig();
        var pUnit = (PressureUnit)Units.GetUnitById(para.UnitId)!;
        var pType = para.PType;

        cfg.CustomPoints_kPa = new List<double>();
        foreach (var customPoint in para.AutoStepPoints)
        {
            var point = Unit.Convert(customPoint, pUnit, PressureUnit.kPa);
            if (pType == PressureType.Gauge) point -= 100;
            cfg.CustomPoints_kPa.Add(point);
        }

        UserConfigManager.SetAutoStepConfig(cfg);

        return new NngBooleanModel(true);
    }

}
