/*
 * Moves controller settings between the persisted configuration stores and the live controller
 * that ServiceManager holds. Load methods read manufacturer config (MfrConfigManager) and user
 * config (UserConfigManager), derive limits and rates from them, and push the results onto
 * Controller.Feature, Controller.ControlOption, the board and its pressure modules. Save methods
 * read the live state back and write it to the matching store. Board-specific values come from one
 * of six feature configs, chosen by the board category. Call order matters: the pressure-limit
 * calculations read the nominal pressures that LoadCommonBoardFeatureConfig sets first, and
 * LoadRangeSelectionConfig checks the range mode that LoadControlOptionConfig applies.
 */
using System;
using System.Linq;

using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;

using Xmas12.Business;
using Xmas12.Business.Config;
using Xmas12.Business.Pressure;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// Static helper with no state of its own; every member works on the controller that
    /// ServiceManager currently exposes.
    /// </summary>
    internal class ControllerConfigHelper
    {
        /// <summary>
        /// This is read again on each access, so the helpers always act on the controller
        /// ServiceManager holds at call time. Code below that uses ServiceManager.Controller
        /// directly reaches the same object.
        /// </summary>
        private static BaseController Controller { get => ServiceManager.Controller; }

        #region Common board feature Configuration
        internal static void LoadCommonBoardFeatureConfig()
        {
            // The same five fields read here are written back by SaveCommonBoardFeatureConfig, so
            // the two methods stay symmetric.
            IXVOTRA.ConfigCenter.Config.CommonBoardFeatureConfig config = MfrConfigManager.GetCommonBoardFeatureConfig();
            Controller.Feature.Medium = config.Medium;

            Controller.Feature.FrontDoor_CheckEnable = config.CheckFrontDoorEnable;
            // When front-door checking is enabled, the front-door manager is bound to the
            // controller; otherwise it is unbound. A reload therefore also switches the manager on
            // or off.
            if (Controller.Feature.FrontDoor_CheckEnable)
                FrontDoorManager.Instance.Initialize(ServiceManager.Controller);
            else
                FrontDoorManager.Instance.Uninitialize();

            Controller.Feature.NominalControlPressureLower = config.NominalControlPressureLower;
            Controller.Feature.NominalControlPressureUpper = config.NominalControlPressureUpper;
            Controller.Feature.NominalControlPressureUnit = config.NominalControlPressureUnit;

            // 计算真实的控压上下限（单位kP Abs）
            Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs = CalculateControlPressureLower_kPa_Abs();
            // Both calculations read the Nominal* values from Controller.Feature, so the three
            // assignments above must come first.
            Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs = CalculateControlPressureUpper_kPa_Abs();

            // A clone is edited and then assigned back through the Option setter, so the setter
            // sees one complete new value instead of two separate field changes.
            SetpointLimitsOption option = Controller.ControlOption.SetpointLimits.Option.Clone();
            // Subtracting the fixed 100 kPa turns the absolute supply range back into gauge
            // limits. For example, absolute bounds of 100 and 2200 become setpoint limits of 0 and
            // 2100 kPa.
            option.LowerLimit_kPa = Controller.Feature.PressureSupplyAbility_Lower_kPa_Abs - 100d;
            option.UpperLimit_kPa = Controller.Feature.PressureSupplyAbility_Upper_kPa_Abs - 100d;

            Controller.ControlOption.SetpointLimits.Option = option;
        }

        /// <summary>
        /// Returns the lower control pressure in absolute kPa as the larger of the nominal lower
        /// value and the board's supply floor, so the nominal value can only raise the floor.
        /// </summary>
        internal static double CalculateControlPressureLower_kPa_Abs()
        {
            IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig featureConfig = GetSpecialBoardFeatureConfig();
            // double.MinValue acts as the "no nominal value" sentinel. It cannot win the
            // comparison below, so the board's floor is used when the nominal value is NaN or has
            // no unit.
            double lowerSetpoint_kPa_abs = double.MinValue;

            if (!double.IsNaN(Controller.Feature.NominalControlPressureLower) &&
                (Unit)Controller.Feature.NominalControlPressureUnit != Unit.Empty)
            {
                // The nominal value is converted to kPa in its configured unit, then made absolute
                // by adding a fixed 100 kPa. A nominal 0 kPa becomes 100 kPa absolute.
                lowerSetpoint_kPa_abs = PressureUnit.ConverttoKPa(Controller.Feature.NominalControlPressureLower,
                    Controller.Feature.NominalControlPressureUnit) +
                    100d;
            }

            // Worked example: a nominal lower of 0 kPa gives 100. If the board floor is 95, the
            // result is 100. If the board floor is 150, the result is 150.
            return lowerSetpoint_kPa_abs.IsGreater(featureConfig.PressureSupplyAbility_Lower_kPa_Abs) ?
                lowerSetpoint_kPa_abs : featureConfig.PressureSupplyAbility_Lower_kPa_Abs;
        }

        /// <summary>
        /// Returns the upper control pressure in absolute kPa as the smaller of the nominal upper
        /// value and the board's supply ceiling, then widens it by 5% of its gauge part.
        /// </summary>
        internal static double CalculateControlPressureUpper_kPa_Abs()
        {
            IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig featureConfig = GetSpecialBoardFeatureConfig();
            // double.MaxValue is the "no nominal value" sentinel, so the board ceiling is used
            // when the nominal upper is NaN or the unit is Empty.
            double uppderSetpoint_kPa_abs = double.MaxValue;

            if (!double.IsNaN(Controller.Feature.NominalControlPressureUpper) &&
                (Unit)Controller.Feature.NominalControlPressureUnit != Unit.Empty)
            {
                uppderSetpoint_kPa_abs = PressureUnit.ConverttoKPa(Controller.Feature.NominalControlPressureUpper,
                    Controller.Feature.NominalControlPressureUnit) +
                    100d;
            }

            // Worked example: a nominal 2000 kPa gives 2100 absolute. With a board ceiling of
            // 3100, 2100 is kept. The extension then gives (2100 - 100) * 1.05 + 100 = 2200, which
            // LoadCommonBoardFeatureConfig turns into a 2100 kPa gauge upper limit.
            double uppderCtrl_kPa_abs = uppderSetpoint_kPa_abs.IsLess(
                featureConfig.PressureSupplyAbility_Upper_kPa_Abs) ? uppderSetpoint_kPa_abs :
                featureConfig.PressureSupplyAbility_Upper_kPa_Abs;

            // 上限扩展
            return ((uppderCtrl_kPa_abs - 100d) * 1.05 +
                100d);
        }

        /// <summary>
        /// Loads the current manufacturer config and overwrites only these fields, so any other
        /// settings in that config keep their stored values.
        /// </summary>
        internal static void SaveCommonBoardFeatureConfig()
        {
            IXVOTRA.ConfigCenter.Config.CommonBoardFeatureConfig config = MfrConfigManager.GetCommonBoardFeatureConfig();

            config.Medium = Controller.Feature.Medium;
            config.CheckFrontDoorEnable = Controller.Feature.FrontDoor_CheckEnable;

            config.NominalControlPressureLower = Controller.Feature.NominalControlPressureLower;
            config.NominalControlPressureUpper = Controller.Feature.NominalControlPressureUpper;
            config.NominalControlPressureUnit = Controller.Feature.NominalControlPressureUnit;

            MfrConfigManager.SetCommonBoardFeatureConfig(config);
        }

        /// <summary>
        /// Maps the live board category to its manufacturer feature config. Both limit calculations
        /// and LoadControlOptionConfig depend on this lookup.
        /// </summary>
        internal static IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig GetSpecialBoardFeatureConfig()
        {
            IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig config = null;

            // Any category not listed falls through to the default board config, so this always
            // returns whatever the chosen getter returns.
            switch (Controller.Board.Feature.BoardCategory)
            {
                case ControlBoardCategory.MPC_HP:
                    config = MfrConfigManager.GetHP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.MPC_MP:
                    config = MfrConfigManager.GetMP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.MPC_DP:
                    config = MfrConfigManager.GetDP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.MPC_LP:
                    config = MfrConfigManager.GetLP_BoardFeatureConfig();
                    break;
                case ControlBoardCategory.MPC_HPL:
                    config = MfrConfigManager.GetHPL_BoardFeatureConfig();
                    break;
                default:
                    config = MfrConfigManager.GetDefault_BoardFealtConfig();
                    break;
            }

            return config;
        }

        /// <summary>
        /// Uses the same category-to-config mapping as GetSpecialBoardFeatureConfig, but by file
        /// name. A new category has to be added to both switches, or it will read one file and
        /// write another.
        /// </summary>
        internal static void SaveSpecialBoardFealtConfig(IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig config)
        {
            switch (Controller.Board.Feature.BoardCategory)
            {
                case ControlBoardCategory.MPC_HP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.HP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.MPC_MP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.MP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.MPC_DP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.DP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.MPC_LP:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.LP_BoardFeatureConfig, config);
                    break;
                case ControlBoardCategory.MPC_HPL:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.HPL_BoardFeatureConfig, config);
                    break;
                default:
                    MfrConfigManager.SetSpecialBoardFealtConfig(Common.Enum.ConfigFileName.Default_BoardFeatureConfig, config);
                    break;
            }
        }

        #endregion

        #region Control options Configuration

        // load config into RAM for global use, avoiding to read frequently in future
        internal static void LoadControlOptionConfig()
        {
            // Every change in this method goes to a clone that is applied in one step by
            // SetControlOption at the end. The exceptions are the board range mode, height
            // correction and tare, which take effect as soon as they are set.
            ControlOption option = Controller.ControlOption.Clone();

            ControllerConfig controllerConfig = UserConfigManager.GetControllerConfig();
            IXVOTRA.ConfigCenter.Config.SpecialBoardFeatureConfig featureConfig = GetSpecialBoardFeatureConfig();

            option.PressureType = controllerConfig.PressureType;
            option.IsAutoZero = controllerConfig.IsAutoZero;
            option.AuxiliaryInfo = controllerConfig.AuxiliaryInfo;
            option.ControllerMode = controllerConfig.ControllerMode;

            // 将控制选项Normal/Direct自动调到另一个，方便ACS内部使用，不必频繁关注这两个菜单选项
            Controller.Board.RangeSelectionMode = controllerConfig.RangeSelectionMode == RangeSelectionMode.Manual ? RangeSelectionMode.Auto : RangeSelectionMode.Manual;

            // The option keeps the stored mode, while the board receives the opposite value set
            // just above. SaveControllerConfig persists the option's value.
            option.RangeSelectionMode = controllerConfig.RangeSelectionMode;

            option.ZeroPointCtrlStrategy = controllerConfig.ZeroPointCtrlStrategy;
            option.AutoVentPressurekPa = controllerConfig.VentPressure_kPa;

            SlewRateConfig controlSlewRateConfig = UserConfigManager.GetControllerSlewRateConfig();
            // SlewRateType 0 means "use maximum rate"; SaveSlewRateConfig writes 0 exactly when
            // MaxRateEnable is true. The custom rate is passed in both cases so it survives a
            // round trip.
            option.ControlSlewRateOption.Set(controlSlewRateConfig.SlewRateType == 0,
                controlSlewRateConfig.SlewRatekPaPerSeconds);
            // The ceiling always comes from the board's feature config, whatever the user stored.
            option.ControlSlewRateOption.MaxSlewRate_kPa_sec = featureConfig.ControlRateUpper_kPaPreSecond;

            SlewRateConfig ventSlewRateConfig = UserConfigManager.GetVentSlewRateConfig();
            // Vent slew rate follows the same 0 = maximum-rate encoding and the same board ceiling
            // as the control slew rate.
            option.VentSlewRateOption.Set(ventSlewRateConfig.SlewRateType == 0,
                ventSlewRateConfig.SlewRatekPaPerSeconds);
            option.VentSlewRateOption.MaxSlewRate_kPa_sec = featureConfig.ControlRateUpper_kPaPreSecond;

            // 基本稳定性
            Xmas12.Business.Config.StabilityConfig baseStabilityConfig = UserConfigManager.GetControllerStabilityConfig();
            option.StabilityOption.IsStabilityValueInPercent = baseStabilityConfig.IsStabilityValueInPercent;
            option.StabilityOption.StablilityToleranceByFSPercent = baseStabilityConfig.StabilityValueInPercent;
            // The stored stability value is converted from its saved unit to kPa.
            // SaveStabilityConfig always saves it in kPa, so a saved value reloads unchanged.
            double stablilityValue_kPa = PressureUnit.ConverttoKPa(
                baseStabilityConfig.StabilityValue, baseStabilityConfig.StabilityUnit as PressureUnit);
            option.StabilityOption.StablilityValuekPaInSingleSide = stablilityValue_kPa;
            option.StabilityOption.StabilityTimeSeconds = baseStabilityConfig.StabilityTimeSeconds;

            // 快速工作模式下重载的稳定性参数
            if (option.ControllerMode == Common.Enum.ControlWorkingPattern.Fast)
            {
                option.ControlSlewRateOption.Set(true, featureConfig.ControlRateUpper_kPaPreSecond);

                option.StabilityOption.IsStabilityValueInPercent = true;
                option.StabilityOption.StablilityToleranceByFSPercent = featureConfig.FastModeStabilityInPercent;
                option.StabilityOption.StabilityTimeSeconds = featureConfig.FastModeStabilitySeconds;
            }
            else if (option.ControllerMode == Common.Enum.ControlWorkingPattern.Standard)
            {
                option.ControlSlewRateOption.Set(true, featureConfig.ControlRateUpper_kPaPreSecond);

                option.StabilityOption.IsStabilityValueInPercent = true;
                option.StabilityOption.StablilityToleranceByFSPercent = featureConfig.StandardModeStabilityInPercent;
                option.StabilityOption.StabilityTimeSeconds = featureConfig.StandardModeStablilitySeconds;
            }

            TargetLimitConfig targetLimitConfig = UserConfigManager.GetControllerTargetLimitConfig();
            option.SetpointLimits.Enabled = targetLimitConfig.Enabled;
            // Target limits are stored as gauge kPa and applied as gauge, matching
            // SaveTargetLimitConfig.
            option.SetpointLimits.SetLowerValue(targetLimitConfig.Lrv_kPa_G, PressureType.Gauge);
            option.SetpointLimits.SetUpperValue(targetLimitConfig.Urv_kPa_G, PressureType.Gauge);

            // 校正参数            
            HeightCorrectionConfig heightCorrectionconfig = UserConfigManager.GetHeightCorrectionConfig();
            // Height correction goes straight to the board through ServiceManager rather than into
            // the cloned option.
            ServiceManager.SetBoardHeightCorrection(heightCorrectionconfig.Enable, heightCorrectionconfig.UnitsType, heightCorrectionconfig.Height,
                heightCorrectionconfig.Density, heightCorrectionconfig.Gravity, heightCorrectionconfig.TemperatureValue, heightCorrectionconfig.TemperatureUnit as TemperatureUnit);

            TareConfig tareConfig = UserConfigManager.GetTareConfig();
            // Tare is also applied to the board directly. SaveTareConfig stores the value in kPa.
            ServiceManager.SetBoardTare(tareConfig.Enable, tareConfig.TareValue, tareConfig.Unit as PressureUnit);

            VolumeOptionConfig volumeOptionConfig = UserConfigManager.GetVolumeOptionConfig();
            option.VolumeType = volumeOptionConfig.VolumeType;
            option.VolumeML_Fixed = volumeOptionConfig.VolumeML_Fixed;

            Controller.SetControlOption(option);
        }

        internal static void SaveControllerConfig()
        {
            // A fresh object is filled here instead of loading the stored one, so any
            // ControllerConfig field not copied below is saved with its default value.
            ControllerConfig controllerConfig = new ControllerConfig();
            ControlOption option = Controller.ControlOption;

            controllerConfig.ControllerMode = option.ControllerMode;
            controllerConfig.RangeSelectionMode = option.RangeSelectionMode;
            controllerConfig.PressureType = option.PressureType;

            controllerConfig.IsAutoZero = option.IsAutoZero;
            controllerConfig.AuxiliaryInfo = option.AuxiliaryInfo;
            controllerConfig.VentPressure_kPa = option.AutoVentPressurekPa;
            controllerConfig.ZeroPointCtrlStrategy = option.ZeroPointCtrlStrategy;

            UserConfigManager.SetControllerConfig(controllerConfig);
        }

        internal static void SaveSlewRateConfig()
        {
            SlewRateConfig config = new SlewRateConfig();
            ControlOption option = Controller.ControlOption;
            // Encodes the rate choice as the byte LoadControlOptionConfig expects: 0 when maximum
            // rate is enabled, 1 for a custom rate.
            config.SlewRateType = (byte)(option.ControlSlewRateOption.MaxRateEnable ? 0 : 1);
            config.SlewRatekPaPerSeconds = option.ControlSlewRateOption.CustomSlewRate_kPa_sec;

            UserConfigManager.SetControllerSlewRateConfig(config);
        }

        internal static void SaveVentSlewRateConfig()
        {
            SlewRateConfig config = new SlewRateConfig();
            ControlOption option = Controller.ControlOption;
            // Same encoding as SaveSlewRateConfig, applied to the vent slew-rate option.
            config.SlewRateType = (byte)(option.VentSlewRateOption.MaxRateEnable ? 0 : 1);
            config.SlewRatekPaPerSeconds = option.VentSlewRateOption.CustomSlewRate_kPa_sec;

            UserConfigManager.SetVentSlewRateConfig(config);
        }

        internal static void SaveTargetLimitConfig()
        {
            TargetLimitConfig config = new TargetLimitConfig();
            ControlOption option = Controller.ControlOption;
            config.Enabled = option.SetpointLimits.Enabled;
            // Limits are read back as gauge values because the load side sets them with
            // PressureType.Gauge.
            config.Lrv_kPa_G = option.SetpointLimits.GetLowerValue(PressureType.Gauge);
            config.Urv_kPa_G = option.SetpointLimits.GetUpperValue(PressureType.Gauge);

            UserConfigManager.SetControllerTargetLimitConfig(config);
        }

        internal static void SaveStabilityConfig()
        {
            Xmas12.Business.Config.StabilityConfig config = new Xmas12.Business.Config.StabilityConfig();
            ControlOption option = Controller.ControlOption;
            // Enable and the stability type are fixed here, not taken from the option. In Fast or
            // Standard mode the option holds the board overrides, so those are the values written.
            config.Enable = true;
            config.StabilityType = Xmas12.Business.ProcessFunctions.StabilityType.Standard;
            config.IsStabilityValueInPercent = option.StabilityOption.IsStabilityValueInPercent;
            config.StabilityValueInPercent = option.StabilityOption.StablilityToleranceByFSPercent;
            config.StabilityValue = option.StabilityOption.StablilityValuekPaInSingleSide;
            // The unit is always kPa because StablilityValuekPaInSingleSide is already in kPa.
            config.StabilityUnit = PressureUnit.kPa;
            config.StabilityTimeSeconds = option.StabilityOption.StabilityTimeSeconds;

            UserConfigManager.SetControllerStabilityConfig(config);
        }

        internal static void SaveHeightCorrectionConfig(IXVOTRA.NngComm.BusinessModel.Controller.NngHeightCorrection nngHeightCorrection)
        {
            // Starts from the stored config, so when the request disables correction, the previous
            // height, density, gravity and temperature are kept.
            HeightCorrectionConfig config = UserConfigManager.GetHeightCorrectionConfig();

            config.Enable = nngHeightCorrection.Enabled;
            if (config.Enable)
            {
                config.UnitsType = nngHeightCorrection.IsMetric ? Xmas12.Business.Config.UnitsType.si : Xmas12.Business.Config.UnitsType.uscustomary;
                config.Height = nngHeightCorrection.Height;
                config.Density = nngHeightCorrection.Density;
                config.Gravity = nngHeightCorrection.Gravity;

                // The incoming temperature is converted to Celsius, and the unit is stored as C,
                // so the file always holds Celsius.
                config.TemperatureValue = TemperatureUnit.ConvertToCelsius(
                    nngHeightCorrection.Temperature, Xmas12.Core.Units.GetUnitById(nngHeightCorrection.TemperatureUnitId) as TemperatureUnit);
                config.TemperatureUnit = TemperatureUnit.C;
            }

            UserConfigManager.SetHeightCorrectionConfig(config);
        }

        internal static void SaveTareConfig(IXVOTRA.NngComm.BusinessModel.Controller.NngTare nngTare)
        {
            // Starts from the stored tare config, so disabling tare keeps the last value and unit.
            TareConfig config = UserConfigManager.GetTareConfig();

            config.Enable = nngTare.Enabled;
            if (config.Enable)
            {
                // The tare is looked up by the request's unit id, converted to kPa, and stored
                // with unit kPa.
                config.TareValue = PressureUnit.ConverttoKPa(nngTare.TareValue, Xmas12.Core.Units.GetUnitById(nngTare.TareUnitId) as PressureUnit);
                config.Unit = PressureUnit.kPa;
            }

            UserConfigManager.SetTareConfig(config);
        }

        internal static void SaveVolumeOptionConfig()
        {
            // Only the volume type and fixed volume are overwritten; other stored fields are kept.
            VolumeOptionConfig config = UserConfigManager.GetVolumeOptionConfig();
            ControlOption option = Controller.ControlOption;

            config.VolumeType = option.VolumeType;
            // The fixed volume is stored as an int, so a fractional volume would be truncated
            // toward zero.
            config.VolumeML_Fixed = (int)option.VolumeML_Fixed;

            UserConfigManager.SetVolumeOptionConfig(config);
        }
        #endregion

        #region Range Selection configs
        /// <summary>
        /// Restores the saved range per module only when the live option is in Manual mode. It
        /// reads ControlOption, so LoadControlOptionConfig must have run first.
        /// </summary>
        internal static void LoadRangeSelectionConfig()
        {
            RangeSelectionConfig rangeConfig = UserConfigManager.GetRangeSelectionConfig();
            if (ServiceManager.Controller.ControlOption.RangeSelectionMode == IXVOTRA.Common.Enum.RangeSelectionMode.Manual)
            {
                // Liquid boards restore the high, low and first external module. Gas boards
                // restore only high and low. Offline modules are skipped and keep their current
                // range.
                if (Controller.Board.IsLiquidControl)
                {
                    if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                        SetPMRangeSelectionByLogicId(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH, rangeConfig.ManualMode_IPMH_LogicId);
                    if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPML.IsOnline)
                        SetPMRangeSelectionByLogicId(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPML, rangeConfig.ManualMode_IPML_LogicId);
                    if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IsExternalModuleOnline)
                        SetPMRangeSelectionByLogicId(IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0], rangeConfig.ManualMode_Ext_LogicId);
                }
                else
                {
                    if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                        SetPMRangeSelectionByLogicId(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH, rangeConfig.ManualMode_IPMH_LogicId);
                    if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                        SetPMRangeSelectionByLogicId(IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML, rangeConfig.ManualMode_IPML_LogicId);
                }

                // 程控模块选择
                RepMgr.SetRangeSelectedIndex(rangeConfig.CtrlModuleLogicId);
            }
        }

        /// <summary>
        /// 保存量程，程控选定情况
        /// </summary>
        /// <param name="ctrlModuleLogicId"></param>
        internal static void SaveRangeSlectionConfig(int ctrlModuleLogicId)
        {
            // Loads the stored config and overwrites ids only for online modules, so an offline
            // module keeps its previously saved id.
            RangeSelectionConfig rangeConfig = UserConfigManager.GetRangeSelectionConfig();
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                // The module's currently selected functional item is saved by its logical id,
                // which LoadRangeSelectionConfig later matches in SetPMRangeSelectionByLogicId.
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                    rangeConfig.ManualMode_IPMH_LogicId = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.Channel.SelectedFunctionalItem.LogicalId;
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPML.IsOnline)
                    rangeConfig.ManualMode_IPML_LogicId = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPML.Channel.SelectedFunctionalItem.LogicalId;
                if (IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IsExternalModuleOnline)
                    rangeConfig.ManualMode_Ext_LogicId = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0].Channel.SelectedFunctionalItem.LogicalId;
            }
            else
            {
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                    rangeConfig.ManualMode_IPMH_LogicId = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH.Channel.SelectedFunctionalItem.LogicalId;
                if (IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                    rangeConfig.ManualMode_IPML_LogicId = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML.Channel.SelectedFunctionalItem.LogicalId;
            }

            // 程控模块选择
            rangeConfig.CtrlModuleLogicId = ctrlModuleLogicId;

            // Unlike the load side, this saves regardless of the range selection mode.
            UserConfigManager.SetRangeSelectionConfig(rangeConfig);
        }

        /// <summary>
        /// Selects the module's range by logical id. If no range matches, for example after a
        /// module change, it falls back to the range with the largest URV.
        /// </summary>
        internal static void SetPMRangeSelectionByLogicId(Xmas12.Business.PressureModule.TelveriaPressureModule pm, int logicId)
        {
            // Exceptions are swallowed, so a failure on one module does not stop the caller from
            // restoring other modules or the control-module selection.
            try
            {
                // 试着选择上次掉电前的量程，
                // 如果工作模块没有选择到, 则选择该模块最大Urv量程上电
                PressureFunctionalItem item = pm.Channel.PressureFunctionalItems.FirstOrDefault(o => o.LogicalId == logicId);
                if (item != null)
                    pm.Channel.SetFunctionalItem(item);
                else
                {
                    // The fallback comes from ServiceManager and is passed to SetFunctionalItem
                    // without a null check. Any exception is swallowed below.
                    PressureFunctionalItem maxUrv = ServiceManager.GetMaxUrvPressureFunctionalItem(pm);
                    pm.Channel.SetFunctionalItem(maxUrv);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
