/*
 * These handlers serve calibration requests that arrive as NngCommMsg. Most of them decode a model
 * from the message, look up the pressure module with
 * ServiceManager.GetPressureModuleByModuleIndex, run a PMCommands call and wrap the result in an
 * Nng model; a missing module yields a false or empty result. CalStart and CalAbort share state
 * held on ServiceManager (CalibrationBeforePType, CalibrationPFItem, CalibrationPMType) and the
 * board's LiveDataRunningMode. CalStart calls CalAbort first, then switches the board into
 * calibration and aligns the controller's range and pressure type; CalAbort puts them back and
 * clears that state. The read paths convert device values from kPa into the channel unit,
 * WriteCalPoint converts the other way, and the remind-config pair copies three remind-time groups
 * between user config and the message model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Module;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using Xmas12.Business;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Describes one module for the client, all in the selected functional item's unit. When
        /// the selected inner range is Absolute but that unit is of Gauge type, ".a" is appended to
        /// the unit name, so a unit named "kPa" becomes "kPa.a". The same text is appended to every
        /// inner range string and is also returned as UnitText.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM GetCalibrationPM(TelveriaPressureModule pm, BoardPMType pMType)
        {
            PressureFunctionalItem selectedFunctionalItem = pm.Channel.SelectedPressureFunctionalItem;
            PressureType type = pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
            PressureUnit channelUnit = selectedFunctionalItem.PUnit;
            string text = type == PressureType.Absolute && channelUnit.PUnitType == PressureUnitType.Gauge
                ? $"{channelUnit.Name}.a"
                : channelUnit.Name;

            var txtBuilder = new StringBuilder();
            // Each functional item's inner range is converted from that item's own unit into the
            // selected item's unit, so every range in the list is shown in one unit. Each entry is
            // written with a leading "、" separator.
            foreach (PressureFunctionalItem functionalItem in pm.Channel.PressureFunctionalItems)
            {
                int decimals = functionalItem.InnerRange.Digits;
                PressureUnit unit = functionalItem.InnerRange.PUnit;
                double lrv = Xmas12.Core.Unit.Convert(functionalItem.InnerRange.LRV, unit, channelUnit);
                double urv = Xmas12.Core.Unit.Convert(functionalItem.InnerRange.URV, unit, channelUnit);
                // Each limit is rounded to 7 decimal places and narrowed to float, then formatted
                // with the item's own Digits.
                string rangeTxt = XConvert.ToRangeString((float)Math.Round(lrv, 7), (float)Math.Round(urv, 7), decimals) + " " + text;
                txtBuilder.Append("、").Append(rangeTxt);
            }
            // The separator is one character long, so dropping index 0 removes only the leading
            // one. For example "、A、B" becomes "A、B". If the channel has no items the builder stays
            // empty and InnerRangText is "".
            if (txtBuilder.Length > 0)
                txtBuilder.Remove(0, 1);

            // ModuleIndex is the numeric value of pMType. CalStart later casts a ModuleIndex back
            // to BoardPMType, so the two must stay in step. Lrv and Urv come from the channel's
            // union range, converted into the selected unit and rounded to 2 decimals.
            NngCalibrationPM result = new NngCalibrationPM
            {
                PMType = pMType,
                ModuleIndex = (int)pMType,
                Id = pm.Id,
                InnerRangText = txtBuilder.ToString(),
                UnitText = text,
                UnitID = channelUnit.Id,
                Lrv = Math.Round(pm.Channel.UnionRange.LRV.Convert(pm.Channel.UnionRange.Unit, channelUnit), 2),
                Urv = Math.Round(pm.Channel.UnionRange.URV.Convert(pm.Channel.UnionRange.Unit, channelUnit), 2),
                InnerPType=pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType,
                IsMultiRange = pm.Channel.IsMultirange,
                IsInnerModule = pm.IsInnerModule,
            };
            return result;
        }

        /// <summary>
        /// The message carries only an integer module index. If that module is the board's
        /// controlling module, zeroing goes through the controller; any other module is zeroed with
        /// its own command. An unknown index returns false.
        /// </summary>
        private static NngBooleanModel SetZeroByModule(NngCommMsg msg)
        {
            NngIntgerModel intModel = msg.GetNngModel<NngIntgerModel>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(intModel.IntgerValue);
            bool isOk = false;
            if (pressureModule != null)
            {
                if (pressureModule == ServiceManager.Controller.Board.ControllingModule)
                {
                    isOk = ServiceManager.Controller.Zero();
                }
                else
                {
                    isOk = pressureModule.PMCommands.Zero();
                }
            }
            else
                isOk = false;
            NngBooleanModel boolResult = new NngBooleanModel(isOk);
            return boolResult;
        }

        /// <summary>
        /// Resets the zero of the module named by the integer index. The command's own result is
        /// returned, and an unknown index gives false.
        /// </summary>
        private static NngBooleanModel ResetZero(NngCommMsg msg)
        {
            NngIntgerModel intModel = msg.GetNngModel<NngIntgerModel>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(intModel.IntgerValue);
            bool isOk = false;
            if (pressureModule != null)
                isOk = pressureModule.PMCommands.ResetZero();
            else
                isOk = false;
            NngBooleanModel boolResult = new NngBooleanModel(isOk);
            return boolResult;
        }

        /// <summary>
        /// Unlike the zero handlers, this one decodes NngCalModule, which carries a module index
        /// and a calibration role. The role is passed to the restore command.
        /// </summary>
        private static NngBooleanModel Restore(NngCommMsg msg)
        {
            NngCalModule calModule = msg.GetNngModel<NngCalModule>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
            bool isOk = false;
            if (pressureModule != null)
                isOk = pressureModule.PMCommands.Restore(calModule.Role);
            else
                isOk = false;
            NngBooleanModel boolResult = new NngBooleanModel(isOk);
            return boolResult;
        }

        /// <summary>
        /// The multi-range or single-range query is chosen by the request's IsMultiRange flag, not
        /// by the channel. The out values are copied whatever the query returns, and IsOK alone
        /// tells whether they can be relied on. ReadCalPointList also calls this with its own
        /// message.
        /// </summary>
        private static NngCalibrationState GetCalState(NngCommMsg msg)
        {
            NngCalibrationState state = new NngCalibrationState();
            NngCalModule calModule = msg.GetNngModel<NngCalModule>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);

            if (pressureModule != null)
            {
                bool manufacturer, user;
                int calPointCount;
                if (calModule.IsMultiRange) state.IsOK = pressureModule.PMCommands.GetCalState_MultiRange(out manufacturer, out user, out calPointCount);
                else state.IsOK = pressureModule.PMCommands.GetCalState(out manufacturer, out user, out calPointCount);

                state.Manufacturer = manufacturer;
                state.User = user;
                state.CalPointCount = calPointCount;
            }
            else state.IsOK = false;

            return state;
        }

        /// <summary>
        /// Reads the calibration date for the requested role. There is no failure flag: a missing
        /// module or a failed read both give an empty string.
        /// </summary>
        private static NngStringModel GetCalDate(NngCommMsg msg)
        {
            NngCalModule calModule = msg.GetNngModel<NngCalModule>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
            NngStringModel msgCalDate = new NngStringModel(string.Empty);
            if (pressureModule != null)
            {
                if (pressureModule.PMCommands.GetCalDate(calModule.Role, out string calDate))
                {
                    msgCalDate.StringValue = calDate;
                }
            }
            return msgCalDate;
        }

        /// <summary>
        /// Chooses the role itself. It first queries the calibration state, then prefers the user
        /// calibration date and falls back to the manufacturer date.
        /// </summary>
        private static NngStringModel GetCalDateWithoutRole(NngCommMsg msg)
        {
            NngIntgerModel intModel = msg.GetNngModel<NngIntgerModel>();
            TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(intModel.IntgerValue);
            NngStringModel msgCalDate = new NngStringModel(string.Empty);

            if (pressureModule != null)
            {
                bool mfm = false;
                bool user = false;
                int calPointCount = 0;
                // On a multi-range channel the multi-range state query is tried first, and the
                // single-range query is used only if that one reports failure. The result of the
                // fallback query is not checked, so mfm and user hold whatever it returned through
                // its out parameters.
                if (((TelveriaPressureModule)pressureModule).Channel.IsMultirange)
                {
                    if (!pressureModule.PMCommands.GetCalState_MultiRange(out mfm, out user, out calPointCount))
                        pressureModule.PMCommands.GetCalState(out mfm, out user, out calPointCount);
                }
                else
                    pressureModule.PMCommands.GetCalState(out mfm, out user, out calPointCount);

                if (user == true)
                {
                    if (pressureModule.PMCommands.GetCalDate(CalibrationRole.User, out string calDate))
                    {
                        msgCalDate.StringValue = calDate;
                    }
                }

                // The manufacturer date is tried whenever no user date was obtained. This includes
                // a successful read that returned an empty string.
                if (string.IsNullOrEmpty(msgCalDate.StringValue))
                {
                    if (mfm == true)
                    {
                        if (pressureModule.PMCommands.GetCalDate(CalibrationRole.Manufacturer, out string calDate))
                        {
                            msgCalDate.StringValue = calDate;
                        }
                    }
                }
            }
            return msgCalDate;
        }
        /// <summary>
        /// Builds the calibration point list for one module and role. IsOK becomes true as soon as
        /// the module is found, even if the date read fails, the module cannot read calibration
        /// data, or some point reads fail, so PointList may be empty. Any exception is logged and
        /// gives IsOK false.
        /// </summary>
        private static NngCalPointList ReadCalPointList(NngCommMsg msg)
        {
            NngCalPointList pointList = new NngCalPointList();
            try
            {
                NngCalModule calModule = msg.GetNngModel<NngCalModule>();
                TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
                if (pressureModule != null)
                {


                    if (pressureModule.PMCommands.GetCalDate(calModule.Role, out string calDate))
                    {
                        pointList.CalDate = calDate;
                    }

                    // UnitText here is based on the channel's PUnit. The ".a" rule is the same as
                    // in GetCalibrationPM.
                    PressureUnit selectedPriority = pressureModule.Channel.PUnit;
                    PressureType pType = pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    pointList.UnitText = pType == PressureType.Absolute && selectedPriority.PUnitType == PressureUnitType.Gauge
                        ? $"{selectedPriority.Name}.a"
                        : selectedPriority.Name;

                    if (pressureModule.Feature.IsCalibrationDataReadSupport)
                    {


                        // GetCalState decodes the same message, so it sees the same module index
                        // and IsMultiRange flag as this method. If it fails, calPointCount stays 0
                        // and no points are read.
                        NngCalibrationState calState = GetCalState(msg);
                        int calPointCount = 0;
                        if (calState.IsOK)
                        {
                            calPointCount = calState.CalPointCount;
                            float refValue = float.NaN;
                            float calValue = float.NaN;

                            // Point indices sent to the module are 1-based (i + 1), while
                            // calPointCount is passed as the total. A point whose read fails is
                            // skipped, so the list can be shorter than calPointCount.
                            for (int i = 0; i < calPointCount; i++)
                            {
                                bool isSuccess = calModule.IsMultiRange ?
                                    pressureModule.PMCommands.ReadCalData_MultiRange(calModule.Role, calPointCount, i + 1, out refValue, out calValue)
                                    : pressureModule.PMCommands.ReadCalData(calModule.Role, calPointCount, i + 1, out refValue, out calValue);
                                if (isSuccess)
                                {
                                    NngCalPoint point = new NngCalPoint();
                                    // Values come back from the module in kPa and are converted
                                    // into the channel unit. They are then formatted with the
                                    // selected item's Digits, the channel range's Digits and the
                                    // option's DigitsMax.
                                    point.RefValue = XConvert.ToString(Unit.Convert(refValue, PressureUnit.kPa, pressureModule.Channel.PUnit),
                                        pressureModule.Channel.SelectedPressureFunctionalItem.Range.Digits, pressureModule.Channel.Range.Digits,
                                        pressureModule.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax);
                                    point.CalValue = XConvert.ToString(Unit.Convert(calValue, PressureUnit.kPa, pressureModule.Channel.PUnit),
                                        pressureModule.Channel.SelectedPressureFunctionalItem.Range.Digits, pressureModule.Channel.Range.Digits,
                                        pressureModule.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax);
                                    pointList.PointList.Add(point);
                                }
                            }
                        }
                    }

                    pointList.IsOK = true;
                }
                else
                {
                    pointList.IsOK = false;
                }
            }
            catch (Exception ex)
            {
                pointList.IsOK = false;
                Xmas12.Log.LogHelper.Error(ex);
            }
            return pointList;
        }

        /// <summary>
        /// Returns the default calibration points for a module rather than stored data. Low and
        /// High are the union range converted into the selected item's unit and rounded to 2
        /// decimals. Any exception is logged and gives IsOK false.
        /// </summary>
        private static NngModuleCalPointList ReadModuleCalPointList(NngCommMsg msg)
        {
            NngModuleCalPointList pointList = new NngModuleCalPointList();
            try
            {
                NngCalModule calModule = msg.GetNngModel<NngCalModule>();
                TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
                if (pressureModule != null)
                {
                    PressureFunctionalItem item = pressureModule.Channel.SelectedPressureFunctionalItem;
                    PressureUnit selectedPriority = item.PUnit;
                    PressureType pType = pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    pointList.UnitText = pType == PressureType.Absolute && selectedPriority.PUnitType == PressureUnitType.Gauge
                        ? $"{selectedPriority.Name}.a"
                        : selectedPriority.Name;
                    pointList.Low = Math.Round(pressureModule.Channel.UnionRange.LRV.Convert(pressureModule.Channel.UnionRange.Unit, selectedPriority), 2);
                    pointList.High = Math.Round(pressureModule.Channel.UnionRange.URV.Convert(pressureModule.Channel.UnionRange.Unit, selectedPriority), 2);
                    // The helper returns the default points in kPa. Each point is converted into
                    // the channel's PUnit and formatted using the union range's Decimals, so it
                    // matches the unit given in UnitText only when the selected item's unit equals
                    // the channel unit.
                    List<double> kPaUnitDefaultPoint = PressureHelper.GetDefaultCalibrationPointsWithkPa(pressureModule.Channel);
                    foreach (double v in kPaUnitDefaultPoint)
                    {
                        string s = XConvert.ToString(Unit.Convert(v, PressureUnit.kPa, pressureModule.Channel.PUnit),
                            pressureModule.Channel.SelectedPressureFunctionalItem.Range.Digits, pressureModule.Channel.UnionRange.Decimals,
                            pressureModule.Channel.SelectedPressureFunctionalItem.Range.Option.DigitsMax);
                        pointList.PointList.Add(s);
                    }

                    pointList.IsOK = true;
                }
                else
                {
                    pointList.IsOK = false;
                }
            }
            catch (Exception ex)
            {
                pointList.IsOK = false;
                Xmas12.Log.LogHelper.Error(ex);
            }
            return pointList;
        }

        /// <summary>
        /// Copies the four fields of each of the three groups (inner, external and ATM module) from
        /// the stored user config into the message model. The message itself is not read.
        /// </summary>
        private static NngModuleCalibrationRemind GetModuleCalibrationRemindConfig(NngCommMsg msg)
        {
            ModuleCalibrationRemindConfig config = UserConfigManager.GetCalibrationRemindConfig();
            NngModuleCalibrationRemind resultConfig = new NngModuleCalibrationRemind();
            resultConfig.InnerModuleRemindTime.Enable = config.InnerModuleRemindTime.Enable;
            resultConfig.InnerModuleRemindTime.Type = config.InnerModuleRemindTime.Type;
            resultConfig.InnerModuleRemindTime.RemindDate = config.InnerModuleRemindTime.RemindDate;
            resultConfig.InnerModuleRemindTime.RemindDays = config.InnerModuleRemindTime.RemindDays;
            resultConfig.ExterModuleRemindTime.Enable = config.ExterModuleRemindTime.Enable;
            resultConfig.ExterModuleRemindTime.Type = config.ExterModuleRemindTime.Type;
            resultConfig.ExterModuleRemindTime.RemindDate = config.ExterModuleRemindTime.RemindDate;
            resultConfig.ExterModuleRemindTime.RemindDays = config.ExterModuleRemindTime.RemindDays;
            resultConfig.ATMModuleRemindTime.Enable = config.ATMModuleRemindTime.Enable;
            resultConfig.ATMModuleRemindTime.Type = config.ATMModuleRemindTime.Type;
            resultConfig.ATMModuleRemindTime.RemindDate = config.ATMModuleRemindTime.RemindDate;
            resultConfig.ATMModuleRemindTime.RemindDays = config.ATMModuleRemindTime.RemindDays;
            return resultConfig;
        }

        /// <summary>
        /// The stored config is fetched and the incoming fields are written over it. The object
        /// passed to SetCalibrationRemindConfig is therefore the fetched one, and any member not
        /// copied here keeps the value it was fetched with. The save result is what the client
        /// receives.
        /// </summary>
        private static NngBooleanModel SetModuleCalibrationRemindConfig(NngCommMsg msg)
        {
            NngModuleCalibrationRemind resultConfig = msg.GetNngModel<NngModuleCalibrationRemind>();
            ModuleCalibrationRemindConfig config = UserConfigManager.GetCalibrationRemindConfig();
            config.ATMModuleRemindTime.Enable = resultConfig.ATMModuleRemindTime.Enable;
            config.ATMModuleRemindTime.Type = resultConfig.ATMModuleRemindTime.Type;
            config.ATMModuleRemindTime.RemindDate = resultConfig.ATMModuleRemindTime.RemindDate;
            config.ATMModuleRemindTime.RemindDays = resultConfig.ATMModuleRemindTime.RemindDays;
            config.InnerModuleRemindTime.Enable = resultConfig.InnerModuleRemindTime.Enable;
            config.InnerModuleRemindTime.Type = resultConfig.InnerModuleRemindTime.Type;
            config.InnerModuleRemindTime.RemindDate = resultConfig.InnerModuleRemindTime.RemindDate;
            config.InnerModuleRemindTime.RemindDays = resultConfig.InnerModuleRemindTime.RemindDays;
            config.ExterModuleRemindTime.Enable = resultConfig.ExterModuleRemindTime.Enable;
            config.ExterModuleRemindTime.Type = resultConfig.ExterModuleRemindTime.Type;
            config.ExterModuleRemindTime.RemindDate = resultConfig.ExterModuleRemindTime.RemindDate;
            config.ExterModuleRemindTime.RemindDays = resultConfig.ExterModuleRemindTime.RemindDays;
            return new NngBooleanModel(UserConfigManager.SetCalibrationRemindConfig(config));
        }

        /// <summary>
        /// Starts a calibration. The steps are: clear any earlier calibration, switch live data to
        /// calibration mode, record the controller's pressure type, and put the controller on the
        /// module's range. It then builds the calibration functional item, puts every online module
        /// into the calibrated module's unit, and sends the start command. Any exception returns
        /// false.
        /// </summary>
        private static NngBooleanModel CalStart(NngCommMsg msg)
        {
            try
            {
                NngCalModule calModule = msg.GetNngModel<NngCalModule>();
                TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
                if (pressureModule != null)
                {
                    // 启动校准前先取消校准
                    CalAbort(msg);
                    // This line must come after CalAbort, because CalAbort sets the mode to NORMAL
                    // and clears the shared calibration state. The return value of CalAbort is
                    // ignored, so a failed abort does not stop the start.
                    ServiceManager.Controller.Board.LiveDataRunningMode = LiveDataRunningMode.CALIBRATION;

                    //记录控制模块的量程类型,将控制模块设置与当前操作模块同一量程
                    ServiceManager.CalibrationBeforePType = ServiceManager.Controller.PressureType;
                    // Range setup depends on the board and the module. On a liquid board, IPMH or
                    // the first external module gets both the range index and Manual selection. On
                    // a gas board, the first external module gets Manual selection only, while
                    // IPMH or IPML get both. Any other module skips this step. A false return here
                    // leaves the mode at CALIBRATION and CalibrationBeforePType recorded, for
                    // CalAbort to restore later.
                    if (ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        if (pressureModule == LiquidControlBoard.Instance.IPMH
                            || pressureModule == LiquidControlBoard.Instance.ExternalModules[0])
                        {
                            if (SetRangeSelectedIndex(pressureModule.Channel.SelectedPressureFunctionalItem.LogicalId) == false
                                || SetRangeSelectionMode(RangeSelectionMode.Manual) == false)
                            {
                                return new NngBooleanModel(false);
                            }
                        }
                    }
                    else
                    {
                        if (pressureModule == GasControlBoard.Instance.ExternalModules[0])
                        {
                            if (SetRangeSelectionMode(RangeSelectionMode.Manual) == false)
                                return new NngBooleanModel(false);
                        }
                        else if (pressureModule == GasControlBoard.Instance.IPMH
                            || pressureModule == GasControlBoard.Instance.IPML)
                        {
                            if (SetRangeSelectedIndex(pressureModule.Channel.SelectedPressureFunctionalItem.LogicalId) == false
                                 || SetRangeSelectionMode(RangeSelectionMode.Manual) == false)
                            {
                                return new NngBooleanModel(false);
                            }
                        }
                    }

                    // When the module's inner range type differs from the controller's, a clone of
                    // the current ControlOption is changed and applied through SetControlOption.
                    // CalAbort restores the type recorded in CalibrationBeforePType.
                    if (pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.PType != ServiceManager.Controller.PressureType)
                    {
                        ControlOption controlOption = ServiceManager.Controller.ControlOption.Clone();
                        controlOption.PressureType = pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                        if (ServiceManager.Controller.SetControlOption(controlOption) == false)
                            return new NngBooleanModel(false);
                    }

                    // CalibrationPFItem is a new functional item with a fresh Guid, built from the
                    // channel's union range. It is given the module's pressure type, the channel
                    // unit and 8 digits, and it takes its LogicalId from the channel's
                    // SelectedFunctionalItem. CalibrationPMType records which module is being
                    // calibrated; CalAbort resets it to Unknown.
                    ServiceManager.CalibrationPFItem = new PressureFunctionalItem(
                        Guid.NewGuid(),
                        null,
                        new TPressureRange(pressureModule.Channel.UnionRange));
                    ServiceManager.CalibrationPFItem.InitializeProcessVariableManager();
                    ServiceManager.CalibrationPFItem.InitializeProcessFunctionManager();
                    ServiceManager.CalibrationPFItem.SetParameters(
                        pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.PType,
                        pressureModule.Channel.PUnit,
                        8);
                    ServiceManager.CalibrationPFItem.LogicalId = pressureModule.Channel.SelectedFunctionalItem.LogicalId;
                    ServiceManager.CalibrationPMType = (BoardPMType)calModule.ModuleIndex;
                    // Every online module on the board is switched to the calibrated module's
                    // channel unit. On a liquid board these are IPMH and the first external
                    // module; on a gas board they are IPMH, IPML and the first external module.
                    var pc = pressureModule.Channel.PUnit;
                    if (ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        if (LiquidControlBoard.Instance.IPMH.IsOnline)
                        {
                            SetPMPressureUnit(LiquidControlBoard.Instance.IPMH, pc);
                        }

                        if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                        {
                            SetPMPressureUnit(LiquidControlBoard.Instance.ExternalModules[0], pc);
                        }
                    }
                    else
                    {
                        if (GasControlBoard.Instance.IPMH.IsOnline)
                        {
                            SetPMPressureUnit(GasControlBoard.Instance.IPMH, pc);
                        }

                        if (GasControlBoard.Instance.IPML.IsOnline)
                        {
                            SetPMPressureUnit(GasControlBoard.Instance.IPML, pc);
                        }

                        if (GasControlBoard.Instance.IsExternalModuleOnline)
                        {
                            SetPMPressureUnit(GasControlBoard.Instance.ExternalModules[0], pc);
                        }
                    }

                    bool isSuccess = false;
                    // The start command follows the request's IsMultiRange flag. A failed start
                    // returns false without undoing the mode, range or unit changes made above.
                    if (calModule.IsMultiRange)
                        isSuccess = pressureModule.PMCommands.CalStart_MultiRange(calModule.Role);
                    else
                        isSuccess = pressureModule.PMCommands.CalStart(calModule.Role);
                    if (isSuccess == false)
                    {
                        return new NngBooleanModel(false);
                    }
                    return new NngBooleanModel(true);
                }
                else
                    return new NngBooleanModel(false);
            }
            catch (Exception)
            {
                return new NngBooleanModel(false);
            }
        }

        /// <summary>
        /// Only the unit changes: the channel keeps its own PType and the digits of its selected
        /// functional item.
        /// </summary>
        private static void SetPMPressureUnit(TelveriaPressureModule pm, PressureUnit unit)
        {
            pm.Channel.SetParameters(pm.Channel.PType, unit, pm.Channel.SelectedPressureFunctionalItem.Digits);
        }

        /// <summary>
        /// Writes one calibration point. Both values are parsed with Convert.ToSingle and converted
        /// from the channel unit into kPa, which is the reverse of the conversion in
        /// ReadCalPointList. Any exception gives false.
        /// </summary>
        private static NngBooleanModel WriteCalPoint(NngCommMsg msg)
        {
            bool isOk = false;
            try
            {
                NngWritePoint model = msg.GetNngModel<NngWritePoint>();
                TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(model.ModuleIndex);
                if (pressureModule != null)
                {
                    float refValue = System.Convert.ToSingle(model.RefValue).Convert(pressureModule.Channel.PUnit, PressureUnit.kPa);
                    float calValue = System.Convert.ToSingle(model.CalValue).Convert(pressureModule.Channel.PUnit, PressureUnit.kPa);
                    // On modules that can write calibration data directly, the multi-range path
                    // first sets the point count and then writes the point; the result of setting
                    // the count is not checked. Modules without direct write use CalPointByStep,
                    // which receives only the reference value and the inner range unit, so
                    // calValue is not used on that path.
                    if (pressureModule.Feature.IsCalibrationDataWriteDirectSupport)
                    {
                        if (model.IsMultiRange)
                        {
                            pressureModule.PMCommands.SetCalPointsCount_MultiRange(model.Role, model.PointsCount);
                            isOk = pressureModule.PMCommands.WriteCalData_MultiRange(model.Role,
                                model.PointsCount, model.PointIndex, refValue, calValue);
                        }
                        else
                        {
                            isOk = pressureModule.PMCommands.WriteCalData(model.Role,
                                model.PointsCount, model.PointIndex, refValue, calValue);

                        }
                    }
                    else
                    {
                        isOk = pressureModule.PMCommands.CalPointByStep(model.Role,
                            model.PointsCount, model.PointIndex, refValue, pressureModule.Channel.SelectedPressureFunctionalItem.InnerRange.Unit);
                    }
                }
                else
                {
                    isOk = false;
                }
            }
            catch (Exception)
            {
                isOk = false;
            }
            return new NngBooleanModel(isOk);
        }

        /// <summary>
        /// Ends a calibration and undoes what CalStart set up. The abort command follows
        /// IsMultiRange, and the result returned is that command's result unless restoring the
        /// pressure type fails. Any exception gives false.
        /// </summary>
        private static NngBooleanModel CalAbort(NngCommMsg msg)
        {
            bool isOk = false;
            try
            {
                NngCalModule calModule = msg.GetNngModel<NngCalModule>();
                TelveriaPressureModule pressureModule = ServiceManager.GetPressureModuleByModuleIndex(calModule.ModuleIndex);
                if (pressureModule != null)
                {
                    if (calModule.IsMultiRange)
                        isOk = pressureModule.PMCommands.CalAbort_MultiRange(calModule.Role);
                    else
                        isOk = pressureModule.PMCommands.CalAbort(calModule.Role);

                    // 取消校准
                    ServiceManager.Controller.Board.LiveDataRunningMode = LiveDataRunningMode.NORMAL;
                    // The pressure type is restored only when one was recorded (not Unknown) and
                    // it differs from the controller's current type. If SetControlOption fails,
                    // the method returns before the shared state below is cleared.
                    if (ServiceManager.CalibrationBeforePType != PressureType.Unknown
                        && ServiceManager.CalibrationBeforePType != ServiceManager.Controller.PressureType)
                    {
                        ControlOption controlOption = ServiceManager.Controller.ControlOption.Clone();
                        controlOption.PressureType = ServiceManager.CalibrationBeforePType;
                        if (ServiceManager.Controller.SetControlOption(controlOption) == false) return new NngBooleanModel(false);
                    }
                    // Clearing these values marks that no calibration is active. A later CalAbort
                    // then skips the pressure type restore, because CalibrationBeforePType is
                    // Unknown.
                    ServiceManager.CalibrationPFItem = null;
                    ServiceManager.CalibrationBeforePType = PressureType.Unknown;
                    ServiceManager.CalibrationPMType = BoardPMType.Unknown;
                }
                else
                {
                    isOk = false;
                }
            }
            catch (Exception) { isOk = false; }

            return new NngBooleanModel(isOk);
        }
    }
}
