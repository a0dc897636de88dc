/*
 * Keeps one shared set of extension-interface outputs, keyed by interface type name. Every 200 ms
 * it runs each output's automatic mode against the controller given to Initialize. Each output
 * starts in a manual mode that is switched off. Nothing runs until Initialize creates the timer
 * and sets the controller. Suspend and Resume change IsSuspend and every output's IsAutoExecute
 * together.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using Xmas12.Core.Switch;
using Xmas12.Log;

namespace IXVOTRA.BLL.ExtInterface
{
    /// <summary>
    /// The extension interface: its outputs by name and a timer that runs their automatic modes
    /// against the controller. Suspend stops the automatic modes (interface test), Resume restarts them.
    /// </summary>
    public class ExtendInterfaceService
    {
        private const int ExecutePeriodMilliseconds = 200;
        private static readonly Lazy<ExtendInterfaceService> _LazyInstance = new(() => new ExtendInterfaceService());
        private readonly Dictionary<string, DOInterface> _DOs = new();
        private Timer? _Timer;
        private BaseController? _Controller;

        public static ExtendInterfaceService Instance => _LazyInstance.Value;

        private ExtendInterfaceService()
        {
            // Each output's Index is the numeric value of its ExtendInterfaceType, and its key is
            // the type name, which the CPSInterface, DRV1 and DRV2 lookups depend on.
            foreach (var type in new[] { ExtendInterfaceType.CPS, ExtendInterfaceType.DRV1, ExtendInterfaceType.DRV2, ExtendInterfaceType.DO1, ExtendInterfaceType.DO2, ExtendInterfaceType.DO3 })
                _DOs[type.ToString()] = new DOInterface((int)type, type.ToString(), new ManualRunningMode(SwitchStatus.Off));
        }

        public IReadOnlyDictionary<string, DOInterface> DOs => _DOs;

        public DOInterface CPSInterface => _DOs["CPS"];
        public DOInterface DRV1 => _DOs["DRV1"];
        public DOInterface DRV2 => _DOs["DRV2"];

        public bool IsSuspend { get; private set; }

        /// <summary>Runs the outputs against controller; cpsInterface replaces the CPS output when the board drives it.</summary>
        public void Initialize(BaseController controller, DOInterface? cpsInterface = null)
        {
            _Controller = controller;
            if (cpsInterface != null)
            {
                // A replacement CPS output takes on the current suspend state, so one handed in
                // while suspended stays idle until Resume.
                cpsInterface.IsAutoExecute = !IsSuspend;
                _DOs["CPS"] = cpsInterface;
            }
            // Only the first call creates the timer. Later calls just swap the controller and CPS
            // output, and the running timer reads the new ones on its next tick.
            _Timer ??= new Timer(_ => ExecuteAll(), null, ExecutePeriodMilliseconds, ExecutePeriodMilliseconds);
        }

        public bool SetDORunningMode(string name, BaseRunningMode runningMode)
        {
            // Returns false both for an unknown name and when the output rejects the mode, for
            // example a null mode.
            return _DOs.TryGetValue(name, out var output) && output.SetRunningMode(runningMode);
        }

        public void Suspend() => SetAutoExecute(false);

        public void Resume() => SetAutoExecute(true);

        private void SetAutoExecute(bool enabled)
        {
            IsSuspend = !enabled;
            foreach (var output in _DOs.Values)
                output.IsAutoExecute = enabled;
        }

        private void ExecuteAll()
        {
            var controller = _Controller;
            if (controller == null || IsSuspend) return;
            // The loop runs over a copy of the outputs, so it works on a fixed set even if
            // Initialize swaps the CPS output meanwhile. An exception from one output is logged
            // and the remaining outputs still run.
            foreach (var output in _DOs.Values.ToArray())
            {
                try
                {
                    output.Execute(controller);
                }
                catch (Exception ex)
                {
                    LogHelper.Error($"ExtendInterface {output.Name}: {ex}");
                }
            }
        }
    }
}
