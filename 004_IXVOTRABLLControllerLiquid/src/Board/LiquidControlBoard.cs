/*
 * Runs a liquid (hydraulic) pressure controller board as one lazily created instance. The
 * constructor binds two internal modules, one external module and an atmosphere reference module
 * to proxy dispatchers on the shared comm client, each at its own address. Initialize connects,
 * reads a first Normal live-data frame and brings online modules up; StartDaemon then runs a
 * communication thread that polls live data into _InternalLiveData and signals a processing
 * thread. The processing thread copies each frame into Livedata, handles module online changes,
 * derives the pressure values and raises events. Control tasks (reciprocation, accumulator check,
 * auxiliary suction) step valves and setpoints, poll Livedata and stop early when their wait
 * handle is signalled.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter;
using Xmas12.Platform.Aaeon;
using Xmas12.Business;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Business.PressureModule.Commands;
using Xmas12.Comm.Dispatcher;
using Xmas12.Core;
using Xmas12.Protocols.Ascii;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class LiquidControlBoard : ControlBoard
    {
        /// <summary>
        /// Every AsciiWithCppiProxyDispatcher in this class gets this function code, so all module
        /// traffic goes through the board's CommClient the same way; only the proxy address differs
        /// (129, 130, 131 or 133).
        /// </summary>
        protected static ushort InnerPressureModuleProxyFunCode = 0x0015;

        #region 静态成员

        /// <summary>液压控制器控制命令集。
        /// </summary>
        public static LiquidControlCommands Commands => _LazyCommands.Value;
        /// <summary>
        /// Built on first access to Commands, on the same CommClient as the module dispatchers;
        /// Lazy&lt;T&gt; in its default mode creates the instance once even if several threads ask
        /// at the same time.
        /// </summary>
        private static Lazy<LiquidControlCommands> _LazyCommands = new Lazy<LiquidControlCommands>(() =>
                new LiquidControlCommands(CommClient, 0x0001));

        /// <summary>液压控制器单例对象。
        /// </summary>
        public static LiquidControlBoard Instance => _Instance.Value;
        /// <summary>
        /// The constructor is private, so this Lazy is the only way an instance is made, and
        /// Instance always returns the same board.
        /// </summary>
        private static readonly Lazy<LiquidControlBoard> _Instance = new Lazy<LiquidControlBoard>(() => new LiquidControlBoard());
        #endregion

        #region 字段

        /// <summary>
        /// NaN means no accumulator reading has been taken yet; IsAccumulatorCheckRequired treats
        /// NaN as needing a check.
        /// </summary>
        private double _AccumulatorPressure_kPa = double.NaN;
        /// <summary>
        /// Guards SetControllingModuleRange. It is taken with WaitOne(0), so a second concurrent
        /// request fails at once instead of waiting.
        /// </summary>
        private Mutex _ControllingModuleChangeMutex = new Mutex(false);
        /// <summary>
        /// Pending target for a module switch. SetControllingModuleRange sets it before sending the
        /// range command, and InternalSetCurrentControllingModule uses it and clears it once the
        /// board reports the new module index.
        /// </summary>
        private PressureFunctionalItem _ChangeToThePressureFunctionalItem = null;
        /// <summary>
        /// Backing field of Livedata. It is also passed by ref to the online-status handlers so
        /// they can read the current frame.
        /// </summary>
        private LiquidBoardLiveData _Livedata = default;
        private LiquidBoardLiveDiagnosis _BoardLiveDiagnosis = new LiquidBoardLiveDiagnosis();
        /// <summary>
        /// Stays Empty until SetControlSettingParameters gets the board to accept a parameter set.
        /// </summary>
        private LiquidControlSettingParameters _ControlSettingParams = LiquidControlSettingParameters.Empty;
        #endregion

        #region 构造函数

        /// <summary>
        /// Call order matters for each module: SetCommParams comes before SetCommands, because the
        /// command set is built from the module's PMCommParams. Addresses are 129 for IPMH, 130 for
        /// IPML, 131 for the external module and 133 for the atmosphere module.
        /// </summary>
        private LiquidControlBoard()
        {
            var ipmh = new TelveriaPressureModule("IPMH", true);
            ipmh.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 129, encapsulationByCppi: true));
            ipmh.SetCommands(new TelveriaPressureModuleCommands(ipmh.Feature, ipmh.PMCommParams));
            // List order is load-bearing: IPMH must be at index 0 and IPML at index 1. The
            // IPMH/IPML properties, the board module index mapping and the online-status loop in
            // OnRunning all index _InternalModules this way.
            _InternalModules.Add(ipmh);

            var ipml = new TelveriaPressureModule("IPML", true);
            ipml.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 130, encapsulationByCppi: true));
            ipml.SetCommands(new TelveriaPressureModuleCommands(ipml.Feature, ipml.PMCommParams));
            _InternalModules.Add(ipml);

            var epm = new TelveriaPressureModule("EPM", false);
            epm.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 131, encapsulationByCppi: true));
            epm.SetCommands(new TelveriaPressureModuleCommands(epm.Feature, epm.PMCommParams));
            // The single external module sits at ExternalModules[0], which the board reports as
            // module index 2.
            _ExternalModules.Add(epm);

            // _ATMRefModule comes from a field initializer, which runs before this constructor
            // body, so it already exists here. It is kept out of both module lists.
            _ATMRefModule.SetCommParams(new PMCommParams(
                new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 133, encapsulationByCppi: true));
            _ATMRefModule.SetCommands(new TelveriaPressureModuleCommands(_ATMRefModule.Feature, _ATMRefModule.PMCommParams));
        }
        #endregion

        #region 属性

        /// <summary>蓄能器压力值更新事件。
        /// </summary>
        public event Action<double> OnAccumulatorPressureUpdatingEvent = null;

        /// <summary>液压特征（特性对象）
        /// </summary>
        public LiquidControlBoardFeature LiquidFeature { get; private set; } = new LiquidControlBoardFeature();

        /// <summary>蓄能器压力值，单位kPa。
        /// </summary>
        public double AccumulatorPressure_kPa
        {
            // Returns the last stored value, or NaN if none has been set.
            get => _AccumulatorPressure_kPa;
            // Stores the value and stamps the update time on the caller's thread. It then queues
            // the data-store write and the event on the thread pool, so subscribers run on a pool
            // thread. The event receives whatever the field holds when the task runs.
            private set
            {
                _AccumulatorPressure_kPa = value;

                AccumulatorPressure_UpdateDatetime = DateTime.Now;
                Task.Run(() =>
                {
                    DataManager.WriteAccumulatorData(value, AccumulatorPressure_UpdateDatetime);
                    OnAccumulatorPressureUpdatingEvent?.Invoke(_AccumulatorPressure_kPa);
                });
            }
        }

        /// <summary>蓄能器压力值是否处于工作范围内？
        /// </summary>
        public bool AccumulatorPressureInWorkRange => AccumulatorPressure_kPa >= LiquidFeature.Accumulator_Working_LowLimitkPa &&
                                                AccumulatorPressure_kPa <= LiquidFeature.Accumulator_Working_HighLimitkPa;

        /// <summary>蓄能器压力值是否处于充气范围内？
        /// </summary>
        public bool AccumulatorInInflationRange => AccumulatorPressure_kPa >= LiquidFeature.Accumulator_Inflating_LowLimitkPa &&
                                                    AccumulatorPressure_kPa <= LiquidFeature.Accumulator_Inflating_HighLimitkPa;

        /// <summary>判断处于[工作中]的蓄能器是否压力太低？
        /// </summary>
        public bool Accumulator_Working_PressureIsTooLow => AccumulatorPressure_kPa < LiquidFeature.Accumulator_Working_LowLimitkPa;

        /// <summary>蓄能器压力数据的更新时间。
        /// </summary>
        public DateTime AccumulatorPressure_UpdateDatetime { get; private set; }

        /// <summary>蓄能器是否需要检查？
        /// </summary>
        public bool IsAccumulatorCheckRequired
        {
            // Decision order: NaN always needs a check. A reading outside the working limits
            // returns false. A reading inside them needs a check only once the configured interval
            // has passed. Example: interval 24 h, in-range reading last updated 30 h ago gives
            // true; updated 2 h ago gives false.
            get
            {
                if (double.IsNaN(AccumulatorPressure_kPa))
                    return true;

                // Feature is LiquidFeature, so this is false only if that object has been replaced
                // by null; in that case no check is requested.
                if (Feature != null)
                {
                    if (AccumulatorPressure_kPa < LiquidFeature.Accumulator_Working_LowLimitkPa ||
                        AccumulatorPressure_kPa > LiquidFeature.Accumulator_Working_HighLimitkPa)
                        return false;

                    if ((DateTime.Now - AccumulatorPressure_UpdateDatetime).TotalHours >= LiquidFeature.Accumulator_Checking_TimeIntervalHours)
                        return true;
                }
                return false;
            }
        }
        #endregion

        #region 虚属性重写

        /// <summary>控制命令集。
        /// </summary>
        public override IControlCommands ControlCommands => Commands;

        /// <summary>
        /// SetFeature replaces LiquidFeature, so the accumulator limits and check interval read
        /// above come from the most recent firmware and hardware versions.
        /// </summary>
        public override ControlBoardFeature Feature => LiquidFeature;

        public override bool IsLiquidControl => true;

        public override ILiveData BoardLiveData => Livedata;

        /// <summary>
        /// Comes from the latest live-data frame. It can differ from
        /// PressureTypeFromControlSettingParams until the board applies the last accepted settings.
        /// </summary>
        public override PressureType PressureType => Livedata.CtrllingPressureType;

        /// <summary>
        /// Taken from the cached settings, which SetControlSettingParameters updates only after the
        /// board accepts them.
        /// </summary>
        public override PressureType PressureTypeFromControlSettingParams => ControlSettingParams.PressureType;
        #endregion

        #region 虚方法重写

        /// <summary>初始化控制板。
        /// </summary>
        /// <returns></returns>
        public override bool Initialize()
        {
            // Returns true only if the connection is open (or opened here) and a Normal live-data
            // frame was read. Only then is the status set to Initialized.
            bool ret = true;
            if (!CommClient.IsOpen)
            {
                ret = CommClient.Connect();
            }

            if (ret)
            {
                // The serial number read here is not used further in this method.
                GetSerialNumber(out string serialNumber);

                // This first frame seeds Livedata before the daemons start. The module online
                // flags read by InitializeInternalModules and InitializeATMModule come from it.
                if (Commands.GetLiveData(LiquidBoardLiveDataType.Normal, out var liveData))
                {
                    // Assigning through the property, not the field, also copies status, target
                    // and progress into the base-class fields.
                    Livedata = liveData;

                    // True if at least one internal module ended up online; the controlling module
                    // is chosen only in that case.
                    bool ipmOnline = InitializeInternalModules();
                    InitializeATMModule();

                    if (ipmOnline)
                    {
                        // Uses the module index the board reports in the first frame, so the host
                        // starts with the same controlling module as the board.
                        InternalSetCurrentControllingModule(false, Livedata.CurrentCtrlModuleIndex);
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
        /// Only stops the daemon threads and timers; the CommClient connection is left as it is.
        /// </summary>
        public override bool UnInitialize()
        {
            StopDaemon();
            return true;
        }

        /// <summary>设置控制板特性。
        /// </summary>
        /// <param name="firmwareVersion">固件版本</param>
        /// <param name="hardwareVersion">硬件版本</param>
        public override void SetFeature(XVersion firmwareVersion, XVersion hardwareVersion)
        {
            // Marks the board as Discovered and rebuilds the feature. Any earlier LiquidFeature
            // instance and its limits are dropped.
            ConnectionStatus = BoardConnectionStatus.Discovered;
            LiquidFeature = new LiquidControlBoardFeature(firmwareVersion, hardwareVersion);
        }

        /// <summary>
        /// Rejected while a control task runs, when the target item has no module, or when another
        /// switch holds the mutex. Switching to another module only sends the request to the board.
        /// The actual switch happens later, when OnRunning sees the board's module index change.
        /// Choosing an item on the current module takes effect at once.
        /// </summary>
        public override bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings)
        {
            if (IsControlTaskRunning || pFuncItem?.Channel?.Module == null)
                return false;

            //考虑控制通道（可能为外接传感器时）
            if (!_ControllingModuleChangeMutex.WaitOne(0))//不阻塞
                return false;

            bool ret = false;
            if (pFuncItem.Channel.Module != ControllingModule)
            {
                if (pFuncItem.Channel.Module is TelveriaPressureModule module)
                {
                    _ChangeToThePressureFunctionalItem = pFuncItem;
                    // The board index is the proxy address minus 129: IPMH 129 gives 0, IPML 130
                    // gives 1, the external module 131 gives 2. This matches the index mapping in
                    // InternalSetCurrentControllingModule.
                    if (Commands.SetControlModuleRange(false, (byte)(module.PMCommParams.Address - 129)))
                    {
                        ret = true;
                    }
                    else
                    {
                        // Cleared on a rejected command so that a later switch started by the
                        // board does not pick up a stale item.
                        _ChangeToThePressureFunctionalItem = null;
                    }
                }
            }
            else
            {
                ControllingFunctionItem = pFuncItem;
                ret = true;
            }

            // Released on every path that got past WaitOne(0), including the rejected command.
            _ControllingModuleChangeMutex.ReleaseMutex();
            return ret;
        }
        #endregion

        #region 实时数据及诊断信息

        /// <summary>实时数据
        /// </summary>
        public LiquidBoardLiveData Livedata
        {
            // Set from Initialize and from the running thread once per processed frame.
            get => _Livedata;
            // Each new frame is mirrored into the base-class status, internal target pressure and
            // execution progress, so base-level properties follow the board without further calls.
            private set
            {
                _Livedata = value;

                Status_Original = _Livedata.CtrlStatus;
                TargetParams.InternalTargetPressure_kPa_FromLivedata = _Livedata.Target;
                ControlExecutingProgress_Original = (int)_Livedata.CtrlExecutingProgress;
            }
        }

        /// <summary>板卡实时数据诊断
        /// </summary>
        internal LiquidBoardLiveDiagnosis BoardLiveDiagnosis => _BoardLiveDiagnosis;
        #endregion

        #region 压力模块

        /// <summary>高精度（真空）压力模块
        /// </summary>
        public TelveriaPressureModule IPMH => _InternalModules[0];

        /// <summary>低精度（差压）压力模块
        /// </summary>
        public TelveriaPressureModule IPML => _InternalModules[1];

        /// <summary>大气压力模块
        /// </summary>
        public override TelveriaPressureModule ATMRefModule => _ATMRefModule;
        /// <summary>
        /// Not in either module list, so the base address lookup does not find it; GetForwardModule
        /// handles its address 133 separately.
        /// </summary>
        private TelveriaPressureModule _ATMRefModule = new TelveriaPressureModule("ATM", true);
        #endregion

        internal LiquidControlSettingParameters ControlSettingParams
        {
            get => _ControlSettingParams;
            private set => _ControlSettingParams = value;
        }

        /// <summary>
        /// Tries the base lookup first. Address 133 returns the atmosphere module only while it is
        /// online. Any other unmatched address leaves the base result, so the caller gets null.
        /// </summary>
        public override TelveriaPressureModule GetForwardModule(int address)
        {
            var result = base.GetForwardModule(address);
            if (result != null)
                return result;
            switch (address)
            {
                case 133:
                    if (_ATMRefModule.IsOnline)
                        result = _ATMRefModule;
                    break;
            }
            return result;
        }

        #region 私有方法

        /// <summary>内部设定当前通道控制模块。
        /// </summary>
        /// <param name="isAutoRange">是否自动量程模式？（针对IPM、EPM）</param>
        /// <param name="ctrlModuleIndex">控制模块索引</param>
        private void InternalSetCurrentControllingModule(bool isAutoRange, byte ctrlModuleIndex)
        {
            // Board index mapping: 0 and 1 select internal modules; 2 and above select
            // ExternalModules[index - 2], clamped to the last external module. Example with one
            // external module: index 5 is clamped to 2 and selects ExternalModules[0]. An internal
            // index beyond the list leaves the controlling module unchanged.
            TelveriaPressureModule module = null;
            if (ctrlModuleIndex >= 2)
            {
                if (ctrlModuleIndex >= ExternalModules.Count + 2)
                    ctrlModuleIndex = (byte)(ExternalModules.Count + 2 - 1);
                module = ExternalModules[ctrlModuleIndex - 2];
            }
            else if (ctrlModuleIndex < InternalModules.Count) //在内部模块的索引范围内。
            {
                module = InternalModules[ctrlModuleIndex];
            }
            if (module != null)
            {
                ControllingModule = module;

                // A switch requested through SetControllingModuleRange takes priority and is
                // consumed here. Otherwise the module's own selected functional item becomes the
                // controlling item.
                if (_ChangeToThePressureFunctionalItem != null)
                {
                    ControllingFunctionItem = _ChangeToThePressureFunctionalItem;
                    _ChangeToThePressureFunctionalItem = null;
                }
                else
                {
                    ControllingFunctionItem = ControllingModule.Channel.SelectedPressureFunctionalItem;
                }
            }
        }
        #endregion

        /// <summary>设定控制设置参数。
        /// </summary>
        /// <param name="ctrlSettingParams">控制设置参数</param>
        internal bool SetControlSettingParameters(LiquidControlSettingParameters ctrlSettingParams)
        {
            // The cache is updated only after the board accepts the parameters, so
            // ControlSettingParams never holds a set the board rejected.
            if (Commands.SetControlParameters(ctrlSettingParams))
            {
                ControlSettingParams = ctrlSettingParams;
                return true;
            }
            return false;
        }

        #region 服务

        #region 通信
        
        /// <summary>通讯状态字节时间间隔，单位ms. 默认：100
        /// </summary>
        public int CommunicationIntervalMilliseconds
        {
            // Target period of one communication cycle, including the read itself; see the pacing
            // step in OnCommunicating.
            get => _CommunicationIntervalMilliseconds;
            set => _CommunicationIntervalMilliseconds = value;
        }
        private int _CommunicationIntervalMilliseconds = 100;
        /// <summary>
        /// Manual-reset gate for the communication loop. When set, the loop runs; when reset, it
        /// blocks after finishing its current cycle.
        /// </summary>
        private ManualResetEvent _SuspendEvent = new ManualResetEvent(false);
        /// <summary>
        /// Waited on with a timeout to pace each cycle.
        /// </summary>
        private AutoResetEvent _CommunicatingIntervalEvent = new AutoResetEvent(false);
        private Thread _CommunicatingThread = null;
        private bool _IsExitCommunicatingThreadFlag = false;
        /// <summary>
        /// Hand-off slot from the communication thread to the running thread. Only the latest
        /// successful frame is kept; an unprocessed older frame is overwritten.
        /// </summary>
        private LiquidBoardLiveData _InternalLiveData;


        /// <summary>
        /// Auto-reset, so several successful reads before the running thread wakes collapse into
        /// one processing pass over the newest frame.
        /// </summary>
        private AutoResetEvent _RunningWaitEvent = new AutoResetEvent(false);
        private Thread _RunningThread = null;
        private bool _IsExitRunningThreadFlag = false;


        /// <summary>
        /// Safe to call again: exit flags are cleared and the gate opened, but each thread is
        /// created only if its reference is null. The communication thread runs at AboveNormal
        /// priority, and both threads are background threads, so they do not keep the process
        /// alive.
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

            // The control-task daemon starts after both threads, so tasks see live data already
            // flowing.
            StartControlTaskDaemon();

            ConnectionStatus = BoardConnectionStatus.RunningWithStarted;
            return true;
        }

        /// <summary>
        /// Stops the timer and the control-task daemon first. It then sets both exit flags and
        /// signals both events, so loops blocked in WaitOne wake up and see the flags. Each Join
        /// waits at most 100 ms. The references are cleared either way, so a later StartDaemon
        /// creates fresh threads.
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
            return true;
        }

        /// <summary>
        /// Takes effect at the end of the current communication cycle. The running thread gets no
        /// new signal and waits until ResumeDaemon opens the gate again.
        /// </summary>
        public override bool SuspendDaemon()
        {
            _SuspendEvent.Reset();
            return true;
        }

        public override bool ResumeDaemon()
        {
            _SuspendEvent.Set();
            return true;
        }

        /// <summary>通讯
        /// </summary>
        private void OnCommunicating()
        {
            // In Single mode every cycle reads a Normal frame. Otherwise getFlag is incremented
            // before use, starting from 0. The order is therefore ControlInformation, Current,
            // Temperature, Voltage, Calibration, Normal, then repeats, so each type is read once
            // every six cycles (about 600 ms at the default 100 ms).
            int getFlag = 0;
            LiquidBoardLiveDataType dataType = LiquidBoardLiveDataType.Normal;
            int realTimeReadCount = 0, allReadCount = 0;
            while (!_IsExitCommunicatingThreadFlag)
            {
                var tick = Environment.TickCount64;
                if (LiveDataRunningMode == LiveDataRunningModes.Single)
                    getFlag = 0;
                else
                {
                    getFlag = getFlag + 1;
                    if (getFlag > 5) getFlag = 0;
                }

                switch (getFlag)
                {
                    case 0: dataType = LiquidBoardLiveDataType.Normal; break;
                    case 1: dataType = LiquidBoardLiveDataType.ControlInformation; break;
                    case 2: dataType = LiquidBoardLiveDataType.Current; break;
                    case 3: dataType = LiquidBoardLiveDataType.Temperature; break;
                    case 4: dataType = LiquidBoardLiveDataType.Voltage; break;
                    case 5: dataType = LiquidBoardLiveDataType.Calibration; break;
                }

                // Only a successful read stores the frame and wakes the running thread. A failed
                // read leaves Livedata at the last good frame and just counts the miss.
                if (Commands.GetLiveData(dataType, out var liveData))
                {
                    realTimeReadCount = 0;
                    allReadCount = 0;
                    _InternalLiveData = liveData;
                    _RunningWaitEvent.Set();
                }
                else
                {
                    realTimeReadCount++;
                }

                // Pacing: the read time is subtracted from the interval. Example: a 30 ms read
                // waits 70 ms; a 150 ms read gives a negative remainder, clamped to 0, so the next
                // cycle starts at once.
                var ts = Environment.TickCount64 - tick;
                var ms = CommunicationIntervalMilliseconds - ts;
                _CommunicatingIntervalEvent.WaitOne((ms < 0 ? 0 : (int)ms));
                // Blocks here while suspended. StopDaemon sets this event so the loop can reach
                // its exit check.
                _SuspendEvent.WaitOne();
            }
        }

        /// <summary>
        /// Starts the pressure-change timer once, when the thread begins. Each pass waits for a new
        /// frame, compares it with the previous Livedata to find changes, then applies it. The
        /// fixed 100 ms sleep at the end limits processing to about ten passes per second, whatever
        /// the read rate.
        /// </summary>
        private void OnRunning()
        {
            int sleepInterval = 100;
            ulong ticks = 0;

            StartPressureChangeCalculatorUpdateTimer();
            PressureFunctionalItem ctrlingFuncItem = null;
            while (!_IsExitRunningThreadFlag)
            {
                _RunningWaitEvent.WaitOne();

                // The shared slot is read once, so the rest of the pass uses this one frame even
                // if the communication thread stores a newer one meanwhile.
                var internalLiveData = _InternalLiveData;

                bool isCtrlModuleChanged = false;
                bool isCtrlStatusChanged = false;
                bool isAtmModuleStatusChanged = false;
                // The change flags must be computed before the Livedata assignment below;
                // afterwards old and new values would compare equal.
                if (Livedata.AtmReferenceValue != internalLiveData.AtmReferenceValue)
                    isAtmModuleStatusChanged = true;
                if (Livedata.CtrlStatus != internalLiveData.CtrlStatus)
                    isCtrlStatusChanged = true;

                // A module change is detected from either the changing flag or the reported module
                // index.
                if (Livedata.IsCtrlModuleChanging != internalLiveData.IsCtrlModuleChanging ||
                    Livedata.CurrentCtrlModuleIndex != internalLiveData.CurrentCtrlModuleIndex)
                    isCtrlModuleChanged = true;

                // Goes through the property setter, so the base-class status, target and progress
                // follow this frame.
                Livedata = internalLiveData;

                //开关测试状态处理
                bool isSwitchChanged = UpdateSwitchStatus(Livedata.SwitchTestSignalLevel);
                // Only a change of the switch test signal records switch action data for the
                // controlling item and plays the prompt.
                if (isSwitchChanged)
                {
                    UpdateSwitchActionData(ControllingFunctionItem, SwitchStatus, Livedata.SwitchingValueType, Livedata.SwitchActionValue, Livedata.CtrllingPressureType);

                    SoundManager.SwitchActionPrompt();
                }

                if (isCtrlModuleChanged)
                {
                    // While the board reports a change in progress, only the "changing" event
                    // (false) is raised. The new module is applied, and the completed event (true)
                    // raised, once the flag clears or the index moves.
                    if (Livedata.IsCtrlModuleChanging)
                    {
                        TriggerOnControlModuleChangingEvent(false);
                    }
                    else
                    {
                        InternalSetCurrentControllingModule(Livedata.IsCtrlModuleAuto, Livedata.CurrentCtrlModuleIndex);
                        TriggerOnControlModuleChangingEvent(true);
                    }
                }

                #region 模块联机处理

                //大气
                bool isATMModuleOnline = Livedata.HighBarmometerOnline;
                // When the reported online state matches the module's state, the atmosphere
                // reading is pushed into the ATM channel as absolute kPa. When they differ, the
                // transition handler runs instead and no value is pushed this pass.
                if (isATMModuleOnline == _ATMRefModule.IsOnline)
                {
                    _ATMRefModule.Channel.SetProcessValues(PressureType.ABS, PressureUnit.kPa, Livedata.Atmosphere);
                }
                else
                {
                    // Passes the backing field by ref, so the handler sees the frame that was just
                    // applied.
                    OnATMModuleOnlineStatusChanging(_ATMRefModule, isATMModuleOnline, ref _Livedata);
                }

                //控制模块

                bool[] ipmOnlineStatusArr = new bool[] { Livedata.IPMHOnline, Livedata.IPMLOnline };

                // Element i of the status array matches _InternalModules[i] (0 = IPMH, 1 = IPML).
                // Online modules that are not controlling get the atmosphere, the controlled
                // pressure type and their raw values here. The controlling module is handled in
                // the block further down. IPMH receives two values, IPML one.
                for (int i = 0; i < ipmOnlineStatusArr.Length; i++)
                {
                    var pm = _InternalModules[i];
                    var online = ipmOnlineStatusArr[i];
                    if (online == pm.IsOnline)
                    {
                        if (pm.IsOnline && pm != ControllingModule)
                        {
                            var channel = pm.Channel;
                            if (_ATMRefModule.IsOnline)
                            {
                                var atmos_ = _ATMRefModule.Channel.VarMgr.Ref.PV as TPressureVar;
                                if (atmos_ != null)
                                    channel.UpdateAtmosphere(atmos_.Value, atmos_.PUnit);
                            }

                            var fn = channel.SelectedPressureFunctionalItem;
                            if (Livedata.CtrllingPressureType != fn.PType)//压力排气方式一致方能设置，否则IPM或IPML基于压力排气方式Abs|Gauge转换时，对ABS压力单位的Limit处理充得是否正确？
                            {
                                channel.SetParameters(Livedata.CtrllingPressureType, fn.PUnit, fn.Digits);
                            }

                            //原始值，没排气方式变动否？也许需要。
                            if (i == 0)
                                pm.Channel.SelectedPressureFunctionalItem.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.IPMH_kPa_InnerPType, Livedata.CalibrationData.IPMHRaw_kPa);
                            else
                                pm.Channel.SelectedPressureFunctionalItem.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.CalibrationData.IPMLRaw_kPa);
                        }
                    }
                    else
                    {
                        // A mismatch between the reported and the known online state runs the
                        // transition, with proxy address 129 for IPMH and 130 for IPML.
                        OnControlModuleOnlineStatusChanging(pm, true, online, ref _Livedata, (byte)(i == 0 ? 129 : 130));
                    }
                }

                //外置压力模块
                if (_ExternalModules.Count == 1)
                {
                    // The external module is handled only when exactly one is configured; it
                    // follows the same pattern as the internal modules, with ExtAPressure as its
                    // value.
                    var pm = _ExternalModules[0];
                    if (Livedata.EPMAOnline == pm.IsOnline)
                    {
                        if (pm.IsOnline && pm != ControllingModule)
                        {
                            var channel = pm.Channel;

                            if (_ATMRefModule.IsOnline)
                            {
                                var atmos_ = _ATMRefModule.Channel.VarMgr.Ref.PV as TPressureVar;
                                if (atmos_ != null)
                                    channel.UpdateAtmosphere(atmos_.Value, atmos_.PUnit);
                            }

                            var fn = channel.SelectedPressureFunctionalItem;
                            if (Livedata.CtrllingPressureType != fn.PType)//压力排气方式一致方能设置，否则IPM或IPML基于压力排气方式Abs|Gauge转换时，对ABS压力单位的Limit处理充得是否正确？
                            {
                                channel.SetParameters(Livedata.CtrllingPressureType, fn.PUnit, fn.Digits);
                            }

                            //原始值，没排气方式变动否？也许需要。
                            channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, Livedata.ExtAPressure);
                        }
                    }
                    else
                    {
                        // The external module's transition always uses proxy address 131 and the
                        // external path (isInternalModule false).
                        OnControlModuleOnlineStatusChanging(pm, false, Livedata.EPMAOnline, ref _Livedata, 131);
                    }
                }
                #endregion

                // For the online controlling module, the atmosphere is updated first, then the
                // pressure type is aligned, then the pressure and raw values are pushed. The
                // filtered, tared, height-corrected and final values are read from the channel
                // afterwards.
                if (ControllingModule.IsOnline)
                {
                    //变送器状态为联机，则依据压力类型及压力功能项状态，确定压力采样值。

                    //先处理大气值，因为需要用到。
                    var channel = ControllingModule.Channel;
                    if (_ATMRefModule.IsOnline)
                    {
                        if (_ATMRefModule.Channel.VarMgr.Ref.PV is TPressureVar atmos_)
                            channel.UpdateAtmosphere(atmos_.Value, atmos_.PUnit);
                    }

                    // SetParameters runs only when the controlled pressure type differs from the
                    // selected item's type. The item's unit and digits are kept.
                    var fn = channel.SelectedPressureFunctionalItem;
                    if (Livedata.CtrllingPressureType != fn.PType)//压力排气方式一致方能设置，否则IPM或IPML基于压力排气方式Abs|Gauge转换时，对ABS压力单位的Limit处理充得是否正确？
                    {
                        channel.SetParameters(Livedata.CtrllingPressureType, fn.PUnit, fn.Digits);
                    }

                    // The board's reported pressure and raw value are pushed in kPa under the type
                    // the board is controlling.
                    channel.SetProcessValues(Livedata.CtrllingPressureType, PressureUnit.kPa, Livedata.Pressure, Livedata.CurrentCtrlModulePressureRaw);

                    //判断是否控制功能项发生变化？
                    if (ctrlingFuncItem != channel.SelectedPressureFunctionalItem)
                    {
                        // ctrlingFuncItem starts as null, so the first pass with an online
                        // controlling module always raises this event; after that it fires only
                        // when the selected item changes.
                        TriggerOnControllingFunctionItemChangedEvent(channel.SelectedPressureFunctionalItem);
                        ctrlingFuncItem = channel.SelectedPressureFunctionalItem;
                    }

                    #region 压力值
                    // 压力值优化
                    if (channel.VarMgr["Filtered"] is TPressureVar varFiltered)
                        FilteredPressure_kPa = varFiltered.Value_kPa;
                    else
                        FilteredPressure_kPa = Livedata.Pressure;

                    // Each stage falls back to the previous one when its variable is missing:
                    // Filtered falls back to the board pressure, Tared to Filtered, HeightCorrect
                    // to Tared and the reference PV to HeightCorrect. The gauge filtered value
                    // then subtracts the atmosphere only in ABS mode. Example: 150 kPa ABS with a
                    // 101 kPa atmosphere gives 49 kPa.
                    if (channel.VarMgr["Tared"] is TPressureVar varTared)
                        TaredPressure_kPa = varTared.Value_kPa;
                    else
                        TaredPressure_kPa = FilteredPressure_kPa;

                    if (channel.VarMgr["HeightCorrect"] is TPressureVar varHC)
                        HeightCorrectedPressure_kPa = varHC.Value_kPa;
                    else
                        HeightCorrectedPressure_kPa = TaredPressure_kPa;

                    if (channel.VarMgr.Ref.PV is TPressureVar varRef)
                        FinalPressure_kPa = varRef.Value_kPa;
                    else
                        FinalPressure_kPa = HeightCorrectedPressure_kPa;

                    //绝压模式下（大气开机下限以上）进行的[调零]操作会导致滤波过后的相对压力出现小于零的情况
                    FilteredPressure_kPa_G = Livedata.CtrllingPressureType == PressureType.ABS ? FilteredPressure_kPa - Livedata.Atmosphere : FilteredPressure_kPa;
                    #endregion
                }
                else //不联机则采用其原始值，因为正式处理值等于Filtered、Tared、HeightCorrect、PV值。
                {
                    // With the controlling module offline, all four derived values equal the
                    // board's raw Pressure.
                    HeightCorrectedPressure_kPa = FilteredPressure_kPa = TaredPressure_kPa = FinalPressure_kPa = Livedata.Pressure;
                }

                if (isCtrlStatusChanged)
                {
                    // Raised after Livedata and the pressure values are updated, so handlers see
                    // the new status and values.
                    TriggerOnControllingStatusChangedEvent(internalLiveData.CtrlStatus);
                }

                //数据稳定事件
                ControllingStability.Execute(FinalPressure_kPa);
                // The controlling stability uses the final pressure, the venting stability the
                // gauge filtered pressure, and the zero-share stability the filtered pressure.
                VentingStability.Execute(FilteredPressure_kPa_G);
                ZeroSharedStability.SetValue(FilteredPressure_kPa);

                // Stabilizing, auto-zero tracking and front-door damping run after the stability
                // inputs above are updated, in that order.
                OnStabilizing();

                //实时自动零点跟踪
                OnAutoZeroing();

                //前门舒缓检测
                OnFrontDoorDamping(Livedata.IsFrontDoorOpened);

                // Runs the board diagnosis on passes 0, 5, 10 and so on, about every 500 ms at the
                // 100 ms sleep.
                if ((ticks % 5) == 0)
                    BoardLiveDiagnosis.Execute(this);

                // Raised last, so subscribers see this pass fully applied.
                OnLivedataUpdating?.Invoke(this);

                ticks++;
                Thread.Sleep(sleepInterval);
            }
        }
        #endregion
        #endregion Liquid Board

        /// <summary>
        /// Going online: the module gets a fresh dispatcher at proxyAddress and is initialized
        /// through CppiCommands.ExecuteFunc. Internal modules use arguments (3, 100) and external
        /// ones (1, 500). On success it gets prompts, sounds and OnCommunication status. If
        /// initialization fails none of that happens, but the status event below is still raised
        /// with isToOnline true.
        /// </summary>
        private void OnControlModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isInternalModule, bool isToOnline, ref LiquidBoardLiveData liveData, byte proxyAddress)
        {
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(
                    new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), proxyAddress, encapsulationByCppi: true));
                if (isInternalModule)
                {
                    if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm,
                                SoundManager.OnlinePrompt, SoundManager.OfflinePrompt);
                        pm.SetModuleStatus(ModuleStatus.OnCommunication);
                        // Of the internal modules, only the one at address 129 (IPMH) is added to
                        // the controllable set.
                        if (pm.PMCommParams.Address == 129)
                            AddControlableModule(pm);
                    }
                }
                else
                {
                    if (CppiCommands.ExecuteFunc(1, 500, pm.Initialize))
                    {
                        SoundManager.OnlinePrompt();
                        pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm,
                                SoundManager.OnlinePrompt, SoundManager.OfflinePrompt);
                        pm.SetModuleStatus(ModuleStatus.OnCommunication);
                        // Seeds the external channel with the current reading right away, before
                        // the next processing pass.
                        pm.Channel.SetProcessValues(pm.Channel.SelectedPressureFunctionalItem.InnerRange.PType, PressureUnit.kPa, liveData.ExtAPressure);
                        // The external module becomes controllable only if its reported software
                        // version passes the version check.
                        if (BaseController.IsPressureModuleControlableByVersion(pm.SWVersion))
                        {
                            AddControlableModule(pm);
                        }
                    }
                }
            }
            else
            {
                // Going offline: a running control on this module is ended by SetMeasure first.
                // The module is then marked offline, removed from the controllable set and
                // uninitialized.
                if (ControllingModule == pm && Status == ControllerRunningStatus.Control)
                    SetMeasure();
                pm.SetModuleStatus(ModuleStatus.OffCommunication);
                RemoveControlableModule(pm);
                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            // Raised for every transition, successful or not.
            TriggerOnPressureModuleStatusChangedEvent(pm, isInternalModule, isToOnline);
        }

        /// <summary>
        /// Same pattern for the atmosphere module at address 133, with arguments (3, 100). Going
        /// offline while an ABS control is running switches to measure first. The module is never
        /// added to the controllable set.
        /// </summary>
        private void OnATMModuleOnlineStatusChanging(TelveriaPressureModule pm, bool isToOnline, ref LiquidBoardLiveData liveData)
        {
            if (isToOnline)
            {
                pm.SetCommParams(new PMCommParams(
                    new AsciiWithCppiProxyDispatcher(CommClient, 1, InnerPressureModuleProxyFunCode), 133, encapsulationByCppi: true));

                if (CppiCommands.ExecuteFunc(3, 100, pm.Initialize))
                {
                    SoundManager.OnlinePrompt();
                    pm.Sounds = new BusinessSounds(SoundManager.StartOverRangeAlarm, SoundManager.StopOverRangeAlarm,
                                    SoundManager.OnlinePrompt, SoundManager.OfflinePrompt);
                    pm.SetModuleStatus(ModuleStatus.OnCommunication);
                }

            }
            else
            {
                if (PressureType == PressureType.ABS && Status == ControllerRunningStatus.Control)
                    SetMeasure();

                pm.SetModuleStatus(ModuleStatus.OffCommunication);

                SoundManager.OfflinePrompt();
                pm.UnInitialize();
            }
            TriggerOnATMModuleStatusChangedEvent(pm, isToOnline);
        }

        /// <summary>初始化控制内部模块
        /// </summary>
        /// <returns>是否有任一模块初始化成功？</returns>
        private bool InitializeInternalModules()
        {
            // Iterates up to the shorter of the status array and the module list. Only modules
            // reported online are brought up. The result is true once any module ends up online
            // after its transition.
            bool ok = true;
            bool ret = false;
            var modulesOnline = Livedata.IPMOnlineStatuses;
            for (int i = 0; i < modulesOnline.Length && i < InternalModules.Count; i++)
            {
                bool isOnline = modulesOnline[i];
                var module = InternalModules[i];
                if (isOnline)
                {
                    // The address comes from the module's current comm params, which the
                    // constructor set to 129 or 130.
                    OnControlModuleOnlineStatusChanging(module, true, isOnline, ref _Livedata, module.PMCommParams.Address);
                    if (module.IsOnline)
                        ret |= ok;
                }
            }
            return ret;
        }

        private void InitializeATMModule()
        {
            // Only an online report brings the module up; an offline report leaves it untouched.
            bool isOnline = Livedata.HighBarmometerOnline;
            if (isOnline)
            {
                OnATMModuleOnlineStatusChanging(_ATMRefModule, isOnline, ref _Livedata);
            }
        }

        #region 液压控制器专用服务

        /// <summary>往复控压
        /// </summary>
        /// <returns></returns>
        internal bool ReciprocationControlInUpperLimit(float piso, double target, Action CloseExtValve, Func<bool> OpenExtValve, FileStream fs)
        {
            // Returns true once the control task is created, not when it finishes. Steps: open the
            // external valve (10); control to piso until the piston is below 0.1 and the pressure
            // is at least 0.9·piso (20); control to min(target, 1.05·init) until the pressure
            // reaches init (30); close the valve (40). Progress ends at 100 on success or 105 on
            // failure or abort.
            bool isStart = false;
            int process = 0;
            var ctrlTask = StartNewControlTask((ctrlTaskData) =>
            {
                bool success = true;
                XResult result = XResult.Success;

                //进度设置
                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                // init is the pressure when the task starts; steps 3's setpoint and exit test are
                // both based on it.
                double init = Livedata.Pressure;
                FileStreamWrite(fs, "1 打开外置阀");
                if (OpenExtValve())
                {
                    process = 10;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                }

                else
                {
                    FileStreamWrite(fs, "1 打开外置阀失败");
                    success = false;
                    result = XResult.Failed_By_Execute;
                }
                if (success)
                {
                    FileStreamWrite(fs, "1  完成");
                    FileStreamWrite(fs, $"2  控压{piso}");
                    if (ControlCommands.SetToControl(piso, 0))
                    {
                        while (true)
                        {
                            // Logs the values checked on every 100 ms poll, so the log grows with
                            // the wait time.
                            FileStreamWrite(fs, $"2  判断{Livedata.PistonPosition}< {0.1} && {Livedata.Pressure}>= {0.9 * piso}");
                            //判断压力和行程
                            if (Livedata.PistonPosition < 0.1 && Livedata.Pressure >= 0.9 * piso)
                            {
                                process = 20;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }
                            // The 100 ms wait is both the poll interval and the abort check; a
                            // signalled WaitEvent ends the task with Abort.
                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs, "2 控压失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }

                if (success)
                {
                    FileStreamWrite(fs, "2  完成");
                    FileStreamWrite(fs, $"3  控压{Math.Min(target, 1.05 * init)}");
                    // The setpoint is capped at 5% above the starting pressure. Example: init 200,
                    // target 300 gives min(300, 210) = 210.
                    if (ControlCommands.SetToControl((float)Math.Min(target, 1.05 * init), 0))
                    {
                        while (true)
                        {
                            FileStreamWrite(fs, $"3  判断{Livedata.Pressure}>={init}");
                            if (Livedata.Pressure >= init)
                            {
                                process = 30;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }
                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs, "3  控压失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }
                if (success)
                {
                    FileStreamWrite(fs, "3  完成");
                    FileStreamWrite(fs, "4  关闭外置阀");
                    CloseExtValve();
                    process = 40;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    FileStreamWrite(fs, "4步 完成");
                }

                if (success)
                {
                    process = 100;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    result = XResult.Success;
                    return new ControlTaskResult(ctrlTaskData.TaskId, result);
                }
                else
                {
                    // Progress 105 marks an unsuccessful end; the accumulator and suction tasks
                    // use the same value.
                    process = 105;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    return new ControlTaskResult(ctrlTaskData.TaskId, result);

                }
            });

            if (ctrlTask != null)
            {
                isStart = true;
            }
            return isStart;
        }

        /// <summary>往复控压
        /// </summary>
        /// <returns></returns>
        internal bool ReciprocationControlInLowerLimit(float piso, double target,float xe, Action CloseExtValve, Func<bool> OpenExtValve, FileStream fs)
        {
            // Returns true once the task is created. Sequence: open the external valve; control to
            // 0.5·piso until valve bit 0 is set or the piston is below 0.05 with pressure under
            // 1.2·piso; drive the valves until the piston passes Xe_cur; set all valves to 0;
            // drive the valves until the pressure exceeds piso; control to init until 98% of it or
            // piston ≥ xe; call CloseExtValve. Every wait polls at 100 ms and aborts on WaitEvent.
            bool isStart = false;
            int process = 0;
            var ctrlTask = StartNewControlTask((ctrlTaskData) =>
            {
                bool success = true;
                XResult result = XResult.Success;

                //进度设置
                SetControlRunningStatus(ControllerRunningStatus.Control, process);

                // Starting pressure; both the Xe_cur offset and the final setpoint use it.
                var init = Livedata.Pressure;

                FileStreamWrite(fs, "1  打开外置阀");
                if (OpenExtValve())
                {
                    process = 10;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                }

                else
                {
                    FileStreamWrite(fs, "1 打开外置阀失败");
                    success = false;
                    result = XResult.Failed_By_Execute;
                }
                if (success)
                {
                    FileStreamWrite(fs,"1  完成");
                    FileStreamWrite(fs,$"2  控压{piso*0.5f}");
                    if (ControlCommands.SetToControl(piso*0.5f, 0))
                    {
                        while (true)
                        {
                            FileStreamWrite(fs, $"2  判断 {Livedata.CtrlInformationData.OpenCloseValves&1}== {1} || {Livedata.PistonPosition}< 0.05f  && {Livedata.Pressure}<{piso * 1.2}");
                            //判断阀门和行程
                            if ((Livedata.CtrlInformationData.OpenCloseValves & 0x01) == 0x01 || (Livedata.PistonPosition < 0.05f && Livedata.Pressure < piso * 1.2))
                            {
                                process = 20;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }
                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs,"2  失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }


                if (success)
                {
                    FileStreamWrite(fs,"2  完成");

                    // Example: xe 100, init 1000 gives 1000 × 0.000164 × 1.05 = 0.1722, so Xe_cur
                    // = 100 − 0.1722 − 5 = 94.8278.
                    float CPistonMin = 0.000164f;
                    float Xe_cur = xe - init * CPistonMin * 1.05f- 5;
                    FileStreamWrite(fs,"3  设置阀(1,0,1,1,0,1,0.8f)");
                    // The argument pattern is passed unchanged to the board's valve command; a
                    // rejected command ends the task with Failed_By_Execute.
                    if (Commands.SetValvesStatus(1, 0, 1, 1, 0, 1, 0.8f))
                    {
                        while (true)
                        {
                            FileStreamWrite(fs, $"3  判断{Livedata.PistonPosition}>{Xe_cur}");
                            if (Livedata.PistonPosition >Xe_cur)
                            {
                                process = 30;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }

                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs, "3  失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }

                if (success)
                {
                    FileStreamWrite(fs, "3  完成");
                    FileStreamWrite(fs,"4  设置阀(0,0,0,0,0,0,0.8f)");
                    // All seven arguments zero; unlike the steps around it, this step does not
                    // wait on any condition.
                    if (Commands.SetValvesStatus(0, 0, 0, 0, 0, 0, 0.8f))
                    {
                        process = 40;
                        SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    }
                    else
                    {
                        FileStreamWrite(fs, "4  失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }
                if (success)
                {
                    FileStreamWrite(fs, "4  完成");
                    FileStreamWrite(fs, "5  设置阀(0,0,0,1,0,0.3f,0.8f)");
                    if (Commands.SetValvesStatus(0, 0, 0, 1, 0, 0.3f, 0.8f))
                    {
                        while (true)
                        {
                            FileStreamWrite(fs, $"5  判断{Livedata.Pressure}>{piso}");
                            if (Livedata.Pressure > piso)
                            {
                                process = 50;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }

                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs, "5  失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }

                if (success)
                {
                    FileStreamWrite(fs, "5  完成");
                    FileStreamWrite(fs, $"6  控压{init}");
                    // Returns to the starting pressure. The step also ends early if the piston
                    // reaches xe before the pressure reaches 98% of init.
                    if (ControlCommands.SetToControl(init, 0))
                    {
                        while (true)
                        {
                            FileStreamWrite(fs, $"6  判断 {Livedata.Pressure}>{0.98*init} || {Livedata.PistonPosition} >={xe}");
                            if (Livedata.Pressure>=0.98*init||Livedata.PistonPosition >= xe)
                            {
                                process = 60;
                                SetControlRunningStatus(ControllerRunningStatus.Control, process);
                                break;
                            }
                            if (ctrlTaskData.WaitEvent.WaitOne(100))
                            {
                                success = false;
                                result = XResult.Abort;
                                break;
                            }
                        }
                    }
                    else
                    {
                        FileStreamWrite(fs, "6  失败");
                        success = false;
                        result = XResult.Failed_By_Execute;
                    }
                }

                if (success)
                {
                    FileStreamWrite(fs, "6  完成");
                    FileStreamWrite(fs, "7  打开外部阀");
                    CloseExtValve();
                    process = 70;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    FileStreamWrite(fs,"7  完成");
                }
                if (success)
                {
                    process = 100;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    result = XResult.Success;
                    return new ControlTaskResult(ctrlTaskData.TaskId, result);
                }
                else
                {
                    process = 105;
                    SetControlRunningStatus(ControllerRunningStatus.Control, process);
                    return new ControlTaskResult(ctrlTaskData.TaskId, result);
                }
            });

            if (ctrlTask != null)
            {
                isStart = true;
            }

            return isStart;
        }

        /// <summary>
        /// Does nothing when fs is null, so the reciprocation tasks can run without a log. Each
        /// line is UTF-8 with an HH:mm:ss.fff time and is written straight to the stream; flushing
        /// and closing are left to the stream's owner.
        /// </summary>
        private void FileStreamWrite(FileStream fs, string str)
        {
            if (fs == null) return;
            fs.Write(Encoding.UTF8.GetBytes($"{DateTime.Now.ToString("HH:mm:ss.fff")}：{str} {Environment.NewLine}"));
        }

        /// <summary>开始进行过程诊断
        /// </summary>
        /// <param name="processTestItem">过程诊断项</param>
        /// <returns></returns>
        public bool StartProcessTest(ControllerProcessTestType processTestItem)
        {
            // The enum value is sent as a byte, so the item's numeric value must fit the board's
            // item code.
            return Commands.SetProcessDiagnosticItem((byte)processTestItem);
        }

        /// <summary>获取过程诊断信息
        /// </summary>
        /// <param name="processTestItem">过程诊断项</param>
        /// <param name="testResultMsg">过程诊断数据</param>
        public bool GetProcessTestStatus(ControllerProcessTestType processTestItem, out string testResultMsg)
        {
            // The message comes back unchanged for every item. For the accumulator item, the three
            // characters after "ERRcode=" are parsed as a decimal number; a failed parse leaves 0.
            // Only codes 100 and 119 (0x64, 0x77) go on to read the text between ":test=" and the
            // next comma as a value with a unit. An unknown unit is treated as kPa, and the result
            // is stored in kPa through AccumulatorPressure_kPa.
            bool result = Commands.GetProcessDiagnosticMessages((byte)processTestItem, out testResultMsg);
            if (result && !string.IsNullOrEmpty(testResultMsg))
            {
                // Only AccumulatorChargingPressure_105 extracts data from the message. The other
                // items return the message unchanged.
                switch (processTestItem)
                {
                    case ControllerProcessTestType.Voltage_Current: break;
                    case ControllerProcessTestType.PressureSensor: break;
                    case ControllerProcessTestType.PistonNoadTesting: break;
                    case ControllerProcessTestType.IpmTesting: break;
                    case ControllerProcessTestType.IplTesting: break;
                    case ControllerProcessTestType.ExternalTesting: break;
                    case ControllerProcessTestType.SolenoidValve: break;
                    case ControllerProcessTestType.AccumulatorChargingPressure_105:
                        {
                            int index;
                            int errorCode = 0;
                            string sErrCode = "ERRcode=";
                            index = testResultMsg.IndexOf(sErrCode);
                            if (index != -1)
                            {
                                string stmp = testResultMsg.Substring(index + sErrCode.Length, 3);
                                int.TryParse(stmp, out errorCode);
                            }
                            if (errorCode == 0x64 || errorCode == 0x77)
                            {
                                string sTestValue = ":test=";
                                index = testResultMsg.IndexOf(sTestValue);
                                if (index != -1)
                                {
                                    index += sTestValue.Length;
                                    int index2 = testResultMsg.IndexOf(',', index);
                                    if (index2 != -1)
                                    {
                                        string sValueUnit = testResultMsg.Substring(index, index2 - index);
                                        if (Xmas12.DotNetEx.XString.ParseValueWithUnitText(sValueUnit, out var value, out var strUnit))
                                        {
                                            if (!(Units.GetUnitByName(strUnit) is PressureUnit unit))
                                                unit = PressureUnit.kPa;

                                            // Going through the property setter stamps the update
                                            // time, queues the data-store write and raises the
                                            // accumulator event.
                                            AccumulatorPressure_kPa = PressureUnit.ConverttoKPa(value, unit);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>设置过程诊断状态
        /// </summary>
        /// <param name="processTestItem">过程诊断项</param>
        /// <param name="state">继续或停止</param>
        public bool SetProcessTestState(ControllerProcessTestType processTestItem, byte state)
        {
            // The item and state are passed to the board as bytes without further checks.
            return Commands.SetProcessDiagnosticStepState((byte)processTestItem, state);
        }

        /// <summary>开始开关测试
        /// </summary>
        /// <param name="state">状态</param>
        /// <param name="mode">测试模式</param>
        /// <param name="pressLower">测试压力下限</param>
        /// <param name="pressUpper">测试压力上限</param>
        /// <param name="maxSlewRate">测试最大斜率</param>
        public bool SetSwitchTest(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            // Forwards all five switch-test values to the board unchanged and returns whether the
            // board accepted them.
            return Commands.SetSwichTestParameters(state, mode, pressLower, pressUpper, maxSlewRate);
        }

        /// <summary>
        /// Returns false when no wait handles are given or when any handle is signalled during a
        /// wait. Otherwise it returns true, even if the test never reached 100%. Without force, an
        /// unneeded check just sets progress to max. With exhaust, it exhausts, cycles the valves
        /// six times, aborts if the pump pressure is too high, then runs the accumulator process
        /// test up to twice.
        /// </summary>
        internal bool CheckingAccumulator(Func<int, int> setProgress,
                                                            int min, int max,
                                                            EventWaitHandle[] waitEvents,
                                                            bool isNeedExhaust,
                                                            bool isForceChecking = false)
        {
            if (waitEvents == null || waitEvents.Length == 0)
                return false;

            //检查蓄能器，需要时间，所以要从进度条中去掉一部分给它。
            int startPercent, stepCount = 0;
            int progress;
            WaitHandle[] waits;

            if (!isForceChecking && !IsAccumulatorCheckRequired)
            {
                setProgress(max);
                return true;
            }

            // startPercent takes the value setProgress returns, which may differ from min + 5.
            startPercent = setProgress(min + 5);
            if (isNeedExhaust)
            {
                #region 排气
                // If the exhaust command is rejected, the whole exhaust block is skipped and the
                // check continues with the process test.
                if (SetExhaust())
                {
                    stepCount = 0;

                    // This waits up to 20 × 500 ms, or 10 s, for the board to enter Exhaust. Any
                    // signalled wait handle aborts the check with false.
                    while (Livedata.CtrlStatus != ControllerRunningStatus.Exhaust && (stepCount++) < 20)
                    {
                        waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 500);
                        if (WaitHandle.WaitTimeout != index)
                            return false;

                    }
                    // The progress is read once before the loop, so an exhaust already at 100%
                    // skips the wait.
                    progress = Livedata.CtrlExecutingProgress;
                    // This waits until the exhaust reports 100 percent or the board leaves the Exhaust
                    // state.
                    while (Livedata.CtrlStatus == ControllerRunningStatus.Exhaust && progress < 100)
                    {
                        waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 500);
                        if (WaitHandle.WaitTimeout != index)
                            return false;

                        progress = Livedata.CtrlExecutingProgress;
                    }

                    //关闭阀门------------------------------------
                    startPercent = setProgress(min + 10);

                    // Six rounds, each with a 1 s wait between the two valve patterns; a signalled
                    // handle ends the check with false.
                    for (int i = 0; i < 6; i++)
                    {
                        Commands.SetValvesStatus(1, 1, 1, 1, 1, 0, 0);
                        waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 1000);
                        if (WaitHandle.WaitTimeout != index)
                            return false;

                        Commands.SetValvesStatus(1, 0, 0, 1, 1, 0, 0);  // 封闭阀
                    }

                    //补充检测泵升起来的压力是否不高于500kpa，为了不让蓄能器又充压困住了。
                    double pumpPressThd_kPa = 500;
                    // The pump pressure limit is 500 kPa, raised to 600 kPa when the board
                    // controls in ABS.
                    if (Instance.Livedata.CtrllingPressureType == PressureType.ABS)
                        pumpPressThd_kPa += 100;

                    if (Instance.Livedata.PumpSourcePressure > pumpPressThd_kPa)
                    {
                        //因压力泵突变升高，给后续操作带来危险，终止操作。
                        return false;
                    }

                    Commands.SetValvesStatus(1, 1, 1, 1, 1, 0, 0);  // 封闭阀
                    #endregion

                }
            }

            min = startPercent;

            //尝试次数。默认为2次。
            int times = 2;

            // Each attempt fills its own share of the min..max range; min moves forward after each
            // attempt so the progress bar does not go back.
            for (int i = 1; i <= times; i++)
            {
                if (StartProcessTest(ControllerProcessTestType.AccumulatorChargingPressure_105))
                {
                    int cnt = 0;
                    // Waits up to 10 × 200 ms for the board to enter ProcessTest with progress
                    // below 100. A ProcessTest status already at 100% or more is treated as not
                    // yet started.
                    while ((Livedata.CtrlStatus != ControllerRunningStatus.ProcessTest
                        || (Livedata.CtrlStatus == ControllerRunningStatus.ProcessTest && Livedata.CtrlExecutingProgress >= 100))
                        && cnt++ < 10)
                    {
                        waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 200);
                        if (WaitHandle.WaitTimeout != index)
                            return false;

                    }
                    progress = Livedata.CtrlExecutingProgress;
                    while (Livedata.CtrlStatus == ControllerRunningStatus.ProcessTest && progress < 100)
                    {
                        waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 500);
                        if (WaitHandle.WaitTimeout != index)
                            return false;

                        progress = Livedata.CtrlExecutingProgress;
                        // Example: min 10, max 100, two attempts, board progress 50 gives 10 +
                        // 90·50/200 = 10 + 22 = 32 (integer division).
                        startPercent = min + (max - min) * progress / (100 * times);
                        setProgress(startPercent);
                    }
                    min = startPercent;

                    //执行结束，判断是否成功？
                    if (progress == 100 || i == times)
                    {
                        // The message is read here only so that GetProcessTestStatus stores the
                        // accumulator pressure. If the first attempt ended below 100%, the loop
                        // tries once more.
                        GetProcessTestStatus(ControllerProcessTestType.AccumulatorChargingPressure_105, out string msg);

                        break;
                    }
                }
            }

            // Reached on every non-aborted path, so the caller's progress always ends at max.
            setProgress(max);
            return true;
        }

        /// <summary>
        /// Sets the pressure through the property, which stamps the current time and queues the
        /// write and event. It then overwrites the timestamp with the given time, so
        /// IsAccumulatorCheckRequired measures the interval from updateDatetime.
        /// </summary>
        internal void UpdateAccumulatorInfo(double accumulatorPressure_kPa, DateTime updateDatetime)
        {
            AccumulatorPressure_kPa = accumulatorPressure_kPa;
            AccumulatorPressure_UpdateDatetime = updateDatetime;
        }

        /// <summary>开启检查蓄能器任务
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool StartCheckingAccumulatorTask()
        {
            // Forces the check, with exhaust, over the full 0..100 range under status Unkown,
            // aborting on the task's WaitEvent. The return value only says whether the task was
            // created.
            var ctrlTask = StartNewControlTask((ctrlTaskData) =>
            {
                XResult result = XResult.Abort;
                SetControlRunningStatus(ControllerRunningStatus.Unkown, 0);
                bool rct = CheckingAccumulator((progress) =>
                {
                    SetControlRunningStatus(ControllerRunningStatus.Unkown, progress);
                    return ControlExecutingProgress;
                }, 0, 100, new EventWaitHandle[] { ctrlTaskData.WaitEvent }, true, true);

                if (rct)
                {
                    result = XResult.Success;
                }
                else
                {
                    SetControlRunningStatus(ControllerRunningStatus.Unkown, 105);
                    result = XResult.Failed_By_Execute;
                }

                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });


            if (ctrlTask != null) return true;
            else return false;
        }
        /// <summary>
        /// 开启辅助排液压
        /// </summary>
        /// <returns></returns>
        public bool StartAuxiliaryliquidsuctionTask()
        {
            // Runs DoAuxiliaryliquidsuction as a control task with the same progress and result
            // conventions as the accumulator check; returns whether the task was created.
            var ctrlTask = StartNewControlTask((ctrlTaskData) =>
            {
                XResult result = XResult.Abort;
                SetControlRunningStatus(ControllerRunningStatus.Unkown, 0);
                bool rct = DoAuxiliaryliquidsuction((progress) =>
                {
                    SetControlRunningStatus(ControllerRunningStatus.Unkown, progress);
                    return ControlExecutingProgress;
                }, new EventWaitHandle[] { ctrlTaskData.WaitEvent });

                if (rct)
                {
                    result = XResult.Success;
                }
                else
                {
                    SetControlRunningStatus(ControllerRunningStatus.Unkown, 105);
                    result = XResult.Failed_By_Execute;
                }

                return new ControlTaskResult(ctrlTaskData.TaskId, result);
            });

            if (ctrlTask != null) return true;
            else return false;
        }

        /// <summary>
        /// Exhausts first; a rejected or unfinished exhaust skips the suction and ends at 105.
        /// Otherwise up to three rounds: a valve pattern, a 15 s abortable wait (60/70/80%), a
        /// second pattern, then polls every 500 ms for up to 5 s until the pump pressure reaches
        /// the threshold (90%). Success only when the threshold is reached; a signalled handle ends
        /// all rounds.
        /// </summary>
        private bool DoAuxiliaryliquidsuction(Func<int, int> setProgress, EventWaitHandle[] waitEvents)
        {
            bool success = false;
            bool IsPlus = false;
            setProgress(0);
            if (SetExhaust())
            {
                setProgress(5);
                success = WaitExhaustToFinish(waitEvents);
            }
            else
            {
                success = false;
            }
            // Progress moves to 20 even when the exhaust failed, before the final 105.
            setProgress(20);
            if (success)//成功
            {
                bool bagain = false;
                int temp = 0;
                while (temp++ < 3)
                {
                    // A rejected first valve command uses up the round without waiting, and the
                    // loop goes on to the next one.
                    if (Commands.SetValvesStatus(0, 1, 1, 0, 0, 1, 0))
                    {
                        WaitHandle[] waits = waitEvents;
                        int index = WaitHandle.WaitAny(waits, 15000);
                        if (WaitHandle.WaitTimeout != index)
                        {
                            bagain = true;
                            break;
                        }
                        if (temp == 1)
                            setProgress(60);
                        else if (temp == 2)
                            setProgress(70);
                        else if (temp == 3)
                            setProgress(80);
                        if (Commands.SetValvesStatus(0, 0, 0, 0, 0, 1, 0))
                        {
                            var ctime = Environment.TickCount;
                            while (true)
                            {
                                waits = waitEvents;
                                index = WaitHandle.WaitAny(waits, 500);
                                if (WaitHandle.WaitTimeout != index)
                                {
                                    bagain = true;
                                    break;
                                }
                                //判断压力是否合适
                                float n = 2000;
                                // Threshold is 2000, raised to 2100 when the board controls in
                                // ABS; PumpSourcePressure is compared directly with it.
                                if (Livedata.CtrllingPressureType == PressureType.ABS) n = 2100;
                                if (Livedata.PumpSourcePressure >= n)
                                {
                                    setProgress(90);
                                    IsPlus = true;
                                    break;
                                }
                                // Environment.TickCount is in milliseconds, so each round polls
                                // the pressure for at most about 5 s.
                                if (Environment.TickCount - ctime > 5000)
                                    break;
                            }
                            if (IsPlus || bagain)
                                break;
                        }
                    }
                }
            }
            // Measure is sent on every path, including aborts and a failed exhaust, so the board
            // does not stay in a valve state set here.
            Commands.SetControlStatus(IXVOTRA.Common.Enum.ControllerRunningStatus.Measure);
            if (IsPlus)
                setProgress(100);
            else
                setProgress(105);
            return IsPlus;
        }
        /// <summary>
        /// Any signalled handle returns false. If the board leaves Exhaust before 100%, the result
        /// is false. If Exhaust never starts within the window, the second loop is skipped and the
        /// result depends only on the progress read at that moment.
        /// </summary>
        private bool WaitExhaustToFinish(EventWaitHandle[] waitEvents)
        {
            int stepCount = 0;
            // Up to 20 × 500 ms is allowed for Exhaust to begin. The method then returns true only
            // if the exhaust reached 100 percent.
            while (Livedata.CtrlStatus != ControllerRunningStatus.Exhaust && (stepCount++) < 20)
            {
                WaitHandle[] waits = waitEvents;
                int index = WaitHandle.WaitAny(waits, 500);
                if (WaitHandle.WaitTimeout != index)
                    return false;

            }
            int progress = Livedata.CtrlExecutingProgress;
            while (Livedata.CtrlStatus == ControllerRunningStatus.Exhaust && progress < 100)
            {
                WaitHandle[] waits = waitEvents;
                int index = WaitHandle.WaitAny(waits, 500);
                if (WaitHandle.WaitTimeout != index)
                    return false;

                progress = Livedata.CtrlExecutingProgress;
            }
            return progress == 100;
        }
        #endregion Liquid Board Services
    }
}
