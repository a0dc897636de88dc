/*
 * Runs the service process: logging, exit watcher, settings, the request service, then the control
 * board. It polls the board once a second until it reports its versions, builds the liquid or gas
 * controller from the firmware category, applies the stored configs, registers the same loading
 * for restores, starts the publishers and the power-on diagnosis, and blocks until exit. Progress
 * goes 10, 30 and 50 before the diagnosis carries it on from 50 to 100.
 */
using System;
using System.Linq;
using System.Threading;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.ConfigCenter;
using Xmas12.Core;
using Xmas12.Log;
using Xmas12.OS;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// MPC.BLL: answers requests, connects the control board on COM3, loads its settings, runs the
    /// power-on self test and publishes live data until the launcher asks it to exit.
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent _Exit = new ManualResetEvent(false);

        private static void Main()
        {
            try
            {
                // A logging setup failure is swallowed so the service still starts.
                LogHelper.CreateConfigFileLogger("nlog.config");
            }
            catch { }
            // The watcher only sets the event; both the board retry loop and the final wait watch
            // it.
            new ApplicationExitWatcher("MPC.BLL").Start(() => _Exit.Set());

            MfrConfigManager.LoadProduct();
            UserConfigManager.LoadUser();
            // The front end asks for the self-test progress while the board is still starting.
            RepService.Entity.InitializeService();

            string crcCheck, buildTime;
            XVersion firmwareVersion, hardwareVersion;
            while (!ControlBoard.GetVersions(out firmwareVersion, out hardwareVersion, out crcCheck, out buildTime))
            {
                LogHelper.Warn("The control board on {0} does not answer", ControlBoard.COMPortName);
                // An exit request during the retry returns from Main directly, without the
                // Environment.Exit call at the end.
                if (_Exit.WaitOne(1000))
                    return;
            }
            SetProgress(10);

            // Only the HPL board controls liquid; the other categories are gas boards.
            BaseController controller = ControlBoardFeature.ParseCategory(firmwareVersion) == ControlBoardCategory.MPC_HPL
                ? new LiquidController(firmwareVersion, hardwareVersion)
                : new GasController(firmwareVersion, hardwareVersion);
            ControlBoardFeature.SetFirmwareMoreInfo(controller.Feature, crcCheck, buildTime);
            ServiceManager.Controller = controller;
            // A failed initialize is only logged; start-up continues with the same controller.
            if (!controller.Initialize(ModuleConfigHelper.PressureModuleConfigLoading))
                LogHelper.Error("The controller did not initialize");
            SetProgress(30);

            ControllerConfigHelper.LoadCommonBoardFeatureConfig();
            ControllerConfigHelper.LoadControlOptionConfig();
            ControllerConfigHelper.LoadRangeSelectionConfig();
            // The cast cannot fail because this method only builds a LiquidController or a
            // GasController.
            ExtendInterfaceService.Instance.Initialize(controller, controller is LiquidController liquid
                ? new ZeroReturnerInterface(liquid)
                : new GasLiquidSeparatorInterface((GasController)controller));
            ExtendInterfaceConfigHelper.LoadSwitchConfig();
            ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
            ManualStepConfigHelper.LoadManualStepConfig();
            AutoStepConfigHelper.LoadAutoStepConfig();
            PersonalizationConfigHelper.LoadingPersonalizationConfig();
            // A restore or factory reset applies what it reloads as the start does.
            ConfigBackupHelper.Reloaded = () =>
            {
                var board = controller.Board;
                // Only online modules are reloaded; the null check with ?. also skips an absent
                // ATM reference module.
                foreach (var pm in board.InternalModules.Concat(board.ExternalModules).Append(board.ATMRefModule).Where(o => o?.IsOnline == true))
                    ModuleConfigHelper.PressureModuleConfigLoading(pm, board);
                ControllerConfigHelper.LoadCommonBoardFeatureConfig();
                ControllerConfigHelper.LoadControlOptionConfig();
                ControllerConfigHelper.LoadRangeSelectionConfig();
                ExtendInterfaceConfigHelper.LoadSwitchConfig();
                ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
                ManualStepConfigHelper.LoadManualStepConfig();
                AutoStepConfigHelper.LoadAutoStepConfig();
                PersonalizationConfigHelper.LoadingPersonalizationConfig();
            };
            SetProgress(50);

            ControllerPubService.Entity.InitializeService();
            SystemPubService.Entity.InitializeService();
            ScreenCheckPubService.Entity.InitializeService();
            controller.StartPowerOnDiagnosis(SetProgress, 50, 100, 120000);

            _Exit.WaitOne();
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns the value it stores, which lets it be passed as the progress callback to
        /// StartPowerOnDiagnosis.
        /// </summary>
        private static int SetProgress(int progress) => ServiceManager.SystemInfo.PowerOnSeflTestProgress = progress;
    }
}
