/*
 * Reads and writes manufacturer-level settings as typed config objects built from string key/value
 * entries. These cover common board features, performance limits for each board class, product
 * features and identity, authorization expiry dates and the instruction set list. All of them live
 * in one static dictionary, _MfrConfigs, which LoadProduct fills from the Mfr config directory and
 * its BoardFeature subdirectory, so getters only see stored values once that load has run. Every
 * getter starts from a new config object and overwrites a property only when its key exists and
 * its text parses, so a missing or malformed entry leaves the constructor's value or a fallback
 * set in the getter. Every setter turns each property into text, stages it with SetSetting without
 * saving, then writes the section once through SaveMfrConfig. A section is named by its
 * ConfigFileName value, so a getter and its setter must use the same enum value and identical key
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Instruction;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// Static facade over the base ConfigManager helpers. Every member here is static and works on
    /// the shared _MfrConfigs store. The private GetSetting and SetSetting overloads at the end fix
    /// that store and turn a ConfigFileName into its section key, so the public methods only name
    /// the section and the key.
    /// </summary>
    public class MfrConfigManager : ConfigManager
    {
        #region CommonBoardFeatureConfig 公共板子配置信息

        /// <summary>
        /// Builds a CommonBoardFeatureConfig from the CommonBoardFeature section. Each of its five
        /// keys is optional, and a missing or unparsable one leaves that property as the
        /// constructor set it, because no fallback is assigned here.
        /// </summary>
        public static CommonBoardFeatureConfig GetCommonBoardFeatureConfig()
        {
            // The object starts with its constructor values, and only keys that exist and parse
            // overwrite them.
            CommonBoardFeatureConfig config = new CommonBoardFeatureConfig();
            Setting setting = null;

            var fileType = ConfigFileName.CommonBoardFeature;

            // GetSetting returns the entry for this key in the CommonBoardFeature section, and the
            // null test treats a missing entry as "keep the current value".
            setting = GetSetting(fileType, $"Feature_Medium");
            if (setting != null)
            {
                PressureMedium pg;
                // Enum.TryParse also accepts numeric text, so "7" would parse even if no
                // PressureMedium member has that value. The IsDefined check rejects such numbers,
                // while the member name written by the setter passes both tests.
                if (Enum.TryParse<PressureMedium>(setting.Value, out pg) && Enum.IsDefined(typeof(PressureMedium), pg))
                    config.Medium = pg;
            }

            setting = GetSetting(fileType, $"Feature_CheckFrontDoorEnable");
            if (setting != null)
            {
                bool ck;
                // bool.TryParse ignores case and surrounding spaces, so the "True" or "False" text
                // produced by bool.ToString in the setter reads back. Other text such as "1" or
                // "yes" fails and keeps the current value.
                if (bool.TryParse(setting.Value, out ck))
                    config.CheckFrontDoorEnable = ck;
            }

            setting = GetSetting(fileType, $"Feature_NominalControlPressureLower");
            if (setting != null)
            {
                // double.TryParse here and the setter's ToString both use the current culture. A
                // stored value therefore reads back only while the decimal separator stays the
                // same between save and load: "1.5" written under a culture that uses "." may not
                // parse under one that uses ",".
                if (double.TryParse(setting.Value, out double t))
                {
                    config.NominalControlPressureLower = t;
                }
            }

            // The upper bound is read separately from the lower one, and nothing here checks that
            // lower stays at or below upper.
            setting = GetSetting(fileType, $"Feature_NominalControlPressureUpper");
            if (setting != null)
            {
                if (double.TryParse(setting.Value, out double t))
                {
                    config.NominalControlPressureUpper = t;
                }
            }

            setting = GetSetting(fileType, $"Feature_NominalControlPressureUnit");
            if (setting != null)
            {
                // The unit is stored as its numeric Id rather than its name, so the number must
                // stay stable for every unit that has been saved.
                if (int.TryParse(setting.Value, out int unitId))
                {
                    // The 'as' cast yields null when the unit resolved for that Id is not a
                    // PressureUnit, and the property then holds null rather than keeping its
                    // earlier value.
                    config.NominalControlPressureUnit = Units.GetUnitById(unitId) as PressureUnit;
                }
            }

            return config;
        }

        /// <summary>
        /// Writes all five common board keys and then saves the section once.
        /// NominalControlPressureUnit must be non-null because its Id is read, so a config whose
        /// unit came back null from the getter throws here unless a unit is assigned first.
        /// </summary>
        public static void SetCommonBoardFeatureConfig(CommonBoardFeatureConfig config)
        {
            var fileType = ConfigFileName.CommonBoardFeature;

            // Medium is saved by its member name, which the getter's Enum.TryParse and IsDefined
            // checks both accept.
            SetSetting(fileType, $"Feature_Medium", config.Medium.ToString());
            SetSetting(fileType, $"Feature_CheckFrontDoorEnable", config.CheckFrontDoorEnable.ToString());
            SetSetting(fileType, $"Feature_NominalControlPressureLower", config.NominalControlPressureLower.ToString());
            SetSetting(fileType, $"Feature_NominalControlPressureUpper", config.NominalControlPressureUpper.ToString());
            // Only the Id is stored, matching the int.TryParse and Units.GetUnitById lookup in the
            // getter.
            SetSetting(fileType, $"Feature_NominalControlPressureUnit", config.NominalControlPressureUnit.Id.ToString());

            // The SetSetting calls above only stage values in _MfrConfigs, and this one call saves
            // the CommonBoardFeature section.
            SaveMfrConfig(fileType);
        }
        #endregion

        /// <summary>
        /// Shared store for every manufacturer section, keyed by the ConfigFileName member name.
        /// LoadProduct fills it, and every getter and setter in this class reads or changes it in
        /// place.
        /// </summary>
        private static Dictionary<string, SettingCollections> _MfrConfigs = new Dictionary<string, SettingCollections>();


        #region BoardFealtConfig 板子性能参数

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetDefault_BoardFealtConfig()
        {
            // Unlike the HP, MP, DP, LP and HPL readers, this one assigns no fallback values.
            // Every key absent from the Default_BoardFeatureConfig section, or present with text
            // that does not parse, keeps whatever the SpecialBoardFeatureConfig constructor gives.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();
            Setting setting = null;

            // The section chosen here is the only thing that separates this reader from the
            // others: the 17 key names are shared by all six board readers.
            var fileType = ConfigFileName.Default_BoardFeatureConfig;

            // Each block reads one key and assigns it only when the key exists and parses. The 17
            // keys are exactly the ones SetSpecialBoardFealtConfig writes, including the mixed
            // "_kPa" and "_KPa" spellings, which must match character for character.
            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            // "_KPa" with a capital K is the spelling used for both vent limits here and in the
            // setter, while the vent pressure itself uses "_kPa".
            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }

            // Control rate limits are parsed as double with the current culture, like every
            // decimal value in this class.
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            // The seconds values parse as int, so text such as "1.5" is rejected and the property
            // keeps its earlier value.
            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            // The key spelling "Stablility" is the same in every reader and in
            // SetSpecialBoardFealtConfig. Changing it in one place only would stop the value from
            // round-tripping.
            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            // Lower and upper pairs are read independently, and no reader checks that lower stays
            // at or below upper.
            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            // Like the other seconds keys, these bounds accept only whole numbers within the int
            // range. A value beyond that range fails int.TryParse and is ignored.
            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            // The "_Abs" keys are read the same way as the others, and no reader applies any unit
            // conversion.
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            // The returned object mixes stored values with constructor values, with nothing to
            // mark which is which.
            return config;
        }

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetHP_BoardFeatureConfig()
        {
            // Reads the HP_BoardFeatureConfig section with the same 17 keys as the default reader.
            // It seeds most values before each lookup, so a missing key falls back to an
            // HP-specific number rather than to the constructor's value.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();

            Setting setting = null;

            var fileType = ConfigFileName.HP_BoardFeatureConfig;

            // The three vent pressure values get no fallback in any of the board readers, so they
            // come only from the section or from the constructor.
            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }

            // The fallback is written first and is replaced only on a successful parse. With no
            // ControlRateLower key the result is 0.01, a stored "0.5" gives 0.5, and unparsable
            // text such as "abc" also leaves 0.01.
            config.ControlRateLower_kPaPreSecond = 0.01d;
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            // Control rate upper fallbacks differ by board: 5000 here, 1000 for MP, 200 for DP,
            // 100 for LP and 10000 for HPL.
            config.ControlRateUpper_kPaPreSecond = 5000d;
            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            // The fast mode fallbacks (0.05 and 1), the standard mode fallbacks (0.003 and 2) and
            // the 0.001 stability lower bound are the same in the HP, MP, DP and LP readers. Only
            // the rate and supply limits differ between those four.
            config.FastModeStabilityInPercent = 0.05d;
            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            config.FastModeStabilitySeconds = 1;
            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            // This fallback only applies when the key is missing or unparsable. A stored value,
            // even one outside the other limits, is taken as is.
            config.StandardModeStabilityInPercent = 0.003d;
            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            config.StandardModeStablilitySeconds = 2;
            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            config.StabilityInPercentLower = 0.001d;
            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            // StabilityInPercentUpper, the single-side value range and the seconds range get no
            // fallback in any reader, so they depend on the stored section or the constructor.
            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            // HP supply fallbacks span 1 to 40100.
            config.PressureSupplyAbility_Lower_kPa_Abs = 1d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            // The upper supply fallback is replaced by a stored value even when that value is
            // lower than the lower limit, because no range check is made.
            config.PressureSupplyAbility_Upper_kPa_Abs = 40100d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            return config;
        }

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetMP_BoardFeatureConfig()
        {
            // Reads the MP_BoardFeatureConfig section with the same keys and fallbacks as the HP
            // reader, except for the control rate upper limit of 1000 and the supply upper limit
            // of 25100.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();

            Setting setting = null;

            var fileType = ConfigFileName.MP_BoardFeatureConfig;

            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }

            // The control rate lower fallback of 0.01 is shared with the HP, DP and LP readers.
            config.ControlRateLower_kPaPreSecond = 0.01d;
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            // The MP control rate upper fallback, used only when the key is missing or fails to
            // parse.
            config.ControlRateUpper_kPaPreSecond = 1000d;
            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            config.FastModeStabilityInPercent = 0.05d;
            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            // The seconds fallback is an int, matching the int.TryParse that may override it.
            config.FastModeStabilitySeconds = 1;
            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            config.StandardModeStabilityInPercent = 0.003d;
            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            config.StandardModeStablilitySeconds = 2;
            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            config.StabilityInPercentLower = 0.001d;
            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            config.PressureSupplyAbility_Lower_kPa_Abs = 1d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            // The MP supply upper fallback, 25100, sits below HP's 40100 and above DP's 350.
            config.PressureSupplyAbility_Upper_kPa_Abs = 25100d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            return config;
        }

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetDP_BoardFeatureConfig()
        {
            // Reads the DP_BoardFeatureConfig section with the shared fallback pattern. Its
            // distinct fallbacks are a control rate upper limit of 200 and a supply upper limit of
            // 350.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();

            Setting setting = null;

            var fileType = ConfigFileName.DP_BoardFeatureConfig;

            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }

            config.ControlRateLower_kPaPreSecond = 0.01d;
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            // The DP control rate upper fallback; a stored parsable value overrides it.
            config.ControlRateUpper_kPaPreSecond = 200d;
            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            config.FastModeStabilityInPercent = 0.05d;
            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            config.FastModeStabilitySeconds = 1;
            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            config.StandardModeStabilityInPercent = 0.003d;
            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            config.StandardModeStablilitySeconds = 2;
            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            // The stability lower bound is seeded, but its upper counterpart is not, so a section
            // without StabilityInPercentUpper leaves the constructor's value beside this fallback.
            config.StabilityInPercentLower = 0.001d;
            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            config.PressureSupplyAbility_Lower_kPa_Abs = 1d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            // The DP supply upper fallback is 350, and the lower fallback stays at 1 like HP and
            // MP.
            config.PressureSupplyAbility_Upper_kPa_Abs = 350d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            return config;
        }

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetLP_BoardFeatureConfig()
        {
            // Reads the LP_BoardFeatureConfig section. It differs from DP in its control rate
            // upper fallback of 100 and its supply range of 5 to 250, and it is the only reader
            // whose supply lower fallback is 5.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();

            Setting setting = null;

            var fileType = ConfigFileName.LP_BoardFeatureConfig;

            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }


            config.ControlRateLower_kPaPreSecond = 0.01d;
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            // The LP control rate upper fallback; with this key missing, the rate range is 0.01 to
            // 100.
            config.ControlRateUpper_kPaPreSecond = 100d;
            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            config.FastModeStabilityInPercent = 0.05d;
            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            config.FastModeStabilitySeconds = 1;
            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            config.StandardModeStabilityInPercent = 0.003d;
            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            config.StandardModeStablilitySeconds = 2;
            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            config.StabilityInPercentLower = 0.001d;
            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            // With neither supply key stored, the LP range is 5 to 250. With only the lower key
            // stored as "10", the range becomes 10 to 250.
            config.PressureSupplyAbility_Lower_kPa_Abs = 5d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            config.PressureSupplyAbility_Upper_kPa_Abs = 250d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            return config;
        }

        /// <summary>
        /// 获取配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static SpecialBoardFeatureConfig GetHPL_BoardFeatureConfig()
        {
            // Reads the HPL_BoardFeatureConfig section. It seeds only the control rate limits (0.1
            // to 10000) and the supply limits (100 to 100100). Its fast and standard mode values
            // and its stability lower bound, which the HP, MP, DP and LP readers do seed, come
            // only from the section or the constructor.
            SpecialBoardFeatureConfig config = new SpecialBoardFeatureConfig();

            Setting setting = null;

            var fileType = ConfigFileName.HPL_BoardFeatureConfig;

            setting = GetSetting(fileType, $"Feature_VentPressure_kPa");
            if (setting != null && double.TryParse(setting.Value, out double ventPressure))
            {
                config.VentPressure_kPa = ventPressure;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureLower_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a))
            {
                config.VentPressureLower_KPa = a;
            }

            setting = GetSetting(fileType, $"Feature_VentPressureUpper_KPa");
            if (setting != null && double.TryParse(setting.Value, out double a2))
            {
                config.VentPressureUpper_KPa = a2;
            }

            // HPL is the only reader whose control rate lower fallback is 0.1 rather than 0.01.
            config.ControlRateLower_kPaPreSecond = 0.1d;
            setting = GetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double b))
            {
                config.ControlRateLower_kPaPreSecond = b;
            }

            config.ControlRateUpper_kPaPreSecond = 10000d;
            setting = GetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond");
            if (setting != null && double.TryParse(setting.Value, out double c))
            {
                config.ControlRateUpper_kPaPreSecond = c;
            }

            // From here until the supply limits no value is seeded, so these keys follow the
            // pattern of the default reader.
            setting = GetSetting(fileType, $"Feature_FastModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double d))
            {
                config.FastModeStabilityInPercent = d;
            }

            setting = GetSetting(fileType, $"Feature_FastModeStabilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int e))
            {
                config.FastModeStabilitySeconds = e;
            }

            setting = GetSetting(fileType, $"Feature_StandardModeStabilityInPercent");
            if (setting != null && double.TryParse(setting.Value, out double g))
            {
                config.StandardModeStabilityInPercent = g;
            }

            setting = GetSetting(fileType, $"Feature_StandardModeStablilitySeconds");
            if (setting != null && int.TryParse(setting.Value, out int h))
            {
                config.StandardModeStablilitySeconds = h;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentLower");
            if (setting != null && double.TryParse(setting.Value, out double i))
            {
                config.StabilityInPercentLower = i;
            }

            setting = GetSetting(fileType, $"Feature_StabilityInPercentUpper");
            if (setting != null && double.TryParse(setting.Value, out double j))
            {
                config.StabilityInPercentUpper = j;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa");
            if (setting != null && double.TryParse(setting.Value, out double k))
            {
                config.StabilityValueInSingleSideLower_kPa = k;
            }

            setting = GetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa");
            if (setting != null && double.TryParse(setting.Value, out double l))
            {
                config.StabilityValueInSingleSideUpper_kPa = l;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondLower");
            if (setting != null && int.TryParse(setting.Value, out int m))
            {
                config.StabilitySecondLower = m;
            }

            setting = GetSetting(fileType, $"Feature_StabilitySecondUpper");
            if (setting != null && int.TryParse(setting.Value, out int n))
            {
                config.StabilitySecondUpper = n;
            }

            // The HPL supply fallbacks, 100 to 100100, are the widest of the board readers.
            config.PressureSupplyAbility_Lower_kPa_Abs = 100d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double o))
            {
                config.PressureSupplyAbility_Lower_kPa_Abs = o;
            }

            config.PressureSupplyAbility_Upper_kPa_Abs = 100100d;
            setting = GetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (setting != null && double.TryParse(setting.Value, out double p))
            {
                config.PressureSupplyAbility_Upper_kPa_Abs = p;
            }

            // As in the other board readers, every property not seeded or stored keeps its
            // constructor value.
            return config;
        }

        /// <summary>
        /// 设置配置的板子性能参数
        /// </summary>
        /// <returns></returns>
        public static void SetSpecialBoardFealtConfig(ConfigFileName fileName, SpecialBoardFeatureConfig config)
        {
            // Writes the same 17 keys under whatever section fileName names, so one method serves
            // every board reader. The values are only read back if fileName is the section that
            // the matching reader uses.
            var fileType = fileName;

            // Values are written with the current culture's ToString, which the readers' TryParse
            // calls read back under the same culture.
            SetSetting(fileType, $"Feature_VentPressure_kPa", config.VentPressure_kPa.ToString());
            SetSetting(fileType, $"Feature_VentPressureLower_KPa", config.VentPressureLower_KPa.ToString());
            SetSetting(fileType, $"Feature_VentPressureUpper_KPa", config.VentPressureUpper_KPa.ToString());
            SetSetting(fileType, $"Feature_ControlRateLower_kPaPreSecond", config.ControlRateLower_kPaPreSecond.ToString());
            SetSetting(fileType, $"Feature_ControlRateUpper_kPaPreSecond", config.ControlRateUpper_kPaPreSecond.ToString());
            SetSetting(fileType, $"Feature_FastModeStabilityInPercent", config.FastModeStabilityInPercent.ToString());
            SetSetting(fileType, $"Feature_FastModeStabilitySeconds", config.FastModeStabilitySeconds.ToString());
            SetSetting(fileType, $"Feature_StandardModeStabilityInPercent", config.StandardModeStabilityInPercent.ToString());
            // This key keeps the "Stablility" spelling used by all six readers.
            SetSetting(fileType, $"Feature_StandardModeStablilitySeconds", config.StandardModeStablilitySeconds.ToString());
            SetSetting(fileType, $"Feature_StabilityInPercentLower", config.StabilityInPercentLower.ToString());
            SetSetting(fileType, $"Feature_StabilityInPercentUpper", config.StabilityInPercentUpper.ToString());
            SetSetting(fileType, $"Feature_StabilityValueInSingleSideLower_kPa", config.StabilityValueInSingleSideLower_kPa.ToString());
            SetSetting(fileType, $"Feature_StabilityValueInSingleSideUpper_kPa", config.StabilityValueInSingleSideUpper_kPa.ToString());
            SetSetting(fileType, $"Feature_StabilitySecondLower", config.StabilitySecondLower.ToString());
            SetSetting(fileType, $"Feature_StabilitySecondUpper", config.StabilitySecondUpper.ToString());
            SetSetting(fileType, $"Feature_PressureSupplyAbility_Lower_kPa_Abs", config.PressureSupplyAbility_Lower_kPa_Abs.ToString());
            SetSetting(fileType, $"Feature_PressureSupplyAbility_Upper_kPa_Abs", config.PressureSupplyAbility_Upper_kPa_Abs.ToString());

            // Saves under the section name of fileName, the same key the SetSetting calls above
            // staged into.
            SaveMfrConfig(fileType);
        }

        #endregion

        /// <summary>
        /// 加载产品参数
        /// </summary>
        public static void LoadProduct()
        {
            // Loads the Mfr root directory and then its BoardFeature subdirectory into the same
            // _MfrConfigs store. Getters called before this see only what the store already holds.
            LoadDirectory(ConfigDefine.ConfigPath_Current_Mfr, _MfrConfigs);

            // Path.Combine joins the root path and "BoardFeature" with the platform's separator,
            // and the result is loaded into the same dictionary as the root files.
            LoadDirectory(Path.Combine( ConfigDefine.ConfigPath_Current_Mfr, "BoardFeature"), _MfrConfigs);
        }

        #region Product Feature 产品功能参数

        /// <summary>
        /// Reads the product feature keys from the section for ConfigFileName value 0. The literal
        /// 0 converts implicitly to the enum, and the section key is whatever that value's ToString
        /// gives.
        /// </summary>
        public static ProductFeatureConfig GetProductFeatureConfig()
        {
            var config = new ProductFeatureConfig();

            Setting setting = null;

            // Section 0 also holds the product identity keys read by GetProductInfoConfig.
            setting = GetSetting(0, $"Product_IsSupportPressureTypeChange");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsSupportPressureTypeChange = t;
            }

            setting = GetSetting(0, $"Product_DefaultPressureType");
            if (setting != null)
            {
                PressureType pg;
                // Unlike the Medium read, there is no IsDefined check here. Numeric text such as
                // "5" is therefore accepted even if PressureType has no member with that value.
                if (Enum.TryParse<PressureType>(setting.Value, out pg))
                    config.DefaultPressureType = pg;
            }

            setting = GetSetting(0, $"Product_Languages");
            if (setting != null)
            {
                // Splitting a non-empty string on ',' gives at least one element, so "en,zh"
                // becomes two entries. The pieces are not trimmed, so "en, zh" keeps the leading
                // space on the second one.
                if (!string.IsNullOrEmpty(setting.Value) && setting.Value.Split(',').ToList().Count > 0)
                {
                    config.Languages = setting.Value.Split(',').ToList();
                }
            }

            // The stored value is a comma-separated list of integers, the form written by
            // SetProductFeatureConfig.
            setting = GetSetting(0, $"Product_ImportanceUsersDiagnosis");
            if (setting != null)
            {
                if (!string.IsNullOrEmpty(setting.Value) && setting.Value.Split(',').ToList().Count > 0)
                {
                    // A new list replaces whatever the constructor set, and entries that fail
                    // int.TryParse are dropped, so "3,x,5" yields [3, 5]. int.TryParse's default
                    // style accepts surrounding spaces, so " 5" still parses.
                    config.ImportanceUsersDiagnosis = new List<int>();
                    foreach (var s in setting.Value.Split(',').ToList())
                    {
                        if (int.TryParse(s, out int n))
                            config.ImportanceUsersDiagnosis.Add(n);
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Writes the four product feature keys, joining the lists with ',' to mirror the reader's
        /// Split. Languages and ImportanceUsersDiagnosis must be non-null, because string.Join
        /// throws on a null collection. A language name containing a comma would split into two
        /// entries on the next read.
        /// </summary>
        public static void SetProductFeatureConfig(ProductFeatureConfig config)
        {
            SetSetting(0, $"Product_IsSupportPressureTypeChange", config.IsSupportPressureTypeChange.ToString());
            SetSetting(0, $"Product_DefaultPressureType", config.DefaultPressureType.ToString());
            SetSetting(0, $"Product_Languages", string.Join(',', config.Languages));
            SetSetting(0, $"Product_ImportanceUsersDiagnosis", string.Join(',', config.ImportanceUsersDiagnosis));

            // SaveMfrConfig(0) uses the same enum value 0 as the reads and writes above, so the
            // section names agree.
            SaveMfrConfig(0);
        }
        #endregion

        #region GetProductInfoConfig 获取产品信息参数
        /// <summary>
        /// 获取版本参数
        /// </summary>
        /// <returns></returns>
        public static ProductInfoConfig GetProductInfoConfig()
        {
            // String fields are copied verbatim, including empty text, and only ManufactureDate is
            // parsed. A date that fails to parse leaves the constructor's value.
            var config = new ProductInfoConfig();

            Setting setting = null;

            // A missing key leaves the property as constructed, while an existing key with an
            // empty value sets it to that empty text.
            setting = GetSetting(0, $"Product_SN");
            if (setting != null)
            {
                config.SN = setting.Value;
            }

            setting = GetSetting(0, $"Product_Model");
            if (setting != null)
            {
                config.Model = setting.Value;
            }

            setting = GetSetting(0, $"Product_Tag");
            if (setting != null)
            {
                config.Tag = setting.Value;
            }

            setting = GetSetting(0, $"Product_Name");
            if (setting != null)
            {
                config.Name = setting.Value;
            }

            setting = GetSetting(0, $"Product_FactoryName");
            if (setting != null)
            {
                config.FactoryName = setting.Value;
            }

            setting = GetSetting(0, $"Product_BoardID");
            if (setting != null)
            {
                config.BoardID = setting.Value;
            }

            setting = GetSetting(0, $"Product_ManufactureDate");
            if (setting != null)
            {
                // DateTime.TryParse reads the "yyyy-MM-dd HH:mm:ss" text the setter writes, and
                // under the current culture it also accepts other date layouts entered by hand.
                if (DateTime.TryParse(setting.Value, out DateTime t))
                {
                    config.ManufactureDate = t;
                }
            }

            return config;
        }

        /// <summary>
        /// 设置版本参数
        /// </summary>
        /// <param name="config"></param>
        public static void SetProductInfoConfig(ProductInfoConfig config)
        {
            // These strings go straight to SetSetting. Section 0 is shared with the product
            // feature keys, so key names must not collide between the two groups.
            SetSetting(0, $"Product_SN", config.SN);
            SetSetting(0, $"Product_Model", config.Model);
            SetSetting(0, $"Product_Tag", config.Tag);
            SetSetting(0, $"Product_Name", config.Name);
            SetSetting(0, $"Product_FactoryName", config.FactoryName);
            SetSetting(0, $"Product_BoardID", config.BoardID);
            // The timestamp keeps whole seconds but drops fractions, so a value read after a save
            // can differ from the in-memory value by less than a second.
            SetSetting(0, $"Product_ManufactureDate", config.ManufactureDate.ToString("yyyy-MM-dd HH:mm:ss"));

            SaveMfrConfig(0);
        }
        #endregion

        #region AuthorizationExpirationConfig 授权过期
        /// <summary>
        /// 设置授权过期参数
        /// </summary>
        /// <returns></returns>
        public static void SetAuthorizationExpirationConfig(AuthorizationExpirationConfig config)
        {
            // Writes 17 keys: the enable flag, the advance prompt number, five authorization
            // flags, and ten dates (T0 to T4 and their _Old counterparts). It then saves the
            // section once.
            var fileType = ConfigFileName.AuthorizationExpirationConfig;

            // Booleans are written as "True" or "False", which the getter's case-insensitive
            // bool.TryParse accepts.
            SetSetting(fileType, $"AuthorizationExpirationConfig_Enable", config.Enable.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_AdvancePrompt", config.AdvancePrompt.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T0", config.IsAuthorized_T0.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T1", config.IsAuthorized_T1.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T2", config.IsAuthorized_T2.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T3", config.IsAuthorized_T3.ToString());
            SetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T4", config.IsAuthorized_T4.ToString());
            // Dates are written as "yyyy-MM-dd", so the time of day is dropped and the getter
            // reads each one back as midnight on that day.
            SetSetting(fileType, $"AuthorizationExpirationConfig_T0", config.T0.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T1", config.T1.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T2", config.T2.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T3", config.T3.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T4", config.T4.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T0_Old", config.T0_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T1_Old", config.T1_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T2_Old", config.T2_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T3_Old", config.T3_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileType, $"AuthorizationExpirationConfig_T4_Old", config.T4_Old.ToString("yyyy-MM-dd"));

            // Nothing above is persisted until this save of the AuthorizationExpirationConfig
            // section.
            SaveMfrConfig(fileType);
        }

        /// <summary>
        /// 获取授权过期参数
        /// </summary>
        /// <returns></returns>
        public static AuthorizationExpirationConfig GetAuthorizationExpirationConfig()
        {
            // Reads back the 17 keys written by SetAuthorizationExpirationConfig. Each key is
            // optional, and a missing or unparsable one leaves the constructor's value, for the
            // flags, AdvancePrompt and the dates alike.
            AuthorizationExpirationConfig config = new AuthorizationExpirationConfig();

            Setting setting = null;

            var fileType = ConfigFileName.AuthorizationExpirationConfig;

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_Enable");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.Enable = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_AdvancePrompt");
            if (setting != null)
            {
                // AdvancePrompt is an int, so text such as "7.0" fails to parse and the existing
                // value stays.
                int t;
                if (int.TryParse(setting.Value, out t))
                    config.AdvancePrompt = t;
            }

            // The five authorization flags are read independently, and a missing flag does not
            // affect the others.
            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T0");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsAuthorized_T0 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T1");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsAuthorized_T1 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T2");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsAuthorized_T2 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T3");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsAuthorized_T3 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_IsAuthorized_T4");
            if (setting != null)
            {
                bool t;
                if (bool.TryParse(setting.Value, out t))
                    config.IsAuthorized_T4 = t;
            }

            // DateTime.TryParse accepts the "yyyy-MM-dd" form the setter writes, and it also
            // accepts other current-culture layouts if the file is edited by hand.
            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T0");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T0 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T1");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T1 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T2");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T2 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T3");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T3 = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T4");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T4 = t;
            }

            // The _Old dates are separate keys, and nothing here relates them to T0 to T4.
            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T0_Old");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T0_Old = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T1_Old");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T1_Old = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T2_Old");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T2_Old = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T3_Old");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T3_Old = t;
            }

            setting = GetSetting(fileType, $"AuthorizationExpirationConfig_T4_Old");
            if (setting != null)
            {
                DateTime t;
                if (DateTime.TryParse(setting.Value, out t))
                    config.T4_Old = t;
            }


            return config;
        }
        #endregion

        /// <summary>
        /// 获取功能参数
        /// </summary>
        /// <returns></returns>
        public static InstructionConfig GetInstructionConfig()
        {
            // Fills Items from the single "Items" key of the Instruction section through
            // InstructionConfig.ParaseItemsFromText, then makes sure an item named "SCPI" exists.
            var config = new InstructionConfig();

            Setting setting = null;

            setting = GetSetting(ConfigFileName.Instruction, $"Items");
            if (setting != null)
            {
                // An empty or missing value adds no items, which leads straight to the SCPI
                // insertion below.
                if (!string.IsNullOrEmpty(setting.Value))
                {
                    config.Items.AddRange(InstructionConfig.ParaseItemsFromText(setting.Value));
                }
            }

            // The name comparison is exact and case-sensitive, so a stored "scpi" item does not
            // count and a separate "SCPI" entry is added. Exists is also false on an empty list.
            if (config.Items.Count == 0 || !config.Items.Exists(o => o.Name == "SCPI"))
            {
                // The added item goes to index 0, so stored items A and B with no SCPI become
                // SCPI, A, B. This insertion stays in memory unless the caller writes the config
                // back.
                config.Items.Insert(0, new InstructionConfigItem("SCPI", "", true));

            }

            return config;
        }

        /// <summary>
        /// 设置功能参数
        /// </summary>
        /// <param name="insCfg"></param>
        public static void SetInstructionConfig(InstructionConfig insCfg)
        {
            // The whole list is serialized into one value by InstructionConfig.GetText, the
            // counterpart of ParaseItemsFromText. An SCPI item added by the getter is saved like
            // any other item.
            SetSetting(ConfigFileName.Instruction, $"Items", InstructionConfig.GetText(insCfg.Items));

            SaveMfrConfig(ConfigFileName.Instruction);
        }

        #region 内部处理
        /// <summary>
        /// Uses the enum name as the section key, so renaming a ConfigFileName member changes which
        /// stored section is read.
        /// </summary>
        private static Setting GetSetting(ConfigFileName fileName, string keyName)
        {
            var key = fileName.ToString();

            return ConfigManager.GetSetting(_MfrConfigs, key, keyName);
        }
        /// <summary>
        /// saveFlag defaults to false and no caller here passes it, so writes stay in _MfrConfigs
        /// until SaveMfrConfig runs. The file path is passed as a Lazy, so it is computed only if
        /// the base method reads its Value.
        /// </summary>
        private static void SetSetting(ConfigFileName fileName, string keyName, string value, bool saveFlag = false)
        {
            // Calls the inherited SetSetting overload that takes the store explicitly, not this
            // private overload.
            SetSetting(_MfrConfigs, fileName.ToString(), keyName, value, GetFilePath(fileName), saveFlag);
        }

        private static Lazy<string> GetFilePath(ConfigFileName fileName)
        {
            // The factory runs on the first Value access. Each call to this method builds a fresh
            // Lazy, so the path is not cached between calls.
            var ret = new Lazy<string>(() =>
             {
                 var path = ConfigDefine.ConfigPath_Current_Mfr;
                 // This two-argument GetFilePath is the inherited overload, not a recursive call
                 // to this one-argument method. The Mfr root path is passed for every file type.
                 var s = GetFilePath(fileName, path);
                 return s;
             });

            return ret;
        }

        private static bool SaveMfrConfig(ConfigFileName fileName)
        {
            // Returns the base SaveConfig result. The setters in this class discard it, so they do
            // not report a failed save to their callers.
            return SaveConfig(_MfrConfigs, fileName.ToString());
        }
        #endregion
    }
}
