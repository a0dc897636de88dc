namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The page a settings tile (ShowSetting) opens; each settings view model switches on it.
    /// </summary>
    public enum SettingPageCommand
    {
        OpenControlSetting,
        OpenMeasureSetting,
        OpenCommuncationSetting,
        OpenSystemService,
        OpenPersonalization,
        OpenExpansionInterface,
        OpenProductInformation,
        OpenMaintenance,
        OpenMaintenance_DiagnoseTest,
        OpenMaintenance_More,
        MaintenancePressureRelief,
        PistonMaintenance,
        OpenAccumulatorInflation,
        OpenDateTime,
        Display,
        OpenSound,
        OpenLanguage,
        SystemUnit,
        CustomPressureUnit,
        UnitCollectionConfig,
        VelocityUnit,
        TemperatureUnit,
        OpenNetwork1,
        OpenNetwork2,
        OpenRS232,
        OpenCommunicationProtocol,
        OpenWiFi,
        OpenBluetooth,
        OpenIEEE488,
        OpenCloudService,
        OpenSystemCalibration,
        OpenSystemCalibration_PressureModuleCalibration,
        OpenSystemCalibration_LiquidSourceModuleCalibration,
        OpenSystemCalibration_ValvesSelfCalibration,
        OpenSystemCalibration_CalibrationRecord,
        OpenSystemCalibration_CalibrationRecord_PressureModule,
        OpenSystemCalibration_CalibrationRecord_LiquidSource,
        OpenSystemCalibration_CalibrationRecord_SelfCalibration,
        OpenSystemCalibration_CalibrationOverdueRemind,
        OpenAdvancedConfiguration,
        OpenRestoreFactory,
        OpenFirmwareUpdate,
        OpenConfigurationManagement,
        OpenBatteryManagement,
        OpenAutoStepTest,
        OpenPressureSwitchTest,
        OpenPressureUnitConversion,
        OpenPressureLeakTest,
        BasicInfoHost,
        BasicInfoControlBoard,
        BasicInfoPMH,
        BasicInfoPML,
        BasicInfoBaro,
        BasicInfoEdit,
        ConfigAuthorization,
        ConfigFileEdit,
        ControlParameterEdit,
        RemoteDesktopSharing,
        ScreenTest,
    }

    /// <summary>What a tap on a saved pressure switch test does.</summary>
    public enum PressureSwitchOperateMode { Browse, Delete, Export }

    /// <summary>What a tap on a saved configuration backup does.</summary>
    public enum BackupConfigOperateMode { Browse, Restore, Delete, Export, Import }

    /// <summary>Which configuration the browse window shows.</summary>
    public enum ConfigType { CurrentConfig, LastConfig, BackupConfig }

    /// <summary>State of the pressure switch test on the board.</summary>
    public enum SWTestBoardState { Stop, Running, Vent }

    /// <summary>Direction in which the switch acts; Rising is the increasing direction.</summary>
    public enum SwitchActionTypeByValue
    {
        OnAtSetpointByIncreasing,
        OnAtSetpointByDecreasing,
        Rising = OnAtSetpointByIncreasing,
    }

    /// <summary>Stage of a running pressure leak test.</summary>
    public enum PressureLeakTestRunningState { Prepare, Waiting, Testing, Complete, Stop }

    /// <summary>Number of calibration points of a multipoint calibration.</summary>
    public enum CalibrationPointMode { OnePointCal = 1, TwoPointsCal = 2, FivePointsCal = 5 }

    /// <summary>Units of the head height correction.</summary>
    public enum SystemOfUnit { MetricSystem, ImperialSystem }

    /// <summary>Kind of package in an upgrade file.</summary>
    public enum UpgradePackageType { Software, Firmware }

    /// <summary>Step of the piston maintenance test.</summary>
    public enum PistonMaintenanceTestState { None, ForwardPush, ReversePush, BoosterReturn, Vent, SetVent }
}
