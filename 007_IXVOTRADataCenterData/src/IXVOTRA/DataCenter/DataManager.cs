/*
 * Reads and writes application data as files under configured folders. Accumulator state is kept
 * in a single JSON file handled with Newtonsoft.Json through ReadModel and WirteModel, whose path
 * comes from GetFilePath. Calibration records are stored one file each, serialized with
 * System.Text.Json. Their folder is chosen by record type and by whether they are manufacturer or
 * user records, and they are listed, saved or deleted per folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVOTRA.Common;
using Newtonsoft.Json;
using IXVOTRA.Common.Enum;
using JsonSerializer = System.Text.Json.JsonSerializer;
using IXVOTRA.DataCenter.Data.SystemStatus;
using IXVOTRA.DataCenter.Data.CalibrationRecord;

namespace IXVOTRA.DataCenter
{
    public class DataManager
    {
        #region 系统状态数据读写

        /// <summary>
        /// 读取储气罐数据
        /// </summary>
        /// <returns>储气罐模型</returns>
        public static Accumulator ReadAccumulatorData()
        {
            // Never returns null: an empty, null-valued or unreadable file yields a new
            // Accumulator.
            var Data = ReadModel<Accumulator>(GetFilePath(DataFileName.Accumulator));
            return Data;
        }

        /// <summary>
        /// 写入存储储气罐数据
        /// </summary>
        /// <param name="pressure_kPa">压力 单位是kpa</param>
        /// <param name="dateTime">数据更新的时间</param>
        public static void WriteAccumulatorData(double pressure_kPa, DateTime dateTime)
        {
            WirteModel<Accumulator>(GetFilePath(DataFileName.Accumulator), new Accumulator(pressure_kPa, dateTime));
        }


        #endregion

        #region 标定记录数据读写

        /// <summary>
        /// 获取标定记录
        /// </summary>
        /// <param name="type">标定记录类型</param>
        /// <param name="isMfr">是否是厂家设置</param>
        /// <returns></returns>
        public static List<CalibrationRecord> GetCalibrationRecords(CalibrationRecordType type, bool isMfr)
        {
            List<CalibrationRecord> records = new List<CalibrationRecord>();
            var recordDirPath = GetCalibrationRecordPath(type, isMfr); // 拿到路径

            // A missing folder means nothing was saved yet, so an empty list is returned rather
            // than an exception.
            if (!Directory.Exists(recordDirPath)) // 判断是否不是文件夹 如果不是直接返回空的数据
            {
                return records;
            }

            var recordFilePaths = Directory.GetFiles(recordDirPath, "*" + ConfigDefine.DataFileSuffix); // 获取当前文件夹下所有的json数据
            foreach (var recordPath in recordFilePaths)
            {
                var recordContent = CommonMethod.ReadFile(recordPath);
                if (string.IsNullOrEmpty(recordContent))
                {
                    continue;
                }

                // Empty files and files deserializing to null are skipped, but malformed JSON
                // throws a JsonException out of this method.
                var record = JsonSerializer.Deserialize<CalibrationRecord>(recordContent);
                if (record == null)
                {
                    continue;
                }

                records.Add(record);
            }

            return records;
        }

        /// <summary>
        /// 保存标定记录数据
        /// </summary>
        /// <param name="record">记录数据</param>
        /// <param name="isMfr">是否厂家设置</param>
        public static void SaveCalibrationRecord(CalibrationRecord record, bool isMfr)
        {
            var recordDirPath = GetCalibrationRecordPath(record.type, isMfr); // 加载文件
            // Names are the save time to the second, then the record ID and the suffix, so records
            // saved in the same second stay apart by ID.
            var recordPath = Path.Combine(recordDirPath, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "_" + record.ID + ConfigDefine.DataFileSuffix); // 将id放在文件字符串后边区分时间

            var recordContent = JsonSerializer.Serialize(record);
            CommonMethod.WriteFile(recordPath, recordContent);
        }

        /// <summary>
        /// 删除标定记录数据
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="isMfr">是否厂家数据</param>
        public static void DeleteCalibrationRecord(CalibrationRecordType type, bool isMfr)
        {
            var recordDirPath = GetCalibrationRecordPath(type, isMfr);
            // Removes the whole folder for that type and owner with all its records. If the folder
            // does not exist, Directory.Delete throws DirectoryNotFoundException.
            Directory.Delete(recordDirPath, true);
        }

        #endregion

        /// <summary>
        /// 获取标定记录路径
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isMfr"></param>
        /// <returns></returns>
        static string GetCalibrationRecordPath(CalibrationRecordType type, bool isMfr)
        {
            var userDirPath = isMfr ? ConfigDefine.DataDirectory_Mfr : ConfigDefine.DataDirectory_User;


            var deviceDirPath = string.Empty;
            switch (type)
            {
                case CalibrationRecordType.Module:
                    deviceDirPath = ConfigDefine.DataDirectory_CalibrationRecordModule;
                    break;
                case CalibrationRecordType.PressureSource:
                    deviceDirPath = ConfigDefine.DataDirectory_CalibrationRecordPressureSource;
                    break;
                case CalibrationRecordType.SelfCalibration:
                    deviceDirPath = ConfigDefine.DataDirectory_CalibrationRecordSelf;
                    break;
            }

            // Path is root, calibration folder, manufacturer or user folder, then type folder. A
            // type outside the three cases leaves the last part empty, which Path.Combine drops,
            // so the path ends at the owner folder.
            return Path.Combine(ConfigDefine.DataRootPath, ConfigDefine.DataDirectory_CalibrationRecord, userDirPath, deviceDirPath);
        }

        /// <summary>
        /// 获取文件路径,从map中找，如果找不到，就用默认路径+文件名
        /// </summary>
        /// <param name="fileName">枚举文件名</param>
        /// <returns></returns>
        private static string GetFilePath(DataFileName fileName)
        {
            // Example: a name with no map entry resolves to DataRootPath joined with the enum name
            // plus DataFileSuffix, such as Accumulator followed by the suffix.
            if (ConfigDefine.DataFilePath_Map.ContainsKey(fileName))
            {
                return Path.Combine(ConfigDefine.DataFilePath_Map[fileName], fileName.ToString() + ConfigDefine.DataFileSuffix);
            }
            else
                return Path.Combine(ConfigDefine.DataRootPath, fileName.ToString() + ConfigDefine.DataFileSuffix);
        }


        /// <summary>
        /// 取模型中的数据
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="path">路径</param>
        /// <returns>反序列化的模型</returns>
        private static T ReadModel<T>(string path) where T : class, new()
        {
            try
            {
                var modelstr = CommonMethod.ReadFile(path);
                // Empty content writes a default model to the file so the next read finds it, and
                // returns that default.
                if (string.IsNullOrEmpty(modelstr))
                {
                    T settings = new T();
                    modelstr = JsonConvert.SerializeObject(settings); //序列化对象  
                    CommonMethod.WriteFile(path, modelstr);
                    return settings;
                }

                T model = JsonConvert.DeserializeObject<T>(modelstr); //反序列化对象  
                // Newtonsoft returns null for content such as the literal null, which is replaced
                // by a default instance.
                if (model == null)
                    model = new T();
                return model;
            }
            catch (Exception)
            {
                // Any failure, including a write failure in the empty case, yields a default model
                // that is not saved.
                return new T();
            }
        }

        /// <summary>
        /// 把模型中的数据写入到文件存储
        /// </summary>
        /// <typeparam name="T">模型的类型</typeparam>
        /// <param name="path">路径</param>
        /// <param name="model">模型</param>
        private static void WirteModel<T>(string path, T model)
        {
            // The whole model is rewritten each time; for Accumulator that is its pressure and
            // update time.
            string modelstr = JsonConvert.SerializeObject(model); //序列化对象 
            CommonMethod.WriteFile(path, modelstr);
        }
    }
}
