/*
 * Turns controller operations into request/reply calls, and turns pushed live data into the
 * framework's display model. Most methods build a payload model and call ReqClient.SendAndReceive
 * with a MethodName. They then either pass the reply to ReqClient.AnalyzeBooleanMsg or read a
 * typed model from it with GetNngModel. Live data flows the other way: the internal
 * SetLiveDataReceived wakes one background thread. That thread converts whatever
 * NngControllerData.NngLiveData holds through LiveDataConvert and its helpers, stores the result
 * in NngControllerData.LiveData and raises LiveDataReceived. Several methods read
 * NngControllerData.NngLiveData directly and expect it to be set before they run.
 */
using Xmas12.DotNetEx;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using System.Diagnostics;
using IXVOTRA.NngComm.BusinessModel.APP;
using Xmas12.Message.NNG.CommMsg;
using IXVOTRA.NngComm.BusinessModel;
using Xmas12.Core;
using IXVOTRA.NngComm.BusinessModel.Module;


namespace IXVOTRA.NngClient.API;

/// <summary>
/// 控制器API
/// </summary>
public static class ControllerAPI
{
    #region 基本
    /// <summary>
    /// 获取控制器设置信息
    /// </summary>
    /// <returns></returns>
    public static NngControlSetupInfo? GetControlSetupInfo()
    {
        // Sends a request with no payload and returns the result of GetNngModel unchanged, so
        // callers must handle the nullable return type.
        var msg = ReqClient.SendAndReceive(MethodName.GetControlSetupInfo);
        var o = msg.GetNngModel<NngControlSetupInfo>();

        return o;        
    }
    /// <summary>
    /// 设置量程选择模式
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static bool SetRangeSelectionMode(RangeSelectionMode mode)
    {
        // The enum travels as its member name through ToString, not as its number. Renaming a
        // RangeSelectionMode member therefore changes the text put in the request. A numeric value
        // with no named member would be sent as its digits.
        var model =  new NngStringModel(mode.ToString());
        var msg = ReqClient.SendAndReceive(MethodName.SetRangeSelectionMode, model);

        // Every bool-returning method here that sends a request ends in AnalyzeBooleanMsg,
        // directly or through a helper. The two exceptions are SetValueModeStepValue, which reads
        // NngBooleanModel itself, and GetVentBeforeZero, which computes its bool locally.
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置控制器工作模式
    /// </summary>
    /// <param name="mode">0：常规、1：油气水三相、2：液体校验 /3:气体校验</param>
    /// <returns></returns>
    public static bool SetControllerMode(ControlWorkingPattern mode)
    {
        // Uses the same string encoding as SetRangeSelectionMode. The ControlWorkingPattern member
        // name is what is sent, so the numbers in the parameter comment describe the enum, not the
        // value placed in the payload.
        var model = new NngStringModel(mode.ToString());
        var msg = ReqClient.SendAndReceive(MethodName.SetControllerMode, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置压力类型
    /// </summary>
    /// <param name="pType"></param>
    /// <returns></returns>
    public static bool SetPressureType(PressureType pType)
    {
        // Unlike the mode setters around it, the pressure type goes into a dedicated model's typed
        // PType field rather than into a name string.
        var model = new NngSetPType();
        model.PType = pType;
        var msg = ReqClient.SendAndReceive(MethodName.SetPressureType, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置转换率
    /// </summary>
    /// <param name="slewRatePerTime">每/秒压力上升/下降速度</param>
    /// <param name="pressureUnit">压力单位</param>
    /// <param name="SlewRateType">0：快速，1：慢速</param>
    /// <param name="rateUnit">速度单位</param>
    /// <returns></returns>
    public static bool SetSlewRate(byte slewRateType, double slewRatePerTime, int pUnitId, int rateUnitId)
    {
        // The rate value and both unit ids are sent together in one model. A caller that changes
        // units must pass the matching ids with the value, because nothing here converts between
        // them.
        var model = new NngSlewRate();
        model.SlewRateType = slewRateType;
        model.SlewRateValuePerTime = slewRatePerTime;
        model.PressureUnitId = pUnitId;
        model.RateUnitId = rateUnitId;
        var msg = ReqClient.SendAndReceive(MethodName.SetSlewRate,model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置放空速率
    /// </summary>
    /// <param name="slewRateType">0：快速，1：慢速</param>
    /// <param name="slewRatePerTime"></param>
    /// <param name="pressureUnit"></param>
    /// <param name="uRateUnit"></param>
    /// <returns></returns>
    public static bool SetVentSlewRate(byte slewRateType, double slewRatePerTime, int pUnitId, int rateUnitId)
    {
        // Builds exactly the same NngSlewRate as SetSlewRate; only the MethodName differs. The two
        // settings share one payload shape, so a field added to one request also appears in the
        // other.
        var model = new NngSlewRate();
        model.SlewRateType = slewRateType;
        model.SlewRateValuePerTime = slewRatePerTime;
        model.PressureUnitId = pUnitId;
        model.RateUnitId = rateUnitId;
        var msg = ReqClient.SendAndReceive(MethodName.SetVentSlewRate, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置放空前安定值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="pressureUnit"></param>
    /// <param name="pressureType"></param>
    /// <returns></returns>
    public static bool SetVentPressure(double value, int pUnitId, PressureType pressureType)
    {
        // The threshold is sent with its unit id and pressure type. GetVentBeforeZero later reads
        // VentPressureValue back from the setup info and compares it with the live value.
        var model = new NngVentPressure();

        model.VentPressureValue = value;
        model.UnitId = pUnitId;
        model.PType = pressureType;

        var msg = ReqClient.SendAndReceive(MethodName.SetVentPressure, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置稳定性
    /// </summary>
    /// <param name="isStabilityValueInPercent">是否为量程百分比</param>
    /// <param name="stabilityValueInPercent">百分比值</param>
    /// <param name="stabilityValue">值</param>
    /// <param name="stabilityUnit">值对应的单位</param>
    /// <param name="stabilityTime">稳定时间/秒</param>
    /// <returns></returns>
    public static bool SetStability(bool isStabilityValueInPercent, double stabilityValueInPercent, double stabilityValue, int stabilityUnitId, int stabilityTime)
    {
        // Both the percentage and the absolute value are always placed in the payload.
        // isStabilityValueInPercent marks which one applies, and the other still travels alongside
        // it.
        var model = new NngStability();
        model.IsStabilityValueInPercent = isStabilityValueInPercent;
        model.StabilityValueInPercent = stabilityValueInPercent;
        model.StabilityValue = stabilityValue;
        model.StabilityUnitId = stabilityUnitId;
        model.StabilityTime = stabilityTime;

        // Delegates to the model overload, so callers that already hold an NngStability and
        // callers passing loose values end up sending the same request.
        return SetStability(model);
    }
    public static bool SetStability(NngStability stability)
    {
        // The caller's model is sent as given; nothing here checks that the percentage or time
        // values fall in any range.
        var msg = ReqClient.SendAndReceive(MethodName.SetStability, stability);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置高度
    /// </summary>
    /// <param name="enable">高度修正</param>
    /// <param name="isMetric">公制</param>
    /// <param name="height">高度值</param>
    /// <param name="density">密度</param>
    /// <param name="Gravity">重力</param>
    public static bool SetHeightCorrection(bool enable, bool isMetric, double height, double density, double Gravity,double temperature,int temperatureId)
    {
        // All seven correction inputs go in one request even when enable is false. Disabling the
        // correction therefore also resends whatever height, density, gravity and temperature
        // values the caller passes.
        var model = new NngHeightCorrection();
        model.Enabled = enable;
        model.IsMetric = isMetric;
        model.Height = height;
        model.Density = density;
        model.Gravity = Gravity;
        model.Temperature = temperature;
        model.TemperatureUnitId = temperatureId;
        var msg = ReqClient.SendAndReceive( MethodName.SetHeightCorrection, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置皮重
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="tareValue"></param>
    /// <returns></returns>
    public static bool SetTare(bool enable,double tarevalue,int tareUnitId)
    {
        // The tare value and its unit id are sent together with the enable flag in a single
        // request, so changing the flag alone still needs a value and unit.
        var model = new NngTare();
        model.Enabled = enable;
        model.TareValue = tarevalue;
        model.TareUnitId = tareUnitId;
        var msg = ReqClient.SendAndReceive( MethodName.SetTare,model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置零点控制策略
    /// </summary>
    /// <param name="zeroPointControlStrategy"></param>
    /// <returns></returns>
    public static bool SetZeroPointControlStrategy(ZeroPointControlStrategy zeroPointControlStrategy)
    {
        // ZeroPointControlStrategy is sent by member name, like the other mode setters, so
        // renaming an enum member changes the text in the request.
        var model = new NngStringModel(zeroPointControlStrategy.ToString());
        var msg = ReqClient.SendAndReceive(MethodName.SetZeroPointControlStrategy, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置流量设置
    /// </summary>
    /// <param name="isFixed">是否为固定体积</param>
    /// <param name="volume">总流量设置值</param>
    /// <returns></returns>
    public static bool SetVolumeOption(bool isFixed, int volume)
    {
        // The volume is an int stored in VolumeML, so fractional amounts cannot be passed through
        // this method.
        var model = new NngVolumeOption();
        model.VolumeTypeIsFixed = isFixed;
        model.VolumeML = volume;
        var msg = ReqClient.SendAndReceive( MethodName.SetVolumeOption, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置操作信息(功能模块)
    /// </summary>
    /// <param name="extendInfos"></param>
    /// <returns></returns>
    public static bool SetOperationInfo(List<string> extendInfos)
    {
        // The caller's list object is stored in the model by reference; no filtering, ordering or
        // de-duplication of the ids happens here.
        var model = new NngSetExtendInfo();
        model.ExtendInfoIds = extendInfos;

        var msg = ReqClient.SendAndReceive( MethodName.SetOperationInfo, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 操作信息复位
    /// </summary>
    /// <returns></returns>
    public static bool SetOperationInfoReset()
    {
        // A payload-free request; the reply is reduced to a bool like the other setters.
        var msg = ReqClient.SendAndReceive(MethodName.SetOperationInfoReset);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 一次性获取IPML，IPMH量程数据
    /// </summary>
    /// <returns></returns>
    public static NngIPMLIPMH? GetNngIPMLIPMH()
    {
        // Fetches both IPML and IPMH range data in one round trip and returns the model read from
        // the reply.
        var msg = ReqClient.SendAndReceive(MethodName.GetNngIPMLIPMH);

        return msg.GetNngModel<NngIPMLIPMH>();
    }
    /// <summary>
    /// 获取参数预览
    /// </summary>
    /// <returns></returns>
    public static NngParametersPreview? GetParametersPreview()
    {
        // Returns the preview model read from the reply without any local processing.
        var msg = ReqClient.SendAndReceive(MethodName.GetParametersPreview);

        return msg.GetNngModel<NngParametersPreview>();
    }

    #endregion
    #region 放空前安定值
    /// <summary>
    /// 获取需要放空的值
    /// </summary>
    /// <param name="ventPressure"></param>
    /// <param name="unitText"></param>
    /// <returns></returns>
    public static bool GetVentBeforeZero(out string ventPressure,out string unitText)
    {
        // Both outputs start empty and the result starts false. When the setup info carries no
        // VentPressure, the caller therefore gets two empty strings and false.
        ventPressure = string.Empty;
        unitText = string.Empty;
        bool result = false;

        // Reuses the GetControlSetupInfo request rather than a dedicated one, so every call costs
        // a full setup-info round trip.
        var msg = ReqClient.SendAndReceive(MethodName.GetControlSetupInfo);
        var model = msg.GetNngModel<NngControlSetupInfo>();

        if (model.VentPressure != null)
        {
            ventPressure = model.VentPressure.VentPressureValueText;
            unitText = model.VentPressure.UnitText;
            // Compares the raw numbers with no unit conversion in this code. For example, a live
            // Value of 120 against a VentPressureValue of 100 returns true, while equal values
            // return false. This line also needs NngControllerData.NngLiveData to be set.
            if (NngControllerData.NngLiveData!.Value > model.VentPressure.VentPressureValue)
                result = true;
        }

        return result;
    }
    #endregion
    /// <summary>
    /// A query whose reply is decoded with AnalyzeBooleanMsg, the same way as the setters'
    /// acknowledgements.
    /// </summary>
    public static bool GetEnableSetPType()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetEnableSetPType);
      
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #region 实时数据   
    /// <summary>
    /// 系统实时数据接收
    /// </summary>
    public static event Action<LiveData>? LiveDataReceived;
    /// <summary>
    /// 是否为液体控制模块
    /// </summary>
    public static bool IsLiquidControl => NngControllerData.NngLiveData!.BoardType == ControllerBoardType.Liquid;
    /// <summary>
    /// 获取实时数据
    /// </summary>
    /// <returns></returns>
    public static LiveData? GetLiveData()
    {
        // Returns the converted model that the live-data thread stores just before raising
        // LiveDataReceived. Polling callers and event subscribers therefore see the same object.
        return NngControllerData.LiveData;
    }/// <summary>
     /// 获取NNG实时数据
     /// </summary>
     /// <returns></returns>
    public static NngLiveData? GetNngLiveData()
    {
        // Returns the raw record that LiveDataConvert reads from, not a converted copy.
        return NngControllerData.NngLiveData;
    }
    #region 实时数据接收
    /// <summary>
    /// 实时数据接收线程
    /// </summary>
    static Thread? _LiveDataThread = null;
    /// <summary>
    /// 实时数据接收事件
    /// </summary>
    static readonly AutoResetEvent _LiveDataAutoResetEvent = new(false);
    /// <summary>
    /// 实时数据接收
    /// </summary>
    internal static void SetLiveDataReceived()
    {
        // The thread is created lazily on the first call. Later calls skip this block and only
        // signal the event at the end of the method.
        if (_LiveDataThread == null)
        {
            _LiveDataThread = new(() =>
            {
                while (true)
                {
                    // Blocks until Set is called. An AutoResetEvent keeps at most one pending
                    // signal, so several SetLiveDataReceived calls during one conversion cause
                    // just one more pass. That pass reads whatever NngLiveData holds by then.
                    _LiveDataAutoResetEvent?.WaitOne();
                    if (NngControllerData.NngLiveData != null)
                    {
                        // Converts the current raw record and stores it before raising the event,
                        // so GetLiveData already returns the new model while subscribers run.
                        var model = LiveDataConvert(NngControllerData.NngLiveData);
                        NngControllerData.LiveData = model;
                        // An exception from a subscriber is caught and discarded, which keeps the
                        // endless loop alive. When a multicast delegate throws, any subscribers
                        // after it in the invocation list are not called for that update.
                        try
                        {
                            if (LiveDataReceived != null)
                            {
                                LiveDataReceived(model);
                            }                            
                        }
                        catch
                        {
                        }
                    }
                };
            });
            // The background flag lets the process exit while this thread still waits inside its
            // endless loop.
            _LiveDataThread.IsBackground = true;
            _LiveDataThread.Start();
        }
        // Runs on every call, including the first. The signal stays set until the new thread
        // reaches WaitOne, which then returns at once and converts the current data.
        _LiveDataAutoResetEvent.Set();
    }
    /// <summary>
    /// NNG动作返回数据模型转换为液位校验器框架数据模型
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <returns></returns>
    static LiveData? LiveDataConvert(NngLiveData nngLiveData)
    {
        // Null input yields null rather than a partly filled model.
        if (nngLiveData == null)
        {
            return null;
        }

        LiveData model = new();
        model.LRV = nngLiveData.LRV;
        model.URV = nngLiveData.URV;
        model.BoardType = nngLiveData.BoardType;
        model.Medium = nngLiveData.Medium;
        model.PType = nngLiveData.PType;
        model.IsPumpAssemblySupport = nngLiveData.IsPumpAssemblySupport;
        // Accumulator inflation is derived rather than copied: it is true only when the medium is
        // Gas.
        model.AccumulatoInflationEnable = nngLiveData.Medium == PressureMedium.Gas;
        model.RangeId = nngLiveData.RangeId;
        model.RangeLogicalId = nngLiveData.RangeLogicalId;
        model.RangeText = nngLiveData.RangeText;
        model.TargetValue = nngLiveData.TargetValue;        
        model.RangeSelectionMode = nngLiveData.RangeSelectionMode;
        model.ControllerPMType = nngLiveData.ControllerPMType;
        model.ControllerMode = nngLiveData.ControllerMode;
        model.SetPointLimitsEnable = nngLiveData.SetPointLimitsEnable;
        // Zero is disabled only for the Absolute pressure type; every other type enables it.
        model.ZeroEnable = nngLiveData.PType != PressureType.Absolute;
        model.AutoZeroEnable = nngLiveData.AutoZeroEnable;
        model.HeightCorrectionEnable = nngLiveData.HeightCorrectionEnable;
        model.TareEnable = nngLiveData.TareEnable;
        model.FilterEnable = nngLiveData.FilterEnable;
        model.TargetValueText = nngLiveData.TargetValueText;
        model.UnitID = nngLiveData.UnitID;
        model.UnitText = nngLiveData.UnitText;
        // A negative UnitID marks a custom unit. For example, -1 gives true, while 0 or any
        // positive id gives false.
        model.IsCustomUnit = nngLiveData.UnitID < 0;
        model.Value = nngLiveData.Value;
        model.ValueText = nngLiveData.ValueText;
        model.Digits = nngLiveData.Digits;
        model.Decimals = nngLiveData.Decimals;
        model.HeightCorrectionValue = nngLiveData.HeightCorrectionValue;
        // HeightCorrectionUnitText is taken from UnitName, not from UnitText.
        model.HeightCorrectionUnitText = nngLiveData.UnitName;
        model.IsStabled = nngLiveData.IsStabled;
        model.IsOverRange = nngLiveData.IsOverRange;
        model.ControlStatus = nngLiveData.ControlStatus;
        model.ControlExecutinngProgress = nngLiveData.ControlExecutinngProgress;

        // PMStatus is a bit mask: bit 0 is IPMH, bit 1 is IPML, bit 2 is ATM and bit 3 is the
        // external module. For example, 0b0000_0101 marks IPMH and ATM online and the other two
        // offline. RealTimeInfoConvert tests the same bits 2 and 3 to decide whether to list the
        // Baro and Ext entries.
        model.IPMHIsOnline = (nngLiveData.PMStatus & 0b_0000_0001) == 0b_0000_0001;
        model.IPMLIsOnline = (nngLiveData.PMStatus & 0b_0000_0010) == 0b_0000_0010;
        model.IsExternalModuleOnline = (nngLiveData.PMStatus & 0b_0000_1000) == 0b_0000_1000;
        model.ATMIsOnline = (nngLiveData.PMStatus & 0b_0000_0100) == 0b_0000_0100;
        model.ATMType = nngLiveData.ATMType;

        model.AutoZeroExecutedCount = nngLiveData.AutoZeroExecutedCount;
        model.ManualStepMode = nngLiveData.ManualStepMode;
        model.ManualStepValueText = nngLiveData.ManualStepValueText;
        model.LiveDiagnosisAlarm = nngLiveData.LiveDiagnosisAlarm;

        // Sensor readings come from the nested RealTimeInfo, dereferenced here without a check, so
        // the raw record must carry it. The Baro_* fields land in the ATMPM_* properties.
        model.IPMH_PValue = nngLiveData.RealTimeInfo.IPMH_PValue;
        model.IPMH_PValueText = nngLiveData.RealTimeInfo.IPMH_PValueText;
        model.IPMH_UnitText = nngLiveData.RealTimeInfo.IPMH_UnitText;
        model.IPML_PValue = nngLiveData.RealTimeInfo.IPML_PValue;
        model.IPML_PValueText = nngLiveData.RealTimeInfo.IPML_PValueText;
        model.IPML_UnitText = nngLiveData.RealTimeInfo.IPML_UnitText;
        model.ATMPM_PValue = nngLiveData.RealTimeInfo.Baro_PValue;
        model.ATMPM_PValueText = nngLiveData.RealTimeInfo.Baro_PValueText;
        model.ATMPM_UnitText = nngLiveData.RealTimeInfo.Baro_UnitText;
        model.ExtPM_PValue = nngLiveData.RealTimeInfo.ExtPM_PValue;
        model.ExtPM_PValueText = nngLiveData.RealTimeInfo.ExtPM_PValueText;
        model.ExtPM_UnitText = nngLiveData.RealTimeInfo.ExtPM_UnitText;
        // The interface status byte and the list of output modes are decoded together by
        // ExtendInterfaceStatusConvert.
        model.ExtendInterfaceStatus = ExtendInterfaceStatusConvert(nngLiveData.ExtendInterfaceStatus,nngLiveData.ExtendInterfaceDOMode);
        model.LiquidCircuitInfo = ConvertLiquidCircuitInfo(nngLiveData);
        model.GasControlInfo = ConvertNngGasControlInfo(nngLiveData);
        // Only one board view is built. Liquid boards read LiquidBoardLiveData, every other board
        // type reads GasBoardLiveData, and each helper returns null when its source block is
        // missing.
        model.BoardLiveData = nngLiveData.BoardType == ControllerBoardType.Liquid ? ConvertLiquidBoardLiveData(nngLiveData) : ConvertGasBoardLiveData(nngLiveData);
        model.StatisticsInfo = StatisticsInfoConvert(nngLiveData);
        model.RealTimeInfo = RealTimeInfoConvert(nngLiveData);
        // AccumulatorOverRange is copied from AccumulatorOverWorkRange in RealTimeInfo.
        model.AccumulatorOverRange = nngLiveData.RealTimeInfo.AccumulatorOverWorkRange;
        model.AutoStepInfo = AutoStepInfoConvet(nngLiveData.AutoStepInfo);
        // FrontDoorInfo is dereferenced directly for four fields, so the raw record must carry it.
        model.FrontDoorIsOpened = nngLiveData.FrontDoorInfo.IsOpen;
        model.FrontDoorOpenWaitingSeconds = nngLiveData.FrontDoorInfo.OpenWaitingSeconds;
        model.FrontDoorExecuteStage = nngLiveData.FrontDoorInfo.ExecuteStage;
        model.FrontDoorProgress = nngLiveData.FrontDoorInfo.Progress;
        model.PressureSwitchCategory = nngLiveData.PressureSwitchCategory;
        model.ImportanceUsersDiagnosis = nngLiveData.ImportanceUsersDiagnosis;
        model.CommonUserDiagnosis = nngLiveData.CommonUserDiagnosis;
        model.CalibrationPMValue = nngLiveData.CalibrationPMValue;
        // The calibration text uses one more decimal than the main display. For example, with
        // Decimals 3 the value is formatted with 4.
        model.CalibrationPMValueText = XConvert.ToString(nngLiveData.CalibrationPMValue, nngLiveData.Decimals + 1  , true);
        return model;
    }
    /// <summary>
    /// NNG回路信息数据转换为框架回路信息数据
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <param name="precision"></param>
    /// <returns></returns>
    private static LiquidCircuitInfo? ConvertLiquidCircuitInfo(NngLiveData nngLiveData)
    {
        var liquidCircuitInfo = nngLiveData.NngLiquidCircuitInfo;
        if (liquidCircuitInfo == null)
        {
            return null;
        }
        var msg = new LiquidCircuitInfo();
        // The four pressure texts use Decimals + 1, so Decimals 2 becomes 3. The *_KPa fields are
        // copied as numbers, and the texts are built from PML, PMH, Pin and Pctl, not from those
        // *_KPa values.
        var precision = nngLiveData.Decimals + 1;        
        msg.PML_KPa = liquidCircuitInfo.PML_KPa;
        msg.PMLText = XConvert.ToString(liquidCircuitInfo.PML, precision, true);
        msg.PMH_KPa = liquidCircuitInfo.PMH_KPa;
        msg.PMHText = XConvert.ToString(liquidCircuitInfo.PMH, precision, true);
        msg.Pin_KPa = liquidCircuitInfo.Pin_KPa;
        msg.PinText = XConvert.ToString(liquidCircuitInfo.Pin, precision, true);
        msg.Pctl_KPa = liquidCircuitInfo.Pctl_KPa;
        msg.PctlText = XConvert.ToString(liquidCircuitInfo.Pctl, precision, true);
        // Valve outputs get a fixed 4 decimals, independent of the display unit's Decimals.
        msg.VinLText = XConvert.ToString(liquidCircuitInfo.VinL, 4, true);
        msg.VoutLText = XConvert.ToString(liquidCircuitInfo.VoutL, 4, true);
        msg.VinHText = XConvert.ToString(liquidCircuitInfo.VinH, 4, true);
        msg.VoutHText = XConvert.ToString(liquidCircuitInfo.VoutH, 4, true);
        // Only bit 0 of OpenCloseValves is read here. Any odd value sets Viso true, and all other
        // bits are ignored.
        msg.Viso = (liquidCircuitInfo.OpenCloseValves & 0b_0000_0001) == 0b_0000_0001;
        msg.PumpOutText = XConvert.ToString(liquidCircuitInfo.PumpOut, 4, true);
        msg.PumpRpm = liquidCircuitInfo.PumpRpm;
        // Pump current and piston position use 2 decimals, while pump and piston outputs use 4.
        msg.PumpCurrentText = XConvert.ToString(liquidCircuitInfo.PumpCurrent, 2, true);
        msg.PistonOutText = XConvert.ToString(liquidCircuitInfo.PistonOut, 4,true);
        msg.PistonPosText = XConvert.ToString(liquidCircuitInfo.PistonPos,2, true);
        msg.PistonRpm = liquidCircuitInfo.PistonRpm;

        return msg;
    }
    /// <summary>
    /// NNG板卡实时数据转换为框架板卡实时数据
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <param name="precision"></param>
    /// <returns></returns>
    private static BoardLiveData? ConvertLiquidBoardLiveData(NngLiveData nngLiveData)
    {
        // Returns null when the liquid board block is absent; LiveDataConvert calls this only for
        // Liquid boards.
        if (nngLiveData.LiquidBoardLiveData == null)
        {
            return null;
        }
        var model = new BoardLiveData();
        var msg = nngLiveData.LiquidBoardLiveData;

        #region   基础模块信息

        // BaseData is a list of label/value pairs keyed by fixed English field names. Pressures
        // get 6 decimals and a " kPa" suffix, the piston position gets 3 decimals and " mm", and
        // index, status and switch bytes are shown in hex.
        model.BaseData = new();
        model.BaseData.Add(new KeyValue("LiveDataType", msg.LiveDataType.ToString()));
        model.BaseData.Add(new KeyValue("CtrlStatus", msg.CtrlStatus.ToString()));
        model.BaseData.Add(new KeyValue("CtrlExecutingProgress", msg.CtrlExecutingProgress.ToString()));
        // X2 formats as at least two uppercase hex digits, so 10 becomes 0x0A and 255 becomes
        // 0xFF.
        model.BaseData.Add(new KeyValue("CtrlModuleIndex", $"0x{msg.CtrlModuleIndex:X2}"));
        model.BaseData.Add(new KeyValue("ModulesStatus", $"0x{msg.ModulesStatus:X2}"));
        model.BaseData.Add(new KeyValue("CtrlModulePressureRaw", XConvert.ToString(msg.CtrlModulePressureRaw, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("PressureType", msg.PressureType.ToString()));
        model.BaseData.Add(new KeyValue("Pressure", XConvert.ToString(msg.Pressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("Target", XConvert.ToString(msg.Target, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("PumpSourcePressure", XConvert.ToString(msg.PumpSourcePressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("SuperchargeFrontPressure", XConvert.ToString(msg.SuperchargeFrontPressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("PistonPosition", XConvert.ToString(msg.PistonPosition, 3, true) + " mm"));
        model.BaseData.Add(new KeyValue("IPMH_kPa_InnerPType", XConvert.ToString(msg.IPMH_kPa_InnerPType, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("ExtAPressure", XConvert.ToString(msg.ExtAPressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("ExtBPressure", XConvert.ToString(msg.ExtBPressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("Atmosphere", XConvert.ToString(msg.Atmosphere, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("AtmReferenceValue", $"0x{msg.AtmReferenceValue:X2}"));
        model.BaseData.Add(new KeyValue("SwitchByte", $"0x{msg.SwitchByte:X2}"));
        model.BaseData.Add(new KeyValue("ExternalVentValveOpendRatio", XConvert.ToString(msg.ExternalVentValveOpendRatio, 6, true)));
        // BitConverter.ToString writes each byte as two hex digits joined by hyphens; for example,
        // the bytes 1 and 255 give 01-FF. It throws ArgumentNullException for a null array.
        model.BaseData.Add(new KeyValue("ExceptionBytes", BitConverter.ToString(msg.ExceptionBytes)));

        #endregion

        #region   标定模块信息
        // Calibration raw values keep the same 6-decimal kPa formatting as the base pressures.
        model.CalibrationData = new();
        model.CalibrationData.Add(new KeyValue("IPMHRaw_kPa", XConvert.ToString(msg.CalibrationData.IPMHRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("IPMLRaw_kPa", XConvert.ToString(msg.CalibrationData.IPMLRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("PumpSourcePinRaw", XConvert.ToString(msg.CalibrationData.PumpSourcePinRaw, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("SuperchargeFrontPctlRaw", XConvert.ToString(msg.CalibrationData.SuperchargeFrontPctlRaw, 6, true) + " kPa"));

        #endregion

        #region 电压模块数据

        // Voltages use 3 decimals with a " V" suffix.
        model.VoltageData = new();
        model.VoltageData.Add(new KeyValue("PowerVoltage", XConvert.ToString(msg.VoltageLiveData.PowerVoltage, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P24V", XConvert.ToString(msg.VoltageLiveData.P24V, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P12V", XConvert.ToString(msg.VoltageLiveData.P12V, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P7V", XConvert.ToString(msg.VoltageLiveData.P7V, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P5VForCtrlingModule", XConvert.ToString(msg.VoltageLiveData.P5VForCtrlingModule, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P7VForExtModule", XConvert.ToString(msg.VoltageLiveData.P7VForExtModule, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("P5V", XConvert.ToString(msg.VoltageLiveData.P5V, 3, true) + " V"));
        model.VoltageData.Add(new KeyValue("Grating5V", XConvert.ToString(msg.VoltageLiveData.Grating5V, 3, true) + " V"));

        #endregion

        #region 温度模块信息

        // The liquid temperature group holds only the control board temperature, at 3 decimals in
        // °C.
        model.TemperatureData = new();
        model.TemperatureData.Add(new KeyValue("CtrlBoardTemperature", XConvert.ToString(msg.TemperatureData.CtrlBoardTemperature, 3, true) + " °C"));

        #endregion

        #region 电流模块信息

        // Currents use 3 decimals with an " A" suffix.
        model.CurrentData = new();
        model.CurrentData.Add(new KeyValue("PumpCurrent", XConvert.ToString(msg.CurrentData.PumpCurrent, 3, true) + " A"));
        model.CurrentData.Add(new KeyValue("IsolationValveCurrent", XConvert.ToString(msg.CurrentData.IsolationValveCurrent, 3, true) + " A"));
        model.CurrentData.Add(new KeyValue("LinValveCurrent", XConvert.ToString(msg.CurrentData.LinValveCurrent, 3, true) + " A"));
        model.CurrentData.Add(new KeyValue("LoutValveCurrent", XConvert.ToString(msg.CurrentData.LoutValveCurrent, 3, true) + " A"));
        model.CurrentData.Add(new KeyValue("HinValveCurrent", XConvert.ToString(msg.CurrentData.HinValveCurrent, 3, true) + " A"));
        model.CurrentData.Add(new KeyValue("HoutValveCurrent", XConvert.ToString(msg.CurrentData.HoutValveCurrent, 3, true) + " A"));

        #endregion

        #region 控制信息
        model.CtrlInformationData = new();
        // Control pressures use 6 decimals in kPa, and the valve byte is shown in hex.
        model.CtrlInformationData.Add(new KeyValue("ControlPMLPressure", XConvert.ToString(msg.CtrlInformationData.ControlPMLPressure, 6, true) + " kPa"));
        model.CtrlInformationData.Add(new KeyValue("ControlPMHPressure", XConvert.ToString(msg.CtrlInformationData.ControlPMHPressure, 6, true) + " kPa"));
        model.CtrlInformationData.Add(new KeyValue("OpenCloseValves", $"0x{msg.CtrlInformationData.OpenCloseValves:X2}"));
        // Control-valve outputs and pump and piston drive values get 6 decimals and no unit
        // suffix. The ?? fallback stores an empty string in place of a null formatting result.
        model.CtrlInformationData.Add(new KeyValue("ControlValveVinL", (XConvert.ToString(msg.CtrlInformationData.ControlValveVinL, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("ControlValveVoutL", (XConvert.ToString(msg.CtrlInformationData.ControlValveVoutL, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("ControlValveVinH", (XConvert.ToString(msg.CtrlInformationData.ControlValveVinH, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("ControlValveVoutH", (XConvert.ToString(msg.CtrlInformationData.ControlValveVoutH, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("PumpSourceOutput", (XConvert.ToString(msg.CtrlInformationData.PumpSourceOutput, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("PistonOutput", (XConvert.ToString(msg.CtrlInformationData.PistonOutput, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("PumpSpeed", (XConvert.ToString(msg.CtrlInformationData.PumpSpeed, 6, true)) ?? ""));
        model.CtrlInformationData.Add(new KeyValue("PistonSpeed", (XConvert.ToString(msg.CtrlInformationData.PistonSpeed, 6, true)) ?? ""));

        #endregion       
        return model;
    }
    /// <summary>
    /// NNG板卡实时数据转换为框架板卡实时数据
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <param name="precision"></param>
    /// <returns></returns>
    private static BoardLiveData? ConvertGasBoardLiveData(NngLiveData nngLiveData)
    {
        // Fills the same BoardLiveData shape as ConvertLiquidBoardLiveData, but from
        // GasBoardLiveData and with different keys. It returns null when that block is absent.
        if (nngLiveData.GasBoardLiveData == null)
        {
            return null;
        }
        var model = new BoardLiveData();
        var msg = nngLiveData.GasBoardLiveData;

        #region   基础模块信息

        model.BaseData = new();
        model.BaseData.Add(new KeyValue("LiveDataType", msg.LiveDataType.ToString()));
        model.BaseData.Add(new KeyValue("CtrlStatus", msg.CtrlStatus.ToString()));
        model.BaseData.Add(new KeyValue("CtrlExecutingProgress", msg.CtrlExecutingProgress.ToString()));
        model.BaseData.Add(new KeyValue("CtrlModuleIndex", $"0x{msg.CtrlModuleIndex:X2}"));
        model.BaseData.Add(new KeyValue("ModulesStatus", $"0x{msg.ModulesStatus:X2}"));

        // Pressures again use 6 decimals with a kPa suffix. DO1 and DO2 are shown as their plain
        // string form, and the switch status byte is shown in hex.
        model.BaseData.Add(new KeyValue("CtrllingPressureType", msg.CtrllingPressureType.ToString()));
        model.BaseData.Add(new KeyValue("Target", XConvert.ToString(msg.Target, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("Pressure", XConvert.ToString(msg.Pressure, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("HighPMPressure_kPa", XConvert.ToString(msg.HighPMPressure_kPa, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("LowPMPressure_kPa", XConvert.ToString(msg.LowPMPressure_kPa, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("PSupply_kPa", XConvert.ToString(msg.PSupply_kPa, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("VSupply_kPa", XConvert.ToString(msg.VSupply_kPa, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("ExtPMPressure_kPa", XConvert.ToString(msg.ExtPMPressure_kPa, 6, true) + " kPa"));
        model.BaseData.Add(new KeyValue("BPMPressure_kPa_Abs", XConvert.ToString(msg.BPMPressure_kPa_Abs, 6, true) + " kPa"));

        model.BaseData.Add(new KeyValue("VIn", (XConvert.ToString(msg.VIn, 6, true)) ?? ""));
        model.BaseData.Add(new KeyValue("VOut", (XConvert.ToString(msg.VOut, 6, true)) ?? ""));
        model.BaseData.Add(new KeyValue("DO1", $"{msg.DO1}"));
        model.BaseData.Add(new KeyValue("DO2", $"{msg.DO2}"));

        model.BaseData.Add(new KeyValue("SwitchStatusByte", $"0x{msg.SwitchStatusByte:X2}"));
        model.BaseData.Add(new KeyValue("SwitchActionValue", (XConvert.ToString(msg.SwitchActionValue, 6, true)) ?? ""));
        model.BaseData.Add(new KeyValue("ExtVentValveOpenedRatio", XConvert.ToString(msg.ExtVentValveOpenedRatio, 6, true)));
        model.BaseData.Add(new KeyValue("ExceptionBytes", BitConverter.ToString(msg.ExceptionBytes)));

        #endregion

        #region   标定模块信息

        model.CalibrationData = new();
        // Six raw calibration pressures are listed here, compared with four for the liquid board.
        model.CalibrationData.Add(new KeyValue("IPMHRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.IPMHRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("IPMLRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.IPMLRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("BPMRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.BPMRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("PSupplyRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.PSupplyRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("VSupplyRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.VSupplyRaw_kPa, 6, true) + " kPa"));
        model.CalibrationData.Add(new KeyValue("EPMRaw_kPa", XConvert.ToString(msg.CalibrationLiveData.EPMRaw_kPa, 6, true) + " kPa"));

        #endregion

        #region 电压模块数据

        // The voltage and current lists are created but left empty for gas boards. Consumers
        // therefore receive empty lists rather than null.
        model.VoltageData = new();

        #endregion

        #region 温度模块信息

        model.TemperatureData = new();
        // The temperature group here carries PumpRPM and the sensor valve terminal temperature,
        // both formatted with 3 decimals.
        model.TemperatureData.Add(new KeyValue("PumpRPM", (XConvert.ToString(msg.TemperatureLiveData.PumpRPM, 3, true)) ?? ""));
        model.TemperatureData.Add(new KeyValue("SensorValveTerminalTemperature", (XConvert.ToString(msg.TemperatureLiveData.SensorValveTerminalTemperature, 3, true)) ?? ""));

        #endregion

        #region 电流模块信息

        model.CurrentData = new();

        #endregion

        return model;
    }
    private static GasControlInfo? ConvertNngGasControlInfo(NngLiveData liveData)
    {
        // Returns null when the gas control block is absent. LiveDataConvert calls this for every
        // board type, not only gas boards.
        var nngData = liveData.NngGasCtrlInfo;
        if (nngData == null)
            return null;

        var msg = new GasControlInfo();
        var precision = liveData.Decimals + 1;
        msg.IsPumpAssemblySupport = nngData.IsPumpAssemblySupport;
        // PMH and PML text are reused from RealTimeInfo's already formatted strings rather than
        // formatted again here.
        msg.PMHText = liveData.RealTimeInfo.IPMH_PValueText;
        msg.PMLText = liveData.RealTimeInfo.IPML_PValueText;
        // S1 and S2 use Decimals + 1, while the VIn, VOut, external vent and pump outputs use a
        // fixed 3 decimals.
        msg.S1Text = XConvert.ToString(nngData.S1, precision, true);
        msg.S2Text = XConvert.ToString(nngData.S2, precision, true);
        msg.VInText = XConvert.ToString(nngData.VIn, 3, true);
        msg.VOutText = XConvert.ToString(nngData.VOut, 3, true);
        msg.VExtVentText = XConvert.ToString(nngData.VExtVent, 3, true);
        msg.PumpText = XConvert.ToString(nngData.Pump, 3, true);
        // Valve switch states are plain booleans and are copied unchanged.
        msg.VVent = nngData.VVent;
        msg.V1 = nngData.V1;
        msg.V2 = nngData.V2;
        msg.V3 = nngData.V3;
        msg.V4 = nngData.V4;
        msg.V5 = nngData.V5;
        msg.V6 = nngData.V6;
        msg.IV = nngData.IV;

        return msg;
    }
    /// <summary>
    /// 自动测试数据实时转换
    /// </summary>
    /// <param name="nngAutoStepInfo"></param>
    /// <returns></returns>
    private static AutoStepInfo? AutoStepInfoConvet(NngAutoStepRunningInfo nngAutoStepInfo)
    {
        // A null input gives null; otherwise all eight step fields are copied unchanged.
        if (nngAutoStepInfo == null)
        {
            return null;
        }
        var model = new AutoStepInfo();
        model.RunningState = nngAutoStepInfo.RunningState;
        model.PointIndex = nngAutoStepInfo.PointIndex;
        model.PointCount = nngAutoStepInfo.PointCount;
        model.CyclesIndex = nngAutoStepInfo.CyclesIndex;
        model.CyclesCount = nngAutoStepInfo.CyclesCount;
        model.IsUpProcess = nngAutoStepInfo.IsUpProcess;
        model.NextPoint = nngAutoStepInfo.NextPoint;
        model.PreviousPoint = nngAutoStepInfo.PreviousPoint;

        return model;
    }
    /// <summary>
    /// 转换统计数据
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <returns></returns>
    private static List<ExtendInfo> StatisticsInfoConvert(NngLiveData nngLiveData)
    {
        // Always returns exactly five entries in a fixed order: min, max, average, peak-to-peak
        // and change rate. Each is formatted with the display's Decimals, without the +1 used
        // elsewhere.
        var statisticsInfo = nngLiveData.StatisticsInfo;
        List<ExtendInfo> statisticsInfos = new();
        var decimals = nngLiveData.Decimals;

        // IsChecked is true when AuxiliaryInfo contains the enum member's name, the string from
        // ExtendInfoType.MinValue.ToString() for this entry. The string comparison is exact and
        // case-sensitive.
        statisticsInfos.Add(new() { Type = ExtendInfoType.MinValue, Value = statisticsInfo.MinValue, ValueText = XConvert.ToString(statisticsInfo.MinValue, decimals, true), UnitText = nngLiveData.UnitText, IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.MinValue.ToString()) });
        statisticsInfos.Add(new() { Type = ExtendInfoType.MaxValue, Value = statisticsInfo.MaxValue, ValueText = XConvert.ToString(statisticsInfo.MaxValue, decimals, true), UnitText = nngLiveData.UnitText, IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.MaxValue.ToString()) });
        statisticsInfos.Add(new() { Type = ExtendInfoType.Average, Value = statisticsInfo.AverageValue, ValueText = XConvert.ToString(statisticsInfo.AverageValue, decimals, true), UnitText = nngLiveData.UnitText, IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Average.ToString()) });
        statisticsInfos.Add(new() { Type = ExtendInfoType.PeakToPeak, Value = statisticsInfo.PeakToPeak, ValueText = XConvert.ToString(statisticsInfo.PeakToPeak, decimals, true), UnitText = nngLiveData.UnitText, IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.PeakToPeak.ToString()) });
        // The change-rate unit is the pressure unit text followed by RateUnitText with every "1"
        // character removed.
        statisticsInfos.Add(new() { Type = ExtendInfoType.ChangeRate, Value = statisticsInfo.ChangeRate, ValueText = XConvert.ToString(statisticsInfo.ChangeRate, decimals, true), UnitText = nngLiveData.UnitText + nngLiveData.RateUnitText.Replace("1", ""), IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ChangeRate.ToString()) });

        return statisticsInfos;
    }
    /// <summary>
    /// 转换实时数据
    /// </summary>
    /// <param name="nngLiveData"></param>
    /// <returns></returns>
    private static List<ExtendInfo> RealTimeInfoConvert(NngLiveData nngLiveData)
    {
        var realTimeInfo = nngLiveData.RealTimeInfo;
        var realTimeInfos = new List<ExtendInfo>();
        var decimals = nngLiveData.Decimals;
        // Branches on board type. Liquid boards list accumulator, IPMH, Pin, Pctl, piston position
        // and switch; every other type lists S1, S2, IPMH, IPML and switch. Both branches then
        // append Baro and Ext only when their PMStatus bits are set, so the list holds five to
        // eight entries.
        if (nngLiveData.BoardType == ControllerBoardType.Liquid)
        {
            // The accumulator is always shown in MPa with 3 decimals, whatever the display unit
            // is.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.Accumulator,
                Value = realTimeInfo.Accumulator_MPa,
                ValueText = XConvert.ToString(realTimeInfo.Accumulator_MPa, 3, true),
                UnitText = PressureUnit.MPa.Name,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Accumulator.ToString())
            });
            // The text is the filtered IPMH string from RealTimeInfo, while Value stays the
            // unfiltered IPMH_PValue. IsAlarm mirrors the sensor's over-range flag.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.IPMH,
                Value = realTimeInfo.IPMH_PValue,
                ValueText = realTimeInfo.IPMH_FilterPValueText,
                UnitText = realTimeInfo.IPMH_UnitText,
                IsAlarm = realTimeInfo.IPMH_IsOverRange,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPMH.ToString())
            });
            // Pin and Pctl are formatted with the display Decimals and labelled with the display
            // unit text.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.Pin,
                Value = realTimeInfo.Pin,
                ValueText = XConvert.ToString(realTimeInfo.Pin, decimals, true),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Pin.ToString())
            });
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.Pctl,
                Value = realTimeInfo.Pctl,
                ValueText = XConvert.ToString(realTimeInfo.Pctl, decimals, true),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Pctl.ToString())
            });
            // Value keeps the raw position, but the text shows it as a percentage of 60. For
            // example, a position of 30 shows as 50 %, and 60 shows as 100 %.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.PistonPosition,
                Value = realTimeInfo.PistonPosition,
                ValueText = XConvert.ToString(realTimeInfo.PistonPosition * 100f / 60f, 3, true),
                UnitText = "%",
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.PistonPosition.ToString())
            });
            // The open and close texts each use their own decimals from RealTimeInfo. IsOn tests
            // bit 0 of ExtendInterfaceStatus, the same bit ExtendInterfaceStatusConvert maps to
            // Switch.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.Switch,
                Value = realTimeInfo.SwitchOpenValue,
                SwitchOpenValueText = XConvert.ToString(realTimeInfo.SwitchOpenValue, realTimeInfo.SwitchOpenValueDecimals, true),
                SwitchOpenValueDecimals = realTimeInfo.SwitchOpenValueDecimals,
                SwitchCloseValueText=XConvert.ToString(realTimeInfo.SwitchCloseValue, realTimeInfo.SwitchCloseValueDecimals, true),
                SwitchCloseValueDecimals = realTimeInfo.SwitchCloseValueDecimals,
                SwitchingValueType = realTimeInfo.SwitchingValueType,
                SwitchActionValue = realTimeInfo.SwitchActionValue,
                SwitchStatus = realTimeInfo.SwitchStatus,
                UnitText = nngLiveData.UnitText,
                VisibleIcon = true,
                IsOn = (nngLiveData.ExtendInterfaceStatus & 0x_01) == 0x_01,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Switch.ToString())
            });
            // Bit 2 of PMStatus, the ATM bit in LiveDataConvert, gates the Baro entry; when that
            // bit is clear the list is one entry shorter.
            if ((nngLiveData.PMStatus & 0b_0000_0100) == 0b_0000_0100)
            {
                realTimeInfos.Add(new()
                {
                    Type = ExtendInfoType.Baro,
                    Value = realTimeInfo.Baro_PValue,
                    ValueText = realTimeInfo.Baro_FilterPValueText,
                    UnitText = realTimeInfo.Baro_UnitText,
                    IsAlarm = realTimeInfo.Baro_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Baro.ToString())
                });
            }
            // Bit 3, the external-module bit, gates the Ext entry. For example, PMStatus
            // 0b0000_1100 adds both Baro and Ext.
            if ((nngLiveData.PMStatus & 0b_0000_1000) == 0b_0000_1000)
            {
                realTimeInfos.Add(new()
                {
                    Type = ExtendInfoType.Ext,
                    Value = realTimeInfo.ExtPM_PValue,
                    ValueText = realTimeInfo.ExtPM_FilterPValueText,
                    UnitText = realTimeInfo.ExtPM_UnitText,
                    IsAlarm = realTimeInfo.ExtPM_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Ext.ToString())
                });
            }
        }
        else
        {
            // S1 and S2 use preformatted text from RealTimeInfo together with the display unit
            // text.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.S1,
                Value = realTimeInfo.S1,
                ValueText = realTimeInfo.S1ValueText,
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.S1.ToString())
            });
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.S2,
                Value = realTimeInfo.S2,
                ValueText = realTimeInfo.S2ValueText,
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.S2.ToString())
            });
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.IPMH,
                Value = realTimeInfo.IPMH_PValue,
                ValueText = realTimeInfo.IPMH_FilterPValueText,
                UnitText = realTimeInfo.IPMH_UnitText,
                IsAlarm = realTimeInfo.IPMH_IsOverRange,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPMH.ToString())
            });
            // IPML appears only in this branch; the liquid branch does not list it.
            realTimeInfos.Add(new()
            {
                Type = ExtendInfoType.IPML,
                Value = realTimeInfo.IPML_PValue,
                ValueText = realTimeInfo.IPML_FilterPValueText,
                UnitText = realTimeInfo.IPML_UnitText,
                IsAlarm = realTimeInfo.IPML_IsOverRange,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPML.ToString())
            });
            // Builds the switch entry with open and close texts at their own decimals, and IsOn
            // taken from bit 0 of ExtendInterfaceStatus.
            realTimeInfos.Add(new() {
                Type = ExtendInfoType.Switch,
                Value = realTimeInfo.SwitchOpenValue,
                SwitchOpenValueText = XConvert.ToString(realTimeInfo.SwitchOpenValue, realTimeInfo.SwitchOpenValueDecimals, true),
                SwitchOpenValueDecimals = realTimeInfo.SwitchOpenValueDecimals,
                SwitchCloseValueText = XConvert.ToString(realTimeInfo.SwitchCloseValue, realTimeInfo.SwitchCloseValueDecimals, true),
                SwitchCloseValueDecimals = realTimeInfo.SwitchCloseValueDecimals,
                SwitchingValueType = realTimeInfo.SwitchingValueType,
                SwitchActionValue = realTimeInfo.SwitchActionValue,
                UnitText = nngLiveData.UnitText,
                VisibleIcon = true,
                IsOn = (nngLiveData.ExtendInterfaceStatus & 0x_01) == 0x_01,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Switch.ToString())
            });
            // Baro is again gated by PMStatus bit 2.
            if ((nngLiveData.PMStatus & 0b_0000_0100) == 0b_0000_0100)
            {
                realTimeInfos.Add(new()
                {
                    Type = ExtendInfoType.Baro,
                    Value = realTimeInfo.Baro_PValue,
                    ValueText = realTimeInfo.Baro_FilterPValueText,
                    UnitText = realTimeInfo.Baro_UnitText,
                    IsAlarm = realTimeInfo.Baro_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Baro.ToString())
                });
            }
            // Ext is again gated by PMStatus bit 3.
            if ((nngLiveData.PMStatus & 0b_0000_1000) == 0b_0000_1000)
            {
                realTimeInfos.Add(new()
                {
                    Type = ExtendInfoType.Ext,
                    Value = realTimeInfo.ExtPM_PValue,
                    ValueText = realTimeInfo.ExtPM_FilterPValueText,
                    UnitText = realTimeInfo.ExtPM_UnitText,
                    IsAlarm = realTimeInfo.ExtPM_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Ext.ToString())
                });
            }
        }

        return realTimeInfos;
    }
    /// <summary>
    /// 拓展接口数据转换
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    private static ExtendInterfaceStatus ExtendInterfaceStatusConvert(byte status, List<ExtendInterfaceOutputMode> doModes)
    {
        // Decodes one status byte starting from the high bit: bit 7 Vent, 6 DRV1, 5 DRV2, 4 DO1, 3
        // DO2, 2 DO3, 1 DC24V, 0 Switch. For example, 0b1001_0001 sets Vent, DO1 and Switch and
        // leaves the rest at their defaults.
        var model = new ExtendInterfaceStatus();

        if ((status & 0b_1000_0000) == 0b_1000_0000)
            model.Vent = true;
        if ((status & 0b_0100_0000) == 0b_0100_0000)
            model.DRV1 = true;
        if ((status & 0b_0010_0000) == 0b_0010_0000)
            model.DRV2 = true;
        if ((status & 0b_0001_0000) == 0b_0001_0000)
            model.DO1 = true;
        if ((status & 0b_0000_1000) == 0b_0000_1000)
            model.DO2 = true;
        if ((status & 0b_0000_0100) == 0b_0000_0100)
            model.DO3 = true;
        if ((status & 0b_0000_0010) == 0b_0000_0010)
            model.DC24V = true;
        if ((status & 0b_0000_0001) == 0b_0000_0001)
            model.Switch = true;

        // Output modes are applied only when exactly six are supplied, in the order Vent, DRV1,
        // DRV2, DO1, DO2, DO3. A null list or any other count leaves all six modes at the model's
        // defaults.
        if (doModes != null && doModes.Count == 6)
        {
            model.VentMode = doModes[0];
            model.DRV1Mode = doModes[1];
            model.DRV2Mode = doModes[2];
            model.DO1Mode = doModes[3];
            model.DO2Mode = doModes[4];
            model.DO3Mode = doModes[5];
        }
        return model;
    }
    #endregion
    #endregion 实时数据
    #region    控制模块
    #region 放空
    /// <summary>
    /// 放空
    /// </summary>
    /// <returns></returns>
    public static bool SetVent()
    {
        // Vent sends no payload; Measure, Exhaust and Zero below follow the same pattern.
        var msg = ReqClient.SendAndReceive(MethodName.SetVent);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 调压
    /// <summary>
    /// 调压
    /// </summary>
    /// <returns></returns>
    public static bool SetMeasure()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetMeasure);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 自控
    /// <summary>
    /// 自控
    /// </summary>
    /// <returns></returns>
    public static NngResultModel? SetControl()
    {
        // Unlike most commands, this returns the reply's NngResultModel rather than a bool, so
        // callers can inspect the result.
        var msg = ReqClient.SendAndReceive(MethodName.SetControl);
        return msg.GetNngModel<NngResultModel>();
    }
    /// <summary>
    /// 排空
    /// </summary>
    /// <returns></returns>
    public static bool SetExhaust()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetExhaust);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 设定值
    /// <summary>
    /// 获取目标设置方式
    /// </summary>
    public static NngTargetInfo? GetTargetInfo()
    {
        // Returns the target info model read from the reply, with no local processing.
        var msg = ReqClient.SendAndReceive(MethodName.GetTargetInfo);
        var nngTargetInfomodel = msg.GetNngModel<NngTargetInfo>();
         return nngTargetInfomodel;
    }
    /// <summary>
    /// 设置目标值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static NngResultModel? SetTarget(double value, int unitId)
    {
        // Fills in the current live pressure type, so NngControllerData.NngLiveData must already
        // be set; the null-forgiving operator performs no check.
        return SetTarget(value, unitId , NngControllerData.NngLiveData!.PType );
    }
    /// <summary>
    /// 设置目标值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="unitId"></param>
    /// <param name="pType"></param>
    /// <returns></returns>
    public static NngResultModel? SetTarget(double value, int unitId,PressureType pType)
    {
        // The value, unit id and pressure type travel together, and the reply's result model is
        // returned to the caller.
        var model = new NngSetTarget();
        model.TargetValue = value;
        model.UnitId = unitId;
        model.PType = pType ;
        var msg = ReqClient.SendAndReceive(MethodName.SetTarget, model);
        return msg.GetNngModel<NngResultModel>();
        
    }
    /// <summary>
    /// 设置目标值限位
    /// </summary>
    /// <param name="targetLimit"></param>
    /// <returns></returns>
    public static bool SetTargetLimit(NngTargetLimit targetLimit)
    {
        // Unpacks the model and calls the field-wise overload, which builds a fresh NngTargetLimit
        // with LowerLimit and UpperLimit in Lrv and Urv. The caller's object itself is not sent.
        return SetTargetLimit(targetLimit.Enabled,targetLimit.LowerLimit, targetLimit.UpperLimit,targetLimit.UnitId,targetLimit.PType);
    }
    /// <summary>
    /// 设置目标值限位
    /// </summary>
    /// <param name="enabled"></param>
    /// <param name="lrv"></param>
    /// <param name="urv"></param>
    /// <param name="unitId"></param>
    /// <param name="pType"></param>
    /// <returns></returns>
    public static bool SetTargetLimit(bool enabled,double lrv,double urv,int unitId,PressureType pType)
    {
        var model = new NngTargetLimit();
        model.Enabled = enabled;
        model.Lrv = lrv;
        model.Urv = urv;
        model.UnitId = unitId;
        model.PType = pType;
        // The bounds are sent as given; nothing here checks that lrv is below urv.
        var msg = ReqClient.SendAndReceive(MethodName.SetTargetLimit, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 获取目标值限位
    /// </summary>
    /// <returns></returns>
    public static NngTargetLimit? GetTargetLimit()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetTargetLimit);
        var model = msg.GetNngModel<NngTargetLimit>();
        return model;
    }
    #endregion
    #region 零点
    /// <summary>
    /// 调零
    /// </summary>
    /// <returns></returns>
    public static bool SetZero()
    {
        // A payload-free zero command.
        var msg = ReqClient.SendAndReceive(MethodName.SetZero);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 是否满足手动调零的条件
    /// </summary>
    /// <returns></returns>
    public static bool GetIsManaualZeroConditionMatched()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetIsManaualZeroConditionMatched);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置自动零点
    /// </summary>
    /// <param name="enabled"></param>
    /// <returns></returns>
    public static bool SetAutoZero(bool enabled)
    {
        // The enable flag is wrapped in NngBooleanModel, the same wrapper used for
        // isPositiveSupplyPM and for the single-valve gas outputs.
        var model = new NngBooleanModel(enabled);
        var msg = ReqClient.SendAndReceive(MethodName.SetAutoZero, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体源压力源零位
    /// </summary>
    /// <param name="isPositiveSupplyPM"></param>
    /// <returns></returns>
    public static bool SetGasSourcePMZero(bool isPositiveSupplyPM)
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetGasSourcePMZero, new NngBooleanModel(isPositiveSupplyPM));

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体泵组排空过程
    /// </summary>
    /// <returns></returns>
    public static bool SetGasPumpExhaustProcess()
    {
        // Gas pump exhaust and external PM zero are payload-free requests.
        var msg = ReqClient.SendAndReceive(MethodName.SetGasPumpExhaustProcess);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体拓展压力零点
    /// </summary>
    /// <returns></returns>
    public static bool SetGasExtPMZero()
    {
        var msg = ReqClient.SendAndReceive((MethodName.SetGasExtPMZero));

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 量程
    /// <summary>
    /// 获取量程信息
    /// </summary>
    /// <returns></returns>
    public static NngControlRangeInfo? GetRangeInfo()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetRangeInfo);
        var model = msg.GetNngModel<NngControlRangeInfo>();
        return model;
    }
    /// <summary>
    /// 设置量程选择模式
    /// </summary>
    /// <param name="selectedIndex"></param>
    /// <returns></returns>
    public static bool SetRangeSelectedIndex(int selectedIndex)
    {
        // Sends the index as an integer model. There is no range check here, so an out-of-range
        // index is sent unchanged.
        var model = new NngIntgerModel(selectedIndex);
        var msg = ReqClient.SendAndReceive(MethodName.SetRangeSelectedIndex, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #endregion
    #region 工具        
    /// <summary>
    /// 启动/停止 控制器实时数据
    /// </summary>
    /// <param name="ms"></param>
    /// <returns></returns>
    static bool SetLiveDataRunningMode(int mode)
    {
        // Shared by the Entry and Exit pairs for process diagnostic, liquid circuit info, piston
        // maintenance and self-calibration. Each Entry sends 1 and each Exit sends 0, so the
        // payload is identical whichever screen makes the call.
        var model = new NngIntgerModel(mode);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiveDataRunningMode, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 开启板卡实时数据
    /// </summary>
    /// <returns></returns>
    public static bool StartBoardLiveData()
    {
        // Payload-free request; StopBoardLiveData below is its counterpart.
        var msg = ReqClient.SendAndReceive(MethodName.StartBoardLiveData);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 停止板卡实时数据
    /// </summary>
    /// <returns></returns>
    public static bool StopBoardLiveData()
    {
        var msg = ReqClient.SendAndReceive(MethodName.StopBoardLiveData);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 状态
    /// <summary>
    /// 获取控制器参数
    /// </summary>
    /// <returns>控制器参数</returns>
    public static NngControlParameters? GetControlParameters()
    {
        // Returns the parameters model read from the reply.
        var msg = ReqClient.SendAndReceive(MethodName.GetControlParameters);
        return msg.GetNngModel<NngControlParameters>();
    }
    /// <summary>
    /// 设置系统控制压力范围
    /// </summary>
    /// <param name="lower"></param>
    /// <param name="upper"></param>
    /// <param name="unitId"></param>
    /// <returns></returns>
    public static bool SetSystemControlPressureRange(double lower, double upper, int unitId)
    {
        // The lower and upper bounds are sent as given with one shared unit id; their order is not
        // checked here.
        var model = new NngSystemControlPressureRange();
        model.ControlPressureLower = lower;
        model.ControlPressureUpper = upper;
        model.ControlPressureUnitId = unitId;
        var msg = ReqClient.SendAndReceive(MethodName.SetSystemControlPressureRange, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 設置控制器設備序號
    /// </summary>
    /// <param name="sn"></param>
    /// <returns></returns>
    public static bool SetControlSerialNumber(string sn)
    {
        var model = new NngStringModel(sn);
        // The setter and getter use the SetControlBoardSerialNumber and
        // GetControlBoardSerialNumber method names, with the serial number held in a plain string
        // model.
        var msg = ReqClient.SendAndReceive(MethodName.SetControlBoardSerialNumber, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 獲取控制器設備序號
    /// </summary>
    /// <returns></returns>
    public static string? GetControlSerialNumber()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetControlBoardSerialNumber);
        // StringValue is read directly from the reply model, so the nullable return comes from
        // StringValue itself.
        var sn = msg.GetNngModel<NngStringModel>().StringValue;

        return sn;
    }
    #endregion
    #region 高级工具
    #region 工序诊断
    /// <summary>
    /// 进入工序诊断
    /// </summary>
    /// <returns></returns>
    public static bool EntryProcessDiagnostic()
    {
        // Process diagnostic uses the shared live-data running mode 1, and ExitProcessDiagnostic
        // sends 0.
        return SetLiveDataRunningMode(1);
    }
    /// <summary>
    /// 退出工序诊断
    /// </summary>
    /// <returns></returns>
    public static bool ExitProcessDiagnostic()
    {
        return SetLiveDataRunningMode(0);
    }
    /// <summary>
    /// 选择工序诊断的类型
    /// </summary>
    /// <param name="ProcessDiagnosticType"></param>
    /// <returns></returns>
    public static bool SetProcessDiagnosticItem(byte ProcessDiagnosticType)
    {
        // The diagnostic type is a raw byte that is passed through without validation.
        var model = new NngByteModel(ProcessDiagnosticType);
        var msg = ReqClient.SendAndReceive(MethodName.SetProcessDiagnosticItem, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 获取当前工序诊断收集的数据
    /// </summary>
    /// <param name="ProcessDiagnosticType"></param>
    /// <returns></returns>
    public static NngProcessDiagnosticMessages? GetNngProcessDiagnosticMessages(byte ProcessDiagnosticType)
    {
        var model = new NngByteModel(ProcessDiagnosticType);
        // The type byte is sent as the request payload, and the reply is read as
        // NngProcessDiagnosticMessages.
        var msg = ReqClient.SendAndReceive(MethodName.GetProcessDiagnosticMessages, model);

        return msg.GetNngModel<NngProcessDiagnosticMessages>();
    }
    #region 开关试验
    /// <summary>
    ///  设置开关试验
    /// </summary>
    /// <param name="state"></param>
    /// <param name="mode"></param>
    /// <param name="pressLower"></param>
    /// <param name="pressUpper"></param>
    /// <returns></returns>
    public static bool SetSwitchTest(byte state, byte mode, float pressLower, float pressUpper)
    {
        // State and mode are raw bytes, and the pressure bounds are floats with no unit id
        // attached. The request goes out under MethodName.SwitchTest.
        var model = new NngSwitchTestPara();
        model.State = state;
        model.Mode = mode;
        model.PressureLower = pressLower;
        model.PressureUpper = pressUpper;
        var msg = ReqClient.SendAndReceive(MethodName.SwitchTest, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #endregion
    #region 阀门状态控制
    /// <summary>
    /// 设置控制器回路的阀门状态
    /// </summary>
    /// <param name="switchValve"></param>
    /// <param name="vinL"></param>
    /// <param name="vinH"></param>
    /// <param name="voutL"></param>
    /// <param name="voutH"></param>
    /// <param name="pumpOut"></param>
    /// <param name="pistonOut"></param>
    /// <returns></returns>
    public static bool SetControllerValveStatus(byte switchValve, float vinL, float vinH, float voutL, float voutH, float pumpOut, float pistonOut)
    {
        // Each argument goes to the field of the matching name: switchValve is a byte and the six
        // outputs are floats.
        var model = new NngControllerValveStatus();
        model.SwitchingValve = switchValve;
        model.ControllerValveVinL = vinL;
        model.ControllerValveVinH = vinH;
        model.ControllerValveVoutL = voutL;
        model.ControllerValveVoutH = voutH;
        model.ControllerPistonOutput = pistonOut;
        model.ControllerPumpSourceOutput = pumpOut;
        var msg = ReqClient.SendAndReceive(MethodName.SetControllerValveStatus, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 获取控制器阀门状态
    /// </summary>
    /// <returns></returns>
    public static NngControllerValveStatus GetControllerValveStatus()
    {
        var msg = ReqClient.SendAndReceive(MethodName.GetControllerValveStatus);
        // Reads the reply as NngControllerValveStatus, the same model type that
        // SetControllerValveStatus sends.
        var model = msg.GetNngModel<NngControllerValveStatus>();

        return model;
    }
    #endregion
    #region 气体模块控制
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="Vin"></param>
    /// <param name="Vout"></param>
    /// <param name="Pump"></param>
    /// <param name="Vent"></param>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <param name="V3"></param>
    /// <param name="V4"></param>
    /// <param name="V5"></param>
    /// <param name="V6"></param>
    /// <param name="IV"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_All(float vIn, float vOut, float pump, bool vent, bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool iv)
    {
        // Sets all eleven outputs in one request: three analog floats and eight on/off flags. The
        // per-output methods below each send only one value.
        var model = new NngGasControlOutput() { VIn = vIn, VOut = vOut, Pump = pump, VVent = vent, V1 = v1, V2 = v2, V3 = v3, V4 = v4, V5 = v5, V6 = v6, IV = iv };
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_All, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_VIn(float value)
    {
        // Float outputs are wrapped in NngFloatModel; VOut and Pump below use the same shape under
        // their own method names.
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_VIn, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_VOut(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_VOut, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_Pump(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_Pump, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_Vent(bool value)
    {
        // On/off outputs are wrapped in NngBooleanModel; V1 to V6 and IV follow the same pattern.
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_Vent, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V1(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V1, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V2(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V2, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V3(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V3, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V4(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V4, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V5(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V5, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    public static bool SetSafetyGasControlOutPut_V5(bool value)
    {
        // Sends the same payload as SetGasControlOutput_V5 but under the separate
        // SetSafetyGasControlOutPut_V5 method name.
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetSafetyGasControlOutPut_V5, model);
        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_V6(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V6, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置气体控制模块的输出为指定值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetGasControlOutput_IV(bool value)
    {
        var model = new NngBooleanModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_IV, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 回路信息
    /// <summary>
    /// 进入回路信息
    /// </summary>
    /// <returns></returns>    
    public static bool EntryLiquidCircuitInfo()
    {
        // Liquid circuit info also uses running mode 1, identical to the other Entry methods.
        return SetLiveDataRunningMode(1);
    }
    /// <summary>
    /// 退出回路信息
    /// </summary>
    /// <returns></returns>
    public static bool ExitLiquidCircuitInfo()
    {
        return SetLiveDataRunningMode(0);
    }
    /// <summary>
    /// 设置回路阀Viso开关
    /// </summary>
    /// <param name="isOpen"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitViso(bool isOpen)
    {
        // Sends the open or closed state. The live view reports Viso from bit 0 of OpenCloseValves
        // in ConvertLiquidCircuitInfo.
        var model = new NngBooleanModel(isOpen);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitViso, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路阀VinL占空比
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitVInL(float value)
    {
        // The duty value is sent as a float with no range check here. VOutL, VInH and VOutH below
        // send the same shape.
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVInL, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路阀VoutL占空比
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitVOutL(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVOutL, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路阀VinH占空比
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitVInH(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVInH, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路阀VoutH占空比
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitVOutH(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVOutH, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路-泵组速度
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitPumpOut(float value)
    {
        // Pump and piston speeds follow the same single-float pattern.
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitPumpOut, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 设置回路-螺杆速度
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool SetLiquidCircuitPistonOut(float value)
    {
        var model = new NngFloatModel(value);
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitPistonOut, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 同时打开VinL和VoutL,为确认在Low稳压值时VinL上游供压情况（泵组压力还是抽真空压力）
    /// </summary>
    /// <returns></returns>
    public static bool OpenVinLAndVoutL()
    {
        // Sends two values of 1 in one list request. Both values are equal, so the order of the
        // list does not change what either valve receives.
        var model = new NngListFloatModel(new List<float> { 1, 1 });
        var msg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVinLAndVoutL, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 步进测试
    /// <summary>
    /// 获取可手动步进的值的范围
    /// </summary>
    /// <returns></returns>
    public static NngRange? GetManualStepRange()
    {
        // Returns the range model read from the reply.
        var msg = ReqClient.SendAndReceive(MethodName.GetManualStepRange);

        return msg.GetNngModel<NngRange>();
    }
    /// <summary>
    /// 手动步进值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="unitId"></param>
    /// <returns></returns>
    public static bool SetValueModeStepValue(double stepValue,int pressureUnitId)
    {
        // The step value and its pressure unit id are sent together.
        var model = new NngValueModeStepValue()
        {
            StepValue=stepValue,
            PressureUnitId=pressureUnitId
        };
        var msg = ReqClient.SendAndReceive(MethodName.SetValueModeStepValue, model);
        // Reads BooleanValue directly from the reply's NngBooleanModel instead of using
        // AnalyzeBooleanMsg.
        return msg.GetNngModel<NngBooleanModel>().BooleanValue;
    }
    /// <summary>
    /// 移动到下一个目标值
    /// </summary>
    /// <returns></returns>
    public static NngResultModel? SetMoveToTheNext()
    {
        // The next and previous moves return the reply's result model rather than a bool.
        var msg = ReqClient.SendAndReceive(MethodName.SetMoveToTheNext);
        return msg.GetNngModel<NngResultModel>();
    }
    /// <summary>
    /// 移动到上一个目标值
    /// </summary>
    /// <returns></returns>
    public static NngResultModel? SetMoveToThePrevious()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetMoveToThePrevious);
        return msg.GetNngModel<NngResultModel>();
    }
    /// <summary>
    /// 设置步进方式
    /// </summary>
    /// <param name="stepMode"></param>
    /// <returns></returns>
    public static bool SetStepMode(int stepMode)
    {
        // Builds NngIntgerModel with an initializer instead of the constructor used elsewhere; the
        // step mode is a plain int.
        var model = new NngIntgerModel()
        {
            IntgerValue = stepMode
        };
        var msg=ReqClient.SendAndReceive(MethodName.SetManualStepMode, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 活塞维护
    /// <summary>
    /// 进入活塞维护界面
    /// </summary>
    /// <returns></returns>
    public static bool EntryPistonMaintenance()
    {
        // Piston maintenance shares the 1/0 running mode with the other Entry and Exit pairs.
        return SetLiveDataRunningMode(1);
    }
    /// <summary>
    /// 退出活塞维护界面
    /// </summary>
    /// <returns></returns>
    public static bool ExitPistonMaintenance()
    {
        return SetLiveDataRunningMode(0);
    }
    /// <summary>
    /// 连续下降
    /// </summary>
    /// <returns></returns>
    public static bool SetBoosterReturn()
    {
        // Booster return and the four push, start and stop actions below are payload-free
        // commands, each under its own method name.
        var msg = ReqClient.SendAndReceive(MethodName.SetBoosterReturn);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 表头正推按钮按下
    /// </summary>
    /// <returns></returns>
    public static bool SetForwardPush()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetForwardPush);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 表头逆推按钮按下
    /// </summary>
    /// <returns></returns>
    public static bool SetReversePush()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetReversePush);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 快速启表头启动
    /// </summary>
    /// <returns></returns>
    public static bool SetForwardStart()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetForwardStart);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    /// <summary>
    /// 表头停止
    /// </summary>
    /// <returns></returns>
    public static bool SetForwardStop()
    {
        var msg = ReqClient.SendAndReceive(MethodName.SetForwardStop);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    #endregion
    #region 自校准
    /// <summary>
    /// 进入自校准
    /// </summary>
    /// <returns></returns>
    public static bool EntrySelfCalibration()
    {
        // Self-calibration also uses the shared running mode.
        return SetLiveDataRunningMode(1);
    }
    /// <summary>
    /// 退出自校准
    /// </summary>
    /// <returns></returns>
    public static bool ExitSelfCalibration()
    {
        return SetLiveDataRunningMode(0);
    }
    /// <summary>
    /// 开始阀自校准
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static bool StartValvesSelfCalibration(NngCalibrationRole role)
    {
        // Type byte 0 selects the valves and 1 the liquid source module, throughout the start,
        // stop, restore and date helpers below.
        return SetSelfCalibration(0, true, role);
    }
    /// <summary>
    /// 停止阀自校准
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static bool StopValvesSelfCalibration(NngCalibrationRole role)
    {
        // If the controller already reports valve calibration at 100 % or more, stopping is done
        // with SetMeasure instead of a stop request. Otherwise a stop for type 0 is sent.
        // NngLiveData must be set.
        if (NngControllerData.NngLiveData!.ControlStatus == ControllerRunningStatus.CtrlValveCalibration &&
            NngControllerData.NngLiveData.ControlExecutinngProgress >= 100)
        {
            return SetMeasure();
        }
        return SetSelfCalibration(0, false, role);
    }
    /// <summary>
    /// 开始液源模块自校准
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static bool StartLiquidSourceModuleCalibration(NngCalibrationRole role)
    {
        return SetSelfCalibration(1, true, role);
    }
    /// <summary>
    /// 停止液源模块自校准
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static bool StopLiquidSourceModuleCalibration(NngCalibrationRole role)
    {
        // Applies the same rule to the liquid source module: SupplyPressureModuleCalibration with
        // progress >= 100 leads to SetMeasure, otherwise a stop for type 1 is sent.
        if (NngControllerData.NngLiveData!.ControlStatus == ControllerRunningStatus.SupplyPressureModuleCalibration && NngControllerData.NngLiveData.ControlExecutinngProgress >= 100)
        {
            return SetMeasure();
        }
        return SetSelfCalibration(1, false, role);
    }
    /// <summary>
    /// 恢复阀自校准字典原厂状态
    /// </summary>
    /// <returns></returns>
    public static bool RestoreValvesSelfCalibration()
    {
        // Restores use the same type bytes, 0 for the valves and 1 for the liquid source module.
        return RestoreSelfCalibration(0);
    }
    /// <summary>
    /// 恢复液源模块自校准字典原厂状态
    /// </summary>
    /// <returns></returns>
    public static bool RestoreLiquidSourceModuleCalibration()
    {
        return RestoreSelfCalibration(1);
    }
    /// <summary>
    /// 设置阀校准日期
    /// </summary>
    /// <param name="role"></param>
    /// <param name="date"></param>
    /// <returns></returns>
    public static bool SetValvesSelfCalibrationDate(NngCalibrationRole role, DateTime date)
    {
        // Date setters and getters pass the role along with the type byte.
        return SetSelfCalibrationDate(0, role, date);
    }
    /// <summary>
    /// 设置液体模块自校准日期
    /// </summary>
    /// <param name="role"></param>
    /// <param name="date"></param>
    /// <returns></returns>
    public static bool SetLiquidSourceModuleCalibrationDate(NngCalibrationRole role, DateTime date)
    {
        return SetSelfCalibrationDate(1, role, date);
    }
    /// <summary>
    /// 获取阀自校准日期
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static DateTime? GetValvesSelfCalibrationDate(NngCalibrationRole role)
    {
        return GetSelfCalibrationDate(0, role);
    }
    /// <summary>
    /// 获取液源模块自校准日期
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public static DateTime? GetLiquidSourceModuleCalibrationDate(NngCalibrationRole role)
    {
        return GetSelfCalibrationDate(1, role);
    }
    /// <summary>
    /// Start and stop share one request: isStart carries the direction, and the role travels in the
    /// same model.
    /// </summary>
    static bool SetSelfCalibration(byte selfCalibrationType, bool isStart, NngCalibrationRole role)
    {
        var model = new NngSelfCalibration(selfCalibrationType, isStart, role);
        var msg = ReqClient.SendAndReceive(MethodName.SetSelfCalibration, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    static bool RestoreSelfCalibration(byte selfCalibrationType)
    {
        // The byte type is widened to int for NngIntgerModel, and no role is sent for a restore.
        var model = new NngIntgerModel(selfCalibrationType);
        var msg = ReqClient.SendAndReceive(MethodName.RestoreSelfCalibration, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    static bool SetSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role, DateTime date)
    {
        // The three-argument constructor carries the date to set.
        var model = new NngSelfCalibrationDate(selfCalibrationType, role, date);
        var msg = ReqClient.SendAndReceive(MethodName.SetSelfCalibrationDate, model);

        return ReqClient.AnalyzeBooleanMsg(msg);
    }
    static DateTime? GetSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role)
    {
        // The request uses the two-argument constructor without a date, and the reply is read back
        // as the same model type.
        var model = new NngSelfCalibrationDate(selfCalibrationType, role);
        var msg = ReqClient.SendAndReceive(MethodName.GetSelfCalibrationDate, model);
        var date = msg.GetNngModel<NngSelfCalibrationDate>();

        // Returns null when the reply model is null; otherwise its Date is passed through.
        return date?.Date;
    }
    #endregion
    #endregion
}
