/*
 * Partial RepMgr handlers that serve measurement-setup requests for pressure modules. Each message
 * handler unpacks its model with GetNngModel, reads or changes pressure functional items or the
 * personalization and custom-unit config held by UserConfigManager, and returns an Nng result
 * model. A pressure item is found either by id, across the online modules of a liquid or gas
 * control board, or by module index through ServiceManager. GetNngMeasureSetupInfo builds the
 * unit, resolution, filter and stability snapshot that both the id query and the index query
 * return. Several handlers catch exceptions and answer with false or null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using Xmas12.Business;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.Common.Enum;
using Unit = Xmas12.Core.Unit;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Lists the pressure units a client may pick for the item and marks which ones its range
        /// accepts. A null item yields an empty list with the default SelectedUnitId.
        /// </summary>
        private static NngUnits GetRangeUnits(PressureFunctionalItem pfunctionalItem)
        {
            var info = new NngUnits();
            if (pfunctionalItem == null)
                return info;

            info.SelectedUnitId = pfunctionalItem.PUnit.Id;
            // When the module is offline, Enable is forced to true for every unit. When it is
            // online, each unit is checked against the item's range.
            bool IsOnline = pfunctionalItem.Channel.Module.IsOnline;
            var units = UserConfigManager.GetPersonalizationConfig();

            // An empty personalized list falls back to the built-in defaults plus the custom
            // units. Otherwise only the personalized ids are listed, in their configured order.
            if (units.PUnitCollection.Count < 1)
            {
                var defaults = PressureUnit.GetDefaultUnits(false);
                foreach (var unit in defaults)
                {
                    info.Units.Add(new NngUnit()
                    {
                        Id = unit.Id,
                        Name = unit.Name,
                        Enable = IsOnline ? pfunctionalItem.PRange.IsQualifiedPressureUnit(unit) : true,
                        IsConfig = true,
                        IsCustomized = unit.IsCustomized
                    });
                }
                // Units with a negative id are the ones taken here as custom units.
                var customs = PressureUnit.Collection.Where(o => o.Id < 0);
                foreach (var unit in customs)
                {
                    info.Units.Add(new NngUnit()
                    {
                        Id = unit.Id,
                        Name = unit.Name,
                        Enable = IsOnline ? pfunctionalItem.PRange.IsQualifiedPressureUnit(unit) : true,
                        IsConfig = true,
                        IsCustomized = unit.IsCustomized
                    });
                }
            }
            else
            {
                var list = PressureUnit.Collection;
                // Personalization stores ids as strings, so each one is matched against the unit's
                // Id.ToString(). An id with no registered unit is skipped without notice.
                foreach (var id in units.PUnitCollection)
                {
                    var refUnit = list.FirstOrDefault(o => o.Id.ToString() == id);
                    if (refUnit != null)
                    {
                        info.Units.Add(new NngUnit()
                        {
                            Id = refUnit.Id,
                            Name = refUnit.Name,
                            Enable = IsOnline ? pfunctionalItem.PRange.IsQualifiedPressureUnit(refUnit) : true,
                            IsConfig = true,
                            IsCustomized = refUnit.IsCustomized
                        });
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Switches every functional item of the item's module to one unit, or leaves them all
        /// unchanged. It returns false if the module is missing or offline, or if any item's range
        /// rejects the target unit.
        /// </summary>
        private static bool SetRangeUnit(PressureFunctionalItem pfunctionalItem, int unitId)
        {
            IModule module = pfunctionalItem?.Channel?.Module;

            if (module == null || !module.IsOnline)
                return false;

            var targetUnit = (PressureUnit)Units.GetUnitById(unitId);

            // The module is cast to TelveriaPressureModule to reach the channel holding all its
            // functional items, so the unit change covers every range and not only the selected
            // one.
            var m = pfunctionalItem.Channel.Module as TelveriaPressureModule;
            //if there is one unit unsuitable, not approve this changing
            if (m.Channel.PressureFunctionalItems.FirstOrDefault(o => o.PRange.IsQualifiedPressureUnit(targetUnit) == false) != null)
                return false;

            // Each item keeps its pressure type and digits; only the unit changes. Config is saved
            // for each item that accepted the change, and the returned value is the result of the
            // last item in the loop.
            bool result = false;
            foreach (var item in m.Channel.PressureFunctionalItems)
            {
                result = item.SetParameters(item.PType, targetUnit, item.Digits);
                if (result)
                {
                    ModuleConfigHelper.SaveModuleConfig(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the configured custom units and flags as used the one that is the current unit of
        /// the controller's selected controlling item. Any exception returns null.
        /// </summary>
        private static NngCustomPressureUnitList GetCustomPressureUnitList(NngCommMsg msg)
        {
            var list = new NngCustomPressureUnitList();
            try
            {
                // Only SelectedUnitId of this result is used, to fill IsUsed below.
                var coms = GetRangeUnits(ServiceManager.Controller.SelectedControllingFuncItem);

                var customs = UserConfigManager.GetCustomPressureUnitConfig();
                foreach (var item in customs.CustomUnits)
                {
                    list.List.Add(new NngCustomPressureUnit()
                    {
                        Id = (int)item.Id,
                        Name = item.Name,
                        RefId = item.RefUnit.Id,
                        RefName = item.RefUnit.Name,
                        Factor = item.Factor,
                        IsUsed = coms.SelectedUnitId == item.Id,
                        RefFactor = item.RefFactor
                    });
                }
            }
            catch (System.Exception)
            {
                return null;
            }
            return list;
        }

        /// <summary>
        /// Edits one existing custom unit in place, then rebuilds the whole registered custom-unit
        /// set from config before the config is saved.
        /// </summary>
        private static NngResultModel SetCustomPressureUnit(NngCommMsg msg)
        {
            try
            {
                // If no configured unit has para.Id, FindIndex returns -1 and the assignment below
                // throws, which the catch turns into a false result.
                var para = msg.GetNngModel<NngCustomPressureUnit>();

                //get all custom pressure unit
                var customs = UserConfigManager.GetCustomPressureUnitConfig();

                //locate the current changing item
                var itemIndex = customs.CustomUnits.FindIndex(o => o.Id == para.Id);

                //validate whether the string changing unit is reduplicate with exist units or not
                if (ServiceManager.GetAllPUnitCollection().FirstOrDefault(o => o.Id != para.Id && o.Name == para.Name) != null)
                {
                    // Reached when another unit in ServiceManager's full unit collection already
                    // has this name. The unit being edited is left out of the check, so it may
                    // keep its own name.
                    return new NngResultModel(false, Common.Enum.APIResultCode.CustomPUnit_SameNameExist);
                }

                // The replacement keeps the same id, so position and id stay matched. Its
                // reference unit is looked up in Units by RefId.
                customs.CustomUnits[itemIndex] = new CustomPressureUnit((short)para.Id, para.Name, (PressureUnit)Units.GetUnitById(para.RefId), para.Factor, para.RefFactor);

                //remove items from all unit
                PressureUnit.RemoveCustomUnits();

                //insert items from config file
                List<PressureUnit> newId = new List<PressureUnit>();
                // Each registered unit gets the ratio Factor / RefFactor along with its reference
                // unit. For example, Factor 10 and RefFactor 2 give 5. Every custom unit is
                // removed before this loop and all are registered again, so no earlier custom
                // entry remains beside the new ones.
                foreach (var item in customs.CustomUnits)
                {
                    newId.Add(new PressureUnit(item.Id, item.Name, item.RefUnit, item.Factor / item.RefFactor) { IsCustomized = true });
                }
                PressureUnit.RegisterCustomUnits(newId.ToArray());

                // Config is saved last, so an exception in any earlier step leaves the stored
                // config as it was.
                UserConfigManager.SetCustomPressureUnitConfig(customs);
            }
            catch (System.Exception)
            {

                return new NngResultModel(false);
            }
            return new NngResultModel(true);
        }

        /// <summary>
        /// Lists every rate unit as enabled and selects the one saved in personalization. Any
        /// exception returns null.
        /// </summary>
        private static NngUnits GetRateUnits(NngCommMsg msg)
        {
            var info = new NngUnits();
            try
            {
                var ru = RateUnit.Collection;
                var units = UserConfigManager.GetPersonalizationConfig();

                foreach (var item in ru)
                {
                    info.Units.Add(new NngUnit()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Enable = true,
                        IsConfig = true
                    });
                }
                info.SelectedUnitId = units.RUnit.Id;
            }
            catch
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Reads the new rate unit id from the Parameters entry "Id". A missing key, non-numeric
        /// text, or an id whose unit is of another type throws here and yields false.
        /// </summary>
        private static NngBooleanModel SetRateUnit(NngCommMsg msg)
        {
            try
            {
                var para = msg.GetNngModel<NngSetupParameters>();
                var units = UserConfigManager.GetPersonalizationConfig();
                units.RUnit = (RateUnit)Units.GetUnitById(int.Parse(para.Parameters["Id"]));

                UserConfigManager.SetPersonalizationConfig(units);
            }
            catch (System.Exception)
            {
                return new NngBooleanModel(false);
            }
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Finds the functional item whose Id text equals id, searching the online modules in a
        /// fixed order and returning the first match. It returns null if the board is neither a
        /// liquid nor a gas board, or if nothing matches.
        /// </summary>
        private static PressureFunctionalItem GetPressureFunctionalItemById(string id)
        {
            PressureFunctionalItem pfunctionalItem = null;
            var lcboard = ServiceManager.Controller.Board as LiquidControlBoard;
            if (lcboard != null)
            {
                if (lcboard.IPMH.IsOnline)
                {
                    pfunctionalItem = lcboard.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalItem != null)
                        return pfunctionalItem;
                }
                if (lcboard.IsExternalModuleOnline)
                {
                    // Only the first external module is searched.
                    pfunctionalItem = lcboard.ExternalModules[0].Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalItem != null)
                        return pfunctionalItem;
                }
                if (lcboard.ATMRefModule.IsOnline)
                {
                    pfunctionalItem = lcboard.ATMRefModule.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                    if (pfunctionalItem != null)
                        return pfunctionalItem;
                }
            }
            else
            {
                // The gas board also searches IPML, after IPMH. The search order decides which
                // item is returned if two modules hold the same id.
                var gcboard = ServiceManager.Controller.Board as GasControlBoard;
                if (gcboard != null)
                {
                    if (gcboard.IPMH.IsOnline)
                    {
                        pfunctionalItem = gcboard.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                        if (pfunctionalItem != null)
                            return pfunctionalItem;
                    }
                    if (gcboard.IPML.IsOnline)
                    {
                        pfunctionalItem = gcboard.IPML.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                        if (pfunctionalItem != null)
                            return pfunctionalItem;
                    }
                    if (gcboard.IsExternalModuleOnline)
                    {
                        pfunctionalItem = gcboard.ExternalModules[0].Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                        if (pfunctionalItem != null)
                            return pfunctionalItem;
                    }
                    if (gcboard.ATMRefModule.IsOnline)
                    {
                        pfunctionalItem = gcboard.ATMRefModule.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id.ToString() == id);
                        if (pfunctionalItem != null)
                            return pfunctionalItem;
                    }
                }
            }
            return pfunctionalItem;
        }

        /// <summary>
        /// The string model carries the functional item id, which the lookup compares with each
        /// item's Id.ToString().
        /// </summary>
        private static NngMeasureSetupInfo GetMeasureSetupInfo(NngCommMsg msg)
        {
            var str = msg.GetNngModel<NngStringModel>();
            var pfunctionalItem = GetPressureFunctionalItemById(str.StringValue);
            return GetNngMeasureSetupInfo(pfunctionalItem);
        }

        /// <summary>
        /// Describes the module at the given index. Pressure value, stability and setup come from
        /// its selected functional item; range text and limits come from the channel's union range.
        /// An unknown index returns an empty NngModuleInfo.
        /// </summary>
        private static NngModuleInfo GetModuleInfoByIndex(NngCommMsg msg)
        {
            var index = msg.GetNngModel<NngIntgerModel>();
            var info = new NngModuleInfo();
            var pm = ServiceManager.GetPressureModuleByModuleIndex(index.IntgerValue);
            if (pm != null)
            {
                var pfunctionalItem = pm.Channel.SelectedPressureFunctionalItem;
                info.PressureType = pfunctionalItem.PType;
                info.IsOnline = pm.IsOnline;
                info.SN = pm.SN;
                info.Version = pm.SWVersion.Text;
                info.IsMultirange = pm.Channel.IsMultirange;
                info.IsStabled = pfunctionalItem.IsStabled;
                info.PressurValue = pfunctionalItem.VarMgr.Ref.PV.Value;
                info.PressurValueText = pfunctionalItem.VarMgr.Ref.PV.ValueText;
                info.MeasureSetupInfo = GetNngMeasureSetupInfo(pfunctionalItem);
                info.RangeText = pm.Channel.UnionRange.RangeText;
                info.URV = pm.Channel.UnionRange.URV;
                info.LRV = pm.Channel.UnionRange.LRV;
                // Ranges lists every range of the channel except the auto-range items, each with
                // its accuracy.
                foreach (var item in pm.Channel.PressureFunctionalItems.Where(o => !(o is PressureFunctionalItem_AutoRange)))
                {
                    info.Ranges.Add(new NngModuleRange()
                    {
                        RangeText = item.RangeText,
                        Accuracy = item.InnerRange.Accuracy.ToString()
                    });
                }
            }
            return info;
        }

        /// <summary>
        /// Applies unit, pressure type, resolution and filter to the module's selected item. The
        /// unit step may change all items on the module, and if it fails the remaining steps still
        /// run.
        /// </summary>
        private static NngBooleanModel SetModuleInfoByIndex(NngCommMsg msg)
        {
            var info = msg.GetNngModel<NngModuleInfo>();
            var pm = ServiceManager.GetPressureModuleByModuleIndex(info.ModuleIndex);
            if (pm != null)
            {
                var pfunctionalItem = pm.Channel.SelectedPressureFunctionalItem;
                SetRangeUnit(pfunctionalItem, info.MeasureSetupInfo.UnitId);
                // The pressure type is converted by name through ToString and Enum.Parse. A name
                // that PressureType lacks makes Parse throw, and this method does not catch it.
                PressureType ptype = (PressureType)System.Enum.Parse(typeof(PressureType), info.PressureType.ToString());
                // PUnit is read after SetRangeUnit, so it holds the unit just set, or the old one
                // if the change was refused.
                pfunctionalItem.SetParameters(ptype, pfunctionalItem.PUnit, info.MeasureSetupInfo.Resolution);
                var filter = pfunctionalItem.FuncMgr.configHelper.GetFilterConfig();
                filter.Enable = info.MeasureSetupInfo.Filter.Enabled;
                // Any filter type other than FirstOrder is stored as RC.
                filter.FilterType = info.MeasureSetupInfo.Filter.FilterType == NngFilterType.FirstOrder ? FilterType.First : FilterType.RC;
                filter.FirstOrderFilterFactor = info.MeasureSetupInfo.Filter.FirstOrderFilterFactor;
                filter.FilterTimeSeconds = info.MeasureSetupInfo.Filter.FilterTime;
                pfunctionalItem.FuncMgr.configHelper.SetFilterConfig(filter);
                return new NngBooleanModel(true);
            }
            return new NngBooleanModel(false);
        }

        private static bool SetNngMeasureSetupInfo(PressureFunctionalItem pfunctionalItem, NngMeasureSetupInfo setupInfo)
        {
            return false;
        }

        /// <summary>
        /// Builds the setup snapshot for one item. It stays null unless the item is non-null and
        /// GetBoardMeasureSetupInfoModules returns at least one module.
        /// </summary>
        private static NngMeasureSetupInfo GetNngMeasureSetupInfo(PressureFunctionalItem pfunctionalItem)
        {
            NngMeasureSetupInfo info = null;
            var units = GetBoardMeasureSetupInfoModules(pfunctionalItem);
            if (pfunctionalItem != null && units != null && units.Count > 0)
            {
                info = new NngMeasureSetupInfo();
                info.Modules = units;
                var punit = pfunctionalItem.PUnit;
                // A gauge reading shown in an absolute unit gets ".a" appended to the unit name;
                // for example, a unit named X is shown as X.a.
                var unittext = (pfunctionalItem.PType == PressureType.Gauge && punit.PUnitType == PressureUnitType.Absolute) ? String.Format("{0}.a", punit.Name) : punit.Name;
                info.UnitId = punit.Id;
                info.UnitText = unittext;
                info.Resolution = pfunctionalItem.Digits;
                info.RangeText = pfunctionalItem.RangeText;
                info.Decimals = pfunctionalItem.Decimals;
                var filter = new NngFilter();
                var fil = pfunctionalItem.FuncMgr.configHelper.GetFilterConfig();
                // Filter and stability share the item's Id text as RangeId, so a client can tie
                // both back to this range.
                filter.RangeId = pfunctionalItem.Id.ToString();
                filter.Enabled = fil.Enable;
                // Any stored filter type other than First is reported as Average, while the setter
                // writes RC for anything but FirstOrder.
                filter.FilterType = fil.FilterType == Xmas12.Business.ProcessFunctions.FilterType.First ? NngFilterType.FirstOrder : NngFilterType.Average;
                filter.FirstOrderFilterFactor = fil.FirstOrderFilterFactor;
                filter.FilterTime = fil.FilterTimeSeconds;
                info.Filter = filter;
                var st = pfunctionalItem.FuncMgr.configHelper.GetStabilityConfig();
                // The stability value is converted from its stored unit, or from kPa when none is
                // stored, into the item's current unit and rounded to the item's Decimals.
                // StabilityUnitId is therefore the item's unit id.
                info.Stability = new NngMeasureStability
                {
                    RangeId = filter.RangeId,
                    Enabled = st.Enable,
                    IsStabilityValueInPercent = st.IsStabilityValueInPercent,
                    StabilityValueInPercent = st.StabilityValueInPercent,
                    StabilityValue = Math.Round(Unit.Convert(st.StabilityValue, st.StabilityUnit ?? PressureUnit.kPa, punit), info.Decimals),
                    StabilityUnitId = punit.Id,
                    StabilityTime = st.StabilityTimeSeconds,
                };
            }
            return info;
        }
    }
}
