/*
 * Exposes the instrument's range-unit, measurement-setup, module and calibration operations as
 * static calls, each making one request and reply exchange through ReqClient. Every method follows
 * the same path: it wraps its arguments in an Nng request model (or sends none), passes it to
 * ReqClient.SendAndReceive under a MethodName key, and turns the reply into a typed model with
 * GetNngModel<T> or into a bool with ReqClient.AnalyzeBooleanMsg. The class declares no fields, so
 * nothing is cached between calls and each result comes only from its own reply. Calibration calls
 * name their target by module index and CalibrationRole, carried in NngCalModule or
 * NngCalSubmitWithDate, several with a multi-range flag.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Xmas12.Core;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Serialization;
using Xmas12.Log;
using Xmas12;
using System.Reflection;
using Xmas12.DotNetEx;

namespace IXVOTRA.NngClient.API.Module
{
    /// <summary>
    /// Holds only static methods, so callers need no instance, and no method here reads or writes
    /// state left by another.
    /// </summary>
    public class ModuleAPI
    {
        public static NngUnits GetCurrentRangeUnits()
        {
            // No request model is sent; the MethodName key alone selects the operation, and the
            // reply is decoded as an NngUnits list.
            var receiv = ReqClient.SendAndReceive(MethodName.GetCurrentRangeUnits);
            var data = receiv.GetNngModel<NngUnits>();
            return data;
        }

        /// <summary>
        /// 设置当前量程单位
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetCurrentRangeUnit(int unitId)
        {
            // The unit id travels wrapped in NngIntgerModel, the same single-integer model used
            // for module indexes further down.
            var para = new NngIntgerModel(unitId);
            var receiv = ReqClient.SendAndReceive(MethodName.SetCurrentRangeUnit, para);


            // AnalyzeBooleanMsg turns the raw reply into the returned flag; most set-style calls
            // in this class report their outcome through it.
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 得到指定量程的可选单位
        /// </summary>
        /// <param name="rangeId"></param>
        /// <returns></returns>
        public static NngUnits GetRangeUnits(string rangeId)
        {
            // Ranges are identified by a string id, unlike units, whose ids are ints here; the id
            // is sent wrapped in NngStringModel.
            var paras = new NngStringModel(rangeId);
            var recv = ReqClient.SendAndReceive(MethodName.GetRangeUnits, paras);
            var nngUnits = recv.GetNngModel<NngUnits>();
            return nngUnits;
        }

        /// <summary>
        /// 给指定量程单位
        /// </summary>
        /// <param name="rangeId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetRangeUnit(string rangeId, int unitId)
        {
            // Both values go into one NngSetUnit so the range and its new unit arrive in a single
            // request; for example SetRangeUnit("R1", 3) sends RangeId "R1" with UnitId 3.
            var para = new NngSetUnit();
            para.RangeId = rangeId;
            para.UnitId = unitId;
            var receiv = ReqClient.SendAndReceive(MethodName.SetRangeUnit, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 得到当前量程的小数位
        /// </summary>
        public static int GetCurrentRangeDecimals()
        {
            var receiv = ReqClient.SendAndReceive(MethodName.GetCurrentRangeDecimals);
            // Only IntgerValue is returned, not the model, so callers get a plain int.
            return receiv.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        /// <summary>
        /// 获取自定义压力单位列表
        /// </summary>
        public static NngCustomPressureUnitList GetCustomPressurUnitList()
        {
            // No arguments are sent; the whole custom unit list comes back in one
            // NngCustomPressureUnitList.
            var receiv = ReqClient.SendAndReceive(MethodName.GetCustomPressurUnitList);
            var data = receiv.GetNngModel<NngCustomPressureUnitList>();
            return data;
        }

        /// <summary>
        /// Sends all five values in one NngCustomPressureUnit and returns the reply decoded as
        /// NngResultModel rather than a bool, so the caller gets whatever that result model carries
        /// instead of a bare success flag.
        /// </summary>
        public static NngResultModel SetCustomPressurUnit(int id, int refid, string name, double factor, double reffactor)
        {
            var para = new NngCustomPressureUnit() { Factor = factor, Id = id, Name = name, RefId = refid, RefFactor = reffactor };
            var receiv = ReqClient.SendAndReceive(MethodName.SetCustomPressurUnit, para);
            return receiv.GetNngModel<NngResultModel>();
        }

        public static NngUnits GetRateUnits()
        {
            // Sends no arguments under MethodName.GetRateUnit and decodes the reply with the same
            // NngUnits model the range-unit queries use.
            var receiv = ReqClient.SendAndReceive(MethodName.GetRateUnit);
            var data = receiv.GetNngModel<NngUnits>();
            return data;
        }

        public static NngUnits GetTUnits()
        {
            // Same pattern as GetRateUnits, under MethodName.GetTUnits.
            var receiv = ReqClient.SendAndReceive(MethodName.GetTUnits);
            var data = receiv.GetNngModel<NngUnits>();
            return data;
        }

        public static bool SetRateUnits(string id)
        {
            // Unlike SetRangeUnit, the id is a string and goes into the generic NngSetupParameters
            // bag under the key "Id"; the request goes out under MethodName.SetSystemRateUnit.
            var para = new NngSetupParameters();
            para.Parameters["Id"] = id;
            var receiv = ReqClient.SendAndReceive(MethodName.SetSystemRateUnit, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        public static bool SetTUnits(string id)
        {
            // Mirrors SetRateUnits, with the same "Id" key, but targets
            // MethodName.SetSystemTemperatureUnit.
            var para = new NngSetupParameters();
            para.Parameters["Id"] = id;
            var receiv = ReqClient.SendAndReceive(MethodName.SetSystemTemperatureUnit, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }
        public static NngMeasureSetupInfo GetMeasureSetupInfo(string rangeId)
        {
            // The range id is sent in NngStringModel and all of that range's setup comes back in
            // one NngMeasureSetupInfo.
            var paras = new NngStringModel(rangeId);
            var receiv = ReqClient.SendAndReceive(MethodName.GetMeasureSetupInfo, paras);
            var setupInfo = receiv.GetNngModel<NngMeasureSetupInfo>();
            return setupInfo;
        }

        /// <summary>
        /// 设置小数位
        /// </summary>
        public static bool SetRangeResolution(string rangeId, int resolution)
        {
            // For example SetRangeResolution("R1", 2) sends RangeId "R1" with Resolution 2 in one
            // NngSetResolution.
            var para = new NngSetResolution();
            para.RangeId = rangeId;
            para.Resolution = resolution;
            var receiv = ReqClient.SendAndReceive(MethodName.SetRangeResolution, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 设置高度修正
        /// </summary>
        public static bool SetRangeHeightCorrection(string rangeId, bool enabled, bool isMetric, double height, double density, double gravity, double temperature, int temperatureUnitId)
        {
            // All correction inputs, including the enable flag and the metric flag, go into one
            // NngHeightCorrection, so changing any one of them resends the whole set.
            var para = new NngHeightCorrection();
            para.Enabled = enabled;
            para.IsMetric = isMetric;
            para.Height = height;
            para.Density = density;
            para.Gravity = gravity;
            para.Temperature = temperature;
            para.TemperatureUnitId = temperatureUnitId;
            var receiv = ReqClient.SendAndReceive(MethodName.SetHeightCorrection, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 设置滤波器
        /// </summary>
        public static bool SetRangeFilter(string rangeId, bool enabled, NngFilterType filterType, double firstOrderFilterFactor, int filterTime)
        {
            // filterType is an NngFilterType; the first-order factor and the filter time are both
            // sent on every call, whichever type is chosen.
            var para = new NngFilter();
            para.RangeId = rangeId;
            para.Enabled = enabled;
            para.FilterType = filterType;
            para.FirstOrderFilterFactor = firstOrderFilterFactor;
            para.FilterTime = filterTime;
            var receiv = ReqClient.SendAndReceive(MethodName.SetRangeFilter, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 设置皮重
        /// </summary>
        public static bool SetRangeTare(string rangeId, bool enabled, double tareValue, int tareUnitId)
        {
            // The enable flag, tare value and unit id travel together in one NngTare under
            // MethodName.SetTare.
            var para = new NngTare();
            para.Enabled = enabled;
            para.TareValue = tareValue;
            para.TareUnitId = tareUnitId;
            var receiv = ReqClient.SendAndReceive(MethodName.SetTare, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }
        /// <summary>
        /// 设置稳定度设置
        /// </summary>
        public static bool SetRangeStability(string rangeId, bool enabled, bool isStabilityValueInPercent,
            double stabilityValueInPercent, double stabilityValue, int stabilityUnitId, int stabilityTime)
        {
            // Both stability forms, the percent value and the absolute value with its unit id, are
            // sent on every call along with IsStabilityValueInPercent, whatever that flag says.
            var para = new NngMeasureStability();
            para.RangeId = rangeId;
            para.Enabled = enabled;
            para.IsStabilityValueInPercent = isStabilityValueInPercent;
            para.StabilityValueInPercent = stabilityValueInPercent;
            para.StabilityValue = stabilityValue;
            para.StabilityUnitId = stabilityUnitId;
            para.StabilityTime = stabilityTime;
            var receiv = ReqClient.SendAndReceive(MethodName.SetRangeStability, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        public static NngModuleInfo GetModuleInfoByIndex(int index)
        {
            // The index goes in NngIntgerModel and the reply is decoded as NngModuleInfo.
            var receive = ReqClient.SendAndReceive(MethodName.GetModuleInfoByIndex, new NngIntgerModel(index));
            return receive.GetNngModel<NngModuleInfo>();
        }

        public static bool SetModuleInfoByIndex(NngModuleInfo moduleInfo)
        {
            // The caller's NngModuleInfo is sent unchanged, and the outcome is read straight from
            // NngBooleanModel.BooleanValue instead of through AnalyzeBooleanMsg.
            var receive = ReqClient.SendAndReceive(MethodName.SetModuleInfoByIndex, moduleInfo);
            return receive.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static int GetCurrentModuleIndex()
        {
            var receive = ReqClient.SendAndReceive(MethodName.GetCurrentModuleIndex);
            // Returns the bare IntgerValue from the reply model.
            return receive.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        public static bool SetCurrentModuleIndex(int index)
        {
            // Like SetModuleInfoByIndex, reads BooleanValue from the reply model directly.
            var para = new NngIntgerModel(index);
            var receive = ReqClient.SendAndReceive(MethodName.SetCurrentModuleIndex, para);
            return receive.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        /// <summary>
        /// 获取功能模块列表
        /// </summary>
        public static NngCalibrationPMs GetCalibrationPMs()
        {
            // No arguments; no module index is needed to get this list.
            var receiv = ReqClient.SendAndReceive(MethodName.GetCalibrationPMs);
            return receiv.GetNngModel<NngCalibrationPMs>();

        }

        public static bool ResetZero(int moduleIndex)
        {
            // ResetZero and SetZeroByModule both send only the module index in NngIntgerModel and
            // differ only in the MethodName key, ResetZero versus SetMoudleZero.
            var receiv = ReqClient.SendAndReceive(MethodName.ResetZero, new NngIntgerModel(moduleIndex));
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        public static bool SetZeroByModule(int moduleIndex)
        {
            var receiv = ReqClient.SendAndReceive(MethodName.SetMoudleZero, new NngIntgerModel(moduleIndex));
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 还原出厂
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool Restore(int moduleIndex, CalibrationRole role)
        {
            // IsMultiRange is not set here, so the NngCalModule carries that property's default
            // value.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role };
            var receiv = ReqClient.SendAndReceive(MethodName.Restore, para);

            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 读取校准状态
        /// </summary>
        /// <returns></returns>
        public static NngCalibrationState GetCalState(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {
            // isMultiRange defaults to false, so callers that omit it send false; CalStart,
            // CalAbort and CalSubmitWithDate use the same default.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role, IsMultiRange = isMultiRange };
            var receiv = ReqClient.SendAndReceive(MethodName.GetCalState, para);
            return receiv.GetNngModel<NngCalibrationState>();
        }



        /// <summary>
        /// 读取校准点列表
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static NngCalPointList ReadCalPointList(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {
            // Same NngCalModule request as GetCalState; only the MethodName key and the reply type
            // NngCalPointList differ.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role, IsMultiRange = isMultiRange };
            var receiv = ReqClient.SendAndReceive(MethodName.ReadCalPointList, para);
            return receiv.GetNngModel<NngCalPointList>();
        }
        /// <summary>
        /// 读取单个功能模块的校准点列表
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        public static NngModuleCalPointList ReadModuleCalPointList(int moduleIndex, CalibrationRole role)
        {
            // No IsMultiRange is set, so the request carries the model's default for it, and the
            // reply is decoded as NngModuleCalPointList.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role };
            var receiv = ReqClient.SendAndReceive(MethodName.ReadModuleCalPointList, para);
            return receiv.GetNngModel<NngModuleCalPointList>();
        }

        public static bool CalStart(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {

            // For example CalStart(0, role, true) sends ModuleIndex 0, the given role and
            // IsMultiRange true under MethodName.CalStart.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role, IsMultiRange = isMultiRange };
            var rec = ReqClient.SendAndReceive(MethodName.CalStart, para);
            return ReqClient.AnalyzeBooleanMsg(rec);
        }

        public static bool AbsZero_kp(int moduleIndex, float value)
        {
            // The value is a float, and only ModuleIndex and AbsZeroValue are set; no role travels
            // with it.
            var para = new NngCalibrationAbsZero() { AbsZeroValue = value, ModuleIndex = moduleIndex };
            var rec = ReqClient.SendAndReceive(MethodName.AbsZero, para);
            return ReqClient.AnalyzeBooleanMsg(rec);
        }

        public static bool WriteCalPoint(NngWritePoint paras, bool isMultiRange = false)
        {
            // The caller builds the NngWritePoint itself, and it is sent unchanged.
            var receiv = ReqClient.SendAndReceive(MethodName.WriteCalPoint, paras);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }
       
        public static bool CalAbort(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {
            // Its request has the same three fields as CalStart's, sent under MethodName.CalAbort.
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role, IsMultiRange = isMultiRange };
            var rec = ReqClient.SendAndReceive(MethodName.CalAbort, para);
            return ReqClient.AnalyzeBooleanMsg(rec);
        }

        /// <summary>
        /// 校准提交并保存日期
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="date"></param>
        public static bool CalSubmitWithDate(int moduleIndex, CalibrationRole role, string date, bool isMultiRange = false)
        {
            // date is passed through as a string with no parsing or checking here, so its format
            // is whatever the caller supplies.
            var para = new NngCalSubmitWithDate() { ModuleIndex = moduleIndex, Role = role, Date = date, IsMultiRange = isMultiRange };
            var rec = ReqClient.SendAndReceive(MethodName.CalSubmitWithDate, para);
            return ReqClient.AnalyzeBooleanMsg(rec);
        }

        /// <summary>
        /// 保存校准记录
        /// </summary>
        /// <param name="rec"></param>
        /// <returns></returns>
        public static bool SaveCalibrationRecord(NngCalibrationRecord rec)
        {
            // The caller's NngCalibrationRecord is sent unchanged.
            var receiv = ReqClient.SendAndReceive(MethodName.SaveCalibrationRecord, rec);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        /// <summary>
        /// 读取校准记录
        /// </summary>
        /// <returns></returns>
        public static NngCalibrationRecords ReadCalibrationRecords(NngCalibrationRecordType type)
        {
            // The NngCalibrationRecordType argument is itself the payload;
            // DeleteCalibrationRecords builds that same model from its own arguments.
            var receiv = ReqClient.SendAndReceive(MethodName.ReadCalibrationRecords, type);
            return receiv.GetNngModel<NngCalibrationRecords>();
        }

        /// <summary>
        /// 删除校准记录
        /// </summary>
        /// <returns></returns>
        public static NngCalibrationRecords DeleteCalibrationRecords(bool isMfr, CalibrationRecordType recordType)
        {
            // Packs the CalibrationRecordType value and the isMfr flag into the payload type that
            // ReadCalibrationRecords takes directly.
            var para = new NngCalibrationRecordType();
            para.Value = recordType;
            para.IsMfr = isMfr;
            var receiv = ReqClient.SendAndReceive(MethodName.DeleteCalibrationRecords, para);


            // The reply is decoded as NngCalibrationRecords, the type ReadCalibrationRecords
            // returns, rather than as a success flag.
            return receiv.GetNngModel<NngCalibrationRecords>();
        }

        /// <summary>
        /// 读取校准日期
        /// </summary>
        public static string GetCalDate(int moduleIndex, CalibrationRole role)
        {
            var para = new NngCalModule() { ModuleIndex = moduleIndex, Role = role };
            var receiv = ReqClient.SendAndReceive(MethodName.GetCalDate, para);
            // Only StringValue is returned, so the date arrives as text, the same form in which
            // CalSubmitWithDate sends it.
            return receiv.GetNngModel<NngStringModel>().StringValue;
        }
        public static string GetCalDateWithoutRole(int moduleIndex)
        {
            // Sends just the module index in NngIntgerModel, with no role, under its own
            // MethodName key, and likewise returns the StringValue.
            var paras = new NngIntgerModel(moduleIndex);
            var receiv = ReqClient.SendAndReceive(MethodName.GetCalDateWithoutRole, paras);
            return receiv.GetNngModel<NngStringModel>().StringValue;
        }

        /// <summary>
        /// 获取校准提醒设置
        /// </summary>
        /// <returns></returns>
        public static NngModuleCalibrationRemind GetModuleCalibrationRemindConfig()
        {
            // No arguments; the reply is decoded as the same NngModuleCalibrationRemind type that
            // SetModuleCalibrationRemindConfig sends, so one object can be read, changed and sent
            // back.
            var receiv = ReqClient.SendAndReceive(MethodName.GetModuleCalibrationRemindConfig);
            return receiv.GetNngModel<NngModuleCalibrationRemind>();
        }

        /// <summary>
        /// 设置校准提醒设置
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool SetModuleCalibrationRemindConfig(NngModuleCalibrationRemind para)
        {
            // The caller's whole configuration model is sent in one request.
            var receiv = ReqClient.SendAndReceive(MethodName.SetModuleCalibrationRemindConfig, para);
            return ReqClient.AnalyzeBooleanMsg(receiv);
        }

        public static NngCalibrationPM GetCurrentPM()
        {
            // No arguments; the reply is decoded as a single NngCalibrationPM model.
            var receiv = ReqClient.SendAndReceive(MethodName.GetCurrentPM);
            return receiv.GetNngModel<NngCalibrationPM>();
        }
        /// <summary>
        /// 获取气源模块信息
        /// </summary>
        public static NngGasSourcePMs GetGasSourceModule()
        {
            // Like GetCalibrationPMs, sends no arguments and returns the reply decoded as
            // NngGasSourcePMs.
            var receiv = ReqClient.SendAndReceive(MethodName.GetGasSourceModule);
        
            return receiv.GetNngModel<NngGasSourcePMs>();
        }
    }
}
