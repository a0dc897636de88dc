/*
 * Drives leak tests, pressure switch tests, module calibration, calibration records and
 * self-calibration through the static NngClient APIs, and checks each result against the live
 * reading the shared fixture keeps in Last. Every wait polls that reading through
 * BackEndFixture.WaitFor until a condition holds or its timeout argument runs out. A calibration
 * start switches range selection to manual, so each test instance reads the range mode when it is
 * built and writes it back in Dispose. Leak and switch results are then saved and read back
 * through the front end's database classes, pointed at throwaway SQLite files by WithTempDatabase.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.Tests
{
    /// <summary>
    /// Leak test, pressure switch test and calibration through NngClient against the started
    /// back end, as their screens drive them. The front end stores leak and switch tests itself
    /// (009 view models over 007); the back end stores calibration records.
    /// </summary>
    [Collection("BackEnd")]
    public class TestAndCalibrationJobsTests(BackEndFixture backEnd) : IDisposable
    {
        /// <summary>
        /// Cached as the unit's integer Id because the range and target calls take the unit by Id,
        /// not as the unit object.
        /// </summary>
        private static readonly int kPa = PressureUnit.kPa.Id;
        /// <summary>
        /// Field initializers run at construction, and xUnit builds a new instance for each test,
        /// so every test restores the mode it found rather than one from an earlier test.
        /// </summary>
        private readonly RangeSelectionMode _Mode = ControllerAPI.GetRangeInfo()!.Mode; // a calibration start selects manual ranges

        /// <summary>
        /// xUnit calls Dispose after each test even when an assertion failed, so the range mode is
        /// restored either way.
        /// </summary>
        public void Dispose() => ControllerAPI.SetRangeSelectionMode(_Mode);

        /// <summary>
        /// True once the latest sample is flagged stable and lies within 1 of the target; for a
        /// target of 300, a stable 299.4 passes and 298.9 keeps waiting.
        /// </summary>
        private bool Settled(double target) =>
            BackEndFixture.WaitFor(() => backEnd.Last.IsStabled && Math.Abs(backEnd.Last.Value - target) < 1, 20);

        [Fact]
        public void LeakTest_RunsToTheTestPressure_HoldsIt_AndIsSavedAndBrowsed()
        {
            // PressureLeakRunningViewModel: unit and type, setpoint until stable, then measure and sample.
            Assert.True(ModuleAPI.SetCurrentRangeUnit(kPa));
            Assert.True(ControllerAPI.SetPressureType(PressureType.Gauge));
            Assert.True(ControllerAPI.SetTarget(300, kPa).IsSuccess);
            Assert.True(Settled(300), $"pressure {backEnd.Last.Value}");
            // The wait on the next line matters: sampling starts only once the status reports
            // Measure, so no sample is taken while the board is still in its previous state.
            Assert.True(ControllerAPI.SetMeasure());
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, 5));
            var points = new List<double>();
            // The Sleep sits in the increment clause, so it also runs after the third sample. The
            // drift check uses only the first and last samples; 300.1 and 299.8 differ by 0.3 and
            // pass.
            for (int i = 0; i < 3; i++, Thread.Sleep(1000)) points.Add(backEnd.Last.Value);
            Assert.True(Math.Abs(points[0] - points[^1]) < 0.5, string.Join(" ", points)); // the stand-in's system does not leak

            // PressureLeakSaveInfoViewModel.Save and PressureLeakBrowseViewModel, on the front end's own database files.
            WithTempDatabase(() =>
            {
                // Clearing the table makes the later Get return exactly these three points.
                DBPressureLeakTestPointData.CreatOrClearTable();
                DBPressureLeakTestPointData.Insert(points.Select(v => new DBPressureLeakTestPointData(v)).ToList());
                var info = new DBPressureLeakTestInfo { ID = Guid.NewGuid().ToString(), Content = JsonSerializer.Serialize(new { Start = points[0], End = points[^1] }) };
                Assert.Equal(1, info.Insert());
                Assert.Equal(1, new DBPressureLeakTestSimpleInfo { ID = info.ID, Name = "leak", Operator = "op", ExecuteDateTimeTicks = DateTime.UtcNow.Ticks, Model = "", SN = "" }.Insert());
                // The point data is keyed by the ID with its dashes removed, and the Get on the
                // last line of this block must use the same dash-free key.
                DBPressureLeakTestPointData.SaveAs(info.ID.Replace("-", ""));
                Assert.True(DBUserConfig.UpdateOrInsert_Json("PressureLeakSaveInfoLast", new Dictionary<string, string> { ["Name"] = "leak" }));
                Assert.Equal("leak", DBUserConfig.GetByKey_Json<Dictionary<string, string>>("PressureLeakSaveInfoLast")!["Name"]);

                // Single holds because the fresh temporary database contains only the row inserted
                // above.
                Assert.Equal("leak", DBPressureLeakTestSimpleInfo.Get(0, 7).Single().Name);
                Assert.Equal(points[^1], JsonDocument.Parse(DBPressureLeakTestInfo.GetByID(info.ID).Content).RootElement.GetProperty("End").GetDouble());
                // The comparison is ordered, so the points must come back in the order they were
                // sampled.
                Assert.Equal(points, DBPressureLeakTestPointData.Get(info.ID.Replace("-", ""), 0, 20).Select(p => p.Value));
            });
        }

        [Fact]
        public void PressureSwitchTest_FindsTheSwitchPointsAsThePressureMoves()
        {
            // SelectSwitchTypeViewModel: the category set comes back in the live data.
            Assert.True(ServiceAPI.SetPressureSwitchCategory(SwitchCategory.ElectronicSwitchPNP));
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.PressureSwitchCategory == SwitchCategory.ElectronicSwitchPNP, 5));
            Assert.True(ServiceAPI.SetPressureSwitchCategory(SwitchCategory.MechanicalSwitch));

            // PressureSwitchRunningViewModel.Start_Board: measure, then the board sweeps between the limits (kPa).
            Assert.True(ModuleAPI.SetCurrentRangeUnit(kPa));
            Assert.True(ControllerAPI.SetPressureType(PressureType.Gauge));
            Assert.True(ControllerAPI.SetTarget(100, kPa).IsSuccess);
            Assert.True(Settled(100), $"pressure {backEnd.Last.Value}");
            Assert.True(ControllerAPI.SetMeasure());
            // The two arguments are the sweep's lower and upper limits in kPa, taken from the
            // running screen.
            Assert.True(APPAPI.PressureSwitchTestStart(100, 1000));

            var actions = new List<(SwitchingValueType Type, double Value)>();
            // Starting from Invalidity makes the first switch report count as a change, so it is
            // recorded.
            var last = SwitchingValueType.Invalidity;
            bool Collect()
            {
                // RealTimeInfo may be null, and a sample may lack a Switch entry; either case just
                // records nothing for that poll.
                var sw = backEnd.Last.RealTimeInfo?.FirstOrDefault(t => t.Type == ExtendInfoType.Switch);
                // Only changes of switching state are kept, so the same state repeated over many
                // samples produces one entry.
                if (sw != null && sw.SwitchingValueType != last)
                {
                    last = sw.SwitchingValueType;
                    actions.Add((sw.SwitchingValueType, sw.SwitchActionValue));
                }
                // Three rising events mean the sweep crossed the switch point upward three times,
                // which is when the wait ends.
                return actions.Count(a => a.Type == SwitchingValueType.Rising) >= 3;
            }
            bool found = BackEndFixture.WaitFor(Collect, 30);
            // The sweep is stopped and Measure restored before found is asserted, so a failed
            // search does not leave the board sweeping.
            Assert.True(APPAPI.PressureSwitchTestStop(100, 1000));
            Assert.True(ControllerAPI.SetMeasure());
            Assert.True(found, string.Join(" ", actions));
            // The stand-in's switch closes at 500 kPa rising and opens 5 kPa below it.
            Assert.All(actions.Where(a => a.Type == SwitchingValueType.Rising), a => Assert.Equal(500, a.Value, 1));
            Assert.Contains(actions, a => a.Type == SwitchingValueType.Falling && Math.Abs(a.Value - 495) < 0.1);

            WithTempDatabase(() =>
            {
                // PressureSwitchSaveInfoViewModel: the test as JSON, and its row for the list.
                var info = new DBPressureSwitchTestInfo { ID = Guid.NewGuid().ToString(), Content = JsonSerializer.Serialize(actions.Select(a => a.Value)) };
                Assert.Equal(1, info.Insert());
                // The ticks value is arbitrary; nothing in this test reads it back.
                Assert.Equal(1, new DBPressureSwitchTestSimpleInfo { ID = info.ID, Name = "switch", Operator = "op", ExecuteDateTimeTicks = 1, Model = "", SN = "" }.Insert());
                Assert.Equal(info.ID, DBPressureSwitchTestSimpleInfo.Get(0, 7).Single().ID);
                Assert.Equal(actions.Select(a => a.Value), JsonSerializer.Deserialize<double[]>(DBPressureSwitchTestInfo.GetByID(info.ID).Content));
            });
        }

        [Fact]
        public void Calibration_MultipointStartWriteSubmit_DatesAndZero()
        {
            var pms = ModuleAPI.GetCalibrationPMs().Modules;
            Assert.Contains(pms, m => m.PMType == BoardPMType.PMH);
            // The PMH module's index addresses every calibration call below.
            int pmh = pms.First(m => m.PMType == BoardPMType.PMH).ModuleIndex;
            var role = CalibrationRole.User;
            // Its result is not asserted: the call only clears any user calibration an earlier
            // test left, so that the point count checked below is exactly 2.
            ModuleAPI.Restore(pmh, role);

            // Points are written between CalStart and a submit. PointIndex runs from 1 to
            // PointsCount, and reference and calibrated values travel as strings.
            Assert.True(ModuleAPI.CalStart(pmh, role));
            Assert.True(ModuleAPI.WriteCalPoint(new NngWritePoint { ModuleIndex = pmh, Role = role, PointsCount = 2, PointIndex = 1, RefValue = "0", CalValue = "0.2" }));
            Assert.True(ModuleAPI.WriteCalPoint(new NngWritePoint { ModuleIndex = pmh, Role = role, PointsCount = 2, PointIndex = 2, RefValue = "1000", CalValue = "1001.5" }));
            Assert.True(ModuleAPI.CalSubmitWithDate(pmh, role, "2025-03-04"));

            var state = ModuleAPI.GetCalState(pmh, role);
            // After a user submit, both the User and Manufacturer flags are expected to be set.
            Assert.True(state.IsOK && state.User && state.Manufacturer);
            Assert.Equal(2, state.CalPointCount);
            var list = ModuleAPI.ReadCalPointList(pmh, role);
            Assert.True(list.IsOK);
            Assert.Equal("2025-03-04", list.CalDate);
            // The strings are parsed before comparing, so a returned "0.000" still matches 0.
            Assert.Equal(new[] { 0.0, 1000.0 }, list.PointList.Select(p => double.Parse(p.RefValue)));
            Assert.Equal(new[] { 0.2, 1001.5 }, list.PointList.Select(p => double.Parse(p.CalValue)));
            Assert.Equal("2025-03-04", ModuleAPI.GetCalDate(pmh, role));
            // With a user calibration present, the role-free date is the user's; once it is
            // restored away, the assertion near the end of this test expects the factory date
            // instead.
            Assert.Equal("2025-03-04", ModuleAPI.GetCalDateWithoutRole(pmh)); // the user date wins

            // The board controls on the calibrated reading of PMH (the calibration start selected it), 3.6 kPa off the port pressure here.
            Assert.True(ModuleAPI.SetCurrentRangeUnit(kPa));
            Assert.True(ControllerAPI.SetTarget(2750, kPa).IsSuccess);
            Assert.True(Settled(2750), $"pressure {backEnd.Last.Value}");
            Assert.True(ControllerAPI.SetMeasure());

            // Back to the factory calibration.
            Assert.True(ModuleAPI.Restore(pmh, role));
            // Restore removes the user calibration, so the User flag falls back to false.
            Assert.False(ModuleAPI.GetCalState(pmh, role).User);
            Assert.Equal("2024-01-15", ModuleAPI.GetCalDateWithoutRole(pmh));

            // Zero and its reset on the module.
            Assert.True(ModuleAPI.SetZeroByModule(pmh));
            Assert.True(ModuleAPI.ResetZero(pmh));
            // Index 99 matches no module, so the reset is refused.
            Assert.False(ModuleAPI.ResetZero(99));
            // Single also asserts that exactly one ATM module exists.
            int atm = pms.Single(m => m.PMType == BoardPMType.ATM).ModuleIndex; // single-point calibration of the barometer
            Assert.True(ModuleAPI.AbsZero_kp(atm, 101.3f));
            Assert.True(ModuleAPI.ResetZero(atm));
            Assert.False(ModuleAPI.AbsZero_kp(99, 101.3f));
        }

        [Fact]
        public void Calibration_AbortKeepsTheOldPoints_AndSubmitWithoutPointsIsRefused()
        {
            // A successful one-point submit first gives the test a baseline to compare against
            // after the abort.
            int pmh = ModuleAPI.GetCalibrationPMs().Modules.First(m => m.PMType == BoardPMType.PMH).ModuleIndex;
            var role = CalibrationRole.User;
            Assert.True(ModuleAPI.CalStart(pmh, role));
            Assert.True(ModuleAPI.WriteCalPoint(new NngWritePoint { ModuleIndex = pmh, Role = role, PointsCount = 1, PointIndex = 1, RefValue = "500", CalValue = "501" }));
            Assert.True(ModuleAPI.CalSubmitWithDate(pmh, role, "2025-01-01"));

            Assert.True(ModuleAPI.CalStart(pmh, role));
            Assert.True(ModuleAPI.WriteCalPoint(new NngWritePoint { ModuleIndex = pmh, Role = role, PointsCount = 1, PointIndex = 1, RefValue = "700", CalValue = "690" }));
            // Aborting drops the pending 700/690 point, so the list read next must still hold the
            // submitted 500/501 point.
            Assert.True(ModuleAPI.CalAbort(pmh, role));
            var list = ModuleAPI.ReadCalPointList(pmh, role);
            // The trims strip formatting: "500.00" becomes "500." and then "500".
            Assert.Equal("500", list.PointList.Single().RefValue.TrimEnd('0').TrimEnd('.'));
            Assert.Equal("2025-01-01", list.CalDate);

            Assert.True(ModuleAPI.CalStart(pmh, role));
            // A session with no written points cannot be submitted.
            Assert.False(ModuleAPI.CalSubmitWithDate(pmh, role, "2025-02-02"));
            // The abort closes the refused session; its result is not checked.
            ModuleAPI.CalAbort(pmh, role);
            Assert.Equal("2025-01-01", ModuleAPI.GetCalDate(pmh, role));
            // Restoring leaves no user calibration behind for the next test.
            Assert.True(ModuleAPI.Restore(pmh, role));
        }

        [Fact]
        public void CalibrationRecords_AreSavedReadAndDeleted_AndRemindersKept()
        {
            // A manufacturer-side module record type. The delete that follows empties it, so the
            // Single read below sees only this record.
            var type = new NngCalibrationRecordType { Value = CalibrationRecordType.Module, IsMfr = true };
            ModuleAPI.DeleteCalibrationRecords(type.IsMfr, type.Value);
            var record = new NngCalibrationRecord { ID = "129", Name = "-100 ~ 100000 kPa", CalibrationDate = "2025-03-04", RecordType = type };
            record.CalibrationValues.Add(new NngCalibrationValues { StandardValues = "0", IndicatingValues = "0.2" });
            Assert.True(ModuleAPI.SaveCalibrationRecord(record));

            var read = ModuleAPI.ReadCalibrationRecords(type).CalRecords.Single();
            Assert.Equal(("129", "-100 ~ 100000 kPa", "2025-03-04"), (read.ID, read.Name, read.CalibrationDate));
            Assert.Equal("0.2", read.CalibrationValues.Single().IndicatingValues);
            // A type with IsMfr left at its default reads from a separate list, which must not
            // contain the manufacturer record.
            Assert.Empty(ModuleAPI.ReadCalibrationRecords(new NngCalibrationRecordType { Value = CalibrationRecordType.Module }).CalRecords);

            // The delete returns the remaining records for that type, which must be empty.
            Assert.Empty(ModuleAPI.DeleteCalibrationRecords(type.IsMfr, type.Value).CalRecords);
            Assert.Empty(ModuleAPI.ReadCalibrationRecords(type).CalRecords);

            // before is written back at the end so the reminder setting left after the test
            // matches what it found.
            var before = ModuleAPI.GetModuleCalibrationRemindConfig();
            var remind = ModuleAPI.GetModuleCalibrationRemindConfig();
            remind.InnerModuleRemindTime.Enable = true;
            remind.InnerModuleRemindTime.RemindDays = 180;
            Assert.True(ModuleAPI.SetModuleCalibrationRemindConfig(remind));
            var back = ModuleAPI.GetModuleCalibrationRemindConfig();
            Assert.True(back.InnerModuleRemindTime.Enable);
            Assert.Equal(180, back.InnerModuleRemindTime.RemindDays);
            Assert.True(ModuleAPI.SetModuleCalibrationRemindConfig(before));
        }

        [Fact]
        public void AutoTuneAndSelfCalibration_RunToTheEnd_StopAndKeepTheirDates()
        {
            // SelfCalibrationViewModel: start, wait for the board's run to reach 100 %, stop, store the date.
            var role = NngCalibrationRole.User;
            var date = new DateTime(2025, 5, 6);
            // Passes once the board reports the given run status with progress at 100, within the
            // timeout given.
            bool RanToEnd(ControllerRunningStatus status) => BackEndFixture.WaitFor(() =>
                backEnd.Last.ControlStatus == status && backEnd.Last.ControlExecutinngProgress == 100, 10);
            // Auto-tune and the supply module calibration are started inside self-calibration
            // mode, which the test's last line exits.
            Assert.True(ControllerAPI.EntrySelfCalibration());

            Assert.True(ServiceAPI.StartAutoTune(role));
            Assert.True(RanToEnd(ControllerRunningStatus.CtrlValveCalibration));
            // After stopping, the status must return to Measure before the date is stored.
            Assert.True(ServiceAPI.StopAutoTune(role));
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, 5));
            Assert.True(ServiceAPI.SetAutoTuningTime(role, date));
            Assert.Equal(date, ServiceAPI.GetAutoTuningTime(role));
            Assert.Equal("", ServiceAPI.GetAutoTuneSupplyRange()); // a liquid board has no supply range

            Assert.True(ControllerAPI.StartLiquidSourceModuleCalibration(role));
            Assert.True(RanToEnd(ControllerRunningStatus.SupplyPressureModuleCalibration));
            Assert.True(ControllerAPI.StopLiquidSourceModuleCalibration(role));
            Assert.True(BackEndFixture.WaitFor(() => backEnd.Last.ControlStatus == ControllerRunningStatus.Measure, 5));
            Assert.True(ControllerAPI.SetLiquidSourceModuleCalibrationDate(role, date));
            Assert.Equal(date, ControllerAPI.GetLiquidSourceModuleCalibrationDate(role));

            // Restore drops what the runs stored.
            Assert.True(ServiceAPI.RestoreAutoTune());
            Assert.Null(ServiceAPI.GetAutoTuningTime(role));
            Assert.True(ControllerAPI.RestoreLiquidSourceModuleCalibration());
            Assert.Null(ControllerAPI.GetLiquidSourceModuleCalibrationDate(role));
            Assert.True(ControllerAPI.ExitSelfCalibration());
        }

        /// <summary>The front end's database files, here in a temporary folder instead of the install's Data folder.</summary>
        private static void WithTempDatabase(Action body)
        {
            // A new GUID folder per call keeps runs from sharing database files.
            var dir = Path.Combine(Path.GetTempPath(), "jobs-db-" + Guid.NewGuid().ToString("N"));
            // DataSourceFilePath is written through reflection on the DBConnection type, for both
            // connections.
            var path = typeof(DBConnection).GetProperty(nameof(DBConnection.DataSourceFilePath))!;
            // The original paths are kept so the finally block can put them back.
            var main = DataBase.DBConnection.DataSourceFilePath;
            var points = DataBase.DBConnection_PressureLeakTestDatas.DataSourceFilePath;
            path.SetValue(DataBase.DBConnection, Path.Combine(dir, "Main.sqlite"));
            path.SetValue(DataBase.DBConnection_PressureLeakTestDatas, Path.Combine(dir, "Points.sqlite"));
            try
            {
                // Initialize builds the databases at the redirected paths before body touches
                // them.
                DataBase.Initialize();
                body();
            }
            finally
            {
                path.SetValue(DataBase.DBConnection, main);
                path.SetValue(DataBase.DBConnection_PressureLeakTestDatas, points);
                // Pooled SQLite connections keep the files open, and Directory.Delete can fail on
                // open files. Clearing the pools first lets the folder be deleted.
                SqliteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }
    }
}
