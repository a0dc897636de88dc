/*
 * Holds one pressure switch test and its settings, stores it as a JSON record, and rebuilds and
 * exports its display texts. PressureSwitchTestInfo gathers the run settings, per-cycle switching
 * values and save fields. ConvertToDB writes only the members without [JsonIgnore], and Parse
 * reads them back. Display texts are never stored, so after Parse, Init must run: it formats the
 * run settings, then each cycle row using the run's unit and the data's Decimals, then the save
 * fields. Export chains GetByID, Parse, Init and GetCSVStr in that order. The run settings, save
 * fields and custom accuracies are also remembered between sessions under fixed keys in the user
 * configuration.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using IXVOTRA.DataCenter.Data.DB;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Xmas12.Core;
using Xmas12.DotNetEx;
using Xmas12.OS;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关测试信息: run settings, cycle data, results and save information of one test.
    /// Stored as JSON in DBPressureSwitchTestInfo, like the leak test.
    /// </summary>
    public class PressureSwitchTestInfo
    {
        /// <summary>
        /// Stays null until a caller assigns it. Init and GetCSVStr dereference it, so a test
        /// without run settings cannot be formatted, and Export then returns false through its
        /// catch.
        /// </summary>
        public PressureSwitchRunInfo RunInfo { get; set; } = null;
        public PressureSwitchTestData TestData { get; set; } = new PressureSwitchTestData();
        /// <summary>
        /// Not serialized, so after Parse this is only the empty instance from the initializer
        /// until CalculateResultData replaces it.
        /// </summary>
        [JsonIgnore]
        public PressureSwitchResultData ResultData { get; set; } = new PressureSwitchResultData();
        /// <summary>
        /// Null by default like RunInfo. Init calls SaveInfo.Format and Export builds the file name
        /// from it, so it must be set before either runs.
        /// </summary>
        public PressureSwitchSaveInfo SaveInfo { get; set; } = null;

        /// <summary>
        /// Discards any previous result by assigning a new PressureSwitchResultData; nothing in
        /// TestData is read.
        /// </summary>
        public void CalculateResultData()
        {
            ResultData = new PressureSwitchResultData();
        }

        /// <summary>
        /// Rebuilds the display texts, which are not stored.
        /// </summary>
        public void Init()
        {
            // Fills the unit, range, setpoint, gap and accuracy texts that the second CSV row
            // prints.
            RunInfo.Format();
            // Formats each cycle row with the run's unit name and TestData.Decimals.
            TestData.FormatSetpointData(RunInfo);
            CalculateResultData();
            SaveInfo.Format();
        }

        public static PressureSwitchTestInfo? Parse(DBPressureSwitchTestInfo dbTestInfo)
        {
            try
            {
                // Any JSON error, and null content, is swallowed, so callers get null both for a
                // corrupt record and for one that holds no test.
                return JsonConvert.DeserializeObject<PressureSwitchTestInfo>(dbTestInfo.Content);
            }
            catch
            {
                return null;
            }
        }

        public DBPressureSwitchTestInfo? ConvertToDB()
        {
            try
            {
                // A new Guid is drawn on each call, so converting the same test twice gives two
                // records with different IDs. Json.NET writes ChartImage as a Base64 string.
                return new DBPressureSwitchTestInfo() { ID = Guid.NewGuid().ToString(), Content = JsonConvert.SerializeObject(this) };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the stored test as a CSV file under destPath\PressureSwitchTest; false when the
        /// record is missing or unreadable or the file cannot be written.
        /// </summary>
        public static bool Export(string id, string destPath)
        {
            DBPressureSwitchTestInfo? dbTestInfo = DBPressureSwitchTestInfo.GetByID(id);
            // Short-circuits to null when the ID is not found, so a missing record and an
            // unparsable one both end in false.
            PressureSwitchTestInfo? testInfo = dbTestInfo == null ? null : Parse(dbTestInfo);
            if (testInfo == null)
            {
                return false;
            }
            try
            {
                // Runs inside the try, so a stored test lacking RunInfo or SaveInfo throws here
                // and is reported as false.
                testInfo.Init();
                string dirPath = Path.Combine(destPath, "PressureSwitchTest");
                // Does nothing when the folder already exists.
                Directory.CreateDirectory(dirPath);
                string datetime = DateTimeHelper.Format_Local_FileName(testInfo.SaveInfo.ExecuteDateTime);
                // For example, Name "Test1" and Operator "Op" give Test1_Op_ followed by the
                // formatted time and .csv. WriteAllText overwrites an existing file of that name.
                string file = Path.Combine(dirPath, $"{testInfo.SaveInfo.Name}_{testInfo.SaveInfo.Operator}_{datetime}.csv");
                // UTF8Encoding(true) writes a byte order mark and false writes none, as CSVWithBOM
                // selects.
                File.WriteAllText(file, testInfo.GetCSVStr(), new UTF8Encoding(UserConfig.Instance.CSVWithBOM));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Assumes Init has run: apart from the labels and cycle numbers, every cell comes from
        /// display texts that stay empty until they are formatted.
        /// </summary>
        private string GetCSVStr()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            string sep = UserConfig.Instance.CSVListSeparator;
            string lineBreak = UserConfig.Instance.CSVLineBreak;
            StringBuilder sb = new StringBuilder();
            // Joins the cells with the configured separator and ends the row with the configured
            // line break. For example, separator "," and cells "1", "52.3 kPa", "48.1 kPa", "4.2
            // kPa" append 1,52.3 kPa,48.1 kPa,4.2 kPa.
            void Row(params string[] cells) => sb.Append(string.Join(sep, cells)).Append(lineBreak);
            // Row 1 pairs each save-field label with its value.
            Row(language["ConfigName"], SaveInfo.Name, language["Operator"], SaveInfo.Operator, language["ProductInfo_Model"], SaveInfo.Model,
                language["ProductInfo_SN"], SaveInfo.SN, language["EnvironmentTemperature"], SaveInfo.TemperatureStr_WithUnit,
                language["EnvironmentHumidity"], SaveInfo.HumidityStr_WithUnit, language["Remark"], SaveInfo.Remark);
            // Row 2 pairs the run-setting labels with the formatted range, pressure type,
            // setpoint, gap range and accuracy.
            Row(language["Range"], RunInfo.RangeStr, language["PressureType"], ApplicationLanguageHelper.GetPTypeLanguage(RunInfo.PType),
                language["Setpoint"], RunInfo.SetpointStr_WithUnit, language["DifferentialGap"], RunInfo.DifferentialGapRangeStr,
                language["Accuracy"], RunInfo.AccuracyStr);
            // Row 3 is the column header for the cycle rows; with no cycles the file ends here.
            Row(language["CycleNumber"], language["HighSwitchingValue"], language["LowSwitchingValue"], language["DifferentialGap"]);
            foreach (var data in TestData.SetpointDatas)
            {
                // A switching value that is missing has empty text, so it becomes an empty cell.
                Row(data.CycleNumber.ToString(), data.HighSwitchingValueStr, data.LowSwitchingValueStr, data.DifferentialGapStr);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 压力开关测试运行条件: test range and unit, setpoint, allowed differential gap, accuracy,
    /// cycles and switching direction; the last one used is remembered.
    /// </summary>
    public class PressureSwitchRunInfo : ObservableObject
    {
        /// <summary>
        /// Key in the user configuration under which LoadFromLast and SaveToLast keep the last run
        /// settings.
        /// </summary>
        private const string LAST_KEY = "PressureSwitchRunInfoLast";

        public int UnitId { get; set; } = PressureUnit.kPa.Id;
        public PressureType PType { get; set; } = PressureType.Gauge;
        /// <summary>
        /// The range, setpoint and gap limits are kept as the text that was entered and are parsed
        /// only when a number is needed.
        /// </summary>
        public string LRVStr { get; set; } = "0";
        public string URVStr { get; set; } = "100";
        public string SetpointStr { get; set; } = "50";
        public string DifferentialGapLowerStr { get; set; } = "0";
        public string DifferentialGapUpperStr { get; set; } = "10";
        /// <summary>Accuracy as a fraction of the range (0.001 = 0.1 %).</summary>
        public double AccuracyValue { get; set; } = 0.001;
        public int CycleCount { get; set; } = 10;
        public SwitchActionTypeByValue SwitchActionType { get; set; } = SwitchActionTypeByValue.OnAtSetpointByIncreasing;

        private string _UnitStr = string.Empty;
        /// <summary>
        /// Display texts such as this one are left out of the JSON and rebuilt by Format.
        /// </summary>
        [JsonIgnore]
        public string UnitStr { get => _UnitStr; set => SetProperty(ref _UnitStr, value); }

        private string _RangeStr = string.Empty;
        [JsonIgnore]
        public string RangeStr { get => _RangeStr; set => SetProperty(ref _RangeStr, value); }

        private string _SetpointStr_WithUnit = string.Empty;
        [JsonIgnore]
        public string SetpointStr_WithUnit { get => _SetpointStr_WithUnit; set => SetProperty(ref _SetpointStr_WithUnit, value); }

        private string _DifferentialGapRangeStr = string.Empty;
        [JsonIgnore]
        public string DifferentialGapRangeStr { get => _DifferentialGapRangeStr; set => SetProperty(ref _DifferentialGapRangeStr, value); }

        private string _AccuracyStr = string.Empty;
        [JsonIgnore]
        public string AccuracyStr { get => _AccuracyStr; set => SetProperty(ref _AccuracyStr, value); }

        /// <summary>
        /// Built anew from AccuracyValue on every read.
        /// </summary>
        [JsonIgnore]
        public TAccuracy Accuracy => new TAccuracy(AccuracyValue);

        /// <summary>
        /// Parses with the current culture. Text that does not parse, including empty text, counts
        /// as 0.
        /// </summary>
        private static double Parse(string text) => double.TryParse(text, out double value) ? value : 0;

        /// <summary>
        /// With the defaults, LRVStr "0" gives 0 and URVStr "100" gives 100, so GetRange returns
        /// 100 - 0 = 100. An unparsable URV would make the range 0 - LRV.
        /// </summary>
        public double GetLRV() => Parse(LRVStr);
        public double GetURV() => Parse(URVStr);
        public double GetDifferentialGapLower() => Parse(DifferentialGapLowerStr);
        public double GetDifferentialGapUpper() => Parse(DifferentialGapUpperStr);
        /// <summary>Span of the test range, in the test unit.</summary>
        public double GetRange() => GetURV() - GetLRV();
        public Unit GetUnit() => Units.GetUnitById(UnitId);
        /// <summary>
        /// Gives an empty name when no unit matches UnitId, so the formatted texts then end in a
        /// bare space.
        /// </summary>
        public string GetUnitName() => GetUnit()?.Name ?? string.Empty;

        public void FormatUnitStr() => UnitStr = GetUnitName();
        /// <summary>
        /// Uses the raw texts, for example "0 ~ 100 kPa" for the defaults when the unit name is
        /// kPa.
        /// </summary>
        public void FormatRangeStr() => RangeStr = $"{LRVStr} ~ {URVStr} {GetUnitName()}";
        public void FormatSetpointStr_WithUnit() => SetpointStr_WithUnit = $"{SetpointStr} {GetUnitName()}";
        public void FormatDifferentialGapRangeStr() => DifferentialGapRangeStr = $"{DifferentialGapLowerStr} ~ {DifferentialGapUpperStr} {GetUnitName()}";
        /// <summary>
        /// Converts the fraction to percent. The default 0.001 becomes 0.1, which is passed to
        /// XConvert with 3 as the decimals argument and followed by " %".
        /// </summary>
        public void FormatAccuracy() => AccuracyStr = XConvert.ToString(AccuracyValue * 100.0, 3, false) + " %";

        /// <summary>
        /// Each step reads only stored members, so the order of the five calls does not change the
        /// result.
        /// </summary>
        public void Format()
        {
            FormatUnitStr();
            FormatRangeStr();
            FormatSetpointStr_WithUnit();
            FormatDifferentialGapRangeStr();
            FormatAccuracy();
        }

        /// <summary>
        /// A shallow MemberwiseClone of every field, including the formatted display texts.
        /// </summary>
        public PressureSwitchRunInfo Clone() => (PressureSwitchRunInfo)MemberwiseClone();

        /// <summary>
        /// Falls back to the defaults above when nothing is stored under LAST_KEY.
        /// </summary>
        public static PressureSwitchRunInfo LoadFromLast() => DBUserConfig.GetByKey_Json<PressureSwitchRunInfo>(LAST_KEY) ?? new PressureSwitchRunInfo();

        public bool SaveToLast() => DBUserConfig.UpdateOrInsert_Json(LAST_KEY, this);
    }

    /// <summary>
    /// 压力开关测试数据: one row per cycle, with the decimals the readings came with.
    /// </summary>
    public class PressureSwitchTestData : ObservableObject
    {
        public ObservableCollection<PressureSwitchSetpointData> SetpointDatas { get; set; } = new ObservableCollection<PressureSwitchSetpointData>();
        /// <summary>
        /// Decimal places used when formatting every switching value and gap of this test.
        /// </summary>
        public int Decimals { get; set; } = 0;
        /// <summary>
        /// Stored with the test; Reset clears it together with the rows and Decimals.
        /// </summary>
        public byte[]? ChartImage { get; set; } = null;

        public void Reset()
        {
            SetpointDatas.Clear();
            Decimals = 0;
            ChartImage = null;
        }

        /// <summary>
        /// Each row's gap text is rebuilt by both calls, with the same result.
        /// </summary>
        public void FormatSetpointData(PressureSwitchRunInfo runInfo)
        {
            foreach (var data in SetpointDatas)
            {
                data.FormatHighSwitchingValue(runInfo, this);
                data.FormatLowSwitchingValue(runInfo, this);
            }
        }
    }

    /// <summary>
    /// 一个循环的开关动作值: where the switch acted on rising and on falling pressure.
    /// </summary>
    public class PressureSwitchSetpointData : ObservableObject
    {
        public ushort CycleNumber { get; set; }
        /// <summary>
        /// Null while the switch has not acted in that direction in this cycle; it is then
        /// formatted as empty text.
        /// </summary>
        public double? HighSwitchingValue { get; set; }
        public double? LowSwitchingValue { get; set; }

        private string _HighSwitchingValueStr = string.Empty;
        [JsonIgnore]
        public string HighSwitchingValueStr { get => _HighSwitchingValueStr; set => SetProperty(ref _HighSwitchingValueStr, value); }

        private string _LowSwitchingValueStr = string.Empty;
        [JsonIgnore]
        public string LowSwitchingValueStr { get => _LowSwitchingValueStr; set => SetProperty(ref _LowSwitchingValueStr, value); }

        private string _DifferentialGapStr = string.Empty;
        [JsonIgnore]
        public string DifferentialGapStr { get => _DifferentialGapStr; set => SetProperty(ref _DifferentialGapStr, value); }

        /// <summary>
        /// For example, 52.345 with Decimals 1 and unit name kPa is passed to XConvert with 1
        /// decimal and gets " kPa" appended. Null gives empty text.
        /// </summary>
        private static string Format(double? value, PressureSwitchRunInfo runInfo, PressureSwitchTestData testData) =>
            value.HasValue ? XConvert.ToString(value.Value, testData.Decimals, true) + " " + runInfo.GetUnitName() : string.Empty;

        public void FormatHighSwitchingValue(PressureSwitchRunInfo runInfo, PressureSwitchTestData testData)
        {
            HighSwitchingValueStr = Format(HighSwitchingValue, runInfo, testData);
            FormatDifferentialGap(runInfo, testData);
        }

        public void FormatLowSwitchingValue(PressureSwitchRunInfo runInfo, PressureSwitchTestData testData)
        {
            LowSwitchingValueStr = Format(LowSwitchingValue, runInfo, testData);
            FormatDifferentialGap(runInfo, testData);
        }

        private void FormatDifferentialGap(PressureSwitchRunInfo runInfo, PressureSwitchTestData testData)
        {
            // The gap is High minus Low and is shown only when both are known. For example, 52.3
            // and 48.1 give about 4.2, formatted with the same decimals and unit.
            DifferentialGapStr = HighSwitchingValue.HasValue && LowSwitchingValue.HasValue
                ? Format(HighSwitchingValue - LowSwitchingValue, runInfo, testData) : string.Empty;
        }
    }

    /// <summary>
    /// 压力开关测试结果: recalculated when a test ends or is loaded.
    /// </summary>
    public class PressureSwitchResultData : ObservableObject
    {
    }

    /// <summary>
    /// One entry of the accuracy list, in percent of the range; custom entries can be edited.
    /// </summary>
    public class PressureSwitchAccuracyModel : ObservableObject
    {
        public PressureSwitchAccuracyModel(double accuracy, bool isCustom)
        {
            // Sets the field directly, so constructing the model raises no change notification.
            _Accuracy = accuracy;
            IsCustom = isCustom;
        }

        private double _Accuracy;
        public double Accuracy
        {
            get => _Accuracy;
            set
            {
                SetProperty(ref _Accuracy, value);
                // AccuracyStr is computed from Accuracy, so bindings must be told that it changed
                // too. This is raised even when SetProperty found the value unchanged.
                OnPropertyChanged(nameof(AccuracyStr));
            }
        }

        /// <summary>
        /// Accuracy is already a percent here, so 0.1 shows as 0.1 followed by " %".
        /// PressureSwitchRunInfo.AccuracyValue, by contrast, is multiplied by 100 first.
        /// </summary>
        public string AccuracyStr => XConvert.ToString(Accuracy, 3, false) + " %";

        /// <summary>
        /// Fixed at construction.
        /// </summary>
        public bool IsCustom { get; }
    }

    /// <summary>
    /// The user's own accuracies (percent of range), kept in the user configuration.
    /// </summary>
    public class PressureSwitchCustomAccuracy
    {
        private const string KEY = "PressureSwitchCustomAccuracy";

        /// <summary>
        /// Three entries, each 0.1 % until they are changed and saved.
        /// </summary>
        public double[] CustomAccuracies { get; set; } = new double[] { 0.1, 0.1, 0.1 };

        /// <summary>
        /// Defaults are used when nothing is stored under KEY.
        /// </summary>
        public static PressureSwitchCustomAccuracy Load() => DBUserConfig.GetByKey_Json<PressureSwitchCustomAccuracy>(KEY) ?? new PressureSwitchCustomAccuracy();

        public bool Save() => DBUserConfig.UpdateOrInsert_Json(KEY, this);
    }

    /// <summary>
    /// Seven fixed entries, from 0.01 up to 1 percent of range.
    /// </summary>
    public static class PressureSwitchConstant
    {
        /// <summary>The standard accuracies offered, in percent of range.</summary>
        public static readonly double[] PRESSURE_SWITCH__ACCURACIES = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1 };
    }
}
