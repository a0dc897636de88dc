/*
 * Drives the board's external vent valve as a digital output that follows zero calibration in
 * liquid mode. Execute is given the controller and reacts to changes in its status. When zero
 * calibrating starts and the running mode is active, it sets the valve ratio to 1 and arms a
 * one-shot 2-second timer that later sets it to 0.5. When calibrating ends, it stops both timers
 * and sets the ratio to 0. GetStatus and SetStatus translate between on/off and that ratio, and
 * _IsZeroReturnerRunning remembers across calls whether a run is in progress.
 */
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using System.Threading;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.BLL.Controller.Liquid
{
    public class ZeroReturnerInterface : DOInterface
    {
        /// <summary>
        ///  液体方式下，是否正在进行断电归零。
        /// </summary>
        private bool _IsZeroReturnerRunning = false;

        /// <summary>
        /// 持续时间计时器。
        /// </summary>
        private Timer _DurationTimer;

        /// <summary>
        /// 低电平计时器。
        /// </summary>
        private Timer _LowPowerTimer;

        public LiquidController Controller { get; private set; }

        public ZeroReturnerInterface(
            LiquidController controller)
            : base(-1, "CPS", new ManualRunningMode(SwitchStatus.Off))
        {
            this.Controller = controller;
            // Timers built with only a callback have no due time, so neither fires until Change
            // arms it. Their callbacks run on thread-pool threads.
            this._DurationTimer = new Timer(OutputDurationTimer_Tick);
            this._LowPowerTimer = new Timer(OutPutLowPowerTimer_Tick);
        }

        /// <summary>
        /// Reports true when the last parsed vent ratio is non-zero, and false when there is no
        /// controller.
        /// </summary>
        public override bool GetStatus()
        {
            bool status = true;
            if (this.Controller != null)
            {
                status = this.Controller.Board.BoardLiveData.ExternalVentValveOpendRatio == 0;
            }
            return !status;
        }

        /// <summary>
        /// Maps true to ratio 1 and false to ratio 0 and returns the command's result, or false
        /// without a controller.
        /// </summary>
        public override bool SetStatus(bool isOn)
        {
            if (this.Controller != null)
            {
                float ratio = isOn ? 1f : 0f;
                return this.Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio(true, ratio);
            }
            return false;
        }

        /// <summary>
        /// Accepts only the ZeroReturner and Status modes; any other mode is refused with false and
        /// the current mode is kept.
        /// </summary>
        public override bool SetRunningMode(BaseRunningMode runningMode)
        {
            if (runningMode.Mode == ExtendInterfaceRunningMode.ZeroReturner ||
                runningMode.Mode == ExtendInterfaceRunningMode.Status)
            {
                return base.SetRunningMode(runningMode);
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless auto execution is on and the running mode is a
        /// ZeroReturnerRunningMode. In the idle state outside calibration, any output left on is
        /// switched off.
        /// </summary>
        public override void Execute(IXVOTRA.BLL.Controller.BaseController controller)
        {
            if (!this.IsAutoExecute) return;
            ZeroReturnerRunningMode zeroMode = this.RunningMode as ZeroReturnerRunningMode;
            if (zeroMode != null)
            {
                ControllerRunningStatus ctrlStatus = controller.Status;
                if (this._IsZeroReturnerRunning)
                {
                    // Leaving ZeroCalibrating ends the run: passing -1 as due time and period
                    // disarms both timers before the output is set to 0.
                    if (ctrlStatus != ControllerRunningStatus.ZeroCalibrating)
                    {
                        this._IsZeroReturnerRunning = false;
                        this._DurationTimer.Change(-1, -1);
                        this._LowPowerTimer.Change(-1, -1);
                        this.SetStatus(false);
                    }
                }
                else
                {
                    if (ctrlStatus == ControllerRunningStatus.ZeroCalibrating)
                    {
                        // Starts a run only when the mode's own activation test passes for this
                        // controller.
                        if (this.RunningMode.IsActive(controller))
                        {
                            this._IsZeroReturnerRunning = true;
                            this.SetStatus(true);
                            // One-shot: after 2000 ms the tick sets the ratio to 0.5, and period
                            // -1 means it does not repeat.
                            this._LowPowerTimer.Change(2000, -1);
                        }
                    }
                    else
                    {
                        //即不是调零而且D/O有输出
                        if (this.GetStatus()) this.SetStatus(false);
                    }
                }
            }
        }


        #region 计时器

        private void OutputDurationTimer_Tick(object state)
        {
            // Turns the output off by setting the ratio to 0.
            this.SetStatus(false);
        }

        private void OutPutLowPowerTimer_Tick(object state)
        {
            this.Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio(true, 0.5f);
        }

        #endregion

    }
}
