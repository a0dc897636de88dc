/*
 * Builds typed config objects out of name and value settings held in two shared collections, the
 * shipped defaults and the user's custom values, and writes them back. Get creates a new T and
 * fills each public settable property from the setting named prefix plus property name, looked up
 * first in the custom collection and then in the default one, parsing the text by the property's
 * type. Set turns each property into text in the custom collection, creating that collection with
 * its file path on first write, then saves the file once. Module configs live under their own
 * keys, which LoadModule must load before their getters find anything on disk.
 */
using System.Globalization;
using System.Reflection;
using IXVOTRA.Common.Enum;
using Xmas12.Business.Config;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// Static access to the user settings files. Each config property is one setting named after
    /// the property. A getter reads the user's own value (Custom folder), else the shipped default
    /// (Default folder), else the config constructor's value; setters write to the Custom folder.
    /// </summary>
    public class UserConfigManager : ConfigManager
    {
        /// <summary>Names one module's settings: its file is the module, its keys start with the range.</summary>
        public class ModuleConfigParam
        {
            public string ModuleName { get; set; }
            /// <summary>
            /// RangeText goes in front of the key tail of each module config, so RangeText "R1"
            /// with a FilterConfig property Enable gives the key "R1_Filter_Enable".
            /// </summary>
            public string RangeText { get; set; }
            public string ModuleCategory { get; set; }
        }

        /// <summary>
        /// Keyed by a ConfigFileName name or a module key. It is only read, as the fallback for a
        /// setting missing from the custom collection; no setter writes to it.
        /// </summary>
        private static readonly Dictionary<string, SettingCollections> _DefaultConfigs = new();
        /// <summary>
        /// Every setter writes here, and a collection added by SetSetting keeps the Custom file
        /// path it was created with.
        /// </summary>
        private static readonly Dictionary<string, SettingCollections> _UserConfigs = new();
        /// <summary>
        /// ToText and Parse both use these settings, so a unit nested inside a JSON value is
        /// written and read back by its id.
        /// </summary>
        private static readonly JsonSerializerSettings _JsonSettings = new() { Converters = { new UnitIdConverter() } };

        static UserConfigManager()
        {
            // Runs before the first use of any member, so getters find settings without a separate
            // load call; a later LoadUser call clears and reloads both collections.
            LoadUser();
        }

        /// <summary>Loads (again) the default and the custom user settings from disk.</summary>
        public static void LoadUser()
        {
            // Clearing first drops files that were loaded before and have since been removed; each
            // dictionary is locked on its own, as in the base class helpers.
            lock (_DefaultConfigs) _DefaultConfigs.Clear();
            lock (_UserConfigs) _UserConfigs.Clear();
            foreach (ConfigFileName fileName in System.Enum.GetValues(typeof(ConfigFileName)))
            {
                // Only names that have a relative path are read from the Default and Custom
                // folders here.
                if (!ConfigDefine.ConfigFileName_RelativePath.ContainsKey(fileName))
                    continue;
                // The key is the enum name, the same key Get and Set build from a ConfigFileName
                // with ToString.
                Load(GetFilePath(fileName, ConfigDefine.ConfigPath_Current_User_Default), fileName.ToString(), _DefaultConfigs);
                Load(GetFilePath(fileName, ConfigDefine.ConfigPath_Current_User_Custom), fileName.ToString(), _UserConfigs);
            }
        }

        /// <summary>
        /// For module "A" and category "B" the key is Config_Directory_Module + "_A_B", and
        /// GetModuleFilePath turns it into root/Config_Directory_Module/A_B plus the config suffix.
        /// </summary>
        public static void LoadModule(string moduleName, string moduleCategory)
        {
            var key = GetModuleKey(moduleName, moduleCategory);
            Load(GetModuleFilePath(ConfigDefine.ConfigPath_Current_User_Default, key), key, _DefaultConfigs);
            Load(GetModuleFilePath(ConfigDefine.ConfigPath_Current_User_Custom, key), key, _UserConfigs);
        }

        public static PersonalizationConfig GetPersonalizationConfig() => Get<PersonalizationConfig>(ConfigFileName.Personalization);
        public static bool SetPersonalizationConfig(PersonalizationConfig config) => Set(ConfigFileName.Personalization, config);

        public static CustomPressureUnitConfig GetCustomPressureUnitConfig() => Get<CustomPressureUnitConfig>(ConfigFileName.CustomPressureUnit);
        public static bool SetCustomPressureUnitConfig(CustomPressureUnitConfig config) => Set(ConfigFileName.CustomPressureUnit, config);

        public static WLANConfig GetWALNConfig() => Get<WLANConfig>(ConfigFileName.WLAN);
        public static bool SetWLANConfig(WLANConfig config) => Set(ConfigFileName.WLAN, config);

        public static RS232Config GetRS232Config() => Get<RS232Config>(ConfigFileName.RS232);
        public static bool SetRS232Config(RS232Config config) => Set(ConfigFileName.RS232, config);

        public static ProtocolConfig GetProtocolConfig() => Get<ProtocolConfig>(ConfigFileName.Protocol);
        public static bool SetProtocolConfig(ProtocolConfig config) => Set(ConfigFileName.Protocol, config);

        public static GPIBConfig GetGPIBConfig() => Get<GPIBConfig>(ConfigFileName.GPIB);
        public static bool SetGPIBConfig(GPIBConfig config) => Set(ConfigFileName.GPIB, config);

        public static SystemServiceConfig GetSystemServiceConfig() => Get<SystemServiceConfig>(ConfigFileName.SystemService);
        public static bool SetSystemServiceConfig(SystemServiceConfig config) => Set(ConfigFileName.SystemService, config);

        public static ModuleCalibrationRemindConfig GetCalibrationRemindConfig() => Get<ModuleCalibrationRemindConfig>(ConfigFileName.ModuleCalibrationRemind);
        public static bool SetCalibrationRemindConfig(ModuleCalibrationRemindConfig config) => Set(ConfigFileName.ModuleCalibrationRemind, config);

        public static AutoStepConfig GetAutoStepConfig() => Get<AutoStepConfig>(ConfigFileName.AutoStep);
        public static bool SetAutoStepConfig(AutoStepConfig config) => Set(ConfigFileName.AutoStep, config);

        public static RangeSelectionConfig GetRangeSelectionConfig() => Get<RangeSelectionConfig>(ConfigFileName.RangeSelection);
        public static bool SetRangeSelectionConfig(RangeSelectionConfig config) => Set(ConfigFileName.RangeSelection, config);

        #region Controller: one file, one key prefix per config
        public static ControllerConfig GetControllerConfig() => Get<ControllerConfig>(ConfigFileName.Controller);
        public static bool SetControllerConfig(ControllerConfig config) => Set(ConfigFileName.Controller, config);

        /// <summary>
        /// All Controller configs share one file and are told apart by the key prefix, so the
        /// SlewRateConfig property Rate would be stored as "ControlSlewRate_Rate" and
        /// "VentSlewRate_Rate"; ControllerConfig itself uses no prefix.
        /// </summary>
        public static SlewRateConfig GetControllerSlewRateConfig() => Get<SlewRateConfig>(ConfigFileName.Controller, "ControlSlewRate_");
        public static bool SetControllerSlewRateConfig(SlewRateConfig config) => Set(ConfigFileName.Controller, config, "ControlSlewRate_");

        public static SlewRateConfig GetVentSlewRateConfig() => Get<SlewRateConfig>(ConfigFileName.Controller, "VentSlewRate_");
        public static bool SetVentSlewRateConfig(SlewRateConfig config) => Set(ConfigFileName.Controller, config, "VentSlewRate_");

        public static StabilityConfig GetControllerStabilityConfig() => Get<StabilityConfig>(ConfigFileName.Controller, "Stability_");
        public static bool SetControllerStabilityConfig(StabilityConfig config) => Set(ConfigFileName.Controller, config, "Stability_");

        public static TargetLimitConfig GetControllerTargetLimitConfig() => Get<TargetLimitConfig>(ConfigFileName.Controller, "TargetLimit_");
        public static bool SetControllerTargetLimitConfig(TargetLimitConfig config) => Set(ConfigFileName.Controller, config, "TargetLimit_");

        public static HeightCorrectionConfig GetHeightCorrectionConfig() => Get<HeightCorrectionConfig>(ConfigFileName.Controller, "HeightCorrection_");
        public static bool SetHeightCorrectionConfig(HeightCorrectionConfig config) => Set(ConfigFileName.Controller, config, "HeightCorrection_");

        public static TareConfig GetTareConfig() => Get<TareConfig>(ConfigFileName.Controller, "Tare_");
        public static bool SetTareConfig(TareConfig config) => Set(ConfigFileName.Controller, config, "Tare_");

        public static VolumeOptionConfig GetVolumeOptionConfig() => Get<VolumeOptionConfig>(ConfigFileName.Controller, "VolumeOption_");
        public static bool SetVolumeOptionConfig(VolumeOptionConfig config) => Set(ConfigFileName.Controller, config, "VolumeOption_");

        public static ManualStepConfig GetControllerManualStepConfig() => Get<ManualStepConfig>(ConfigFileName.Controller, "ManualStep_");
        public static bool SetControllerManualStepConfig(ManualStepConfig config) => Set(ConfigFileName.Controller, config, "ManualStep_");
        #endregion

        #region Extension interface
        public static CPSConfig GetCPSConfig() => Get<CPSConfig>(ConfigFileName.CPS);
        public static bool SetCPSConfig(CPSConfig config) => Set(ConfigFileName.CPS, config);

        /// <summary>
        /// The caller picks the file, so the same config type can be kept in several files, one per
        /// ConfigFileName passed in.
        /// </summary>
        public static DRVConfig GetDRVConfig(ConfigFileName fileName) => Get<DRVConfig>(fileName);
        public static bool SetDRVConfig(ConfigFileName fileName, DRVConfig config) => Set(fileName, config);

        public static DOConfig GetDOConfig(ConfigFileName fileName) => Get<DOConfig>(fileName);
        public static bool SetDOConfig(ConfigFileName fileName, DOConfig config) => Set(fileName, config);

        public static SwitchConfig GetSwitchConfig() => Get<SwitchConfig>(ConfigFileName.Switch);
        public static bool SetSwitchConfig(SwitchConfig config) => Set(ConfigFileName.Switch, config);
        #endregion

        #region Module: a file per module (LoadModule first), keys per range
        /// <summary>
        /// The getter builds the same key and prefix as SetModule, RangeText followed by the key
        /// tail, so values written for one range are read back only under that range.
        /// </summary>
        public static PressureModuleConfig GetPressureModuleConfig(ModuleConfigParam p) => Get<PressureModuleConfig>(GetModuleKey(p), p.RangeText + "_PressureModule_");
        public static bool SetPressureModuleConfig(ModuleConfigParam p, PressureModuleConfig config) => SetModule(p, config, "_PressureModule_");

        public static FilterConfig GetFilterConfig(ModuleConfigParam p) => Get<FilterConfig>(GetModuleKey(p), p.RangeText + "_Filter_");
        public static bool SetFilterConfig(ModuleConfigParam p, FilterConfig config) => SetModule(p, config, "_Filter_");

        public static StabilityConfig GetModuleStabilityConfig(ModuleConfigParam p) => Get<StabilityConfig>(GetModuleKey(p), p.RangeText + "_Stability_");
        public static bool SetModuleStabilityConfig(ModuleConfigParam p, StabilityConfig config) => SetModule(p, config, "_Stability_");

        private static string GetModuleKey(ModuleConfigParam p) => GetModuleKey(p.ModuleName, p.ModuleCategory);
        private static string GetModuleKey(string moduleName, string moduleCategory) => $"{ConfigDefine.Config_Directory_Module}_{moduleName}_{moduleCategory}";
        /// <summary>
        /// The Substring drops the Config_Directory_Module prefix and the underscore after it, so
        /// the file name is just moduleName_moduleCategory.
        /// </summary>
        private static string GetModuleFilePath(string root, string key) =>
            Path.Combine(root, ConfigDefine.Config_Directory_Module, key.Substring(ConfigDefine.Config_Directory_Module.Length + 1)) + ConfigDefine.ConfigFileSuffix;

        private static bool SetModule<T>(ModuleConfigParam p, T config, string keyTail)
        {
            var key = GetModuleKey(p);
            // The Lazy path is only evaluated by SetSetting when no collection exists yet under
            // the key, so a module loaded by LoadModule keeps its own file path.
            return Set(key, new Lazy<string>(() => GetModuleFilePath(ConfigDefine.ConfigPath_Current_User_Custom, key)), config, p.RangeText + keyTail);
        }
        #endregion

        #region 内部处理
        private static void Load(string file, string key, Dictionary<string, SettingCollections> configs)
        {
            var collection = SettingCollections.Load(file);
            lock (configs)
            {
                // A file that is missing or fails to load removes the key, so reloading does not
                // leave stale values from an earlier load.
                if (collection != null) configs[key] = collection;
                else configs.Remove(key);
            }
        }

        private static T Get<T>(ConfigFileName fileName, string prefix = "") where T : new() => Get<T>(fileName.ToString(), prefix);

        /// <summary>A missing setting or one that does not parse keeps the constructor's value.</summary>
        private static T Get<T>(string key, string prefix) where T : new()
        {
            // Properties with no setting in either collection keep the values set by the
            // constructor of T.
            var config = new T();
            foreach (var property in GetProperties(typeof(T)))
            {
                // The fallback runs per property, so a custom file only has to hold the settings
                // the user changed.
                var setting = GetSetting(_UserConfigs, key, prefix + property.Name) ?? GetSetting(_DefaultConfigs, key, prefix + property.Name);
                if (setting == null)
                    continue;
                try
                {
                    property.SetValue(config, Parse(setting.Value, property.PropertyType));
                }
                catch (Exception)
                {
                }
            }
            return config;
        }

        private static bool Set<T>(ConfigFileName fileName, T config, string prefix = "")
        {
            var root = ConfigDefine.ConfigPath_Current_User_Custom;
            return Set(fileName.ToString(), new Lazy<string>(() => GetFilePath(fileName, root)), config, prefix);
        }

        /// <summary>Writes every property of the config, then saves its file once.</summary>
        private static bool Set<T>(string key, Lazy<string> filePath, T config, string prefix)
        {
            // A null config writes nothing and reports false.
            if (config == null)
                return false;
            foreach (var property in GetProperties(typeof(T)))
                SetSetting(_UserConfigs, key, prefix + property.Name, ToText(property.GetValue(config)), filePath, false);
            // Returns the result of saving; when T has no usable properties and no collection
            // existed under the key, none was created and this returns false.
            return SaveConfig(_UserConfigs, key);
        }

        private static IEnumerable<PropertyInfo> GetProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(o => o.CanRead && o.GetSetMethod(true) != null && o.GetIndexParameters().Length == 0);

        /// <summary>
        /// The order matters: string, enums and many other types are IConvertible, so they are
        /// matched earlier to keep plain text and enum names. For example 1.5 becomes "1.5" in any
        /// culture, while DateTime and collections fall through to JSON.
        /// </summary>
        private static string ToText(object value) => value switch
        {
            null => null,
            string s => s,
            Unit unit => unit.Id.ToString(CultureInfo.InvariantCulture),
            System.Enum e => e.ToString(),
            IConvertible c and not DateTime => c.ToString(CultureInfo.InvariantCulture),
            _ => JsonConvert.SerializeObject(value, _JsonSettings),
        };

        /// <summary>
        /// Mirrors ToText case by case, so each value is read back the way it was written; a null
        /// text gives null.
        /// </summary>
        private static object Parse(string text, Type type)
        {
            if (text == null)
                return null;
            if (type == typeof(string))
                return text;
            // A text that is not an integer throws, and Get then leaves the property at its
            // constructor value.
            if (typeof(Unit).IsAssignableFrom(type))
                return Units.GetUnitById(int.Parse(text, CultureInfo.InvariantCulture));
            // Enum.Parse accepts the name written by ToText and is case-sensitive.
            if (type.IsEnum)
                return System.Enum.Parse(type, text);
            if (typeof(IConvertible).IsAssignableFrom(type) && type != typeof(DateTime))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            // Everything ToText serialized as JSON, such as DateTime or lists, is deserialized
            // here with the same unit converter.
            return JsonConvert.DeserializeObject(text, type, _JsonSettings);
        }

        /// <summary>Units inside nested values are stored by id, as at the top level.</summary>
        private class UnitIdConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Unit).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.TokenType == JsonToken.Null ? null : Units.GetUnitById(Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture));

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Unit)value).Id);
        }
        #endregion
    }
}
