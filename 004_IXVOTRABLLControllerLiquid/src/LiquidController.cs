/*
 * Drives the liquid pressure controller through the single LiquidControlBoard instance. Initialize
 * wires board events, initializes the board, seeds accumulator data, registers front-door
 * handling, starts the board daemon and diagnosis, and then launches a background reciprocation
 * loop. Board events keep the list of controllable functional items and the stability and filter
 * thresholds in step with modules coming and going and with the selected controlling item.
 * SetControlOption sends settings to the board only when mode-relevant fields differ, then
 * re-applies stability, auto-zero and auto-range. The reciprocation loop polls live data and,
 * during control, passes piston-limit cases to the board and watches control progress.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter;
using IXVOTRA.DataCenter.Data.SystemStatus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xmas12.Business;
using Xmas12.Business.Config;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Log;

namespace IXVOTRA.BLL.Controller.Liquid
{
    /// <summary>
    /// Carries a single float behind a plain get/set property.
    /// </summary>
    public struct ControllerLiveFeatures
    {
        private float _InternalPumpVacuumAbilityPercent;
        public float InternalPumpVacuumAbilityPercent { get { return _InternalPumpVacuumAbilityPercent; } set { _InternalPumpVacuumAbilityPercent = value; } }
    }
    public class LiquidController : BaseController
    {
        /// <summary>
        /// Resolves the board singleton on every access; Board returns the same object, so
        /// base-class code and this class always act on one board.
        /// </summary>
        public LiquidControlBoard LiquidBoard { get => LiquidControlBoard.Instance; }
        public override ControlBoard Board => LiquidBoard;

        /// <summary>
        /// Set to true by ReciprocationControlTask itself when it starts, so a second
        /// InitializeReciprocationControl call does not start another loop.
        /// </summary>
        private bool ReciprocationControlIsInitFlag = false;

        public LiquidController(XVersion firmwareVersion, XVersion hardwareVersion) : base(firmwareVersion, hardwareVersion)
        {

        }

        /// <summary>
        /// 初始化控制器与下位机，并进行基本的前置动作
        /// </summary>
        /// <param name="pressureModuleConfigLoadingHandle"></param>
        /// <returns></returns>
        public override bool Initialize(Action<PressureModule, ControlBoard> pressureModuleConfigLoadingHandle)
        {
            // The board uses this handler when it loads pressure module configuration.
            this.Board.PressureModuleConfigLoadingHandle = pressureModuleConfigLoadingHandle;
            // Removing each handler before adding it keeps a single subscription if Initialize
            // runs again.
            this.Board.OnControlableModulesChanged -= Board_OnControlableModulesChanged;
            this.Board.OnControlableModulesChanged += Board_OnControlableModulesChanged;
            this.Board.OnControllingFunctionItemChanged -= Board_OnControllingFunctionItemChanged;
            this.Board.OnControllingFunctionItemChanged += Board_OnControllingFunctionItemChanged;
            // Plain assignment, so it replaces any earlier live-data callback rather than adding
            // to it.
            this.Board.OnLivedataUpdating = Board_OnLiveDataUpdating;

            // On failure, returns before the accumulator, front-door, daemon, diagnosis and
            // reciprocation steps run.
            if (this.Board.Initialize() == false)
            {
                LogHelper.Error("Liquid Board intialized failed!!!");
                return false;
            }

            //蓄能器初始化
            Accumulator accdata = DataManager.ReadAccumulatorData();
            // Seeds the board with the last stored accumulator pressure in kPa and its update
            // time.
            LiquidBoard.UpdateAccumulatorInfo(accdata.Pressure_kPa, accdata.UpdateDateTime);

            //注册前门处理方法
            FrontDoorManager.Instance.OnFrontDoorOpeningTaskMethod = OnFrontDoorOpening;

            // Records the ATM reference module's currently selected functional item.
            ATMRefFuncItem = (LiquidBoard.ATMRefModule as PressureModule).Channel.SelectedPressureFunctionalItem;
            // The daemon starts only after the event handlers and the accumulator state are in
            // place.
            LiquidBoard.StartDaemon();

            LiquidDiagnosis.Initialize(this);

            // Started last; Initialize returns true without waiting for the loop, which never
            // ends.
            InitializeReciprocationControl();

            return true;
        }

        /// <summary>
        /// Any change of controlling item recomputes the stability band from the new item's span.
        /// </summary>
        private void Board_OnControllingFunctionItemChanged(ControlBoard sender, PressureFunctionalItem theNewFuncItem)
        {
            //设置控制稳定判断的时间与值
            SetControlFunctionItemStabilty();
        }

        /// <summary>
        /// 设置在控制过程中的稳定判断的范围kPa与时间s
        /// </summary>
        private void SetControlFunctionItemStabilty()
        {
            // FS is the selected item's range span converted from its own unit to kPa; a 0–2000
            // kPa range gives FS = 2000.
            double FS = SelectedControllingFuncItem.Range.Span.ConverttoKPa(SelectedControllingFuncItem.PUnit);

            // The same single-sided band sets the board's stability window and becomes the filter
            // MaxDelta of the online modules below.
            double singleSidePressurekPa = ControlOption.StabilityOption.GetStabilityValuekPaInSingleSide(FS);
            Board.SetControlStabilityConfig(singleSidePressurekPa, ControlOption.StabilityOption.StabilityTimeSeconds);

            // Only the IPMH module and the first external module receive the band.
            if (LiquidBoard.IPMH.IsOnline)
            {
                SetPMFilterMaxDelta(LiquidBoard.IPMH, singleSidePressurekPa);
            }
            if (LiquidBoard.IsExternalModuleOnline)
            {
                SetPMFilterMaxDelta(LiquidBoard.ExternalModules[0], singleSidePressurekPa);
            }
        }
        /// <summary>
        /// Updates each functional item of the module whose filter is enabled; items with disabled
        /// filters keep their settings.
        /// </summary>
        private void SetPMFilterMaxDelta(TelveriaPressureModule pm, double singleSide_kPa)
        {
            foreach (IFunctionalItem item in (pm as PressureModule).Channel.FunctionalItems)
            {
                // Read-modify-write of the filter config; the unit is forced to kPa because the
                // band is computed in kPa.
                FilterConfig filterConfig = item.FuncMgr.configHelper.GetFilterConfig();
                if (filterConfig.Enable)
                {
                    filterConfig.MaxDelta = singleSide_kPa;
                    filterConfig.MaxDeltaUnit = PressureUnit.kPa;
                    item.FuncMgr.configHelper.SetFilterConfig(filterConfig);
                }
            }
        }

        /// <summary>
        /// Adds a module's pressure functional items to the controllable list when it appears, and
        /// removes them when it goes away.
        /// </summary>
        private void Board_OnControlableModulesChanged(ControlBoard sender, TelveriaPressureModule pm, bool isAdd)
        {
            if (isAdd)
            {
                if (LiquidBoard.IPMH == pm)
                {
                    // IPMH items get logical ids 21, 22, 23 and so on, in channel order.
                    int i = 1;
                    foreach (PressureFunctionalItem item in (pm as PressureModule).Channel.PressureFunctionalItems)
                    {
                        item.LogicalId = 20 + i;
                        i++;
                        _ControlableFuncItems.Add(item);
                    }
                    //自动量程时要开启内置自动压力量程功能
                    (pm as PressureModule).Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                }
                // Only the first external module is matched.
                if (LiquidBoard.IsExternalModuleOnline && LiquidBoard.ExternalModules[0] == pm)
                {
                    int i = 1;
                    foreach (PressureFunctionalItem item in (pm as PressureModule).Channel.PressureFunctionalItems)
                    {
                        // External module items get logical ids 41, 42 and so on.
                        item.LogicalId = 40 + i;
                        i++;
                        _ControlableFuncItems.Add(item);
                    }
                    //自动量程时要开启内置自动压力量程功能
                    (pm as PressureModule).Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                }
            }
            else
            {
                //删除所有的功能项
                foreach (PressureFunctionalItem item in (pm as PressureModule).Channel.PressureFunctionalItems.Where(o => (o is PressureFunctionalItem_AutoRange) == false))
                    _ControlableFuncItems.Remove(item);

                // Runs when an external module is removed and it owned the selected controlling
                // item. The selection falls back to IPMH's first item, but only if IPMH is online;
                // otherwise the selection stays unchanged.
                if (pm.IsInnerModule == false && SelectedControllingFuncItem.Channel.Module.Id == pm.Id)
                {
                    if (LiquidBoard.IPMH.IsOnline)
                    {
                        SetSelectedPressureFunctionItem((LiquidBoard.IPMH as PressureModule).Channel.PressureFunctionalItems[0]);
                    }
                }
            }
        }
        /// <summary>
        /// 释放控制器
        /// </summary>
        /// <returns></returns>
        public override bool UnInitialize()
        {
            // Delegates to the board; the event subscriptions made in Initialize are left in
            // place.
            return this.Board.UnInitialize();
        }

        /// <summary>
        /// Runs on each live-data update and feeds the selected controlling item's PV, in kPa, into
        /// Statistics. The PV is skipped when it is not a TPressureVar, and the tare is applied
        /// only when the item has one.
        /// </summary>
        private void Board_OnLiveDataUpdating(ControlBoard board)
        {
            PressureFunctionalItem funcItem = SelectedControllingFuncItem;
            TPressureVar var = funcItem.VarMgr.Ref.PV as TPressureVar;
            if (var != null)
            {
                Statistics.Execute(var.Value_kPa, null);
            }
            Tare tare = funcItem.FuncMgr.GetProcessFunction<Tare>();
            if (tare != null)
                Statistics.SetTare(tare);
        }

        /// <summary>
        /// 启动之前的往复控制服务
        /// </summary>
        internal void InitializeReciprocationControl()
        {
            // Returns if the loop has already started.
            if (ReciprocationControlIsInitFlag)
            {
                return;
            }

            // Fire-and-forget; the task never completes.
            Task.Run(ReciprocationControlTask);
        }

        /// <summary>
        /// 往复控制关闭外部采集阀
        /// </summary>
        internal void CloseReciprocationExtValve()
        {
            // Turns off DRV1 and DRV2 independently, each only when it is in reciprocation mode
            // and currently on; a missing service or driver is skipped.
            var drv1 = ExtendInterfaceService.Instance?.DRV1;
            if (drv1?.RunningMode?.Mode == ExtendInterfaceRunningMode.ReciprocationControl && drv1.IsOn)
            {
                drv1.SetStatus(false);
            }

            var drv2 = ExtendInterfaceService.Instance?.DRV2;
            if (drv2?.RunningMode?.Mode == ExtendInterfaceRunningMode.ReciprocationControl && drv2.IsOn)
            {
                drv2.SetStatus(false);
            }
        }

        /// <summary>
        /// 往复控制开启外部采集阀
        /// </summary>
        internal bool OpenReciprocationExtValve()
        {
            // DRV2 is opened only after DRV1 was in reciprocation mode and opened successfully. If
            // DRV1 is not in that mode, the method returns false without touching DRV2. If DRV2 is
            // not in that mode, the result is DRV1's.
            bool success = false;

            var drv1 = ExtendInterfaceService.Instance?.DRV1;
            if (drv1?.RunningMode?.Mode == ExtendInterfaceRunningMode.ReciprocationControl)
            {
                success = drv1.SetStatus(true);
            }

            if (!success)
            {
                return success;
            }

            var drv2 = ExtendInterfaceService.Instance?.DRV2;
            if (drv2?.RunningMode?.Mode == ExtendInterfaceRunningMode.ReciprocationControl)
            {
                success = drv2.SetStatus(true);
            }

            return success;
        }

        /// <summary>
        /// 设置控制选项
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public override bool SetControlOption(ControlOption option)
        {
            // The board round-trip is needed only when the pressure type, slew rate, auto-vent
            // pressure, volume type or fixed volume differ from the current option.
            bool modeHasChanged = false;
            if (option.PressureType != ControlOption.PressureType || option.ControlSlewRateOption != ControlOption.ControlSlewRateOption || option.AutoVentPressurekPa.IsEqual(ControlOption.AutoVentPressurekPa) == false || option.VolumeType != ControlOption.VolumeType
                || option.VolumeML_Fixed.IsEqual(ControlOption.VolumeML_Fixed) == false)
                modeHasChanged = true;
            bool a = true;
            if (modeHasChanged)
            {
                // If the board rejects the settings, ControlOption is not replaced and the method
                // returns false.
                if (LiquidBoard.SetControlSettingParameters(new LiquidControlSettingParameters(option)) == false)
                    a = false;
            }
            if (a)
            {
                bool pressureTypeChanged = false;
                // The value is TargetPressure offset by 100 kPa expressed in the current unit.
                // With unit kPa and target 50, a switch to Positive gives 150; any other switch
                // gives -50.
                double velocityEngineeringValue = 0;
                if (option.PressureType != ControlOption.PressureType)
                {
                    pressureTypeChanged = true;
                    //当切换模式时自动进行一次方向性概念下的降速，以便于避免变化很大导致的表现时稳定的或者进入假稳定状态
                    if (option.PressureType == PressureType.Positive)
                        velocityEngineeringValue = TargetPressure + (100.0f).ConvertFromKPa(PressureUnit);
                    else
                        velocityEngineeringValue = TargetPressure - (100.0f).ConvertFromKPa(PressureUnit);
                }
                // Assigned before SetControlFunctionItemStabilty so that the stability band uses
                // the new stability option.
                ControlOption = option;
                SetControlFunctionItemStabilty();

                // Auto-zero is re-sent on every accepted option, not just on mode changes.
                Board.SetAutoZeroEnable(ControlOption.IsAutoZero);
                if (pressureTypeChanged)
                {
                    //根据当前转换大气模式后的量，来确定目标大气模式的速度转换量
                    SetControl(PressureType, velocityEngineeringValue, PressureUnit, Status == ControllerRunningStatus.Control);

                    // The board switch action is reset after the new setpoint and before the
                    // change is announced.
                    Board.SwitchAction.Reset();
                    OnPressureTypeChanged(option.PressureType);
                }
                // Auto-range is re-applied to the online IPMH and first external modules, and the
                // board's range selection mode is updated to match.
                if (LiquidBoard.IPMH.IsOnline)
                    (LiquidBoard.IPMH as PressureModule).Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                if (LiquidBoard.IsExternalModuleOnline)
                {
                    TelveriaPressureModule module = LiquidBoard.ExternalModules[0];
                    (module as PressureModule).Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                }
                this.Board.RangeSelectionMode = ControlOption.RangeSelectionMode;
            }
            return a;
        }

        #region 前门处理方法
        /// <summary>
        /// 前门开启时的任务方法
        /// </summary>
        /// <param name="frontDoorContext"></param>
        private void OnFrontDoorOpening(FrontDoorManager.FrontDoorRunningContext frontDoorContext)
        {
            // Progress goes to 5, the controller exhausts, and progress goes to 10. It then waits
            // up to 30000 ms for venting; if the wait fails, it returns without venting or
            // checking the accumulator.
            frontDoorContext.SetProgress(5);
            SetExhaust();
            frontDoorContext.SetProgress(10);
            if (frontDoorContext.Manager.WaitVentToFinished(30000, 30, frontDoorContext.ClosedEvents) == false)
                return;
            SetVent();
            frontDoorContext.SetExecuteStage(FrontDoorExecuteStage.OpenAccumulatorChecking);
            // The accumulator check reports progress from the manager's current progress up to
            // 100, with the ClosedEvents passed as its wait handles.
            LiquidBoard.CheckingAccumulator((int progress) => frontDoorContext.SetProgress(progress), frontDoorContext.Manager.Progress, 100, frontDoorContext.ClosedEvents, true);
        }
        /// <summary>
        /// 启动上电阶段的诊断流程，从开始上电诊断到诊断完成
        /// </summary>
        public override void StartPowerOnDiagnosis(Func<int, int> setProgress, int min, int max, int timeoutMilliseconds)
        {
            // The timer fires once, after timeoutMilliseconds, because its period is
            // Timeout.Infinite. It sets this event, which CheckingAccumulator receives as its wait
            // handle.
            ManualResetEvent manualResetEvent = new ManualResetEvent(false);
            Timer timer = new Timer(CheckPowerOnDiagnosisTimeout, manualResetEvent, timeoutMilliseconds, Timeout.Infinite);

            LiquidBoard.CheckingAccumulator((int newProgress) => { return setProgress(newProgress); }, min, max,
                new EventWaitHandle[] { manualResetEvent }, true);
            // The timer is disposed before the event is closed. Progress is set to 100 whatever
            // the check's outcome.
            timer.Dispose();
            manualResetEvent.Close();
            setProgress(100);
        }

        /// <summary>
        /// Timer callback: signals the ManualResetEvent passed as state; any other state is
        /// ignored.
        /// </summary>
        private void CheckPowerOnDiagnosisTimeout(object? stateInfo)
        {
            ManualResetEvent? manualResetEvent = stateInfo as ManualResetEvent;
            manualResetEvent?.Set();
        }
        #endregion

        /// <summary>
        /// Polls forever on a background task and returns to the top of the loop after each pass or
        /// failure.
        /// </summary>
        private Task ReciprocationControlTask()
        {
            ReciprocationControlIsInitFlag = true;

            // 56 is the piston-position threshold for the upper-limit case and is also passed to
            // the lower-limit routine. f and 4.00 scale the pressure difference into a piston
            // bound, and pressureMargin is compared against pressure.
            const float vacuumUsableRange = 56f;
            const double f = 0.000164;
            const double pressureMargin = 1000;

            double pistonPosition = 0;
            while (true)
            {
                try
                {
                    pistonPosition = LiquidBoard.Livedata.PistonPosition;

                    var drv1 = ExtendInterfaceService.Instance?.DRV1;
                    var drv2 = ExtendInterfaceService.Instance?.DRV2;
                    // Idles for 300 ms while neither DRV output is in reciprocation mode.
                    if (drv1?.RunningMode?.Mode != ExtendInterfaceRunningMode.ReciprocationControl && drv2?.RunningMode?.Mode != ExtendInterfaceRunningMode.ReciprocationControl)
                    {
                        Thread.Sleep(300);
                        continue;
                    }

                    // Takes the IPML selected item's inner-range URV in kPa. It is lowered by 100
                    // when the controller's pressure type differs from IPML's and IPML is
                    // Positive.
                    float atmPressure = (float)LiquidBoard.IPML.Channel.SelectedPressureFunctionalItem.InnerRange.URV_kPa;
                    var pressureType = LiquidBoard.IPML.Channel.PType;
                    if (PressureType != pressureType && pressureType == PressureType.Positive)
                    {
                        atmPressure -= 100;
                    }

                    float targetPressure = LiquidBoard.Livedata.Target;
                    // The reciprocation cases are checked only while controlling and while bit 0
                    // of OpenCloseValves is clear.
                    if (Status == ControllerRunningStatus.Control && (LiquidBoard.Livedata.CtrlInformationData.OpenCloseValves & 0x01) == 0)
                    {
                        // Upper-limit case: pressure is below the target and the piston is above
                        // 56.
                        if (LiquidBoard.Livedata.Pressure < targetPressure && pistonPosition > vacuumUsableRange)
                        {
                            // Each run logs to a new GUID-named file under ../../../logs relative
                            // to CurrentPath; the directory is created if absent.
                            string fileName = Guid.NewGuid().ToString("N");

                            string logPath = Path.Combine(ConfigDefine.CurrentPath, $"../../../logs/{fileName}.txt");
                            if (!Directory.Exists(Path.GetDirectoryName(logPath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                            }

                            // The using declaration disposes the stream when this if block ends,
                            // after the monitoring loop.
                            using var fileStream = File.Open(logPath, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.OpenOrCreate, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough });
                            // If the board starts the upper-limit routine, status and progress are
                            // polled every 500 ms. Leaving Control ends the wait. Progress 100
                            // re-sends the target with 0 and stops the board task. Progress above
                            // 100 switches to measure.
                            if (LiquidBoard.ReciprocationControlInUpperLimit(atmPressure, targetPressure, CloseReciprocationExtValve, OpenReciprocationExtValve, fileStream))
                            {
                                while (true)
                                {
                                    Thread.Sleep(500);

                                    if (Status != ControllerRunningStatus.Control)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("状态变化，退出"));
                                        break;
                                    }

                                    if (Status == ControllerRunningStatus.Control && ControlExecutingProgress == 100)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("100%完成"));
                                        Board.ControlCommands.SetToControl(targetPressure, 0);
                                        Board.StopCurrentControlTask();
                                        break;
                                    }

                                    if (Status == ControllerRunningStatus.Control && ControlExecutingProgress > 100)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("大于100%失败"));
                                        SetMeasure();
                                        break;
                                    }
                                }
                            }

                        }

                        // Example: pressure 10000 above atmPressure gives 10000 × 0.000164 + 4 =
                        // 5.64.
                        var usablePistonRange = (LiquidBoard.Livedata.Pressure - atmPressure) * f + 4.00;
                        // Lower-limit case: pressure is more than 1000 above the target and the
                        // piston is below that bound. This case is checked even after the
                        // upper-limit case ran in the same pass.
                        if (LiquidBoard.Livedata.Pressure - pressureMargin > targetPressure && pistonPosition < usablePistonRange)
                        {
                            string fileName = Guid.NewGuid().ToString("N");

                            string logPath = Path.Combine(ConfigDefine.CurrentPath, $"../../../logs/{fileName}.txt");
                            if (!Directory.Exists(Path.GetDirectoryName(logPath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                            }

                            using var fileStream = File.Open(logPath, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.OpenOrCreate, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough });
                            // Uses the same polling and exits as the upper-limit case.
                            if (LiquidBoard.ReciprocationControlInLowerLimit(atmPressure, targetPressure, vacuumUsableRange, CloseReciprocationExtValve, OpenReciprocationExtValve, fileStream))
                            {
                                while (true)
                                {
                                    Thread.Sleep(500);

                                    if (Status != ControllerRunningStatus.Control)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("状态变化，退出"));
                                        break;
                                    }

                                    if (Status == ControllerRunningStatus.Control && ControlExecutingProgress == 100)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("100%完成"));
                                        Board.ControlCommands.SetToControl(targetPressure, 0);
                                        Board.StopCurrentControlTask();
                                        break;
                                    }

                                    if (Status == ControllerRunningStatus.Control && ControlExecutingProgress > 100)
                                    {
                                        fileStream?.Write(Encoding.UTF8.GetBytes("大于100%失败"));
                                        SetMeasure();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Every pass ends by closing any DRV output that is in reciprocation mode and
                    // on, whether or not either case ran.
                    CloseReciprocationExtValve();

                    Thread.Sleep(300);
                }
                catch (Exception e)
                {
                    LogHelper.Error(e);
                    Thread.Sleep(300);
                }
            }
        }
    }

}
