/*
 * Handles controller requests that arrive as NNG messages: InitHandler_Controller binds each
 * MethodName to a static handler through RepService, and each handler takes the incoming
 * NngCommMsg and returns a reply model. The handlers shown read their request with GetNngModel and
 * act on ServiceManager.Controller, or on the GasControlBoard and LiquidControlBoard singletons.
 * They wrap the outcome in a BooleanModel, a ResultModel or a richer model. The shared state is
 * ServiceManager.Controller's Feature and ControlOption. The pressure-range setters store the new
 * nominal range, then recompute the supply ability and the setpoint limits from it, and only then
 * persist the feature configuration.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using ResultModel = IXVOTRA.NngComm.BusinessModel.NngResultModel;
using BooleanModel = IXVOTRA.NngComm.BusinessModel.NngBooleanModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using System.Runtime.CompilerServices;
using Xmas12.Core;
using Xmas12.Business;
using ConfigDefine = IXVOTRA.Common.ConfigDefine;
using Xmas12.Business.PressureModule;
using System.IO;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Registers every controller handler with RepService, so each request is dispatched by its
        /// MethodName to the delegate paired with it here. A name and its handler need not match:
        /// SwitchTest goes to SetSwitchTest, and the two ControlBoardSerialNumber names go to
        /// GetControlSerialNumber and SetControlSerialNumber.
        /// </summary>
        private static void InitHandler_Controller()
        {
            // 控制器
            RepService.RegisterMessageHandler(MethodName.SetVent, SetVent);
            RepService.RegisterMessageHandler(MethodName.SetMeasure, SetMeasure);
            RepService.RegisterMessageHandler(MethodName.SetControl, SetControl);
            RepService.RegisterMessageHandler(MethodName.SetExhaust, SetExhaust);
            RepService.RegisterMessageHandler(MethodName.GetTargetInfo, GetTargetInfo);
            RepService.RegisterMessageHandler(MethodName.SetTarget, SetTarget);
            RepService.RegisterMessageHandler(MethodName.SetTargetLimit, SetTargetLimit);
            RepService.RegisterMessageHandler(MethodName.GetTargetLimit, GetTargetLimit);
            RepService.RegisterMessageHandler(MethodName.GetIsManaualZeroConditionMatched, GetIsManaualZeroConditionMatched);
            RepService.RegisterMessageHandler(MethodName.SetZero, SetZero);
            RepService.RegisterMessageHandler(MethodName.SetGasExtPMZero, SetGasExtPMZero);
            RepService.RegisterMessageHandler(MethodName.SetLiveDataRunningMode, SetLiveDataRunningMode);

            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitViso, SetLiquidCircuitViso);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVInL, SetLiquidCircuitVInL);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVOutL, SetLiquidCircuitVOutL);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVInH, SetLiquidCircuitVInH);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVOutH, SetLiquidCircuitVOutH);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitPumpOut, SetLiquidCircuitPumpOut);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitPistonOut, SetLiquidCircuitPistonOut);
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVinLAndVoutL, SetLiquidCircuitVinLAndVoutL);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_All, SetGasControlOutput_All);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_VIn, SetGasControlOutput_VIn);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_VOut, SetGasControlOutput_VOut);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_Pump, SetGasControlOutput_Pump);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_Vent, SetGasControlOutput_Vent);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V1, SetGasControlOutput_V1);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V2, SetGasControlOutput_V2);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V3, SetGasControlOutput_V3);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V4, SetGasControlOutput_V4);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V5, SetGasControlOutput_V5);
            RepService.RegisterMessageHandler(MethodName.SetSafetyGasControlOutPut_V5, SetSafetyGasControlOutPut_V5);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V6, SetGasControlOutput_V6);
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_IV, SetGasControlOutput_IV);
            RepService.RegisterMessageHandler(MethodName.SetSelfCalibration, SetSelfCalibration);
            RepService.RegisterMessageHandler(MethodName.RestoreSelfCalibration, RestoreSelfCalibration);
            RepService.RegisterMessageHandler(MethodName.SetSelfCalibrationDate, SetSelfCalibrationDate);
            RepService.RegisterMessageHandler(MethodName.GetSelfCalibrationDate, GetSelfCalibrationDate);
            RepService.RegisterMessageHandler(MethodName.GetRangeInfo, GetRangeInfo);
            RepService.RegisterMessageHandler(MethodName.SetRangeSelectedIndex, SetRangeSelectedIndex);
            RepService.RegisterMessageHandler(MethodName.GetControlSetupInfo, GetControlSetupInfo);
            RepService.RegisterMessageHandler(MethodName.SetRangeSelectionMode, SetRangeSelectionMode);
            RepService.RegisterMessageHandler(MethodName.SetControllerMode, SetControllerMode);
            RepService.RegisterMessageHandler(MethodName.SetPressureType, SetPressureType);
            RepService.RegisterMessageHandler(MethodName.SetSlewRate, SetSlewRate);
            RepService.RegisterMessageHandler(MethodName.SetVentSlewRate, SetVentSlewRate);
            RepService.RegisterMessageHandler(MethodName.SetVentPressure, SetVentPressure);
            RepService.RegisterMessageHandler(MethodName.SetStability, SetStability);
            RepService.RegisterMessageHandler(MethodName.SetHeightCorrection, SetHeightCorrection);
            RepService.RegisterMessageHandler(MethodName.SetTare, SetTare);
            RepService.RegisterMessageHandler(MethodName.SetAutoZero, SetAutoZero);
            RepService.RegisterMessageHandler(MethodName.SetVolumeOption, SetVolumeOption);
            RepService.RegisterMessageHandler(MethodName.SetZeroPointControlStrategy, SetZeroPointControlStrategy);
            RepService.RegisterMessageHandler(MethodName.GetEnableSetPType, GetEnableSetPType);

            RepService.RegisterMessageHandler(MethodName.SetOperationInfo, SetOperationInfo);
            RepService.RegisterMessageHandler(MethodName.SetOperationInfoReset, SetOperationInfoReset);
            RepService.RegisterMessageHandler(MethodName.GetManualStepRange, GetManualStepRange);
            RepService.RegisterMessageHandler(MethodName.SetValueModeStepValue, SetValueModeStepValue);
            RepService.RegisterMessageHandler(MethodName.SetMoveToThePrevious, SetMoveToThePrevious);
            RepService.RegisterMessageHandler(MethodName.SetMoveToTheNext, SetMoveToTheNext);
            RepService.RegisterMessageHandler(MethodName.SetManualStepMode, SetManualStepMode);
            RepService.RegisterMessageHandler(MethodName.SetProcessDiagnosticItem, SetProcessDiagnosticItem);
            RepService.RegisterMessageHandler(MethodName.GetProcessDiagnosticMessages, GetProcessDiagnosticMessages);

            RepService.RegisterMessageHandler(MethodName.SetBoosterReturn, SetBoosterReturn);
            RepService.RegisterMessageHandler(MethodName.SetForwardPush, SetForwardPush);
            RepService.RegisterMessageHandler(MethodName.SetReversePush, SetReversePush);
            RepService.RegisterMessageHandler(MethodName.SetForwardStart, SetForwardStart);
            RepService.RegisterMessageHandler(MethodName.SetForwardStop, SetForwardStop);
            RepService.RegisterMessageHandler(MethodName.GetNngIPMLIPMH, GetNngIPMLIPMH);


            RepService.RegisterMessageHandler(MethodName.GetFanInfo, GetFanInfo);
            RepService.RegisterMessageHandler(MethodName.SetFanInfo, SetFanInfo);

            RepService.RegisterMessageHandler(MethodName.SwitchTest, SetSwitchTest);

            RepService.RegisterMessageHandler(MethodName.GetParametersPreview, GetParametersPreview);

            RepService.RegisterMessageHandler(MethodName.StartBoardLiveData, StartBoardLiveData);
            RepService.RegisterMessageHandler(MethodName.StopBoardLiveData, StopBoardLiveData);

            RepService.RegisterMessageHandler(MethodName.GetControllerValveStatus, GetControllerValveStatus);
            RepService.RegisterMessageHandler(MethodName.SetControllerValveStatus, SetControllerValveStatus);

            RepService.RegisterMessageHandler(MethodName.GetControlParameters, GetControlParameters);
            RepService.RegisterMessageHandler(MethodName.SetControlParameters, SetControlParameters);

            RepService.RegisterMessageHandler(MethodName.SetSystemControlPressureRange, SetSystemControlPressureRange);

            RepService.RegisterMessageHandler(MethodName.GetControlBoardSerialNumber, GetControlSerialNumber);
            RepService.RegisterMessageHandler(MethodName.SetControlBoardSerialNumber, SetControlSerialNumber);

            RepService.RegisterMessageHandler(MethodName.SetGasSourcePMZero, SetGasSourcePMZero);

            RepService.RegisterMessageHandler(MethodName.SetGasPumpExhaustProcess, SetGasPumpExhaustProcess);
        }

        /// <summary>
        /// Ignores the message body. It returns false without touching the board when the
        /// controller is liquid or the gas feature reports no pump assembly; otherwise it returns
        /// the result of the board's exhaust process call.
        /// </summary>
        private static BooleanModel SetGasPumpExhaustProcess(NngCommMsg msg)
        {
            bool result = false;
            bool isGasControl = !ServiceManager.Controller.Board.IsLiquidControl;

            // Because && short-circuits, GasControlBoard.Instance.GasFeature is only read when the
            // controller is not liquid.
            if (isGasControl && GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport)
            {
                result = GasControlBoard.Instance.SetGasPumpExhaustProcess();
            }

            return new BooleanModel(result);
        }

        /// <summary>
        /// The request's BooleanValue picks the supply module to zero: true zeros PositiveSupplyPM
        /// and false zeros VaccumSupplyPM. The reply is false on a liquid controller or when the
        /// chosen module is offline, and otherwise carries the Zero command's result.
        /// </summary>
        private static BooleanModel SetGasSourcePMZero(NngCommMsg msg)
        {
            bool result = false;
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                var model = msg.GetNngModel<BooleanModel>();

                if (model.BooleanValue)
                {
                    TelveriaPressureModule pm = GasControlBoard.Instance.PositiveSupplyPM;
                    if (pm.IsOnline)
                    {
                        result = pm.PMCommands.Zero(0);
                    }
                }
                else
                {
                    TelveriaPressureModule pm = GasControlBoard.Instance.VaccumSupplyPM;
                    if (pm.IsOnline)
                    {
                        result = pm.PMCommands.Zero(0);
                    }
                }

            }
            return new BooleanModel(result);
        }

        /// <summary>
        /// Returns false without calling the board when the request model is null; otherwise the
        /// board's SetSerialNumber result is the reply.
        /// </summary>
        private static BooleanModel SetControlSerialNumber(NngCommMsg arg)
        {
            var model = arg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngStringModel>();
            bool result = false;
            if (model != null)
            {
                result = ServiceManager.Controller.Board.SetSerialNumber(model.StringValue);
            }

            return new BooleanModel(result);
        }

        /// <summary>
        /// GetSerialNumber fills the string through its out parameter and its return value is not
        /// used, so the reply carries whatever string the board wrote.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngStringModel GetControlSerialNumber(NngCommMsg arg)
        {
            string ctrlSerialNum = string.Empty;
            ServiceManager.Controller.Board.GetSerialNumber(out ctrlSerialNum);
            return new IXVOTRA.NngComm.BusinessModel.NngStringModel(ctrlSerialNum);
        }

        /// <summary>
        /// Builds a snapshot for the parameters page from the controller's feature settings, a
        /// clone of its control option, the nominal control pressure range and the logo files found
        /// on disk.
        /// </summary>
        private static NngControlParameters GetControlParameters(NngCommMsg msg)
        {
            NngControlParameters model = new NngControlParameters();

            model.Medium = ServiceManager.Controller.Feature.Medium;
            model.CheckFrontDoor = ServiceManager.Controller.Feature.FrontDoor_CheckEnable;
            var option = ServiceManager.Controller.ControlOption.Clone();
            // Any volume type other than Adaption is reported as fixed. When the setting is
            // written back, true always maps to Manual, so another type does not survive a
            // read and write.
            model.VolumeTypeIsFixed = option.VolumeType != VesselVolumeType.Adaption;
            // The int cast drops any fractional part of the fixed volume, so 12.7 is reported as
            // 12.
            model.VolumeML = (int)option.VolumeML_Fixed;

            model.SystemControlPressureRange.ControlPressureLower = ServiceManager.Controller.Feature.NominalControlPressureLower;
            model.SystemControlPressureRange.ControlPressureUpper = ServiceManager.Controller.Feature.NominalControlPressureUpper;
            model.SystemControlPressureRange.ControlPressureUnitId = ServiceManager.Controller.Feature.NominalControlPressureUnit.Id;
            model.SystemControlPressureRange.ControlPressureUnitText = ServiceManager.Controller.Feature.NominalControlPressureUnit.Name;
            // The range text is built only when both bounds are numbers. For example, lower 0,
            // upper 700 and unit text kPa give "(0~700) kPa". A NaN in either bound gives "----".
            if (!double.IsNaN(model.SystemControlPressureRange.ControlPressureLower)
                && !double.IsNaN(model.SystemControlPressureRange.ControlPressureUpper))
            {
                model.SystemControlPressureRange.ControlPressureRange = $"({model.SystemControlPressureRange.ControlPressureLower}~{model.SystemControlPressureRange.ControlPressureUpper}) {model.SystemControlPressureRange.ControlPressureUnitText}";
            }
            else
            {
                model.SystemControlPressureRange.ControlPressureRange = "----";
            }

            model.CurrentLogoName = ServiceManager.GetSystemLogeMatchedName();
            // When the logo directory does not exist, no names are added to LogoNames.
            if (Directory.Exists(ConfigDefine.LogoDirectory))
            {
                // Every file ending in the logo suffix is listed, and only its last extension is
                // removed, so a file named a.b plus the suffix is listed as a.b.
                var logoFilePathes = Directory.GetFiles(ConfigDefine.LogoDirectory, "*" + ConfigDefine.LogoFileSuffix);
                foreach (var filePath in logoFilePathes)
                {
                    model.LogoNames.Add(Path.GetFileNameWithoutExtension(filePath));
                }
            }

            return model;
        }

        /// <summary>
        /// Applies the whole parameters page in a fixed order. First it sets the medium and
        /// front-door check, then the pressure range and the limits derived from it, and saves the
        /// feature config. Then it replaces the volume option and saves that config. It always
        /// replies true, whatever the request holds.
        /// </summary>
        private static BooleanModel SetControlParameters(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngControlParameters>();

            ServiceManager.Controller.Feature.Medium = model.Medium;
            ServiceManager.Controller.Feature.FrontDoor_CheckEnable = model.CheckFrontDoor;
            // The front-door manager is initialized or uninitialized to match the new flag on
            // every call, even when the flag did not change.
            if (model.CheckFrontDoor)
            {
                FrontDoorManager.Instance.Initialize(ServiceManager.Controller);
            }
            else
            {
                FrontDoorManager.Instance.Uninitialize();
            }


            // The bounds and unit are stored before the supply ability is recalculated, and the
            // setpoint limits are taken from those recalculated values. The as cast leaves the
            // unit null when the id does not resolve to a PressureUnit.
            ServiceManager.Controller.Feature.NominalControlPressureLower = model.SystemControlPressureRange.ControlPressureLower;
            ServiceManager.Controller.Feature.NominalControlPressureUpper = model.SystemControlPressureRange.ControlPressureUpper;
            ServiceManager.Controller.Feature.NominalControlPressureUnit = Units.GetUnitById(model.SystemControlPressureRange.ControlPressureUnitId) as PressureUnit;
            ServiceManager.Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs = ConfigHelper.ControllerConfigHelper.CalculateControlPressureLower_kPa_Abs();
            ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs = ConfigHelper.ControllerConfigHelper.CalculateControlPressureUpper_kPa_Abs();
            // The limits option is cloned, edited and assigned back as a whole object. Each limit
            // is the supply ability minus 100, so an upper ability of 800 kPa gives an
            // UpperLimit_kPa of 700.
            var limitsOption = ServiceManager.Controller.ControlOption.SetpointLimits.Option.Clone();
            limitsOption.LowerLimit_kPa = ServiceManager.Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs - 100d;
            limitsOption.UpperLimit_kPa = ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs - 100d;
            ServiceManager.Controller.ControlOption.SetpointLimits.Option = limitsOption;

            // The feature config is saved here, before the volume option is changed, so this save
            // does not cover the volume settings.
            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();

            var option = ServiceManager.Controller.ControlOption.Clone();
            // True maps to Manual and false to Adaption, so any other volume type is lost on
            // write.
            option.VolumeType = model.VolumeTypeIsFixed ? VesselVolumeType.Manual : VesselVolumeType.Adaption;
            option.VolumeML_Fixed = model.VolumeML;
            // The edited clone is handed to SetControlOption as a whole, and the volume config is
            // saved only after that.
            ServiceManager.Controller.SetControlOption(option);
            // 保存
            ConfigHelper.ControllerConfigHelper.SaveVolumeOptionConfig();

            return new BooleanModel(true);
        }

        /// <summary>
        /// Runs the same range update as SetControlParameters: store the bounds and unit,
        /// recalculate the supply ability, set the setpoint limits to the ability minus 100, and
        /// save the feature config. It leaves the medium, front door and volume untouched and
        /// always replies true.
        /// </summary>
        public static BooleanModel SetSystemControlPressureRange(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngSystemControlPressureRange>();

            ServiceManager.Controller.Feature.NominalControlPressureLower = model.ControlPressureLower;
            ServiceManager.Controller.Feature.NominalControlPressureUpper = model.ControlPressureUpper;
            ServiceManager.Controller.Feature.NominalControlPressureUnit = Units.GetUnitById(model.ControlPressureUnitId) as PressureUnit;
            ServiceManager.Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs = ConfigHelper.ControllerConfigHelper.CalculateControlPressureLower_kPa_Abs();
            ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs = ConfigHelper.ControllerConfigHelper.CalculateControlPressureUpper_kPa_Abs();
            var limitsOption = ServiceManager.Controller.ControlOption.SetpointLimits.Option.Clone();
            limitsOption.LowerLimit_kPa = ServiceManager.Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs - 100d;
            limitsOption.UpperLimit_kPa = ServiceManager.Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs - 100d;
            ServiceManager.Controller.ControlOption.SetpointLimits.Option = limitsOption;

            // 保存
            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();

            return new BooleanModel(true);
        }

        /// <summary>
        /// Switches the board's live data to Live and always replies true.
        /// </summary>
        private static BooleanModel StartBoardLiveData(NngCommMsg msg)
        {
            ServiceManager.Controller.Board.LiveDataRunningMode = BoardLiveDataRunningMode.Live;
            return new BooleanModel(true);
        }

        /// <summary>
        /// Switches the board's live data to Idle and always replies true.
        /// </summary>
        private static BooleanModel StopBoardLiveData(NngCommMsg msg)
        {
            ServiceManager.Controller.Board.LiveDataRunningMode = BoardLiveDataRunningMode.Idle;
            return new BooleanModel(true);
        }

        /// <summary>
        /// Combines the control setup with the measurement setup of the selected controlling
        /// function item. When there is no measurement setup, the preview gets a new default
        /// NngFilter instead of a null filter.
        /// </summary>
        private static NngParametersPreview GetParametersPreview(NngCommMsg msg)
        {
            NngParametersPreview requestModel = new NngParametersPreview();

            var setups = GetNngControlSetupInfo();
            var msrSetup = GetNngMeasureSetupInfo(ServiceManager.Controller.SelectedControllingFuncItem);
            requestModel.ControllerMode = setups.ControllerMode;
            requestModel.SlewRate = setups.ControlSlewRate;
            requestModel.ControlStability = setups.Stability;
            requestModel.HeightCorrection = setups.HeightCorrection;
            requestModel.Tare = setups.Tare;

            if (msrSetup != null)
            {
                requestModel.Filter = msrSetup.Filter;
            }
            else
            {
                requestModel.Filter = new NngFilter();
            }

            return requestModel;
        }

        /// <summary>
        /// Read-modify-write: the current valve status is fetched first, then the switching valves,
        /// four duty cycles, pump source output and piston output are overwritten from the request.
        /// Any other field of the status keeps its current value when SetValvesStatus writes it
        /// back.
        /// </summary>
        private static BooleanModel SetControllerValveStatus(NngCommMsg arg)
        {
            NngControllerValveStatus model = arg.GetNngModel<NngControllerValveStatus>();
            var currentStatus = GetValvesStatus();
            currentStatus.valvesStatus = model.SwitchingValve;
            currentStatus.ControlValveVinLDutyCycle = model.ControllerValveVinL;
            currentStatus.ControlValveVoutLDutyCycle = model.ControllerValveVoutL;
            currentStatus.ControlValveVinHDutyCycle = model.ControllerValveVinH;
            currentStatus.ControlValveVoutHDutyCycle = model.ControllerValveVoutH;
            currentStatus.PumpSourceOutput = model.ControllerPumpSourceOutput;
            currentStatus.PistonOutput = model.ControllerPistonOutput;
            var result = SetValvesStatus(currentStatus);

            return new BooleanModel(result);
        }

        /// <summary>
        /// Reads LiquidControlBoard.Instance live control data directly, without checking
        /// IsLiquidControl. Unlike the setter, the reply also carries both module pressures and the
        /// pump and piston speeds.
        /// </summary>
        private static NngControllerValveStatus GetControllerValveStatus(NngCommMsg arg)
        {
            NngControllerValveStatus model = new NngControllerValveStatus();

            var live = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.Livedata.CtrlInformationData;
            model.ControllerPressurePMH = live.ControlPMHPressure;
            model.ControllerPressurePML = live.ControlPMLPressure;
            model.SwitchingValve = live.OpenCloseValves;
            model.ControllerValveVinL = live.ControlValveVinL;
            model.ControllerValveVoutL = live.ControlValveVoutL;
            model.ControllerValveVinH = live.ControlValveVinH;
            model.ControllerValveVoutH = live.ControlValveVoutH;
            model.ControllerPumpSourceOutput = live.PumpSourceOutput;
            model.ControllerPistonOutput = live.PistonOutput;
            model.ControllerPumpSpeed = live.PumpSpeed;
            model.ControllerPistonSpeed = live.PistonSpeed;

            return model;
        }

        /// <summary>
        /// Passes the controller's vent result straight through as the reply.
        /// </summary>
        private static BooleanModel SetVent(NngCommMsg msg)
        {
            var result = ServiceManager.Controller.SetVent();
            return new BooleanModel(result);
        }
        /// <summary>
        /// Passes the controller's measure result straight through as the reply.
        /// </summary>
        private static BooleanModel SetMeasure(NngCommMsg msg)
        {
            var result = ServiceManager.Controller.SetMeasure();
            return new BooleanModel(result);
        }
        /// <summary>
        /// Before switching to control, it checks that the pressure modules are online. A liquid
        /// controller needs both IPMH and IPML, and a gas controller only IPMH. The first offline
        /// module stops the call with its own result code.
        /// </summary>
        private static ResultModel SetControl(NngCommMsg msg)
        {
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // 液体
                if (!IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    // IPMH is checked first, so with both modules offline the reply is
                    // HPM_IsOffLine.
                    return new ResultModel(false, APIResultCode.HPM_IsOffLine);
                }
                if (!IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPML.IsOnline)
                {
                    return new ResultModel(false, APIResultCode.LPM_IsOffLine);
                }
            }
            else
            {
                // 气体
                if (!IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    return new ResultModel(false, APIResultCode.HPM_IsOffLine);
                }
            }
            // The controller's result is reduced to a success flag with XResult.IsSuccess, and
            // that flag alone is the reply.
            var result = ServiceManager.Controller.SetControl();
            return new ResultModel(XResult.IsSuccess(result));
        }
    }
}
