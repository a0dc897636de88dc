/*
 * Serves the calibration and auto-tune requests that arrive over the NNG request/reply channel:
 * each request message is mapped to a static handler, and each handler decodes its model from the
 * message, acts on the board, and returns a reply model. Most handlers branch on
 * ServiceManager.Controller.Board.IsLiquidControl and use either the liquid board singleton or the
 * gas board singleton. The handlers keep no state of their own between calls. All live module and
 * board state is read on each call through ServiceManager and the two board singletons, and
 * calibration records are passed to and from IXVOTRA.DataCenter.DataManager.
 */
using System;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Maps each calibration-related MethodName to its handler on RepService, so nothing here
        /// answers a request until this has run. Registering a second handler under a MethodName
        /// already listed here would depend on how RepService treats duplicates.
        /// </summary>
        private static void InitHandler_Calibration()
        {
            RepService.RegisterMessageHandler(MethodName.GetCalibrationPMs, GetCalibrationPMs);
            RepService.RegisterMessageHandler(MethodName.ResetZero, ResetZero);
            RepService.RegisterMessageHandler(MethodName.SetMoudleZero, SetZeroByModule);
            RepService.RegisterMessageHandler(MethodName.Restore, Restore);
            RepService.RegisterMessageHandler(MethodName.GetCalState, GetCalState);
            RepService.RegisterMessageHandler(MethodName.ReadCalPointList, ReadCalPointList);
            RepService.RegisterMessageHandler(MethodName.ReadModuleCalPointList, ReadModuleCalPointList);
            RepService.RegisterMessageHandler(MethodName.CalStart, CalStart);
            RepService.RegisterMessageHandler(MethodName.WriteCalPoint, WriteCalPoint);
            RepService.RegisterMessageHandler(MethodName.CalAbort, CalAbort);
            RepService.RegisterMessageHandler(MethodName.CalSubmitWithDate, CalSubmitWithDate);
            RepService.RegisterMessageHandler(MethodName.AbsZero, AbsZero);
            RepService.RegisterMessageHandler(MethodName.GetCalDate, GetCalDate);
            RepService.RegisterMessageHandler(MethodName.GetCalDateWithoutRole, GetCalDateWithoutRole);
            RepService.RegisterMessageHandler(MethodName.SaveCalibrationRecord, SaveCalibrationRecord);
            RepService.RegisterMessageHandler(MethodName.ReadCalibrationRecords, ReadCalibrationRecords);
            RepService.RegisterMessageHandler(MethodName.DeleteCalibrationRecords, DeleteCalibrationRecords);
            RepService.RegisterMessageHandler(MethodName.GetModuleCalibrationRemindConfig, GetModuleCalibrationRemindConfig);
            RepService.RegisterMessageHandler(MethodName.SetModuleCalibrationRemindConfig, SetModuleCalibrationRemindConfig);
            RepService.RegisterMessageHandler(MethodName.StartAutoTune, StartAutoTune);
            RepService.RegisterMessageHandler(MethodName.StopAutoTune, StopAutoTune);
            RepService.RegisterMessageHandler(MethodName.SetAutoTuningTime, SetAutoTuningTime);
            RepService.RegisterMessageHandler(MethodName.GetAutoTuningTime, GetAutoTuningTime);
            RepService.RegisterMessageHandler(MethodName.RestoreAutoTune, RestoreAutoTune);
            RepService.RegisterMessageHandler(MethodName.GetAutoTuneSupplyRange, GetAutoTuneSupplyRange);
            RepService.RegisterMessageHandler(MethodName.ReadCalPointCount_MultiRange, ReadCalPointCount_MultiRange);
            RepService.RegisterMessageHandler(MethodName.WriteCalPointCount_MultiRange, WriteCalPointCount_MultiRange);
            RepService.RegisterMessageHandler(MethodName.GetCurrentPM, GetCurrentPM);
            RepService.RegisterMessageHandler(MethodName.GetGasSourceModule, GetGasSourceModule);

        }

        /// <summary>
        /// Describes the gas supply modules for the reply. It fills the S1 fields from
        /// PositiveSupplyPM and the S2 fields from VaccumSupplyPM, each only when that module is
        /// online. Range limits are given in the controller's current pressure unit and pressure
        /// type.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngGasSourcePMs GetGasSourceModule(NngCommMsg arg)
        {
            IXVOTRA.NngComm.BusinessModel.NngGasSourcePMs gasSourcePMs = new IXVOTRA.NngComm.BusinessModel.NngGasSourcePMs();
            // On a liquid controller nothing is filled, and the reply keeps the new object's
            // defaults.
            if (!ServiceManager.Controller.Board.IsLiquidControl)
            {
                Xmas12.Core.PressureUnit currentUnit = ServiceManager.Controller.PressureUnit;

                Xmas12.Core.PressureType currentPressureType = ServiceManager.Controller.PressureType;
                // The S1 and S2 blocks below follow the same steps and differ only in the module
                // and the target fields, so a change to one normally belongs in the other.
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.PositiveSupplyPM.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule s1pm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.PositiveSupplyPM;
                    Xmas12.Core.PressureType s1PType = s1pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    int s1Decimals = s1pm.Channel.SelectedPressureFunctionalItem.InnerRange.Decimals;
                    gasSourcePMs.S1Online = true;
                    gasSourcePMs.S1SN = s1pm.SN;
                    gasSourcePMs.S1Version = s1pm.SWVersion.Text;
                    gasSourcePMs.S1RangeText = s1pm.Channel.SelectedPressureFunctionalItem.InnerRange.RangeText;
                    double lrv = 0;
                    double urv = 0;
                    lrv = s1pm.Channel.SelectedPressureFunctionalItem.InnerRange.LRV_kPa;
                    urv = s1pm.Channel.SelectedPressureFunctionalItem.InnerRange.URV_kPa;
                    // The 100 kPa offset is applied only when the module's pressure type differs
                    // from the controller's. For example, a Gage module with 0..700 kPa shown
                    // while the controller is not Gage becomes -100..600. If the types differ but
                    // neither is Gage, no offset is applied.
                    if (currentPressureType != s1PType)
                    {
                        if (s1PType == Xmas12.Core.PressureType.Gage)
                        {
                            lrv = lrv - 100;
                            urv = urv - 100;
                        }
                        if (currentPressureType == Xmas12.Core.PressureType.Gage)
                        {
                            lrv = lrv + 100;
                            urv = urv + 100;
                        }
                    }
                    // The kPa limits are converted into the controller's current unit, then
                    // rounded to the module's own decimal count, not to a fixed precision.
                    gasSourcePMs.S1RangeLrv = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(lrv, currentUnit), s1Decimals);
                    gasSourcePMs.S1RangeUrv = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(urv, currentUnit), s1Decimals);
                }
                // Same steps as the S1 block, applied to the vacuum supply module and written to
                // the S2 fields.
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.VaccumSupplyPM.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule s2 = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.VaccumSupplyPM;
                    Xmas12.Core.PressureType s2PType = s2.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
                    int s2Decimals = s2.Channel.SelectedPressureFunctionalItem.InnerRange.Decimals;
                    gasSourcePMs.S2Online = true;
                    gasSourcePMs.S2SN = s2.SN;
                    gasSourcePMs.S2Version = s2.SWVersion.Text;
                    gasSourcePMs.S2RangeText = s2.Channel.SelectedPressureFunctionalItem.InnerRange.RangeText;
                    double lrv = 0;
                    double urv = 0;
                    lrv = s2.Channel.SelectedPressureFunctionalItem.InnerRange.LRV_kPa;
                    urv = s2.Channel.SelectedPressureFunctionalItem.InnerRange.URV_kPa;
                    if (currentPressureType != s2PType)
                    {
                        if (s2PType == Xmas12.Core.PressureType.Gage)
                        {
                            lrv = lrv - 100;
                            urv = urv - 100;
                        }
                        if (currentPressureType == Xmas12.Core.PressureType.Gage)
                        {
                            lrv = lrv + 100;
                            urv = urv + 100;
                        }
                    }
                    gasSourcePMs.S2RangeLrv = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(lrv, currentUnit), s2Decimals);
                    gasSourcePMs.S2RangeUrv = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(urv, currentUnit), s2Decimals);
                }
            }
            return gasSourcePMs;
        }
        #region Calibrate Module

        /// <summary>
        /// 获取校准模块列表
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPMs GetCalibrationPMs(NngCommMsg msg)
        {
            // Modules are added in a fixed order: high module, then low module (gas only), then
            // external module, ATM reference, and inner BPM. Modules that are not online are left
            // out, so the list can be empty.
            IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPMs nngModules = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPMs();

            // A liquid board offers only its IPMH, tagged PMH. A gas board offers IPMH as PMH and
            // IPML as PML.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                //液体控制器
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule selectpm = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH;
                    nngModules.Modules.Add(GetCalibrationPM(selectpm, BoardPMType.PMH));
                }
            }
            else
            {
                //气体控制器
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule selectpm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH;
                    nngModules.Modules.Add(GetCalibrationPM(selectpm, BoardPMType.PMH));
                }

                // PML exists only on the gas board, so the liquid branch has no counterpart.
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule selectpm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML;
                    nngModules.Modules.Add(GetCalibrationPM(selectpm, BoardPMType.PML));
                }
            }


            //PM_E1
            if (ServiceManager.Controller.Board.ExternalModules != null && ServiceManager.Controller.Board.ExternalModules.Count > 0 && ServiceManager.Controller.Board.ExternalModules[0].IsOnline)
            {
                // Only the first external module is listed, as ExtA. The condition checks for null
                // and for an empty collection before indexing [0].
                Xmas12.Business.PressureModule.TelveriaPressureModule selectpm = ServiceManager.Controller.Board.ExternalModules[0];
                nngModules.Modules.Add(GetCalibrationPM(selectpm, BoardPMType.ExtA));
            }

            IXVOTRA.ConfigCenter.Config.ProductFeatureConfig productFeatureConfig = IXVOTRA.ConfigCenter.MfrConfigManager.GetProductFeatureConfig();
            // The ATM reference module is listed only when the product feature config allows
            // pressure type change and the module is online.
            if (productFeatureConfig.IsSupportPressureTypeChange && ServiceManager.Controller.Board.ATMRefModule.IsOnline)
            {
                var atmpm = ServiceManager.Controller.Board.ATMRefModule;
                nngModules.Modules.Add(GetCalibrationPM(atmpm, BoardPMType.ATM));
                // When the ATM reference is an external module on a GPC2 board, the gas board's
                // inner BPM is added too. The code does not check IsOnline for it, unlike every
                // other entry.
                if (!atmpm.IsInnerModule && ServiceManager.Controller.Board.Feature.BoardCategory == IXVOTRA.BLL.Controller.Enums.ControlBoardCategory.GPC2)
                {
                    var bpm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.InnerBPM;
                    nngModules.Modules.Add(GetCalibrationPM(bpm, BoardPMType.BPM));
                }
            }

            return nngModules;
        }
        #endregion


        #region Calibration
        /// <summary>
        /// 获取当前的压力模块
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM GetCurrentPM(NngCommMsg arg)
        {

            // Describes the module the board is currently controlling with. Its limits are
            // expressed in the unit of that module's selected pressure functional item.
            Xmas12.Business.PressureModule.TelveriaPressureModule pm = ServiceManager.Controller.Board.ControllingModule;
            Xmas12.Core.PressureUnit currentUnit = pm.Channel.SelectedPressureFunctionalItem.PUnit;
            BoardPMType boardType = ServiceManager.GetBoardPMTypeByPM(pm);
            // ModuleIndex is the numeric value of the BoardPMType, so the index a caller sends
            // back must match that enum. Lrv and Urv come from the channel's UnionRange converted
            // into currentUnit and rounded to 2 decimals. For example, 1.23456 becomes 1.23.
            var calpm = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM()
            {
                PMType = boardType,
                ModuleIndex = (Int32)boardType,
                Id = pm.Id,
                InnerRangText = pm.Channel.SelectedFunctionalItem.RangeText,
                UnitText = pm.Channel.SelectedFunctionalItem.Range.Unit.Name,
                UnitID = pm.Channel.SelectedFunctionalItem.Range.Unit.Id,
                Lrv = Math.Round(Xmas12.Core.Units.Convert(pm.Channel.UnionRange.LRV, pm.Channel.UnionRange.Unit, currentUnit), 2),
                Urv = Math.Round(Xmas12.Core.Units.Convert(pm.Channel.UnionRange.URV, pm.Channel.UnionRange.Unit, currentUnit), 2),
                InnerPType = pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType,
                IsMultiRange = pm.Channel.IsMultirange
            };
            return calpm;
        }

        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel AbsZero(NngCommMsg msg)
        {
            IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationAbsZero entrys = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationAbsZero>();
            // The module is found by the ModuleIndex sent in the request. When no module matches,
            // the reply is false and ABSZero is not sent.
            Xmas12.Business.PressureModule.TelveriaPressureModule pm = ServiceManager.GetPressureModuleByModuleIndex(entrys.ModuleIndex);
            bool flag = false;
            if (pm != null)
                flag = pm.PMCommands.ABSZero(entrys.AbsZeroValue);
            else
                flag = false;
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(flag);
        }

        /// <summary>
        /// Decodes the role from the request and sends back the bool result of the overload below.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel StartAutoTune(NngCommMsg msg)
        {
            IXVOTRA.NngComm.BusinessModel.NngAutoTune entrys = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngAutoTune>();
            Xmas12.Core.CalibrationRole role = GetCalibrationRole(entrys.Role);
            var result = StartAutoTune(role);
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        /// <summary>
        /// Turns on auto range for every online module on the board. It then makes IPMH's selected
        /// pressure functional item the controller's selection, and only then starts the tune. The
        /// result stays false when IPMH is offline or the selection fails.
        /// </summary>
        private static bool StartAutoTune(Xmas12.Core.CalibrationRole role)
        {
            bool result = false;
            // The liquid board has no low module, so only IPMH and the first external module get
            // auto range here.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.Channel.SetIsAutoRangeEnabled(true);
                }
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IsExternalModuleOnline)
                {
                    IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0].Channel.SetIsAutoRangeEnabled(true);
                }
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    // The tune command is sent only if selecting IPMH's functional item succeeded.
                    // On the liquid board it is SelfCalibration with channel 0x00 and the start
                    // flag true.
                    var rs = ServiceManager.Controller.SetSelectedPressureFunctionItem(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.Channel.SelectedPressureFunctionalItem);
                    if (rs)
                        result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.SelfCalibration(0x00, true, role);
                }
            }
            else
            {
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.Channel.SetIsAutoRangeEnabled(true);
                }
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                {
                    IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.Channel.SetIsAutoRangeEnabled(true);
                }
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IsExternalModuleOnline)
                {
                    IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.ExternalModules[0].Channel.SetIsAutoRangeEnabled(true);
                }
                // The gas branch follows the same order as the liquid one, but it starts the tune
                // with SetToAutoTune instead of SelfCalibration.
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    var rs = ServiceManager.Controller.SetSelectedPressureFunctionItem(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.Channel.SelectedPressureFunctionalItem);
                    if (rs)
                    {
                        result = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Commands.SetToAutoTune(role);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Decodes the role and sends back the bool result of the overload below.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel StopAutoTune(NngCommMsg msg)
        {
            IXVOTRA.NngComm.BusinessModel.NngAutoTune entrys = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngAutoTune>();
            Xmas12.Core.CalibrationRole role = GetCalibrationRole(entrys.Role);
            var result = StopAutoTune(role);
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(result);
        }

        /// <summary>
        /// Ends an auto-tune. The liquid board gets an explicit SelfCalibration stop only once the
        /// valve calibration has reached 100% progress. In every other case, including any gas
        /// board, the controller is put back into measure mode.
        /// </summary>
        private static bool StopAutoTune(Xmas12.Core.CalibrationRole role)
        {
            bool result = true;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // Both conditions must hold. A liquid board still in CtrlValveCalibration below
                // 100% progress falls through to SetMeasure instead.
                if (ServiceManager.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.CtrlValveCalibration && ServiceManager.Controller.Board.BoardLiveData.ControlExecutinngProgress >= 100)
                {
                    result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.SelfCalibration(0x00, false, role);
                }
                else
                {
                    result = ServiceManager.Controller.SetMeasure();
                }
            }
            else
            {
                result = ServiceManager.Controller.SetMeasure();
            }
            // Control option and range selection configs are reloaded after every stop, whatever
            // the result was. This brings back settings the start may have changed, such as the
            // auto range enabled on the modules.
            IXVOTRA.BLL.NngService.ConfigHelper.ControllerConfigHelper.LoadControlOptionConfig();
            IXVOTRA.BLL.NngService.ConfigHelper.ControllerConfigHelper.LoadRangeSelectionConfig();
            return result;
        }
        /// <summary>
        /// 设置自校准时间
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetAutoTuningTime(NngCommMsg msg)
        {
            // The request must carry a Date. Reading Date.Value on an empty nullable throws
            // InvalidOperationException, and that exception leaves this handler.
            IXVOTRA.NngComm.BusinessModel.NngAutoTune calAutoTunes = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngAutoTune>();
            Xmas12.Core.CalibrationRole role = GetCalibrationRole(calAutoTunes.Role);
            //校准时间必须有值
            var rs = SetAutoTuningTime(role, calAutoTunes.Date.Value);
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(rs);
        }

        /// <summary>
        /// Writes the date to the board for the given role. The liquid board uses
        /// SetSelfCalibrationDate on channel 0x00 and the gas board uses SetAutoTuningTime. The
        /// bool reply is whatever that command returns.
        /// </summary>
        private static bool SetAutoTuningTime(Xmas12.Core.CalibrationRole role, DateTime date)
        {
            bool result = true;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                result = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.SetSelfCalibrationDate(0x00, role, date);
            }
            else
            {
                result = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Commands.SetAutoTuningTime(role, date);
            }
            return result;
        }

        private static IXVOTRA.NngComm.BusinessModel.NngAutoTune GetAutoTuningTime(NngCommMsg msg)
        {
            IXVOTRA.NngComm.BusinessModel.NngAutoTune calAutoTunes = msg.GetNngModel<IXVOTRA.NngComm.BusinessModel.NngAutoTune>();
            // Starts as default(DateTime) and is only filled through the out parameter of the
            // board command.
            DateTime result = new DateTime();
            Xmas12.Core.CalibrationRole role = GetCalibrationRole(calAutoTunes.Role);
            bool rs1 = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                rs1 = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.GetSelfCalibrationDate(0x00, role, out result);
            }
            else
            {
                rs1 = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Commands.GetAutoTuningTime(role, out result);
            }
            // The requested role is echoed back. Date is null whenever the board read fails, so
            // callers must not rely on a default date.
            var data = new IXVOTRA.NngComm.BusinessModel.NngAutoTune()
            {
                Role = calAutoTunes.Role,
                Date = rs1 ? result : null
            };
            return data;
        }

        /// <summary>
        /// Builds the supply pressure range text to show for auto-tune. It returns an empty string
        /// unless this is a gas board without pump assembly support whose IPMH is online.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngStringModel GetAutoTuneSupplyRange(NngCommMsg msg)
        {
            string supplyRange = string.Empty;

            // Liquid boards and gas boards with a pump assembly always get the empty string.
            if (!ServiceManager.Controller.Board.IsLiquidControl && !IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport)
            {
                //气体控制器 
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    Xmas12.Business.PressureModule.TelveriaPressureModule pm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH;
                    double urv = 0;
                    Xmas12.Core.PressureUnit range_unit = pm.Channel.UnionRange.Unit as Xmas12.Core.PressureUnit;
                    Xmas12.Core.PressureType unitType = pm.Channel.PType; //当前模块的压力类型
                    Xmas12.Core.PressureUnit unit = pm.Channel.PUnit; //当前模块的单位
                    int precision = pm.Channel.Range.Digits;//小数点位数

                    // An Absolute unit shown while the channel is in Gage mode gets ".a" added to
                    // its name. This keeps the text clear about which pressure type the numbers
                    // are in.
                    var unitName = (unitType == Xmas12.Core.PressureType.Gage && unit.PUnitType == Xmas12.Core.PressureUnitType.Absolute) ? unit.Name + ".a" : unit.Name;

                    //单位转换成kpa 用kpa单位进行计算、显示
                    urv = Xmas12.Core.PressureUnit.ConverttoKPa(pm.Channel.UnionRange.URV, range_unit);
                    // Worked example: a Gage union range with URV 700 kPa gives urv 600 here. If
                    // the channel type is also Gage, minUrv becomes 700 and maxUrv becomes 600 *
                    // 1.05 + 100 = 730. If the channel type is not Gage, the range is 600..630.
                    if (pm.Channel.UnionRange.PType == Xmas12.Core.PressureType.Gage)
                    {
                        urv -= 100;
                    }

                    var minUrv = urv;
                    if (unitType == Xmas12.Core.PressureType.Gage)
                    {
                        minUrv += 100;
                    }
                    // The upper limit allows 5% above the module URV. The 5% is taken before the
                    // Gage offset is added, so the offset is not scaled.
                    var maxUrv = urv * 1.05;
                    if (unitType == Xmas12.Core.PressureType.Gage)
                    {
                        maxUrv += 100;

                    }

                    // Both limits are converted from kPa into the channel unit and rounded to 7
                    // places. They are then formatted with the channel's range digit count, and
                    // the unit name is appended after a space.
                    supplyRange = Xmas12.DotNetEx.XConvert.ToRangeString((float)Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(minUrv, unit), 7),
                        (float)Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(maxUrv, unit), 7), precision) + " " + unitName;
                }
            }
            return new IXVOTRA.NngComm.BusinessModel.NngStringModel(supplyRange);
        }

        /// <summary>
        /// Restores the auto-tune calibration with the board's own restore command. The liquid
        /// board uses RestoreCalibration on channel 0x00 and the gas board uses
        /// RestoreAutoTuneToFactory. The reply is the bool result of that command.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel RestoreAutoTune(NngCommMsg msg)
        {
            bool rs = false;
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                rs = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Commands.RestoreCalibration(0x00);
            }
            else
            {
                rs = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Commands.RestoreAutoTuneToFactory();

            }
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(rs);

        }

        /// <summary>
        /// The same message is decoded again by ReadCalibrationRecords, so the record type used for
        /// the delete is the one used for the read. The delete is keyed on that type's Value and
        /// IsMfr, not on a record ID.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecords DeleteCalibrationRecords(NngCommMsg arg)
        {
            var recordType = arg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecordType>();
            // The reply is the record list left after the delete, which ModuleAPI.DeleteCalibrationRecords reads.
            IXVOTRA.DataCenter.DataManager.DeleteCalibrationRecord(recordType.Value, recordType.IsMfr);
            return ReadCalibrationRecords(arg);
        }

        /// <summary>
        /// Reads the stored records of one type, from either the manufacturer store or the other
        /// one as chosen by IsMfr. Each record is copied into the reply model: the stored Range
        /// becomes Name, and every indicating/standard value pair is copied in order.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecords ReadCalibrationRecords(NngCommMsg arg)
        {
            var recordType = arg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecordType>();
            var dbRecords = IXVOTRA.DataCenter.DataManager.GetCalibrationRecords(recordType.Value, recordType.IsMfr);
            var records = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecords();

            // A null result from DataManager yields an empty record list, not a null reply.
            if (dbRecords != null)
            {
                foreach (var dbRecord in dbRecords)
                {
                    var dataRecord = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecord();
                    dataRecord.ID = dbRecord.ID;
                    dataRecord.Name = dbRecord.Range;
                    dataRecord.CalibrationDate = dbRecord.CalibrationTime;
                    foreach (var calVal in dbRecord.CalibrationValues)
                    {
                        dataRecord.CalibrationValues.Add(new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationValues() { IndicatingValues = calVal.IndicatingValues, StandardValues = calVal.StandardValues });
                    }
                    records.CalRecords.Add(dataRecord);
                }
            }

            return records;
        }

        /// <summary>
        /// Converts the reply-model record back into a DataCenter record, the reverse of the
        /// mapping in ReadCalibrationRecords, and stores it under the record type's IsMfr choice.
        /// </summary>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SaveCalibrationRecord(NngCommMsg arg)
        {
            var calibrationRecord = arg.GetNngModel<IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecord>();
            // A message that decodes to null gets false, and nothing is saved.
            if (calibrationRecord != null)
            {
                var record = new IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationRecord();
                record.ID = calibrationRecord.ID;
                record.CalibrationTime = calibrationRecord.CalibrationDate;
                record.Range = calibrationRecord.Name;
                // RecordType is dereferenced here and below without a null check, so the request
                // must carry it.
                record.type = calibrationRecord.RecordType.Value;
                foreach (var calVal in calibrationRecord.CalibrationValues)
                {
                    record.CalibrationValues.Add(new IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationValue() { IndicatingValues = calVal.IndicatingValues, StandardValues = calVal.StandardValues });
                }
                IXVOTRA.DataCenter.DataManager.SaveCalibrationRecord(record, calibrationRecord.RecordType.IsMfr);
                // The reply is true once SaveCalibrationRecord returns. This handler reads no
                // result from that call.
                return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(true);
            }
            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(false);
        }
        #endregion

    }
}
