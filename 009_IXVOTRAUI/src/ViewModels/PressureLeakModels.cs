/*
 * Observable models for the leak test. PressureLeakRunInfo holds the settings that are stored as
 * JSON under a fixed key. Its JsonIgnore display strings come from those settings only through the
 * Format methods, so after loading, cloning or editing, Format must be called before the strings
 * are shown. PressureLeakPointData holds a reading and its UTC time, whose texts Format fills from
 * a test's decimals. PressureLeakResultData has no members.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.DataCenter.Data.DB;
using Newtonsoft.Json;
using System;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.OS;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性测试运行信息: test pressure in its unit, pressure type, waiting and test times;
    /// the last one used is remembered.
    /// </summary>
    public class PressureLeakRunInfo : ObservableObject
    {
        /// <summary>
        /// The one key that LoadFromLast and SaveToLast share, so only a single last run info is
        /// kept.
        /// </summary>
        private const string LAST_KEY = "PressureLeakRunInfoLast";

        /// <summary>
        /// The defaults apply when nothing is stored: kPa, gauge, pressure "0", a 1 minute wait and
        /// a 5 minute test.
        /// </summary>
        public int UnitId { get; set; } = PressureUnit.kPa.Id;

        public PressureType PType { get; set; } = PressureType.Gauge;

        private string _TestPressureValueStr = "0";
        public string TestPressureValueStr
        {
            get => _TestPressureValueStr;
            set => SetProperty(ref _TestPressureValueStr, value);
        }

        public TimeSpan WaitTimeSpan { get; set; } = TimeSpan.FromMinutes(1);

        public TimeSpan TestTimeSpan { get; set; } = TimeSpan.FromMinutes(5);

        private string _UnitStr = string.Empty;
        /// <summary>
        /// The display strings are not stored, so a loaded or cloned instance has them empty until
        /// Format runs.
        /// </summary>
        [JsonIgnore]
        public string UnitStr
        {
            get => _UnitStr;
            set => SetProperty(ref _UnitStr, value);
        }

        private string _TestPressureValueStr_WithUnit = string.Empty;
        [JsonIgnore]
        public string TestPressureValueStr_WithUnit
        {
            get => _TestPressureValueStr_WithUnit;
            set => SetProperty(ref _TestPressureValueStr_WithUnit, value);
        }

        private string _WaitTimeSpanStr = string.Empty;
        [JsonIgnore]
        public string WaitTimeSpanStr
        {
            get => _WaitTimeSpanStr;
            set => SetProperty(ref _WaitTimeSpanStr, value);
        }

        private string _TestTimeSpanStr = string.Empty;
        [JsonIgnore]
        public string TestTimeSpanStr
        {
            get => _TestTimeSpanStr;
            set => SetProperty(ref _TestTimeSpanStr, value);
        }

        /// <summary>
        /// Copies only the stored settings; call Format on the clone before showing it.
        /// </summary>
        public PressureLeakRunInfo Clone()
        {
            return new PressureLeakRunInfo()
            {
                UnitId = this.UnitId,
                PType = this.PType,
                TestPressureValueStr = this.TestPressureValueStr,
                WaitTimeSpan = this.WaitTimeSpan,
                TestTimeSpan = this.TestTimeSpan
            };
        }

        public string GetUnitName()
        {
            Unit? unit = Units.GetUnitById(UnitId);
            // An unknown unit id gives an empty name, so "12" then formats as "12 " where it would
            // otherwise read "12 kPa".
            return unit != null ? unit.Name : string.Empty;
        }

        /// <summary>
        /// The keyed-in test pressure; text that does not parse counts as 0.
        /// </summary>
        public double GetTestPressureValue()
        {
            return double.TryParse(TestPressureValueStr, out double value) ? value : 0;
        }

        public void FormatUnitStr() => UnitStr = GetUnitName();

        public void FormatTestPressureValueStr_WithUnit() => TestPressureValueStr_WithUnit = TestPressureValueStr + " " + GetUnitName();

        /// <summary>
        /// TimeSpan.ToString gives "00:01:00" for the default wait.
        /// </summary>
        public void FormatWaitTimeSpanStr() => WaitTimeSpanStr = WaitTimeSpan.ToString();

        public void FormatTestTimeSpanStr() => TestTimeSpanStr = TestTimeSpan.ToString();

        public void Format()
        {
            FormatUnitStr();
            FormatTestPressureValueStr_WithUnit();
            FormatWaitTimeSpanStr();
            FormatTestTimeSpanStr();
        }

        public static PressureLeakRunInfo LoadFromLast()
        {
            // Nothing stored under the key yields the defaults.
            return DBUserConfig.GetByKey_Json<PressureLeakRunInfo>(LAST_KEY) ?? new PressureLeakRunInfo();
        }

        public bool SaveToLast()
        {
            // Returns whether the row was stored.
            return DBUserConfig.UpdateOrInsert_Json(LAST_KEY, this);
        }
    }

    /// <summary>
    /// 气密性测试压力点: a reading and the time it was taken (UTC), with their display texts.
    /// </summary>
    public class PressureLeakPointData : ObservableObject
    {
        public double Value { get; set; }

        /// <summary>
        /// Defaults to the moment of construction, in UTC.
        /// </summary>
        public DateTime DateTime { get; set; } = DateTime.UtcNow;

        private string _ValueStr = string.Empty;
        [JsonIgnore]
        public string ValueStr
        {
            get => _ValueStr;
            set => SetProperty(ref _ValueStr, value);
        }

        private string _DateTimeStr = string.Empty;
        [JsonIgnore]
        public string DateTimeStr
        {
            get => _DateTimeStr;
            set => SetProperty(ref _DateTimeStr, value);
        }

        /// <summary>
        /// Formats with the test's decimals.
        /// </summary>
        public void Format(PressureLeakTestData testData)
        {
            // The decimals come from the test data, so every point of one test shows the same
            // precision.
            ValueStr = XConvert.ToString(Value, testData.Decimals, true);
            DateTimeStr = DateTimeHelper.Format_Local(DateTime);
        }
    }

    /// <summary>
    /// 气密性测试结果数据: computed from the test data when a test is loaded or finished; it
    /// carries nothing of its own yet (the figures live in PressureLeakTestData).
    /// </summary>
    public class PressureLeakResultData : ObservableObject
    {
    }
}
