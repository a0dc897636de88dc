using IXVOTRA.Common.Enum;

namespace IXVOTRA.Common
{
    /// <summary>
    /// 配置文件目录定义
    /// </summary>
    public class ConfigDefine
    {
        public const bool IsStartServiceWhenItIsNotIPC = true;

        /// <summary>
        /// true:连接本地地址的服务端  false:连接局域网服务端
        /// 在IPC模式下无效
        /// </summary>
        private const bool IsLocalService = true;
        private const string LocalServiceAddress = "127.0.0.1";
        private const string RemoteServiceAddress = "192.168.41.32";
        public const string MPCPath = "../MPC.exe";

        /* ------------------------Fix Address, Do Not Edit-----------------------------------*/
        private static readonly string ServiceAddress = IsLocalService ? LocalServiceAddress : RemoteServiceAddress;
        public static string ModulePubInprocURI = "inproc://ModulePubInprocURI";
        public static string ModulePubIpcURI = "ipc://./pipe/ModulePubIpcURI";
        public static string ModulePubTcpURI = "tcp://*:6001";

        public static string SystemPubInprocURI = "inproc://SystemPubInprocURI";
        public static string SystemPubIpcURI = "ipc://./pipe/SystemPubIpcURI";
        public static string SystemPubTcpURI = "tcp://*:6002";

        public static string RepIpcURI = "ipc://./pipe/RepIpcURI";
        public static string RepTcpURI = "tcp://*:6061";

        public static string ScPubIpcURI = "ipc://./pipe/ScPubIpcURI";
        public static string ScPubTcpURI = "tcp://*:6063";
        public static string ModuleSubInprocURI = "inproc://ModulePubInprocURI";
        public static string ModuleSubIpcURI = "ipc://./pipe/ModulePubIpcURI";
        public static string ModuleSubTcpURI = "tcp://" + ServiceAddress + ":6001";

        public static string SystemSubInprocURI = "inproc://SystemPubInprocURI";
        public static string SystemSubIpcURI = "ipc://./pipe/SystemPubIpcURI";
        public static string SystemSubTcpURI = "tcp://" + ServiceAddress + ":6002";

        public static string ReqIpcURI = "ipc://./pipe/RepIpcURI";
        public static string ReqTcpURI = "tcp://" + ServiceAddress + ":6061";

        public static string ScSubIpcURI = "ipc://./pipe/ScPubIpcURI";
        public static string ScSubTcpURI = "tcp://" + ServiceAddress + ":6063";

        public static string PressurePath = @"Config\PressurePath.json";

        public static string CurrentPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string ResourcesPath = Path.Combine(CurrentPath, "../../../resources");
        public static string ConfigPath = Path.Combine(CurrentPath, "../../../config");
        public static string ToolsPath = Path.Combine(CurrentPath, "../../../tools");

        public static string ConfigPath_Current = Path.Combine(ConfigPath, "Current");
        public static string ConfigPath_Backup = Path.Combine(ConfigPath, "Backup");
        public static string ConfigPath_Last = Path.Combine(ConfigPath, "Last");

        public const string ConfigFileSuffix = ".config";
        public const string ConfigBackupSuffix = ".MPCConfig";
        public const int ConfigBackupMaxNumber = 20;

        public const string Config_Directory_Mfr = "Mfr";
        public const string Config_Directory_User = "User";
        public static string Config_Directory_User_Default = Path.Combine(Config_Directory_User, "Default");
        public static string Config_Directory_User_Custom = Path.Combine(Config_Directory_User, "Custom");


        public const string Config_Directory_SystemService = "SystemService";
        public const string Config_Directory_Module = "Module";
        public const string Config_Directory_Controller = "Controller";
        public const string Config_directory_APP = "APP";
        public const string Config_Directory_BoardFeature = "BoardFeature";
        public const string Config_Directory_ExtensionInterface = "ExtensionInterface";
        public const string Config_Directory_Personalization = "Personalization";
        public const string Config_Directory_Communication = "Communication";
        public const string Config_Directory_Temp = "Temp";
        #region ConfigPath Define
        public static string ConfigPath_Current_Mfr = Path.Combine(ConfigPath_Current, Config_Directory_Mfr);
        public static string ConfigPath_Current_User_Default = Path.Combine(ConfigPath_Current, Config_Directory_User_Default);
        public static string ConfigPath_Current_User_Custom = Path.Combine(ConfigPath_Current, Config_Directory_User_Custom);
        public static object LockObj = new object();

        public static Dictionary<ConfigFileName, string> ConfigFileName_RelativePath = new Dictionary<ConfigFileName, string>()
        {
            {ConfigFileName.ProductInfo, Path.Combine("ProductInfo") },
            {ConfigFileName.Instruction, Path.Combine("Instruction") },
            {ConfigFileName.Personalization, Path.Combine(Config_Directory_Personalization, Config_Directory_Personalization)},
            {ConfigFileName.CustomPressureUnit, Path.Combine(Config_Directory_Personalization, "CustomPressureUnit")},
            {ConfigFileName.LAN, Path.Combine(Config_Directory_Communication, "LAN")},
            {ConfigFileName.WLAN, Path.Combine(Config_Directory_Communication, "WLAN")},
            {ConfigFileName.RS232, Path.Combine(Config_Directory_Communication, "RS232")},
            {ConfigFileName.Protocol, Path.Combine(Config_Directory_Communication, "Protocol")},
            {ConfigFileName.GPIB, Path.Combine(Config_Directory_Communication, "GPIB")},
            {ConfigFileName.SystemService, Path.Combine(Config_Directory_SystemService, Config_Directory_SystemService)},
            {ConfigFileName.ModuleCalibrationRemind, Path.Combine(Config_Directory_SystemService, "ModuleCalibrationRemind")},
            {ConfigFileName.Controller, Path.Combine(Config_Directory_Controller, Config_Directory_Controller)},
            {ConfigFileName.RangeSelection, Path.Combine(Config_Directory_Controller, "RangeSelection")},
            {ConfigFileName.AutoStep, Path.Combine("APP", "AutoStep")},
            {ConfigFileName.CommonBoardFeature, Path.Combine(Config_Directory_BoardFeature, "CommonBoardFeature")},
            {ConfigFileName.Default_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "Default_BoardFeatureConfig")},
            {ConfigFileName.HP_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "HP_BoardFeatureConfig")},
            {ConfigFileName.MP_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "MP_BoardFeatureConfig")},
            {ConfigFileName.DP_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "DP_BoardFeatureConfig")},
            {ConfigFileName.LP_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "LP_BoardFeatureConfig")},
            {ConfigFileName.HPL_BoardFeatureConfig, Path.Combine(Config_Directory_BoardFeature, "HPL_BoardFeatureConfig")},
            {ConfigFileName.CPS, Path.Combine(Config_Directory_ExtensionInterface, "CPS") },
            {ConfigFileName.DRV1, Path.Combine(Config_Directory_ExtensionInterface, "DRV1") },
            {ConfigFileName.DRV2, Path.Combine(Config_Directory_ExtensionInterface, "DRV2") },
            {ConfigFileName.DO1, Path.Combine(Config_Directory_ExtensionInterface, "DO1") },
            {ConfigFileName.DO2, Path.Combine(Config_Directory_ExtensionInterface, "DO2") },
            {ConfigFileName.DO3, Path.Combine(Config_Directory_ExtensionInterface, "DO3") },
            {ConfigFileName.Switch, Path.Combine(Config_Directory_ExtensionInterface, "Switch") },

        };
        #endregion



        public static readonly string DataFileSuffix = ".data";
        public static readonly string DataDirectory_Mfr = "Mfr";
        public static readonly string DataDirectory_User = "User";
        public static readonly string DataDirectory_CalibrationRecord = "CalibrationRecord";
        public static readonly string DataDirectory_CalibrationRecordModule = "Module";
        public static readonly string DataDirectory_CalibrationRecordPressureSource = "PressureSource";
        public static readonly string DataDirectory_CalibrationRecordSelf = "Self";
        public static readonly string CurrentDataPath = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DataRootPath = Path.Combine(CurrentDataPath, "../../../Data");
        public static readonly string DataPath_SystemStatus = Path.Combine(DataRootPath, "SystemStatus");
        public static readonly string DataPath_DB = Path.Combine(DataRootPath, "DB");

        public static Dictionary<DataFileName, string> DataFilePath_Map = new Dictionary<DataFileName, string>()
        {
            {DataFileName.Accumulator, Path.Combine(DataPath_SystemStatus)},
        };
        public static bool DiagnosisTest = false;
        public static byte[] DiagnosisTestExceptionBytes = new byte[6];

        public static string ScreenCheckPath = ToolsPath + "\\ScreenCheck";

        public static string LogoDirectory = Path.Combine(ResourcesPath, "Logo");
        public static string LogoFileSuffix = ".jpg";

        /// <summary>
        /// 背景文件夹（WIN10）
        /// </summary>
        public static string BackgroundDirectory_V1 = "C:\\\\Windows\\\\System32\\\\oobe\\\\info\\\\backgrounds";

        /// <summary>
        /// 背景文件夹（WIN11）
        /// </summary>
        public static string BackgroundDirectory_V2 = "C:\\Windows\\System32";

        public static string BackgroundFileName_V1 = "backgroundDefault";
        public static string BackgroundFileName_V2 = "logo";

        public const string SystemResourcePath = @"..\..\..\resources";
        public const string SystemLanguagePath = @"resources\languages";
        public const string SystemFontPath = @"resources\fonts";
        public const string SystemInputtingMethodPath = @"..\..\..\resources\ime";
        public const string SystemConfigPath = @"..\..\..\resources\ui";


        public const string DiagnosisRootPath = "..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\";
        public const string UserDiagnosisPath = DiagnosisRootPath + @"\users";
        public const string FactoryDiagnosisPath = DiagnosisRootPath + @"\factorys";

        public const string UserLogPath = @"..\..\..\";

        /// <summary>
        /// 用户配置路径
        /// </summary>
        public const string UserConfigPath = @"..\..\..\config\ui";

        /// <summary>
        /// 用户自定义语言路径
        /// </summary>
        public const string CustomLanguagePath = @"..\..\..\config\ui\languages";

        /// <summary>
        /// 用户自定义字体路径
        /// </summary>
        public const string CustomFontPath = @"..\..\..\config\ui\fonts";
    }
}
