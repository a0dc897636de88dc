/*
 * Drives the service screens' operations through the client API against the started back end,
 * which the tests share through the "BackEnd" collection. Board state is read from backEnd.Last,
 * and each command is confirmed by polling with BackEndFixture.WaitFor within a stated number of
 * seconds. Board tasks follow the screens' order: start, wait a second, then poll until a result
 * has been seen unfinished and then finished. Tests that change kept settings or modes restore
 * them in finally, so later tests in the collection start from the same state. Product
 * authorization moves the clock and gets its own back end through ClockBackEndFixture.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Xmas12.Core.Switch;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// Maintenance, product authorization, extension interface, service and screen check
    /// through the NngClient calls their screens make, against the started back end and the liquid board stand-in.
    /// </summary>
    [Collection("BackEnd")]
    public class ServiceJobsTests(BackEndFixture backEnd)
    {
        [Fact]
        public void Maintenance_AccumulatorCheckMeasuresTheAccumulator_AndAuxiliarySuctionBuildsPumpPressure()
        {
            // As the screens do: start, wait a second, then poll until the result is final (after having run).
            Assert.True(SystemAPI.CheckAccumulato());
            Assert.False(SystemAPI.AuxiliaryLiquidSuction()); // one board task at a time
            // The one-second pause mirrors the screen before it starts polling for the result.
            Thread.Sleep(1000);
            NngComm.BusinessModel.SysData.NngCheckAccumulatoResult result = null;
            bool running = false;
            // running becomes true once any unfinished result is seen; the wait ends only after
            // that and when a later result is finished. A finished result left over from an
            // earlier run is therefore not taken as this one's. result may still be null in the
            // message if no poll ran.
            Assert.True(BackEndFixture.WaitFor(() => (running |= !(result = SystemAPI.GetCheckAccumulatoResult()).IsFinish) && result.IsFinish, 60),
                $"progress {result?.Progress}");
            Assert.True(result.IsSuccess, $"progress {result.Progress}");
            // Pin_KPa is converted to MPa and rounded to three places: 21345 kPa gives 21.345.
            Assert.Equal(Math.Round(backEnd.Last.LiquidCircuitInfo.Pin_KPa / 1000, 3), result.AccumulatoValue); // the pump line the check reads
            Assert.Equal("MPa", result.UnitText);

            // The stored accumulator info must hold the value just measured and, as its first four
            // characters, the current year.
            var info = SystemAPI.GetAccumulatoInfo();
            Assert.Equal(result.AccumulatoValue, info.AccumulatoValue);
            Assert.False(info.OverWorkRange);
            Assert.Equal(DateTime.Now.ToString("yyyy"), info.CheckDate.Substring(0, 4));

            // Exhaust, then the pump fills until its source pressure is built up.
            Assert.True(SystemAPI.AuxiliaryLiquidSuction());
            Thread.Sleep(1000);
            NngComm.BusinessModel.SysData.NngAuxiliaryLiquidSuctionResut suction = null;
            running = false;
            // Suction gets 90 seconds; the same seen-running-then-finished rule applies.
            Assert.True(BackEndFixture.WaitFor(() => (running |= !(suction = SystemAPI.GetAuxiliaryLiquidSuctionResut()).IsFinish) && suction.IsFinish, 90),
                $"progress {suction?.Progress}");
            Assert.True(suction.IsSuccess, $"progress {suction.Progress}");
            // After suction, the controller is put back into measuring and the live status must
            // follow within five seconds.
            Assert.True(ControllerAPI.SetMeasure());
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, 5));
        }

        [Fact]
        public void AssemblyTest_AnItemRunsToItsEnd_AndIsStopped()
        {
            // DiagnoseStartViewModel: start the item, wait for the board's run at 100 %, read its result, stop.
            byte item = (byte)ControllerProcessTestType.SensorZeroPointDetection_150;
            // && short-circuits, so diagnostics are entered only if switching to measure
            // succeeded.
            Assert.True(ControllerAPI.SetMeasure() && ControllerAPI.EntryProcessDiagnostic());
            try
            {
                Assert.True(ControllerAPI.SetProcessDiagnosticItem(item));
                // Both conditions are needed: the board must be in the process test and at 100 %
                // progress.
                Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.ProcessTest && backEnd.Last.ControlExecutinngProgress == 100, 10));
                Assert.True(ControllerAPI.GetNngProcessDiagnosticMessages(item).DiagnosticResult);
            }
            finally
            {
                // Cleanup returns to measure before leaving diagnostics, even when an assert above
                // failed.
                ControllerAPI.SetMeasure();
                ControllerAPI.ExitProcessDiagnostic();
            }
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, 5));
        }

        [Fact]
        public void Maintenance_ValvesPistonAndPumpOutputsReachTheBoard_ExhaustVents_FrontDoorCheck()
        {
            Assert.True(ControllerAPI.EntryPistonMaintenance());
            try
            {
                // The first argument sets the switching valve and the other six set the four valve
                // outputs, then pump source and piston, in the order checked next. The floats must
                // come back exactly as sent.
                Assert.True(ControllerAPI.SetControllerValveStatus(1, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f));
                Assert.True(Board(v => v.SwitchingValve == 1 && v.ControllerValveVinL == 0.2f && v.ControllerValveVinH == 0.3f
                    && v.ControllerValveVoutL == 0.4f && v.ControllerValveVoutH == 0.5f && v.ControllerPumpSourceOutput == 0.6f && v.ControllerPistonOutput == 0.7f));

                // Forward push sets a fixed pattern: VinL 0, VoutL 1, VinH 1, VoutH 0, and pump
                // and piston both at 1.
                Assert.True(ControllerAPI.SetForwardPush());
                Assert.True(Board(v => v.ControllerValveVinL == 0 && v.ControllerValveVoutL == 1 && v.ControllerValveVinH == 1 && v.ControllerValveVoutH == 0
                    && v.ControllerPumpSourceOutput == 1 && v.ControllerPistonOutput == 1));
                // One output changes; the others stay as the board reported them.
                Assert.True(ControllerAPI.SetLiquidCircuitPumpOut(0.3f));
                Assert.True(Board(v => v.ControllerPumpSourceOutput == 0.3f && v.ControllerValveVinH == 1 && v.ControllerPistonOutput == 1));
                // Setting the piston output to 0 must leave the pump output at the 0.3 set before.
                Assert.True(ControllerAPI.SetLiquidCircuitPistonOut(0));
                Assert.True(Board(v => v.ControllerPistonOutput == 0 && v.ControllerPumpSourceOutput == 0.3f));
                // Opening VinL and VoutL must leave VinH and the piston output as they were.
                Assert.True(ControllerAPI.OpenVinLAndVoutL());
                Assert.True(Board(v => v.ControllerPistonOutput == 0 && v.ControllerValveVinL == 1 && v.ControllerValveVoutL == 1 && v.ControllerValveVinH == 1));
            }
            finally
            {
                // Maintenance is left and measuring restored even on failure, before the pressure
                // steps below.
                ControllerAPI.ExitPistonMaintenance();
                ControllerAPI.SetMeasure();
            }

            // The target is 300 kPa gauge; the controller must pass 200 kPa within 15 seconds
            // before the exhaust is tested.
            Assert.True(ControllerAPI.SetTarget(300, Xmas12.Core.PressureUnit.kPa.Id, Xmas12.Core.PressureType.Gauge).IsSuccess);
            Assert.True(ControllerAPI.SetControl().IsSuccess);
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.Value > 200, 15));
            Assert.True(ControllerAPI.SetExhaust());
            // Pressure relief and valve aging wait for the exhaust at 100 %.
            Assert.True(BackEndFixture.WaitFor(() => ControllerAPI.GetLiveData() is var d && d.ControlStatus == ControllerRunningStatus.Exhaust
                && d.ControlExecutinngProgress == 100 && Math.Abs(d.Value) < 1, 15), $"pressure {backEnd.Last.Value}");
            Assert.True(ControllerAPI.SetMeasure());

            // The current setting is flipped rather than a fixed value, so the test works from
            // either state, and finally puts it back.
            bool wasChecking = SystemAPI.GetIsCheckFrontDoor();
            try
            {
                Assert.True(SystemAPI.SetIsCheckFrontDoor(!wasChecking));
                Assert.Equal(!wasChecking, SystemAPI.GetIsCheckFrontDoor());
                Assert.True(SystemAPI.BreakOpenedWaiting());
            }
            finally
            {
                SystemAPI.SetIsCheckFrontDoor(wasChecking);
            }
        }

        [Fact]
        public void PistonMaintenance_VentsReturnsPushesBothWaysAndVents()
        {
            // PistonMaintenanceViewModel: each phase's commands, then its goal in the live data; the goal is 80 % of IPML.
            var pm = ControllerAPI.GetNngIPMLIPMH();
            Assert.True(pm.IPML_IsOnline && pm.IPMH_IsOnline);
            // For example, an IPML maximum of 25000 kPa gives a goal of 20000 kPa.
            double limit = pm.IPML_MaxAbsValue_KPa * 0.8;
            // The wait is up to 40 seconds; snapshots without liquid circuit info are skipped by
            // the property pattern.
            bool Reached(Func<NngComm.BusinessModel.Controller.LiquidCircuitInfo, bool> goal) =>
                BackEndFixture.WaitFor(() => backEnd.Last.LiquidCircuitInfo is { } c && goal(c), 40);
            Assert.True(ControllerAPI.EntryPistonMaintenance());
            try
            {
                Assert.True(ControllerAPI.SetVent());
                // Venting is done once PMH is under 30 kPa and Viso is set.
                Assert.True(Reached(c => c.PMH_KPa < 30 && c.Viso));
                // The booster return and the forward start must both be accepted before the input
                // pressure is awaited.
                Assert.True(ControllerAPI.SetBoosterReturn() && ControllerAPI.SetForwardStart());
                Assert.True(Reached(c => c.Pin_KPa > limit), $"pin {backEnd.Last.LiquidCircuitInfo?.Pin_KPa}");
                Assert.True(ControllerAPI.SetForwardPush());
                // Forward push moves the pressure to the control side, so Pctl must now exceed the
                // limit.
                Assert.True(Reached(c => c.Pctl_KPa > limit), $"pctl {backEnd.Last.LiquidCircuitInfo?.Pctl_KPa}");
                // Reverse push followed by forward start must build the input pressure again.
                Assert.True(ControllerAPI.SetReversePush() && ControllerAPI.SetForwardStart());
                Assert.True(Reached(c => c.Pin_KPa > limit), $"pin {backEnd.Last.LiquidCircuitInfo?.Pin_KPa}");
                Assert.True(ControllerAPI.SetVent());
                // The final vent is checked on PML this time, again below 30 kPa.
                Assert.True(Reached(c => c.PML_KPa < 30));
            }
            finally
            {
                ControllerAPI.ExitPistonMaintenance();
                ControllerAPI.SetMeasure();
            }
        }

        /// <summary>
        /// Polls the reported valve status for up to five seconds until the condition holds.
        /// </summary>
        private static bool Board(Func<NngComm.BusinessModel.Controller.NngControllerValveStatus, bool> seen)
            => BackEndFixture.WaitFor(() => seen(ControllerAPI.GetControllerValveStatus()), 5);

        [Fact]
        public void ExtensionInterface_OptionsModesTestAndReset()
        {
            try
            {
                var cps = SystemAPI.GetExtendInterfaceCPSOption();
                // The CPS output offers only these two modes, so Status is refused below while
                // CPSOutput is kept.
                Assert.Equal(new[] { ExtendInterfaceOutputMode.Manual, ExtendInterfaceOutputMode.CPSOutput }, cps.OutputModeList);
                cps.OutputMode = ExtendInterfaceOutputMode.Status;
                Assert.False(SystemAPI.SetExtendInterfaceCPSOption(cps));
                cps.OutputMode = ExtendInterfaceOutputMode.CPSOutput;
                Assert.True(SystemAPI.SetExtendInterfaceCPSOption(cps));
                Assert.Equal(ExtendInterfaceOutputMode.CPSOutput, SystemAPI.GetExtendInterfaceCPSOption().OutputMode);

                // DO1 in manual mode switches from the screen, not remotely.
                var do1 = SystemAPI.GetExtendInterfaceDOOption(ExtendInterfaceType.DO1);
                do1.OutputMode = ExtendInterfaceOutputMode.Manual;
                Assert.True(SystemAPI.SetExtendInterfaceDOOption(do1));
                // Switching DO1 on from the screen must show in the option and, within five
                // seconds, in the board's reported status.
                Assert.True(SystemAPI.SetExtendInterfaceDOIsOn(ExtendInterfaceType.DO1, true));
                Assert.Equal(SwitchStatus.SwitchOn, SystemAPI.GetExtendInterfaceDOOption(ExtendInterfaceType.DO1).ManualActiveState);
                Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ExtendInterfaceStatus.DO1, 5));
                // In manual mode a remote switch of DO1 is refused.
                Assert.False(SystemAPI.SetExtendInterfaceRemoteModeDOIsOn(ExtendInterfaceType.DO1, false));
                // DC24V is refused by the digital output call.
                Assert.False(SystemAPI.SetExtendInterfaceDOIsOn(ExtendInterfaceType.DC24V, true));

                // DRV1 in remote mode switches remotely only, except during the interface test.
                var drv1 = SystemAPI.GetExtendInterfaceDRVOption(ExtendInterfaceType.DRV1);
                Assert.False(drv1.ExistVacuumPumpAndPositiveSupply);
                drv1.OutputMode = ExtendInterfaceOutputMode.RemoteControl;
                Assert.True(SystemAPI.SetExtendInterfaceDRVOption(drv1));
                // In remote mode the remote call is accepted, and a screen switch right after it
                // is refused.
                Assert.True(SystemAPI.SetExtendInterfaceRemoteModeDOIsOn(ExtendInterfaceType.DRV1, true));
                Assert.Equal(SwitchStatus.SwitchOn, SystemAPI.GetExtendInterfaceDRVOption(ExtendInterfaceType.DRV1).RemoteControlActiveState);
                Assert.False(SystemAPI.SetExtendInterfaceDOIsOn(ExtendInterfaceType.DRV1, false));

                // While the interface test runs, the screen may switch DRV1 even in remote mode.
                Assert.True(SystemAPI.ExtendInterfaceTestStart());
                Assert.True(SystemAPI.SetExtendInterfaceDOIsOn(ExtendInterfaceType.DRV1, false));
                Assert.Equal(SwitchStatus.SwitchOff, SystemAPI.GetExtendInterfaceDRVOption(ExtendInterfaceType.DRV1).ManualActiveState);
                Assert.True(SystemAPI.ExtendInterfaceTestEnd());
                // Once the test ends, the screen call is refused again and the remote mode is
                // unchanged.
                Assert.False(SystemAPI.SetExtendInterfaceDOIsOn(ExtendInterfaceType.DRV1, true));
                Assert.Equal(ExtendInterfaceOutputMode.RemoteControl, SystemAPI.GetExtendInterfaceDRVOption(ExtendInterfaceType.DRV1).OutputMode);
            }
            finally
            {
                // The reset returns the options to their defaults, which the two asserts after it
                // check: CPS manual and DO1 off.
                Assert.True(SystemAPI.SetExtendInterfaceOptionReset());
            }
            Assert.Equal(ExtendInterfaceOutputMode.Manual, SystemAPI.GetExtendInterfaceCPSOption().OutputMode);
            Assert.Equal(SwitchStatus.SwitchOff, SystemAPI.GetExtendInterfaceDOOption(ExtendInterfaceType.DO1).ManualActiveState);
        }

        [Fact]
        public void Service_ProductAndBoardDataAreKept_FansPowerAndFirmwareInfo()
        {
            // The original host data is kept so that finally can write back each field that is
            // changed.
            var host = SystemAPI.GetProductInfo().Host;
            try
            {
                Assert.True(SystemAPI.SetProductName("Bench controller"));
                Assert.True(SystemAPI.SetProductSN("SN-TEST-19"));
                Assert.True(SystemAPI.SetProductMode("Model-19"));
                Assert.True(SystemAPI.SetProductTag("Lab 19"));
                Assert.True(SystemAPI.SetProductFactory("Factory 19"));
                Assert.True(SystemAPI.SetBoardID("B-19"));
                var now = SystemAPI.GetProductInfo().Host;
                // The six fields are compared as one tuple, so a failure shows them all.
                Assert.Equal(("Bench controller", "SN-TEST-19", "Model-19", "Lab 19", "Factory 19", "B-19"),
                    (now.Name, now.SN, now.Model, now.Tag, now.FactoryName, now.BoardID));
            }
            finally
            {
                SystemAPI.SetProductName(host.Name);
                SystemAPI.SetProductSN(host.SN);
                SystemAPI.SetProductMode(host.Model);
                SystemAPI.SetProductTag(host.Tag);
                SystemAPI.SetProductFactory(host.FactoryName);
                SystemAPI.SetBoardID(host.BoardID);
            }
            // The serial number read back confirms that the restore took effect.
            Assert.Equal(host.SN, SystemAPI.GetProductInfo().Host.SN);

            // The control board keeps its own serial number.
            string boardSN = ControllerAPI.GetControlSerialNumber();
            try
            {
                Assert.True(ControllerAPI.SetControlSerialNumber("CB-TEST-19"));
                Assert.Equal("CB-TEST-19", ControllerAPI.GetControlSerialNumber());
            }
            finally
            {
                ControllerAPI.SetControlSerialNumber(boardSN);
            }

            var fan = SystemAPI.GetFanInfo();
            try
            {
                // A fixed ratio of 80 is kept as a float; a ratio of 180 is refused.
                Assert.True(SystemAPI.SetFanInfo(NngFanRunningMode.Fixed, 80));
                Assert.Equal((NngFanRunningMode.Fixed, 80f), (SystemAPI.GetFanInfo().FanRunningMode, SystemAPI.GetFanInfo().FanRatio));
                Assert.False(SystemAPI.SetFanInfo(NngFanRunningMode.Fixed, 180));
            }
            finally
            {
                SystemAPI.SetFanInfo(fan.FanRunningMode, fan.FanRatio);
            }

            // The liquid board takes five component switches; fewer are refused.
            Assert.True(SystemAPI.SetComponentPowerStatus(new List<bool> { false, true, false, true, true }));
            Assert.False(SystemAPI.SetComponentPowerStatus(new List<bool> { false, true }));
            Assert.False(SystemAPI.SetBoardFan(true, 50));
        }

        [Fact]
        public void ScreenCheck_RequestsPublishTheTestTopics_AndResultsAreKept()
        {
            // Each handler records its tag, so the test sees both which topics arrive and their
            // order.
            var seen = new List<string>();
            Action menu = () => seen.Add("menu"), pixels = () => seen.Add("pixels"), audio = () => seen.Add("audio"),
                light = () => seen.Add("light"), touch = () => seen.Add("touch");
            ScreenCheckAPI.MenuPageHandler += menu;
            ScreenCheckAPI.DeadPixelsTestHandler += pixels;
            ScreenCheckAPI.AudioTestHandler += audio;
            ScreenCheckAPI.LightTestHandler += light;
            ScreenCheckAPI.TouchTestHandler += touch;
            try
            {
                Assert.True(ScreenCheckAPI.StartUpScreenCheck());
                Assert.True(ScreenCheckAPI.ScreenCheckTouchTest());
                Assert.True(ScreenCheckAPI.ScreenCheckDeadPixelTest());
                Assert.True(ScreenCheckAPI.ScreenCheckAudioTest());
                Assert.True(ScreenCheckAPI.ScreenCheckLightTest());
                Assert.True(ScreenCheckAPI.ScreenCheckMenuPage());
                // Topics arrive asynchronously, so all five are awaited first. The order must then
                // match the order of the requests, not the order of subscription.
                Assert.True(BackEndFixture.WaitFor(() => seen.Count == 5, 5), string.Join(",", seen));
                Assert.Equal(new[] { "touch", "pixels", "audio", "light", "menu" }, seen);

                // The written array must come back unchanged from the back end.
                Assert.True(ScreenCheckAPI.ScreenCheckWriteTestResult(new NngIntgerArrayModel { IntgerArrayValue = new[] { 1, 2, 1, 2 } }));
                Assert.Equal(new[] { 1, 2, 1, 2 }, ScreenCheckAPI.ScreenCheckReadTestResult().IntgerArrayValue);
                Assert.True(ScreenCheckAPI.ShutDownScreenCheck());
            }
            finally
            {
                // The events are static, so the handlers are removed to stop them adding to this
                // list during other tests.
                ScreenCheckAPI.MenuPageHandler -= menu;
                ScreenCheckAPI.DeadPixelsTestHandler -= pixels;
                ScreenCheckAPI.AudioTestHandler -= audio;
                ScreenCheckAPI.LightTestHandler -= light;
                ScreenCheckAPI.TouchTestHandler -= touch;
            }
        }
    }

    /// <summary>Product authorization moves the back end's clock: it runs on a back end of its own.</summary>
    public class ProductAuthorizationTests : IClassFixture<ClockBackEndFixture>
    {
        [Fact]
        public void ProductAuthorization_AReachedDateAsksForACode_AlsoAfterTheDateIsSetForward()
        {
            // The stored authorization is saved first and written back in finally.
            var saved = SystemAPI.ReadAuthorizationInfo();
            var today = DateTime.Today;
            try
            {
                var info = SystemAPI.ReadAuthorizationInfo();
                // The authorization holds five date slots.
                Assert.Equal(5, info.AuthorizedDates.Count);
                info.Enabled = true;
                // Slot 0 lies three days in the past, so it is already reached; slot 1 lies 40
                // days ahead.
                info.AuthorizedDates[0] = today.AddDays(-3);
                info.AuthorizedDates[1] = today.AddDays(40);
                Assert.True(SystemAPI.SetAuthorizationInfo(info));
                Assert.Equal(today.AddDays(-3), SystemAPI.ReadAuthorizationInfo().AuthorizedDates[0]);
                Assert.True(SystemAPI.IsNeedAuthorizationPassword());
                Assert.True(SystemAPI.GetProductAuthorizationInfo().IsNeedPassword);

                // The ID code ends with the count of dates set.
                var product = SystemAPI.GetProductInfo();
                string idCode = SystemAPI.GetAuthorizationIDCode(false, product.Host.SN, product.Host.Model);
                // Eight digits are expected, and the last is 2 because slots 0 and 1 are set here.
                Assert.Matches("^[0-9]{7}2$", idCode);

                // The clock and the dates move together: the reached date stays reached.
                var day = today.AddDays(10);
                // Setting the clock ten days forward shifts the dates by the same amount. Today
                // minus 3 becomes today plus 7, which is still three days before the new date.
                Assert.True(PersonalizationAPI.SetSystemDate(new NngSystemDate { Year = day.Year, Month = day.Month, Day = day.Day }));
                Assert.Equal(day, PersonalizationAPI.GetNngDateTimeNow().Date);
                Assert.Equal(today.AddDays(7), SystemAPI.ReadAuthorizationInfo().AuthorizedDates[0]);
                Assert.True(SystemAPI.IsNeedAuthorizationPassword());
            }
            finally
            {
                // Cleanup puts the clock back to the real date, resets slot 0 and writes back the
                // saved authorization.
                var now = DateTime.Now;
                PersonalizationAPI.SetSystemDate(new NngSystemDate { Year = now.Year, Month = now.Month, Day = now.Day });
                SystemAPI.ResetAuthorizationDate(0);
                saved.Old_AuthorizedDates = saved.AuthorizedDates;
                SystemAPI.SetAuthorizationInfo(saved);
            }
        }
    }
}
