/*
 * Handlers that turn NNG request messages into calls on the pressure controller and on the liquid
 * or gas control boards, each returning a reply model. Option changes clone ControlOption, edit
 * the clone, apply it with SetControlOption and save config only when that returns true. Most
 * output setters read the board's live outputs, change the one field named by the request and
 * write the whole set back, so other outputs keep their reported values. Liquid outputs travel as
 * a seven-field tuple; gas valve booleans are packed into one bitmask byte before being sent.
 */
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using System;
using System.Linq;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Log;
using Xmas12.Message.NNG;
using Xmas12.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region Service Set
        /// <summary>
        /// The message is not read; the reply only carries the controller's SetExhaust result.
        /// </summary>
        static NngBooleanModel SetExhaust(NngCommMsg msg)
        {
            var result = ServiceManager.Controller.SetExhaust();
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Checks that the pressure modules are online before the request is parsed. Liquid control
        /// needs both the high and low modules, gas control only the high one. If both liquid
        /// modules are offline, the high-module code is returned because it is checked first.
        /// </summary>
        static NngResultModel SetTarget(NngCommMsg msg)
        {
            if (ServiceManager.Controller.Board.IsLiquidControl) //液控制
            {
                if (!LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.HPM_IsOffLine);
                }
                if (!LiquidControlBoard.Instance.IPML.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.LPM_IsOffLine);
                }
            }
            else //气控制
            {
                if (!GasControlBoard.Instance.IPMH.IsOnline)
                {
                    return new NngResultModel(false, APIResultCode.HPM_IsOffLine);
                }
            }

            var setTarget = msg.GetNngModel<NngSetTarget>();
            // This is a direct cast, so a unit id that resolves to a non-pressure unit throws,
            // unlike the `as` cast used in SetTargetLimit.
            var pressureUnit = (Xmas12.Core.PressureUnit)Xmas12.Core.Units.GetUnitById(setTarget.UnitId);
            // PType is converted to PressureType through its string form; Enum.Parse throws on a
            // name that PressureType does not define.
            var pType = (PressureType)Enum.Parse(typeof(PressureType), setTarget.PType.ToString());
            // Success is whatever XResult.IsSuccess makes of SetControl's result; the reply
            // carries no error code on this path.
            var isSuccess = XResult.IsSuccess(ServiceManager.Controller.SetControl(pType, setTarget.TargetValue, pressureUnit));

            return new NngResultModel(isSuccess);
        }


        /// <summary>
        /// The message is never read, which is why GetTargetLimit can call this with null. The
        /// range fields all come from the settings of the selected controlling functional item.
        /// </summary>
        static NngTargetInfo GetTargetInfo(NngCommMsg msg)
        {
            var info = new NngTargetInfo();
            // The target is rounded to the controller's Decimals before formatting, e.g. 101.3256
            // with Decimals 2 becomes "101.33"; ToString uses the current culture.
            info.TargetValueText = Math.Round(ServiceManager.Controller.TargetPressure, ServiceManager.Controller.Decimals).ToString();
            var settings = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
            info.PType = settings.PType;
            info.UnitId = settings.PUnit.Id;
            info.UnitText = settings.PressureUnitName;
            info.Lrv = settings.Lrv;
            info.Urv = settings.Urv;
            info.LrvWithoutSetpointLimit = settings.LrvWithoutSetpointLimit;
            info.UrvWithouSetpointLimit = settings.UrvWithouSetpointLimit;
            info.Alarm_Lrv = settings.Alarm_Lrv;
            info.Alarm_Urv = settings.Alarm_Urv;
            return info;
        }



        /// <summary>
        /// Builds the new setpoint-limit option from the request, applies it, and persists the
        /// target-limit config only if the controller accepts it.
        /// </summary>
        static NngBooleanModel SetTargetLimit(NngCommMsg msg)
        {
            var targetLimit = msg.GetNngModel<NngTargetLimit>();
            //以下是存放基于目标压力的上下限
            var tmpOption = ServiceManager.Controller.ControlOption.Clone();
            // Edits go to a clone so the live option is untouched if SetControlOption rejects the
            // change.
            tmpOption.SetpointLimits.Enabled = targetLimit.Enabled;
            Xmas12.Core.PressureUnit pressureUnit = Xmas12.Core.Units.GetUnitById(targetLimit.UnitId) as Xmas12.Core.PressureUnit;
            // When the limits are disabled, the stored lower and upper values in the clone are
            // left as they were; only the Enabled flag changes.
            if (targetLimit.Enabled == true)
            {
                // Limits are stored in kPa (GetTargetLimit reads Lower_kPa/Upper_kPa), so the
                // request values are converted from the request unit first, e.g. 1 bar becomes 100
                // kPa.
                var lValue = Xmas12.Core.PressureUnit.ConverttoKPa(targetLimit.Lrv, pressureUnit);
                var uValue = Xmas12.Core.PressureUnit.ConverttoKPa(targetLimit.Urv, pressureUnit);
                var pType = (PressureType)Enum.Parse(typeof(PressureType), targetLimit.PType.ToString());
                tmpOption.SetpointLimits.SetLowerValue(lValue, pType);
                tmpOption.SetpointLimits.SetUpperValue(uValue, pType);
            }
            // The whole option is applied at once; SaveTargetLimitConfig runs only on a true
            // result, so a rejected change is neither applied nor saved.
            var result = ServiceManager.Controller.SetControlOption(tmpOption);
            if (result == true)
            {
                ControllerConfigHelper.SaveTargetLimitConfig();
            }
            //Return result
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Reports the stored limits in the unit of the current target, taken from GetTargetInfo,
        /// not in the unit the limits were set in. For example, a 200 kPa upper limit shown while
        /// the target unit is psi comes out near 29.01.
        /// </summary>
        static NngTargetLimit GetTargetLimit(NngCommMsg msg)
        {
            var opt = ServiceManager.Controller.ControlOption.Clone();
            var info = GetTargetInfo(null);
            NngTargetLimit ret = null;
            // ret stays null, and null is returned, when the cloned option is null.
            if (opt != null)
            {
                ret = new NngTargetLimit();
                ret.Enabled = opt.SetpointLimits.Enabled;
                ret.LowerLimit = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.Lower_kPa, Xmas12.Core.Units.GetUnitById(info.UnitId) as Xmas12.Core.PressureUnit);
                ret.UpperLimit = Xmas12.Core.PressureUnit.ConvertFromKPa(opt.SetpointLimits.Upper_kPa, Xmas12.Core.Units.GetUnitById(info.UnitId) as Xmas12.Core.PressureUnit);
                ret.UnitText = info.UnitText;
                ret.UnitId = info.UnitId;
                // Both texts are formatted with the controller's Digits and Decimals, the same
                // precision used for the target.
                ret.UpperLimitText = XConvert.ToString(ret.UpperLimit, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals);
                ret.LowerLimitText = XConvert.ToString(ret.LowerLimit, ServiceManager.Controller.Digits, ServiceManager.Controller.Decimals);
            }
            return ret;
        }

        #endregion

        #region Service Zero
        /// <summary>
        /// Zeroes through the controller and returns its boolean result as the reply.
        /// </summary>
        static NngBooleanModel SetZero(NngCommMsg msg)
        {
            //Step1: Zeroing
            var result = ServiceManager.Controller.Zero();
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Zeroes the external gas pressure module. It is refused with false under liquid control
        /// or when the controller's pressure type is Absolute.
        /// </summary>
        static NngBooleanModel SetGasExtPMZero(NngCommMsg msg)
        {
            if(ServiceManager.Controller.Board.IsLiquidControl || ServiceManager.Controller.ControlOption.PressureType == PressureType.Absolute)
            {
                return new NngBooleanModel(false);
            }
            var result = false;
            // Only the first external module is used; if no external module is online, result
            // stays false.
            if (GasControlBoard.Instance.IsExternalModuleOnline)
            {
                var pm = GasControlBoard.Instance.ExternalModules[0];
                // For an absolute-range module, no hardware zero is sent. Instead, the difference
                // between the trimmed sensor reading and the Atm variable is applied as an offset
                // to every pressure functional item of the channel. For example, trimmed 101.8 kPa
                // and Atm 101.3 kPa give a delta of 0.5 kPa.
                if (pm.Channel.SelectedPressureFunctionalItem.InnerRange.IsAbsolute)
                {
                    if(pm.Channel.SelectedFunctionalItem.VarMgr["Atm"] is TPressureVar atm &&
                        pm.Channel.SelectedFunctionalItem.VarMgr["SensorTrimmed"] is TPressureVar trimPressure)
                    {
                        var delta = trimPressure.Value_kPa - atm.Value_kPa;
                        foreach(var item in pm.Channel.PressureFunctionalItems)
                        {
                            item.SetAbsDelta_kPa(delta);
                        }
                        result = true;
                    }
                    else
                    {
                        // If either variable is missing or not a TPressureVar, the module's own
                        // Zero command is used instead.
                        result = pm.PMCommands.Zero();
                    }
                }
                else
                {
                    result = pm.PMCommands.Zero();
                }
            }
            return new NngBooleanModel(result);
        }
        #endregion

        #region Service AutoZero

        /// <summary>
        /// The message is not read; the controller decides whether the manual-zero condition holds.
        /// </summary>
        static NngBooleanModel GetIsManaualZeroConditionMatched(NngCommMsg msg)
        {
            var result = ServiceManager.Controller.IsManaualZeroConditionMatched();
            return new NngBooleanModel(result);
        }
        /// <summary>
        /// Clones the option, sets only IsAutoZero and applies it. On success it saves through
        /// SaveControllerConfig, not the target-limit save used by SetTargetLimit.
        /// </summary>
        static NngBooleanModel SetAutoZero(NngCommMsg msg)
        {
            var autoZero = msg.GetNngModel<NngBooleanModel>();
            var tmpOpt = ServiceManager.Controller.ControlOption.Clone();
            tmpOpt.IsAutoZero = autoZero.BooleanValue;
            var result = ServiceManager.Controller.SetControlOption(tmpOpt);
            if (result == true)
            {
                ControllerConfigHelper.SaveControllerConfig();
            }
            return new NngBooleanModel(result);
        }
        #endregion
        #region Service LiveData
        static NngBooleanModel SetLiveDataRunningMode(NngCommMsg msg)
        {
            var mode = msg.GetNngModel<NngIntgerModel>();
            // A value of 1 selects SelectedPressureModules and any other value selects
            // AllPressureModules; the reply is always true.
            ServiceManager.Controller.Board.LiveDataRunningMode = mode.IntgerValue == 1 ? RequestLiveDataRunningMode.SelectedPressureModules : RequestLiveDataRunningMode.AllPressureModules;
            return new NngBooleanModel(true);
        }
        #endregion
        #region Service Liquid Control
        /// <summary>
        /// Reads the liquid board's high and low modules whatever the current control type is. The
        /// max absolute value is reported both in each channel's own unit and converted to kPa.
        /// </summary>
        static NngIPMLIPMH GetNngIPMLIPMH(NngCommMsg msg)
        {
            var m = new NngIPMLIPMH();
            m.IPMH_IsOnline = LiquidControlBoard.Instance.IPMH.IsOnline;
            m.IPMH_MaxAbsValue = LiquidControlBoard.Instance.IPMH.Channel.Range.MaxAbsValue;
            m.IPMH_MaxAbsValue_KPa = PressureUnit.ConverttoKPa(LiquidControlBoard.Instance.IPMH.Channel.Range.MaxAbsValue, LiquidControlBoard.Instance.IPMH.Channel.PUnit);
            m.IPML_IsOnline = LiquidControlBoard.Instance.IPML.IsOnline;
            m.IPML_MaxAbsValue = LiquidControlBoard.Instance.IPML.Channel.Range.MaxAbsValue;
            m.IPML_MaxAbsValue_KPa = PressureUnit.ConverttoKPa(LiquidControlBoard.Instance.IPML.Channel.Range.MaxAbsValue, LiquidControlBoard.Instance.IPML.Channel.PUnit);
            return m;
        }
        /// <summary>
        /// Preset for the liquid circuit. Each preset reads the current status only to get the
        /// tuple, then overwrites all seven fields, so nothing live survives. SetBoosterReturn,
        /// SetReversePush and SetForwardStart write identical values.
        /// </summary>
        static NngBooleanModel SetBoosterReturn(NngCommMsg msg)
        {
            //液控-回程
            var s = GetValvesStatus();
            // Assigning 1 replaces the whole valve byte, clearing any other bits, unlike
            // SetLiquidCircuitViso, which changes bit 0 alone.
            s.valvesStatus = 1;
            s.ControlValveVinLDutyCycle = 1;
            s.ControlValveVoutLDutyCycle = 0;
            s.ControlValveVinHDutyCycle = 0;
            s.ControlValveVoutHDutyCycle = 1;
            s.PumpSourceOutput = 0.5f;
            s.PistonOutput = 1;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// Mirror of the return preset: the low-side inlet is closed with the outlet open, the
        /// high-side inlet is open with the outlet closed, and the pump runs at 1 instead of 0.5.
        /// </summary>
        static NngBooleanModel SetForwardPush(NngCommMsg msg)
        {
            //液控-前进
            var s = GetValvesStatus();
            s.valvesStatus = 1;
            s.ControlValveVinLDutyCycle = 0;
            s.ControlValveVoutLDutyCycle = 1;
            s.ControlValveVinHDutyCycle = 1;
            s.ControlValveVoutHDutyCycle = 0;
            s.PumpSourceOutput = 1;
            s.PistonOutput = 1;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// Writes the same values as SetBoosterReturn.
        /// </summary>
        static NngBooleanModel SetReversePush(NngCommMsg msg)
        {
            //液控-返回
            var s = GetValvesStatus();
            s.valvesStatus = 1;
            s.ControlValveVinLDutyCycle = 1;
            s.ControlValveVoutLDutyCycle = 0;
            s.ControlValveVinHDutyCycle = 0;
            s.ControlValveVoutHDutyCycle = 1;
            s.PumpSourceOutput = 0.5f;
            s.PistonOutput = 1;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }

        /// <summary>
        /// Writes the same values as SetBoosterReturn.
        /// </summary>
        static NngBooleanModel SetForwardStart(NngCommMsg msg)
        {
            //液控自动程序-处于前进状态
            var s = GetValvesStatus();
            s.valvesStatus = 1;
            s.ControlValveVinLDutyCycle = 1;
            s.ControlValveVoutLDutyCycle = 0;
            s.ControlValveVinHDutyCycle = 0;
            s.ControlValveVoutHDutyCycle = 1;
            s.PumpSourceOutput = 0.5f;
            s.PistonOutput = 1;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// Same valve pattern as SetForwardStart, but with the pump output set to 0.
        /// </summary>
        static NngBooleanModel SetForwardStop(NngCommMsg msg)
        {
            //液控自动程序-前进状态到达设定值后。
            var s = GetValvesStatus();
            s.valvesStatus = 1;
            s.ControlValveVinLDutyCycle = 1;
            s.ControlValveVoutLDutyCycle = 0;
            s.ControlValveVinHDutyCycle = 0;
            s.ControlValveVoutHDutyCycle = 1;
            s.PumpSourceOutput = 0;
            s.PistonOutput = 1;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }

        /// <summary>
        /// Changes only bit 0 of the valve byte and keeps the other bits from the live status. For
        /// example, 0x06 with true becomes 0x07, and 0x07 with false becomes 0x06.
        /// </summary>
        static NngBooleanModel SetLiquidCircuitViso(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetValvesStatus();
            if (model.BooleanValue)
            {
                s.valvesStatus = (byte)(s.valvesStatus | (byte)1);
            }
            else
            {
                s.valvesStatus &= 0xFE;
            }
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// The single-output setters share one pattern: read the live tuple, replace one field from
        /// the request, write all seven back.
        /// </summary>
        static NngBooleanModel SetLiquidCircuitVInL(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.ControlValveVinLDutyCycle = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// At least two values are required, otherwise false is returned without writing. Index 0
        /// sets the low inlet and index 1 the low outlet; any further values are ignored.
        /// </summary>
        static NngBooleanModel SetLiquidCircuitVinLAndVoutL(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngListFloatModel>();
            if (model.ListValue == null || model.ListValue.Count < 2)
            {
                return new NngBooleanModel(false);
            }
            var s = GetValvesStatus();
            s.ControlValveVinLDutyCycle = model.ListValue[0];
            s.ControlValveVoutLDutyCycle = model.ListValue[1];
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetLiquidCircuitVOutL(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.ControlValveVoutLDutyCycle = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }

        static NngBooleanModel SetLiquidCircuitVInH(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.ControlValveVinHDutyCycle = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetLiquidCircuitVOutH(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.ControlValveVoutHDutyCycle = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetLiquidCircuitPumpOut(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.PumpSourceOutput = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetLiquidCircuitPistonOut(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetValvesStatus();
            s.PistonOutput = model.FloatModel;
            var r = SetValvesStatus(s);
            return new NngBooleanModel(r);
        }


        /// <summary>
        /// Builds the tuple from the liquid board's live CtrlInformationData. Setters based on it
        /// therefore resend the last reported values for every field they do not change.
        /// </summary>
        static
            (
                byte valvesStatus,

                float ControlValveVinLDutyCycle,

                float ControlValveVoutLDutyCycle,

                float ControlValveVinHDutyCycle,

                float ControlValveVoutHDutyCycle,

                float PumpSourceOutput,

                float PistonOutput
            )
            GetValvesStatus()
        {
            var d = LiquidControlBoard.Instance.Livedata.CtrlInformationData;
            return (d.OpenCloseValves, d.ControlValveVinL, d.ControlValveVoutL, d.ControlValveVinH, d.ControlValveVoutH, d.PumpSourceOutput, d.PistonOutput);
        }


        /// <summary>
        /// Unpacks the tuple in order into Commands.SetValvesStatus. Its field order must match
        /// that command's parameter order, since all seven are passed positionally.
        /// </summary>
        static bool SetValvesStatus
            (
                (
                        byte valvesStatus,

                        float ControlValveVinLDutyCycle,

                        float ControlValveVoutLDutyCycle,

                        float ControlValveVinHDutyCycle,

                        float ControlValveVoutHDutyCycle,

                        float PumpSourceOutput,

                        float PistonOutput
                )
                valvesStatus
            )
        {
            return LiquidControlBoard.Commands.SetValvesStatus(valvesStatus.valvesStatus, valvesStatus.ControlValveVinLDutyCycle, valvesStatus.ControlValveVoutLDutyCycle,valvesStatus.ControlValveVinHDutyCycle,valvesStatus.ControlValveVoutHDutyCycle,valvesStatus.PumpSourceOutput,valvesStatus.PistonOutput);
        }




        #endregion

        #region Service Gas Control
        /// <summary>
        /// Sends every gas output exactly as given in the request, with no read of live data first.
        /// </summary>
        static NngBooleanModel SetGasControlOutput_All(NngCommMsg msg)
        {
            var ctrlOutput = msg.GetNngModel<NngGasControlOutput>();
            var r = SetGasControlOutput(ctrlOutput);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_VIn(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetGasControlOutput();
            s.VIn = model.FloatModel;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_VOut(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetGasControlOutput();
            s.VOut = model.FloatModel;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_Pump(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngFloatModel>();
            var s = GetGasControlOutput();
            s.Pump = model.FloatModel;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_Vent(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.VVent = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V1(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V1 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V2(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V2 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V3(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V3 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V4(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V4 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V5(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V5 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// Before V5 is opened while both modules are online, the high module's pressure is
        /// compared with 1.5 times the low module's span in kPa. For example, a 100 kPa span
        /// refuses opening above 150 kPa. Closing V5 is never checked, and the check is skipped if
        /// either module is offline.
        /// </summary>
        static NngBooleanModel SetSafetyGasControlOutPut_V5(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            if (model.BooleanValue)
            {
                if (GasControlBoard.Instance.IPMH.IsOnline && GasControlBoard.Instance.IPML.IsOnline) //performance  safety check pressure firstly.
                {
                    var pressureH = GasControlBoard.Instance.Livedata.HighPMPressure_kPa;
                    var maxValueOfIPMLRange = PressureUnit.ConverttoKPa(GasControlBoard.Instance.IPML.Channel.Range.Span, GasControlBoard.Instance.IPML.Channel.PUnit);
                    if (pressureH > maxValueOfIPMLRange * 1.5)
                    {
                        //Safety check failed
                        return new NngBooleanModel(false);
                    }
                }
            }
            var s = GetGasControlOutput();
            s.V5 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_V6(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.V6 = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        static NngBooleanModel SetGasControlOutput_IV(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var s = GetGasControlOutput();
            s.IV = model.BooleanValue;
            var r = SetGasControlOutput(s);
            return new NngBooleanModel(r);
        }
        /// <summary>
        /// Maps the gas board's live data into a request model so single-field setters can resend
        /// the current state of every other output.
        /// </summary>
        static NngGasControlOutput GetGasControlOutput()
        {
            var l = GasControlBoard.Instance.Livedata;
            return new NngGasControlOutput()
            {
                VIn = l.VIn,
                VOut = l.VOut,
                Pump = l.PumpPWM,
                VVent = l.VVentState,
                V1 = l.V1State,
                V2 = l.V2State,
                V3 = l.V3State,
                V4 = l.V4State,
                V5 = l.V5State,
                V6 = l.V6State,
                IV = l.IVState
            };
        }
        /// <summary>
        /// Packs the valve booleans into one byte: VVent is bit 0 and V1 to V6 are bits 1 to 6,
        /// with IV as bit 7. For example, VVent, V2 and IV give 1 + 4 + 128 = 133. The byte is sent
        /// with VIn, VOut and Pump through Commands.SetToManualControlMode.
        /// </summary>
        static bool SetGasControlOutput(NngGasControlOutput ctrlOutput)
        {
            byte valvesStatus = 0;
            if (ctrlOutput.VVent) valvesStatus |= 1;
            if (ctrlOutput.V1) valvesStatus |= 2;
            if (ctrlOutput.V2) valvesStatus |= 4;
            if (ctrlOutput.V3) valvesStatus |= 8;
            if (ctrlOutput.V4) valvesStatus |= 16;
            if (ctrlOutput.V5) valvesStatus |= 32;
            if (ctrlOutput.V6) valvesStatus |= 64;
            if (ctrlOutput.IV) valvesStatus |= 128;
            return GasControlBoard.Commands.SetToManualControlMode(ctrlOutput.VIn, ctrlOutput.VOut, ctrlOutput.Pump, valvesStatus);
        }
        #endregion
    }
}
