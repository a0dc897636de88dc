/*
 * Unit tests that run without the back end, calling the setpoint and supply calculators, the
 * pressure change ring, the vessel volume converter, the auto and manual step logic and the liquid
 * board command set directly. FakeOutput records every target the step logic sends and can report
 * stable or refuse. FakeBoard decodes each Cppi frame written to it and queues an answer for the
 * next Read, so commands round-trip without hardware. The auto step tests wait for outputs instead
 * of expecting them when Start returns.
 */
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.Common.Enum;
using Xmas12.Business.Output;
using Xmas12.Business.Pressure;
using Xmas12.Comm.Client;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.Protocols.Cppi;

namespace IXVOTRA.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void SetpointRange_WidensModuleRangeByItsSide_AndClipsToSupplyAbility()
        {
            // For 100..500, 500 × 1.05 = 525 and 100 − 0.05 × 400 = 80. For −100..700, which
            // crosses zero, both bounds grow by 5 %, giving −105 and 735.
            Assert.Equal((80d, 525d), Round(SetpointRangeCalculator.CalculateOriginRangeWithModuleRange(PressureType.Gauge, 100, 500)));
            Assert.Equal((-105d, 735d), Round(SetpointRangeCalculator.CalculateOriginRangeWithModuleRange(PressureType.Gauge, -100, 700)));
            Assert.Equal((-105d, 5d), Round(SetpointRangeCalculator.CalculateOriginRangeWithModuleRange(PressureType.Gauge, -100, 0)));
            Assert.Equal((-525d, -80d), Round(SetpointRangeCalculator.CalculateOriginRangeWithModuleRange(PressureType.Gauge, -500, -100)));
            Assert.Equal((0d, 210d), Round(SetpointRangeCalculator.CalculateOriginRangeWithModuleRange(PressureType.Absolute, 0, 200)));

            // Gas pump: 10 kPa abs vacuum, 700 kPa abs high -> gauge -90..600 at 100 kPa atmosphere.
            var supply = new PressureSupplyAbilityCalculator(false, 10, 700);
            var info = SetpointRangeCalculator.CalculateSetpointRange(supply, new TPressureRange(-100, 1000, PressureType.Gauge, 3), PressureType.Gauge, PressureUnit.kPa, 100, null);
            Assert.Equal((-90d, 600d), (info.Lrv, info.Urv));
            // With null as the last argument, both alarm bounds come back as infinities.
            Assert.True(double.IsNegativeInfinity(info.Alarm_Lrv) && double.IsPositiveInfinity(info.Alarm_Urv));
        }

        [Fact]
        public void PressureSupplyAbility_FollowsBoardKindAndCalcType()
        {
            // The first constructor argument is the only difference between the two calculators.
            var gas = new PressureSupplyAbilityCalculator(false, 10, 700);
            var liquid = new PressureSupplyAbilityCalculator(true, 10, 700);

            Assert.True(gas.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Standard, PressureUnit.kPa, PressureType.Gauge, 101.325, out var lo, out var up));
            // −91.1925 is 0.9 × −101.325, rounded to four places to absorb floating error; the
            // upper bound comes out at 600.
            Assert.Equal((-91.1925, 600d), (Math.Round(lo, 4), up));
            gas.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Extend, PressureUnit.kPa, PressureType.Gauge, 101.325, out lo, out _);
            // Extend reaches down to −101.325 kPa gauge, the full atmosphere passed in.
            Assert.Equal(-101.325, lo);
            gas.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Norminal, PressureUnit.bar, PressureType.Absolute, 100, out lo, out up);
            // Nominal in bar absolute gives 0 to 7. The upper bound is rounded to nine places
            // because 700 kPa converts to 7 bar with floating error.
            Assert.Equal((0d, 7d), (lo, Math.Round(up, 9)));

            liquid.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Extend, PressureUnit.kPa, PressureType.Absolute, 100, out lo, out _);
            // For the liquid calculator, Extend's absolute lower bound equals the 100 kPa
            // atmosphere passed in, not the 10 kPa vacuum ability.
            Assert.Equal(100, lo);
            liquid.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Extend, PressureUnit.bar, PressureType.Absolute, 100, out lo, out _);
            Assert.Equal(1, lo, 9); // 100 kPa in the target unit
            liquid.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Norminal, PressureUnit.kPa, PressureType.Gauge, 100, out lo, out _);
            // Nominal in gauge starts the liquid range at 0.
            Assert.Equal(0, lo);

            Assert.False(gas.GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Standard, PressureUnit.kPa, PressureType.Err, 100, out lo, out up));
            // An Err pressure type fails and sets both outputs to NaN.
            Assert.True(double.IsNaN(lo) && double.IsNaN(up));
            // A vacuum ability above the high ability comes back swapped.
            new PressureSupplyAbilityCalculator(false, 800, 700).GetPressureSupplyAbility(PressureSupplyAbilityCalcType.Standard, PressureUnit.kPa, PressureType.Absolute, 100, out lo, out up);
            Assert.Equal((700d, 800d), (lo, up));
        }

        [Fact]
        public void PressureChangeRate_RingWindowsPeakToPeakAndRise()
        {
            var calc = new PressureChangeRateCalculator(2000, 500); // 4 samples
            Assert.Equal(4, calc.Capacity);
            // An empty ring can't form a window, so the peak-to-peak is NaN.
            Assert.True(float.IsNaN(calc.CalculatePeaktoPeakPressurekPa(1)));
            foreach (var p in new[] { 1f, 9f, 2f, 3f, 4f, 5f })
                calc.AddPressureKpa(p, ControllerRunningStatus.Control);
            // The ring keeps 2, 3, 4, 5: the 9 was overwritten.
            Assert.Equal(4, calc.Count);
            // The window is in seconds at 500 ms per sample. 2 s covers all four samples, giving 5
            // − 2 = 3; 1 s covers the last two, giving 5 − 4 = 1.
            Assert.Equal(3f, calc.CalculatePeaktoPeakPressurekPa(2));
            Assert.Equal(1f, calc.CalculatePeaktoPeakPressurekPa(1, ControllerRunningStatus.Control));
            // Each step within the last 2 s rises by 1, which passes a 0.5 threshold but not 1.0.
            Assert.True(calc.IsLastPressureContinuousRise(2, 0.5));
            Assert.False(calc.IsLastPressureContinuousRise(2, 1.0));

            calc.AddPressureKpa(6f, ControllerRunningStatus.Vent);
            // The newest sample was added in Vent, so a window restricted to Control yields NaN.
            // Without that filter, 3, 4, 5, 6 still gives 3.
            Assert.True(float.IsNaN(calc.CalculatePeaktoPeakPressurekPa(1, ControllerRunningStatus.Control)));
            Assert.Equal(3f, calc.CalculatePeaktoPeakPressurekPa(2));

            // After a reset the ring starts empty: one new sample is too few for a window.
            calc.Reset();
            calc.AddPressureKpa(7f, ControllerRunningStatus.Control);
            // A 1 s window needs two samples, so one sample is not enough.
            Assert.True(float.IsNaN(calc.CalculatePeaktoPeakPressurekPa(1)));
        }

        [Fact]
        public void VesselVolume_OnlyManualPassesTheVolume()
        {
            // Manual passes 250 through; the other types return fixed values that don't depend on
            // it.
            Assert.Equal(250, VesselVolumeConverter.GetVolumeValue(VesselVolumeType.Manual, 250));
            Assert.Equal(0, VesselVolumeConverter.GetVolumeValue(VesselVolumeType.LessThan100mL, 250));
            Assert.Equal(-2, VesselVolumeConverter.GetVolumeValue(VesselVolumeType.Adaption, 250));
        }

        [Fact]
        public void AutoStepPoints_PerStepMode_AndRoundTrip()
        {
            // Point mode splits 0..100 into 3 points. Percent adds 30 at a time and ends on 100.
            // Value steps 25 from 10 to 60. Custom has no computed points.
            Assert.Equal(new[] { 0d, 50, 100 }, AutoStepOption.GetStepPoints(StepMode.Point, 0, 100, 3));
            Assert.Equal(new[] { 0d, 30, 60, 90, 100 }, AutoStepOption.GetStepPoints(StepMode.Percent, 0, 100, 30).Select(o => Math.Round(o, 9)));
            Assert.Equal(new[] { 10d, 35, 60 }, AutoStepOption.GetStepPoints(StepMode.Value, 10, 60, 25));
            Assert.Empty(AutoStepOption.GetStepPoints(StepMode.Custom, 0, 100, 1));

            var roundTrip = new AutoStepOption(StepMode.Point, TravelMode.RoundTrip, 0, 1, 0, 0, 100, PressureUnit.kPa, PressureType.Gauge, 3).GetCyclePoints();
            // RoundTrip goes up and comes back down without repeating the top: 0, 50, 100, 50, 0,
            // with only the first three marked as rising.
            Assert.Equal(new[] { 0d, 50, 100, 50, 0 }, roundTrip.Select(o => o.Value));
            Assert.Equal(new[] { true, true, true, false, false }, roundTrip.Select(o => o.IsUpProcess));

            var custom = new CustomAutoStepOption(TravelMode.OneWay, 0, 1, 0, 0, 100, PressureUnit.kPa, PressureType.Gauge, new List<double> { 80, 20, 50, 20 });
            // Custom points come out sorted ascending, with the duplicate 20 dropped.
            Assert.Equal(new[] { 20d, 50, 80 }, custom.GetCyclePoints().Select(o => o.Value));
        }

        [Fact]
        public void AutoStep_RunsPoints_NextPrevious_AndFinishes()
        {
            // An output that is never stable keeps the manager on each point until it is moved by
            // hand.
            var output = new FakeOutput { Stable = false };
            var mgr = new AutoStepManager().SetOutput(output)
                .SetOption(new AutoStepOption(StepMode.Point, TravelMode.RoundTrip, 0, 2, 0, 0, 100, PressureUnit.kPa, PressureType.Gauge, 3));
            var info = mgr.RunningInfo;
            // Before starting, previous from index 0 wraps to 4, the last of the five round-trip
            // points, and next is 1.
            Assert.Equal(4, info.CalculateMoveToPrevious());
            Assert.Equal(1, info.CalculateMoveToNextIndex());

            Assert.True(mgr.Start());
            WaitFor(() => output.Targets.Count == 1);
            Assert.Equal(0, output.Targets[0]);
            Assert.False(mgr.MoveToThePrevPoint()); // first point of the first cycle
            Assert.True(mgr.MoveToTheNextPoint());
            WaitFor(() => output.Targets.LastOrDefault() == 50);
            Assert.Equal(1, mgr.RunningInfo.StepPointsIndex);

            // Pause sets the Pausing state at once. After Continue, previous moves from index 1
            // back to 0, which is the third target sent.
            mgr.Pause();
            Assert.Equal(AutoStepRunningState.Pausing, mgr.RunningState);
            mgr.Continue();
            Assert.True(mgr.MoveToThePrevPoint());
            WaitFor(() => output.Targets.LastOrDefault() == 0 && output.Targets.Count == 3);
            mgr.Stop();
            Assert.Equal(AutoStepRunningState.Stopped, mgr.RunningState);

            // Stable at once, no dwell: two cycles of 0, 50, 100, 50, 0 and then finished.
            output.Stable = true;
            output.Targets.Clear();
            Assert.True(mgr.Start());
            WaitFor(() => mgr.RunningState == AutoStepRunningState.Finished);
            Assert.Equal(new[] { 0d, 50, 100, 50, 0, 0, 50, 100, 50, 0 }, output.Targets);
            // Both indices are zero-based: the second cycle and its fifth point.
            Assert.Equal((1, 4), (mgr.RunningInfo.CycleIndex, mgr.RunningInfo.StepPointsIndex));
        }

        [Fact]
        public void ValueStep_MovesFromCurrentByStep_KeepsCurrentWhenRefused()
        {
            var output = new FakeOutput();
            // Steps of 2.5 bar from 10: up to 12.5, then down to 10 and 7.5, each sent with the
            // bar unit.
            var step = new ValueStep(output).SetCurrent(PressureUnit.bar, 10).SetStep(2.5);
            Assert.True(step.MoveToTheNext());
            Assert.True(step.MoveToThePrevious());
            Assert.True(step.MoveToThePrevious());
            Assert.Equal(new[] { 12.5, 10, 7.5 }, output.Targets);
            Assert.Same(PressureUnit.bar, output.Unit);

            // A refused output makes the move return false and leaves Current at 7.5.
            output.Refuse = true;
            Assert.False(step.MoveToTheNext());
            Assert.Equal(7.5, step.Current);
            Assert.Equal(StepMode.Value, new ManualStepManager(step, StepMode.Value).ManualStepMode);
        }

        [Fact]
        public void LiquidCommands_EncodeTargetAndSettings_ParseRangeAndVersion()
        {
            var board = new FakeBoard();
            var cmds = new LiquidControlCommands(board, 1);

            // Command 502 carries the target as a big-endian float. Reading it back goes through
            // FakeBoard's echo of the stored block.
            Assert.True(cmds.SetTargetPressure(123.5f));
            Assert.Equal((ushort)502, board.Last.Command);
            Assert.Equal(XBitConverter.GetBytes(123.5f, false), board.Last.Block);
            Assert.True(cmds.GetTargetPressure(out float target));
            Assert.Equal(123.5f, target);

            // Range reply: lrv, urv (floats big-endian), board unit code 3 (bar), type 1 (absolute).
            board.Answers[510] = XBitConverter.GetBytes(-1f, false).Concat(XBitConverter.GetBytes(7f, false)).Concat(new byte[] { 3, 1 }).ToArray();
            Assert.True(cmds.GetControlModuleRange(0, out float lrv, out float urv, out short unitId, out PressureType pType));
            Assert.Equal((-1f, 7f, (short)PressureUnit.bar.Id, PressureType.Absolute), (lrv, urv, unitId, pType));
            // Nine bytes are one short of the ten the range reply needs (two floats and two
            // bytes), so the call fails and lrv is NaN.
            board.Answers[510] = new byte[9];
            Assert.False(cmds.GetControlModuleRange(0, out lrv, out _, out _, out _));
            Assert.True(float.IsNaN(lrv));

            var option = new ControlOption { PressureType = PressureType.Absolute, AutoVentPressurekPa = 120, VolumeType = VesselVolumeType.Manual, VolumeML_Fixed = 50 };
            option.ControlSlewRateOption.Set(false, 15);
            // The settings block is 13 bytes: the pressure type byte, then slew rate 15, vent
            // pressure 120 and volume 50 as big-endian floats at offsets 1, 5 and 9.
            Assert.True(cmds.SetControlParameters(new LiquidControlSettingParameters(option)));
            var block = board.Last.Block;
            Assert.Equal((ushort)518, board.Last.Command);
            Assert.Equal(13, block.Length);
            Assert.Equal((byte)PressureType.Absolute, block[0]);
            Assert.Equal((15f, 120f, 50f), (XBitConverter.ToSingle(block, 1, false), XBitConverter.ToSingle(block, 5, false), XBitConverter.ToSingle(block, 9, false)));

            // The loader version text is split into a category and its version numbers.
            board.Answers[240] = System.Text.Encoding.ASCII.GetBytes("LDR 2.1.0");
            Assert.True(cmds.GetLoaderFirmwareVersion(out var loader));
            Assert.Equal(("LDR", 2), (loader.Category, loader.Major));
        }

        /// <summary>
        /// Rounds both bounds to nine places so the exact comparisons ignore floating error.
        /// </summary>
        private static (double, double) Round((double, double) r) => (Math.Round(r.Item1, 9), Math.Round(r.Item2, 9));

        /// <summary>
        /// Polls every 20 ms for up to 5 s and fails the test through an assertion on timeout.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Records each accepted target. Stable is what IsTargetStabled reports, and Refuse makes
        /// StartOuput return false without recording anything.
        /// </summary>
        private class FakeOutput : IOutputable
        {
            public List<double> Targets { get; } = new();
            public Unit? Unit { get; private set; }
            public bool Stable { get; set; } = true;
            public bool Refuse { get; set; }

            public bool StartOuput(Unit targetUnit, double targetValue)
            {
                if (Refuse) return false;
                lock (Targets) Targets.Add(targetValue);
                Unit = targetUnit;
                return true;
            }

            public bool IsTargetStabled => Stable;
            public bool IsAutoSource => true;
            public double Value => double.NaN;
            public string ValueText => string.Empty;
            Unit IOutputable.Unit => Unit!;
            public string UnitText => string.Empty;
            public double TargetValue => Targets.LastOrDefault();
            public string TargetValueText => string.Empty;
            /// <summary>
            /// The option is ignored; both overloads record targets the same way.
            /// </summary>
            public bool StartOutput(Unit targetUnit, double targetValue, OutputOption option) => StartOuput(targetUnit, targetValue);
            public bool StopOutput() => true;
            public bool ResetOutput() => true;
        }

        /// <summary>A board on the wire: answers Cppi frames; 502 keeps the target that 503 reads back.</summary>
        private class FakeBoard : ICommClient
        {
            /// <summary>
            /// Answer bytes that Write queues and Read hands back.
            /// </summary>
            private readonly Queue<byte> _Rx = new();
            private byte[] _Target = new byte[4];
            public Dictionary<ushort, byte[]> Answers { get; } = new();
            public iCppiTelegram Last { get; private set; } = null!;
            public bool IsOpen => true;
            public bool Connect() => true;
            public void Disconnect() { }
            public void DiscardInBuffer() => _Rx.Clear();

            public void Write(byte[] buffer, int offset, int count)
            {
                // Every write must be one whole, valid Cppi frame; it is kept in Last for the
                // test's checks.
                Assert.True(iCppiTelegram.TryDecode(buffer, offset, count, out var t, out _));
                Last = t;
                if (t.Command == 502) _Target = t.Block;
                // 503 answers with the block last written by 502. Other commands use a canned
                // answer from Answers, or an empty block when there is none.
                byte[] block = t.Command == 503 ? _Target : Answers.TryGetValue(t.Command, out var a) ? a : new byte[0];
                // The answer is always sent with an OK status.
                foreach (var b in t.CreateAnswer(iCppiTelegram.StatusOk, block).Telegram) _Rx.Enqueue(b);
            }

            /// <summary>
            /// Returns whatever is queued, up to count, without waiting; the timeout is not used.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count, int timeoutMs)
            {
                int n = 0;
                while (n < count && _Rx.Count > 0) buffer[offset + n++] = _Rx.Dequeue();
                return n;
            }
        }
    }
}
