/*
 * An observable record of the descriptive data saved with a test: name, operator, execution time,
 * model, serial number, ambient temperature and humidity, and a remark. The display strings marked
 * JsonIgnore are not serialized. The Format methods rebuild them from the stored numbers, so
 * Format must be called after loading. LoadFromLast and SaveToLast store the whole object as JSON
 * under one fixed user-config key. LoadFromLast falls back to default values when nothing comes
 * back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.DataCenter.Data.DB;
using Newtonsoft.Json;
using System;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性压力测试存储信息
    /// </summary>
    public class PressureLeakSaveInfo : ObservableObject
    {
        /// <summary>
        /// 检测名称
        /// </summary>
        private string _Name=string.Empty;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        /// <summary>
        /// 操作人
        /// </summary>
        private string _Operator=string.Empty;
        public string Operator
        {
            get => _Operator;
            set => SetProperty(ref _Operator, value);
        }
        
        /// <summary>
        /// 执行时间
        /// </summary>
        private DateTime _ExecuteDateTime=DateTime.UtcNow;
        /// <summary>
        /// Defaults to the current UTC time at construction. Any new instance, including a clone,
        /// gets its own timestamp.
        /// </summary>
        public DateTime ExecuteDateTime
        {
            get=>_ExecuteDateTime;
            set=>SetProperty(ref _ExecuteDateTime,value);
        }

        /// <summary>
        /// 型号
        /// </summary>
        private string _Model=string.Empty;
        public string Model
        {
            get => _Model;
            set => SetProperty(ref _Model, value);
        }

        /// <summary>
        /// 产品序列号
        /// </summary>
        private string _SN = string.Empty;
        public string SN
        {
            get => _SN;
            set => SetProperty(ref _SN, value);
        }

        /// <summary>
        /// 环境温度
        /// </summary>
        public double Temperature { get; set; } = 20;

        /// <summary>
        /// 环境温度单位Id
        /// </summary>
        public int TemperatureUnitId { get; set; } = TemperatureUnit.C.Id;

        /// <summary>
        /// 环境温度显示文本
        /// </summary>
        private string _TemperatureStr_WithUnit = string.Empty;

        /// <summary>
        /// Not written to JSON. FormatTemperatureStr_WithUnit rebuilds it from Temperature and
        /// TemperatureUnitId.
        /// </summary>
        [JsonIgnore]
        public string TemperatureStr_WithUnit
        {
            get => _TemperatureStr_WithUnit;
            set => SetProperty(ref _TemperatureStr_WithUnit, value);
        }

        /// <summary>
        /// 环境湿度
        /// </summary>
        public double Humidity { get; set; } = 45;

        /// <summary>
        /// 环境湿度显示文本
        /// </summary>
        private string _HumidityStr_WithUnit=string.Empty;

        /// <summary>
        /// Not written to JSON. FormatHumidityStr_WithUnit rebuilds it from Humidity.
        /// </summary>
        [JsonIgnore]
        public string HumidityStr_WithUnit
        {
            get => _HumidityStr_WithUnit;
            set => SetProperty(ref _HumidityStr_WithUnit, value);
        }
        
        /// <summary>
        /// 备注
        /// </summary>
        private string _Remark=string.Empty;
        public string Remark
        {
            get => _Remark;
            set => SetProperty(ref _Remark, value);
        }

        /// <summary>
        /// 深度克隆
        /// </summary>
        /// <returns></returns>
        public PressureLeakSaveInfo Clone()
        {
            // Copies the stored fields but not ExecuteDateTime, which the new instance takes from
            // its own initializer. The display strings stay empty until Format is called.
            PressureLeakSaveInfo saveInfo=new PressureLeakSaveInfo()
            {
                Name=this.Name,
                Operator=this.Operator,
                Model=this.Model,
                SN=this.SN,
                Temperature=this.Temperature,
                TemperatureUnitId=this.TemperatureUnitId,
                Humidity=this.Humidity,
                Remark=this.Remark
            };
            return saveInfo;
        }

        public string GetTemperatureStr()
        {
            // The value is rendered with 2 decimals.
            return XConvert.ToString(Temperature, 2, false);
        }

        public string GetTemperatureUnitName()
        {
            // An unknown unit id yields an empty name. The display text then ends in a trailing
            // space after the number.
            Unit? unit = Units.GetUnitById(TemperatureUnitId);
            if (unit != null)
            {
                return unit.Name;
            }
            return string.Empty;
        }
        
        public void FormatTemperatureStr_WithUnit()
        {
            TemperatureStr_WithUnit = GetTemperatureStr() + " " + GetTemperatureUnitName();
        }

        public string GetHumidityStr()
        {
            return XConvert.ToString(Humidity, 2,false);
        }
        
        public void FormatHumidityStr_WithUnit()
        {
            // Humidity has no stored unit id, so the relative-humidity unit name is always
            // appended.
            HumidityStr_WithUnit = GetHumidityStr() + " " + HumidityUnit.RH.Name;
        }

        /// <summary>
        /// 格式化
        /// </summary>
        public void Format()
        {
            // Rebuilds both display strings. Call it after loading or cloning, since neither of
            // those fills them.
            FormatTemperatureStr_WithUnit();
            FormatHumidityStr_WithUnit();
        }

        /// <summary>
        /// 加载上一次配置
        /// </summary>
        /// <returns></returns>
        public static PressureLeakSaveInfo LoadFromLast()
        {
            // A null result from the user-config store falls back to a new instance with default
            // values: 20 °C, 45 humidity and empty text fields.
            PressureLeakSaveInfo? r = DBUserConfig.GetByKey_Json<PressureLeakSaveInfo>("PressureLeakSaveInfoLast");
            if (r == null)
            {
                r = new PressureLeakSaveInfo();
            }
            return r;
        }

        /// <summary>
        /// 保存为上一次配置
        /// </summary>
        /// <returns></returns>
        public bool SaveToLast()
        {
            // Uses the same key as LoadFromLast and returns the store's success flag.
            return DBUserConfig.UpdateOrInsert_Json("PressureLeakSaveInfoLast", this);
        }
    }
}
