/*
 * Serves RepMgr request messages that report pressure-module measurement setups, change per-range
 * resolution, filter and stability settings, and read or write personalization settings and the
 * system clock. Each handler takes an NngCommMsg, decodes its typed payload with GetNngModel, and
 * returns a reply model, mostly an NngBooleanModel. The range handlers find a functional item by
 * RangeId, change its module's configuration through FuncMgr.configHelper and save it with
 * ModuleConfigHelper. The personalization handlers read the personalization config, change one or
 * more fields, then write the whole config back with UserConfigManager.
 * InitHandler_Personalization has to run before RepService can dispatch the personalization,
 * volume, date, time and unit messages it registers.
 */
using Xmas12.Business;
using Xmas12.Business.PressureModule;
using Xmas12.Business.Pressure;
using Xmas12.Message.NNG.CommMsg;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.OS;
using Xmas12.OS.Audio;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using Xmas12.Log;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.DataCenter;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.BLL.AuthoriaztionManager;
using Xmas12.Platform.Aaeon;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Gives one entry for each online module on the board driven by the current controller, in
        /// the order PMH, PML (gas board only), the first external module, then the ATM reference
        /// module. Selected is true when that module's channel holds a functional item with the
        /// requested Id. A null item returns null, and a controller that is neither liquid nor gas
        /// returns an empty list.
        /// </summary>
        private static List<NngMeasureSetupInfoModule> GetBoardMeasureSetupInfoModules(PressureFunctionalItem pfunctionalItem)
        {
            if (pfunctionalItem == null)
                return null;
            List<NngMeasureSetupInfoModule> list = new List<NngMeasureSetupInfoModule>();
            if (ServiceManager.Controller is LiquidController)
            {
                // The PMH check runs the same way on both boards, but only the gas branch goes on
                // to add a PML entry.
                if (LiquidControlBoard.Instance.IPMH.IsOnline)
                    list.Add(CreateMeasureSetupInfoModule(LiquidControlBoard.Instance.IPMH, BoardPMType.PMH, LiquidControlBoard.Instance.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                // Only ExternalModules[0] is checked and reported, even when more external modules
                // are present.
                if (LiquidControlBoard.Instance.IsExternalModuleOnline)
                    list.Add(CreateMeasureSetupInfoModule(LiquidControlBoard.Instance.ExternalModules[0], BoardPMType.ExtA, (LiquidControlBoard.Instance.ExternalModules[0] as TelveriaPressureModule).Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                // The ATM reference module is reported as BPM when IsInnerModule is true and as
                // ATM otherwise, so a null IsInnerModule also counts as ATM.
                if (LiquidControlBoard.Instance.ATMRefModule.IsOnline)
                    list.Add(CreateMeasureSetupInfoModule(LiquidControlBoard.Instance.ATMRefModule, LiquidControlBoard.Instance.ATMRefModule.IsInnerModule == true ? BoardPMType.BPM : BoardPMType.ATM, (LiquidControlBoard.Instance.ATMRefModule as TelveriaPressureModule).Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
            }
            else if (ServiceManager.Controller is GasController)
            {
                if (GasControlBoard.Instance.IPMH.IsOnline)
                    list.Add(CreateMeasureSetupInfoModule(GasControlBoard.Instance.IPMH, BoardPMType.PMH, GasControlBoard.Instance.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                if (GasControlBoard.Instance.IPML.IsOnline)
                    list.Add(CreateMeasureSetupInfoModule(GasControlBoard.Instance.IPML, BoardPMType.PML, GasControlBoard.Instance.IPML.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                if (GasControlBoard.Instance.IsExternalModuleOnline)
                    list.Add(CreateMeasureSetupInfoModule(GasControlBoard.Instance.ExternalModules[0], BoardPMType.ExtA, (GasControlBoard.Instance.ExternalModules[0] as TelveriaPressureModule).Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                if (GasControlBoard.Instance.ATMRefModule.IsOnline)
                {
                    list.Add(CreateMeasureSetupInfoModule(GasControlBoard.Instance.ATMRefModule, GasControlBoard.Instance.ATMRefModule.IsInnerModule == true ? 
                        BoardPMType.BPM : BoardPMType.ATM, (GasControlBoard.Instance.ATMRefModule as TelveriaPressureModule).Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
            }
            }
            return list;
        }
        /// <summary>
        /// The reported span is the union of the selected item's range and every functional item's
        /// range, each converted to the channel unit. For example, a selected range of 0..100 kPa
        /// plus another item of -0.1..0.2 MPa converts to -100..200 kPa, so ModuleLRV is -100 and
        /// ModuleURV is 200, both rounded to the selected item's decimals.
        /// </summary>
        public static NngMeasureSetupInfoModule CreateMeasureSetupInfoModule(TelveriaPressureModule pm, BoardPMType pmType, bool lsSelected)
        {
            double lrv = pm.Channel.SelectedFunctionalItem.LRV;
            double urv = pm.Channel.SelectedFunctionalItem.URV;
            int decimals = pm.Channel.SelectedFunctionalItem.Decimals;
            PressureUnit punit = pm.Channel.PUnit;
            // A gauge-type channel that shows an absolute-type unit gets ".a" added to the unit
            // name, so "psi" becomes "psi.a". Every other combination uses the plain name.
            string unitTex = pm.Channel.PType == PressureType.Gauge && punit.PUnitType == PressureUnitType.Absolute ?
                string.Format("{0}.a", punit.Name) : punit.Name;

            foreach (PressureFunctionalItem pfunctionalItem in pm.Channel.PressureFunctionalItems)
            {
                // Each item can store its limits in its own unit, so the values are converted into
                // the channel unit before they are compared with the running minimum and maximum.
                var _lrv = Unit.Convert(pfunctionalItem.LRV, pfunctionalItem.PUnit, punit);
                if (_lrv < lrv)
                    lrv = _lrv;
                var _urv = Unit.Convert(pfunctionalItem.URV, pfunctionalItem.PUnit, punit);
                if (_urv > urv)
                    urv = _urv;
            }

            // RangeId comes from SelectedPressureFunctionalItem, while the starting limits and
            // decimals came from SelectedFunctionalItem.
            return new NngMeasureSetupInfoModule
            {
                PMType = pmType,
                RangeId = pm.Channel.SelectedPressureFunctionalItem.Id.ToString(),
                Selected = lsSelected,
                UnitTex = unitTex,
                ModuleLRV = Math.Round(lrv, decimals),
                ModuleURV = Math.Round(urv, decimals)
            };
        }

        /// <summary>
        /// Applies the requested resolution to every functional item on the channel of the module
        /// that owns the given range, keeping each item's pressure type and unit. Each item is
        /// saved only when its own SetParameters succeeds. The reply carries only the outcome for
        /// the last item in the loop, and an unknown RangeId returns false.
        /// </summary>
        private static NngBooleanModel SetRangeResolution(NngCommMsg msg)
        {
            var data = msg.GetNngModel<NngSetResolution>();
            var pfi = GetPressureFunctionalItemById(data.RangeId);

            bool result = false;
            if (pfi != null)
            {
                TelveriaPressureModule pm = pfi.Channel.Module as TelveriaPressureModule;
                foreach (var pfitem in pm.Channel.PressureFunctionalItems)
                {
                    result = pfitem.SetParameters(pfitem.PType, pfitem.PUnit, data.Resolution);
                    if (result)
                    {
                        ConfigHelper.ModuleConfigHelper.SaveModuleConfig(pfitem);
                    }
                }
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Writes the same filter settings to every functional item on the owning module and saves
        /// each one. The reply is true whenever the range is found and false for an unknown
        /// RangeId.
        /// </summary>
        private static NngBooleanModel SetRangeFilter(NngCommMsg msg)
        {
            var data = msg.GetNngModel<NngFilter>();
            var pfi = GetPressureFunctionalItemById(data.RangeId);

            bool result = false;
            if (pfi != null)
            {
                TelveriaPressureModule pm = pfi.Channel.Module as TelveriaPressureModule;
                foreach (var pfitem in pm.Channel.PressureFunctionalItems)
                {
                    var filterConfig = pfitem.FuncMgr.configHelper.GetFilterConfig();
                    filterConfig.Enable = data.Enabled;
                    // When the filter is turned off, only Enable changes and the type, delta,
                    // factor and time already stored stay as they were.
                    if (data.Enabled)
                    {
                        // NngFilterType.Average maps to the Analog filter, and every other
                        // requested type maps to Digial.
                        filterConfig.FilterType = data.FilterType == NngFilterType.Average ? Xmas12.Business.ProcessFunctions.FilterType.Analog : Xmas12.Business.ProcessFunctions.FilterType.Digial;
                        // The maximum delta is not taken from the message. It is copied from the
                        // board's controlling stability value and is always tagged as kPa.
                        filterConfig.MaxDelta = ServiceManager.Controller.Board.ControllingStability.StabilityValue;
                        filterConfig.MaxDeltaUnit = PressureUnit.kPa; 
                        filterConfig.FirstOrderFilterFactor = data.FirstOrderFilterFactor;
                        filterConfig.FilterTimeSeconds = data.FilterTime;
                    }
                    pfitem.FuncMgr.configHelper.SetFilterConfig(filterConfig);
                    // This runs whether the filter is on or off, so every item gets the
                    // StabilityValue extremum-removal mode with 0.3 each time this handler runs.
                    pfitem.FuncMgr.GetProcessFunction<Xmas12.Business.ProcessFunctions.Filter>().SetRemoveExtremumMode(Xmas12.Business.ProcessFunctions.FilterRemoveExtremumMode.StabilityValue, 0.3);
                    ConfigHelper.ModuleConfigHelper.SaveFilterConfig(pfitem);
                }
                result = true;
            }
            return new NngBooleanModel(result);
        }

        /// <summary>The stability of that one range, kept with its module's settings. An unknown RangeId returns false.</summary>
        private static NngBooleanModel SetRangeStability(NngCommMsg msg)
        {
            var data = msg.GetNngModel<NngMeasureStability>();
            var pfi = GetPressureFunctionalItemById(data.RangeId);
            if (pfi == null) return new NngBooleanModel(false);
            // Unlike the resolution and filter handlers, this changes only the one item found, not
            // its sibling ranges on the module.
            var config = pfi.FuncMgr.configHelper.GetStabilityConfig();
            config.Enable = data.Enabled;
            config.IsStabilityValueInPercent = data.IsStabilityValueInPercent;
            // The percentage and the absolute stability value are both copied whatever
            // IsStabilityValueInPercent says, so the stored config keeps both values from the
            // message.
            config.StabilityValueInPercent = data.StabilityValueInPercent;
            config.StabilityValue = data.StabilityValue;
            config.StabilityUnit = Units.GetUnitById(data.StabilityUnitId);
            config.StabilityTimeSeconds = data.StabilityTime;
            pfi.FuncMgr.configHelper.SetStabilityConfig(config);
            ConfigHelper.ModuleConfigHelper.SaveStabilityConfig(pfi);
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// The unit Id comes from the "Id" entry of the message's parameter dictionary. A missing
        /// key, non-numeric text or a unit that does not cast to TemperatureUnit throws, and the
        /// handler then returns false without saving anything, because the save comes after the
        /// lookup.
        /// </summary>
        private static NngBooleanModel SetSystemTemperatureUnit(NngCommMsg msg)
        {
            try
            {
                var data = msg.GetNngModel<NngSetupParameters>();
                var pConfig = UserConfigManager.GetPersonalizationConfig();
                pConfig.TUnit = (TemperatureUnit)Units.GetUnitById(int.Parse(data.Parameters["Id"]));
                UserConfigManager.SetPersonalizationConfig(pConfig);
            }
            catch (Exception ex)
            {
                return new NngBooleanModel { BooleanValue = false };
            }
            return new NngBooleanModel { BooleanValue = true };
        }
        /// <summary>
        /// Builds the list of temperature units to show, each marked enabled and configurable, and
        /// sets the currently chosen unit as SelectedUnitId. Any exception returns null rather than
        /// a partly filled list.
        /// </summary>
        private static NngUnits GetTUnits(NngCommMsg arg)
        {
            NngUnits data = new NngUnits();
            try
            {
                TemperatureUnit[] units = TemperatureUnit.Collection;
                PersonalizationConfig pconfig = UserConfigManager.GetPersonalizationConfig();
                foreach (TemperatureUnit unit in units)
                {
                    // Units with Id 1003 or 999 are left out of the reply.
                    if (unit.Id == 1003 || unit.Id == 999) 
                        continue;

                    NngUnit nu = new NngUnit
                    {
                        Id = unit.Id,
                        Name = unit.Name,
                        Enable = true,
                        IsConfig = true
                    };
                    data.Units.Add(nu);
                }
                data.SelectedUnitId = pconfig.TUnit.Id;
            }
            catch (Exception ex)
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// Binds each personalization and clock message name to its handler. The reset message is
        /// routed to RestPressureUnitsConfig.
        /// </summary>
        private static void InitHandler_Personalization()
        {
            RepService.RegisterMessageHandler(MethodName.GetVolumeInfo, GetVolumeInfo);
            RepService.RegisterMessageHandler(MethodName.SetVolume, SetVolume);            
            RepService.RegisterMessageHandler(MethodName.SetTouchToneEnable, SetTouchToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetPromptToneEnable, SetPromptToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetOverrangeToneEnable, SetOverrangeToneEnable);
            RepService.RegisterMessageHandler(MethodName.SetPressureSwitchToneEnable, SetPressureSwitchToneEnable);
            RepService.RegisterMessageHandler(MethodName.GetDateTimeFormat, GetDateTimeFormat);
            RepService.RegisterMessageHandler(MethodName.SetDateTimeFormat, SetDateTimeFormat);
            RepService.RegisterMessageHandler(MethodName.SetSystemDate, SetSystemDate);
            RepService.RegisterMessageHandler(MethodName.GetSystemDate, GetSystemDate);
            RepService.RegisterMessageHandler(MethodName.SetSystemTime, SetSystemTime);
            RepService.RegisterMessageHandler(MethodName.GetSystemTime, GetSystemTime);
            RepService.RegisterMessageHandler(MethodName.SetTimeZone, SetTimeZone);
            RepService.RegisterMessageHandler(MethodName.SetBright, SetSystemBright);
            RepService.RegisterMessageHandler(MethodName.GetBright, GetSystemBright);
            RepService.RegisterMessageHandler(MethodName.GetLanguage, GetLanguage);
            RepService.RegisterMessageHandler(MethodName.SetLanguage, SetLanguage);
            RepService.RegisterMessageHandler(MethodName.GetAllPressureUnits, GetAllPressureUnits);
            RepService.RegisterMessageHandler(MethodName.GetPressureUnitsConfig, GetPressureUnitsConfig);
            RepService.RegisterMessageHandler(MethodName.SetPressureUnitsConfig, SetPressureUnitsConfig);
            RepService.RegisterMessageHandler(MethodName.ResetPressureUnitsConfig, RestPressureUnitsConfig);
        }

        /// <summary>
        /// OverrangeToneEnable is filled from the config's EnableAlarmTone flag, the same flag
        /// SetOverrangeToneEnable writes.
        /// </summary>
        private static NngVolumeInfo GetVolumeInfo(NngCommMsg msg)
        {
            NngVolumeInfo data = new NngVolumeInfo();
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            data.Volume = pConfig.VolumeValue;
            data.TouchToneEnable = pConfig.EnableTouchTone;
            data.PromptToneEnable = pConfig.EnablePromptTone;
            data.OverrangeToneEnable = pConfig.EnableAlarmTone;
            data.PressureSwitchToneEnable = pConfig.EnablePressureSwitchTone;
            return data;
        }

        /// <summary>
        /// The system volume is set first. The config is rewritten only when that call succeeds and
        /// the stored value differs, so a failed call leaves the saved volume unchanged. The reply
        /// reports the result of the system volume call.
        /// </summary>
        private static NngBooleanModel SetVolume(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngIntgerModel>();
            bool reulst = VolumeHelper.SetSystemVolume(model.IntgerValue);
            if (reulst)
            {
                var pConfig = UserConfigManager.GetPersonalizationConfig();
                if (pConfig.VolumeValue != model.IntgerValue)
                {
                    pConfig.VolumeValue = model.IntgerValue;
                    UserConfigManager.SetPersonalizationConfig(pConfig);
                }

            }
            return new NngBooleanModel { BooleanValue = reulst };
        }

        /// <summary>
        /// Only the saved flag changes here and nothing is pushed to SoundManager. The reply is
        /// always true.
        /// </summary>
        private static NngBooleanModel SetTouchToneEnable(NngCommMsg msg)
        { 
            var model = msg.GetNngModel<NngBooleanModel>();   
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            pConfig.EnableTouchTone = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(pConfig);
            return new NngBooleanModel { BooleanValue = true };
        }

        /// <summary>
        /// Besides saving the flag, this sets SoundManager.SwitchActionPromptEnable immediately,
        /// which the touch and prompt tone handlers do not do for their flags.
        /// </summary>
        private static NngBooleanModel SetPressureSwitchToneEnable(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            pConfig.EnablePressureSwitchTone = model.BooleanValue;
            SoundManager.SwitchActionPromptEnable = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(pConfig);
            return new NngBooleanModel { BooleanValue = true };
        }

        private static NngBooleanModel SetPromptToneEnable(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            pConfig.EnablePromptTone = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(pConfig);
            return new NngBooleanModel { BooleanValue = true };
        }

        /// <summary>
        /// Both EnableAlarmTone in the config and SoundManager.OverRangeAlarmEnable take the same
        /// requested value, and the reply is always true.
        /// </summary>
        private static NngBooleanModel SetOverrangeToneEnable(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngBooleanModel>();
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            pConfig.EnableAlarmTone = model.BooleanValue;
            SoundManager.OverRangeAlarmEnable = model.BooleanValue;
            UserConfigManager.SetPersonalizationConfig(pConfig);
            return new NngBooleanModel { BooleanValue = true };
        }

        private static NngDateTimeFormat GetDateTimeFormat(NngCommMsg msg)
        {
            NngDateTimeFormat data = new NngDateTimeFormat();
            var pConfig = UserConfigManager.GetPersonalizationConfig();
            data.DateFormat = pConfig.DateFormat;
            data.TimeFormat = pConfig.TimeFormat;
            data.DateSeparator = pConfig.DateSeparator;
            return data;
        }

        /// <summary>
        /// A payload that decodes to null returns false and leaves the config untouched. Otherwise
        /// the date format, time format and separator are all overwritten together.
        /// </summary>
        private static NngBooleanModel SetDateTimeFormat(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngDateTimeFormat>();
            if (model != null)
            {
                var pConfig = UserConfigManager.GetPersonalizationConfig();
                pConfig.DateFormat = model.DateFormat;
                pConfig.TimeFormat = model.TimeFormat;
                pConfig.DateSeparator = model.DateSeparator;
                UserConfigManager.SetPersonalizationConfig(pConfig);
                return new NngBooleanModel { BooleanValue = true };
            }
            return new NngBooleanModel { BooleanValue = false };
        }

        /// <summary>
        /// Only the hour, minute and second of the local time are returned.
        /// </summary>
        private static NngSystemTime GetSystemTime(NngCommMsg arg)
        {
            var time = TimeUtil.GetLocalTime();
            NngSystemTime data = new NngSystemTime
            {
                Hour = time.Hour,
                Minute = time.Minute,
                Second = time.Second
            };
            return data;
        }

        /// <summary>
        /// Reads the same local-time source as GetSystemTime but returns only the day, month and
        /// year.
        /// </summary>
        private static NngSystemDate GetSystemDate(NngCommMsg arg)
        {
            var date = TimeUtil.GetLocalTime();
            NngSystemDate data = new NngSystemDate
            {
                Day = date.Day,
                Month = date.Month,
                Year = date.Year
            };
            return data;
        }

        /// <summary>
        /// Starts from the current DateTime.Now converted to a system-time structure and replaces
        /// only hour, minute and second. The date and any other fields of the structure keep their
        /// current values when the clock is set. A null payload returns false.
        /// </summary>
        private static NngBooleanModel SetSystemTime(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngSystemTime>();
            if (model != null)
            {                
                var oldSystemTime = TimeUtil.DateTime2SystemTime(System.DateTime.Now);
                // The requested values are cast straight to ushort with no range check before
                // SetLocalTime.
                oldSystemTime.hour = (ushort)model.Hour;
                oldSystemTime.minute = (ushort)model.Minute;
                oldSystemTime.second = (ushort)model.Second;
                var oldTime = TimeUtil.SystemTime2DateTime(oldSystemTime);
                TimeUtil.SetLocalTime(oldSystemTime);
                return new NngBooleanModel { BooleanValue = true };
            }
            return new NngBooleanModel { BooleanValue = false };
        }

        /// <summary>
        /// Records the current date and the requested date, sets the clock with the time of day
        /// kept from DateTime.Now, then passes both dates to AuthorizationExpirationManager. A null
        /// payload returns false and sends no notification.
        /// </summary>
        private static NngBooleanModel SetSystemDate(NngCommMsg msg)
        {
            var model = msg.GetNngModel<NngSystemDate>();
            // The change record and its two date objects are built before the null check, so they
            // exist even on the path that returns false.
            NngSystemDateChange newSystemDate = new NngSystemDateChange();
            newSystemDate.OldSystemDate = new NngSystemDate();
            newSystemDate.NewSystemDate = new NngSystemDate();
            if (model != null)
            {
                var oldSystemDate = TimeUtil.DateTime2SystemTime(System.DateTime.Now);
                // The old date is captured before the same structure is overwritten with the
                // requested year, month and day.
                newSystemDate.OldSystemDate.Year = oldSystemDate.year;
                newSystemDate.OldSystemDate.Month = oldSystemDate.month;
                newSystemDate.OldSystemDate.Day = oldSystemDate.day;
                oldSystemDate.year = (ushort)model.Year;
                oldSystemDate.month = (ushort)model.Month;
                oldSystemDate.day = (ushort)model.Day;
                newSystemDate.NewSystemDate.Year = oldSystemDate.year;
                newSystemDate.NewSystemDate.Month = oldSystemDate.month;
                newSystemDate.NewSystemDate.Day = oldSystemDate.day;
                var datetime = TimeUtil.SystemTime2DateTime(oldSystemDate);
                TimeUtil.SetLocalTime(oldSystemDate);
                // The notification comes after SetLocalTime, so the handler runs with the new
                // clock already set.
                AuthorizationExpirationManager.Entity.OnDateTimeSettingChanged_Handler(newSystemDate);
                return new NngBooleanModel { BooleanValue = true };
            }
            return new NngBooleanModel { BooleanValue = false };
        }        
    }
}
