/*
 * Handles request messages for display and language personalization, pressure-unit lists, commands
 * forwarded to the controller board or its modules, SCPI-triggered calibration and exhaust runs,
 * and stability and slew-rate thresholds. Each handler takes an NngCommMsg, reads its typed
 * payload with GetNngModel, works on UserConfigManager, ServiceManager.Controller or
 * ControllerConfigHelper, and answers with an Nng model, usually NngBooleanModel. The setting
 * handlers load a whole config object, change some of its fields and save it back, so fields not
 * named in the request keep their stored values. Pressure thresholds arrive in a unit the client
 * chooses but are stored in kPa and returned in the controller's current unit. InitHandler_Remote
 * and InitHandler_SettingThreshold bind handlers to their MethodName keys in RepService.
 */
#region using
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Linq;
using Xmas12.Core;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.OS.Linux;
using Xmas12.OS.Native;
using Xmas12.Platform.Aaeon;
using Xmas12.Diagnosis;
using Xmas12.Log;
using IXVOTRA.DataCenter;
using System.Security;
using Xmas12.Business.PressureModule;
using IXVOTRA.BLL.Controller.Liquid.Board;
using Xmas12.Business;
#endregion

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        #region 系统设置

        /// <summary>
        /// 设置时区
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetTimeZone(NngCommMsg msg)
        {
            // The zone arrives as a plain string, and the flag from DateTimeUtil.SetSystemTimeZone
            // is passed straight back to the caller.
            var nngModel = msg.GetNngModel<NngStringModel>();
            var flag = DateTimeUtil.SetSystemTimeZone(nngModel.StringValue);
            if (flag)
            {
                // After a successful change, the cached local zone data is cleared so later time
                // conversions in this process use the new zone and not the one cached at first
                // use.
                TimeZoneInfo.ClearCachedData();
            }
            return new NngBooleanModel(flag);
        }

        /// <summary>
        /// 设置系统亮度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetSystemBright(NngCommMsg msg)
        {
            var nngModel = msg.GetNngModel<NngBrightness>();
            // A missing payload returns false without touching the backlight or the stored config.
            if (nngModel != null)
            {
                var brightValue = nngModel.BrightValue;
                // Clamps the level to the range 10..100 before it reaches the hardware; for
                // example, 5 becomes 10 and 120 becomes 100.
                if (brightValue < 10) brightValue = 10;
                if (brightValue > 100) brightValue = 100;
                var isOK = Backlight.SetBrightness(brightValue);
                // The config is written only after the backlight accepts the value, so a failed
                // hardware call leaves the stored brightness as it was.
                if (isOK)
                {
                    var pconfig = UserConfigManager.GetPersonalizationConfig();
                    // Skips the config write when the stored value already matches the request.
                    if (pconfig.BrightValue != nngModel.BrightValue)
                    {
                        pconfig.BrightValue = nngModel.BrightValue;
                        UserConfigManager.SetPersonalizationConfig(pconfig);
                    }
                    return new NngBooleanModel(true);
                }
                else return new NngBooleanModel(false);
            }
            return new NngBooleanModel(false);

        }
        /// <summary>
        /// 获取当前系统亮度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBrightness GetSystemBright(NngCommMsg msg)
        {
            var brightInfo = new NngBrightness();
            // Answers from the stored personalization config, not by reading the backlight
            // hardware.
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            brightInfo.BrightValue = pconfig.BrightValue;
            return brightInfo;
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetLanguage(NngCommMsg arg)
        {
            var language = arg.GetNngModel<NngLanguage>();
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            // If the requested language is already stored, the handler returns true without saving
            // the config or notifying the UI.
            if (pconfig.Language.Equals(language.CurrentLanguage)) return new NngBooleanModel(true);
            else
            {
                pconfig.Language = language.CurrentLanguage;
                // The config is saved first. The UI is told only when IsUpdateUI is set, so a
                // caller can change the stored language without triggering SystemPubService.
                UserConfigManager.SetPersonalizationConfig(pconfig);
                if (language.IsUpdateUI)
                    SystemPubService.SetLanguage(language);
                pconfig.Language = language.CurrentLanguage;
                return new NngBooleanModel(true);
            }
        }
        /// <summary>
        /// 获取当前语言信息
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static NngLanguage GetLanguage(NngCommMsg arg)
        {
            var curLg = new NngLanguage();
            // Reads the stored language from the personalization config; nothing is queried from
            // the UI.
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            curLg.CurrentLanguage = pconfig.Language;
            return curLg;
        }
        /// <summary>
        /// 获取当前所有单位
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngUnits GetAllPressureUnits(NngCommMsg msg)
        {
            var nngUnits = new NngUnits();
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            // The full unit set from ServiceManager, including customized units, whose
            // IsCustomized flag is copied into each entry.
            var units = ServiceManager.GetAllPUnitCollection();
            // SelectedUnitId is the controller's active unit and does not depend on which units
            // are in the configured list.
            nngUnits.SelectedUnitId = ServiceManager.Controller.PressureUnit.Id;
            foreach (var item in units)
            {
                // Every unit starts with IsConfig false; the loops below set it to true for the
                // configured ones.
                nngUnits.Units.Add(new NngUnit() { Id = item.Id, Name = item.Name, Enable = true, IsConfig = false, IsCustomized = item.IsCustomized });
            }
            // An empty stored list falls back to marking the default units from
            // GetDefaultUnits(false); GetPressureUnitsConfig uses the same fallback, so both
            // handlers agree on what counts as configured.
            if (pconfig.PUnitCollection.Count > 0)
            {
                foreach (var item in pconfig.PUnitCollection)
                {
                    // The stored ids are strings, so each unit Id is compared through ToString;
                    // for example, a unit with Id 3 matches the stored "3". Stored ids with no
                    // matching unit are ignored.
                    var nu = nngUnits.Units.FirstOrDefault(o => o.Id.ToString() == item);
                    if (nu != null) nu.IsConfig = true;
                }
            }
            else
            {
                var defaultItems = PressureUnit.GetDefaultUnits(false);
                foreach (var item in defaultItems)
                {
                    var nu = nngUnits.Units.FirstOrDefault(o => o.Id == item.Id);
                    if (nu != null) nu.IsConfig = true;
                }
            }

            return nngUnits;
        }
        /// <summary>
        /// 重置压力界面配置
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel RestPressureUnitsConfig(NngCommMsg msg)
        {
            // Rebuilds the configured list from the default units, stored as id strings in the
            // same form the getters compare against.
            var defaultUnits = PressureUnit.GetDefaultUnits(false);
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            var units = new List<string>();
            foreach (var item in defaultUnits)
            {
                units.Add(item.Id.ToString());
            }
            // Ids of the custom units exposed by a newly constructed CustomPressureUnitConfig are
            // appended after the defaults, so the list holds the defaults first and then the
            // custom units.
            var customization = new CustomPressureUnitConfig();
            foreach (var item in customization.CustomUnits)
            {
                units.Add(item.Id.ToString());
            }
            // The whole list is replaced, not merged, so any earlier selection is discarded.
            pconfig.PUnitCollection = units;
            UserConfigManager.SetPersonalizationConfig(pconfig);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// 获取压力界面配置
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngUnits GetPressureUnitsConfig(NngCommMsg msg)
        {
            var nngUnits = new NngUnits();
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            nngUnits.SelectedUnitId = ServiceManager.Controller.PressureUnit.Id;
            // Only configured units are returned, in the order they are stored, with IsConfig
            // always true.
            if (pconfig.PUnitCollection.Count > 0)
            {
                var units = ServiceManager.GetAllPUnitCollection();
                foreach (var item in pconfig.PUnitCollection)
                {
                    var punit = units.FirstOrDefault(o => o.Id.ToString() == item);
                    // A stored id that matches no unit is skipped in the answer but stays in the
                    // stored config.
                    if (punit == null) continue;
                    nngUnits.Units.Add(
                        new NngUnit()
                        {
                            Id = punit.Id,
                            Name = punit.Name,
                            Enable = true,
                            IsConfig = true,
                            IsCustomized = punit.IsCustomized
                        }
                        );
                }
            }
            else
            {
                // With nothing stored, the default units are reported as the configured set.
                // Nothing is written back to the config here.
                var defaultItems = PressureUnit.GetDefaultUnits(false);
                foreach (var item in defaultItems)
                {
                    nngUnits.Units.Add(
                           new NngUnit()
                           {
                               Id = item.Id,
                               Name = item.Name,
                               Enable = true,
                               IsConfig = true,
                               IsCustomized = item.IsCustomized
                           }
                           );
                }
            }
            return nngUnits;
        }
        /// <summary>
        /// 保存压力界面配置
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetPressureUnitsConfig(NngCommMsg msg)
        {
            var nngModel = msg.GetNngModel<NngListStringModel>();
            var pconfig = UserConfigManager.GetPersonalizationConfig();
            // A null list is stored as an empty list. Because both getters treat an empty list as
            // "use defaults", sending an empty or null list acts the same as choosing the default
            // units.
            pconfig.PUnitCollection = nngModel.ListStringValue == null ? new List<string>() : nngModel.ListStringValue;

            UserConfigManager.SetPersonalizationConfig(pconfig);
            return new NngBooleanModel(true);
        }
        #endregion

        #region 控制器通讯
        /// <summary>
        /// Binds the remote-forwarding and SCPI process handlers to their MethodName keys; each
        /// handler receives the raw NngCommMsg.
        /// </summary>
        private static void InitHandler_Remote()
        {
            RepService.RegisterMessageHandler(MethodName.RemoteForward, RemoteForward);
            RepService.RegisterMessageHandler(MethodName.RemoteForwardController, RemoteForwardController);
            RepService.RegisterMessageHandler(MethodName.SCPICALibrationAutoStart, SCPICALibrationAutoStart);
            RepService.RegisterMessageHandler(MethodName.SCPICALibrationAutoStop, SCPICALibrationAutoStop);
            RepService.RegisterMessageHandler(MethodName.SCPICalibrationSensorStart, SCPICalibrationSensorStart);
            RepService.RegisterMessageHandler(MethodName.SCPICalibrationSensorStop, SCPICalibrationSensorStop);
            RepService.RegisterMessageHandler(MethodName.SCPIExhaustStart, SCPIExhaustStart);
            RepService.RegisterMessageHandler(MethodName.SCPIExhaustStop, SCPIExhaustStop);
        }

        private static NngRemoteForwardResponse RemoteForwardController(NngCommMsg msg)
        {
            // The request's Cmd is handed unchanged to the board's transparent channel; Address is
            // not used on this path.
            var initPswdRequest = msg.GetNngModel<NngRemoteForwardRequest>();
            var nngRemoteForwardResponse = new NngRemoteForwardResponse();
            try
            {
                // TransparentBoard returns raw bytes, which are Base64-encoded so they fit the
                // string ResponseData; Data is set to an empty string.
                var bytes = ServiceManager.Controller.Board.TransparentBoard(initPswdRequest.Cmd);
                // When no bytes come back, the response is returned just as it was constructed,
                // with no fields set.
                if (bytes != null)
                {
                    var base64 = Convert.ToBase64String(bytes);
                    nngRemoteForwardResponse = new NngRemoteForwardResponse() { IsSuccess = true, Data = string.Empty, ResponseData = base64 };
                }
            }
            catch (Exception)
            {
                // Any exception from the board is turned into IsSuccess false instead of leaving
                // the handler.
                nngRemoteForwardResponse.IsSuccess = false;
            }
            return nngRemoteForwardResponse;
        }

        private static NngRemoteForwardResponse RemoteForward(NngCommMsg msg)
        {
            var nngRemoteForwardResponse = new NngRemoteForwardResponse();
            //业务代码
            var param = msg.GetNngModel<NngRemoteForwardRequest>();
            try
            {
                var address = param.Address;
                var cmd = param.Cmd;
                var result = string.Empty;
                var response = string.Empty;
                // Address selects the forward module on the board. If no module matches, the
                // response is returned as constructed with nothing set.
                var module = ServiceManager.Controller.Board.GetForwardModule(address);
                if (module != null)
                {
                    // ForwardCommand yields two outputs: result goes into Data and response goes
                    // into ResponseData.
                    module.PMCommands.ForwardCommand(cmd, out result,out response);
                    nngRemoteForwardResponse.Data = result;
                    nngRemoteForwardResponse.ResponseData = response;
                    nngRemoteForwardResponse.IsSuccess = true;
                }
            }
            catch (Exception)
            {
                 // Exceptions from the lookup or the forward are turned into IsSuccess false.
                 nngRemoteForwardResponse.IsSuccess=false;
            }
            return nngRemoteForwardResponse;
        }

        //广播命令到其它机器：“APP-ND:SCPI-STAT:CAL:START”。例如：多通道之间自动校准开始
        private static NngBooleanModel SCPICALibrationAutoStart(NngCommMsg msg)
        {
            var res = false;
            // The payload's integer is cast to NngCalibrationRole; the same role is used for the
            // tune request and for the UI notification.
            var pIndex = msg.GetNngModel<NngIntgerModel>();

            // LiveDataRunningMode is set to 1 before the start attempt, whatever its result. Only
            // the matching stop handler sets it back to 0, and only after a successful stop.
            ServiceManager.Controller.Board.LiveDataRunningMode = 1;
            res = StartAutoTune(GetCalibrationRole((NngCalibrationRole)pIndex.IntgerValue));

            if (res) //如果开始自动校准成功，启动系统处理动画
            {
                var processItem = new NngSCPIProcessItem()
                {
                    Role = (NngCalibrationRole)pIndex.IntgerValue,
                    Item = ProcessItem.CalibrationAuto
                };

                // The UI process view starts only when auto tuning started.
                // SCPICALibrationAutoStop sends the matching stop with the same role and the
                // CalibrationAuto item.
                SystemPubService.SCPIProcessUIStart(processItem);
            }
            return new NngBooleanModel(res);
        }

        //广播命令到其它机器：“APP-ND:SCPI-STAT:CAL:STOP”。例如：多通道之间操作校准关闭
        private static NngBooleanModel SCPICALibrationAutoStop(NngCommMsg msg)
        {
   
                var res = false;
                var pIndex = msg.GetNngModel<NngIntgerModel>();
                var cont = ServiceManager.Controller;
               
                // Uses the same role conversion as the start handler so the stop targets the same
                // role.
                res = StopAutoTune(GetCalibrationRole((NngCalibrationRole)pIndex.IntgerValue));
              
            if (res)
            {
                // The running mode goes back to 0 only when the stop succeeded; after a failed
                // stop it stays at the value the start handler set.
                ServiceManager.Controller.Board.LiveDataRunningMode = 0;
                var processItem = new NngSCPIProcessItem()
                {
                    Role = (NngCalibrationRole)pIndex.IntgerValue,
                    Item = ProcessItem.CalibrationAuto
                };
                SystemPubService.SCPIProcessUIStop(processItem);
            }

            return new NngBooleanModel(res);
        }
        // （通道）广播命令到其它机器："APP-CH:SCPI-STAT:TUNE:START"
        private static NngBooleanModel SCPICalibrationSensorStart(NngCommMsg msg)
        {
            var res = false;
            var pIndex = msg.GetNngModel<NngIntgerModel>();

            // As with auto calibration, the running mode is set to 1 before the attempt and is not
            // reset here if the attempt fails.
            ServiceManager.Controller.Board.LiveDataRunningMode = 1;
            // SelfCalibration(1, true, role) starts the sensor calibration;
            // SCPICalibrationSensorStop sends the same first argument with false to end it.
            if (LiquidControlBoard.Commands.SelfCalibration(1, true, GetCalibrationRole((NngCalibrationRole)pIndex.IntgerValue)))
            {
                var nngSCPIProcessItem = new NngSCPIProcessItem()
                {
                    Role = (NngCalibrationRole)pIndex.IntgerValue,
                    Item = ProcessItem.CalibrationSourceModule
                };

                // Uses the CalibrationSourceModule item, which SCPICalibrationSensorStop repeats
                // when it stops the UI process.
                SystemPubService.SCPIProcessUIStart(nngSCPIProcessItem);
                res = true;
            }

            return new NngBooleanModel(res);
        }
        // （通道）广播命令到其它机器：“APP-CH:SCPI-STAT:TUNE:END”
        private static NngBooleanModel SCPICalibrationSensorStop(NngCommMsg msg)
        {
            var res = false;
            var pIndex = msg.GetNngModel<NngIntgerModel>();
            var controller = ServiceManager.Controller;
            // When the controller is in SupplyPressureModuleCalibration and the board reports
            // progress at 100 or more, the run is finished by SetMeasure. In every other state an
            // explicit stop is sent.
            if (controller.Status == ControllerRunningStatus.SupplyPressureModuleCalibration
                    && controller.Board.BoardLiveData.ControlExecutinngProgress >= 100)
            {
                // 结束自校准时尝试使“常规→反馈控制”(et3)  
                res = ServiceManager.Controller.SetMeasure();
            }
            else
            {
                // Stop command with the same first argument and role as the start in
                // SCPICalibrationSensorStart.
                res = LiquidControlBoard.Commands.SelfCalibration(1, false,
                    GetCalibrationRole((NngCalibrationRole)pIndex.IntgerValue));
            }

            if (res)
            {
                // Whichever branch ran, a true result resets the running mode and stops the UI
                // process view.
                ServiceManager.Controller.Board.LiveDataRunningMode = 0;
                var processItem = new NngSCPIProcessItem()
                {
                    Role = (NngCalibrationRole)pIndex.IntgerValue,
                    Item = ProcessItem.CalibrationSourceModule
                };

                SystemPubService.SCPIProcessUIStop(processItem);
            }

            return new NngBooleanModel(res);
        }


        //广播命令到其它机器：“APP-ND:SCPI-STAT:EXhaust:START”。例如：多通道之间操作排空开始
        private static NngBooleanModel SCPIExhaustStart(NngCommMsg msg)
        {
            var res = false;
            // SetExhaust starts the run. The UI item uses Role All because this request carries no
            // role payload.
            res = ServiceManager.Controller.SetExhaust();
            if (res)
            {
                var processItem = new NngSCPIProcessItem()
                {
                    Role = NngCalibrationRole.All,
                    Item = ProcessItem.Exhaust
                };
                SystemPubService.SCPIProcessUIStart(processItem);
            }
            return new NngBooleanModel(res);
        }

        //广播命令到其它机器 ：“APP-ND:SCPI-STAT:EXhaust:END”。例如：多通道之间操作排空开始
        private static NngBooleanModel SCPIExhaustStop(NngCommMsg msg)
        {
            var res = false;
            // SetVent ends the exhaust run. Role All and Item Exhaust match the start handler, so
            // the UI stops the same process item.
            res = ServiceManager.Controller.SetVent();

            if (res)
            {
                var processItem = new NngSCPIProcessItem()
                {
                    Role = NngCalibrationRole.All,
                    Item = ProcessItem.Exhaust
                };

                SystemPubService.SCPIProcessUIStop(processItem);
            }
            return new NngBooleanModel(res);
        }
        #endregion

        #region 控制器设置
        /// <summary>
        /// Binds the eight get and set handlers for fast, standard and custom stability and for
        /// slew-rate limits.
        /// </summary>
        private static void InitHandler_SettingThreshold()
        {
            //快速模式
            //标准模式
            //自定义
            //速率限制
            RepService.RegisterMessageHandler(MethodName.GetFastStabilitySetting, GetFastStabilitySetting);
            RepService.RegisterMessageHandler(MethodName.SetFastStabilitySetting, SetFastStabilitySetting);
            RepService.RegisterMessageHandler(MethodName.GetStandardStabilitySetting, GetStandardStabilitySetting);
            RepService.RegisterMessageHandler(MethodName.SetStandardStabilitySetting, SetStandardStabilitySetting);
            RepService.RegisterMessageHandler(MethodName.GetCustomStabilityThreshold, GetCustomStabilityThreshold);
            RepService.RegisterMessageHandler(MethodName.SetCustomStabilityThreshold, SetCustomStabilityThreshold);
            RepService.RegisterMessageHandler(MethodName.GetSlewRateLimitThreshold, GetSlewRateLimitThreshold);
            RepService.RegisterMessageHandler(MethodName.SetSlewRateLimitThreshold, SetSlewRateLimitThreshold);
        }


        private static NngBooleanModel SetSlewRateLimitThreshold(NngCommMsg msg)
        {
            // The whole special feature config is loaded. Only the two rate fields change, and
            // everything else is saved back as it was loaded.
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var nngSlewRateThreshold = msg.GetNngModel<NngSlewRateThreshold>();
            // The client's unit id is resolved through Units. "as" yields null for an unknown id
            // or a unit that is not a PressureUnit, and then false is returned with nothing saved.
            PressureUnit pressureUnit = Units.GetUnitById(nngSlewRateThreshold.PressureUnitId) as PressureUnit;
            if (pressureUnit == null)
            {
                return new NngBooleanModel(false);
            }
            // Both limits are converted to kPa per second before storing, so the stored thresholds
            // do not depend on the unit the client used.
            slewRate.ControlRateLower_kPaPreSecond = PressureUnit.ConverttoKPa
                (nngSlewRateThreshold.SlewRateLower, pressureUnit);
            slewRate.ControlRateUpper_kPaPreSecond = PressureUnit.ConverttoKPa
               (nngSlewRateThreshold.SlewRateUpper, pressureUnit);
            ControllerConfigHelper.SaveSpecialBoardFealtConfig(slewRate);
            return new NngBooleanModel(true);
        }
        private static NngSlewRateThreshold GetSlewRateLimitThreshold(NngCommMsg msg)
        {
            // Decimals, the controller's display precision, controls the rounding of the returned
            // limits.
            var decimals = ServiceManager.Controller.Decimals;
            var nngSlewRateThreshold = new NngSlewRateThreshold();
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            var pressureUnit = ServiceManager.Controller.PressureUnit;
            // Stored kPa values are converted into the controller's current unit and then rounded;
            // for example, with Decimals 2 a converted 0.12345 is returned as 0.12. The unit id
            // and name are sent along to label the numbers.
            nngSlewRateThreshold.SlewRateLower = Math.Round(PressureUnit.ConvertFromKPa(slewRate.ControlRateLower_kPaPreSecond, pressureUnit), decimals);
            nngSlewRateThreshold.SlewRateUpper = Math.Round(PressureUnit.ConvertFromKPa(slewRate.ControlRateUpper_kPaPreSecond, pressureUnit), decimals);
            nngSlewRateThreshold.PressureUnitId = pressureUnit.Id;
            nngSlewRateThreshold.PressureUnitText = pressureUnit.Name;

            return nngSlewRateThreshold;
        }
        private static NngCustomStabilityThreshold GetCustomStabilityThreshold(NngCommMsg msg)
        {
            var decimals = ServiceManager.Controller.Decimals;
            var unit = ServiceManager.Controller.PressureUnit;
            var nngCustomStabilityThreshold = new NngCustomStabilityThreshold();
            var custom = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            // The percent limits are rounded to the same Decimals as the pressure values, although
            // they are not converted.
            nngCustomStabilityThreshold.StabilityValueInPercentLower = Math.Round(custom.StabilityInPercentLower, decimals);
            nngCustomStabilityThreshold.StabilityValueInPercentUpper = Math.Round(custom.StabilityInPercentUpper, decimals);
            // Only the single-side stability values are stored in kPa, so only they go through
            // unit conversion.
            nngCustomStabilityThreshold.StabilityValueLower = Math.Round(PressureUnit.ConvertFromKPa(custom.StabilityValueInSingleSideLower_kPa, unit), decimals);
            nngCustomStabilityThreshold.StabilityValueUpper = Math.Round(PressureUnit.ConvertFromKPa(custom.StabilityValueInSingleSideUpper_kPa, unit), decimals);
            nngCustomStabilityThreshold.StabilityValueUnitId = unit.Id;
            nngCustomStabilityThreshold.StabilityValueUnitText = unit.Name;
            // Seconds are passed through as stored, with no rounding.
            nngCustomStabilityThreshold.StabilitySecondLower = custom.StabilitySecondLower;
            nngCustomStabilityThreshold.StabilitySeccondUpper = custom.StabilitySecondUpper;

            return nngCustomStabilityThreshold;
        }
        private static NngBooleanModel SetCustomStabilityThreshold(NngCommMsg msg)
        {
            var decimals = ServiceManager.Controller.Decimals;
            var nngCustomStabilityThreshold = msg.GetNngModel<NngCustomStabilityThreshold>();
            // An unknown or non-pressure unit id rejects the whole request before the config is
            // loaded.
            var unit = Units.GetUnitById(nngCustomStabilityThreshold.StabilityValueUnitId) as PressureUnit;
            if (unit == null)
            {
                return new NngBooleanModel(false);
            }
            var custom = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            // Percent and seconds are stored as sent; only the single-side values are converted to
            // kPa.
            custom.StabilityInPercentLower = nngCustomStabilityThreshold.StabilityValueInPercentLower;
            custom.StabilityInPercentUpper = nngCustomStabilityThreshold.StabilityValueInPercentUpper;
            custom.StabilityValueInSingleSideLower_kPa = PressureUnit.ConverttoKPa(nngCustomStabilityThreshold.StabilityValueLower, unit);
            custom.StabilityValueInSingleSideUpper_kPa = PressureUnit.ConverttoKPa(nngCustomStabilityThreshold.StabilityValueUpper, unit);
            custom.StabilitySecondLower = nngCustomStabilityThreshold.StabilitySecondLower;
            custom.StabilitySecondUpper = nngCustomStabilityThreshold.StabilitySeccondUpper;
            ControllerConfigHelper.SaveSpecialBoardFealtConfig(custom);
            return new NngBooleanModel(true);
        }
        private static NngStabilitySetting GetFastStabilitySetting(NngCommMsg msg)
        {
            NngStabilitySetting setting = new NngStabilitySetting();
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            // Fast mode percent and seconds come straight from the config. UnitText is a fixed
            // label string, not a stored value.
            setting.StabilityValueInPercent = slewRate.FastModeStabilityInPercent;
            setting.UnitText = "%FS";
            setting.StabilitySecond = slewRate.FastModeStabilitySeconds;
            return setting;
        }
        private static NngBooleanModel SetFastStabilitySetting(NngCommMsg msg)
        {
            // Only percent and seconds are stored; any UnitText in the request is ignored.
            var stabilitySetting = msg.GetNngModel<NngStabilitySetting>();
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            slewRate.FastModeStabilityInPercent = stabilitySetting.StabilityValueInPercent;
            slewRate.FastModeStabilitySeconds = stabilitySetting.StabilitySecond;
            ControllerConfigHelper.SaveSpecialBoardFealtConfig(slewRate);
            return new NngBooleanModel(true);
        }
        private static NngStabilitySetting GetStandardStabilitySetting(NngCommMsg msg)
        {
            NngStabilitySetting setting = new NngStabilitySetting();
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            // Reads the standard mode fields and returns them with the same fixed label as fast
            // mode.
            setting.StabilityValueInPercent = slewRate.StandardModeStabilityInPercent;
            setting.UnitText = "%FS";
            setting.StabilitySecond = slewRate.StandardModeStablilitySeconds;
            return setting;
        }
        private static NngBooleanModel SetStandardStabilitySetting(NngCommMsg msg)
        {
            // Updates only the two standard mode fields and saves the rest of the config
            // unchanged.
            var stabilitySetting = msg.GetNngModel<NngStabilitySetting>();
            var slewRate = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
            slewRate.StandardModeStabilityInPercent = stabilitySetting.StabilityValueInPercent;
            slewRate.StandardModeStablilitySeconds = stabilitySetting.StabilitySecond;
            ControllerConfigHelper.SaveSpecialBoardFealtConfig(slewRate);
            return new NngBooleanModel(true);
        }
        #endregion
    }
}
