using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Module;
using Xmas12.Core;

namespace IXVOTRA.Tests
{
    /// <summary>Start-up, live readings, control, units, zero, measurement setup and step programs through the NngClient calls their screens make, against the back end and the board stand-in (liquid board).</summary>
    [Collection("BackEnd")]
    public class ControlJobsTests(BackEndFixture backEnd)
    {
        /// <summary>
        /// The API takes unit ids as integers, so the kPa id is looked up once and reused for every
        /// call below.
        /// </summary>
        static readonly int kPa = PressureUnit.kPa.Id;

        /// <summary>
        /// Re-reads backEnd.Last on each poll, so the condition always sees the newest live data.
        /// WaitFor returns false rather than throwing on timeout, which is why callers wrap it in
        /// Assert.True with a message showing the last value.
        /// </summary>
        bool Settled(Func<IXVOTRA.NngClient.Model.LiveData, bool> cond, int seconds = 10) => BackEndFixture.WaitFor(() => cond(backEnd.Last), seconds);

        /// <summary>The pressure the board stand-in reports, before the back end's corrections (kPa).</summary>
        static double BoardPressure(IXVOTRA.NngClient.Model.LiveData d) =>
            double.Parse(d.BoardLiveData.BaseData.First(k => k.Key == "Pressure").Value.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Vents and waits until the live value is within 0.5 of zero before switching to measure,
        /// so a following SetControl starts from atmosphere rather than from whatever the previous
        /// test left.
        /// </summary>
        void VentAndMeasure()
        {
            Assert.True(ControllerAPI.SetVent());
            Assert.True(Settled(d => Math.Abs(d.Value) < 0.5), $"vented to {backEnd.Last.Value}");
            Assert.True(ControllerAPI.SetMeasure());
        }

        [Fact]
        public void StartUp_SelfTestProductAndModuleInfo()
        {
            // The power-on self test must already report 100 when a test begins.
            Assert.Equal(100, SystemAPI.GetPowerOnSeflTestProgress());
            var info = SystemAPI.GetProductInfo();
            Assert.Contains(info.Modules, m => m.PMType == BoardPMType.PMH && m.SN == "PM1290001" && m.Version == "2.1.0");
            Assert.Contains(info.Modules, m => m.PMType == BoardPMType.ATM && m.SN == "PM1330001");

            // Module info is looked up by index, using the BoardPMType value as that index.
            var pmh = ModuleAPI.GetModuleInfoByIndex((int)BoardPMType.PMH);
            Assert.True(pmh.IsOnline);
            Assert.Equal("PM1290001", pmh.SN);
            // The last argument is the number of decimal places compared. The high module's upper
            // range value must equal 100000 to three places, and the low module's must equal
            // 10000.
            Assert.Equal(100000, pmh.URV, 3);
            var pml = ModuleAPI.GetModuleInfoByIndex((int)BoardPMType.PML);
            Assert.Equal("PM1300001", pml.SN);
            Assert.Equal(10000, pml.URV, 3);
            Assert.False(ModuleAPI.GetModuleInfoByIndex((int)BoardPMType.ExtA).IsOnline);

            int current = ModuleAPI.GetCurrentModuleIndex();
            Assert.Contains(current, new[] { (int)BoardPMType.PMH, (int)BoardPMType.PML });
            // Selecting the module that is already current must succeed without changing anything
            // the later tests depend on.
            Assert.True(ModuleAPI.SetCurrentModuleIndex(current));
            Assert.False(ModuleAPI.SetCurrentModuleIndex((int)BoardPMType.ExtA)); // no such module
        }

        [Fact]
        public void LiveReadings_StatusValuesAndSystemTopics()
        {
            // Read once without waiting: board type and module presence are expected in any
            // snapshot, with the atmosphere module near 101.325 to one decimal place.
            var d = backEnd.Last;
            Assert.Equal(ControllerBoardType.Liquid, d.BoardType);
            Assert.True(d.IPMHIsOnline && d.IPMLIsOnline && d.ATMIsOnline);
            Assert.Equal(101.325, d.ATMPM_PValue, 1);

            DateTime? clock = null;
            int diagnoses = 0;
            // The handlers are kept in locals so the finally block can unsubscribe the same
            // delegate instances. Otherwise they would stay attached to the static events and keep
            // firing during later tests.
            Action<IXVOTRA.NngComm.BusinessModel.SysData.NngDateTimeInfo> onTime = t => clock = t.DateTimeNow;
            Action<IXVOTRA.NngComm.BusinessModel.SysData.NngDiagnosisCollections> onDiag = _ => diagnoses++;
            SystemAPI.SystemDateTimeChange += onTime;
            SystemAPI.LiveDiagnosisCollectionsChange += onDiag;
            try
            {
                Assert.True(ControllerAPI.SetVent());
                // Each status change is awaited before the next command, so the measure request
                // starts from a vented controller.
                Assert.True(Settled(x => x.ControlStatus == ControllerRunningStatus.Vent), $"status {backEnd.Last.ControlStatus}");
                Assert.True(ControllerAPI.SetMeasure());
                Assert.True(Settled(x => x.ControlStatus == ControllerRunningStatus.Measure), $"status {backEnd.Last.ControlStatus}");
                // The fluid circuit screen: a valve set on the board comes back in the live data.
                Assert.True(ControllerAPI.EntryLiquidCircuitInfo());
                Assert.True(ControllerAPI.SetLiquidCircuitVInL(0.25f));
                // The valve value reads back as text with four decimals, so 0.25 appears as 0.2500
                // once the board has applied it.
                Assert.True(Settled(x => x.LiquidCircuitInfo.VinLText == "0.2500"), backEnd.Last.LiquidCircuitInfo.VinLText);
                // Returns the valve to 0 before leaving, so later tests don't see the changed
                // circuit.
                Assert.True(ControllerAPI.SetLiquidCircuitVInL(0));
                // Both pushed topics must arrive within 5 seconds: at least one clock update and
                // at least one diagnosis collection.
                Assert.True(BackEndFixture.WaitFor(() => clock != null && diagnoses > 0, 5));
                // The pushed clock must lie within 5 seconds of this machine's local time.
                Assert.True(Math.Abs((clock.Value - DateTime.Now).TotalSeconds) < 5);
            }
            finally
            {
                ControllerAPI.ExitLiquidCircuitInfo();
                SystemAPI.SystemDateTimeChange -= onTime;
                SystemAPI.LiveDiagnosisCollectionsChange -= onDiag;
            }
        }

        [Fact]
        public void PressureControl_ModeSlewRateLimitsTypeAndParameters()
        {
            // Captured before any change, so the finally block can restore mode, slew rate,
            // pressure type, vent pressure, limits and volume option.
            var setup = ControllerAPI.GetControlSetupInfo();
            int perS = RateUnit._1_s.Id, perMin = RateUnit._1_min.Id;
            try
            {
                Assert.True(ControllerAPI.SetControllerMode(ControlWorkingPattern.Standard));
                // Standard mode rejects a slew rate, so the mode must be switched to custom first.
                Assert.False(ControllerAPI.SetSlewRate(1, 50, kPa, perS)); // only the custom mode takes a rate
                Assert.True(ControllerAPI.SetControllerMode(ControlWorkingPattern.Custom));
                Assert.False(ControllerAPI.SetSlewRate(1, 20000, kPa, perS)); // above the board's upper rate
                // 3000 kPa per minute is 3000 / 60 = 50 kPa per second, which is the per-second
                // rate the setup reads back.
                Assert.True(ControllerAPI.SetSlewRate(1, 3000, kPa, perMin));
                var s = ControllerAPI.GetControlSetupInfo();
                Assert.Equal(ControlWorkingPattern.Custom, s.ControllerMode);
                Assert.Equal(50, s.ControlSlewRate.SlewRateValuePerSecond, 3);

                // Enables a user target limit of 0 to 500 kPa gauge; the control setup and the
                // target info both expose the same upper bound.
                Assert.True(ControllerAPI.SetTargetLimit(true, 0, 500, kPa, PressureType.Gauge));
                Assert.Equal(500, ControllerAPI.GetControlSetupInfo().TargetLimit.Urv, 3);
                Assert.Equal(500, ControllerAPI.GetTargetInfo().Urv, 3); // the bound the setpoint keyboard takes

                // The stand-in moves at the slew rate it was sent: 50 kPa/s.
                VentAndMeasure();
                // Starts controlling toward 400 kPa from atmosphere. The rate is sampled only once
                // the value has passed 50 kPa, away from the start of the ramp.
                Assert.True(ControllerAPI.SetTarget(400, kPa, PressureType.Gauge).IsSuccess);
                Assert.True(ControllerAPI.SetControl().IsSuccess);
                Assert.True(Settled(d => d.Value > 50));
                double p0 = backEnd.Last.Value;
                Thread.Sleep(2000);
                // Pressure change over the 2 second sleep: going from 100 to 200 kPa gives (200 −
                // 100) / 2 = 50 kPa/s. The 35 to 65 band leaves room for the delay between live
                // data updates.
                double rate = (backEnd.Last.Value - p0) / 2;
                Assert.InRange(rate, 35, 65);
                // Allows 15 seconds for the rest of the ramp to 400 and for the status to report
                // Control.
                Assert.True(Settled(d => Math.Abs(d.Value - 400) < 0.5 && d.ControlStatus == ControllerRunningStatus.Control, 15));

                // Switching the type moves the setpoint by the nominal 100 kPa atmosphere and keeps controlling.
                Assert.True(ControllerAPI.SetPressureType(PressureType.Absolute));
                Assert.Equal(PressureType.Absolute, ControllerAPI.GetControlSetupInfo().PType);
                // In absolute the setpoint becomes 400 + 100 = 500, compared exactly, and the live
                // value follows within 0.5 kPa.
                Assert.True(Settled(d => d.PType == PressureType.Absolute && d.TargetValue == 500 && Math.Abs(d.Value - 500) < 0.5), $"{backEnd.Last.PType} {backEnd.Last.Value}");
                Assert.True(ControllerAPI.SetPressureType(PressureType.Gauge));
                // Back in gauge the setpoint returns exactly to 400, so the conversion doesn't
                // drift over a round trip.
                Assert.True(Settled(d => d.PType == PressureType.Gauge && d.TargetValue == 400 && Math.Abs(d.Value - 400) < 0.5), $"{backEnd.Last.PType} {backEnd.Last.Value}");
                // Vents before the volume and control range are changed, leaving the controller at
                // atmosphere for the rest of the test.
                Assert.True(ControllerAPI.SetVent());
                Assert.True(Settled(d => d.ControlStatus == ControllerRunningStatus.Vent && Math.Abs(d.Value) < 0.5));

                // Control parameters: vessel volume and the nominal control range, which bounds the setpoint.
                Assert.True(ControllerAPI.SetVolumeOption(true, 50));
                var cp = ControllerAPI.GetControlParameters();
                Assert.True(cp.VolumeTypeIsFixed);
                Assert.Equal(50, cp.VolumeML);
                Assert.True(ControllerAPI.SetSystemControlPressureRange(0, 10, PressureUnit.bar.Id));
                // The nominal range is reported as text in the unit it was set in.
                Assert.Equal("(0~10) bar", ControllerAPI.GetControlParameters().SystemControlPressureRange.ControlPressureRange);
                // Turning the user limit off makes the bound follow the nominal range: 10 bar is
                // 1000 kPa, and 1000 × 1.05 = 1050 kPa.
                Assert.True(ControllerAPI.SetTargetLimit(false, 0, 0, kPa, PressureType.Gauge));
                Assert.Equal(1050, ControllerAPI.GetControlSetupInfo().TargetLimit.UpperLimit, 3); // 5 % above the nominal range
                Assert.Equal(1050, ControllerAPI.GetTargetInfo().Urv, 3);

                // A vent pressure set in bar reads back in the controller's kPa.
                Assert.True(ControllerAPI.SetVentPressure(0.5, PressureUnit.bar.Id, PressureType.Gauge));
                // 0.5 bar × 100 = 50 kPa.
                Assert.Equal(50, ControllerAPI.GetControlSetupInfo().VentPressure.VentPressureValue, 3);
            }
            finally
            {
                // Goes back to measure before the type and limits are restored, so no control is
                // running while they change.
                ControllerAPI.SetMeasure();
                ControllerAPI.SetPressureType(setup.PType);
                // The vent pressure is restored with its saved unit id, under the pressure type
                // restored just before it.
                ControllerAPI.SetVentPressure(setup.VentPressure.VentPressureValue, setup.VentPressure.UnitId, setup.PType);
                ControllerAPI.SetTargetLimit(false, 0, 0, kPa, PressureType.Gauge);
                ControllerAPI.SetSystemControlPressureRange(double.NaN, double.NaN, kPa);
                ControllerAPI.SetVolumeOption(setup.VolumeOption.VolumeTypeIsFixed, setup.VolumeOption.VolumeML);
                // The saved rate is in per-second terms, so it is passed back with the per-second
                // unit. This runs before the mode is restored because a rate is refused outside
                // custom mode, as checked above.
                ControllerAPI.SetSlewRate(setup.ControlSlewRate.SlewRateType, setup.ControlSlewRate.SlewRateValuePerSecond, kPa, perS);
                ControllerAPI.SetControllerMode(setup.ControllerMode);
            }
        }

        [Fact]
        public void Units_PressureRateTemperatureCustomAndConverter()
        {
            // The selected rate and temperature units are captured so the finally block can
            // restore them.
            var rate = ModuleAPI.GetRateUnits();
            var temp = ModuleAPI.GetTUnits();
            try
            {
                VentAndMeasure();
                Assert.True(ControllerAPI.SetTarget(200, kPa, PressureType.Gauge).IsSuccess);
                Assert.True(ControllerAPI.SetControl().IsSuccess);
                // Holds the pressure at 200 kPa, so the unit changes below have a known value to
                // convert.
                Assert.True(Settled(d => Math.Abs(d.Value - 200) < 0.5));

                Assert.True(ModuleAPI.SetCurrentRangeUnit(PressureUnit.bar.Id));
                Assert.Equal(PressureUnit.bar.Id, ModuleAPI.GetCurrentRangeUnits().SelectedUnitId);
                // 200 kPa shows as 2 bar, within 0.01, once the live data reports the new unit
                // text.
                Assert.True(Settled(d => d.UnitText == "bar" && Math.Abs(d.Value - 2) < 0.01), $"{backEnd.Last.Value} {backEnd.Last.UnitText}");
                // The setpoint text is converted too: the 200 kPa target reads as 2 bar. It is
                // parsed with the invariant culture so the decimal point is read the same on any
                // machine.
                Assert.Equal(2, ControllerAPI.GetTargetInfo().TargetValueText is var t ? double.Parse(t, System.Globalization.CultureInfo.InvariantCulture) : 0, 3);

                // A custom unit: 1 "Test" = 2 kPa, shown on the live value once selected.
                Assert.True(ModuleAPI.SetCustomPressurUnit(-1, kPa, "Test", 1, 2).IsSuccess);
                // The custom unit is stored in slot -1 and found by that id.
                var custom = ModuleAPI.GetCustomPressurUnitList().List.Single(u => u.Id == -1);
                Assert.Equal("Test", custom.Name);
                Assert.True(ModuleAPI.SetCurrentRangeUnit(-1));
                // At 2 kPa per Test unit, 200 kPa shows as 200 / 2 = 100 Test.
                Assert.True(Settled(d => d.UnitText == "Test" && Math.Abs(d.Value - 100) < 0.5), $"{backEnd.Last.Value} {backEnd.Last.UnitText}");
                Assert.False(ModuleAPI.SetCurrentRangeUnit(12345)); // no such unit

                // Rate and temperature units are set by their ids passed as strings.
                Assert.True(ModuleAPI.SetRateUnits(RateUnit._1_min.Id.ToString()));
                Assert.Equal(RateUnit._1_min.Id, ModuleAPI.GetRateUnits().SelectedUnitId);
                Assert.True(ModuleAPI.SetTUnits(TemperatureUnit.F.Id.ToString()));
                Assert.Equal(TemperatureUnit.F.Id, ModuleAPI.GetTUnits().SelectedUnitId);
                // The height correction's reference temperature reads back in Fahrenheit: 20 × 9 /
                // 5 + 32 = 68.
                Assert.Equal(68, ControllerAPI.GetControlSetupInfo().HeightCorrection.Temperature, 3); // 20 ℃

                // Asks for each current unit's coefficient relative to 1 bar, so each coefficient
                // is how many of that unit make one bar: 100 kPa and about 14.5037738 psi.
                var conv = APPAPI.GetNngPressureUnitConvert(new NngPressureUnitConvert
                {
                    RefUnit = new NngPressureUnitCoefficient { UnitId = PressureUnit.bar.Id, Coefficient = 1 },
                    Units = ModuleAPI.GetCurrentRangeUnits().Units.Select(u => new NngPressureUnitCoefficient { UnitId = u.Id }).ToList(),
                });
                Assert.Equal(100, conv.Units.Single(u => u.UnitId == kPa).Coefficient, 6);
                Assert.Equal(14.5037738, conv.Units.Single(u => u.UnitId == PressureUnit.psi.Id).Coefficient, 5);
            }
            finally
            {
                // Selects kPa again and rewrites custom slot -1 as a 1:1 kPa unit named User1. It
                // then restores the captured rate and temperature units and vents.
                ModuleAPI.SetCurrentRangeUnit(kPa);
                ModuleAPI.SetCustomPressurUnit(-1, kPa, "User1", 1, 1);
                ModuleAPI.SetRateUnits(rate.SelectedUnitId.ToString());
                ModuleAPI.SetTUnits(temp.SelectedUnitId.ToString());
                ControllerAPI.SetVent();
            }
        }

        [Fact]
        public void ZeroTareHeadHeightAndAutoZero()
        {
            try
            {
                Assert.True(ControllerAPI.SetVent());
                Assert.True(Settled(d => d.PType == PressureType.Gauge && d.ZeroEnable)); // the main screen's zero button
                Assert.True(BackEndFixture.WaitFor(ControllerAPI.GetIsManaualZeroConditionMatched, 15)); // vented and steady
                Assert.True(ControllerAPI.SetZero());

                // Controls to 300 kPa, where the manual zero condition no longer holds.
                Assert.True(ControllerAPI.SetTarget(300, kPa, PressureType.Gauge).IsSuccess);
                Assert.True(ControllerAPI.SetControl().IsSuccess);
                Assert.True(Settled(d => Math.Abs(d.Value - 300) < 0.5));
                Assert.False(ControllerAPI.GetIsManaualZeroConditionMatched()); // not at atmosphere

                // A 50 kPa tare is applied while controlling; the live value is shown with the
                // tare taken off.
                Assert.True(ControllerAPI.SetTare(true, 50, kPa));
                Assert.True(ControllerAPI.GetControlSetupInfo().Tare.Enabled);
                // While controlling, the setpoint stays the tared value: the stand-in is driven 50 kPa higher.
                Assert.True(Settled(d => d.TareEnable && Math.Abs(d.Value - 300) < 0.5 && Math.Abs(BoardPressure(d) - 350) < 0.5), $"tared {backEnd.Last.Value} {BoardPressure(backEnd.Last)}");
                Assert.True(ControllerAPI.SetMeasure());
                Assert.True(Settled(d => d.ControlStatus == ControllerRunningStatus.Measure));
                // In measure the board stays near 350 kPa, so a 100 kPa tare shows 350 − 100 =
                // 250.
                Assert.True(ControllerAPI.SetTare(true, 100, kPa));
                Assert.True(Settled(d => Math.Abs(d.Value - 250) < 0.5), $"tared {backEnd.Last.Value}");
                Assert.True(ControllerAPI.SetTare(false, 50, kPa));
                // With the tare off, the live value is the board's 350 kPa again.
                Assert.True(Settled(d => !d.TareEnable && Math.Abs(d.Value - 350) < 0.5));
                Assert.True(ControllerAPI.SetControl().IsSuccess);

                // 35 cm of water at 1000 kg/m3: 3.432 kPa.
                Assert.True(ControllerAPI.SetHeightCorrection(true, true, 35, 1000, 9.80665, 20, TemperatureUnit.C.Id));
                // ρ g h = 1000 × 9.80665 × 0.35 = 3432.3 Pa, about 3.432 kPa. Only the magnitude
                // is checked, within 0.02.
                Assert.True(Settled(d => d.HeightCorrectionEnable && Math.Abs(Math.Abs(d.HeightCorrectionValue) - 3.432) < 0.02), $"head {backEnd.Last.HeightCorrectionValue}");
                var hc = ControllerAPI.GetControlSetupInfo().HeightCorrection;
                Assert.True(hc.Enabled);
                Assert.Equal(35, hc.Height);

                // Auto zero is confirmed both in the stored setup and in the live data.
                Assert.True(ControllerAPI.SetAutoZero(true));
                Assert.True(ControllerAPI.GetControlSetupInfo().IsAutoZero);
                Assert.True(Settled(d => d.AutoZeroEnable));
            }
            finally
            {
                // Undoes auto zero, head correction and tare before venting, so later tests see
                // the untared, uncorrected pressure.
                ControllerAPI.SetAutoZero(false);
                ControllerAPI.SetHeightCorrection(false, true, 0, 1000, 9.80665, 20, TemperatureUnit.C.Id);
                ControllerAPI.SetTare(false, 0, kPa);
                ControllerAPI.SetVent();
            }
        }

        [Fact]
        public void MeasurementSetup_ResolutionFilterStabilityAndRange()
        {
            // The range currently in use, taken from live data, is the one whose resolution and
            // filter are changed and then restored.
            string rangeId = backEnd.Last.RangeId;
            var before = ModuleAPI.GetMeasureSetupInfo(rangeId);
            var setup = ControllerAPI.GetControlSetupInfo();
            var range = ControllerAPI.GetRangeInfo();
            var fast = SettingThresholdAPI.GetFastStabilitySetting();
            // Stability settings of the high and atmosphere modules, kept for the finally block
            // and used as the two ranges edited below.
            var ranges = new[] { BoardPMType.PMH, BoardPMType.ATM }.Select(t => ModuleAPI.GetModuleInfoByIndex((int)t).MeasureSetupInfo.Stability).ToList();
            try
            {
                Assert.True(ModuleAPI.SetRangeResolution(rangeId, 3));
                Assert.Equal(3, ModuleAPI.GetMeasureSetupInfo(rangeId).Resolution);
                // With resolution 3, the text after the last point of the live value has three
                // digits.
                Assert.True(Settled(d => d.ValueText.Split('.').LastOrDefault()?.Length == 3), backEnd.Last.ValueText);

                // Enables a first-order filter with factor 0.3; the factor reads back to six
                // places and the live data reports the filter on.
                Assert.True(ModuleAPI.SetRangeFilter(rangeId, true, NngFilterType.FirstOrder, 0.3, 2));
                var f = ModuleAPI.GetMeasureSetupInfo(rangeId).Filter;
                Assert.True(f.Enabled);
                Assert.Equal(0.3, f.FirstOrderFilterFactor, 6);
                Assert.True(Settled(d => d.FilterEnable));
                Assert.False(ModuleAPI.SetRangeFilter("999", true, NngFilterType.FirstOrder, 0.3, 2)); // no such range

                Assert.True(ControllerAPI.SetControllerMode(ControlWorkingPattern.Custom));
                // Sets the control stability to 0.1 % over 5 seconds and reads back both the
                // percent value and the time.
                Assert.True(ControllerAPI.SetStability(true, 0.1, 1, kPa, 5));
                var st = ControllerAPI.GetControlSetupInfo().Stability;
                Assert.Equal(0.1, st.StabilityValueInPercent, 6);
                Assert.Equal(5, st.StabilityTime);
                Assert.False(ControllerAPI.SetStability(true, 5, 1, kPa, 5)); // above 1 %FS
                // The measure stability screen: each range keeps its own.
                Assert.True(ModuleAPI.SetRangeStability(ranges[0].RangeId, true, true, 0.2, 1, kPa, 7));
                Assert.True(ModuleAPI.SetRangeStability(ranges[1].RangeId, false, false, 0.3, 2, kPa, 9));
                var s0 = ModuleAPI.GetMeasureSetupInfo(ranges[0].RangeId).Stability;
                var s1 = ModuleAPI.GetMeasureSetupInfo(ranges[1].RangeId).Stability;
                Assert.Equal((true, true, 0.2, 7), (s0.Enabled, s0.IsStabilityValueInPercent, s0.StabilityValueInPercent, s0.StabilityTime));
                // For the second range the absolute StabilityValue is checked, because its percent
                // flag is off.
                Assert.Equal((false, false, 2.0, 9), (s1.Enabled, s1.IsStabilityValueInPercent, s1.StabilityValue, s1.StabilityTime));
                // Fast stability of 0.02 over 3 seconds; the seconds read back.
                Assert.True(SettingThresholdAPI.SetFastStabilitySetting(0.02, 3));
                Assert.Equal(3, SettingThresholdAPI.GetFastStabilitySetting().StabilitySecond);

                // Auto and manual range selection each read back. In manual, the first module's
                // first range can be selected and an unknown index is refused.
                Assert.True(ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Auto));
                Assert.Equal(RangeSelectionMode.Auto, ControllerAPI.GetRangeInfo().Mode);
                Assert.True(ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Manual));
                var r = ControllerAPI.GetRangeInfo();
                Assert.Equal(RangeSelectionMode.Manual, r.Mode);
                Assert.True(ControllerAPI.SetRangeSelectedIndex(r.Modules[0].Ranges[0].ControlRangeIndex));
                Assert.False(ControllerAPI.SetRangeSelectedIndex(99)); // no such range
            }
            finally
            {
                // Restores everything captured, passing each saved stability field back for both
                // ranges, then the controller mode and the range selection mode.
                ModuleAPI.SetRangeResolution(rangeId, before.Resolution);
                ModuleAPI.SetRangeFilter(rangeId, before.Filter.Enabled, before.Filter.FilterType, before.Filter.FirstOrderFilterFactor, before.Filter.FilterTime);
                ControllerAPI.SetStability(setup.Stability);
                foreach (var b in ranges)
                    ModuleAPI.SetRangeStability(b.RangeId, b.Enabled, b.IsStabilityValueInPercent, b.StabilityValueInPercent, b.StabilityValue, b.StabilityUnitId, b.StabilityTime);
                SettingThresholdAPI.SetFastStabilitySetting(fast.StabilityValueInPercent, fast.StabilitySecond);
                ControllerAPI.SetControllerMode(setup.ControllerMode);
                ControllerAPI.SetRangeSelectionMode(range.Mode);
            }
        }

        [Fact]
        public void StepPrograms_ManualAndAutomatic()
        {
            // The saved auto step option is put back in the finally block.
            var auto = APPAPI.GetAutoStepOption().AutoStepOption;
            try
            {
                // Manual steps of 25 kPa around the setpoint.
                VentAndMeasure();
                Assert.True(ControllerAPI.SetTarget(100, kPa, PressureType.Gauge).IsSuccess);
                // Value step mode moves the setpoint by a fixed amount from its current value.
                Assert.True(ControllerAPI.SetStepMode((int)StepMode.Value));
                Assert.True(ControllerAPI.SetValueModeStepValue(25, kPa));
                Assert.True(ControllerAPI.SetMoveToTheNext().IsSuccess);
                // One step up from 100 by 25 gives 125.
                Assert.True(Settled(d => d.TargetValue == 125), $"target {backEnd.Last.TargetValue}");
                Assert.True(ControllerAPI.SetMoveToThePrevious().IsSuccess);
                Assert.True(ControllerAPI.SetMoveToThePrevious().IsSuccess);
                // Two steps down from 125 give 75, and the live pressure follows the new setpoint.
                Assert.True(Settled(d => d.TargetValue == 75 && Math.Abs(d.Value - 75) < 0.5), $"target {backEnd.Last.TargetValue}");
                Assert.False(ControllerAPI.SetStepMode(99));

                // Automatic steps through custom points 100, 200, 300 kPa.
                Assert.True(APPAPI.EnterAutoStep());
                Assert.True(APPAPI.SetCustomAutoStepPoints(PressureType.Gauge, kPa, new List<string> { "100", "200", "300" }));
                // Custom step mode uses the points just saved: run once, one way, with a 60 s
                // dwell, over 0 to 1000 kPa.
                var o = APPAPI.GetAutoStepOption().AutoStepOption;
                o.StepMode = StepMode.Custom;
                o.TravelMode = TravelMode.OneWay;
                o.DwellTimeSeconds = 60;
                o.Cycles = 1;
                o.RangeLower = 0;
                o.RangeUpper = 1000;
                Assert.True(APPAPI.SetAutoStepOption(o));
                // Leaving and reopening reloads the option, so the range is checked after a fresh
                // read.
                Assert.True(APPAPI.ExitAutoStep() && APPAPI.EnterAutoStep()); // the range reads back as saved on reopening
                var back = APPAPI.GetAutoStepOption().AutoStepOption;
                Assert.Equal((0.0, 1000.0), (back.RangeLower, back.RangeUpper));
                var points = APPAPI.GetAutoStepOption().AutoStepPoints.Points.Select(p => p.PointValue);
                Assert.Equal(new double[] { 100, 200, 300 }, points);
                // Point mode spreads 5 points over 0 to 400 kPa at (400 − 0) / (5 − 1) = 100
                // apart.
                var calc = APPAPI.GetCalculateAutoStepPoints(o.RangeSelectionMode, o.SelectedRangeLogicalId, StepMode.Point, 5, 0, 400, kPa);
                Assert.Equal(new double[] { 0, 100, 200, 300, 400 }, calc.StepPoints.Points.Select(p => p.PointValue));

                Assert.True(APPAPI.AutoStepStart().IsSuccess);
                // Starting the program goes to the first custom point, 100 kPa, and reports
                // Running.
                Assert.True(Settled(d => d.AutoStepInfo?.RunningState == AutoStepRunningState.Running && d.TargetValue == 100 && Math.Abs(d.Value - 100) < 0.5),
                    $"{backEnd.Last.AutoStepInfo?.RunningState} target {backEnd.Last.TargetValue}");
                // Next and previous move between the points: 100 to 200 to 300, and back to 200.
                Assert.True(APPAPI.AutoStepNext());
                Assert.True(Settled(d => d.TargetValue == 200 && Math.Abs(d.Value - 200) < 0.5), $"target {backEnd.Last.TargetValue}");
                Assert.True(APPAPI.AutoStepNext());
                Assert.True(Settled(d => d.TargetValue == 300), $"target {backEnd.Last.TargetValue}");
                Assert.True(APPAPI.AutoStepPrevious());
                Assert.True(Settled(d => d.TargetValue == 200), $"target {backEnd.Last.TargetValue}");
                // Pause and stop each show up in the running state of the live data.
                Assert.True(APPAPI.AutoStepPause());
                Assert.True(Settled(d => d.AutoStepInfo?.RunningState == AutoStepRunningState.Pausing));
                Assert.True(APPAPI.AutoStepStop());
                Assert.True(Settled(d => d.AutoStepInfo?.RunningState == AutoStepRunningState.Stopped));
                Assert.False(APPAPI.AutoStepNext()); // nothing running

                // A range up to the full span is held to the setpoint limit.
                Assert.True(ControllerAPI.SetTargetLimit(true, 0, 500, kPa, PressureType.Gauge));
                o.StepMode = StepMode.Point;
                // Asks for the full control range upper bound; with the 500 kPa limit in place,
                // the saved upper comes back as 500.
                o.RangeUpper = back.ControlRangeUpper;
                Assert.True(APPAPI.SetAutoStepOption(o));
                Assert.Equal(500, APPAPI.GetAutoStepOption().AutoStepOption.RangeUpper, 3);
            }
            finally
            {
                // The limit is turned off first, then the program is stopped, the saved option
                // restored, the editor left and the controller vented.
                ControllerAPI.SetTargetLimit(false, 0, 0, kPa, PressureType.Gauge);
                APPAPI.AutoStepStop();
                APPAPI.SetAutoStepOption(auto);
                APPAPI.ExitAutoStep();
                ControllerAPI.SetVent();
            }
        }
    }
}
