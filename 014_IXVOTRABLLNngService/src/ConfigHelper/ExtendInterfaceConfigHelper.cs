/*
 * Moves switch and extended-interface output settings between the stored user configuration and
 * the running controller. LoadExtendInterfaceConfig reads the CPS, DRV1, DRV2, DO1, DO2 and DO3
 * configs and forces some switch statuses on the CPS and DRV objects. It then turns each config
 * into a running mode through GetCPSByConfig, GetDRVByConfig or GetDOByConfig and registers that
 * mode under the channel's name. The switch methods copy only the board's SwitchCategory in either
 * direction. The reset method writes default objects to storage, and the running modes change only
 * when the load method runs again.
 */
namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    using IXVOTRA.BLL.Controller;
    using IXVOTRA.BLL.ExtInterface;
    using IXVOTRA.BLL.ExtInterface.Modes;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.ConfigCenter;
    using System;
    using Xmas12.Core;
    using Xmas12.Core.Switch;

    internal class ExtendInterfaceConfigHelper
    {
        /// <summary>
        /// 加载开关配置
        /// </summary>
        internal static void LoadSwitchConfig()
        {
            // Only SwitchCategory is taken from the stored object, and the call reads
            // ServiceManager.Controller.Board, so the controller must already exist when this
            // runs.
            var scofig = UserConfigManager.GetSwitchConfig();
            ServiceManager.Controller.Board.SwitchCategory = scofig.SwitchCategory;
        }

        /// <summary>
        /// 保存开关配置
        /// </summary>
        internal static void SaveSwitchConfig()
        {
            // The stored object is read first so that every field except SwitchCategory is written
            // back as it was; only the category comes from the board.
            var scofig = UserConfigManager.GetSwitchConfig();
            scofig.SwitchCategory = ServiceManager.Controller.Board.SwitchCategory;
            UserConfigManager.SetSwitchConfig(scofig);
        }

        /// <summary>
        /// 加载扩展接口配置
        /// </summary>
        internal static void LoadExtendInterfaceConfig()
        {
            var cpsconfig = UserConfigManager.GetCPSConfig();
            // 默认CPS就是开启的
            cpsconfig.CPSOutputParameter.SwitchStatus = SwitchStatus.Open;
            // The string is the channel key for the service, so each of the six calls in this
            // method registers or replaces the mode for one named output.
            ExtendInterfaceService.Instance.SetDORunningMode("CPS",
                GetCPSByConfig(cpsconfig));

            // The forced statuses are set before GetDRVByConfig runs, so the mode it builds uses
            // them. For example, VacuumPump output gets an Open switch, while RemoteControl and
            // ReciprocationControl get Close. PositiveSupply takes no status at all.
            var drv1 = UserConfigManager.GetDRVConfig(ConfigFileName.DRV1);
            // 预设一些不影响现有配置中已开启的开关DRV1 DRV2 DO1 DO2 DO3
            drv1.RemoteParameter.SwitchStatus = SwitchStatus.Close;
            drv1.VacuumPumpParameter.SwitchStatus = SwitchStatus.Open;
            drv1.PositiveSupplyParameter.SwitchStatus = SwitchStatus.Open;
            drv1.ReciprocationControlModeParameter.SwitchStatus = SwitchStatus.Close;
            ExtendInterfaceService.Instance.SetDORunningMode("DRV1",
                GetDRVByConfig(drv1));

            var drv2 = UserConfigManager.GetDRVConfig(ConfigFileName.DRV2);
            drv2.RemoteParameter.SwitchStatus = SwitchStatus.Close;
            drv2.VacuumPumpParameter.SwitchStatus = SwitchStatus.Open;
            drv2.PositiveSupplyParameter.SwitchStatus = SwitchStatus.Open;
            drv2.ReciprocationControlModeParameter.SwitchStatus = SwitchStatus.Close;
            ExtendInterfaceService.Instance.SetDORunningMode("DRV2",
                GetDRVByConfig(drv2));

            // The DO channels get no forced statuses, so their stored values pass through
            // unchanged.
            var do1 = UserConfigManager.GetDOConfig(ConfigFileName.DO1);
            ExtendInterfaceService.Instance.SetDORunningMode("DO1",
                GetDOByConfig(do1));

            var do2 = UserConfigManager.GetDOConfig(ConfigFileName.DO2);
            ExtendInterfaceService.Instance.SetDORunningMode("DO2",
                GetDOByConfig(do2));

            var do3 = UserConfigManager.GetDOConfig(ConfigFileName.DO3);
            ExtendInterfaceService.Instance.SetDORunningMode("DO3",
                GetDOByConfig(do3));
        }

        /// <summary>
        /// 获取CPS模式
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static BaseRunningMode GetCPSByConfig(ConfigCenter.Config.CPSConfig config)
        {
            BaseRunningMode mode = null;
            // Only CPSOutput picks an automatic mode. A liquid-control board gets a zero returner
            // with the default option for the controller's medium, and any other board gets a
            // gas-liquid separator. Every other output mode falls back to manual, using the stored
            // manual switch status.
            if (config.OutputMode == ExtendInterfaceOutputMode.CPSOutput)
            {
                if (ServiceManager.Controller.Board.IsLiquidControl)
                {
                    ZeroReturnerOption option = ZeroReturnerOption.GetDefaultOption(ServiceManager.Controller.Feature.Medium);
                    mode = new ZeroReturnerRunningMode(option);
                }
                else
                {
                    mode = new GasLiquidSeparatorRunningMode();
                }
            }
            else
            {
                mode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return mode;
        }

        /// <summary>
        /// 获取DRV模式从配置
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static BaseRunningMode GetDRVByConfig(ConfigCenter.Config.DRVConfig config)
        {
            BaseRunningMode mode = null;
            if (config.OutputMode == ExtendInterfaceOutputMode.VacuumPump)
            {
                PressureType pressureType = ServiceManager.Controller.PressureType;
                // The setpoint is kept in kPa. For gauge pressure, 100 is added, so a 20 kPa
                // setpoint becomes a 120 kPa threshold; any other pressure type uses the setpoint
                // as it is.
                double threshold = config.VacuumPumpParameter.Setpoint_kPa;
                if (pressureType == PressureType.Gauge)
                {
                    threshold += 100;
                }
                // With no deadband, the output is pressed whenever the pressure is above the
                // threshold and released once it is not. Both pressure output options are turned
                // off.
                mode = new SwitchWithoutDeadbandRunningMode(config.VacuumPumpParameter.SwitchStatus,
                    ExtendInterfaceRefProcessVariable.Pressure,
                    threshold,
                    isGreaterThanThresholdMeansPressed: true,
                    isOutPuttingNormalPressureOption: false,
                    isOutPuttingPositivePressureOption: false);
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.PositiveSupply)
            {
                mode = new PositiveSupplyRunningMode();
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.RemoteControl)
            {
                mode = new RemoteControlRunningMode(config.RemoteParameter.SwitchStatus);
            }
            else if (config.OutputMode == ExtendInterfaceOutputMode.ReciprocationControl)
            {
                mode = new ReciprocationControlMode(config.ReciprocationControlModeParameter.SwitchStatus);
            }
            else
            {
                // Any output mode not matched above, including unknown values, becomes manual with
                // the stored manual switch status.
                mode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return mode;
        }

        /// <summary>
        /// 获取DO模式从配置
        /// </summary>
        /// <param name="config"></param>
        internal static BaseRunningMode GetDOByConfig(ConfigCenter.Config.DOConfig config)
        {
            BaseRunningMode mode = null;
            if (config.OutputMode == ExtendInterfaceOutputMode.Status)
            {
                // Each flag is true only if its system status appears in SystemStatusOption. For
                // example, a list holding Control and Vent sets only the controlling and venting
                // flags, and an empty list leaves every flag false.
                mode = new StatusRunningMode(config.StatusModeParameter.SwitchStatus)
                {
                    IsControllingStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.Control),
                    IsMeasuringStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.Measure),
                    IsVentingStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.Vent),
                    IsStabledStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.Stabled),
                    IsUnStabledStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.UnStabled),
                    IsOverrangedStatusSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.OverRange),
                    IsVaccumSupplyPressureOverrangeSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.VaccumSupplyPressureOverrange),
                    IsPositiveSupplyPressureOverrangeSelected =
                    config.StatusModeParameter.SystemStatusOption.Contains(
                        ExtendInterfaceSystemStatus.PositiveSupplyPressureOverrange),
                };
            }
            else
            {
                mode = new ManualRunningMode(config.ManualParameter.SwitchStatus);
            }
            return mode;
        }

        /// <summary>
        /// 扩展接口配置重置
        /// </summary>
        internal static void ExtensionInterfaceConfigReset()
        {
            // Fresh default objects replace all six stored configs. Nothing here touches
            // ExtendInterfaceService or the board.
            var cpsconfig = new ConfigCenter.Config.CPSConfig();
            UserConfigManager.SetCPSConfig(cpsconfig);
            var drv1 = new ConfigCenter.Config.DRVConfig();
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV1, drv1);
            var drv2 = new ConfigCenter.Config.DRVConfig();
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, drv2);
            var do1 = new ConfigCenter.Config.DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO1, do1);
            var do2 = new ConfigCenter.Config.DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO2, do2);
            var do3 = new ConfigCenter.Config.DOConfig();
            UserConfigManager.SetDOConfig(ConfigFileName.DO3, do3);
        }
    }
}
