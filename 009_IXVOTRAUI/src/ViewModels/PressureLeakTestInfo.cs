/*
 * The complete record of one test: run settings, statistics, result data and save info.
 * ConvertToDB stores the record as a single JSON string under a new GUID, and Parse reverses that.
 * Export loads a row by id, parses it and calls Init to rebuild display strings and derived
 * values. It then writes a CSV with three summary rows, a header row, and one row per stored point
 * at one-second steps. The points are read from the point-data table in pages of 3600.
 */
using IXVOTRA.DataCenter.Data.DB;
using Configuration;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using Xmas12.DotNetEx;
using Xmas12.OS;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性压力测试信息
    /// </summary>
    public class PressureLeakTestInfo
    {
        /// <summary>
        /// Both RunInfo and SaveInfo default to null, but Init and the CSV builder dereference
        /// both. They must be set, or deserialized, before those calls.
        /// </summary>
        public PressureLeakRunInfo RunInfo { get; set; }=null;

        public PressureLeakTestData TestData { get; set; }= new PressureLeakTestData();

        [System.Text.Json.Serialization.JsonIgnore]
        public PressureLeakResultData ResultData { get; set; } = new PressureLeakResultData();

        public PressureLeakSaveInfo SaveInfo { get; set; } = null;
        
        /// <summary>
        /// 计算结果数据
        /// </summary>
        public void CalculateResultData()
        {
            // Replaces ResultData with a fresh instance; nothing from TestData is copied into it
            // here.
            ResultData=new PressureLeakResultData();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Rebuilds the display strings that are not serialized. RunInfo is formatted before
            // CalculateData reads its UnitStr.
            RunInfo.Format();
            TestData.Format();
            TestData.CalculateData(RunInfo);
            CalculateResultData();
            SaveInfo.Format();
        }
        
        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="dbTestInfo"></param>
        /// <returns></returns>
        public static PressureLeakTestInfo? Parse(DBPressureLeakTestInfo dbTestInfo)
        {
            try
            {
                // Any exception, such as malformed JSON, returns null instead of propagating.
                PressureLeakTestInfo r = JsonConvert.DeserializeObject<PressureLeakTestInfo>(dbTestInfo.Content);
                return r;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 转换为数据库表模型
        /// </summary>
        /// <returns></returns>
        public DBPressureLeakTestInfo? ConvertToDB()
        {
            try
            {
                DBPressureLeakTestInfo r = new DBPressureLeakTestInfo();
                // Each call creates a new id in hyphenated GUID form. The point-data queries strip
                // the hyphens from such ids.
                r.ID=Guid.NewGuid().ToString();
                r.Content=JsonConvert.SerializeObject(this);
                return r;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="id"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static bool Export(string id, string destPath)
        {
            // Returns false when the row is missing, the JSON cannot be parsed, or writing the
            // file fails. It returns true only after the file is written.
            DBPressureLeakTestInfo? dbTestInfo = DBPressureLeakTestInfo.GetByID(id);
            if (dbTestInfo == null)
            {
                return false;
            }

            PressureLeakTestInfo? testInfo = Parse(dbTestInfo);
            if (testInfo == null)
            {
                return false;
            }
            
            // 重新格式和计算数据
            testInfo.Init();

            // The CSV uses display strings such as TemperatureStr_WithUnit that are not in the
            // stored JSON, which is why Init runs first.
            if (!testInfo.SaveToCSVFile(id, destPath))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Name of the subfolder created under the chosen destination path.
        /// </summary>
        private const string PRESSURE_LEAK_TEST_CSV_FOLDER_NAME = "PressureLeakTest";

        /// <summary>
        /// 保存为CSV文件
        /// </summary>
        /// <param name="destPath"></param>
        private bool SaveToCSVFile(string id, string destPath)
        {
            try
            {
                // The CSV text is built before any directory or file is touched. An exception at
                // any step returns false.
                string csvStr = GetCSVStr(id);
                string dirPath = Path.Combine(destPath, PRESSURE_LEAK_TEST_CSV_FOLDER_NAME);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                string file = Path.Combine(dirPath, GetCSVFileName());
                // A file with the same name is replaced, so the same name, operator and execution
                // time overwrite an earlier export.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                // Whether a UTF-8 byte-order mark is written depends on the user's CSVWithBOM
                // setting.
                File.WriteAllText(file,csvStr, new UTF8Encoding(UserConfig.Instance.CSVWithBOM));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取CSV字符串
        /// </summary>
        /// <returns></returns>
        private string GetCSVStr(string id)
        {
            // Each summary block is a single row of alternating label and value cells, joined by
            // the configured separator and ended by the configured line break.
            StringBuilder stringBuilder=new StringBuilder();
            LanguageResource language= LanguageHelper.LanguageResource;

            // 保存信息
            Append(stringBuilder,language["ConfigName"],true);
            // Save-info row: name, operator, model, serial number, temperature, humidity and
            // remark. The true flag on a row's first cell suppresses the leading separator.
            Append(stringBuilder,SaveInfo.Name);
            
            Append(stringBuilder,language["Operator"]);
            Append(stringBuilder, SaveInfo.Operator);
            
            Append(stringBuilder,language["ProductInfo_Model"]);
            Append(stringBuilder, SaveInfo.Model);
            
            Append(stringBuilder,language["ProductInfo_SN"]);
            Append(stringBuilder,SaveInfo.SN);
            
            Append(stringBuilder,language["EnvironmentTemperature"]);
            Append(stringBuilder, SaveInfo.TemperatureStr_WithUnit);
            
            Append(stringBuilder,language["EnvironmentHumidity"]);
            Append(stringBuilder,SaveInfo.HumidityStr_WithUnit);
            
            Append(stringBuilder, language["Remark"]);
            Append(stringBuilder,SaveInfo.Remark);
            
            AppendLineBreak(stringBuilder);
            
            // 运行信息
            Append(stringBuilder,language["TestPressureValue"],true);
            // Run-settings row: test pressure, pressure type, wait time and test time.
            Append(stringBuilder,RunInfo.TestPressureValueStr_WithUnit);
            
            Append(stringBuilder,language["PressureType"]);
            Append(stringBuilder,ApplicationLanguageHelper.GetPTypeLanguage(RunInfo.PType));

            Append(stringBuilder, language["WaitTimeSpan"]);
            Append(stringBuilder, RunInfo.WaitTimeSpanStr);
            
            Append(stringBuilder, language["TestTimeSpan"]);
            Append(stringBuilder, RunInfo.TestTimeSpanStr);

            AppendLineBreak(stringBuilder); 
            
            // 数据统计
            Append(stringBuilder,language["StartPressure"],true);
            // Statistics row. Each of the four pressure points contributes a label, a value and a
            // time cell, followed by leakage, leak rate and measured duration.
            Append(stringBuilder,TestData.StartPressure.ValueStr);
            Append(stringBuilder,TestData.StartPressure.DateTimeStr);
            
            Append(stringBuilder,language["EndPressure"]);
            Append(stringBuilder,TestData.EndPressure.ValueStr);
            Append(stringBuilder,TestData.EndPressure.DateTimeStr);

            Append(stringBuilder, language["MinPressure"]);
            Append(stringBuilder, TestData.MinPressure.ValueStr);
            Append(stringBuilder, TestData.MinPressure.DateTimeStr);
            
            Append(stringBuilder, language["MaxPressure"]);
            Append(stringBuilder, TestData.MaxPressure.ValueStr);
            Append(stringBuilder, TestData.MaxPressure.DateTimeStr);
            
            Append(stringBuilder,language["Leakage"]);
            Append(stringBuilder,TestData.LeakageStr);
            
            Append(stringBuilder,language["LeakRate"]);
            Append(stringBuilder,TestData.LeakRateStr_WithUnit);
            
            Append(stringBuilder,language["TestTimeSpan"]);
            Append(stringBuilder,TestData.TestTimeSpanStr);

            AppendLineBreak(stringBuilder);
            
            // 数据
            Append(stringBuilder,language["DateTime"],true);
            Append(stringBuilder,language["PressureValue"]);
            
            AppendLineBreak(stringBuilder);

            // Point times are not stored. Each row's time is the start time plus one second per
            // preceding point, the same rule the browse view uses.
            DateTime dateTime = TestData.StartPressure.DateTime;
            TimeSpan timeSpan1 = TimeSpan.FromSeconds(1);

            // Pages of 3600 points are read until a null or short page appears. With exactly 7200
            // points, pages 0 and 1 are full and page 2 returns 0 rows, which ends the loop.
            int pageSize = 3600;
            int pageIndex = 0;
            while (true)
            {
                var list = DBPressureLeakTestPointData.Get(id.Replace("-",""), pageIndex, pageSize);
                if (list == null)
                {
                    break;
                }

                foreach (var v in list)
                {
                    // Each data row starts with the local-time text, then the value with the
                    // test's Decimals places.
                    Append(stringBuilder, DateTimeHelper.Format_Local(dateTime),true);
                    Append(stringBuilder,XConvert.ToString(v.Value,TestData.Decimals,true));
            
                    AppendLineBreak(stringBuilder);

                    dateTime = dateTime.Add(timeSpan1);
                }

                if (list.Count < pageSize)
                {
                    break;
                }
                
                pageIndex++;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 获取CSV文件名
        /// </summary>
        /// <returns></returns>
        private string GetCSVFileName()
        {
            string datetime = DateTimeHelper.Format_Local_FileName(SaveInfo.ExecuteDateTime);
            // The file name is name, operator and the execution time formatted for file names,
            // joined by underscores.
            return $"{SaveInfo.Name}_{SaveInfo.Operator}_{datetime}.csv";
        }
        
        /// <summary>
        /// 追加参数数据
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="data"></param>
        /// <param name="isLineFirst"></param>
        private void Append(StringBuilder stringBuilder, string data, bool isLineFirst = false)
        {
            // A separator goes before every cell except the first in a row. With a comma
            // separator, appending "A" with true and then "B" gives "A,B".
            if (!isLineFirst)
            {
                stringBuilder.Append(UserConfig.Instance.CSVListSeparator);
            }

            stringBuilder.Append(data);
        }

        /// <summary>
        /// 追加换行符
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void AppendLineBreak(StringBuilder stringBuilder)
        {
            // The line break text comes from user config rather than Environment.NewLine.
            stringBuilder.Append(UserConfig.Instance.CSVLineBreak);
        }
    }
}
