/*
 * Drives a gas pressure controller board through one shared comm client. It is a lazily created
 * singleton. The constructor gives all seven pressure modules (two internal, one external, two
 * supply, two barometric) their own proxy dispatcher, each with a fixed proxy address. Initialize
 * reads a Normal live-data packet and brings the online modules up. StartDaemon then starts two
 * threads: one polls live data at a fixed interval and hands each packet over through
 * _InternalLiveData and _RunningWaitEvent. The other copies the packet into Livedata, handles
 * modules going online or offline, pushes pressures into the channels, and runs stability,
 * auto-zero, door damping, diagnosis and the update event. Changing the controlling module and the
 * pump exhaust process run as control tasks that read Livedata as the running thread refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xmas12.Business;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Business.PressureModule.Commands;
using Xmas12.Comm;
using Xmas12.Comm.Dispatcher;
using Xmas12.Core;
using Xmas12.Diagnosis;
using Xmas12.Log;
using Xmas12.Protocols.Ascii;

using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Dictionary;
using Xmas12.Platform.Aaeon;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// 气体控制板卡
    /// </summary>
    public class GasControlBoard : ControlBoard
    {

        /// <summary>
        /// Every dispatcher this class creates uses this proxy function code with the same 1.
        /// Modules differ only by proxy address: 129 IPMH, 130 IPML, 131 EPM, 133 outer barometric,
        /// 134 inner barometric, 135 positive supply, 136 vacuum supply.
        /// </summary>
        protected static ushort InnerPressureModuleProxyFunCode = 100;

        /// <summary>
        /// Built on first access, not when the type loads. It uses the same CommClient and the same
        /// 1 that each module dispatcher in this class is given.
        /// </summary>
        private static Lazy<GasControlCommands> _LazyCommands = new(() => new GasControlCommands(CommClient, 1));
        public static GasControlCommands Commands => _LazyCommands.Value;

        /// <summary>
        /// The constructor is private, so this Lazy holds the only instance. It is created on the
        /// first read of Instance.
        /// </summary>
        private static readonly Lazy<GasControlBoard> _Instance = new(() => new GasControlBoard());
        public static GasControlBoard Instance => _Instance.Value;

        public override IControlCommands ControlCommands => Commands;

        /// <summary>
        /// SetFeature replaces this default with one built from the reported firmware and hardware
        /// versions. Feature exposes whatever instance is current.
        /// </summary>
        public GasControlBoardFeature GasFeature { get; private set; } = new();
        public override ControlBoardFeature Feature => GasFeature;

        public override bool IsLiquidControl => false;

        public override ILiveData BoardLiveData => Livedata;

        /// <summary>
        /// Follows what the board last reported it is controlling.
        /// PressureTypeFromControlSettingParams instead follows the parameters last accepted by
        /// SetControlSettingParameters.
        /// </summary>
        public override PressureType PressureType => Livedata.CtrllingPressureType;

        public override PressureType PressureTypeFromControlSettingParams => ControlSettingParams.PressureType;

        /// <summary>
        /// Both over-range flags read the selected functional item of the supply modules' channels.
        /// They therefore depend on _SupplyModules keeping the positive module at index 0 and the
        /// vacuum module at index 1.
        /// </summary>
        public override bool IsPositiveSupplyPressureOverRange => PositiveSupplyPM.Channel.SelectedPressureFunctionalItem.IsOverRange;

        public override bool IsVaccumSupplyPressureOverRange => VaccumSupplyPM.Channel.SelectedPressureFunctionalItem.IsOverRange;

        /// <summary>
        /// 互斥锁，用于处理控制模块切换时的并发问题
        /// </summary>
        private Mutex _ControllingModuleChangeMutex = new Mutex();

        /// <summary>
        /// Functional item requested by SetControllingModuleRange while the board switches modules.
        /// InternalSetCurrentControllingModule applies it in place of the channel's selected item
        /// and then clears it to null. It is also cleared at once if the switch command or the
        /// control task cannot be started.
        /// </summary>
        private Xmas12.Business.Pressure.PressureFunctionalItem? _ChangeToThePressureFunctionalItem = null;

        /// <summary>
        /// The order comes from the constructor: index 0 is the positive supply module (135) and
        /// index 1 the vacuum supply module (136). PositiveSupplyPM and VaccumSupplyPM index into
        /// it directly.
        /// </summary>
        private List<TelveriaPressureModule> _SupplyModules = new List<TelveriaPressureModule>();
        /// <summary>
        /// Snapshot exposed through the Livedata property. The online-status handlers also receive
        /// it by ref.
        /// </summary>
        private GasBoardLiveData _Livedata = new();
        /// <summary>
        /// Latest packet written by the communicating thread and read by the running thread after
        /// _RunningWaitEvent fires. A packet of any live-data type lands here, not only Normal
        /// packets.
        /// </summary>
        private GasBoardLiveData _InternalLiveData;
        private GasBoardLiveDiagnosis _BoardLiveDiagnosis = new GasBoardLiveDiagnosis();

        /// <summary>
        /// Barometric modules are kept out of the internal and external lists, so they can never
        /// become the controlling module. The outer one is preferred over the inner one wherever an
        /// atmosphere reading is needed.
        /// </summary>
        private TelveriaPressureModule _OuterBPM = new TelveriaPressureModule("ATM", false);
        private TelveriaPressureModule _InnerBPM = new TelveriaPressureModule("BMP", true);
        private GasControlSettingParameters _ControlSettingParams = new GasControlSettingParameters();
        /// <summary>
        /// Target length of one communicating cycle in milliseconds. The time the live-data request
        /// took is subtracted before waiting.
        /// </summary>
        private int _CommunicationIntervalMilliseconds = 100;
        /// <summary>
        /// Gate at the end of every communicating cycle. Reset pauses polling, either from
        /// SuspendDaemon or after a failed connection check. Set resumes polling or lets the thread
        /// reach its exit check.
        /// </summary>
        private ManualResetEvent _SuspendEvent = new ManualResetEvent(false);
        /// <summary>
        /// Nothing in this class sets this event, so the WaitOne in OnCommunicating acts as a timed
        /// sleep.
        /// </summary>
        private AutoResetEvent _CommunicatingIntervalEvent = new AutoResetEvent(false);
        private Thread? _CommunicatingThread = null;
        private bool _IsExitCommunicatingThreadFlag = false;

        /// <summary>
        /// Auto-reset: it is set after each successful poll and releases OnRunning for one pass.
        /// StopDaemon also sets it so a blocked OnRunning can wake and see its exit flag.
        /// </summary>
        private AutoResetEvent _RunningWaitEvent = new AutoResetEvent(false);
        private Thread? _RunningThread = null;
        private bool _IsExitRunningThreadFlag = false;




        /// <summary>
        /// Each module gets its own dispatcher over the shared CommClient. Internal modules must be
        /// added as IPMH then IPML, because IPMH/IPML, OnRunning's status arrays and the board's
        /// module index all treat index 0 as high and 1 as low.
        /// </summary>
        private GasControlBoard() : base()
        {
            var ipmhModule = new TelveriaPressureModule("IPMH", true);
            // Address 129 is the base of the board's module index: SetControllingModuleRange sends
            // Address - 129, so IPMH is 0, IPML 1 and EPM 2.
            ipmhModule.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 129, true));
            ipmhModule.SetCommands(new TelveriaPressureModuleCommands(ipmhModule.Feature, ipmhModule.PMCommParams));
            _InternalModules.Add(ipmhModule);

            var ipmlModule = new TelveriaPressureModule("IPML", true);
            ipmlModule.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 130, true));
            ipmlModule.SetCommands(new TelveriaPressureModuleCommands(ipmlModule.Feature, ipmlModule.PMCommParams));
            _InternalModules.Add(ipmlModule);

            var epmModule = new TelveriaPressureModule("EPM", false);
            // 131 - 129 = 2. InternalSetCurrentControllingModule maps index 2 to
            // _ExternalModules[0], which is this module.
            epmModule.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 131, true));
            epmModule.SetCommands(new TelveriaPressureModuleCommands(epmModule.Feature, epmModule.PMCommParams));
            _ExternalModules.Add(epmModule);

            var pSupplyPressureModule = new TelveriaPressureModule("PSPM", true);
            pSupplyPressureModule.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 135, true));
            pSupplyPressureModule.SetCommands(new TelveriaPressureModuleCommands(pSupplyPressureModule.Feature, pSupplyPressureModule.PMCommParams));
            _SupplyModules.Add(pSupplyPressureModule);

            var vSupplyPressureModule = new TelveriaPressureModule("VSPM", true);
            vSupplyPressureModule.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 136, true));
            vSupplyPressureModule.SetCommands(new TelveriaPressureModuleCommands(vSupplyPressureModule.Feature, vSupplyPressureModule.PMCommParams));
            _SupplyModules.Add(vSupplyPressureModule);


            // GetForwardModule reaches the barometric modules by these addresses (133 outer, 134
            // inner), since the base lookup does not see them.
            _OuterBPM.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 133, true));
            _OuterBPM.SetCommands(new TelveriaPressureModuleCommands(_OuterBPM.Feature, _OuterBPM.PMCommParams));

            _InnerBPM.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 134, true));
            _InnerBPM.SetCommands(new TelveriaPressureModuleCommands(_InnerBPM.Feature, _InnerBPM.PMCommParams));
        }

        /// <summary>
        /// Connects if needed, reads the Normal live data and brings the modules up. A controlling module
        /// is chosen only when an internal module came online. The state becomes Initialized only
        /// on success.
        /// </summary>
        public override bool Initialize()
        {
            // ret stays true when the client is already open. Only a failed Connect prevents the
            // live-data read.
            var ret = true;
            if (!CommClient.IsOpen)
                ret = CommClient.Connect();

            if (ret)
            {
                GetSerialNumber(out string? serialNumber);
                // Only a Normal packet is requested here. If it fails, ret becomes false and
                // ConnectionStatus is left as it was.
                if (Commands.GetLiveData(GasBoardLiveDataType.Normal, out GasBoardLiveData liveData))
                {
                    // Assigning through the property also copies control status, target and
                    // progress into the base members. InitializeInternalModules then reads its
                    // online flags from this packet.
                    Livedata = liveData;
                    var isAnyModuleOnline = InitializeInternalModules();
                    // Barometric modules are brought up whether or not any internal module came
                    // online.
                    InitializeATMModule();
                    if (isAnyModuleOnline)
                    {
                        // The controlling module comes from the index the board reports. Manual
                        // range selection passes false so that a module change swaps the
                        // auto-range settings.
                        InternalSetCurrentControllingModule(RangeSelectionMode == RangeSelectionMode.Auto, Livedata.CurrentCtrlModuleIndex);
                    }
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }

            if (ret)
                ConnectionStatus = BoardConnectionStatus.Initialized;
            return ret;
        }

        /// <summary>
        /// Only stops the daemon threads and the control-task daemon. It returns true in every
        /// case.
        /// </summary>
        public override bool UnInitialize()
        {
            StopDaemon();
            return true;
        }

        public override void SetFeature(XVersion firmwareVersion, XVersion hardwareVersion)
        {
            // Marks the board as discovered; Initialize later advances this to Initialized.
            ConnectionStatus = BoardConnectionStatus.Discovered;
            // Called before Initialize. The new feature object replaces the previous one outright.
            GasFeature = new GasControlBoardFeature(firmwareVersion, hardwareVersion);
        }

        public override bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings)
        {
            // The argument is overwritten, so the board is always sent false for this flag,
            // whatever the caller passed.
            isAuto = false;
            // Refused while a control task runs or when the item is not attached to a module. Both
            // checks happen before the mutex is taken.
            if (IsControlTaskRunning || pFuncItem?.Channel?.Module == null)
                return false;

            // WaitOne(0) only tries to acquire, so a concurrent call returns false at once instead
            // of blocking. Every path after this point reaches ReleaseMutex on the same thread,
            // which a Mutex requires.
            if (!_ControllingModuleChangeMutex.WaitOne(0))
                return false;

            var ret = false;
            // When the item belongs to the module already in control, only the functional item
            // changes (else branch) and nothing is sent to the board.
            if (!ReferenceEquals(pFuncItem.Channel.Module, ControllingModule))
            {
                if (pFuncItem.Channel.Module is TelveriaPressureModule pm)
                {
                    // Stored before anything is sent, so OnRunning applies this item once the
                    // board reports the new module index.
                    _ChangeToThePressureFunctionalItem = pFuncItem;

                    var isInRange = false;
                    // Both range limits are converted to kPa before comparing. For example, a
                    // range of 0 to 200 kPa with Livedata.Pressure at 150 counts as in range, and
                    // the switch is sent directly without venting.
                    if (Livedata.Pressure >= PressureUnit.ConverttoKPa(pFuncItem.PRange.LRV, pFuncItem.PRange.PUnit)
                        && Livedata.Pressure <= PressureUnit.ConverttoKPa(pFuncItem.PRange.URV, pFuncItem.PRange.PUnit))
                    {
                        isInRange = true;
                    }

                    if (isInRange)
                    {
                        // Sends the board index derived from the proxy address. If the board
                        // refuses, the pending item is dropped.
                        if (Commands.SetControlPressureModule(isAuto, (byte)(pm.PMCommParams.Address - 129)))
                            ret = true;
                        else
                            _ChangeToThePressureFunctionalItem = null;
                    }
                    else
                    {
                        // Out of range: the switch runs as a control task that vents first, waits
                        // for pressure to fall below a limit, and only then changes modules.
                        var task = StartNewControlTask((ctrlTaskData) => //排气后切换控制模块
                        {
                            SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 0);
                            XResult xResult = XResult.Abort;
                            // Threshold in kPa chosen from the target item's inner range level.
                            double ventLimit_kPa = GetValueLimit_kPa_ForVenting(pFuncItem);

                            if (ControlCommands.SetToVent(ventSettings))
                            {
                                SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 10);
                                var isCancelReq = false;
                                int count = 0;
                                var ct = ctrlTaskData.CancellationTokenSource;
                                int waitMilleSeconds = 200;
                                int timeoutSeconds = 60;
                                // 60 * 1000 / 200 = 300 polls of about 200 ms, giving a vent
                                // timeout of roughly one minute.
                                int maxCount = timeoutSeconds * 1000 / waitMilleSeconds;

                                while (!ct.IsCancellationRequested)
                                {
                                    // The post-increment lets the count reach 301 before the vent
                                    // is declared failed.
                                    if (count++ > maxCount)
                                    {
                                        xResult = XResult.Failed_By_ControlModuleChange_Vent;
                                        break;
                                    }

                                    // Livedata is refreshed by the running thread, so this reads
                                    // the newest pressure on each poll.
                                    if (Livedata.Pressure <= ventLimit_kPa)
                                    {
                                        SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 70);
                                        break;
                                    }

                                    // The wait event doubles as the 200 ms pause. If it is
                                    // signalled, the task stops and neither the switch nor
                                    // SetToMeasure is sent.
                                    if (ctrlTaskData.WaitEvent.WaitOne(waitMilleSeconds))
                                    {
                                        isCancelReq = true;
                                        break;
                                    }

                                    // Progress runs from 10 to 70 over the timeout. With maxCount
                                    // 300, count 150 gives 10 + 150 * 60 / 300 = 40.
                                    SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 10 + count * 60 / maxCount);
                                }

                                // Reached whether the loop ended on the vent limit, on the timeout
                                // or on token cancellation. Only a signalled wait event skips the
                                // switch.
                                if (!isCancelReq)
                                {
                                    // One second is allowed after venting. The switch is sent only
                                    // if the wait event is not signalled during that time.
                                    if (!ctrlTaskData.WaitEvent.WaitOne(1000))
                                    {
                                        SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 90);
                                        if (Commands.SetControlPressureModule(isAuto, (byte)(pm.PMCommParams.Address - 129)))
                                        {
                                            // On success the targets are reset to a vent state
                                            // using the current atmosphere from
                                            // GetAtmosphere_kPa_Abs.
                                            TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
                                            xResult = XResult.Success;
                                        }
                                        // A further one-second pause before leaving vent. Its
                                        // result is ignored.
                                        ctrlTaskData.WaitEvent.WaitOne(1000);
                                    }
                                    else
                                    {
                                        isCancelReq = true;
                                    }
                                }

                                // Returns the board to measure unless a cancel was seen during the
                                // one-second waits.
                                if (!isCancelReq)
                                    ControlCommands.SetToMeasure();
                            }
                            else
                            {
                                xResult = XResult.Failed_By_ControlModuleChange_Vent;
                            }

                            // Progress 100 marks success and 105 marks failure or abort, the same
                            // marker SetGasPumpExhaustProcess uses.
                            if (XResult.IsSuccess(xResult))
                                SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 100);
                            else
                                SetControlRunningStatus(ControllerRunningStatus.CtrlModuleChanging, 105);

                            return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                        });

                        // A null task means the control task was not started, so the pending item
                        // is discarded. ret reports only that the task started, not that the
                        // switch succeeded.
                        if (task != null)
                            ret = true;
                        else
                            _ChangeToThePressureFunctionalItem = null;
                    }
                }
            }
            else
            {
                // Same module, so only the functional item changes, immediately and with no board
                // command.
                ControllingFunctionItem = pFuncItem;
                ret = true;
            }

            _ControllingModuleChangeMutex.ReleaseMutex();
            return ret;
        }

        /// <summary>
        /// Maps the target item's inner range level to a vent limit in kPa: LEVEL_2 to 1, LEVEL_3
        /// to 50, LEVEL_4 to 500, LEVEL_5 to 5000 and LEVEL_6 to 50000. Any other level, LEVEL_1
        /// included, falls to 0.1. For example, switching to a LEVEL_3 item vents until pressure is
        /// at or below 50.
        /// </summary>
        private double GetValueLimit_kPa_ForVenting(PressureFunctionalItem pFuncItem)
        {
            double limit;
            switch (pFuncItem.InnerRange.RangeLevel)
            {
                case PressueRangeLevel.LEVEL_2:
                    limit = 1;
                    break;
                case PressueRangeLevel.LEVEL_3:
                    limit = 50;
                    break;
                case PressueRangeLevel.LEVEL_4:
                    limit = 500;
                    break;
                case PressueRangeLevel.LEVEL_5:
                    limit = 5000;
                    break;
                case PressueRangeLevel.LEVEL_6:
                    limit = 50000;
                    break;
                default:
                    limit = 0.1;
                    break;
            }
            return limit;
        }

        /// <summary>
        /// Every assignment through this setter mirrors the packet's control status, target
        /// pressure and executing progress into base members. Writing _Livedata directly would skip
        /// that mirroring.
        /// </summary>
        public GasBoardLiveData Livedata
        {
            get => _Livedata;
            private set
            {
                _Livedata = value;
                Status_Original = _Livedata.CtrlStatus;
                TargetParams.InternalTargetPressure_kPa_FromLivedata = _Livedata.Target;
                ControlExecutingProgress_Original = (int)_Livedata.CtrlExecutingProgress;
            }
        }

        internal GasBoardLiveDiagnosis BoardLiveDiagnosis => _BoardLiveDiagnosis;


        /// <summary>
        /// 冲动力加压压力模块
        /// </summary>
        public TelveriaPressureModule IPMH => _InternalModules[0];
        /// <summary>
        /// 冲动力负压压力模块
        /// </summary>
        public TelveriaPressureModule IPML => _InternalModules[1];


        /// <summary>
        /// 外部压力模块
        /// </summary>
        public TelveriaPressureModule EPM => _ExternalModules[0];

        /// <summary>
        /// Read-only view of the two supply modules, positive first.
        /// </summary>
        public IReadOnlyList<TelveriaPressureModule> SupplyModules => _SupplyModules;

        /// <summary>
        /// 正压 气缸压力 压力模块
        /// </summary>
        public TelveriaPressureModule PositiveSupplyPM => _SupplyModules[0];

        /// <summary>
        /// 负压 气缸压力传感器
        /// </summary>
        public TelveriaPressureModule VaccumSupplyPM => _SupplyModules[1];

        public TelveriaPressureModule OuterBPM => _OuterBPM;

        public TelveriaPressureModule InnerBPM => _InnerBPM;

        /// <summary>
        /// 大气压参考压力模块
        /// </summary>
        public override TelveriaPressureModule ATMRefModule
        {
            // Falls back to the inner barometric module whenever the outer one is offline, even if
            // the inner one is offline too.
            get
            {
                if (_OuterBPM.IsOnline)
                    return _OuterBPM;
                else
                    return _InnerBPM;
            }
        }


        /// <summary>
        /// 控制参数
        /// </summary>
        internal GasControlSettingParameters ControlSettingParams
        {
            // Changed only by SetControlSettingParameters after the board accepts new parameters.
            get => _ControlSettingParams;
            private set => _ControlSettingParams = value;
        }

        /// <summary>
        /// Base lookup first, then the barometric and supply modules by proxy address. An unknown
        /// address, or a known module that is offline, yields null.
        /// </summary>
        public override TelveriaPressureModule? GetForwardModule(int address)
        {
            TelveriaPressureModule? pm = base.GetForwardModule(address);
            if (pm != null)
                return pm;

            switch (address)
            {
                case 133://OuterBPM
                    if (_OuterBPM.IsOnline)
                        pm = _OuterBPM;
                    break;
                case 134://InnerBPM
                    if (_InnerBPM.IsOnline)
                        pm = _InnerBPM;
                    break;
                case 135://pSupply
                    if (PositiveSupplyPM.IsOnline)
                        pm = PositiveSupplyPM;
                    break;
                case 136://vSupply
                    if (VaccumSupplyPM.IsOnline)
                        pm = VaccumSupplyPM;
                    break;
                default:
                    break;
            }
            return pm;
        }

        /// <summary>
        /// Board index 0 or 1 selects an internal module; 2 and above select an external module at
        /// index minus 2.
        /// </summary>
        private void InternalSetCurrentControllingModule(bool isAutoRange, byte ctrlModuleIndex)
        {
            TelveriaPressureModule? cm = null;
            // An internal index with no module in the list leaves cm null, and the controlling
            // module stays unchanged.
            if (ctrlModuleIndex < 2)
            {
                if (ctrlModuleIndex < _InternalModules.Count)
                {
                    cm = _InternalModules[ctrlModuleIndex];
                }
            }
            else
            {
                // Indexes past the last external module are clamped to it. With one external
                // module, index 4 becomes 2 and selects _ExternalModules[0].
                if (ctrlModuleIndex >= 2 + ExternalModules.Count)
                    ctrlModuleIndex = (byte)(2 + ExternalModules.Count - 1);
                cm = _ExternalModules[ctrlModuleIndex - 2];
            }

            if (cm != null)  //important
            {
                //如果2个模块来回切换，会有问题，因此要将后一个模块的手动换挡与自动换挡对应。
                var isModuleChanged = false;
                TelveriaPressureModule? _OldModule = null;
                if (ControllingModule != null)
                {
                    _OldModule = ControllingModule;
                    // isModuleChanged stays false on the first selection, when there is no
                    // previous module, so auto range is not touched then.
                    isModuleChanged = ControllingModule != cm;
                }

                ControllingModule = cm;
                // A functional item requested through SetControllingModuleRange wins over the
                // channel's own selection and is consumed here.
                if (_ChangeToThePressureFunctionalItem != null)
                {
                    ControllingFunctionItem = _ChangeToThePressureFunctionalItem;
                    _ChangeToThePressureFunctionalItem = null;
                }
                else
                {
                    ControllingFunctionItem = ControllingModule.Channel.SelectedPressureFunctionalItem;
                }

                if (isModuleChanged && !isAutoRange)  // important
                {
                    // In manual mode the module being left is returned to auto range and the new
                    // module's auto range is turned off. That way only the module in control
                    // follows the manual range choice.
                    _OldModule.Channel.SetIsAutoRangeEnabled(true);
                    cm.Channel.SetIsAutoRangeEnabled(false);
                }
            }
        }

        /// <summary>
        /// The local copy changes only after the board accepts the parameters. On failure the old
        /// parameters stay and false is returned.
        /// </summary>
        internal bool SetControlSettingParameters(GasControlSettingParameters ctrlSettingParams)
        {
            if (Commands.SetControlSettingParams(ctrlSettingParams))
            {
                ControlSettingParams = ctrlSettingParams;
                return true;
            }
            return false;
        }



        /// <summary>
        /// Read once per communicating cycle, so a new value takes effect from the next cycle.
        /// </summary>
        public int CommunicationMilliseconds
        {
            get => _CommunicationIntervalMilliseconds;
            set => _CommunicationIntervalMilliseconds = value;
        }
        /// <summary>
        /// The exit flags are cleared and the suspend gate opened before threads start. A thread is
        /// created only when its field is null, so a repeated call does not start duplicates.
        /// </summary>
        public override bool StartDaemon()
        {
            _IsExitCommunicatingThreadFlag = false;
            _SuspendEvent.Set();
            if (_CommunicatingThread == null)
            {
                _CommunicatingThread = new Thread(OnCommunicating);
                _CommunicatingThread.IsBackground = true;
                _CommunicatingThread.Priority = ThreadPriority.AboveNormal;
                _CommunicatingThread.Start();
            }

            _IsExitRunningThreadFlag = false;
            if (_RunningThread == null)
            {
                _RunningThread = new Thread(OnRunning);
                _RunningThread.IsBackground = true;
                _RunningThread.Start();
            }

            StartControlTaskDaemon();

            ConnectionStatus = BoardConnectionStatus.RunningWithStarted;
            return true;
        }

        /// <summary>
        /// Flags are raised first, then both events are set so blocked threads wake and see them.
        /// Each Join waits at most 100 ms, and the thread fields are cleared whether or not the
        /// threads have ended.
        /// </summary>
        public override bool StopDaemon()
        {
            StopPressureChangeCalculatorUpdateTimer();

            StopControlTaskDaemon();

            _IsExitCommunicatingThreadFlag = true;
            _SuspendEvent.Set();
            _IsExitRunningThreadFlag = true;
            _RunningWaitEvent.Set();
            _RunningThread?.Join(100);
            _RunningThread = null;
            _CommunicatingThread?.Join(100);
            _CommunicatingThread = null;

            ConnectionStatus = BoardConnectionStatus.RunningWithStopped;
            return true;
        }

        /// <summary>
        /// The communicating thread finishes its current cycle and then blocks on _SuspendEvent.
        /// With no new packets, OnRunning then blocks on _RunningWaitEvent.
        /// </summary>
        public override bool SuspendDaemon()
        {
            ConnectionStatus = BoardConnectionStatus.RunningWithSuspend;
            _SuspendEvent.Reset();
            return true;
        }

        /// <summary>
        /// Opens the gate so a communicating thread blocked at the end of its cycle continues
        /// polling.
        /// </summary>
        public override bool ResumeDaemon()
        {
            _SuspendEvent.Set();
            ConnectionStatus = BoardConnectionStatus.RunningWithStarted;
            return true;
        }

        private void OnCommunicating()
        {
            // Rotation counter for the live-data type. It is reset to 0 whenever
            // LiveDataRunningMode is 0.
            var liveDataRunintMode = 0;
            GasBoardLiveDataType type = GasBoardLiveDataType.Normal;
            var errorCount = 0;

            while (!_IsExitCommunicatingThreadFlag)
            {
                var beginTick = Environment.TickCount64;

                // LiveDataRunningMode 0 polls only Normal. Otherwise the counter steps 1 to 5 and
                // back to 0, so the types run Calibration, Voltage, Temperature, Current,
                // ControlInformation, Normal, one per cycle, with Normal once every six cycles.
                if (LiveDataRunningMode == 0)
                    liveDataRunintMode = 0;
                else
                {
                    liveDataRunintMode++;
                    if (liveDataRunintMode > 5)
                        liveDataRunintMode = 0;
                }

                switch (liveDataRunintMode)
                {
                    case 0:
                        type = GasBoardLiveDataType.Normal;
                        break;
                    case 1:
                        type = GasBoardLiveDataType.Calibration;
                        break;
                    case 2:
                        type = GasBoardLiveDataType.Voltage;
                        break;
                    case 3:
                        type = GasBoardLiveDataType.Temperature;
                        break;
                    case 4:
                        type = GasBoardLiveDataType.Current;
                        break;
                    case 5:
                        type = GasBoardLiveDataType.ControlInformation;
                        break;
                }
                // Any successful packet, whatever its type, becomes the next snapshot and wakes
                // OnRunning. errorCount counts consecutive failures only.
                if (Commands.GetLiveData(type, out GasBoardLiveData liveData))
                {
                    errorCount = 0;
                    _InternalLiveData = liveData;
                    _RunningWaitEvent.Set();
                }
                else
                {
                    errorCount = errorCount + 1;
                }

                // After five consecutive failures the error is logged and the connection checked.
                // If the check fails, the gate is reset, so the thread blocks at the end of this
                // cycle until ResumeDaemon or StopDaemon sets it.
                if (errorCount >= 5)
                {
                    errorCount = 0;
                    LogHelper.Error("Controller board communication failed count >= 5");

                    if (!CheckConnection(out XVersion ctrlBoardVersion, out string? ctrlBoardSN))
                    {
                        LogHelper.Error("Controller board is not connected");
                        _SuspendEvent.Reset();
                        ConnectionStatus = BoardConnectionStatus.RunningWithoutDiscovered;
                    }
                }

                var runningTicks = Environment.TickCount64 - beginTick;
                // For example, a 100 ms interval with a 30 ms request waits 70 ms. A 120 ms
                // request gives a negative value, which is clamped to 0 so the next cycle starts
                // at once.
                var needSleep = CommunicationMilliseconds - runningTicks;
                _CommunicatingIntervalEvent.WaitOne((int)(needSleep < 0 ? 0 : needSleep));

                // Passes straight through unless the daemon is suspended or the connection check
                // failed.
                _SuspendEvent.WaitOne();
            }
        }

        private void OnRunning()
        {
            // Pause after each pass. It limits processing to roughly ten passes a second, whatever
            // the polling rate.
            int delayMilleSeconds = 100;
            ulong counter = 0;

            // Started on this thread when processing begins. StopDaemon stops it.
            StartPressureChangeCalculatorUpdateTimer();
            PressureFunctionalItem? lastFItem = null;

            while (!_IsExitRunningThreadFlag)
            {
                // Auto-reset, so packets that arrive during a pass collapse into one wake-up and
                // only the latest _InternalLiveData is processed. StopDaemon's Set can allow one
                // more pass over the previous packet before the exit flag is seen.
                _RunningWaitEvent.WaitOne();
                GasBoardLiveData liveData = this._InternalLiveData;

                var isModuleChanged = false;
                var isControlStatusChanged = false;
                // Both comparisons use the previous snapshot, so they must run before Livedata is
                // overwritten on the next line.
                if (Livedata.CtrlStatus != liveData.CtrlStatus)
                    isControlStatusChanged = true;
                if (Livedata.IsCtrlModuleChanging != liveData.IsCtrlModuleChanging
                    || Livedata.CurrentCtrlModuleIndex != liveData.CurrentCtrlModuleIndex)
                    isModuleChanged = true;

                Livedata = liveData;

                // Switch handling uses the new snapshot's test signal level. It records action
                // data and plays a prompt only when the switch status changed.
                var isSwitchStatusChanged = UpdateSwitchStatus(Livedata.SwitchTestSignalLevel);

                if (isSwitchStatusChanged)
                {
                    UpdateSwitchActionData(
                        ControllingFunctionItem,
                        SwitchStatus,
                        Livedata.SwitchingValueType,
                        Livedata.SwitchActionValue,
                        Livedata.CtrllingPressureType);
                    SoundManager.SwitchActionPrompt();
                }

                // Runs when the board's module index or changing flag moved, or when the current
                // module is offline. While the board reports a change in progress, only the
                // changing event fires with false. Once it settles, the module is reselected from
                // the reported index and the event fires with true.
                if (isModuleChanged || !ControllingModule!.IsOnline)
                {
                    if (Livedata.IsCtrlModuleChanging)
                    {
                        TriggerOnControlModuleChangingEvent(false);
                    }
                    else
                    {
                        InternalSetCurrentControllingModule(RangeSelectionMode == RangeSelectionMode.Auto, Livedata.CurrentCtrlModuleIndex);
                        TriggerOnControlModuleChangingEvent(true);
                    }
                }

                #region 更新压力模块的压力值


                var newStatus = Livedata.BPMOuterOnline;
                // When the reported online state matches the module, the barometric reading is
                // pushed, even when both say offline. A mismatch runs the online or offline
                // transition instead, and no value is pushed on that pass.
                if (newStatus == _OuterBPM.IsOnline)
                {
                    _OuterBPM.Channel.SetProcessValues(PressureType.Absolute_Pressure, PressureUnit.kPa, Livedata.BPMPressure_kPa_Abs);
                }
                else
                {
                    OnATMModuleOnlineStatusChanging(_OuterBPM, newStatus);
                }

                newStatus = Livedata.BPMInnerOnline;
                if (newStatus == _InnerBPM.IsOnline)
                {
                    // The inner barometric module receives the shared BPM reading only when the
                    // outer one is offline. Otherwise it is given a fixed 100 kPa.
                    float value = 100;
                    if (!Livedata.BPMOuterOnline)
                        value = Livedata.BPMPressure_kPa_Abs;
                    _InnerBPM.Channel.SetProcessValues(PressureType.Absolute_Pressure, PressureUnit.kPa, value);
                }
                else
                {
                    OnATMModuleOnlineStatusChanging(_InnerBPM, newStatus);
                }


                // Index 0 is IPMH with HighPMPressure_kPa and proxy 129; index 1 is IPML with
                // LowPMPressure_kPa and proxy 130. This matches the order of _InternalModules.
                bool[] statuses = [Livedata.IPMHOnline, Livedata.IPMLOnline];
                float[] pressures = [Livedata.HighPMPressure_kPa, Livedata.LowPMPressure_kPa];

                var count = statuses.Length;
                var cnt = pressures.Length;
                for (var i = 0; i < count && i < cnt; i++)
                {
                    TelveriaPressureModule module = _InternalModules[i];
                    if (statuses[i] != module.IsOnline)
                    {
                        OnControlModuleOnlineStatusChanging(module, true, statuses[i], ref _Livedata, i == 0 ? (byte)(129) : (byte)(130));
                    }
                    else
                    {
                        // The controlling module is skipped here because it is updated further
                        // down from Livedata.Pressure. Offline modules receive no values.
                        if (module.IsOnline && (module != ControllingModule))
                        {
                            PressureChannel channel = module.Channel;

                            // Atmosphere comes from the outer barometric module if online, else
                            // the inner one if online, else a fixed 100 kPa.
                            if (_OuterBPM.IsOnline)
                            {
                                if (_OuterBPM.Channel.VarMgr.Ref.PV is TPressureVar tPV)
                                    channel.UpdateAtmosphere(tPV.Value, tPV.PUnit);
                            }
                            else
                            {
                                if (_InnerBPM.IsOnline)
                                {
                                    if (_InnerBPM.Channel.VarMgr.Ref.PV is TPressureVar iPV)
                                        channel.UpdateAtmosphere(iPV.Value, iPV.PUnit);
                                }
                                else
                                    channel.UpdateAtmosphere(100, PressureUnit.kPa);
                            }

                            var pitem = channel.SelectedPressureFunctionalItem;
                            // The channel's pressure type follows the type the board is
                            // controlling, keeping the item's unit and digits, before the value is
                            // set.
                            if (Livedata.CtrllingPressureType != pitem.PType)
                            {
                                channel.SetParameters(Livedata.CtrllingPressureType, pitem.PUnit, pitem.Digits);
                            }

                            channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, pressures[i]);
                        }
                    }
                }

                bool newSupplyPSensorStatus = Livedata.PSupplyOnline;
                // Values are pushed only when the module is online on both sides. Any other case,
                // including offline on both sides, goes to OnSupplyModuleOnlineStatusChangeing, so
                // an absent supply module is set to NONE and uninitialized on every pass.
                if (newSupplyPSensorStatus == PositiveSupplyPM.IsOnline && newSupplyPSensorStatus)
                {
                    PositiveSupplyPM.Channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.PSupply_kPa);
                }
                else
                {
                    OnSupplyModuleOnlineStatusChangeing(PositiveSupplyPM, newSupplyPSensorStatus);
                }

                bool newSupplyVSensorStatus = Livedata.VSupplyOnline;
                if (newSupplyVSensorStatus == VaccumSupplyPM.IsOnline && newSupplyVSensorStatus)
                {
                    VaccumSupplyPM.Channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.VSupply_kPa);
                }
                else
                {
                    OnSupplyModuleOnlineStatusChangeing(VaccumSupplyPM, newSupplyVSensorStatus);
                }

                // The external-module update runs only when exactly one external module exists.
                if (_ExternalModules.Count == 1)
                {
                    var module = _ExternalModules[0];
                    if (Livedata.EPMOnline == module.IsOnline)
                    {
                        if (module.IsOnline && module != ControllingModule)
                        {
                            PressureChannel channel = module.Channel;


                            if (_OuterBPM.IsOnline)
                            {
                                if (_OuterBPM.Channel.VarMgr.Ref.PV is TPressureVar tPV)
                                    channel.UpdateAtmosphere(tPV.Value, tPV.PUnit);
                            }
                            else
                            {
                                if (_InnerBPM.IsOnline)
                                {
                                    if (_InnerBPM.Channel.VarMgr.Ref.PV is TPressureVar iPV)
                                        channel.UpdateAtmosphere(iPV.Value, iPV.PUnit);
                                }
                                else
                                    channel.UpdateAtmosphere(100, PressureUnit.kPa);
                            }

                            var pitem = channel.SelectedPressureFunctionalItem;
                            if (Livedata.CtrllingPressureType != pitem.PType)
                            {
                                channel.SetParameters(Livedata.CtrllingPressureType, pitem.PUnit, pitem.Digits);
                            }
                            channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.ExtPMPressure_kPa);
                        }
                    }
                    else
                    {
                        // External transitions use proxy 131 and the external path. A module that
                        // ends up online has auto range turned back on.
                        OnControlModuleOnlineStatusChanging(module, false, Livedata.EPMOnline, ref _Livedata, 131);

                        if (module.IsOnline)
                            module.Channel.SetIsAutoRangeEnabled(true);
                    }
                }

                // ControllingModule is dereferenced here without a null check. Its pressure flows
                // through the Filtered, Tared, HeightCorrect and final reference variables.
                if (ControllingModule.IsOnline)
                {
                    PressureChannel channel = ControllingModule.Channel;
                    if (_OuterBPM.IsOnline)
                    {
                        if (_OuterBPM.Channel.VarMgr.Ref.PV is TPressureVar tPV)
                            channel.UpdateAtmosphere(tPV.Value, tPV.PUnit);
                    }
                    else
                    {
                        if (_InnerBPM.IsOnline)
                        {
                            if (_InnerBPM.Channel.VarMgr.Ref.PV is TPressureVar tPV)
                                channel.UpdateAtmosphere(tPV.Value, tPV.PUnit);
                        }
                        else
                            channel.UpdateAtmosphere(100, PressureUnit.kPa);
                    }
                    var pitem = channel.SelectedPressureFunctionalItem;
                    if (pitem != null)
                    {
                        if (Livedata.CtrllingPressureType != pitem.PType)
                        {
                            channel.SetParameters(Livedata.CtrllingPressureType, pitem.PUnit, pitem.Digits);
                        }

                        channel.SetProcessValues(
                                Livedata.CtrllingPressureType,
                                PressureUnit.kPa,
                                Livedata.Pressure);

                        // lastFItem starts null, so the first pass with a selected item always
                        // raises the changed event.
                        if (lastFItem != channel.SelectedPressureFunctionalItem)
                        {
                            TriggerOnControllingFunctionItemChangedEvent(channel.SelectedPressureFunctionalItem);
                            lastFItem = channel.SelectedPressureFunctionalItem;
                        }

                        // Each stage falls back to the value of the stage before it when its
                        // variable is missing. With none present, all four values equal
                        // Livedata.Pressure.
                        if (channel.VarMgr["Filtered"] is TPressureVar ftVar) FilteredPressure_kPa = ftVar.Value_kPa;
                        else FilteredPressure_kPa = Livedata.Pressure;

                        if (channel.VarMgr["Tared"] is TPressureVar tVar) TaredPressure_kPa = tVar.Value_kPa;
                        else TaredPressure_kPa = FilteredPressure_kPa;

                        if (channel.VarMgr["HeightCorrect"] is TPressureVar hcVar) HeightCorrectedPressure_kPa = hcVar.Value_kPa;
                        else HeightCorrectedPressure_kPa = TaredPressure_kPa;


                        if (channel.VarMgr.Ref.PV is TPressureVar finalVar) FinalPressure_kPa = finalVar.Value_kPa;
                        else FinalPressure_kPa = HeightCorrectedPressure_kPa;

                        // Gauge value for the venting stability check. When controlling absolute
                        // pressure it subtracts the barometric reading, so 180 kPa absolute with
                        // 100 kPa atmosphere gives 80.
                        FilteredPressure_kPa_G = Livedata.CtrllingPressureType == PressureType.Absolute_Pressure ? FilteredPressure_kPa - Livedata.BPMPressure_kPa_Abs : FilteredPressure_kPa;



                    }
                }
                else
                {
                    // With the controlling module offline, all four values take the raw pressure.
                    // FilteredPressure_kPa_G keeps its last value.
                    TaredPressure_kPa = HeightCorrectedPressure_kPa = FilteredPressure_kPa = FinalPressure_kPa = Livedata.Pressure;
                    FilteredPressure_kPa = TaredPressure_kPa;
                }
                #endregion

                #region 更新控制状态

                // Fires after the pressures are updated. It uses the status from the packet taken
                // at the top of this pass.
                if (isControlStatusChanged)
                {
                    TriggerOnControllingStatusChangedEvent(liveData.CtrlStatus);
                }

                #endregion


                #region  压力值稳定
                // Final pressure feeds the controlling stability check, gauge-filtered pressure
                // the venting check, and filtered pressure the shared zero check. OnStabilizing
                // runs after all three are fed.
                ControllingStability.Execute(FinalPressure_kPa);
                VentingStability.Execute(FilteredPressure_kPa_G);
                ZeroSharedStability.SetValue(FilteredPressure_kPa);
                OnStabilizing();
                #endregion


                #region  自动调零

                OnAutoZeroing();

                #endregion

                #region  开门缓控制处理

                OnFrontDoorDamping(Livedata.IsFrontDoorOpened);

                #endregion


                #region 诊断

                // Diagnosis runs on passes 0, 5, 10 and so on, roughly every half second at the
                // 100 ms pause plus wait time.
                if (counter % 5 == 0)
                    BoardLiveDiagnosis.Execute(this);

                #endregion


                #region  事件触发

                OnLivedataUpdating?.Invoke(this);
                #endregion

                counter++;
                Thread.Sleep(delayMilleSeconds);
            }
        }

        /// <summary>
        /// The setter acts only on a real change, adding abnormal entry 322 when the ranges
        /// mismatch and removing it when they no longer do.
        /// </summary>
        internal bool IsHPMAndLPMRangeMismatch
        {
            get => _IsHPMAndLPMRangeMismatch;

            private set
            {
                if (value == _IsHPMAndLPMRangeMismatch)
                {
                    return;
                }

                _IsHPMAndLPMRangeMismatch = value;
                if (value)
                {
                    ControlAbnormal.Add(GasDiagnosicException.GetPair(322));
                }
                else
                {
                    ControlAbnormal.Remove(322);
                }
            }
        }

        private bool _IsHPMAndLPMRangeMismatch = false;

        /// <summary>
        /// 控制模块联机状态改变
        /// </summary>
        /// <param name="pm"></param>
        /// <param name="isInternalModule"></param>
        /// <param name="isToOnline"></param>
        /// <param name="liveData"></param>
        private void OnControlModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isInternalModule, bool isToOnline, ref GasBoardLiveData liveData, byte proxyAddress)
        {
            // A module coming online gets a fresh dispatcher with its proxy address before
            // Initialize is tried. Internal modules use ExecuteFunc arguments 3 and 100, external
            // ones 1 and 500.
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                if (isInternalModule)
                {
                    if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                        pm.SetModuleStatus(Xmas12.Business.ModuleStatus.ONLINE);
                        // Only internal modules are added as controllable. The external path does
                        // not call AddControlableModule.
                        AddControlableModule(pm);
                        if (IPMH.IsOnline && IPML.IsOnline)
                        {
                            // A mismatch means the high module's upper range is below the low
                            // module's. For example, IPMH URV 100 kPa with IPML URV 200 kPa sets
                            // the flag.
                            if (IPMH.Channel.UnionRange.URV_kPa < IPML.Channel.UnionRange.URV_kPa)
                                IsHPMAndLPMRangeMismatch = true;
                            else
                                IsHPMAndLPMRangeMismatch = false;
                        }
                    }
                }
                else
                {
                    if (CppiCommands.ExecuteFunc(1, 500, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                        pm.SetModuleStatus(Xmas12.Business.ModuleStatus.ONLINE);
                        // The external module is seeded at once with the external pressure from
                        // the ref snapshot, using the type of its selected item's inner range.
                        pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, liveData.ExtPMPressure_kPa);
                    }
                }
            }
            else
            {
                // Losing the module that is in control while the board is controlling drops to
                // measure before the module is torn down.
                if (ReferenceEquals(ControllingModule, pm) && Status == ControllerRunningStatus.Control)
                    SetMeasure();

                pm.SetModuleStatus(Xmas12.Business.ModuleStatus.NONE);
                RemoveControlableModule(pm);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
                if (isInternalModule)
                    IsHPMAndLPMRangeMismatch = false;
            }
            // The status event fires in both directions, including when Initialize failed and the
            // module stayed offline.
            TriggerOnPressureModuleStatusChangedEvent(pm, isInternalModule, isToOnline);
        }

        private void OnATMModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isToOnline)
        {
            if (isToOnline)
            {

                // The proxy address follows which barometric module this is: 133 outer, 134 inner.
                byte proxyAddress = pm == _OuterBPM ? (byte)133 : (byte)134;
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                {
                    SoundManager.OnlinePrompt();
                    pm.Sounds = new(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm, SoundManager.OnlinePrompt, SoundManager.OfflinePrompt, null, null);
                    pm.SetModuleStatus(Xmas12.Business.ModuleStatus.ONLINE);
                }
            }
            else
            {
                // Losing either barometric module while controlling absolute pressure switches to
                // measure first.
                if (PressureType == PressureType.Absolute_Pressure && Status == ControllerRunningStatus.Control)
                    SetMeasure();

                pm.SetModuleStatus(Xmas12.Business.ModuleStatus.NONE);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            TriggerOnATMModuleStatusChangedEvent(pm, isToOnline);
        }

        /// <summary>
        /// Supply transitions only set the module status and initialize or uninitialize. They raise
        /// no event and play no sound.
        /// </summary>
        private void OnSupplyModuleOnlineStatusChangeing(TelveriaPressureModule pm, bool isOnline)
        {
            if (isOnline)
            {
                byte proxyAddress = pm == PositiveSupplyPM ? (byte)135 : (byte)136;
                pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, true));
                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    pm.SetModuleStatus(Xmas12.Business.ModuleStatus.ONLINE);
            }
            else
            {
                pm.SetModuleStatus(Xmas12.Business.ModuleStatus.NONE);
                pm.UnInitialize();
            }
        }

        /// <summary>
        /// Returns true once any internal module ends up online. Modules the packet reports offline
        /// are left untouched.
        /// </summary>
        private bool InitializeInternalModules()
        {
            var success = true;
            var isAtLeast1PMOnline = false;
            var pmstatuses = Livedata.IPMOnlineStatuses;
            var count = pmstatuses.Length;
            for (int i = 0; i < count && i < InternalModules.Count; i++)
            {
                var status = pmstatuses[i];
                var pm = InternalModules[i];
                if (status)
                {
                    // Uses the address the constructor stored for each module, 129 or 130.
                    OnControlModuleOnlineStatusChanging(pm, true, status, ref _Livedata, pm.PMCommParams.Address);

                    if (pm.IsOnline)
                        isAtLeast1PMOnline |= success;
                }
            }
            return isAtLeast1PMOnline;
        }


        /// <summary>
        /// Only modules reported online are brought up. The outer one is handled before the inner
        /// one.
        /// </summary>
        private void InitializeATMModule()
        {
            var status = Livedata.BPMOuterOnline;
            if (status)
            {
                OnATMModuleOnlineStatusChanging(_OuterBPM, status);
            }

            status = Livedata.BPMInnerOnline;
            if (status)
            {
                OnATMModuleOnlineStatusChanging(_InnerBPM, status);
            }
        }

        /// <summary>
        /// 气体处理
        /// </summary>
        /// <returns></returns>
        public bool SetGasPumpExhaustProcess()
        {
            // ret only tells whether the control task was started. The outcome arrives as the
            // task's ControlTaskResult, with progress 100 on success and 105 on failure or abort.
            var ret = false;
            int process = 0;
            // The status is set to ProcessTest at 0 before the task is started, even if starting
            // fails.
            SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);

            var task = StartNewControlTask((ctrlTaskData) => //排气处理
            {
                XResult xResult = XResult.Abort;

                // First step: only the vent bit (0x01) with all three outputs at 0. If the board
                // refuses, the task fails straight away.
                if (!Commands.SetToManualControlMode(0, 0, 0, ConvetValveStates(true, false, false, false, false, false, false, false)))
                {
                    xResult = XResult.Failed_By_Execute;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                // Two-second settle. A signalled wait event aborts the task.
                var isCancelReq = ctrlTaskData.WaitEvent.WaitOne(2000);
                if (isCancelReq)
                {
                    xResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                var ct = ctrlTaskData.CancellationTokenSource;

                //准备建压
                process = 10;
                SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);

                float pwm = 0;
                double lastSupPressureValue = Livedata.PSupply_kPa;
                // IPMH's upper range in kPa. Both ramps raise their output only while the high
                // module reads below 90% of this.
                var targetPressureValue = PressureUnit.ConverttoKPa(IPMH.Channel.Range.URV, IPMH.Channel.PUnit);
                var targetPressureValueLRV = PressureUnit.ConverttoKPa(IPMH.Channel.Range.LRV, IPMH.Channel.PUnit);

                int waitMilleSeconds = 300;
                float pSupplyValue = 0;
                int cnt = 0;
                // Reference reading for the supply: 100 when controlling absolute pressure,
                // otherwise 0. Each loop ends when its supply reading lands within 5 kPa either
                // side of it.
                if (Livedata.CtrllingPressureType == PressureType.Absolute_Pressure)
                {
                    pSupplyValue = 100;
                }
                while (true)
                {
                    // At most 21 attempts of about 300 ms each, roughly 6 s, before the stage
                    // aborts.
                    if (cnt > 20)
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    //下降趋于平缓，增加pwm
                    if ((Livedata.HighPMPressure_kPa < targetPressureValue * 0.9) && (lastSupPressureValue * 0.9 < Livedata.PSupply_kPa))
                    {
                        pwm += 0.1f;
                        if (pwm >= 1)
                            pwm = 1;
                    }

                    if (!(Commands.SetToManualControlMode(pwm, 0, 0, ConvetValveStates(true, false, false, false, false, false, false, false))))
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    isCancelReq = ctrlTaskData.WaitEvent.WaitOne(waitMilleSeconds);
                    if (isCancelReq)
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    // Exclusive band: with a reference of 0, readings strictly between -5 and 5
                    // end the loop.
                    if (Livedata.PSupply_kPa > pSupplyValue - 5 && Livedata.PSupply_kPa < pSupplyValue + 5)
                    {
                        break;
                    }
                    // A full first output with the supply within ±10% of the last reading counts
                    // as a plateau and also ends the loop.
                    if (pwm >= 1 && Livedata.PSupply_kPa > lastSupPressureValue * 0.9 && Livedata.PSupply_kPa < lastSupPressureValue * 1.1)
                    {
                        break;
                    }

                    lastSupPressureValue = Livedata.PSupply_kPa;

                    cnt += 1;
                    // Progress rises by 5 per cycle in this stage and is capped at 50.
                    process += 5;
                    if (process > 50)
                        process = 50;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);
                }
                // After the loop the first output is forced to full, then held for one second.
                if (!Commands.SetToManualControlMode(1, 0, 0, ConvetValveStates(true, false, false, false, false, false, false, false)))
                {
                    xResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                isCancelReq = ctrlTaskData.WaitEvent.WaitOne(1000);
                if (isCancelReq)
                {
                    xResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                process = 50;
                SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);

                //打开负压阀，准备建压
                cnt = 0;
                float m = 0;
                double lastVpm = Livedata.VSupply_kPa;
                while (true)
                {
                    if (cnt > 20)
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    //下降趋于平缓，增加pwm
                    if ((Livedata.HighPMPressure_kPa < targetPressureValue * 0.9) && (Livedata.VSupply_kPa * 0.9 > lastVpm))
                    {
                        m += 0.1f;
                        if (m >= 1)
                            m = 1;
                    }

                    if (!(Commands.SetToManualControlMode(1, m, 0, ConvetValveStates(true, false, false, true, false, false, false, false))))
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    isCancelReq = ctrlTaskData.WaitEvent.WaitOne(waitMilleSeconds);
                    if (isCancelReq)
                    {
                        xResult = XResult.Abort;
                        SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                        return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                    }

                    if (Livedata.VSupply_kPa > pSupplyValue - 5 && Livedata.VSupply_kPa < pSupplyValue + 5)
                    {
                        break;
                    }
                    // The plateau check compares the positive supply against lastSupPressureValue,
                    // the value the first loop left behind, which this loop does not update.
                    if (m >= 1 && Livedata.PSupply_kPa > lastSupPressureValue * 0.9 && Livedata.PSupply_kPa < lastSupPressureValue * 1.1)
                    {
                        break;
                    }
                    lastVpm = Livedata.VSupply_kPa;

                    cnt += 1;
                    process += 5;
                    // Progress in this stage continues from 50 in steps of 5 and is capped at 90.
                    if (process > 90)
                        process = 90;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);
                }
                // Both outputs go to full with the same valve pattern, held for one second before
                // reporting success.
                if (!Commands.SetToManualControlMode(1, 1, 0, ConvetValveStates(true, false, false, true, false, false, false, false)))
                {
                    xResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                isCancelReq = ctrlTaskData.WaitEvent.WaitOne(1000);
                if (isCancelReq)
                {
                    xResult = XResult.Abort;
                    SetControlRunningStatus(ControllerRunningStatus.ProcessTest, 105);
                    return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
                }

                process = 100;
                SetControlRunningStatus(ControllerRunningStatus.ProcessTest, process);

                xResult = XResult.Success;
                return new ControlTaskResult(ctrlTaskData.TaskId, xResult);
            });

            if (task != null)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Packs the eight valve flags into one byte: vent is bit 0 (0x01) and v1 to v7 are bits 1
        /// to 7. For example, vent and v3 give 0x01 | 0x08 = 0x09.
        /// </summary>
        private byte ConvetValveStates(bool vent, bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool v7)
        {
            byte state = 0;
            if (vent)
                state |= 0x01;
            if (v1)
                state |= 0x02;
            if (v2)
                state |= 0x04;
            if (v3)
                state |= 0x08;
            if (v4)
                state |= 0x10;
            if (v5)
                state |= 0x20;
            if (v6)
                state |= 0x40;
            if (v7)
                state |= 0x80;
            return state;
        }
    }
}
