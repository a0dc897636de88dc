using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Xmas12.Business.Config;
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Core;
using Xmas12.Diagnosis;
using Xmas12.OS.USB;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// What the request handlers and publishers share: the running controller, the step and
    /// calibration state, the confirmed diagnosis codes and the attached GPIB adapters.
    /// </summary>
    internal static class ServiceManager
    {
        /// <summary>The controller of the board that answered at start (liquid or gas).</summary>
        internal static BaseController Controller { get; set; }

        internal static ManualStepManager ManualStep { get; set; }
        internal static bool IsAutoStepRunning { get; set; }

        internal static bool IsHomeScreen { get; set; }
        internal static bool IsScreenLocked { get; set; }

        /// <summary>Guards GPIBDeviceList between the USB watcher and the publisher.</summary>
        internal static readonly object Lockobj = new object();
        internal static List<UsbGPIBDevice> GPIBDeviceList { get; } = new List<UsbGPIBDevice>();

        /// <summary>Important diagnoses held until the client confirms them, by error code.</summary>
        internal static Dictionary<int, XException> ExceptionDictionary { get; } = new Dictionary<int, XException>();
        /// <summary>Error codes the client has confirmed.</summary>
        internal static List<int> IgnoreDiagnosisCode { get; } = new List<int>();

        #region Calibration in progress
        internal static PressureFunctionalItem CalibrationPFItem { get; set; }
        internal static PressureType CalibrationBeforePType { get; set; } = PressureType.Unknown;
        internal static BoardPMType CalibrationPMType { get; set; } = BoardPMType.Unknown;
        #endregion

        #region Start-up
        internal class SystemRunningInfo
        {
            public int PowerOnSeflTestProgress { get; set; }
        }

        /// <summary>Filled by the start-up while it runs the power-on self test.</summary>
        internal static SystemRunningInfo SystemInfo { get; } = new SystemRunningInfo();

        internal static SystemRunningInfo DelGetSystemInfo() => SystemInfo;
        #endregion

        #region Pressure modules
        /// <summary>The module a board module type names (ModuleIndex is its number); null when the board has none.</summary>
        internal static TelveriaPressureModule GetPressureModuleByModuleIndex(int moduleIndex)
        {
            var board = Controller?.Board;
            if (board == null)
                return null;
            var gas = board as GasControlBoard;
            switch ((BoardPMType)moduleIndex)
            {
                case BoardPMType.Controlling: return board.ControllingModule;
                case BoardPMType.PMH: return board.InternalModules.ElementAtOrDefault(0);
                case BoardPMType.PML: return board.InternalModules.ElementAtOrDefault(1);
                case BoardPMType.ExtA: return board.ExternalModules.ElementAtOrDefault(0);
                case BoardPMType.ExtB: return board.ExternalModules.ElementAtOrDefault(1);
                case BoardPMType.ATM: return gas != null ? gas.OuterBPM : board.ATMRefModule;
                case BoardPMType.BPM: return gas?.InnerBPM;
                default: return null;
            }
        }

        /// <summary>The module type under which a module is reached; the controlling module is named by its place.</summary>
        internal static BoardPMType GetBoardPMTypeByPM(PressureModule pm)
        {
            foreach (var type in new[] { BoardPMType.PMH, BoardPMType.PML, BoardPMType.ExtA, BoardPMType.ExtB, BoardPMType.ATM, BoardPMType.BPM })
            {
                if (pm != null && ReferenceEquals(GetPressureModuleByModuleIndex((int)type), pm))
                    return type;
            }
            return BoardPMType.Unknown;
        }

        internal static PressureFunctionalItem GetMaxUrvPressureFunctionalItem(TelveriaPressureModule pm) =>
            pm.Channel.PressureFunctionalItems.OrderByDescending(o => o.InnerRange.URV_kPa).FirstOrDefault();

        private static IEnumerable<PressureFunctionalItem> AllFunctionalItems()
        {
            var board = Controller.Board;
            return board.InternalModules.Concat(board.ExternalModules).Where(o => o != null)
                .SelectMany(o => o.Channel.PressureFunctionalItems);
        }

        /// <summary>Applies a tare to the readings of every module's ranges; the value is kept in kPa.</summary>
        internal static void SetBoardTare(bool enable, double tareValue, PressureUnit unit)
        {
            var config = new TareConfig { Enable = enable, TareValue = PressureUnit.ConverttoKPa(tareValue, unit ?? PressureUnit.kPa) };
            foreach (var item in AllFunctionalItems())
                item.FuncMgr.configHelper.SetTareConfig(config);
        }

        /// <summary>Applies a head-height correction to every module's ranges; the temperature is kept in Celsius.</summary>
        internal static void SetBoardHeightCorrection(bool enable, UnitsType unitsType, double height, double density, double gravity,
            double temperature, TemperatureUnit temperatureUnit)
        {
            var config = new HeightCorrectionConfig
            {
                Enable = enable,
                UnitsType = unitsType,
                Height = height,
                Density = density,
                Gravity = gravity,
                TemperatureValue = temperatureUnit == null ? temperature : TemperatureUnit.ConvertToCelsius(temperature, temperatureUnit),
                TemperatureUnit = TemperatureUnit.C,
            };
            bool isGas = !Controller.Board.IsLiquidControl;
            foreach (var item in AllFunctionalItems())
                item.FuncMgr.configHelper.SetHeightCorrectionConfig(config, isGas);
        }
        #endregion

        /// <summary>The built-in pressure units followed by the user's custom ones.</summary>
        internal static PressureUnit[] GetAllPUnitCollection() => PressureUnit.GetDefaultUnits(true);

        #region Gas supply display
        /// <summary>Decimals that show the positive supply limit with six digits in the controller's unit.</summary>
        internal static int GetGasS1Decimals() => GetSupplyDecimals(Controller.Board.Feature.PressureSupplyAbility_Upper_kPa_Abs);

        /// <summary>Decimals that show the vacuum supply limit with six digits in the controller's unit.</summary>
        internal static int GetGasS2Decimals() => GetSupplyDecimals(Controller.Board.Feature.PressureSupplyAbility_Lower_kPa_Abs);

        private static int GetSupplyDecimals(double limit_kPa)
        {
            var value = Math.Abs(PressureUnit.ConvertFromKPa(limit_kPa, Controller.PressureUnit));
            int integerDigits = value < 1 ? 1 : (int)Math.Floor(Math.Log10(value)) + 1;
            return Math.Max(0, Math.Min(6, 6 - integerDigits));
        }
        #endregion

        #region Start-up logo
        /// <summary>The logo shown at start; SetBgLogo copies the chosen logo over it.</summary>
        internal static string GetSystemLogoFile() => Path.Combine(ConfigDefine.ResourcesPath, "SystemLogo" + ConfigDefine.LogoFileSuffix);

        /// <summary>The name of the logo whose file holds the same bytes as the start logo; empty when none does.</summary>
        internal static string GetSystemLogeMatchedName()
        {
            var systemLogo = GetSystemLogoFile();
            if (!File.Exists(systemLogo) || !Directory.Exists(ConfigDefine.LogoDirectory))
                return string.Empty;
            var bytes = File.ReadAllBytes(systemLogo);
            var match = Directory.GetFiles(ConfigDefine.LogoDirectory, "*" + ConfigDefine.LogoFileSuffix)
                .FirstOrDefault(o => File.ReadAllBytes(o).SequenceEqual(bytes));
            return match == null ? string.Empty : Path.GetFileNameWithoutExtension(match);
        }
        #endregion
    }
}
