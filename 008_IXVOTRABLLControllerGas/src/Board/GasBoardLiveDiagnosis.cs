/*
 * Watches a gas control board on each Execute call and raises flags for unstable control,
 * unreachable targets, long-running unreachable-target protection, slow or abnormal venting, and
 * overpressure. Execute copies the board's live data into an IntExecuteParams, converts
 * compound-range values to gauge and judges whether the supply covers the target. InternalExecute
 * compares that snapshot with the previous one in _LastExecParams to detect control starts. Longer
 * waits use lazily created one-shot System.Threading.Timer instances whose callbacks set flags on
 * a thread-pool thread, while shorter windows compare tick counts. Thresholds come from
 * GasBoardLiveDiagnosisOption, mostly as fractions of the range span in kPa.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common.Enum;
using Xmas12.Business.Pressure;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// 气体控制板实时诊断。用于监控控制板压力是否异常：
    /// 1. 控制不稳：控制压力与目标保持一定时间后出现较大的波动
    /// 2. 无法到达目标：在控制环监控到压力偏差变化很小的情况下，检查压力波动变化量，波动变化量到位，压力仍然没有到达目标
    /// </summary>
    internal class GasBoardLiveDiagnosis
    {
        /// <summary>
        /// Snapshot from the previous call. It is null until the first InternalExecute, which
        /// stamps _StartControlTick instead. UnstableTimer_Tick also reads it from the timer
        /// thread.
        /// </summary>
        private IntExecuteParams? _LastExecParams = null;
        /// <summary>
        /// Environment.TickCount64 at the last control start or target change, used to get wSpan
        /// for the overpressure delay. A slew-rate change counts as a control start but does not
        /// reset this value.
        /// </summary>
        private long _StartControlTick = 0;
        /// <summary>
        /// Environment.TickCount (32-bit), taken when pressure first leaves the target tolerance.
        /// The unreachable check waits PressureChangedTimeSeconds from this point.
        /// </summary>
        private long _TargetUnreachedTick = 0;
        /// <summary>
        /// True while the deviation run timed by _TargetUnreachedTick lasts. It is cleared once
        /// pressure returns within tolerance or the stability branch is skipped.
        /// </summary>
        private bool _IsTargetUnreachedStart = false;

        /// <summary>
        /// One-shot timer armed when pressure sits within tolerance of the target while the board
        /// is not yet reported stable. It is created on first use.
        /// </summary>
        private System.Threading.Timer? _UnstableTimer = null;
        /// <summary>
        /// Set by StartUnstableTimer and cleared only by StopUnstableTimer. It stays true after the
        /// timer fires, so the timer is not re-armed and its flags persist until pressure leaves
        /// tolerance.
        /// </summary>
        private bool _IsControlUnstableCheckStart = false;

        /// <summary>
        /// One-shot timer that sets IsTargetUnreachedProtection after
        /// TargetUnreachedProtection_CheckSeconds of uninterrupted unreachable detection.
        /// </summary>
        private System.Threading.Timer? _TargetUnreachedProtectionTimer = null;
        /// <summary>
        /// Keeps the protection timer from being re-armed on every call, which would keep pushing
        /// its due time later.
        /// </summary>
        private bool _IsTargetUnreachedProtectionStart = false;

        /// <summary>
        /// 泄压时压力已低于排气设定值但未回到零点，该时间超过一定值（可设置，单位：秒），
        /// 判断排气阀门异常
        /// </summary>
        private System.Threading.Timer? _VentUnderVentPressureTimer = null;
        /// <summary>
        /// Guards StartVentUnderVentPressureTimer so that repeated calls below the vent setpoint do
        /// not restart the countdown.
        /// </summary>
        private bool _IsVentUnderVentPressureTimerStart = false;

        /// <summary>
        /// Copied from the board's range-mismatch state on every Execute.
        /// </summary>
        public bool IsHPMAndLPMPositonMismatch { get; protected set; }

        /// <summary>
        /// 判断控制是否不稳
        /// </summary>
        public bool IsControlUnstableWithSupplyEnough { get; protected set; }
        // 正压控制气源压力不足导致控制不稳
        public bool IsControlUnstableWithS1NotEnough { get; protected set; }
        // 负压控制气源压力不足导致控制不稳
        public bool IsControlUnstableWithS2NotEnough { get; protected set; }

        /// <summary>
        /// 目标设定值无法控制保护
        /// </summary>
        public bool IsTargetUnreachedProtection { get; protected set; }

        /// <summary>
        /// 目标压力无法到达
        /// </summary>
        public bool IsTargetUnreachableInPressureRiseWithS1Enough { get; protected set; }
        /// <summary>
        /// This flag and the neighbouring unreachable flags latch once set. They are all cleared
        /// together only when the stability branch is skipped: when not controlling, when stable,
        /// or on a control start.
        /// </summary>
        public bool IsTargetUnreachableInPressureRiseWithS1NotEnough { get; protected set; }
        public bool IsTargetUnreachableInPressureRiseWithNegative { get; protected set; }
        public bool IsTargetUnreachableInPressureDropWithS2NotEnough { get; protected set; }
        public bool IsTargetUnreachableInPressureDropWithS2Enough { get; protected set; }
        public bool IsTargetUnreachableInPressureDropWithPositive { get; protected set; }


        #region
        /// <summary>
        /// 超压检查
        /// </summary>
        public bool IsTargetOverPressure { get; protected set; }
        /// <summary>
        /// 超压的幅度
        /// </summary>
        public double TargetOverPressure_kPa { get; protected set; }

        #endregion

        #region 排气时的诊断
        /// <summary>
        /// 排气阀门异常，排气压力下降缓慢
        /// </summary>
        public bool IsVentAbnormal_PressureDropSlow { get; protected set; }

        /// <summary>
        /// 排气阀门异常
        /// </summary>
        public bool IsVentAbnormal_VentValveAbnormal { get; protected set; }
        #endregion

        /// <summary>
        /// Read on every call, so changes take effect on the next Execute.
        /// </summary>
        public GasBoardLiveDiagnosisOption Option { get; protected set; }

        public float PressureChangedkPaForControlUnstable { get; protected set; } = 0f;

        public GasBoardLiveDiagnosis()
        {
            IsTargetUnreachableInPressureRiseWithS1Enough = false;
            IsTargetUnreachableInPressureRiseWithS1NotEnough = false;
            IsTargetUnreachableInPressureDropWithS2NotEnough = false;
            IsTargetUnreachableInPressureDropWithS2Enough = false;
            IsTargetUnreachableInPressureDropWithPositive = false;
            IsTargetUnreachableInPressureRiseWithNegative = false;
            IsHPMAndLPMPositonMismatch = false;
            // A default option set lets InternalExecute run without any configuration.
            Option = new GasBoardLiveDiagnosisOption();
        }

        public void Execute(ControlBoard board)
        {
            var cBoard = board as GasControlBoard;

            // Boards of any other type are ignored, and all flags keep their previous values.
            if (cBoard is null) return;

            IsHPMAndLPMPositonMismatch = cBoard.IsHPMAndLPMRangeMismatch;

            var execParams = new IntExecuteParams();
            execParams.Calculator = board.PressureChangeRateCalculator;
            execParams.RangeSpan_kPa = board.ControllingFunctionItem.PRange.Span_kPa;
            execParams.RangeLevel = board.ControllingFunctionItem.PRange.RangeLevel;
            execParams.Stable = board.IsControllingStabled;
            execParams.StabilityValue_kPa = board.ControllingStability.StabilityValue;
            execParams.CtrlStatus = cBoard.Livedata.CtrlStatus;
            execParams.PType = cBoard.Livedata.CtrllingPressureType;
            execParams.BPMPressure_kPa_Abs = cBoard.Livedata.BPMPressure_kPa_Abs;
            execParams.Target_kPa = cBoard.Livedata.Target;
            execParams.Pressure_kPa = cBoard.Livedata.Pressure;
            execParams.VentPressure_kPa_G = cBoard.VentSetting.InternalVentPressure_kPa;
            execParams.VentRatekPaPerSeconds = cBoard.VentSetting.VentSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;

            float wPSupply = cBoard.Livedata.PSupply_kPa;
            float wVSupply = cBoard.Livedata.VSupply_kPa;

            // For compound ranges the BPM absolute reading is subtracted from target, pressure and
            // both supplies. For example, target 300 with BPM 100 gives 200 kPa gauge.
            if (execParams.PType == PressureType.Compound)
            {
                execParams.Target_kPa_G = execParams.Target_kPa - execParams.BPMPressure_kPa_Abs;

                execParams.Pressure_kPa_G = execParams.Pressure_kPa - execParams.BPMPressure_kPa_Abs;

                wPSupply -= execParams.BPMPressure_kPa_Abs;

                wVSupply -= execParams.BPMPressure_kPa_Abs;
            }
            else
            {
                execParams.Target_kPa_G = execParams.Target_kPa;

                execParams.Pressure_kPa_G = execParams.Pressure_kPa;
            }

            // Only the supply on the target's side is judged; the other side is taken as enough. A
            // 5% margin applies: target 200 kPa G needs PSupply ≥ 210, and target −50 needs
            // VSupply ≤ −52.5.
            if (execParams.Target_kPa_G >= 0)
            {
                execParams.IsPositiveSupplyEnough =
                    wPSupply >= (execParams.Target_kPa_G * 1.05);

                execParams.IsVacuumSupplyEnough = true;
            }
            else
            {
                execParams.IsPositiveSupplyEnough = true;

                execParams.IsVacuumSupplyEnough =
                    wVSupply <= (execParams.Target_kPa_G * 1.05);
            }

            // This control slew rate scales the expected pressure change in both the unreachable
            // check and the slow-vent check.
            execParams.SlewRatekPaPerSeconds = cBoard.TargetParams.TargetSettings.ControlSlewRate.SlewRate_kPa_sec_ForInternalCalc;

            InternalExecute(execParams);
        }


        protected void InternalExecute(IntExecuteParams execParams)
        {
            float wLastTarget = float.NaN;
            // Sentinel meaning there was no previous call. It is replaced by the current status,
            // so the first call never counts as a status transition.
            ControllerRunningStatus wLastStatus = (ControllerRunningStatus)(-1);
            double wLastRate = double.NaN;
            if (_LastExecParams is not null)
            {
                wLastTarget = _LastExecParams.Target_kPa;
                wLastStatus = _LastExecParams.CtrlStatus;
                wLastRate = _LastExecParams.SlewRatekPaPerSeconds;
            }
            else
            {
                _StartControlTick = Environment.TickCount64;
            }

            bool wIsControllingStart = false;
            long wSpan = 0;
            if ((int)wLastStatus == -1) wLastStatus = execParams.CtrlStatus;

            // Entering Control, or changing the target while in Control, counts as a control start
            // and restarts _StartControlTick. A slew-rate change also counts as a start but keeps
            // the tick. On a start, the stability and overpressure checks are skipped for that
            // call.
            if (wLastStatus != execParams.CtrlStatus)
            {
                wLastStatus = execParams.CtrlStatus;
                if (execParams.CtrlStatus == ControllerRunningStatus.Control)
                {
                    wIsControllingStart = true;
                    _StartControlTick = Environment.TickCount64;
                }
            }
            else if (execParams.CtrlStatus == ControllerRunningStatus.Control)
            {
                if (!XMath.IsEqual(execParams.Target_kPa, wLastTarget))
                {
                    wIsControllingStart = true;
                    _StartControlTick = Environment.TickCount64;
                }
                if (!wIsControllingStart && !XMath.IsEqual(execParams.SlewRatekPaPerSeconds, wLastRate))
                {
                    wIsControllingStart = true;
                }
            }

            if (execParams.CtrlStatus == ControllerRunningStatus.Control)
            {
                // Milliseconds since the last control start. It stays zero outside Control.
                wSpan = Environment.TickCount64 - _StartControlTick;
            }

            bool wTarget_UR_InInc = false;
            #region 正压控制或者负压控制：稳定性检查
            // The else branch runs when any condition here fails. It stops the unstable timer and
            // clears every unreachable flag.
            if (execParams.CtrlStatus == ControllerRunningStatus.Control && execParams.Stable == false && !wIsControllingStart)
            {
                // With a span of 1000 kPa, 0.0005 gives a 0.5 kPa tolerance and 0.005 gives a 5
                // kPa expected change.
                double wTv_deltaV = Option.TargetToleranceOfFS * execParams.RangeSpan_kPa;

                double wPressureChangedValueTMin_kPa = Option.PressureChangedValueOfFS * execParams.RangeSpan_kPa;

                // Being within tolerance arms the unstable timer (120 s by default), and leaving
                // tolerance stops it. The unstable flags therefore mean pressure stayed near the
                // target that long without the board reporting stable.
                if (!_IsControlUnstableCheckStart)
                {
                    if (Math.Abs(execParams.Pressure_kPa - execParams.Target_kPa) <= wTv_deltaV)
                    {
                        StartUnstableTimer(1000 * Option.ControlUnstable_CheckTimeSeconds);
                    }
                }
                else
                {
                    if (Math.Abs(execParams.Pressure_kPa - execParams.Target_kPa) > wTv_deltaV)
                    {
                        StopUnstableTimer();
                    }
                }


                if (Math.Abs(execParams.Pressure_kPa - execParams.Target_kPa) > wTv_deltaV)
                {
                    if (!_IsTargetUnreachedStart)
                    {
                        _IsTargetUnreachedStart = true;
                        _TargetUnreachedTick = Environment.TickCount;
                    }

                    // The check is evaluated only after the deviation has lasted the whole window,
                    // so a brief excursion never trips it.
                    bool wIsCheckUnreachable = (Environment.TickCount - _TargetUnreachedTick) >= Option.PressureChangedTimeSeconds * 1000;
                    if (wIsCheckUnreachable)
                    {
                        // 阀门开度调节最大可能的压力幅值
                        var wMaxDeltaPressure = execParams.SlewRatekPaPerSeconds * Option.PressureChangedTimeSeconds * Option.ControlSlewRateRatio;

                        var wCheckValue = Math.Min(wMaxDeltaPressure, wPressureChangedValueTMin_kPa);

                        // The int cast truncates the window to whole seconds, while the wait above
                        // uses the unrounded value.
                        var wPressureDelta = execParams.Calculator.CalculatePeaktoPeakPressurekPa(
                            (int)Option.PressureChangedTimeSeconds, ControllerRunningStatus.Control);

                        if (wPressureDelta < wCheckValue)
                        {
                            wTarget_UR_InInc = true;

                            bool wIsPositiveControlling = false;
                            bool wIsVacuumControlling = false;

                            // If the target's gauge magnitude exceeds the pressure's, the supply
                            // on that side picks the S1 or S2 flag. Otherwise only the target's
                            // sign decides, and a zero target gives RiseWithNegative.
                            if (Math.Abs(execParams.Target_kPa_G) > Math.Abs(execParams.Pressure_kPa_G))
                            {
                                if (execParams.Target_kPa_G > 0)
                                    wIsPositiveControlling = true;
                                else
                                    wIsVacuumControlling = true;
                            }

                            if (wIsPositiveControlling)
                            {
                                if (!execParams.IsPositiveSupplyEnough)
                                {
                                    IsTargetUnreachableInPressureRiseWithS1NotEnough = true;
                                }
                                else
                                {
                                    IsTargetUnreachableInPressureRiseWithS1Enough = true;
                                }
                            }
                            else if (wIsVacuumControlling)
                            {
                                if (!execParams.IsVacuumSupplyEnough)
                                {
                                    IsTargetUnreachableInPressureDropWithS2NotEnough = true;
                                }
                                else
                                {
                                    IsTargetUnreachableInPressureDropWithS2Enough = true;
                                }
                            }
                            else
                            {
                                if (execParams.Target_kPa_G > 0)
                                    IsTargetUnreachableInPressureDropWithPositive = true;
                                else
                                    IsTargetUnreachableInPressureRiseWithNegative = true;
                            }
                        }
                    }
                }
                else
                {
                    // Restarts the deviation timing once pressure is back within tolerance. Flags
                    // already set stay latched.
                    _IsTargetUnreachedStart = false;
                }
            }
            else
            {
                if (_IsControlUnstableCheckStart)
                {
                    StopUnstableTimer();
                }

                _IsTargetUnreachedStart = false;
                IsTargetUnreachableInPressureRiseWithS1Enough = false;
                IsTargetUnreachableInPressureRiseWithS1NotEnough = false;
                IsTargetUnreachableInPressureDropWithS2NotEnough = false;
                IsTargetUnreachableInPressureDropWithS2Enough = false;
                IsTargetUnreachableInPressureDropWithPositive = false;
                IsTargetUnreachableInPressureRiseWithNegative = false;
            }
            #endregion

            #region 泄压过程中检查以下两种情况：
            // 1. 达到ZeroTargetToleranceOfFS_Vent方式检查时仍然未达到目标，计时后判断排气异常；
            // 2. 压力降到设定值时，压力回升 PressureChangedValueOfFS_Vent
            bool wIsPressureDown = false, wIsPressureRise = false;
            if (execParams.CtrlStatus == ControllerRunningStatus.Vent && execParams.Stable == false)
            {
                // With a span of 1000 kPa, 0.001 gives 1 kPa plus a fixed 0.5, so a 1.5 kPa band
                // around zero gauge. Inside that band venting counts as finished and both vent
                // flags clear.
                double wZeroToleranceValue_FS = Option.ZeroTargetToleranceOfFS_Vent * execParams.RangeSpan_kPa + 0.5;

                double wPressureRiseValueOfFS_ventkPa = Option.PressureChangedValueOfFS_Vent * execParams.RangeSpan_kPa;

                if (Math.Abs(execParams.Pressure_kPa_G - 0) > wZeroToleranceValue_FS)
                {
                    // Above the vent setpoint the pressure should still be falling. A Vent-status
                    // peak-to-peak below min(slew × time × ratio, FS fraction) over the window
                    // marks a slow drop.
                    bool wPressureDropSlow = execParams.Pressure_kPa_G > execParams.VentPressure_kPa_G;
                    if (wPressureDropSlow)
                    {
                        // 阀门开度调节最大可能的压力幅值
                        var wMaxDeltaPressure = execParams.SlewRatekPaPerSeconds * Option.PressureChangedTimeSeconds * Option.ControlSlewRateRatio;

                        var wCheckValue = Math.Min(wMaxDeltaPressure, wPressureRiseValueOfFS_ventkPa);

                        var wPressureDelta = execParams.Calculator.CalculatePeaktoPeakPressurekPa((int)Option.PressureChangedTimeSeconds, ControllerRunningStatus.Vent);

                        if (wPressureDelta < wCheckValue)
                        {
                            wIsPressureDown = true;
                        }
                    }
                    else
                    {
                        // At or below the vent setpoint but still outside the zero band, including
                        // negative gauge, the case feeds the vent-valve timeout.
                        wIsPressureRise = true;
                    }
                }
            }


            if (wIsPressureDown || wIsPressureRise)
            {
                if (wIsPressureDown)
                {
                    IsVentAbnormal_PressureDropSlow = true;
                    IsVentAbnormal_VentValveAbnormal = false;
                }
                else
                {
                    IsVentAbnormal_PressureDropSlow = false;
                    // The countdown starts once and keeps running across calls. After
                    // VentToZeroTimeoutSeconds_Vent (10 s by default) it sets
                    // IsVentAbnormal_VentValveAbnormal, unless a call with neither condition stops
                    // it first.
                    if (!_IsVentUnderVentPressureTimerStart)
                        StartVentUnderVentPressureTimer(Option.VentToZeroTimeoutSeconds_Vent * 1000);
                }
            }
            else
            {
                // Leaving Vent, becoming stable, or reaching the zero band clears both vent flags
                // and cancels the countdown.
                IsVentAbnormal_PressureDropSlow = false;
                StopVentUnderVentPressureTimer();
                IsVentAbnormal_VentValveAbnormal = false;
            }
            #endregion

            #region 检查是否因为目标无法到达导致控制保护
            // wTarget_UR_InInc is true only on calls that detected the stuck condition. The
            // protection timer (1800 s by default) fires only if every call detects it for that
            // long; a single miss stops the timer and clears the flag.
            if (wTarget_UR_InInc)
            {
                if (!_IsTargetUnreachedProtectionStart)
                    StartTargetUnreachedProtectionTimer(Option.TargetUnreachedProtection_CheckSeconds * 1000);
            }
            else
            {
                if (_IsTargetUnreachedProtectionStart) StopTargetUnreachedProtectionTimer();
            }
            #endregion

            #region 检查超压
            bool wIsPressureTargetOver = false;
            if (execParams.CtrlStatus == IXVOTRA.Common.Enum.ControllerRunningStatus.Control && wIsControllingStart == false)
            {
                // With a span of 1000 kPa the rise threshold is 0.05 kPa and the over-target
                // margin is 10.1 kPa. Control must also have run at least 5 s, and the calculator
                // must report a continuous rise over the last 5 s.
                var wRiseValue = Option.TargetOverPressure_PressureRisedValue_OfFS * execParams.RangeSpan_kPa;

                // Raw values are compared here; both share the same frame, so the BPM offset
                // cancels out.
                if (execParams.Pressure_kPa > execParams.Target_kPa + GetTargetOverPressure_Delta__kPa(execParams.RangeSpan_kPa))
                {
                    if (wSpan >= Option.TargetOverPressure_PressureRiseCheckSeconds * 1000)
                    {
                        if (execParams.Calculator.IsLastPressureContinuousRise(
                            Option.TargetOverPressure_PressureRiseCheckSeconds, wRiseValue))
                        {
                            TargetOverPressure_kPa = execParams.Pressure_kPa;
                            wIsPressureTargetOver = true;
                        }
                    }
                }
            }
            // Recomputed on every call, so the flag drops as soon as any condition fails.
            // TargetOverPressure_kPa keeps the last pressure that tripped it.
            IsTargetOverPressure = wIsPressureTargetOver;
            #endregion

            // Stored after all checks, so the next call detects control starts against this
            // snapshot.
            _LastExecParams = execParams;
        }


        /// <summary>
        /// The margin is 1% of span plus 0.1 kPa; for example, a 200 kPa span gives 2.1 kPa.
        /// </summary>
        double GetTargetOverPressure_Delta__kPa(double rangeSpan_kPa)
        {
            var res = rangeSpan_kPa * 0.01 + 0.1;
            return res;
        }


        /// <summary>
        /// A timer built with only a callback starts disarmed. This clears the unstable flags, then
        /// arms a one-shot with period -1; a negative due time becomes -1, which leaves it
        /// disarmed.
        /// </summary>
        protected void StartUnstableTimer(int dueTimeMilliseconds)
        {
            if (_UnstableTimer == null)
            {
                _UnstableTimer = new System.Threading.Timer(UnstableTimer_Tick);
            }

            IsControlUnstableWithSupplyEnough = false;
            IsControlUnstableWithS1NotEnough = false;
            IsControlUnstableWithS2NotEnough = false;

            if (dueTimeMilliseconds < 0) dueTimeMilliseconds = -1;
            _UnstableTimer.Change(dueTimeMilliseconds, -1);
            _IsControlUnstableCheckStart = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread and uses the sign of the last snapshot's Target_kPa. A
        /// positive target with short positive supply sets S1, and a negative target with short
        /// vacuum sets S2. Any other case, including a zero target or no snapshot, sets
        /// SupplyEnough.
        /// </summary>
        void UnstableTimer_Tick(object? state)
        {
            if (_LastExecParams is not null)
            {
                if (_LastExecParams.Target_kPa > 0 && _LastExecParams.IsPositiveSupplyEnough == false)
                    IsControlUnstableWithS1NotEnough = true;
                else if (_LastExecParams.Target_kPa < 0 && _LastExecParams.IsVacuumSupplyEnough == false)
                    IsControlUnstableWithS2NotEnough = true;
            }

            if (!IsControlUnstableWithS1NotEnough && !IsControlUnstableWithS2NotEnough)
                IsControlUnstableWithSupplyEnough = true;
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        protected void StopUnstableTimer()
        {
            // Clearing the flags here means a later re-arm starts fresh. This runs both when
            // pressure leaves tolerance and when the stability branch is skipped.
            IsControlUnstableWithSupplyEnough = false;
            IsControlUnstableWithS1NotEnough = false;
            IsControlUnstableWithS2NotEnough = false;
            _UnstableTimer?.Change(-1, -1);
            _IsControlUnstableCheckStart = false;
        }



        /// <summary>
        /// Clears the protection flag before arming, so it can only be true after a full
        /// uninterrupted countdown.
        /// </summary>
        private void StartTargetUnreachedProtectionTimer(int checkTimeMilliseconds)
        {
            if (_TargetUnreachedProtectionTimer is null)
            {
                _TargetUnreachedProtectionTimer = new System.Threading.Timer(TargetUnreachedProtectionTimer_Tick);
            }

            IsTargetUnreachedProtection = false;

            if (checkTimeMilliseconds < 0) checkTimeMilliseconds = -1;
            _TargetUnreachedProtectionTimer.Change(checkTimeMilliseconds, -1);
            _IsTargetUnreachedProtectionStart = true;
        }

        private void StopTargetUnreachedProtectionTimer()
        {
            // Clearing the flag together with the timer means protection disappears on the first
            // call without detection.
            IsTargetUnreachedProtection = false;
            _TargetUnreachedProtectionTimer?.Change(-1, -1);
            _IsTargetUnreachedProtectionStart = false;
        }

        private void TargetUnreachedProtectionTimer_Tick(object? state)
        {
            // Stays set until the next Start or Stop call.
            IsTargetUnreachedProtection = true;
        }



        /// <summary>
        /// Does not touch IsVentAbnormal_VentValveAbnormal; InternalExecute clears that flag
        /// itself.
        /// </summary>
        protected void StartVentUnderVentPressureTimer(int dueTimeMilliseconds)
        {
            if (_VentUnderVentPressureTimer is null)
            {
                _VentUnderVentPressureTimer = new System.Threading.Timer(VentUnderVentPressureTimer_Tick);
            }

            if (dueTimeMilliseconds < 0) dueTimeMilliseconds = -1;
            _VentUnderVentPressureTimer.Change(dueTimeMilliseconds, -1);
            _IsVentUnderVentPressureTimerStart = true;
        }

        private void VentUnderVentPressureTimer_Tick(object? state)
        {
            // Stays set until InternalExecute clears it in its no-condition or slow-drop branch.
            IsVentAbnormal_VentValveAbnormal = true;
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        protected void StopVentUnderVentPressureTimer()
        {
            // Only disarms the timer; the caller clears the abnormal flag.
            _VentUnderVentPressureTimer?.Change(-1, -1);
            _IsVentUnderVentPressureTimerStart = false;
        }



        /// <summary>
        /// 执行过程参数内部类
        /// </summary>
        protected class IntExecuteParams
        {
            /// <summary>
            /// Supplies the peak-to-peak and continuous-rise results over recent samples, filtered
            /// by controller status.
            /// </summary>
            public PressureChangeRateCalculator Calculator { get; set; }
            public ControllerRunningStatus CtrlStatus { get; set; }
            public PressureType PType { get; set; }
            public float Target_kPa { get; set; }
            /// <summary>
            /// Gauge value; it equals Target_kPa outside compound ranges.
            /// </summary>
            public float Target_kPa_G { get; set; }
            public float Pressure_kPa { get; set; }
            public float Pressure_kPa_G { get; set; }
            public float BPMPressure_kPa_Abs { get; set; }
            /// <summary>
            /// These two supply flags feed the unreachable flag choice in InternalExecute and
            /// UnstableTimer_Tick.
            /// </summary>
            public bool IsPositiveSupplyEnough { get; set; }
            public bool IsVacuumSupplyEnough { get; set; }
            /// <summary>
            /// Every FS fraction in the options is multiplied by this span.
            /// </summary>
            public double RangeSpan_kPa { get; set; }
            public PressueRangeLevel RangeLevel { get; set; }
            public bool Stable { get; set; }
            public double StabilityValue_kPa { get; set; }
            public double SlewRatekPaPerSeconds { get; set; }
            public double VentPressure_kPa_G { get; set; }
            public double VentRatekPaPerSeconds { get; set; }
        }
    }

    /// <summary>
    /// Fractions of full scale are multiplied by the range span in kPa, and second counts are
    /// multiplied by 1000 for timers and tick comparisons.
    /// </summary>
    public class GasBoardLiveDiagnosisOption
    {
        /// <summary>
        /// 阀门控制坡率和当前目的值的比例，如：0.5
        /// </summary>
        public double ControlSlewRateRatio { get => _ControlSlewRateRatio; set => _ControlSlewRateRatio = value; }

        #region 送气控制差值监控

        /// <summary>
        /// 检查稳控制状态时目标值范围占FS的比例，如：0.0001
        /// </summary>
        public double TargetToleranceOfFS { get; set; } = 0.0005;

        /// <summary>
        /// 检查该时间段内压力差没有达到标准值，且有压力波动值，则控制不稳
        /// 单位为：秒，比如 120秒
        /// </summary>
        public int ControlUnstable_CheckTimeSeconds { get; set; } = 120;

        /// <summary>
        /// 需要检查的目标压力幅值，占FS,，如：0.0001
        /// </summary>
        public double PressureChangedValueOfFS { get; set; } = 0.005;

        /// <summary>
        /// 压力的改变时间监控幅值。
        /// 该值和阀门的开合速度想关联，即：PressureChangedValueOfFS与PressureChangedTimeSeconds之间的
        /// 关系，单位为：s
        /// </summary>
        public double PressureChangedTimeSeconds { get; set; } = 30;
        /// <summary>
        /// Default 0.5 halves the slew-rate-based expected change before it is compared with the
        /// FS-based value.
        /// </summary>
        private double _ControlSlewRateRatio = 0.5;
        #endregion

        #region 控制目标无法监控时间
        /// <summary>
        /// 设定值检查时间，单位为：s，如 1800 = 30分钟
        /// </summary>
        public int TargetUnreachedProtection_CheckSeconds { get; set; } = 1800;
        #endregion

        #region 超压监控

        /// <summary>
        /// Used twice: as the minimum time in Control before overpressure can trip, and as the
        /// window for the continuous-rise check.
        /// </summary>
        public int TargetOverPressure_PressureRiseCheckSeconds { get; set; } = 5;

        /// <summary>
        /// 压力上升幅值，占FS: 如 0.001
        /// </summary>
        public double TargetOverPressure_PressureRisedValue_OfFS { get; set; } = 0.00005;

        #endregion

        #region 主动泄压时的泄压监控
        /// <summary>
        /// 检查零点时，判断目标误差的范围，占FS,如：0.001
        /// </summary>
        public double ZeroTargetToleranceOfFS_Vent { get; set; } = 0.001;

        /// <summary>
        /// 需要检查的压力回升幅值，占FS,如：0.001
        /// </summary>
        public double PressureChangedValueOfFS_Vent { get; set; } = 0.005;

        /// <summary>
        /// 泄压到压力小于设定值，该时间内压力没有降到设定值，则判断排气阀门异常
        /// 单位为秒
        /// </summary>
        public int VentToZeroTimeoutSeconds_Vent { get; set; } = 10;
        #endregion
    }
}
