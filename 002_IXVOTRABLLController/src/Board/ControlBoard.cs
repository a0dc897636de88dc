/*
 * Abstract base for a pressure controller board that is reached over one shared serial client. It
 * holds the connection and run status, the live pressure values, the internal, external and
 * atmosphere pressure modules, and static probes for firmware version and serial number.
 * SetControl, SetMeasure and SetVent first cancel any queued control task and then go through the
 * subclass's ControlCommands. Protected per-cycle steps (front-door damping, stability judgement,
 * auto zero) update flags, sound prompts and zeroing, and a timer feeds the pressure change-rate
 * calculator. A background daemon thread runs at most one queued control task at a time and copies
 * the raw status into Status while no task holds the control state.
 */
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Xmas12.Platform.Aaeon;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Xmas12.Business;
using Xmas12.Business.Config;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Comm.Client;
using Xmas12.Core;
using Xmas12.Core.Switch;
using Xmas12.DotNetEx;
using Xmas12.Log;
using Xmas12.Protocols.Cppi;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 控制板接口类
    /// </summary>
    public abstract class ControlBoard
    {
        #region==============常数，静态变量==============
        /// <summary>
        /// 控制板地址常量
        /// </summary>
        public const byte Address = 1;

        /// <summary>
        /// 控制板的物理连接定义，串口还是CANBUS。这样屏蔽上层业务对具体连接使用的协议。
        /// </summary>
        public static Xmas12.Comm.Client.ICommClient CommClient => _LazyCommClient.Value;

        /// <summary>
        /// 写死连接串口名
        /// </summary>
        public const string COMPortName = "COM3";
        /// <summary>
        /// The Lazy wrapper builds the serial client on the first read of CommClient. Every board
        /// instance and the static helpers share that one client at 115200 baud. Lazy's default
        /// thread-safety mode creates a single instance even if two threads touch CommClient first
        /// at the same moment.
        /// </summary>
        private static Lazy<XSerialClient> _LazyCommClient = new Lazy<XSerialClient>(() => new XSerialClient(COMPortName, 115200));

        /// <summary>
        /// 控制板连接断开的状态改变事件
        /// </summary>
        public static event Action<ControlBoard, BoardConnectionStatus>? OnControlBoardConnectionStatusChanged = null;
        #endregion

        #region==============属性，成员变量==============
        /// <summary>
        /// 软件版本
        /// </summary>
        public XVersion FirmwareVersion => Feature.FirmwareVersion;
        /// <summary>
        /// 硬件版本
        /// </summary>
        public XVersion HardwareVersion => Feature.HardwareVersion;
        /// <summary>
        /// 根据软件版本和硬件版本设置控制板的功能特性
        /// </summary>
        /// <param name="firmwareVersion"></param>
        /// <param name="hardwareVersion"></param>
        public abstract void SetFeature(XVersion firmwareVersion, XVersion hardwareVersion);
        /// <summary>
        /// 控制器的连接与断开状态
        /// </summary>
        public BoardConnectionStatus ConnectionStatus
        {
            // Derived classes write this from their own connection polling. Readers get the last
            // value that was written.
            get => _ConnectionStatus;
            protected set
            {
                // The static event fires only on a real change, so writing the same status
                // repeatedly produces one notification. Because the event is static, every
                // subscriber hears about every board instance.
                if (_ConnectionStatus != value)
                {
                    _ConnectionStatus = value;
                    OnControlBoardConnectionStatusChanged?.Invoke(this, _ConnectionStatus);
                }
            }
        }
        /// <summary>
        /// Starts at Unkown, so the first assignment of any other status raises
        /// OnControlBoardConnectionStatusChanged.
        /// </summary>
        private BoardConnectionStatus _ConnectionStatus = BoardConnectionStatus.Unkown;
        /// <summary>
        /// Live Data更新模式，目前有两种：1.模块Filter更新，2.control update更新
        /// </summary>
        public int LiveDataRunningMode
        {
            get
            {
                // Liquid controllers always report mode 1 whatever was stored. The stored value is
                // still kept and is returned again if IsLiquidControl reads false.
                if (IsLiquidControl)
                    return 1;
                return _LiveRunningMode;
            }
            set
            {
                // Values outside 0..1 are ignored without error. For example, setting 2 leaves the
                // previous mode in place.
                if (value >= 0 && value <= 1)
                {
                    _LiveRunningMode = value;
                }
            }
        }
        /// <summary>
        /// Live Data更新模式，目前有两种：1.模块Filter更新，2.control update更新
        /// </summary>
        private int _LiveRunningMode = 0;
        /// <summary>
        /// 获取控制板内部控制状态
        /// </summary>
        public ControllerRunningStatus Status { get; private set; } = ControllerRunningStatus.Unkown;
        /// <summary>
        /// 控制板原始检测状态
        /// </summary>
        public ControllerRunningStatus Status_Original
        {
            // Holds the status as reported by the board itself. Status is the published value:
            // while IsControlTaskState is false, the control task daemon copies this value,
            // together with ControlExecutingProgress_Original, into Status and
            // ControlExecutingProgress.
            get => _Status_Original;
            protected set
            {
                _Status_Original = value;
            }
        }
        /// <summary>
        /// Unkown until a derived class reports the first board status.
        /// </summary>
        private ControllerRunningStatus _Status_Original = ControllerRunningStatus.Unkown;
        /// <summary>
        /// 控制动作进度，单位：%
        /// </summary>
        public int ControlExecutingProgress { get; private set; } = 0;
        /// <summary>
        /// 控制动作进度，单位：%
        /// </summary>
        public int ControlExecutingProgress_Original { get; protected set; } = 0;
        /// <summary>
        /// 是否可以执行控制命令
        /// </summary>
        public bool Controlable => ControlAbnormal.IsControlAble;
        /// <summary>
        /// 控制器状态检测类
        /// </summary>
        public ControlAbnormal ControlAbnormal { get; } = new ControlAbnormal();
        /// <summary>
        /// 气源正压力源是否超范围
        /// </summary>
        public virtual bool IsPositiveSupplyPressureOverRange => false;
        /// <summary>
        /// 气源负压力源是否超范围
        /// </summary>
        public virtual bool IsVaccumSupplyPressureOverRange => false;
        /// <summary>
        /// 最终修正过的压力值（绝对压力类型:绝对压力值, 密度修正，高度头压变换值+大气压,油压计，重力计压力=目标值+大气压,
        /// 表压，密度修正，高度头压变换值，油压计，机械重力计压力=目标值）
        /// </summary>
        public double FinalPressure_kPa { get; protected set; }
        /// <summary>
        /// 高度修正后的压力值（绝对压力类型:绝对压力，密度修正，高度头压变换值+大气压,油压计，重力计压力值，表压类型为0，一般有FinalPressure_kPa等于）
        /// </summary>
        public double HeightCorrectedPressure_kPa { get; protected set; }
        /// <summary>
        /// 归零后的压力值
        /// </summary>
        public double TaredPressure_kPa { get; protected set; }
        /// <summary>
        /// 滤波后的压力值
        /// </summary>
        public double FilteredPressure_kPa { get; protected set; }
        /// <summary>
        /// 当前设置的参考大气压下，滤波后的压力值
        /// </summary>
        public double FilteredPressure_kPa_G { get; protected set; }
        /// <summary>
        /// 控制板的压力变化率(kPa/s)
        /// </summary>
        public PressureChangeRateCalculator PressureChangeRateCalculator { get => _PressureChangeRateCalculator; protected set => _PressureChangeRateCalculator = value; }
        /// <summary>
        /// 压力变化率(kPa/s)
        /// </summary>
        private PressureChangeRateCalculator _PressureChangeRateCalculator = new PressureChangeRateCalculator(1, 1);
        /// <summary>
        /// 上次使用的压力类型
        /// </summary>
        private PressureType _LastPressureType = (PressureType)(-1);
        /// <summary>
        /// 控制板的前门是否开状态
        /// </summary>
        public bool IsFrontDoorOpened
        {
            get => _IsFrontDoorOpened;
            protected set
            {
                // The events change only when the damped state actually flips. Each branch resets
                // the opposite event before setting its own, so the two are never signalled
                // together, although both are briefly unsignalled in between.
                if (_IsFrontDoorOpened != value)
                {
                    _IsFrontDoorOpened = value;

                    // 处理前门状态事件信号
                    if (_IsFrontDoorOpened)
                    {
                        FrontDoor_Event_Closed.Reset();
                        FrontDoor_Event_Opened.Set();
                    }
                    else
                    {
                        FrontDoor_Event_Opened.Reset();
                        FrontDoor_Event_Closed.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Starts as closed while both events start unsignalled. Because the setter acts only on a
        /// change, FrontDoor_Event_Closed is first signalled after the door has been reported open
        /// and then closed once.
        /// </summary>
        private bool _IsFrontDoorOpened = false;
        /// <summary>
        /// 控制板的前门阻尼时间定义（毫秒）
        /// </summary>
        protected int FrontDoor_DampingWithMilliseconds
        {
            get
            {
                // With no Feature yet the damping is 0 ms, so a reading is published as soon as
                // the same value arrives on the next call.
                if (Feature != null)
                    return Feature.FrontDoor_DampingWithMilliseconds;
                return 0;
            }
        }

        protected bool FrontDoor_CheckEnable
        {
            get
            {
                // With no Feature the check defaults to enabled, so door readings are damped
                // rather than forced closed.
                if (Feature != null)
                    return Feature.FrontDoor_CheckEnable;
                return true;
            }
        }

        /// <summary>
        /// 控制板的前门状态检测事件信号
        /// </summary>
        public ManualResetEvent FrontDoor_Event_Opened = new ManualResetEvent(false);
        /// <summary>
        /// 控制板的前门状态检测事件信号
        /// </summary>
        public ManualResetEvent FrontDoor_Event_Closed = new ManualResetEvent(false);

        /// <summary>
        /// Candidate state and the tick at which it was first seen. A tick value of 0 means no
        /// sample has been recorded yet.
        /// </summary>
        private bool _LastFrontDoorOpened = false;
        private long _LastFrontDoorStatusRecordTickCount = 0;

        /// <summary>
        /// 前门状态的阻尼处理，新状态保持超过阻尼时间后才更新前门状态
        /// </summary>
        /// <param name="theLatestFrontDoorOpened">最新检测到的前门是否打开</param>
        protected void OnFrontDoorDamping(bool theLatestFrontDoorOpened)
        {
            // A new reading must stay the same for at least the damping time before
            // IsFrontDoorOpened takes it. For example, with 500 ms damping: open at t=1000 is
            // recorded; open at 1200 is too early because 1000+500 > 1200; open at 1600 publishes
            // opened and restarts the window at 1600. A closed reading at 1700 only restarts the
            // window.
            if (FrontDoor_CheckEnable)
            {
                if (_LastFrontDoorStatusRecordTickCount == 0)
                {
                    _LastFrontDoorOpened = theLatestFrontDoorOpened;
                    _LastFrontDoorStatusRecordTickCount = Environment.TickCount64;
                }
                else if (_LastFrontDoorOpened != theLatestFrontDoorOpened)
                {
                    // Any change of the raw reading restarts the dwell, so a door that bounces
                    // faster than the damping time never changes the published state.
                    _LastFrontDoorOpened = theLatestFrontDoorOpened;
                    _LastFrontDoorStatusRecordTickCount = Environment.TickCount64;
                }
                else if (_LastFrontDoorStatusRecordTickCount + FrontDoor_DampingWithMilliseconds <= Environment.TickCount64)
                {
                    // While the reading stays steady this republishes once per damping period. The
                    // setter ignores unchanged values, so no events are fired again.
                    IsFrontDoorOpened = _LastFrontDoorOpened;
                    _LastFrontDoorStatusRecordTickCount = Environment.TickCount64;
                }
            }
            else if (IsFrontDoorOpened)
            {
                // With checking disabled, the door is forced to closed. This signals
                // FrontDoor_Event_Closed if the door was last seen open.
                IsFrontDoorOpened = false;
            }
        }
        #endregion

        #region==============事件==============
        /// <summary>
        /// 控制器在线度事件，用于UI交互，由子方法做早期化处理，比如置null，否则会引起该类的释放死锁
        /// </summary>
        public event Action<ControlBoard, bool>? OnOnlineStatusChanged = null;
        /// <summary>
        /// 压力模块配置处理函数（用于做配置文件转换，带委托函数是因为这是与MPC关联的，不能直接在MPL中进行转换处理）
        /// </summary>
        public Action<PressureModule, ControlBoard>? PressureModuleConfigLoadingHandle = null;
        /// <summary>
        /// 控制器压力模块的在线状态改变
        /// </summary>
        public event OnPressureModuleStatusChangedHandle? OnPressureModuleStatusChanged = null;
        /// <summary>
        /// 控制器压力模块在线状态改变的委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pm"></param>
        /// <param name="isInternalModule"></param>
        /// <param name="isOnline"></param>
        public delegate void OnPressureModuleStatusChangedHandle(ControlBoard sender, PressureModule pm, bool isInternalModule, bool isOnline);
        /// <summary>
        /// 大气压模块的在线状态改变
        /// </summary>
        public event OnATMModuleStatusChangedHandle? OnATMModuleStatusChanged = null;
        /// <summary>
        /// 控制器大气压模块在线状态改变的委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="atm"></param>
        /// <param name="isOnline"></param>
        public delegate void OnATMModuleStatusChangedHandle(ControlBoard sender, PressureModule atm, bool isOnline);
        /// <summary>
        /// 控制器可控压力模块的变化事件
        /// </summary>
        public event OnControlableModulesChangedHandle? OnControlableModulesChanged = null;
        /// <summary>
        /// 控制器可控压力模块变化时发生的委托
        /// </summary>
        /// <param name="pm"></param>
        /// <param name="isAdd"></param>
        public delegate void OnControlableModulesChangedHandle(ControlBoard sender, TelveriaPressureModule pm, bool isAdd);
        /// <summary>
        /// 控制模块切换事件
        /// </summary>
        public event OnControlModuleChangingEventHandler? OnControlModuleChanging = null;
        /// <summary>
        /// 控制模块切换的委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isFinished"></param>
        public delegate void OnControlModuleChangingEventHandler(ControlBoard sender, bool isFinished);
        /// <summary>
        /// 控制应用的功能状态改变事件
        /// </summary>
        public event OnControllingFunctionItemChangedEventHandler? OnControllingFunctionItemChanged = null;
        /// <summary>
        /// 控制应用的功能状态改变事件的委托
        /// </summary>
        /// <param name="theNewFuncItem"></param>
        public delegate void OnControllingFunctionItemChangedEventHandler(ControlBoard sender, PressureFunctionalItem theNewFuncItem);
        /// <summary>
        /// Raised through TriggerOnControllingStatusChangedEvent whenever a derived class reports a
        /// new controlling status.
        /// </summary>
        public event OnControllingStatusChangedEventHandler? OnControllingStatusChanged = null;
        public delegate void OnControllingStatusChangedEventHandler(ControlBoard sender, ControllerRunningStatus status);
        /// <summary>
        /// LiveData更新事件
        /// </summary>
        public Action<ControlBoard>? OnLivedataUpdating = null;
        /// <summary>
        /// 用宏命令实现控制器归零操作
        /// </summary>
        public Func<ControlBoard, bool>? ExecuteZeroOffsetByTareFunc = null;
        #endregion

        #region==============方法==============
        /// <summary>
        /// 启动控制板服务线程
        /// </summary>
        /// <returns></returns>
        public abstract bool StartDaemon();
        /// <summary>
        /// 停止控制板服务线程
        /// </summary>
        /// <returns></returns>
        public abstract bool StopDaemon();
        /// <summary>
        /// 挂起控制板服务线程
        /// </summary>
        /// <returns></returns>
        public abstract bool SuspendDaemon();
        /// <summary>
        /// 恢复控制板服务线程
        /// </summary>
        /// <returns></returns>
        public abstract bool ResumeDaemon();
        /// <summary>
        /// 初始化，比如：读取压力模块的参数（还有通用型设置参数）
        /// </summary>
        /// <returns></returns>
        public virtual bool Initialize()
        {
            // The base implementation succeeds without doing anything; derived classes override it
            // to read module and general parameters.
            return true;
        }
        /// <summary>
        /// 反初始化，比如：复位压力模块（还有通用型设置参数，到出厂值）
        /// </summary>
        /// <returns></returns>
        public virtual bool UnInitialize()
        {
            // The base returns false, so callers see un-initialisation as not done unless a
            // derived class overrides it.
            return false;
        }
        /// <summary>
        /// 设置控制运行状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="executingProgress"></param>
        protected void SetControlRunningStatus(ControllerRunningStatus status, int executingProgress)
        {
            // Writes status and progress together. The control task daemon calls this with the raw
            // values whenever no control task holds the control state.
            Status = status;
            ControlExecutingProgress = executingProgress;
        }
        /// <summary>
        /// 检测连接
        /// </summary>
        /// <param name="swVerion"> 输出控制器软件版本号</param>
        /// <param name="sn">输出控制器SN号</param>
        public static bool CheckConnection(out XVersion swVersion, out string sn)
        {
            // The outputs are defaulted first, so on any failure callers get XVersion.Default and
            // an empty serial number.
            swVersion = XVersion.Default;
            sn = string.Empty;
            var client = CommClient;
            var dispatcher = new iCppiDispatcher(client);
            // This static probe reuses the shared client, opening it when it is closed, and wraps
            // it in a new dispatcher for this call only.
            if (!client.IsOpen) client.Connect();
            try
            {
                // The serial number is read only after the version read succeeds. Its own result
                // is not checked, so true can be returned with sn still holding whatever that call
                // produced.
                if (CppiCommands.GetFirmwareVersion(dispatcher, Address, out swVersion))
                {
                    CppiCommands.GetSerialNumber(dispatcher, Address, out sn);
                    return true;
                }
            }
            catch
            {
            }
            finally
            {
            }

            // Reached when the version read fails or any exception is thrown inside the try; the
            // empty catch turns exceptions into false.
            return false;
        }
        /// <summary>
        /// 获取控制器的版本信息（软件版本号、硬件版本号，软件CRC检测码）
        /// </summary>
        /// <param name="firmwareVersion"></param>
        /// <param name="hardwareVersion"></param>
        /// <param name="firmwareCrcCheck">输出控制器CPU上固件的CRC检测码</param>
        /// <param name="firmwareBuildTimeStr"></param>
        /// <returns></returns>
        public static bool GetVersions(out XVersion firmwareVersion, out XVersion hardwareVersion,
            out string firmwareCrcCheck, out string firmwareBuildTimeStr)
        {
            // Unlike CheckConnection, this returns false at once when a closed client cannot
            // connect.
            firmwareVersion = XVersion.Default;
            hardwareVersion = XVersion.Default;
            firmwareCrcCheck = string.Empty;
            firmwareBuildTimeStr = string.Empty;
            var client = CommClient;
            var dispatcher = new iCppiDispatcher(client);
            if (!client.IsOpen)
            {
                if (!client.Connect())
                {
                    return false;
                }
            }
            try
            {
                // The && short-circuit means the hardware version is requested only after the
                // firmware version succeeds, and both must succeed.
                if (CppiCommands.GetFirmwareVersion(dispatcher, Address, out firmwareVersion)
                    && CppiCommands.GetHardwareVersion(dispatcher, Address, out hardwareVersion))
                {
                    // The extended read fills the CRC and build-time outputs. Its boolean result
                    // and the version it parses are discarded, so true is returned even if those
                    // strings stay empty.
                    GetFirmwareVersionEx(dispatcher, out XVersion tmp, out firmwareCrcCheck, out firmwareBuildTimeStr);
                    return true;
                }
            }
            catch
            {
            }
            finally
            {
            }

            return false;
        }
        /// <summary>
        /// CPPI获取固件版本号
        /// </summary>
        public static bool GetFirmwareVersionEx(iCppiDispatcher dispatcher,out XVersion firmwareVer,
            out string crcCheck, out string buildTimeStr)
        {
            // A fresh XVersion rather than XVersion.Default is returned when the telegram fails or
            // the text cannot be parsed.
            firmwareVer = new XVersion();
            crcCheck = "";
            buildTimeStr = "";
            // Sends one request telegram to the board address through the dispatcher and expects
            // an iCppiTelegram reply; the as cast yields null for any other reply type.
            iCppiTelegram telegram = dispatcher.Execute(new iCppiTelegram(Address, 6, 7)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(telegram))
            {
                // 结果来自字符串协议
                // 示例数据 "1.0.3.4 CRC=89DCEDIL Aug 17 2015 09:53:31\r\n"
                string version = System.Text.Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                LogHelper.Info(version);
                if (!string.IsNullOrEmpty(version))
                {
                    // 去除前后多余的字符（其中前后\0结尾符最重要）
                    version = version.Trim('\0', '\r', '\n');
                    // "CRC="之前为固件版本号，之后为CRC
                    string crcString = "CRC=";
                    int pCrc = version.IndexOf(crcString);
                    // Requires text before "CRC=". If the marker is missing or at position 0, the
                    // version text, CRC and build time all stay empty, yet the method still
                    // returns true because the board answered OK.
                    if (pCrc > 0)
                    {
                        firmwareVer.Text = version.Substring(0, pCrc).Trim();
                        // 剩余文本，第1个空格之前为CRC值部分，之后为编译时间部分
                        string crcStr = version.Substring(pCrc + crcString.Length);
                        int pSpace = crcStr.IndexOf(' ');
                        if (pSpace > 0)
                        {
                            crcCheck = crcStr.Substring(0, pSpace).Trim().ToUpper();
                            buildTimeStr = crcStr.Substring(pSpace + 1).Trim();
                        }
                        else
                        {
                            // With no space after the CRC, the whole remainder becomes the CRC as
                            // is, without the Trim and ToUpper applied in the other branch.
                            crcCheck = crcStr;
                        }
                    }
                }
                // True means only that the board answered with an OK status, not that any field
                // was parsed.
                return true;
            }
            return false;
        }
        /// <summary>
        /// 透明传输
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public byte[]? TransparentBoard(string message)
        {
            // The message must be Base64 text of a complete raw telegram. Convert.FromBase64String
            // throws FormatException on invalid text, and nothing here catches it.
            if (!string.IsNullOrEmpty(message) && CommClient != null)
            {
                iCppiDispatcher dispatcher = new iCppiDispatcher(CommClient);
                byte[] buf = Convert.FromBase64String(message);

                // The bytes are sent unchanged through a dispatcher created for this call on the
                // shared client.
                iCppiTelegram telegramIn = dispatcher.Execute(new iCppiTelegram(buf)) as iCppiTelegram;
                if (iCppiTelegram.IsStatusOk(telegramIn))
                {
                    // Returns the whole reply telegram, not just its Block, and only when the
                    // status is OK and the payload is non-empty; otherwise the result is null.
                    if (telegramIn.Block.Length > 0)
                    {
                        return telegramIn.Telegram;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// 设置量程选择模式（自动或者手动）
        /// </summary>
        public RangeSelectionMode RangeSelectionMode
        {
            // Only stored here; nothing in this class reads it.
            get; set;
        }
        #endregion

        #region==============控制模式==============
        /// <summary>
        /// 当前的排空设置
        /// </summary>
        public VentSettings VentSetting { get; set; } = new VentSettings();
        /// <summary>
        /// 当前的控制目标参数
        /// </summary>
        public TargetParams TargetParams { get; private set; } = new TargetParams();
        /// <summary>
        /// 设置为压力控制，param3 可参考ControlParams
        /// CPPI::7 03d ctrl pressure [float((unit)), float(unit/s)]
        /// </summary>
        /// <param name="setValue">设定值</param>
        /// <param name="ventSettings">排空设置</param>
        /// <returns>true(成功) false(失败)</returns>
        public IXVOTRA.Common.XResult SetControl(TargetSettings targetSetting, VentSettings ventSettingParam)
        {
            // Cancels any queued or running control task before commanding directly, so a task
            // cannot keep driving the board afterwards. The protected InternalSetControl skips
            // this step.
            if (IsControlTaskState)
            {
                StopCurrentControlTask();
            }
            return InternalSetControl(targetSetting, ventSettingParam);
        }
        /// <summary>
        /// InternalSetControl
        /// </summary>
        /// <param name="setValue"></param>
        /// <param name="ventSettings"></param>
        /// <returns></returns>
        protected IXVOTRA.Common.XResult InternalSetControl(TargetSettings targetSetting, VentSettings ventSettingParam)
        {
            // When the board is not controllable, the last recorded abnormal result is returned
            // and no command is sent. TargetParams and VentSetting stay untouched in that case.
            XResult? isNotOk = GetControlAbnormalResult();
            if (isNotOk != null)
            {
                return isNotOk;
            }
            /**
             * 要更改控制模式下的控制压力
             * 普通表压控制仪只需要改变释放压力就可以了
             * 如果是带零点迭代的表压控制仪，那需要改变控制压力命令的值
             *  */
            ZeroPointControlStrategy zeroPointCtrlStrategy = targetSetting.ZeroPointCtrlStrategy;
            // Starts true, so when IsStartControl is false no command is sent but the target
            // bookkeeping below still runs, recording the target without starting control.
            bool result = true;
            // A gauge target of zero under VentToZero is reached by venting with
            // ventSettingParam rather than by a control command.
            if (XMath.IsEqual(targetSetting.InternalTargetPressure_kPa, 0) && PressureType == PressureType.Gauge
                && zeroPointCtrlStrategy == ZeroPointControlStrategy.VentToZero)
            {
                //修改释放压力
                if (targetSetting.IsStartControl)
                {
                    // Uses the vent settings passed in, not the stored VentSetting, which is
                    // replaced only after success.
                    result = ControlCommands.SetToVent(ventSettingParam);
                }
            }
            else
            {
                if (targetSetting.IsStartControl)
                {
                    // Target pressure and slew rate are narrowed to float for the command, so
                    // precision beyond about seven significant digits is lost in what the board
                    // receives.
                    result = ControlCommands.SetToControl((float)targetSetting.InternalTargetPressure_kPa,

                        (float)(targetSetting.ControlSlewRate.SlewRate_kPa_sec_ForControlCommand));
                }
            }
            // The target record is updated only when the command succeeds; on failure TargetParams
            // keeps the previous target.
            if (result)
            {
                TargetParams.UpdateNominalPressure(targetSetting.NominalTargetPressureUnit, targetSetting.NominalTargetPressure);
                // The pressure type comes from the subclass's
                // PressureTypeFromControlSettingParams, not from targetSetting.
                TargetParams.PType = (PressureTypeFromControlSettingParams);
                TargetParams.InternalTargetPressure_KPa = targetSetting.InternalTargetPressure_kPa;
                TargetParams.TargetSettings = targetSetting;
                VentSetting = ventSettingParam;
            }
            // Failed_By_Execute covers only a failed board command; the not-controllable case has
            // already returned its own result.
            return result ? IXVOTRA.Common.XResult.Success : XResult.Failed_By_Execute;
        }
        /// <summary>
        /// 设置为测量
        /// CPPI::6 CPPI_REQUEST_IO_PIN 03b switch to vent [state] //switch all devices on
        /// </summary>
        /// <returns>true(成功) false(失败)</returns>
        public bool SetMeasure()
        {
            if (IsControlTaskState)
            {
                StopCurrentControlTask();
            }
            // The task is cancelled before the measure command, and TargetParams are not changed
            // by measuring.
            return ControlCommands.SetToMeasure();
        }
        /// <summary>
        /// 设置为排空
        /// CPPI::6 CPPI_REQUEST_IO_PIN 03b switch to vent [state] //switch all devices on
        /// </summary>
        /// <param name="ventSettings">排空配置</param>
        /// <returns>true(成功) false(失败)</returns>
        public bool SetVent(VentSettings ventSetting)
        {
            if (IsControlTaskState)
            {
                StopCurrentControlTask();
            }

            // TargetParams are reset to venting before the command is sent, so they describe
            // venting even if SetToVent then returns false.
            TargetParams.PType = (PressureTypeFromControlSettingParams);
            // Receives the current atmosphere from GetAtmosphere_kPa_Abs, which falls back to 100
            // kPa when the ATM module has no valid reading.
            TargetParams.ResetToVent(IsLiquidControl, ControllingFunctionItem, GetAtmosphere_kPa_Abs());
            VentSetting = ventSetting;
            return ControlCommands.SetToVent(VentSetting);
        }
        /// <summary>
        /// 设置为排空至大气
        /// CPPI::6 CPPI_REQUEST_IO_PIN 03b switch to vent [state] //switch all devices on
        /// </summary>
        /// <returns>true(成功) false(失败)</returns>
        public bool SetExhaust()
        {
            // Unlike SetMeasure and SetVent, this neither cancels a running control task nor
            // touches TargetParams or VentSetting.
            return ControlCommands.SetToExhaust();
        }
        /// <summary>
        /// 设置控制器量程
        /// </summary>
        /// <param name="pFuncItem"></param>
        /// <param name="ventSettings"></param>
        /// <returns></returns>
        public virtual bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem pFuncItem, VentSettings ventSettings)
        {
            // 不支持模块切换的控制器默认实现是返回false，不执行任何操作
            return false;
        }
        #endregion

        #region==============压力模块==============
        /// <summary>
        /// 该控制器的可控的压力模块
        /// </summary>
        public IReadOnlyList<TelveriaPressureModule> ControllableModules => _ControllableModules;
        /// <summary>
        /// Capacity 4 is only the initial size. Entries change through AddControlableModule and
        /// RemoveControlableModule, which raise OnControlableModulesChanged.
        /// </summary>
        private List<TelveriaPressureModule> _ControllableModules = new List<TelveriaPressureModule>(4);
        /// <summary>
        /// 触发控制模块变化时的事件
        /// </summary>
        /// <param name="pm"></param>
        /// <param name="isAdd"></param>
        protected void TriggerOnControlableModulesChangedEvent(TelveriaPressureModule pm, bool isAdd)
        {
            // Subscribers are called synchronously on the caller's thread, so a slow handler
            // delays the add or remove that triggered it.
            OnControlableModulesChanged?.Invoke(this, pm, isAdd);
        }
        /// <summary>
        /// 将控制模块添加到可控的压力模块列表中，并且触发修改事件
        /// </summary>
        /// <param name="pm"></param>
        protected void AddControlableModule(TelveriaPressureModule pm)
        {
            // Duplicates are ignored, so the event fires only when the list really gains an entry.
            // Matching uses the list's equality lookup.
            if (_ControllableModules.IndexOf(pm) == -1)
            {
                _ControllableModules.Add(pm);
                TriggerOnControlableModulesChangedEvent(pm, true);
            }
        }
        /// <summary>
        /// 移除可控模块列表中的某个压力模块，并且触发事件
        /// </summary>
        /// <param name="pm"></param>
        protected void RemoveControlableModule(TelveriaPressureModule pm)
        {
            // Removing a module that is not in the list does nothing and raises no event.
            if (_ControllableModules.IndexOf(pm) >= 0)
            {
                _ControllableModules.Remove(pm);
                TriggerOnControlableModulesChangedEvent(pm, false);
            }
        }
        /// <summary>
        /// 当前控制器的内压力模块的控制模块（是对外压力模块的扩展引用，设置量程相当于同时设置其拓展量程）
        /// </summary>
        public TelveriaPressureModule ControllingModule
        {
            get => _ControllingModule;
            protected set
            {
                // Replacing the controlling module raises no event here; derived classes raise
                // OnControlModuleChanging themselves.
                if (_ControllingModule != value)
                {
                    _ControllingModule = value;
                }
            }
        }
        /// <summary>
        /// A placeholder named "Empty" is used so that reads of ControllingFunctionItem or the
        /// auto-zero checks before a subclass assigns a real module see an object rather than null.
        /// </summary>
        private TelveriaPressureModule _ControllingModule = new TelveriaPressureModule("Empty", false, AutoRangeType.Manual);
        /// <summary>
        /// 作为控制外压力模块，它的当前选中的压力功能项目
        /// </summary>
        public PressureFunctionalItem ControllingFunctionItem
        {
            get
            {
                // Reads through the controlling module's channel, so the value follows whichever
                // module is currently assigned.
                return ControllingModule.Channel.SelectedPressureFunctionalItem;
            }
            protected set
            {
                // SetFunctionalItem is called only when the new item differs from the current
                // selection, so assigning the same item has no effect.
                if (value != ControllingModule.Channel.SelectedPressureFunctionalItem)
                {
                    ControllingModule.Channel.SetFunctionalItem(value);
                }
            }
        }
        /// <summary>
        /// 是否控制模块为高压力模块（地址129）
        /// </summary>
        public bool IsHighControllingModule => ControllingModule.PMCommParams.Address == 129;
        /// <summary>
        /// 该控制器的内部压力模块集合（只读对象，不允许增减）
        /// </summary>
        public IReadOnlyList<TelveriaPressureModule> InternalModules => _InternalModules;
        /// <summary>
        /// 该控制器的内部压力模块列表（在子类中被初始化，并且可以根据选配来增减）
        /// </summary>
        protected List<TelveriaPressureModule> _InternalModules = new List<TelveriaPressureModule>(4);
        /// <summary>
        /// 该控制器的拓展压力模块集合（只读对象，不允许增减）
        /// </summary>
        public IReadOnlyList<TelveriaPressureModule> ExternalModules => _ExternalModules;
        /// <summary>
        /// 该控制器挂接的外压力模块列表（在子类中被初始化，并且可以根据选配来增减）
        /// </summary>
        protected List<TelveriaPressureModule> _ExternalModules = new List<TelveriaPressureModule>(2);
        /// <summary>
        /// 外压力模块的状态，是否在线？
        /// </summary>
        public bool IsExternalModuleOnline
        {
            get
            {
                // Only the first external module counts; with no external modules the result is
                // false.
                return _ExternalModules.Count > 0 && _ExternalModules[0].IsOnline;
            }
        }
        /// <summary>
        /// 得到控制器的大气压值（压力模块工厂用于压力计算）（KPa,Abs)
        /// </summary>
        /// <returns></returns>
        public double GetAtmosphere_kPa_Abs()
        {
            // Defaults to 100 kPa. That value is kept when the ATM module's selected item is not a
            // PressureFunctionalItem, its reference value is not a TPressureVar, or the reading is
            // NaN. For example, a reading of 101.3 returns 101.3, while NaN returns 100.
            double atmosphere = 100.0;

            // 从ATM压力模块中获取数据值
            PressureFunctionalItem? item = ATMRefModule.Channel.SelectedPressureFunctionalItem;
            if (item is PressureFunctionalItem pressureFuncItem && pressureFuncItem.VarMgr.Ref.PV is TPressureVar pressureVar)
            {
                if (!double.IsNaN(pressureVar.Value_kPa))
                    atmosphere = pressureVar.Value_kPa;
            }
            return atmosphere;
        }
        /// <summary>
        /// 大气压模块
        /// </summary>
        public abstract TelveriaPressureModule ATMRefModule { get; }
        /// <summary>
        /// 根据地址获取对应的压力模块
        /// 地址129和130对应内部模块列表，地址131对应外部模块列表
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public virtual TelveriaPressureModule? GetForwardModule(int address)
        {
            // Address 129 maps to internal index 0, 130 to internal index 1, and 131 to external
            // index 0. Any other address, or an index past the end of its list, gives null. For
            // example, with one internal module, address 130 yields index 1, which is not less
            // than 1, so null.
            TelveriaPressureModule? pm = null;
            int pm_Index;
            switch (address)
            {
                case 129:
                case 130:
                    int internalModCount = InternalModules.Count;
                    pm_Index = address - 129;
                    if (pm_Index < internalModCount)
                        pm = InternalModules[pm_Index];
                    break; ;
                case 131:
                    pm_Index = address - 131;
                    if (pm_Index < ExternalModules.Count)
                        pm = ExternalModules[pm_Index];
                    break;
            }
            return pm;
        }
        #endregion
        #region ==============压力稳定判断==============
        /// <summary>
        /// 控制压力稳定判断配置之固定稳定时间的值区间：[1, ControlStable_DwellSeconds_Max]
        /// </summary>
        public const int ControlStable_DwellSeconds_Max = 60;
        /// <summary>
        /// 在每次控制结束，是否控制压力稳定达成
        /// </summary>
        public bool IsControllingStabled
        {
            // Written only by OnStabilizing; it is true only while the status is Control and the
            // stability object reports the target reached.
            get;
            protected set;
        }
        /// <summary>
        /// 控制压力稳定判断
        /// </summary>
        public Stability ControllingStability
        {
            // Created on first use with the defaults below and reconfigured through
            // SetControlStabilityConfig.
            get => _LazyControlStability.Value;
        }
        /// <summary>
        /// 由于延后一步的策略，此函数调用后只是初始化数据
        /// </summary>
        private Lazy<Stability> _LazyControlStability = new Lazy<Stability>(() =>
        {
            Stability stability = new Stability(PressureUnit.kPa);
            stability.Enable = true;
            // Default band is 0.35 × 100 = 35 kPa on one side, with a 60 s dwell, matching the
            // value and time order of SetControlStabilityConfig.
            stability.SetConfig(StabilityType.Range, 0.35 * 100, 60);
            return stability;
        });
        /// <summary>
        /// 在每次排空结束，是否排空压力稳定达成
        /// </summary>
        public bool IsVentingStabled
        {
            get;
            protected set;
        }
        /// <summary>
        /// 排空压力稳定判断
        /// </summary>
        public Stability VentingStability
        {
            get => _LazyVentingStability.Value;
        }
        /// <summary>
        /// 由于延后一步的策略，此函数调用后只是初始化数据
        /// </summary>
        private Lazy<Stability> _LazyVentingStability = new Lazy<Stability>(() =>
        {
            Stability stability = new Stability(PressureUnit.kPa);
            stability.Enable = true;
            // The band is unbounded and the dwell is 3 s. The tolerance that matters comes from
            // the value OnStabilizing passes to IsTargetArrived.
            stability.SetConfig(StabilityType.Range, double.PositiveInfinity, 3);
            return stability;
        });
        /// <summary>
        /// 设置控制稳定判断的配置
        /// </summary>
        /// <param name="stabilityValuekPaInSingleSide"></param>
        /// <param name="stabilityTimeSeconds"></param>
        public void SetControlStabilityConfig(double stabilityValuekPaInSingleSide, int stabilityTimeSeconds)
        {
            // Always forces the Range type; only the one-sided band and the dwell come from the
            // caller.
            ControllingStability.SetConfig(StabilityType.Range, stabilityValuekPaInSingleSide, stabilityTimeSeconds);
        }
        /// <summary>
        /// 设置排空稳定判断的配置
        /// </summary>
        /// <param name="stabilityTimeSeconds"></param>
        public void SetVentStabilityConfig(int stabilityTimeSeconds)
        {
            // Keeps the unbounded band and changes only the dwell time.
            VentingStability.SetConfig(StabilityType.Range, double.PositiveInfinity, stabilityTimeSeconds);
        }
        /// <summary>
        /// 排空稳定判断的压力值
        /// </summary>
        private const double STABILIZING_VENT_DELTA_FS = 0.00050;
        /// <summary>
        /// 排空稳定判断的时间秒
        /// </summary>
        private const double STABILIZING_VENT_DwellSeconds = 10;
        /// <summary>
        /// 控制管道压力值稳定性的判断（排空、压力）
        /// </summary>
        protected void OnStabilizing()
        {
            // 获取最终的控制管道压力值
            PressureModule oModule = ControllingModule;
            // Type and unit come from the controlling module's channel and drive the vent
            // tolerance calculation below.
            PressureType pType = oModule.Channel.PType;
            PressureUnit pUnit = oModule.Channel.PUnit;

            // Controlling stability is judged only in Control and venting stability only
            // in Vent. In every other status both flags are cleared.
            bool isControlling = (Status == ControllerRunningStatus.Control);
            bool isVenting = (Status == ControllerRunningStatus.Vent);
            // The previous flags are kept so that the prompt sounds only on a false-to-true edge.
            bool oldIsControllingStabled = IsControllingStabled;
            bool oldIsVentingStabled = IsVentingStabled;
            ILiveData data = BoardLiveData;
            if (isControlling)
            {
                // In Control the check is against the nominal target pressure in kPa; the venting
                // flag is cleared at the same time.
                IsControllingStabled = ControllingStability.IsTargetArrived(TargetParams.NominalTargetPressure_kPa);
                IsVentingStabled = false;
            }
            else if (isVenting)
            {
                double range = 0;
                double ventTol;
                // The vent tolerance is 0.05 % of full scale in kPa, with absolute channels first
                // reduced by a nominal 100 kPa atmosphere. For example, gauge full scale 1000 kPa
                // gives 0.5 kPa, and absolute full scale 700 kPa gives (700 − 100) × 0.0005 = 0.3
                // kPa.
                double fs = (oModule.Channel as BaseChannel).Range.MaxAbsValue;
                double fs_kPa = PressureUnit.ConverttoKPa(fs, pUnit);
                if (pType == PressureType.Absolute)
                {
                    range = (fs_kPa - 100) * STABILIZING_VENT_DELTA_FS;
                }
                else
                {
                    range = fs_kPa * STABILIZING_VENT_DELTA_FS;
                }
                ventTol = range;
                // Venting is judged against zero with the tolerance derived from full scale above.
                IsVentingStabled = VentingStability.IsTargetArrived(0, ventTol);
                IsControllingStabled = false;
            }
            else
            {
                IsControllingStabled = false;
                IsVentingStabled = false;
            }

            // One prompt per transition into stable; remaining stable on later calls does not
            // repeat the sound.
            if (IsControllingStabled && (oldIsControllingStabled != IsControllingStabled))
            {
                SoundManager.StabilityPrompt();
            }

            if (IsVentingStabled && (oldIsVentingStabled != IsVentingStabled))
            {
                SoundManager.StabilityPrompt();
            }
        }
        /// <summary>
        /// 压力变化率计算的轮询
        /// </summary>
        protected void StartPressureChangeCalculatorUpdateTimer()
        {
            // Each call builds a new calculator, discarding earlier history. The arguments are a
            // 120000 ms data window and the 500 ms sampling period.
            int invokeTimeSpan = 500;
            PressureChangeRateCalculator = new PressureChangeRateCalculator(120000, invokeTimeSpan);// 内部数据周期是2分钟，压力变化率统计周期定义在500ms
            // The timer is created and scheduled with no initial delay only when none exists yet.
            if (_PressureChangeCalculatorUpdateTimer == null)
            {
                _PressureChangeCalculatorUpdateTimer = new Timer(UpdatePressureChangeCalculator);
                _PressureChangeCalculatorUpdateTimer.Change(0, invokeTimeSpan);
            }
        }
        protected void StopPressureChangeCalculatorUpdateTimer()
        {
            // Change(-1, -1) disables the timer without disposing it.
            _PressureChangeCalculatorUpdateTimer?.Change(-1, -1);
        }
        private Timer? _PressureChangeCalculatorUpdateTimer = null;
        protected void UpdatePressureChangeCalculator(object? state)
        {
            // Runs on a thread-pool timer thread every 500 ms and reads the subclass's live data
            // from there.
            ILiveData data = BoardLiveData;
            // History is reset whenever the controlling pressure type changes, so gauge and
            // absolute samples are never mixed. The initial value of −1 makes the first tick reset
            // as well.
            if (_LastPressureType != data.ControllingPressureType)
            {
                PressureChangeRateCalculator.Reset();
                _LastPressureType = data.ControllingPressureType;
            }
            // The pressure is narrowed to float and stored together with the board's control
            // status.
            PressureChangeRateCalculator.AddPressureKpa((float)data.Pressure_kPa, data.ControlStatus);
        }
        #endregion

        #region ==============归零==============

        protected SharedStability ZeroSharedStability
        {
            // The shared stability table is created on first use with both the manual-zero and
            // auto-zero entries.
            get => _LazyZeroSharedStability.Value;
        }
        /// <summary>
        /// 自动归零稳定判断
        /// </summary>
        protected Stability AutoZeroStability
        {
            get
            {
                // Fetched once from the shared table under the auto-zero key and cached for later
                // calls.
                if (_AutoZeroStability == null)
                    _AutoZeroStability = ZeroSharedStability[SHAREDSTABILITY_KEY_AUTOZERO];
                return _AutoZeroStability;
            }
        }
        /// <summary>
        /// 每次控制和排空结束后等待自动归零是否有效
        /// </summary>
        public bool AutoZeroEnable
        {
            get => _AutoZeroEnable;
            private set => _AutoZeroEnable = value;
        }
        /// <summary>
        /// 自动归零计数
        /// </summary>
        public int AutoZeroExecutedCount
        {
            get => _AutoZeroExecutedCount;
            private set => _AutoZeroExecutedCount = value;
        }
        /// <summary>
        /// 自动归零状态
        /// </summary>
        protected AutoZeroStatus AutoZeroState
        {
            get
            {
                return _AutoZeroState;
            }
            set
            {
                _AutoZeroState = value;
            }
        }

        /// <summary>
        /// 设置自动归零的有用性，
        /// true表示进入到控制结束或排空结束状态时如果压力达到规定的状态后进行一次归零，
        /// 同一次控制或排空结束状态只会进行一次归零动作
        /// </summary>
        /// <param name="enable"></param>
        public void SetAutoZeroEnable(bool enable)
        {
            // An existing timer is disabled whether the feature is being enabled or disabled.
            // AutoZeroState is left unchanged.
            AutoZeroEnable = enable;
            if (_AutoZeroTimer != null) _AutoZeroTimer.Change(-1, -1);
        }
        /// <summary>
        /// 自动归零稳定判断的持续时间（秒）
        /// </summary>
        public const int AutoZero_Stable_DwellSeconds = 10;
        /// <summary>
        /// AutoZeroStable的判断
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        protected bool IsAutoZeroStabled(TelveriaPressureModule pm)
        {
            // A null module never counts as stable.
            bool ret = false;
            if (pm == null)
                return ret;

            // 根据当前的量程等级设置稳定判断的阀值
            PressureFunctionalItem item = pm.Channel.SelectedPressureFunctionalItem;
            double stableRange = 0;
            double absStableRange = 0;
            // Thresholds scale in decades with the selected range level, and the absolute window
            // is always ten times the fluctuation band. For example, Middle gives a band of 0.02
            // and a window of 0.2. Levels not listed fall into the default, the lowest pair.
            switch (item.InnerRange.RangeLevel)
            {
                case PressueRangeLevel.Ultra_Low:
                case PressueRangeLevel.Extremely_Low:
                default:
                    absStableRange = 0.002;
                    stableRange = 0.0002;
                    break;
                case PressueRangeLevel.Low:
                    absStableRange = 0.02;
                    stableRange = 0.002;
                    break;
                case PressueRangeLevel.Middle:
                    absStableRange = 0.2;
                    stableRange = 0.02;
                    break;
                case PressueRangeLevel.High:
                    absStableRange = 2;
                    stableRange = 0.2;
                    break;
                case PressueRangeLevel.Ultra_High:
                    absStableRange = 20;
                    stableRange = 2;
                    break;
                case PressueRangeLevel.Extremely_High:
                    absStableRange = 200;
                    stableRange = 20;
                    break;
            }

            // The shared auto-zero entry is reconfigured on every call with the level's band and a
            // 10 s dwell.
            ZeroSharedStability.SetStability(SHAREDSTABILITY_KEY_AUTOZERO,
                                       Xmas12.Business.ProcessFunctions.StabilityType.Range,
                                       stableRange, AutoZero_Stable_DwellSeconds);
            //稳定性判断，稳定不小于10s，绝对压力低于某个值

            if (AutoZeroStability.IsTargetArrived(0, absStableRange))
            {
                ret = AutoZeroStability.IsStabled;
            }
            return ret;
        }
        /// <summary>
        /// 执行自动归零的周期调用函数（分四个状态）
        /// </summary>
        protected void OnAutoZeroing()
        {
            // Runs a three-state cycle. None moves to Doing when the condition holds, scheduling
            // the timer at 5 s delay and 5 s period. Doing falls back to None if the condition is
            // lost. AutoZeroTimerTick moves Doing to Done on the timer thread after a successful
            // zero.
            if (AutoZeroEnable)
            {
                switch (AutoZeroState)
                {
                    case AutoZeroStatus.None:
                        if (IsAutoZeroConditionMatched)
                        {
                            AutoZeroState = AutoZeroStatus.Doing;
                            // The 5 s delay means the condition must survive at least one more
                            // cycle before the first zero attempt.
                            AutoZeroTimer.Change(AutoZero_Timer_DelayMilliSeconds, AutoZero_Timer_PeriodMilliSeconds);
                        }
                        break;
                    case AutoZeroStatus.Doing:
                        if (!IsAutoZeroConditionMatched)
                        {
                            // Disables the pending tick so a condition that flickers away does not
                            // lead to a zero.
                            AutoZeroTimer.Change(-1, 0);
                            AutoZeroState = AutoZeroStatus.None;
                        }
                        break;
                    case AutoZeroStatus.Done:
                        // Done holds until the status leaves Vent, so each venting period zeroes
                        // at most once; the next venting starts over from None.
                        if (Status != ControllerRunningStatus.Vent)//如果状态不再是Hold状态，则停止自动归零计时器
                        {
                            AutoZeroTimer.Change(-1, 0);
                            AutoZeroState = AutoZeroStatus.None;
                        }
                        //保持完归零动作后的状态，不再进行任何操作。
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Virtual, so derived boards can add or relax conditions. The &amp;&amp; chain
        /// short-circuits, so IsAutoZeroStabled, which also reconfigures the shared stability
        /// entry, runs only when the earlier checks pass.
        /// </summary>
        public virtual bool IsAutoZeroConditionMatched
        {
            get
            {
                // Absolute pressure is never auto-zeroed. Only Vent with an online controlling
                // module that is stable near zero qualifies.
                return Status == ControllerRunningStatus.Vent
                    && BoardLiveData.ControllingPressureType != Xmas12.Core.PressureType.Absolute
                    && ControllingModule.IsOnline
                    && IsAutoZeroStabled(ControllingModule);
            }
        }

        protected System.Threading.Timer AutoZeroTimer
        {
            get
            {
                // Created lazily with an infinite due time, so it does nothing until OnAutoZeroing
                // schedules it.
                if (_AutoZeroTimer == null)
                    _AutoZeroTimer = new Timer((state) => { AutoZeroTimerTick(state); }, 
                        state: null, 
                        dueTime: Timeout.Infinite, period: 0);
                return _AutoZeroTimer;
            }
        }
        /// <summary>
        /// 自动归零的定时器方法
        /// </summary>
        /// <param name="state"></param>
        protected void AutoZeroTimerTick(object? state)
        {
            // The condition is checked again on the timer thread, because the status or pressure
            // may have changed since the timer was scheduled.
            if (!IsAutoZeroConditionMatched)
                return;

            // Zeroes through the channel with offset 0. If zeroing fails, the timer keeps firing
            // every 5 s and tries again while the condition holds.
            if(ControllingModule.Channel.Zero(0))
            {
                // On success the timer is stopped before the state becomes Done, and the count and
                // log record each executed zero.
                AutoZeroTimer.Change(-1, -1);
                AutoZeroState = AutoZeroStatus.Done;
                AutoZeroExecutedCount++;
                LogHelper.Info("{0} AutoZero executed {1}",ControllingModule.Channel.Range,AutoZeroExecutedCount);
            }
        }
        private bool _AutoZeroEnable = false;
        private AutoZeroStatus _AutoZeroState = AutoZeroStatus.None;
        private int _AutoZeroExecutedCount = 0;
        private System.Threading.Timer? _AutoZeroTimer = null;
        private Stability? _AutoZeroStability = null;
        #endregion

        #region ==============手动归零==============
        /// <summary>
        /// Manual zero needs a 3 s dwell, compared with 10 s for auto zero.
        /// </summary>
        public const int ManualZero_Stable_DwellSeconds = 3;
        /// <summary>
        /// 手动归零稳定判断
        /// </summary>
        protected Stability ManualZeroStability
        {
            get
            {
                // Fetched once from the shared table under the manual-zero key and cached.
                if (_ManualZeroStability == null)
                    _ManualZeroStability = ZeroSharedStability[SHAREDSTABILITY_KEY_MANUALZERO];
                return _ManualZeroStability;
            }
        }
        public bool IsManaualZeroConditionMatched()
        {
            // Requires only Vent status and stability. Unlike auto zero, there is no pressure-type
            // check and no module-online check.
            bool ret = (Status == ControllerRunningStatus.Vent && IsManualZeroStabled(ControllingModule));
            return ret;
        }
        const string SHAREDSTABILITY_KEY_MANUALZERO = "Stability_ManualZero";
        const string SHAREDSTABILITY_KEY_AUTOZERO = "Stability_AutoZero";
        const int AutoZero_Timer_DelayMilliSeconds = 5 * 1000;
        const int AutoZero_Timer_PeriodMilliSeconds = 5 * 1000;
        /// <summary>
        /// Both entries start with a 0.002 band. IsManualZeroStabled and IsAutoZeroStabled replace
        /// the band per range level on each call.
        /// </summary>
        private Lazy<SharedStability> _LazyZeroSharedStability = new Lazy<SharedStability>(() =>
        {
            SharedStability sharedStability = new SharedStability();
            sharedStability.SetStability(SHAREDSTABILITY_KEY_MANUALZERO, StabilityType.Range, 0.002, ManualZero_Stable_DwellSeconds);
            sharedStability.SetStability(SHAREDSTABILITY_KEY_AUTOZERO, StabilityType.Range, 0.002, AutoZero_Stable_DwellSeconds);

            return sharedStability;
        });

        /// <summary>
        /// 手动归零，因为手动归零需要满足的归零条件较少，跟自动归零的方法不同
        /// </summary>
        /// <param name="pm">控制</param>
        /// <returns></returns>
        protected bool IsManualZeroStabled(TelveriaPressureModule pm)
        {
            bool ret = false;
            if (pm == null)
                return ret;
            PressureFunctionalItem item = pm.Channel.SelectedPressureFunctionalItem;
            // The absolute window is 1 % of the selected range's full scale converted to kPa. For
            // example, a 200 kPa range gives a 2 kPa window.
            double absStableRange = PressureUnit.ConverttoKPa(item.PRange.MaxAbsValue, item.PRange.PUnit) * 0.01;

            double stableRange = 0;
            // Uses the same decade table of fluctuation bands as auto zero, including the default
            // for unlisted levels.
            switch (item.InnerRange.RangeLevel)
            {
                case PressueRangeLevel.Ultra_Low:
                case PressueRangeLevel.Extremely_Low:
                default:
                    stableRange = 0.0002;
                    break;
                case PressueRangeLevel.Low:
                    stableRange = 0.002;
                    break;
                case PressueRangeLevel.Middle:
                    stableRange = 0.02;
                    break;
                case PressueRangeLevel.High:
                    stableRange = 0.2;
                    break;
                case PressueRangeLevel.Ultra_High:
                    stableRange = 2;
                    break;
                case PressueRangeLevel.Extremely_High:
                    stableRange = 20;
                    break;
            }
            ZeroSharedStability.SetStability(SHAREDSTABILITY_KEY_MANUALZERO,
                                    Xmas12.Business.ProcessFunctions.StabilityType.Range,
                                    stableRange, 
                                    ManualZero_Stable_DwellSeconds);
            // Stable only when within the window around zero and the 3 s dwell is satisfied.
            if (ManualZeroStability.IsTargetArrived(0, absStableRange))
            {
                ret = ManualZeroStability.IsStabled;
            }
            return ret;
        }
        private Stability? _ManualZeroStability = null;
        /// <summary>
        /// 归零方法之单一压力模块归零
        /// </summary>
        /// <param name="offset">传入0表示直接归零</param>
        /// <returns></returns>
        public bool Zero(double offset)
        {
            // Zeroes through the module's command interface, with no status or stability check.
            // Auto zero instead goes through the channel.
            bool ret = ControllingModule.PMCommands.Zero(offset);
            return ret;
        }
        #endregion

        #region==============辅助方法==============
        /// <summary>
        /// 获取控制异常的结果，可以执行控制时返回null
        /// </summary>
        /// <returns></returns>
        protected XResult? GetControlAbnormalResult()
        {
            // Null means control is allowed. Otherwise the last result recorded by ControlAbnormal
            // is returned for callers to pass on.
            if (!Controlable)
            {
                XResult result= this.ControlAbnormal.GetLastResult();                     
                return result;
            }
            return null;
        }
        #endregion

        #region==============控制器酬答属性有效性判断==============
        /// <summary>
        /// 该类ControlBoard支持的控制功能类型（目前压力为主）
        /// </summary>
        public abstract ControlBoardFeature Feature { get; }
        /// <summary>
        /// 控制类别
        /// </summary>
        public abstract bool IsLiquidControl { get; }
        /// <summary>
        /// 控制板的实时数据
        /// </summary>
        public abstract ILiveData BoardLiveData { get; }

        /// <summary>
        /// 实时数据使用的压力类型，在基类中可以获取设置项
        /// </summary>
        public abstract PressureType PressureType { get; }
        /// <summary>
        /// 相关的压力类型
        /// </summary>
        public abstract PressureType PressureTypeFromControlSettingParams { get; }
        /// <summary>
        /// 控制板的控制命令接口
        /// </summary>
        public abstract IControlCommands ControlCommands { get; }
        #endregion
        /// <summary>
        /// Written only by UpdateSwitchStatus.
        /// </summary>
        public Xmas12.Core.Switch.SwitchStatus SwitchStatus { get; private set; }
        public SwitchCategory SwitchCategory { get; set; }
        private SwitchCategory _LastSwitchCategory = default;
        public SwitchActionData SwitchAction { get; } = new SwitchActionData();
        /// <summary>
        /// 更新开关状态，强行覆盖当前状态
        /// </summary>
        /// <param name="swSignalLevel"></param>
        /// <returns>状态值是否变化，true表示状态发生了变化，false表示状态没有变化</returns>
        protected bool UpdateSwitchStatus(int swSignalLevel)
        {
            // In Auto category, signal level 0 means Open and anything else means Closed; other
            // categories invert this. For example, Auto with level 0 gives Open.
            bool IsLogicChanged = false;
            SwitchStatus lastSwStatus = SwitchStatus;
            // A category change is treated as a new baseline rather than a switch action.
            if (SwitchCategory != _LastSwitchCategory)
            {
                _LastSwitchCategory = SwitchCategory;
                IsLogicChanged = true;
            }
            if (SwitchCategory == SwitchCategory.Auto)
            {
                SwitchStatus = swSignalLevel == 0 ? SwitchStatus.Open : SwitchStatus.Closed;
            }
            else
            {
                SwitchStatus = swSignalLevel == 0 ? SwitchStatus.Closed : SwitchStatus.Open;
            }

            // After a category change, the method reports no change for that call. For example,
            // Auto with level 0 is Open; switching category with level still 0 gives Closed but
            // returns false.
            if (IsLogicChanged) lastSwStatus = SwitchStatus;

            return lastSwStatus != SwitchStatus;
        }
        /// <summary>
        /// 更新开关的动作状态值
        /// </summary>
        protected void UpdateSwitchActionData(PressureFunctionalItem pFuncItem, SwitchStatus swStatus, SwitchingValueType swValueType, double actionValue_kPa, PressureType pType)
        {
            // The corrected value starts from the raw action value, and the raw value is still
            // passed on alongside it below.
            double newActionValue_kPa = actionValue_kPa;
            int decimals = 0;
            // With a null functional item, no corrections are applied and decimals stay 0.
            if (pFuncItem is PressureFunctionalItem pressureFuncItem)
            {
                decimals = pressureFuncItem.Decimals;
                TareConfig tareconfig = pressureFuncItem.FuncMgr.configHelper.GetTareConfig();
                // An enabled tare is removed from the value before any height correction is
                // applied.
                if (tareconfig.Enable)
                {
                    //修正去皮值
                    newActionValue_kPa -= tareconfig.TareValue;
                }
                HeightCorrectionConfig heightCorrectionconfig = pressureFuncItem.FuncMgr.configHelper.GetHeightCorrectionConfig();
                if (heightCorrectionconfig.Enable)
                {
                    var temperatureUnitObj = heightCorrectionconfig.TemperatureUnit;
                    // Falls back to Celsius when the configured unit is not a TemperatureUnit.
                    TemperatureUnit tUnit = temperatureUnitObj is TemperatureUnit ? (TemperatureUnit)temperatureUnitObj : TemperatureUnit.C;
                    double temperate_c = TemperatureUnit.ConvertToCelsius(heightCorrectionconfig.TemperatureValue, tUnit);
                    TPressureVar? atmVar = pressureFuncItem.VarMgr["Atm"] as TPressureVar;
                    // Without an "Atm" variable, NaN is passed as the atmosphere to the height
                    // correction.
                    double atm = atmVar != null ? atmVar.Value_kPa : double.NaN;
                    //高度头压修正
                    newActionValue_kPa = HeightCorrection.CalculateHeightCorrection(IsLiquidControl, PressureType, newActionValue_kPa, heightCorrectionconfig.GetDensity_SI(),
                        heightCorrectionconfig.GetGravity_SI(), heightCorrectionconfig.GetHeight_SI(), temperate_c, atm, PressureType != PressureType.Absolute);
                }
            }
            // Both the corrected and the raw values are stored, under the closed or open slot
            // chosen by the switch status.
            if (swStatus == SwitchStatus.Closed)
                SwitchAction.SetClosedValue(pType, swValueType, newActionValue_kPa, actionValue_kPa, decimals);
            else
                SwitchAction.SetOpenValue(pType, swValueType, newActionValue_kPa, actionValue_kPa, decimals);
        }
        #region 参数读写= Task
        /// <summary>
        /// 读取序列号
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public bool GetSerialNumber(out string sn)
        {
            bool ret = false;
            // SerialNumber is cached only when the read succeeds; on failure it keeps its previous
            // value.
            if (ControlCommands.Commands.GetSerialNumber(out sn))
            {
                SerialNumber = sn;
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// 设置序列号
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public bool SetSerialNumber(string sn)
        {
            bool ret = false;
            // The cache is updated only after the board accepts the new serial number.
            if (ControlCommands.Commands.SetSerialNumber(sn))
            {
                SerialNumber = sn;
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; protected set; } = string.Empty;
        #endregion

        protected void TriggerOnPressureModuleStatusChangedEvent(PressureModule pm, bool isInternalModule, bool isOnline)
        {
            // On coming online the config loading handler runs before subscribers are notified, so
            // they see the loaded configuration.
            if (isOnline)
                PressureModuleConfigLoadingHandle?.Invoke(pm, this);
            OnPressureModuleStatusChanged?.Invoke(this, pm, isInternalModule, isOnline);
        }
        protected void TriggerOnATMModuleStatusChangedEvent(PressureModule atm, bool isOnline)
        {
            // Same ordering as for pressure modules: configuration is loaded first, then
            // OnATMModuleStatusChanged is raised.
            if (isOnline)
                PressureModuleConfigLoadingHandle?.Invoke(atm, this);
            OnATMModuleStatusChanged?.Invoke(this, atm, isOnline);
        }
        protected void TriggerOnControlModuleChangingEvent(bool isFinished)
        {
            // These trigger helpers call subscribers synchronously on the caller's thread.
            OnControlModuleChanging?.Invoke(this, isFinished);
        }
        protected void TriggerOnControllingFunctionItemChangedEvent(PressureFunctionalItem theNewFuncItem)
        {
            OnControllingFunctionItemChanged?.Invoke(this, theNewFuncItem);
        }
        protected void TriggerOnControllingStatusChangedEvent(ControllerRunningStatus status)
        {
            OnControllingStatusChanged?.Invoke(this, status);
        }

        #region==============控制线程任务，主要有压力变化速率、软开关等==============
        public ControlTaskResult LastControlTaskResult => _LastControlTaskResult;
        /// <summary>
        /// Holds the result of the last finished task; ControlTaskResult.Empty is used for tasks
        /// that threw.
        /// </summary>
        private ControlTaskResult _LastControlTaskResult = ControlTaskResult.Empty;
        /// <summary>
        /// 是否有控制任务线程正在运行
        /// </summary>
        public bool IsControlTaskRunning => _ControlTaskDataQueue.Count > 0;
        /// <summary>
        /// 当前是控制动作
        /// </summary>
        public bool IsControlTaskState { get; private set; }
        /// <summary>
        /// 启动控制任务
        /// </summary>
        /// <param name="execFunc">被执行的任务</param>
        /// <returns></returns>
        protected ControlTaskData? StartNewControlTask(Func<ControlTaskData, ControlTaskResult> execFunc)
        {
            // Only one task is allowed at a time. While one is queued or running, this returns
            // null and enqueues nothing, so callers must check for null.
            if (_ControlTaskDataQueue.Count > 0)
            {
                return null;
            }
            // Each task gets the next generated id and carries its own cancellation source and
            // wait event.
            ControlTaskData taskData = new ControlTaskData(ControlTaskIDGenerator.GetNext(), execFunc);
            _ControlTaskDataQueue.Enqueue(taskData);

            return taskData;
        }
        /// <summary>
        /// 停止控制任务
        /// </summary>
        public void StopCurrentControlTask()
        {
            // Dequeuing removes the task, so the daemon's identity check will not remove a
            // successor. The token is cancelled and the wait event set so a task blocked on either
            // can return.
            if (_ControlTaskDataQueue.TryDequeue(out ControlTaskData? taskData) && taskData != null)
            {
                taskData.CancellationTokenSource.Cancel();
                taskData.WaitEvent.Set();
            }
            // Cleared at once, even if the task's function has not returned yet, which lets the
            // daemon go back to mirroring the raw status.
            IsControlTaskState = false;
        }
        /// <summary>
        /// 启动控制任务线程程序
        /// </summary>
        protected void StartControlTaskDaemon()
        {
            // The exit flag and wake event are reset before the thread starts. The thread is
            // created only if none exists, runs as a background thread so it does not keep the
            // process alive, and has above-normal priority.
            _IsExitControlTaskDaemonThreadFlag = false;
            _ControlTaskWaitEvent.Reset();

            if (_ControlTaskDaemonThread == null)
            {
                _ControlTaskDaemonThread = new Thread(OnControlTaskRunning);
                _ControlTaskDaemonThread.IsBackground = true;
                _ControlTaskDaemonThread.Priority = ThreadPriority.AboveNormal;
                _ControlTaskDaemonThread.Start();
            }
        }
        /// <summary>
        /// 退出控制任务线程程序
        /// </summary>
        protected void StopControlTaskDaemon()
        {
            // Sets the exit flag, wakes the wait, cancels any task, then joins for at most 200 ms
            // before dropping the reference. A thread still running after that exits on its next
            // check, because it no longer matches _ControlTaskDaemonThread.
            _IsExitControlTaskDaemonThreadFlag = true;
            _ControlTaskWaitEvent.Set();
            StopCurrentControlTask();
            _ControlTaskDaemonThread?.Join(200);
            _ControlTaskDaemonThread = null;
        }

        /// <summary>
        /// 控制任务线程之任务执行函数
        /// </summary>
        private void OnControlTaskRunning()
        {
            // The ReferenceEquals check makes an old thread stop even if StartControlTaskDaemon
            // has already created a new one.
            while (!_IsExitControlTaskDaemonThreadFlag && ReferenceEquals(_ControlTaskDaemonThread, Thread.CurrentThread))
            {
                // Peek rather than dequeue keeps the task in the queue while it runs, so
                // IsControlTaskRunning stays true and StartNewControlTask refuses new work.
                if (_ControlTaskDataQueue.TryPeek(out ControlTaskData? taskData))
                {
                    TaskCompletionSource<ControlTaskResult> tcs = new TaskCompletionSource<ControlTaskResult>();                 
                    // The task body runs on the thread pool while this daemon thread blocks on
                    // tcs.Task.Result. Exceptions are logged and turned into
                    // ControlTaskResult.Empty, so the wait always ends.
                    _ = Task.Run(() =>
                        {
                            // Set at the start of every task; inside this class only
                            // StopCurrentControlTask clears it.
                            IsControlTaskState = true;
                            try
                            {
                                ControlTaskResult result = taskData.ExecuteFunc.Invoke(taskData);
                                tcs.SetResult(result);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Info(ex.ToString());
                                tcs.TrySetResult(ControlTaskResult.Empty);
                            }
                        }
                    );
                    _LastControlTaskResult = tcs.Task.Result;
                    // The task is removed only if it is still at the head. If
                    // StopCurrentControlTask already took it and another task was queued, the
                    // newer task is left alone.
                    if (_ControlTaskDataQueue.TryPeek(out ControlTaskData? head) && ReferenceEquals(head, taskData))
                        _ControlTaskDataQueue.TryDequeue(out _);// 移除控制任务
                }

                // While no task holds the control state, Status and progress follow the raw board
                // values.
                if (!IsControlTaskState)
                {
                    //确保控制结构发生以内，历史控制是都一个任务
                    SetControlRunningStatus(Status_Original, ControlExecutingProgress_Original);
                }

                // Polls every 200 ms; StopControlTaskDaemon sets the event so the loop notices the
                // exit flag at once.
                _ControlTaskWaitEvent.WaitOne(200);
            }
        }
        /// <summary>
        /// 控制任务队列数组
        /// </summary>
        private ConcurrentQueue<ControlTaskData> _ControlTaskDataQueue = new ConcurrentQueue<ControlTaskData>();
        /// <summary>
        /// 控制任务线程信号
        /// </summary>
        private ManualResetEvent _ControlTaskWaitEvent = new ManualResetEvent(false);
        /// <summary>
        /// 控制任务线程
        /// </summary>
        private Thread? _ControlTaskDaemonThread = null;
        /// <summary>
        /// 设置控制任务线程退出
        /// </summary>
        private bool _IsExitControlTaskDaemonThreadFlag = false;
        #endregion

    }
}
