/*
 * Handles request messages that read and change the extension-interface outputs (CPS, DRV1, DRV2,
 * DO1 to DO3) and registers the module and range handlers. Every Set handler follows the same
 * path: it maps the request type to a DO name, builds a new config object, applies it through
 * ExtendInterfaceService.Instance.SetDORunningMode and then stores it with UserConfigManager. The
 * Get handlers build their reply from the stored config together with the live IsOn state of the
 * DO. The test pair must be called in order: ExtendInterfaceTestStart suspends the service and
 * forces CPS into manual mode, and ExtendInterfaceTestEnd resumes the service and reloads the
 * stored configuration.
 */
using Xmas12.Core;
using Xmas12.Business;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Diagnosis;
using Xmas12.Business.Pressure;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.DataCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using System.Linq;
using System;
using Xmas12.OS;
using Xmas12.Business.PressureModule;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using Xmas12.Log;
using Xmas12.Platform.Aaeon;
using PumpTubeStatus = Xmas12.Core.Pump.PumpTubeStatus;
using System.Threading;
using System.Diagnostics;
using System.Net.NetworkInformation;
using IXVOTRA.NngComm;
using System.Net.Sockets;
using PressureModule = Xmas12.Business.PressureModule.PressureModule;
using BaseModule = Xmas12.Business.BaseModule;
using Timer = System.Threading.Timer;
using IXVOTRA.BLL.App.Steps;
using System.Security;
using Switch = Xmas12.Core.Switch;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region Extend API
        /// <summary>
        ///设置扩展接口选项为默认值
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetExtendInterfaceOptionReset(NngCommMsg msg)
        {
            // The reset is followed straight away by a load, so the defaults just written are read
            // back within this same request. The reply is true unless one of the two calls throws.
            ExtendInterfaceConfigHelper.ExtensionInterfaceConfigReset();
            ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 扩展接口进行测试
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel ExtendInterfaceTestStart(NngCommMsg msg)
        {
            // The service is suspended first. While IsSuspend holds, SetExtendInterfaceDOIsOn
            // accepts local on/off requests for any DO, whatever its running mode.
            ExtendInterfaceService.Instance.Suspend();
            // The changed CPS config is used only to build the running mode below. It is not
            // passed to UserConfigManager.SetCPSConfig, and ExtendInterfaceTestEnd reloads the
            // stored configuration afterwards.
            var cpsConfig = UserConfigManager.GetCPSConfig();
            cpsConfig.OutputMode = ExtendInterfaceOutputMode.Manual;
            cpsConfig.CPSOutputParameter.SwitchStatus = Switch.SwitchStatus.SwitchOn;
            ExtendInterfaceService.Instance.SetDORunningMode("CPS", ExtendInterfaceConfigHelper.GetCPSByConfig(cpsConfig));
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 扩展接口结束测试
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel ExtendInterfaceTestEnd(NngCommMsg msg)
        {
            // Resume comes before the reload, so the outputs go back to the stored settings rather
            // than the manual CPS mode that ExtendInterfaceTestStart applied.
            ExtendInterfaceService.Instance.Resume();
            ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Switches one extension output on or off. A remote request is honoured only when the DO
        /// is in RemoteControl mode. A local request is honoured in Manual mode or at any time
        /// while the service is suspended. Example: DO2 in Status mode, local request, service not
        /// suspended gives false.
        /// </summary>
        static NngBooleanModel SetExtendInterfaceDOIsOn(NngCommMsg msg)
        {
            bool result = false;
            var ext = msg.GetNngModel<NngExtendInterfaceType>();
            string doName = string.Empty;
            // Any type outside the six listed leaves doName empty, and the method then returns
            // false without touching any DO.
            switch (ext.Type)
            {
                case ExtendInterfaceType.CPS:
                    doName = "CPS";
                    break;
                case ExtendInterfaceType.DRV1:
                    doName = "DRV1";
                    break;
                case ExtendInterfaceType.DRV2:
                    doName = "DRV2";
                    break;
                case ExtendInterfaceType.DO1:
                    doName = "DO1";
                    break;
                case ExtendInterfaceType.DO2:
                    doName = "DO2";
                    break;
                case ExtendInterfaceType.DO3:
                    doName = "DO3";
                    break;
                default:
                    doName = string.Empty;
                    break;
            }

            // The name is checked against DOs before use. The option handlers below index DOs
            // directly without this check.
            if (!string.IsNullOrEmpty(doName) && ExtendInterfaceService.Instance.DOs.ContainsKey(doName))
            {
                var extDo = ExtendInterfaceService.Instance.DOs[doName];
                if (ext.IsRemoteMode)
                {
                    if (extDo.RunningMode.Mode == ExtendInterfaceRunningMode.RemoteControl)
                        result = extDo.SetStatus(ext.IsOn);
                    else
                        result = false;
                }
                else
                {
                    if (extDo.RunningMode.Mode == ExtendInterfaceRunningMode.Manual || ExtendInterfaceService.Instance.IsSuspend)
                        result = extDo.SetStatus(ext.IsOn);
                    else
                        result = false;
                }
            }
            return new NngBooleanModel(result);
        }
        static NngExtendInterfaceCPSOption GetExtendInterfaceCPSOption(NngCommMsg msg)
        {
            var cpsConfig = UserConfigManager.GetCPSConfig();
            return GetNngExtendInterfaceCPSOptionByConfig(cpsConfig);
        }
        /// <summary>
        /// Only OutputMode comes from the config. ManualActiveState mirrors the live CPS output,
        /// CPSActiveState is always SwitchOn, and both Enable flags are false.
        /// </summary>
        static NngExtendInterfaceCPSOption GetNngExtendInterfaceCPSOptionByConfig(CPSConfig config)
        {
            var nngCps = new NngExtendInterfaceCPSOption();
            nngCps.Type = ExtendInterfaceType.CPS;
            nngCps.OutputMode = config.OutputMode;
            // Manual and CPSOutput are the only modes offered, and SetExtendInterfaceCPSOption
            // rejects any other mode.
            nngCps.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);
            nngCps.OutputModeList.Add(ExtendInterfaceOutputMode.CPSOutput);
            nngCps.ManualActiveState = ExtendInterfaceService.Instance.DOs["CPS"].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            nngCps.ManualActiveStateEnable = false;
            nngCps.CPSActiveState = Switch.SwitchStatus.SwitchOn;
            nngCps.CPSActiveStateEnable = false;
            return nngCps;
        }
        /// <summary>
        /// Accepts only the Manual and CPSOutput modes. The manual switch state is taken from the
        /// current CPS output, not from the request, and the CPS output parameter is always
        /// SwitchOn.
        /// </summary>
        static NngBooleanModel SetExtendInterfaceCPSOption(NngCommMsg msg)
        {
            bool result = false;
            var nngcps = msg.GetNngModel<NngExtendInterfaceCPSOption>();
            var cps = new CPSConfig();
            cps.OutputMode = nngcps.OutputMode;
            if (nngcps.OutputMode != ExtendInterfaceOutputMode.Manual &&
                nngcps.OutputMode != ExtendInterfaceOutputMode.CPSOutput)
            {
                // A rejected mode returns false before anything is applied or stored, and the
                // partly filled cps object is discarded.
                return new NngBooleanModel(false);
            }
            cps.ManualParameter = new ManualParameter() { SwitchStatus = ExtendInterfaceService.Instance.DOs["CPS"].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff };
            cps.CPSOutputParameter = new CPSOutputParameter() { SwitchStatus = Switch.SwitchStatus.SwitchOn };
            // The mode is applied to the running service before it is stored. If SetDORunningMode
            // throws, SetCPSConfig is not reached.
            ExtendInterfaceService.Instance.SetDORunningMode("CPS", ExtendInterfaceConfigHelper.GetCPSByConfig(cps));
            UserConfigManager.SetCPSConfig(cps);
            result = true;
            return new NngBooleanModel(result);
        }

        static NngExtendInterfaceDRVOption GetExtendInterfaceDRVOption(NngCommMsg msg)
        {
            var type = msg.GetNngModel<NngExtendInterfaceType>();
            return GetNngExtendInterfaceDRVOptionByConfig(type.Type);
        }
        /// <summary>
        /// For any type other than DRV1 or DRV2, the reply carries only Type, with no modes and no
        /// states.
        /// </summary>
        static NngExtendInterfaceDRVOption GetNngExtendInterfaceDRVOptionByConfig(ExtendInterfaceType type)
        {
            var nngDRV = new NngExtendInterfaceDRVOption();
            nngDRV.Type = type;

            DRVConfig drv = null;
            string doName = string.Empty;
            if (type == ExtendInterfaceType.DRV1)
            {
                drv = UserConfigManager.GetDRVConfig(ConfigFileName.DRV1);
                doName = "DRV1";
            }
            else if (type == ExtendInterfaceType.DRV2)
            {
                drv = UserConfigManager.GetDRVConfig(ConfigFileName.DRV2);
                doName = "DRV2";
            }
            else
                return nngDRV;
            nngDRV.OutputMode = drv.OutputMode;
            nngDRV.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);

            // Manual and RemoteControl states both mirror the same live output state, so they
            // always report the same value.
            nngDRV.ManualActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            nngDRV.ManualActiveStateEnable = false;
            nngDRV.OutputModeList.Add(ExtendInterfaceOutputMode.RemoteControl);
            nngDRV.RemoteControlActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            nngDRV.RemoteControlStateActiveEnable = false;

            // Vacuum pump and positive supply modes are offered only on a board that is not liquid
            // control and whose gas feature lacks pump assembly support. Example: on such a gas
            // board the list is Manual, RemoteControl, VacuumPump, PositiveSupply; on a liquid
            // board it is Manual, RemoteControl.
            nngDRV.ExistVacuumPumpAndPositiveSupply = !ServiceManager.Controller.Board.IsLiquidControl && !GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
            if (nngDRV.ExistVacuumPumpAndPositiveSupply != false)
            {
                nngDRV.OutputModeList.Add(ExtendInterfaceOutputMode.VacuumPump);
                nngDRV.VacuumPumpActiveState = Switch.SwitchStatus.SwitchOn;
                nngDRV.VacuumPumpActiveStateEnable = false;
                nngDRV.OutputModeList.Add(ExtendInterfaceOutputMode.PositiveSupply);
                nngDRV.PositiveSupplyActiveState = Switch.SwitchStatus.SwitchOn;
                nngDRV.PositiveSupplyActiveStateEnable = false;
            }

            return nngDRV;
        }
        /// <summary>
        /// Only OutputMode is taken from the request. Every other parameter is fixed here: manual
        /// and remote states copy the current output, vacuum pump and positive supply are SwitchOn,
        /// and reciprocation control is SwitchOff.
        /// </summary>
        static NngBooleanModel SetExtendInterfaceDRVOption(NngCommMsg msg)
        {
            bool result = false;
            var nngdrv = msg.GetNngModel<NngExtendInterfaceDRVOption>();
            string doName = string.Empty;
            if (nngdrv.Type == ExtendInterfaceType.DRV1)
                doName = "DRV1";
            else if (nngdrv.Type == ExtendInterfaceType.DRV2)
                doName = "DRV2";
            else
                return new NngBooleanModel(false);

            DRVConfig drv = new DRVConfig();
            // The mode is accepted as sent. This method does not compare it with the list that
            // GetNngExtendInterfaceDRVOptionByConfig offers.
            drv.OutputMode = nngdrv.OutputMode;
            drv.ManualParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            drv.RemoteParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;

            drv.VacuumPumpParameter.SwitchStatus = Switch.SwitchStatus.SwitchOn;

            drv.PositiveSupplyParameter.SwitchStatus = Switch.SwitchStatus.SwitchOn;

            drv.ReciprocationControlModeParameter.SwitchStatus = Switch.SwitchStatus.SwitchOff;

            // The mode is applied to the running DO first and stored afterwards, as in the CPS
            // handler.
            ExtendInterfaceService.Instance.SetDORunningMode(doName, ExtendInterfaceConfigHelper.GetDRVByConfig(drv));

            // The config file is chosen from the request type already checked above, so exactly
            // one of the two branches runs.
            if (nngdrv.Type == ExtendInterfaceType.DRV1)
                UserConfigManager.SetDRVConfig(ConfigFileName.DRV1, drv);
            else if (nngdrv.Type == ExtendInterfaceType.DRV2)
            {
                UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, drv);
            }
            result = true;
            return new NngBooleanModel(result);
        }
        static NngExtendInterfaceDOOption GetExtendInterfaceDOOption(NngCommMsg msg)
        {
            var type = msg.GetNngModel<NngExtendInterfaceType>();
            return GetNngExtendInterfaceDOOptionByConfig(type.Type);
        }
        /// <summary>
        /// Builds the DO1 to DO3 option. Only Manual and Status modes are offered. Status mode is
        /// the only one whose Enable flag is true, and its state comes from the stored config
        /// rather than from the live output.
        /// </summary>
        static NngExtendInterfaceDOOption GetNngExtendInterfaceDOOptionByConfig(ExtendInterfaceType type)
        {
            var nngDO = new NngExtendInterfaceDOOption();
            nngDO.Type = type;
            DOConfig drv = null;
            string doName = string.Empty;
            if (type == ExtendInterfaceType.DO1)
            {
                drv = UserConfigManager.GetDOConfig(ConfigFileName.DO1);
                doName = "DO1";
            }
            else if (type == ExtendInterfaceType.DO2)
            {
                drv = UserConfigManager.GetDOConfig(ConfigFileName.DO2);
                doName = "DO2";
            }

            else if (type == ExtendInterfaceType.DO3)
            {
                drv = UserConfigManager.GetDOConfig(ConfigFileName.DO3);
                doName = "DO3";
            }

            else
                return nngDO;

            nngDO.OutputMode = drv.OutputMode;
            nngDO.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);

            nngDO.ManualActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            nngDO.ManualActiveStateEnable = false;
            nngDO.OutputModeList.Add(ExtendInterfaceOutputMode.Status);
            nngDO.StatusModeActiveState = drv.StatusModeParameter.SwitchStatus;
            nngDO.StatusModeActiveStateEnable = true;

            // The vacuum and supply flag is true only when the board is not liquid control. The
            // same condition filters the status list below.
            nngDO.StatusModeExistVaccumAndSupply = !ServiceManager.Controller.Board.IsLiquidControl;

            // One entry is added for each value of ExtendInterfaceSystemStatus, in enum order.
            // Each entry is marked Selected when the stored SystemStatusOption contains it.
            // Example: on a liquid board the two supply-pressure overrange values are skipped, so
            // the list has two fewer entries than the enum.
            foreach (ExtendInterfaceSystemStatus systemStatus in Enum.GetValues(typeof(ExtendInterfaceSystemStatus)))
            {
                if (ServiceManager.Controller.Board.IsLiquidControl != false && (systemStatus == ExtendInterfaceSystemStatus.VaccumSupplyPressureOverrange || systemStatus == ExtendInterfaceSystemStatus.PositiveSupplyPressureOverrange))
                {
                    continue;
                }
                nngDO.StatusModeSystemStatusList.Add(new NngStatusModeSystemStatus
                {
                    Status = systemStatus,
                    Selected = drv.StatusModeParameter.SystemStatusOption.Contains(systemStatus)
                });
            }
            return nngDO;
        }

        /// <summary>
        /// Stores the output mode, the Status-mode state and the chosen system statuses for DO1,
        /// DO2 or DO3. The manual state is taken from the current output, not from the request.
        /// </summary>
        static NngBooleanModel SetExtendInterfaceDOOption(NngCommMsg msg)
        {
            bool result = false;
            var nngdrv = msg.GetNngModel<NngExtendInterfaceDOOption>();
            string doName = string.Empty;
            if (nngdrv.Type == ExtendInterfaceType.DO1)
                doName = "DO1";
            else if (nngdrv.Type == ExtendInterfaceType.DO2)
                doName = "DO2";
            else if (nngdrv.Type == ExtendInterfaceType.DO3)
                doName = "DO3";
            else
                return new NngBooleanModel(false);

            DOConfig drv = new DOConfig();
            drv.OutputMode = nngdrv.OutputMode;
            drv.ManualParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn ? Switch.SwitchStatus.SwitchOn : Switch.SwitchStatus.SwitchOff;
            drv.StatusModeParameter.SwitchStatus = nngdrv.StatusModeActiveState;

            // Only entries with Selected set are kept, so an unselected entry and an absent entry
            // have the same effect. If no entry is selected, the stored option list ends up empty.
            foreach (var item in nngdrv.StatusModeSystemStatusList)
            {
                if (item.Selected)
                {
                    drv.StatusModeParameter.SystemStatusOption.Add(item.Status);
                }
            }

            // The mode is applied to the running DO before it is stored. The file written is
            // picked from the same type check that set doName.
            ExtendInterfaceService.Instance.SetDORunningMode(doName, ExtendInterfaceConfigHelper.GetDOByConfig(drv));

            if (nngdrv.Type == ExtendInterfaceType.DO1)
                UserConfigManager.SetDOConfig(ConfigFileName.DO1, drv);
            else if (nngdrv.Type == ExtendInterfaceType.DO2)
                UserConfigManager.SetDOConfig(ConfigFileName.DO2, drv);
            else if (nngdrv.Type == ExtendInterfaceType.DO3)
                UserConfigManager.SetDOConfig(ConfigFileName.DO3, drv);
            result = true;
            return new NngBooleanModel(result);
        }
        #endregion

        /// <summary>
        /// Maps each module and range MethodName to its handler. A handler is reached only for
        /// method names registered here.
        /// </summary>
        private static void InitHandler_Module()
        {
            RepService.RegisterMessageHandler(MethodName.GetCurrentRangeUnits, GetCurrentRangeUnits);
            RepService.RegisterMessageHandler(MethodName.SetCurrentRangeUnit, SetCurrentRangeUnit);
            // The method groups GetRangeUnits and SetRangeUnit resolve to the overloads that take
            // NngCommMsg, which read the range id from the message.
            RepService.RegisterMessageHandler(MethodName.GetRangeUnits, GetRangeUnits);
            RepService.RegisterMessageHandler(MethodName.SetRangeUnit, SetRangeUnit);
            RepService.RegisterMessageHandler(MethodName.GetCurrentRangeDecimals, GetCurrentRangeDecimals);

            //Module Config
            RepService.RegisterMessageHandler(MethodName.GetModuleInfoByIndex, GetModuleInfoByIndex);
            RepService.RegisterMessageHandler(MethodName.SetModuleInfoByIndex, SetModuleInfoByIndex);
            RepService.RegisterMessageHandler(MethodName.GetMeasureSetupInfo, GetMeasureSetupInfo);
            RepService.RegisterMessageHandler(MethodName.SetRangeResolution, SetRangeResolution);
            RepService.RegisterMessageHandler(MethodName.SetRangeFilter, SetRangeFilter);
            RepService.RegisterMessageHandler(MethodName.SetRangeStability, SetRangeStability);

            RepService.RegisterMessageHandler(MethodName.SetCustomPressurUnit, SetCustomPressureUnit);
            RepService.RegisterMessageHandler(MethodName.GetCustomPressurUnitList, GetCustomPressureUnitList);
            RepService.RegisterMessageHandler(MethodName.GetRateUnit, GetRateUnits);
            RepService.RegisterMessageHandler(MethodName.SetSystemRateUnit, SetRateUnit);
            RepService.RegisterMessageHandler(MethodName.GetTUnits, GetTUnits);
            RepService.RegisterMessageHandler(MethodName.SetSystemTemperatureUnit, SetSystemTemperatureUnit);

            RepService.RegisterMessageHandler(MethodName.GetCurrentModuleIndex, GetCurrentModuleIndex);
            RepService.RegisterMessageHandler(MethodName.SetCurrentModuleIndex, SetCurrentModuleIndex);

            RepService.RegisterMessageHandler(MethodName.GetModuleAltitudeCorrection, GetModuleHeightCorrection);
            RepService.RegisterMessageHandler(MethodName.SetModuleAltitudeCorrection, SetModuleHeightCorrection);
        }
        /// <summary>
        /// Reads the system service config, replaces only PressureHeightAltitude with the received
        /// value and writes the config back. It always replies true.
        /// </summary>
        static NngBooleanModel SetModuleHeightCorrection(NngCommMsg arg)
        {
            NngFloatModel height = arg.GetNngModel<NngFloatModel>();
            var configSystem = UserConfigManager.GetSystemServiceConfig();
            configSystem.PressureHeightAltitude = height.FloatModel;
            UserConfigManager.SetSystemServiceConfig(configSystem);
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Returns the stored altitude value without reading any module.
        /// </summary>
        static NngFloatModel GetModuleHeightCorrection(NngCommMsg arg)
        {
            var configSystem = UserConfigManager.GetSystemServiceConfig();
            return new NngFloatModel(configSystem.PressureHeightAltitude);
        }

        private static NngBooleanModel SetCurrentModuleIndex(NngCommMsg msg)
        {
            var index = msg.GetNngModel<NngIntgerModel>();
            var result = false;
            // Only an TelveriaPressureModule that is online can be selected. Any other module type,
            // an unknown index or an offline module returns false.
            var pm = ServiceManager.GetPressureModuleByModuleIndex(index.IntgerValue) as TelveriaPressureModule;
            if (pm == null || !pm.IsOnline)
            {
                return new NngBooleanModel(result);
            }

            // The module's selected functional item must also be one of the controller's
            // controllable items. If it is not, the reply stays false and the selection is not
            // changed.
            var pc = ServiceManager.Controller.ControlableFuncItems.FirstOrDefault(o => o.LogicalId == pm.Channel.SelectedFunctionalItem.LogicalId);
            if (pc != null)
            {
                // The reply is the result of SetRangeSelectedIndex for that item's logical id.
                result = SetRangeSelectedIndex(pm.Channel.SelectedFunctionalItem.LogicalId);
            }

            return new NngBooleanModel(result);
        }

        private static NngIntgerModel GetCurrentModuleIndex(NngCommMsg msg)
        {
            // Starts from the functional item the controller has selected. If that item's module
            // is not a TelveriaPressureModule, the cast gives null and that null is passed to
            // GetBoardPMTypeByPM.
            var pm = ServiceManager.Controller.SelectedControllingFuncItem.Channel.Module as TelveriaPressureModule;
            var index = ServiceManager.GetBoardPMTypeByPM(pm);
            // The board PM type is returned as its integer value.
            return new NngIntgerModel((int)index);
        }

        /// <summary>
        /// Reports the units of the range the controller currently has selected, not a range named
        /// in the request.
        /// </summary>
        private static NngUnits GetCurrentRangeUnits(NngCommMsg msg)
        {
            var model = GetRangeUnits(ServiceManager.Controller.SelectedControllingFuncItem);
            return model;
        }

        static NngBooleanModel SetCurrentRangeUnit(NngCommMsg msg)
        {
            var nngMsg = msg.GetNngModel<NngIntgerModel>();
            // The unit id from the request is applied to the controller's selected item, and the
            // reply is the result of SetRangeUnit.
            var result = SetRangeUnit(ServiceManager.Controller.SelectedControllingFuncItem, nngMsg.IntgerValue);
            return new NngBooleanModel(result);
        }

        private static NngUnits GetRangeUnits(NngCommMsg msg)
        {
            NngUnits result = new NngUnits();
            var nngMsg = msg.GetNngModel<NngStringModel>();
            // The range is looked up by the string id carried in the message, and the units reply
            // is built for that item.
            PressureFunctionalItem rangeItem = GetPressureFunctionalItemById(nngMsg.StringValue);
            result = GetRangeUnits(rangeItem);
            return result;
        }

        private static NngBooleanModel SetRangeUnit(NngCommMsg msg)
        {
            // NngSetUnit carries both the range id and the unit id, so a single request can target
            // any range.
            var nngMsg = msg.GetNngModel<NngSetUnit>();
            PressureFunctionalItem rangeItem = GetPressureFunctionalItemById(nngMsg.RangeId);
            var result = SetRangeUnit(rangeItem, nngMsg.UnitId);
            return new NngBooleanModel(result);
        }

        private static NngIntgerModel GetCurrentRangeDecimals(NngCommMsg msg)
        {
            // The decimals value is read from the controller as a whole and does not depend on a
            // selected range.
            var result = ServiceManager.Controller.Decimals;
            return new NngIntgerModel(result);
        }
    }
}
