using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface.Modes;
using Xmas12.Platform.Aaeon;

namespace IXVOTRA.BLL.ExtInterface
{
    /// <summary>
    /// One digital output of the extension interface (CPS, DRV1, DRV2, DO1..DO3). Its running mode
    /// decides the level: held modes keep what is set, automatic modes follow the controller on Execute.
    /// </summary>
    public class DOInterface
    {
        public DOInterface(int index, string name, BaseRunningMode runningMode)
        {
            Index = index;
            Name = name;
            RunningMode = runningMode;
        }

        /// <summary>Output line on the panel PC; negative when the board drives the output.</summary>
        public int Index { get; }

        public string Name { get; }

        public BaseRunningMode RunningMode { get; private set; }

        /// <summary>False while the extension interface is suspended (interface test).</summary>
        public bool IsAutoExecute { get; set; } = true;

        public bool IsOn => GetStatus();

        public virtual bool GetStatus() => DigitalOutputs.Get(Index);

        public virtual bool SetStatus(bool isOn) => DigitalOutputs.Set(Index, isOn);

        /// <summary>A manual mode puts the output to its switch status at once.</summary>
        public virtual bool SetRunningMode(BaseRunningMode runningMode)
        {
            if (runningMode == null) return false;
            RunningMode = runningMode;
            if (runningMode is ManualRunningMode manual)
                return SetStatus(manual.IsOnStatus);
            return true;
        }

        public virtual void Execute(BaseController controller)
        {
            if (!IsAutoExecute || controller == null || RunningMode == null || !RunningMode.IsAutomatic) return;
            bool on = RunningMode.IsActive(controller);
            if (on != IsOn) SetStatus(on);
        }
    }
}
