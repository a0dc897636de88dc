using IXVOTRA.Common.Enum;
using Xmas12.Business.Output;
using Xmas12.Core;
using Xmas12.Log;

namespace IXVOTRA.BLL.App.Steps.Auto
{
    /// <summary>Where a program stands: the cycle's points, the cycle and the point being run.</summary>
    public class AutoStepRunningInfo
    {
        public AutoStepRunningInfo(AutoStepOption option)
        {
            Option = option;
            StepPoints = option.GetCyclePoints();
        }

        public AutoStepOption Option { get; }
        public List<AutoStepPoint> StepPoints { get; }
        public int Cycles => Option.Cycles;
        public int CycleIndex { get; internal set; }
        public int StepPointsIndex { get; internal set; }
        public int StepPointsCount => StepPoints.Count;

        /// <summary>The next point; past the last point of a cycle it is the first of the next cycle.</summary>
        public int CalculateMoveToNextIndex() => StepPointsIndex >= StepPointsCount - 1 ? 0 : StepPointsIndex + 1;

        /// <summary>The previous point; before the first point of a cycle it is the last of the previous cycle.</summary>
        public int CalculateMoveToPrevious() => StepPointsIndex <= 0 ? StepPointsCount - 1 : StepPointsIndex - 1;

        /// <summary>Goes one point forward (true) or back; false at the end of the last cycle or the start of the first.</summary>
        internal bool Move(bool forward)
        {
            if (StepPointsCount == 0) return false;
            if (forward)
            {
                if (StepPointsIndex < StepPointsCount - 1) StepPointsIndex++;
                else if (Cycles != 0 && CycleIndex >= Cycles - 1) return false;
                else { CycleIndex++; StepPointsIndex = 0; }
            }
            else
            {
                if (StepPointsIndex > 0) StepPointsIndex--;
                else if (CycleIndex <= 0) return false;
                else { CycleIndex--; StepPointsIndex = StepPointsCount - 1; }
            }
            return true;
        }
    }

    /// <summary>
    /// Runs the automatic step program on the output: each point is controlled to, held until the
    /// output is stable and then for the dwell time; cycles are separated by the interval time.
    /// </summary>
    public class AutoStepManager
    {
        private const int PollMilliseconds = 100;
        private static readonly Lazy<AutoStepManager> _LazyInstance = new(() => new AutoStepManager());
        private readonly object _Lock = new();
        private IOutputable? _Output;
        private Thread? _Thread;
        private int _RunId;
        private int _JumpCount;

        public static AutoStepManager Instance => _LazyInstance.Value;

        public AutoStepManager()
        {
            SetOption(new AutoStepOption(StepMode.Percent, TravelMode.OneWay, 2, 0, 2, 0, 100, PressureUnit.kPa, PressureType.Gauge, 10));
        }

        public AutoStepOption Option { get; private set; } = null!;

        public AutoStepRunningInfo RunningInfo { get; private set; } = null!;

        public AutoStepRunningState RunningState { get; private set; } = AutoStepRunningState.Stopped;

        /// <summary>A new program stops the running one.</summary>
        public AutoStepManager SetOption(AutoStepOption option)
        {
            if (option == null) return this;
            Stop();
            lock (_Lock)
            {
                Option = option;
                RunningInfo = new AutoStepRunningInfo(option);
            }
            return this;
        }

        public AutoStepManager SetOutput(IOutputable output)
        {
            _Output = output;
            return this;
        }

        /// <summary>Points belong to one pressure type, so a change of type stops the program.</summary>
        public void PressureTypeChanged(PressureType pType)
        {
            if (pType != Option.PressureType) Stop();
        }

        public bool Start()
        {
            Stop();
            lock (_Lock)
            {
                if (_Output == null || RunningInfo.StepPointsCount == 0) return false;
                RunningInfo = new AutoStepRunningInfo(Option);
                RunningState = AutoStepRunningState.Running;
                int runId = ++_RunId;
                _Thread = new Thread(() => Run(runId)) { IsBackground = true, Name = "AutoStep" };
                _Thread.Start();
            }
            return true;
        }

        public void Stop()
        {
            lock (_Lock)
            {
                _RunId++;
                if (RunningState != AutoStepRunningState.Finished)
                    RunningState = AutoStepRunningState.Stopped;
            }
        }

        public void Pause()
        {
            lock (_Lock)
                if (RunningState == AutoStepRunningState.Running) RunningState = AutoStepRunningState.Pausing;
        }

        public void Continue()
        {
            lock (_Lock)
                if (RunningState == AutoStepRunningState.Pausing) RunningState = AutoStepRunningState.Running;
        }

        public bool MoveToTheNextPoint() => Jump(true);

        public bool MoveToThePrevPoint() => Jump(false);

        private bool Jump(bool forward)
        {
            lock (_Lock)
            {
                if (RunningState != AutoStepRunningState.Running && RunningState != AutoStepRunningState.Pausing) return false;
                if (!RunningInfo.Move(forward)) return false;
                _JumpCount++;
                return true;
            }
        }

        private void Run(int runId)
        {
            try
            {
                while (true)
                {
                    int jump;
                    double value;
                    lock (_Lock)
                    {
                        if (runId != _RunId) return;
                        jump = _JumpCount;
                        value = RunningInfo.StepPoints[RunningInfo.StepPointsIndex].Value;
                    }
                    if (!_Output!.StartOuput(Option.RangeUnit, value))
                        LogHelper.Error($"AutoStep: setpoint {value} {Option.RangeUnit} refused");
                    // Settle, then dwell; a jump to another point starts over with that point.
                    if (!Wait(runId, jump, () => _Output.IsTargetStabled, int.MaxValue)) continue;
                    if (!Wait(runId, jump, () => false, Option.DwellTimeSeconds * 1000)) continue;
                    bool newCycle;
                    lock (_Lock)
                    {
                        if (runId != _RunId) return;
                        if (jump != _JumpCount) continue;
                        int cycle = RunningInfo.CycleIndex;
                        if (!RunningInfo.Move(true))
                        {
                            RunningState = AutoStepRunningState.Finished;
                            _RunId++;
                            return;
                        }
                        newCycle = RunningInfo.CycleIndex != cycle;
                    }
                    if (newCycle) Wait(runId, jump, () => false, Option.CyclesIntervalTimeSeconds * 1000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                Stop();
            }
        }

        /// <summary>Waits until done() or timeoutMs of running time (pauses do not count); false when stopped or jumped.</summary>
        private bool Wait(int runId, int jump, Func<bool> done, int timeoutMs)
        {
            int waited = 0;
            while (true)
            {
                lock (_Lock)
                {
                    if (runId != _RunId || jump != _JumpCount) return false;
                    if (RunningState == AutoStepRunningState.Pausing) waited -= PollMilliseconds;
                }
                if (waited >= timeoutMs || done()) return true;
                Thread.Sleep(PollMilliseconds);
                waited += PollMilliseconds;
            }
        }
    }
}
