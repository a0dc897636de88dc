/*
 * Publishes a live snapshot of the pressure controller to subscribers roughly every 100 ms, over
 * one Pub socket bound to in-process, IPC and TCP addresses. A single lazily created instance owns
 * that static Pub. Listen binds it, and Initialize starts a background loop. Each tick, the loop
 * may fall back from absolute to gauge pressure, builds an NngLiveData through GetLiveData and its
 * helpers, adds liquid- or gas-board details, and sends the result under the LiveData topic. The
 * diagnosis helpers also change ServiceManager's shared exception dictionary and acknowledgement
 * set, and two static fields cache the digits and unit last used for the manual step.
 */
using IXVOTRA.BLL.App.Steps;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xmas12.Business.Pressure;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Log;
using Xmas12.Message.NNG;
using Xmas12.Message.NNG.Protocols;
using Xmas12.Message.NNG.Serialization;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.BLL.Controller.Gas;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// 用于服务器端向客户端推送数据。当前用途向GUI端推送控制器现场数据。
    /// </summary>
    internal class ControllerPubService : ServiceBase
    {
        #region ====== 字段 ======
        /// <summary>
        /// lazy实例，为单例模式持有。用于获取ControllerPubService实例。
        /// </summary>
        private static readonly Lazy<ControllerPubService> _Entity = new Lazy<ControllerPubService>(() =>
        {
            // Lazy<T> built from a factory uses its default thread-safe mode, so this constructor
            // runs at most once even if several threads read Entity at the same moment.
            return new ControllerPubService();
        });
        /// <summary>
        /// 用于推送数据。
        /// </summary>
        private static Pub _Instance;
        /// <summary>
        /// 先前的压力单位
        /// </summary>
        private static int previousPressurUnitId = 0;
        /// <summary>
        /// 先前的压力小数位数
        /// </summary>
        private static int previousDigits = 0;
        #endregion

        #region ====== 属性 ======
        /// <summary>
        /// 静态属性，获取ControllerPubService实例
        /// </summary>
        internal static ControllerPubService Entity
        {
            get
            {
                // The first read of Value runs the private constructor, and that constructor is
                // what assigns the static _Instance. Until then, Send and the push loop have no
                // Pub to publish through.
                return _Entity.Value;
            }
        }


        #endregion

        #region ====== 构造 ======
        /// <summary>
        /// 构造函数，初始化并配置Pub实例
        /// </summary>
        private ControllerPubService()
        {
            // The Pub is kept in a static field so the static helpers such as Send can reach it.
            // In the shown code, only the Lazy factory calls this constructor.
            _Instance = new Pub();
        }
        #endregion

        #region ====== 方法 ======
        /// <summary>
        /// 重写父类的用于监听数据请求的函数，此类用于功能数据推送，实例名、数据交换URL均有变更
        /// </summary>
        protected override void Listen()
        {
            // The same Pub is bound to three transports, so subscribers connecting in-process,
            // over local IPC or over TCP can all receive what Send publishes.
            _Instance.PubListen(ConfigDefine.ModulePubInprocURI);
            _Instance.PubListen(ConfigDefine.ModulePubIpcURI);
            _Instance.PubListen(ConfigDefine.ModulePubTcpURI);
        }

        /// <summary>
        /// 服务扩展。用于初始化一些特定于功能推送的属性
        /// </summary>
        protected override void Initialize()
        {
            // Starting the push loop returns at once because the loop runs on a thread-pool task.
            // Nothing keeps a handle to that task, so it cannot be stopped from here.
            StartAutoSendLiveData();
        }

        /// <summary>
        /// 向OutService客户端发送数据
        /// </summary>
        /// <typeparam name="T">要发送的数据类型</typeparam>
        /// <param name="topic">主题标识，类型为Topic枚举，用于区分不同类型的数据或消息</param>
        /// <param name="model">要发送的实际数据</param>
        /// <param name="serializeType">序列化类型，默认为二进制序列化（SerializeType.Bin）</param>
        /// <returns>返回发送操作的结果</returns>
        private static int Send<T>(
            Topic topic
            , T model
            , SerializeType serializeType = SerializeType.Bin
            )
        {
            // The enum member name becomes the topic string, so Topic.LiveData is published as
            // "LiveData" and subscribers must filter on that text. The result of PubSend is
            // returned as is, and the loop ignores it.
            return _Instance.PubSend<T>(topic.ToString(), model, serializeType);
        }

        /// <summary>
        /// 自动向客户端发送现场数据
        /// </summary>
        private static void StartAutoSendLiveData()
        {
            // The task never completes: while(true) has no exit, and Thread.Sleep blocks the pool
            // thread between ticks instead of awaiting.
            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // Absolute pressure depends on the atmospheric reference module. When that
                        // module is offline, a clone with PressureType set to Gauge is applied
                        // through SetControlOption and then saved. Later ticks therefore see Gauge
                        // and skip this block.
                        if (ServiceManager.Controller.ControlOption.PressureType == Xmas12.Core.PressureType.Absolute)
                        {
                            if (!ServiceManager.Controller.Board.ATMRefModule.IsOnline)
                            {
                                var newOption = ServiceManager.Controller.ControlOption.Clone();
                                newOption.PressureType = Xmas12.Core.PressureType.Gauge;
                                ServiceManager.Controller.SetControlOption(newOption);
                                ControllerConfigHelper.SaveControllerConfig();//从绝压切换为表压后，要保存切换后的设置，以免从界面、ATV来回切换后，显示不正确的状态。
                            }

                        }
                        // The common snapshot is built first and the board-specific parts are
                        // attached afterwards. In ForDebug mode the board live data is left out,
                        // and on liquid boards the circuit info is left out as well.
                        var model = GetLiveData();
                        if (ServiceManager.Controller.Board.IsLiquidControl)
                        {
                            if (ServiceManager.Controller.Board.LiveDataRunningMode != LiveDataRunningMode.ForDebug)
                            {
                                // Both liquid parts read LiquidControlBoard.Instance.Livedata. The
                                // circuit info converts PML, PMH, Pin and Pctl into the
                                // controller's unit, while the board live data is copied
                                // unconverted.
                                model.NngLiquidCircuitInfo = GetLiquidCircuitInfo();
                                model.LiquidBoardLiveData = GetNngLiquidBoardLiveData();
                            }
                        }
                        else
                        {
                            // Gas control info is attached in every running mode, unlike the gas
                            // board live data below it.
                            model.NngGasCtrlInfo = GetGasControlInfo();
                            if (ServiceManager.Controller.Board.LiveDataRunningMode != LiveDataRunningMode.ForDebug)
                            {
                                model.GasBoardLiveData = GetNngGasBoardLiveData();
                            }

                        }
                        // One message is sent per tick. After a successful tick the loop sleeps
                        // 100 ms, so the real period is 100 ms plus the time spent building and
                        // sending the snapshot.
                        ControllerPubService.Send(Topic.LiveData, model);
                        System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception ex)
                    {
                        // An exception anywhere in building or sending is logged, and the loop
                        // retries after 200 ms. A failing tick publishes nothing, and a lasting
                        // failure is logged once per retry.
                        LogHelper.Error(ex);
                        System.Threading.Thread.Sleep(200);
                    }
                }
            });
        }

        /// <summary>
        /// 获取现场数据
        /// </summary>
        /// <returns></returns>
        private static NngLiveData GetLiveData()
        {
            // Fills the snapshot section by section from the controller, the board singletons and
            // the configuration. Later sections reuse model fields set earlier: Digits, UnitID and
            // Decimals for the manual step text, and PMStatus for the real-time info. Those
            // assignments must stay ahead of the code that reads them.
            NngLiveData model = new NngLiveData();
            var ctrlr = ServiceManager.Controller;
            // The option-based fields below all come from this single Clone result rather than
            // from repeated reads of ControlOption. These are range selection mode, setpoint
            // limits, controller mode, auto zero and auxiliary info.
            var option = ServiceManager.Controller.ControlOption.Clone();
            var personalizationConfig = UserConfigManager.GetPersonalizationConfig();
            #region ====== 控制板、通讯使能等 ======
            model.BoardType = ctrlr.Board.IsLiquidControl ? ControllerBoardType.Liquid : ControllerBoardType.Gas;
            model.Medium = ctrlr.Feature.Medium;
            // Pump assembly support is looked up only on gas boards. On a liquid board the &&
            // short-circuits, so the field is false and GasControlBoard is never touched.
            model.IsPumpAssemblySupport = !ctrlr.Board.IsLiquidControl && GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
            #endregion
            #region ====== 功能项相关 ======
            model.LRV = ctrlr.SelectedRange.LRV;
            model.URV = ctrlr.SelectedRange.URV;
            model.RangeText = ctrlr.SelectedRange.RangeText;
            // Maps the module behind the selected controlling item to a BoardPMType. The result is
            // Unknown when the item has no channel or module, or when it matches none of the
            // board's modules.
            model.ControllerPMType = GetBoardPMTypeByFunctionItem(ctrlr.SelectedControllingFuncItem);
            model.RangeId = ctrlr.SelectedControllingFuncItem.Id.ToString();
            model.RangeLogicalId = ctrlr.SelectedControllingFuncItem.LogicalId;
            model.RangeSelectionMode = option.RangeSelectionMode;
            model.SetPointLimitsEnable = option.SetpointLimits.Enabled;
            #endregion
            #region ====== 控制方式及数值 ======
            model.ControllerMode = option.ControllerMode;
            model.AutoZeroEnable = option.IsAutoZero;
            // These three enable flags come from the selected item's config helper, not from the
            // process function objects themselves.
            model.HeightCorrectionEnable = ctrlr.SelectedControllingFuncItem.FuncMgr.configHelper.GetHeightCorrectionConfig().Enable;
            model.TareEnable = ctrlr.SelectedControllingFuncItem.FuncMgr.configHelper.GetTareConfig().Enable;
            model.FilterEnable = ctrlr.SelectedControllingFuncItem.FuncMgr.configHelper.GetFilterConfig().Enable;
            model.TargetValue = ctrlr.TargetPressure;
            model.TargetValueText = ctrlr.TargetPressureText;
            model.PType = ctrlr.PressureType;
            model.UnitID = ctrlr.PressureUnit.Id;
            model.UnitText = ctrlr.PressureUnitName;
            model.UnitName = ctrlr.PressureUnit.Name;
            model.RateUnitText = personalizationConfig.RUnit.Name;
            model.Value = ctrlr.Pressure;
            model.ValueText = ctrlr.PressureText;

            var heightCorrection = ctrlr.SelectedControllingFuncItem.FuncMgr.GetProcessFunction<HeightCorrection>();
            // HeightCorrectionValue is NaN when height correction is disabled. Otherwise the
            // correction is converted from the function's own unit into the controller unit and
            // rounded to Decimals; for example, 1.23456 with Decimals 2 becomes 1.23.
            model.HeightCorrectionValue = model.HeightCorrectionEnable ? Math.Round(Unit.Convert(heightCorrection.GetCorrectionValue(), heightCorrection.Unit, ctrlr.PressureUnit), ctrlr.Decimals) : double.NaN;

            model.Digits = ctrlr.Digits;
            model.Decimals = ctrlr.Decimals;
            // An Unkown status forces IsStabled to false, whatever IsControlStable reports.
            if (ctrlr.Status == ControllerRunningStatus.Unkown)
                model.IsStabled = false;
            else
                model.IsStabled = ctrlr.IsControlStable;
            model.IsOverRange = ctrlr.IsOverRange;
            model.ControlStatus = ctrlr.Status;
            model.ControlExecutinngProgress = ctrlr.Board.ControlExecutingProgress;
            model.AutoZeroExecutedCount = ctrlr.Board.AutoZeroExecutedCount;
            // Cleared here so that gas snapshots, and liquid snapshots in ForDebug mode, carry no
            // circuit info. The push loop fills it afterwards for liquid boards in every other
            // mode.
            model.NngLiquidCircuitInfo = null;
            #endregion
            #region ====== 错误和诊断相关 ======
            // ATMType is BPM when the atmospheric reference is the board's inner module, and ATM
            // otherwise.
            model.ATMType = ServiceManager.Controller.Board.ATMRefModule.IsInnerModule ? BoardPMType.BPM : BoardPMType.ATM;
            // True when at least one live diagnosis entry is logged at Alarm level, whatever its
            // ExceptionLevel. The diagnosis lists further down also require Fault or higher.
            model.LiveDiagnosisAlarm = IXVOTRA.BLL.Diagnosis.LiveDiagnosis.ExceptionMgr.ExceptionDictionary.Where(o => o.Value.Loglevel == Xmas12.Diagnosis.ExceptionLogLevel.Alarm).Count() > 0;
            #endregion
            #region ====== 手动步进设置 ======
            model.ManualStepMode = ServiceManager.ManualStep.ManualStepMode;
            // Needs Digits, UnitID and Decimals to be set on the model already. When digits or
            // unit changed since the last recalculation, this call also writes a new step size
            // into the manual step.
            model.ManualStepValueText = GetManualStepValueText(model.ManualStepMode, model.Digits, model.UnitID, model.Decimals);
            #endregion
            #region ====== 扩展信息 ======
            model.AuxiliaryInfo = option.AuxiliaryInfo;
            #endregion
            #region ====== PM状态 ======
            // PMStatus is a bitmask of the modules that are online. GetRealTimeInfo uses it below
            // to decide which module readings to fill.
            model.PMStatus = GetPMStatus();
            #endregion
            #region ====== 扩展接口 ======
            model.ExtendInterfaceStatus = GetExtendInterfaceStatus();
            model.ExtendInterfaceDOMode = GetExtendInterfaceMode();
            #endregion
            #region ====== 自动步进 ======
            // AutoStepInfo is null whenever no auto step run is active, so receivers have to check
            // it before reading.
            model.AutoStepInfo = ServiceManager.IsAutoStepRunning ? GetNngAutoStepInfo() : null;
            #endregion
            #region ====== 数据统计 ======
            model.StatisticsInfo = GetStatisticsInfo();
            #endregion
            #region ====== 实时控制 ======
            model.RealTimeInfo = GetRealTimeInfo(model.PMStatus);
            #endregion
            #region ====== 前门状态 ======
            // FrontDoorInfo is not created here, so these assignments rely on NngLiveData
            // providing an instance.
            model.FrontDoorInfo.IsOpen = FrontDoorManager.Instance.IsFrontDoorOpened;
            model.FrontDoorInfo.OpenWaitingSeconds = FrontDoorManager.Instance.OpenWaitingSeconds;
            model.FrontDoorInfo.ExecuteStage = FrontDoorManager.Instance.ExecuteStage;
            model.FrontDoorInfo.Progress = FrontDoorManager.Instance.Progress;
            #endregion
            #region ====== 压力开关状态 ======
            model.PressureSwitchCategory = ctrlr.Board.SwitchCategory;
            #endregion
            #region ====== 诊断列表 ======
            // The importance list is built before the common list on every tick. Both calls change
            // ServiceManager.ExceptionDictionary and IgnoreDiagnosisCode, and the common pass
            // reads the dictionary in the state the importance pass left it.
            model.ImportanceUsersDiagnosis = GetImportanceUsersDiagnosis();
            model.CommonUserDiagnosis = GetCommonUserDiagnosis();
            #endregion
            #region ====== 校准体积PM值 ======
            // NaN when ServiceManager has no calibration item set.
            model.CalibrationPMValue = GetCalibrationPMValue();
            #endregion
            return model;

        }

        /// <summary>
        /// 获取用于体积校准的参照PM的当前压力数值。
        /// </summary>
        /// <returns></returns>
        private static double GetCalibrationPMValue()
        {
            double trans_value = double.NaN;
            // Runs only when a calibration item is registered. The current board reading is pushed
            // into the item in kPa, and the item's reference PV is then read back and converted
            // into the controller's unit.
            if (ServiceManager.CalibrationPFItem != null)
            {
                if (ServiceManager.Controller.Board.IsLiquidControl)
                {
                    var livedata = LiquidControlBoard.Instance.Livedata;
                    // On liquid boards, the ATM type uses the board's Atmosphere reading as an
                    // absolute value. Any other PM type uses the control module's raw pressure
                    // together with the board's current controlling pressure type.
                    if (ServiceManager.CalibrationPMType == BoardPMType.ATM)
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(Xmas12.Core.PressureType.Absolute, Xmas12.Core.PressureUnit.kPa, new double[] { livedata.Atmosphere });
                    }
                    else
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(livedata.CtrllingPressureType, Xmas12.Core.PressureUnit.kPa, new double[] { livedata.CurrentCtrlModulePressureRaw });
                    }
                }
                else
                {
                    var livedata = GasControlBoard.Instance.Livedata;
                    // On gas boards, both ATM and BPM take the barometric reading
                    // BPMPressure_kPa_Abs as absolute. Other types use the board's Pressure with
                    // its controlling pressure type.
                    if (ServiceManager.CalibrationPMType == BoardPMType.ATM || ServiceManager.CalibrationPMType == BoardPMType.BPM)
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(Xmas12.Core.PressureType.Absolute, Xmas12.Core.PressureUnit.kPa, new double[] { livedata.BPMPressure_kPa_Abs });
                    }
                    else
                    {
                        ServiceManager.CalibrationPFItem.SetProcessValues(livedata.CtrllingPressureType, Xmas12.Core.PressureUnit.kPa, new double[] { livedata.Pressure });
                    }

                }
                // The value read back is the item's reference PV in the item's PUnit, converted
                // into the controller unit. For example, with PUnit kPa and the controller set to
                // MPa, 101.325 becomes 0.101325.
                trans_value = Xmas12.Core.Unit.Convert(ServiceManager.CalibrationPFItem.VarMgr.Ref.PV.Value, ServiceManager.CalibrationPFItem.PUnit, ServiceManager.Controller.PressureUnit);
            }
            return trans_value;
        }

        /// <summary>
        /// 获取自动步进信息对象
        /// </summary>
        /// <returns></returns>
        public static NngAutoStepRunningInfo GetNngAutoStepInfo()
        {
            // Copies the run state and the cycle and point counters from AutoStepManager. It then
            // formats the previous and next set points in the controller unit with the
            // controller's Decimals, and finally turns both indexes into 1-based numbers.
            NngAutoStepRunningInfo model = new ();
            model.RunningState = AutoStepManager.Instance.RunningState;
            model.CyclesCount = AutoStepManager.Instance.RunningInfo.Cycles;
            model.CyclesIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;
            model.PointCount = AutoStepManager.Instance.RunningInfo.StepPointsCount;
            model.PointIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;
            Xmas12.Core.PressureUnit toUnit = ServiceManager.Controller.PressureUnit;
            // RangeUnit is cast with as. The step point values are held in that unit and are
            // converted into the controller unit before formatting.
            Xmas12.Core.PressureUnit fromUnit = AutoStepManager.Instance.RunningInfo.Option.RangeUnit as Xmas12.Core.PressureUnit;
            int decimals = ServiceManager.Controller.Decimals;
            // Previous and next points are filled only when step points exist and the run state is
            // neither Stopped nor Unkown. Otherwise they keep their defaults.
            if (AutoStepManager.Instance.RunningInfo.StepPoints.Count > 0 && AutoStepManager.Instance.RunningState != IXVOTRA.Common.Enum.AutoStepRunningState.Stopped && AutoStepManager.Instance.RunningState != IXVOTRA.Common.Enum.AutoStepRunningState.Unkown)
            {
                // IsUpProcess is read with model.PointIndex while it is still 0-based, so it
                // describes the current step point.
                model.IsUpProcess = AutoStepManager.Instance.RunningInfo.StepPoints[model.PointIndex].IsUpProcess;
                var stepPoints = AutoStepManager.Instance.RunningInfo.StepPoints;
                var cycles = AutoStepManager.Instance.RunningInfo.Cycles;                       //总的循环次数
                var cycleIndex = AutoStepManager.Instance.RunningInfo.CycleIndex;               //当前处于第几个循环，从0开始
                var stepPointsIndex = AutoStepManager.Instance.RunningInfo.StepPointsIndex;     //当前执行的压力点序号，从0开始
                var stepPointscount = AutoStepManager.Instance.RunningInfo.StepPointsCount;
                // With a non-negative cycle index, a previous point exists everywhere except the
                // very first position. CycleIndex 0 with stepPointsIndex 0 skips it, while
                // cycleIndex 0 with index 2, or cycleIndex 1 with index 0, computes it.
                if ((cycleIndex >= 0 && stepPointsIndex > 0) || cycleIndex > 0)
                {
                    int MoveToPreviousIndex = AutoStepManager.Instance.RunningInfo.CalculateMoveToPrevious();
                    // The index returned by CalculateMoveToPrevious is checked against the size of
                    // the point list. An out-of-range result leaves PreviousPoint at its default.
                    if (MoveToPreviousIndex >= 0 && MoveToPreviousIndex < stepPoints.Count)
                    {
                        model.PreviousPoint = Unit.Convert(stepPoints[MoveToPreviousIndex].Value, fromUnit, toUnit).ToString(decimals, true);
                    }

                }
                // The next point is looked up when cycles is 0, or while both indexes are inside
                // the configured cycles and points. For example, cycles 3, cycleIndex 2 and
                // stepPointsIndex 4 of 5 points still qualify, because 2 <= 2 and 4 <= 4.
                if (cycles == 0 || (cycleIndex <= cycles - 1 && stepPointsIndex <= stepPointscount - 1))
                {
                    int MoveToNextIndex = AutoStepManager.Instance.RunningInfo.CalculateMoveToNextIndex();
                    // Same bounds check as for the previous point: an index outside the list
                    // leaves NextPoint at its default.
                    if (MoveToNextIndex >= 0 && MoveToNextIndex < stepPoints.Count)
                    {
                        model.NextPoint = Unit.Convert(stepPoints[MoveToNextIndex].Value, fromUnit, toUnit).ToString(decimals, true);
                    }
                }
            }
            // These increments also run when the block above was skipped, so a stopped run still
            // reports indexes one higher than AutoStepManager's. For example, CycleIndex 0 and
            // StepPointsIndex 3 become 1 and 4.
            model.PointIndex++;//index从ui的角度来说，从1开始计数。
            model.CyclesIndex++;
            return model;
        }

        /// <summary>
        /// 获取PM状态
        /// </summary>
        /// <returns></returns>
        public static byte GetPMStatus()
        {
            // The bits are 0x01 for internal module 0, 0x02 for internal module 1, 0x04 for the
            // atmospheric reference and 0x08 for the external module. Each bit is added at most
            // once, so += acts like OR; module 0 plus the reference online gives 0x05.
            // InternalModules must have entries at indexes 0 and 1.
            byte trans_value = 0;
            if (ServiceManager.Controller.Board.InternalModules[0].IsOnline)
                trans_value += 0x01;
            if (ServiceManager.Controller.Board.InternalModules[1].IsOnline)
                trans_value += 0x02;
            if (ServiceManager.Controller.Board.ATMRefModule.IsOnline)
                trans_value += 0x04;
            if (ServiceManager.Controller.Board.IsExternalModuleOnline)
                trans_value += 0x08;
            return trans_value;
        }

        /// <summary>
        /// 获取扩展接口状态
        /// </summary>
        /// <returns></returns>
        public static byte GetExtendInterfaceStatus()
        {
            // The bits from high to low are CPS 0x80, DRV1 0x40, DRV2 0x20, DO1 0x10, DO2 0x08 and
            // DO3 0x04. For example, CPS and DO1 on with the switch off gives 0x80 + 0x10 + 0x02 =
            // 0x92. The DOs dictionary must contain all six keys.
            byte trans_value = 0;
            if (ExtendInterfaceService.Instance.DOs["CPS"].IsOn)
                trans_value += 0x80;
            if (ExtendInterfaceService.Instance.DOs["DRV1"].IsOn)
                trans_value += 0x40;
            if (ExtendInterfaceService.Instance.DOs["DRV2"].IsOn)
                trans_value += 0x20;
            if (ExtendInterfaceService.Instance.DOs["DO1"].IsOn)
                trans_value += 0x10;
            if (ExtendInterfaceService.Instance.DOs["DO2"].IsOn)
                trans_value += 0x08;
            if (ExtendInterfaceService.Instance.DOs["DO3"].IsOn)
                trans_value += 0x04;
            trans_value += 0x02;//PI信号标志一直都是高电平
            // Bit 0x01 follows the board switch and is set only for SwitchStatus.ON.
            if (ServiceManager.Controller.Board.SwitchStatus == Xmas12.Core.Switch.SwitchStatus.ON)
                trans_value += 0x01;
            return trans_value;
        }

        /// <summary>
        /// 获取扩展接口模式
        /// </summary>
        /// <returns></returns>
        private static List<ExtendInterfaceOutputMode> GetExtendInterfaceMode()
        {
            // Returns six modes in the fixed order CPS, DRV1, DRV2, DO1, DO2, DO3, which is the
            // high-to-low bit order of GetExtendInterfaceStatus. Receivers tell the outputs apart
            // by position. The CPS mode comes from CPSInterface, not from DOs["CPS"].
            List<ExtendInterfaceOutputMode> trans_value = new List<ExtendInterfaceOutputMode>();

            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.CPSInterface.RunningMode.Mode));
            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs["DRV1"].RunningMode.Mode));
            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs["DRV2"].RunningMode.Mode));
            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs["DO1"].RunningMode.Mode));
            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs["DO2"].RunningMode.Mode));
            trans_value.Add(ConvertExtendInterfaceOutputMode(ExtendInterfaceService.Instance.DOs["DO3"].RunningMode.Mode));

            return trans_value;
        }

        /// <summary>
        /// 转换扩展接口当前输出模式枚举类型
        /// </summary>
        /// <param name="runingmode"></param>
        /// <returns></returns>
        private static ExtendInterfaceOutputMode ConvertExtendInterfaceOutputMode(ExtendInterfaceRunningMode runingmode)
        {
            // Each running mode maps to its output mode by meaning (both CPS modes to CPSOutput);
            // an unknown mode reads as Manual.
            ExtendInterfaceOutputMode model = ExtendInterfaceOutputMode.Manual;
            switch (runingmode)
            {
                case ExtendInterfaceRunningMode.ZeroReturner: model = ExtendInterfaceOutputMode.CPSOutput; break;
                case ExtendInterfaceRunningMode.GasLiquidSeparator: model = ExtendInterfaceOutputMode.CPSOutput; break;
                // SwitchWithouDeadband is the only running mode that is reported to clients as
                // VacuumPump.
                case ExtendInterfaceRunningMode.SwitchWithouDeadband: model = ExtendInterfaceOutputMode.VacuumPump; break;
                case ExtendInterfaceRunningMode.Manual: model = ExtendInterfaceOutputMode.Manual; break;
                case ExtendInterfaceRunningMode.PositiveSupply: model = ExtendInterfaceOutputMode.PositiveSupply; break;
                case ExtendInterfaceRunningMode.RemoteControl: model = ExtendInterfaceOutputMode.RemoteControl; break;
                case ExtendInterfaceRunningMode.Status: model = ExtendInterfaceOutputMode.Status; break;
                case ExtendInterfaceRunningMode.Switch: model = ExtendInterfaceOutputMode.Switch; break;
                case ExtendInterfaceRunningMode.Window: model = ExtendInterfaceOutputMode.Window; break;
                case ExtendInterfaceRunningMode.ReciprocationControl: model = ExtendInterfaceOutputMode.ReciprocationControl; break;
            }
            return model;
        }

        /// <summary>
        /// 获取手动步进当前值
        /// </summary>
        /// <returns></returns>
        private static string GetManualStepValueText(StepMode stepMode, int digits, int unitID, int decimals)
        {
            // Returns empty text for any step mode other than Value, Percent and Datum.
            string trans_value = string.Empty;
            switch (stepMode)
            {
                case StepMode.Value:
                case StepMode.Percent:
                case StepMode.Datum:
                    // The manual step is cast with as to ValueStep, and all three modes depend on
                    // it being one.
                    var step = (ServiceManager.ManualStep.ManualStep as IXVOTRA.BLL.App.Steps.Manual.ValueStep);
                    // The step size is recalculated only when digits or unit id differ from the
                    // values cached at the last recalculation; both caches start at 0. If neither
                    // has changed, nothing is written and the current StepValue is simply
                    // formatted.
                    if (previousDigits != digits || previousPressurUnitId != unitID)
                    {
                        ManualStepConfig mConfig = UserConfigManager.GetControllerManualStepConfig();
                        // The configured step is stored in kPa. It is converted into the unit for
                        // unitID and rounded to decimals; for example, 10 kPa shown in MPa with 3
                        // decimals gives 0.01.
                        double value = Math.Round(Xmas12.Core.PressureUnit.ConvertFromKPa(mConfig.ValueModeStepValueKPa, Units.GetUnitById(unitID) as Xmas12.Core.PressureUnit), decimals);
                        SetpointRangeCalculator.SetpointRangeInfo spRange = ServiceManager.Controller.CalculateSetpointRangeForSelectedControllingFuncItem();
                        double urv = spRange.Urv;
                        // error is one unit in the last place of the controller's Decimals; for
                        // example, Decimals 3 gives 0.001. It is the smallest step size allowed.
                        double error = Math.Pow(10, ServiceManager.Controller.Decimals * -1);
                        // The value is clamped first down to the setpoint range URV, then up to
                        // error, so if URV is below error the step ends at error. For example, URV
                        // 50 and value 80 gives 50, and value 0.0004 with error 0.001 gives 0.001.
                        if (value > urv)
                        {
                            value = urv;
                        }
                        if (value < error)
                        {
                            value = error;
                        }
                        step.SetStep(value);
                        // The caches are updated only after SetStep returns. If an exception is
                        // thrown earlier, it reaches the loop's handler and the next tick
                        // recalculates.
                        previousDigits = digits;
                        previousPressurUnitId = unitID;
                    }
                    // This custom format prints at least one integer digit and up to eight
                    // decimals, dropping trailing zeros and a bare point. For example, 0.5 gives
                    // "0.5" and 12 gives "12".
                    trans_value = step.StepValue.ToString("########0.########");
                    break;
            }
            return trans_value;
        }

        /// <summary>
        /// 获取数据统计对象
        /// </summary>
        /// <returns></returns>
        private static NngStatisticsInfo GetStatisticsInfo()
        {
            // Returns an empty model when the controller has no Statistics. Otherwise the kPa
            // values are converted into the controller's unit.
            NngStatisticsInfo model = new NngStatisticsInfo();
            var unit = ServiceManager.Controller.PressureUnit;
            Statistics statistics = ServiceManager.Controller.Statistics;
            var riseRateUnit = ConfigCenter.UserConfigManager.GetPersonalizationConfig().RUnit;
            if (statistics != null)
            {
                model.MaxValue = Xmas12.Core.PressureUnit.ConvertFromKPa(statistics.MaxValue, unit);
                model.MinValue = Xmas12.Core.PressureUnit.ConvertFromKPa(statistics.MinValue, unit);
                model.AverageValue = Xmas12.Core.PressureUnit.ConvertFromKPa(statistics.Average, unit);
                // ChangeRate is first converted with ConvertFromKPa into the display pressure
                // unit. Unit.Convert then takes it from RateUnit._1_s to the rate unit in the
                // personalization config.
                model.ChangeRate = Unit.Convert(Xmas12.Core.PressureUnit.ConvertFromKPa(statistics.ChangeRate, unit), RateUnit._1_s, riseRateUnit);
                // PeakToPeak is computed after conversion, so it is in the display unit; for
                // example, max 120 and min 95 give 25.
                model.PeakToPeak = model.MaxValue - model.MinValue;
            }
            return model;
        }

        /// <summary>
        /// 获取实时控制对象
        /// </summary>
        /// <param name="pmStatus"></param>
        /// <returns></returns>
        private static NngRealTimeInfo GetRealTimeInfo(byte pmStatus)
        {
            // Board-specific values are filled in one of two branches. Each module block runs only
            // when its bit is set in pmStatus, so the fields of offline modules keep their
            // defaults.
            NngRealTimeInfo model = new NngRealTimeInfo();
            Xmas12.Core.PressureUnit unit = ServiceManager.Controller.PressureUnit;
            if (ServiceManager.Controller.Board.IsLiquidControl)//liquid pump;
            {
                var board = LiquidControlBoard.Instance;
                var livedata = LiquidControlBoard.Instance.Livedata;
                // The accumulator pressure is always reported in MPa, whatever the display unit.
                // AccumulatorOverWorkRange is the inverse of the board's in-range flag.
                model.Accumulator_MPa = Xmas12.Core.PressureUnit.ConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, Xmas12.Core.PressureUnit.MPa);
                model.AccumulatorOverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;
                model.Pin = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.PumpSourcePressure, unit);
                model.Pctl = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.SuperchargeFrontPressure, unit);
                model.PistonPosition = livedata.PistonPosition;
                model.SwitchOpenValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.OpenValue.Value_kPa, unit);
                model.SwitchOpenValueDecimals = board.SwitchAction.OpenValue.Decimals;
                model.SwitchCloseValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.ClosedValue.Value_kPa, unit);
                model.SwitchCloseValueDecimals = board.SwitchAction.ClosedValue.Decimals;
                model.SwitchingValueType = board.Livedata.SwitchingValueType;
                model.SwitchActionValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.ActionValue.Value_kPa, unit);
                model.SwitchStatus = board.SwitchStatus;
                if ((pmStatus & 0x01) == 0x01)
                {
                    // In this liquid IPMH block the text values come from the channel's selected
                    // pressure functional item. The other module blocks read Channel.VarMgr and
                    // Channel.FuncMgr instead.
                    var module = board.IPMH;
                    model.IPMH_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.IPMH_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.IPMH_PValueText = module.Channel.SelectedPressureFunctionalItem.VarMgr.Ref.PV.ValueText;
                    model.IPMH_FilterPValueText = module.Channel.SelectedPressureFunctionalItem.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    // The unit text gets an ".a" suffix when the channel measures absolute
                    // pressure and the unit's PUnitType is Guage; for example, "kPa" becomes
                    // "kPa.a". Otherwise the plain unit name is used, and every module block below
                    // applies the same rule.
                    model.IPMH_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x02) == 0x02)
                {
                    var module = board.IPML;
                    model.IPML_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.IPML_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.IPML_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.IPML_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.IPML_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x04) == 0x04)
                {
                    var module = board.ATMRefModule;
                    model.Baro_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.Baro_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.Baro_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.Baro_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.Baro_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x08) == 0x08)
                {
                    // Only the first external module is reported, matching how bit 0x08 is set
                    // from IsExternalModuleOnline.
                    var module = board.ExternalModules[0];
                    model.ExtPM_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.ExtPM_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.ExtPM_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.ExtPM_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.ExtPM_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
            }
            else//gas pump
            {
                var board = GasControlBoard.Instance;
                var livedata = GasControlBoard.Instance.Livedata;
                // S1 and S2 are the supply readings converted into the display unit. Their texts
                // use the decimals from ServiceManager.GetGasS1Decimals and GetGasS2Decimals
                // rather than the controller's.
                model.S1 = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.PSupply_kPa, unit);
                model.S1ValueText = XConvert.ToString(model.S1, ServiceManager.GetGasS1Decimals(), true);
                model.S2 = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.VSupply_kPa, unit);
                model.S2ValueText = XConvert.ToString(model.S2, ServiceManager.GetGasS2Decimals(), true);
                if ((pmStatus & 0x01) == 0x01)
                {
                    var module = board.IPMH;
                    model.IPMH_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.IPMH_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.IPMH_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.IPMH_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.IPMH_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x02) == 0x02)
                {
                    var module = board.IPML;
                    model.IPML_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.IPML_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.IPML_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.IPML_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.IPML_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x04) == 0x04)
                {
                    var module = board.ATMRefModule;
                    model.Baro_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.Baro_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.Baro_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.Baro_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.Baro_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                if ((pmStatus & 0x08) == 0x08)
                {
                    var module = board.ExternalModules[0];
                    model.ExtPM_PValue = module.Channel.VarMgr.Ref.PV.Value;
                    model.ExtPM_IsOverRange = module.Channel.SelectedPressureFunctionalItem.IsOverRange;
                    model.ExtPM_PValueText = module.Channel.VarMgr.Ref.PV.ValueText;
                    model.ExtPM_FilterPValueText = module.Channel.FuncMgr.GetProcessFunction<Filter>().TargetVar.ValueText;
                    model.ExtPM_UnitText = module.Channel.PType == PressureType.Absolute && module.Channel.PUnit.PUnitType == Xmas12.Core.PressureUnitType.Guage ? String.Format("{0}.a", module.Channel.PUnit.Name) : module.Channel.PUnit.Name;
                }
                // The switch values use the same kPa-to-display conversions as on liquid boards
                // and are filled after the module blocks.
                model.SwitchOpenValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.OpenValue.Value_kPa, unit);
                model.SwitchOpenValueDecimals = board.SwitchAction.OpenValue.Decimals;
                model.SwitchCloseValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.ClosedValue.Value_kPa, unit);
                model.SwitchCloseValueDecimals = board.SwitchAction.ClosedValue.Decimals;
                model.SwitchingValueType = board.Livedata.SwitchingValueType;
                model.SwitchActionValue = Xmas12.Core.PressureUnit.ConvertFromKPa(board.SwitchAction.ActionValue.Value_kPa, unit);
                model.SwitchStatus = board.SwitchStatus;
            }
            return model;
        }

        /// <summary>
        /// 获取liquid控制板数据对象
        /// </summary>
        /// <returns></returns>
        private static NngLiquidBoardLiveData GetNngLiquidBoardLiveData()
        {
            // Copies the liquid board's live data field by field without any unit conversion. New
            // nested message objects are built for calibration, voltage, temperature, current and
            // control info instead of passing the board's own sub-objects.
            NngLiquidBoardLiveData model = new NngLiquidBoardLiveData();
            var livedata = LiquidControlBoard.Instance.Livedata;
            model.LiveDataType = livedata.LiveDataType;
            model.CtrlStatus = livedata.CtrlStatus;
            model.CtrlExecutingProgress = livedata.CtrlExecutingProgress;
            model.CtrlModuleIndex = livedata.CurrentCtrlModuleIndex;
            model.ModulesStatus = livedata.ModulesStatus;
            model.CtrlModulePressureRaw = livedata.CurrentCtrlModulePressureRaw;
            model.PressureType = livedata.CtrllingPressureType;
            model.Pressure = livedata.Pressure;
            model.Target = livedata.Target;
            model.PumpSourcePressure = livedata.PumpSourcePressure;
            model.SuperchargeFrontPressure = livedata.SuperchargeFrontPressure;
            model.PistonPosition = livedata.PistonPosition;
            model.IPMH_kPa_InnerPType = livedata.IPMH_kPa_InnerPType;
            model.ExtAPressure = livedata.ExtAPressure;
            model.ExtBPressure = livedata.ExtBPressure;
            model.Atmosphere = livedata.Atmosphere;
            model.AtmReferenceValue = livedata.AtmReferenceValue;
            model.SwitchByte = livedata.SwitchByte;
            model.ExternalVentValveOpendRatio = livedata.ExternalVentValveOpendRatio;
            // ExceptionBytes is taken straight from the board exception's _exceptionBytes field.
            model.ExceptionBytes = livedata.Exception._exceptionBytes;
            model.CalibrationData = new NngLiquidCalibrationLiveData();
            model.CalibrationData.IPMHRaw_kPa = livedata.CalibrationData.IPMHRaw_kPa;
            model.CalibrationData.IPMLRaw_kPa = livedata.CalibrationData.IPMLRaw_kPa;
            model.CalibrationData.PumpSourcePinRaw = livedata.CalibrationData.PumpSourcePinRaw;
            model.CalibrationData.SuperchargeFrontPctlRaw = livedata.CalibrationData.SuperchargeFrontPctlRaw;
            model.VoltageLiveData = new NngLiquidVoltageLiveData();
            model.VoltageLiveData.PowerVoltage = livedata.VoltageData.PowerVoltage;
            model.VoltageLiveData.P24V = livedata.VoltageData.P24V;
            model.VoltageLiveData.P12V = livedata.VoltageData.P12V;
            model.VoltageLiveData.P7V = livedata.VoltageData.P7V;
            model.VoltageLiveData.P5VForCtrlingModule = livedata.VoltageData.P5VForCtrlingModule;
            model.VoltageLiveData.P7VForExtModule = livedata.VoltageData.P7VForExtModule;
            model.VoltageLiveData.P5V = livedata.VoltageData.P5V;
            model.VoltageLiveData.Grating5V = livedata.VoltageData.Grating5V;
            model.TemperatureData = new NngLiquidTemperatureData();
            model.TemperatureData.CtrlBoardTemperature = livedata.TemperatureData.CtrlBoardTemperature;
            model.CurrentData = new NngLiquidCurrentData();
            model.CurrentData.PumpCurrent = livedata.CurrentData.PumpCurrent;
            model.CurrentData.IsolationValveCurrent = livedata.CurrentData.IsolationValveCurrent;
            model.CurrentData.LinValveCurrent = livedata.CurrentData.LinValveCurrent;
            model.CurrentData.LoutValveCurrent = livedata.CurrentData.LoutValveCurrent;
            model.CurrentData.HinValveCurrent = livedata.CurrentData.HinValveCurrent;
            model.CurrentData.HoutValveCurrent = livedata.CurrentData.HoutValveCurrent;
            model.CtrlInformationData = new NngLiquidCtrlInformationData();
            model.CtrlInformationData.ControlPMLPressure = livedata.CtrlInformationData.ControlPMLPressure;
            model.CtrlInformationData.ControlPMHPressure = livedata.CtrlInformationData.ControlPMHPressure;
            model.CtrlInformationData.OpenCloseValves = livedata.CtrlInformationData.OpenCloseValves;
            model.CtrlInformationData.ControlValveVinL = livedata.CtrlInformationData.ControlValveVinL;
            model.CtrlInformationData.ControlValveVoutL = livedata.CtrlInformationData.ControlValveVoutL;
            model.CtrlInformationData.ControlValveVinH = livedata.CtrlInformationData.ControlValveVinH;
            model.CtrlInformationData.ControlValveVoutH = livedata.CtrlInformationData.ControlValveVoutH;
            model.CtrlInformationData.PumpSourceOutput = livedata.CtrlInformationData.PumpSourceOutput;
            model.CtrlInformationData.PistonOutput = livedata.CtrlInformationData.PistonOutput;
            model.CtrlInformationData.PumpSpeed = livedata.CtrlInformationData.PumpSpeed;
            model.CtrlInformationData.PistonSpeed = livedata.CtrlInformationData.PistonSpeed;
            return model;
        }

        /// <summary>
        /// 获取Gas控制板数据对象
        /// </summary>
        /// <returns></returns>
        private static NngGasBoardLiveData GetNngGasBoardLiveData()
        {
            // Copies the gas board's live data field by field, keeping every pressure in kPa as
            // the board reports it.
            NngGasBoardLiveData model = new NngGasBoardLiveData();
            var livedata = GasControlBoard.Instance.Livedata;
            model.LiveDataType = livedata.LiveDataType;
            model.CtrlStatus = livedata.CtrlStatus;
            model.CtrlExecutingProgress = livedata.CtrlExecutingProgress;
            model.CtrlModuleIndex = livedata.CurrentCtrlModuleIndex;
            model.ModulesStatus = livedata.ModulesStatus;
            model.CtrllingPressureType = livedata.CtrllingPressureType;
            model.Target = livedata.Target;
            model.Pressure = livedata.Pressure;

            model.HighPMPressure_kPa = livedata.HighPMPressure_kPa;
            model.LowPMPressure_kPa = livedata.LowPMPressure_kPa;
            model.PSupply_kPa = livedata.PSupply_kPa;
            model.VSupply_kPa = livedata.VSupply_kPa;
            model.ExtPMPressure_kPa = livedata.ExtPMPressure_kPa;
            model.BPMPressure_kPa_Abs = livedata.BPMPressure_kPa_Abs;
            model.VIn = livedata.VIn;
            model.VOut = livedata.VOut;
            model.PumpPWM = livedata.PumpPWM;
            model.DO1 = livedata.DO1;
            model.DO2 = livedata.DO2;
            model.SwitchStatusByte = livedata.SwitchStatusByte;
            model.SwitchActionValue = livedata.SwitchActionValue;
            model.ExtVentValveOpenedRatio = livedata.ExtVentValveOpenedRatio;
            model.ExceptionBytes = livedata.Exception._exceptionBytes;

            // The raw calibration values and the temperature data are copied into new message
            // objects and then attached to the model.
            var calibration = new NngGasCalibrationLiveData();
            calibration.IPMHRaw_kPa = livedata.CalibrationData.IPMHRaw_kPa;
            calibration.IPMLRaw_kPa = livedata.CalibrationData.IPMLRaw_kPa;
            calibration.BPMRaw_kPa = livedata.CalibrationData.BPMRaw_kPa;
            calibration.PSupplyRaw_kPa = livedata.CalibrationData.PSupplyRaw_kPa;
            calibration.VSupplyRaw_kPa = livedata.CalibrationData.VSupplyRaw_kPa;
            calibration.EPMRaw_kPa = livedata.CalibrationData.EPMRaw_kPa;
            model.CalibrationLiveData = calibration;

            var temperature = new NngGasTemperatureLiveData();
            temperature.PumpRPM = livedata.TemperatureData.PumpRPM;
            temperature.SensorValveTerminalTemperature = livedata.TemperatureData.SensorValveTerminalTemperature;
            model.TemperatureLiveData = temperature;
            return model;
        }

        /// <summary>
        /// 获取LiquidCircuit信息
        /// </summary>
        /// <returns></returns>
        private static NngLiquidCircuitInfo GetLiquidCircuitInfo()
        {
            // Each pressure is sent both in raw kPa and converted into the controller's current
            // unit. For example, a PML of 250 kPa with MPa selected gives PML_KPa 250 and PML
            // 0.25.
            NngLiquidCircuitInfo model = new NngLiquidCircuitInfo();

            var livedata = LiquidControlBoard.Instance.Livedata;

            model.PML_KPa = livedata.CtrlInformationData.ControlPMLPressure;
            model.PML = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.CtrlInformationData.ControlPMLPressure, ServiceManager.Controller.PressureUnit);
            model.PMH_KPa = livedata.CtrlInformationData.ControlPMHPressure;
            model.PMH = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.CtrlInformationData.ControlPMHPressure, ServiceManager.Controller.PressureUnit);
            model.Pin_KPa = livedata.PumpSourcePressure;
            model.Pin = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.PumpSourcePressure, ServiceManager.Controller.PressureUnit);
            model.Pctl_KPa = livedata.SuperchargeFrontPressure;
            model.Pctl = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.SuperchargeFrontPressure, ServiceManager.Controller.PressureUnit);
            model.VinL = livedata.CtrlInformationData.ControlValveVinL;
            model.VoutL = livedata.CtrlInformationData.ControlValveVoutL;
            model.VinH = livedata.CtrlInformationData.ControlValveVinH;
            model.VoutH = livedata.CtrlInformationData.ControlValveVoutH;
            model.OpenCloseValves = livedata.CtrlInformationData.OpenCloseValves;
            model.PumpOut = livedata.CtrlInformationData.PumpSourceOutput;
            model.PumpRpm = livedata.CtrlInformationData.PumpSpeed;
            model.PumpCurrent = livedata.CurrentData.PumpCurrent;
            model.PistonOut = livedata.CtrlInformationData.PistonOutput;
            model.PistonPos = livedata.PistonPosition;
            model.PistonRpm = livedata.CtrlInformationData.PistonSpeed;

            return model;
        }

        /// <summary>
        /// 获取Gas控制信息
        /// </summary>
        /// <returns></returns>
        private static NngGasControlInfo GetGasControlInfo()
        {
            // Unlike the gas board live data, S1 and S2 are converted into the display unit here.
            // The valve states and the vent ratio are copied as read.
            NngGasControlInfo model = new NngGasControlInfo();
            var livedata = GasControlBoard.Instance.Livedata;
            model.IsPumpAssemblySupport = GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
            model.S1 = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.PSupply_kPa, ServiceManager.Controller.PressureUnit);
            model.S2 = Xmas12.Core.PressureUnit.ConvertFromKPa(livedata.VSupply_kPa, ServiceManager.Controller.PressureUnit);
            model.VIn = livedata.VIn;
            model.VOut = livedata.VOut;
            model.Pump = livedata.PumpPWM;
            model.VVent = livedata.VVentState;
            model.V1 = livedata.V1State;
            model.V2 = livedata.V2State;
            model.V3 = livedata.V3State;
            model.V4 = livedata.V4State;
            model.V5 = livedata.V5State;
            model.V6 = livedata.V6State;
            model.IV = livedata.IVState;
            model.VExtVent = livedata.ExtVentValveOpenedRatio;
            return model;
        }

        /// <summary>
        /// 通过功能项先查对应的压力模块再获取模块类型的方式，来获取此控制功能项对应的压力模块类型
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static BoardPMType GetBoardPMTypeByFunctionItem(Xmas12.Business.Pressure.PressureFunctionalItem item)
        {
            // A null channel or module gives Unknown. Otherwise the module is compared with ==
            // against each module of the active board in turn, and the first match decides the
            // type.
            if (item.Channel == null || item.Channel.Module == null)
                return BoardPMType.Unknown;
            else if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // On liquid boards ATMRefModule maps to ATM. The external module counts only when
                // it is online, and only the one at index 0.
                if (item.Channel.Module == LiquidControlBoard.Instance.IPMH)
                    return BoardPMType.PMH;
                else if (item.Channel.Module == LiquidControlBoard.Instance.IPML)
                    return BoardPMType.PML;
                else if (item.Channel.Module == LiquidControlBoard.Instance.ATMRefModule)
                    return BoardPMType.ATM;
                else if (LiquidControlBoard.Instance.IsExternalModuleOnline && item.Channel.Module == LiquidControlBoard.Instance.ExternalModules[0])
                    return BoardPMType.ExtA;
                else
                    return BoardPMType.Unknown;
            }
            else
            {
                // On gas boards OuterBPM is reported as ATM and InnerBPM as BPM.
                if (item.Channel.Module == GasControlBoard.Instance.IPMH)
                    return BoardPMType.PMH;
                else if (item.Channel.Module == GasControlBoard.Instance.IPML)
                    return BoardPMType.PML;
                else if (item.Channel.Module == GasControlBoard.Instance.OuterBPM)
                    return BoardPMType.ATM;
                else if (item.Channel.Module == GasControlBoard.Instance.InnerBPM)
                    return BoardPMType.BPM;
                else if (GasControlBoard.Instance.IsExternalModuleOnline && item.Channel.Module == GasControlBoard.Instance.ExternalModules[0])
                    return BoardPMType.ExtA;
                else
                    return BoardPMType.Unknown;
            }
        }

        /// <summary>
        /// 获取重要用户关注的诊断列表
        /// </summary>
        /// <returns></returns>
        private static NngDiagnosisCollections GetImportanceUsersDiagnosis()
        {
            // Makes three passes over the live exceptions and ServiceManager.ExceptionDictionary.
            // It copies active important alarms into the shared dictionary, drops important
            // entries that are no longer active once they are acknowledged, and lists the active
            // important entries that are not acknowledged.
            NngDiagnosisCollections model = new NngDiagnosisCollections();
            var productFeature = MfrConfigManager.GetProductFeatureConfig();
            // 找到实时诊断里面的错误项(异常级别为严重或者更高级别的项)
            var exceptionList = IXVOTRA.BLL.Diagnosis.LiveDiagnosis.ExceptionMgr.ExceptionDictionary
                .Where(o => o.Value.ExceptionLevel >= Xmas12.Diagnosis.ExceptionLevel.Fault && o.Value.Loglevel
                    == Xmas12.Diagnosis.ExceptionLogLevel.Alarm && productFeature.ImportanceUsersDiagnosis.Contains(o.Key))
                .ToList();

            // 控制器同步
            foreach (var di in exceptionList)
            {
                // The indexer adds or overwrites. An entry therefore stays in the shared
                // dictionary after the live one clears, until the cleanup below removes it.
                ServiceManager.ExceptionDictionary[di.Key] = di.Value;
            }

            // 此项为补齐已确认项
            var confirmedDiagnosis = ServiceManager.ExceptionDictionary
                .Where(o => productFeature.ImportanceUsersDiagnosis.Contains(o.Key)
                && !exceptionList.Exists(t => o.Key == t.Key)).ToList();

            // 确认诊断不显示的逻辑：强确认闭锁错误码。 屏蔽逻辑：客户端给指令确认后，清除此错误项。
            foreach (var diag in confirmedDiagnosis)
            {
                // confirmedDiagnosis was copied with ToList, so Remove does not alter the sequence
                // being looped over. An entry leaves only when it is both inactive and in
                // IgnoreDiagnosisCode. Its code is then removed from the acknowledgement set too,
                // so the diagnosis shows again if it recurs later.
                if (ServiceManager.IgnoreDiagnosisCode.Contains(diag.Key))
                {
                    ServiceManager.ExceptionDictionary.Remove(diag.Key);
                    ServiceManager.IgnoreDiagnosisCode.Remove(diag.Key);
                }

            }

            // Only currently active entries are listed, so a cleared important alarm is not shown
            // even while the shared dictionary still holds it. For example, code A that is active
            // and acknowledged is skipped; once A clears, the loop above removes it from both
            // collections.
            foreach (var di in exceptionList)
            {
                // The filter above matched dictionary keys, whereas this check and the message use
                // Value.ErrorCode.
                if (di.Value != null && productFeature.ImportanceUsersDiagnosis.Contains(di.Value.ErrorCode))
                {
                    // 查看诊断是否确认
                    if (ServiceManager.IgnoreDiagnosisCode.Contains(di.Value.ErrorCode))
                    {
                        continue;
                    }

                    // 判断此错误码是否属于重要用户关注的诊断
                    if (productFeature.ImportanceUsersDiagnosis.Contains(di.Value.ErrorCode))
                    {
                        // Each entry is sent as TriggerType.Increased, with its parameters copied
                        // into a new list, or an empty list when Params is null.
                        model.DiagnosisList.Add(new NngDiagnosis
                        {
                            ExceptionCode = di.Value.ErrorCode,
                            ExceptionTriggerType = TriggerType.Increased,
                            Level = di.Value.ExceptionLevel,
                            ExceptionParams = di.Value.Params?.ToList() ?? new List<string>(),
                            ExceptionDateTime = di.Value.ExceptionDateTime
                        });
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// 获取普通用户关注的诊断列表
        /// </summary>
        /// <returns></returns>
        private static NngDiagnosisCollections GetCommonUserDiagnosis()
        {
            // Mirrors GetImportanceUsersDiagnosis for codes outside the importance list, except
            // that the output is read from the shared dictionary. A non-important alarm therefore
            // keeps being listed after it clears, until it is acknowledged.
            NngDiagnosisCollections model = new NngDiagnosisCollections();
            var productFeature = MfrConfigManager.GetProductFeatureConfig();
            // 找到实时诊断里面的错误项(异常级别为严重或者更高级别的项)
            var exceptionList = IXVOTRA.BLL.Diagnosis.LiveDiagnosis.ExceptionMgr.ExceptionDictionary
                .Where(o => o.Value.ExceptionLevel >= Xmas12.Diagnosis.ExceptionLevel.Fault && o.Value.Loglevel
                    == Xmas12.Diagnosis.ExceptionLogLevel.Alarm && !productFeature.ImportanceUsersDiagnosis.Contains(o.Key))
                .ToList();
            // 控制器同步
            foreach (var di in exceptionList)
            {
                // Runs after the importance pass of the same tick, so from here on the shared
                // dictionary holds entries of both groups.
                ServiceManager.ExceptionDictionary[di.Key] = di.Value;
            }

            // 此项为补齐已确认项
            var confirmedDiagnosis = ServiceManager.ExceptionDictionary
                .Where(o => !productFeature.ImportanceUsersDiagnosis.Contains(o.Key)
                && !exceptionList.Exists(t => o.Key == t.Key)).ToList();
            // 确认诊断不显示的逻辑：强确认闭锁错误码。 屏蔽逻辑：客户端给指令确认后，清除此错误项。
            foreach (var diag in confirmedDiagnosis)
            {
                // The same acknowledge-and-clear rule as for important codes: entries that are
                // inactive and acknowledged are dropped from both collections.
                if (ServiceManager.IgnoreDiagnosisCode.Contains(diag.Key))
                {
                    ServiceManager.ExceptionDictionary.Remove(diag.Key);
                    ServiceManager.IgnoreDiagnosisCode.Remove(diag.Key);
                }

            }

            // Iterates the shared dictionary rather than exceptionList, so entries that cleared
            // but are not yet acknowledged are included. For example, code B alarms and clears
            // without acknowledgement and is still listed every tick. After it is acknowledged,
            // the cleanup above removes it on the next tick.
            foreach (var di in ServiceManager.ExceptionDictionary)
            {
                if (di.Value != null)
                {
                    // Important codes are skipped by ErrorCode here, because the shared dictionary
                    // holds entries written by both passes.
                    if (productFeature.ImportanceUsersDiagnosis.Contains(di.Value.ErrorCode))
                    {
                        continue;
                    }
                    // 查看诊断是否确认
                    if (ServiceManager.IgnoreDiagnosisCode.Contains(di.Value.ErrorCode))
                    {
                        continue;
                    }
                    model.DiagnosisList.Add(new NngDiagnosis
                    {
                        ExceptionCode = di.Value.ErrorCode,
                        ExceptionTriggerType = TriggerType.Increased,
                        Level = di.Value.ExceptionLevel,
                        ExceptionParams = di.Value.Params?.ToList() ?? new List<string>(),
                        ExceptionDateTime = di.Value.ExceptionDateTime
                    });
                }
            }
            return model;
        }
        #endregion
    }
}
