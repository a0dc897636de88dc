using IXVOTRA.BLL.Controller;
using IXVOTRA.Common.Enum;
using Xmas12.Core;
using Xmas12.Core.Switch;

namespace IXVOTRA.BLL.ExtInterface.Modes
{
    /// <summary>
    /// How an output of the extension interface is driven. Automatic modes are asked IsActive on
    /// every run of the interface; held modes keep the level that was set.
    /// </summary>
    public abstract class BaseRunningMode
    {
        protected BaseRunningMode(ExtendInterfaceRunningMode mode)
        {
            Mode = mode;
        }

        public ExtendInterfaceRunningMode Mode { get; }

        public virtual bool IsAutomatic => true;

        public abstract bool IsActive(BaseController controller);

        /// <summary>Gauge pressure in kPa of a kPa value read in the controller's pressure type.</summary>
        protected static double ToGauge_kPa(BaseController controller, double value_kPa)
            => controller.IsAbsolute ? value_kPa - controller.Board.GetAtmosphere_kPa_Abs() : value_kPa;
    }

    /// <summary>A mode whose level is set from outside (user, remote, reciprocation control).</summary>
    public abstract class HeldRunningMode : BaseRunningMode
    {
        protected HeldRunningMode(ExtendInterfaceRunningMode mode, SwitchStatus switchStatus) : base(mode)
        {
            SwitchStatus = switchStatus;
        }

        public SwitchStatus SwitchStatus { get; }

        public bool IsOnStatus => SwitchStatus == SwitchStatus.On;

        public override bool IsAutomatic => false;

        public override bool IsActive(BaseController controller) => IsOnStatus;
    }

    public class ManualRunningMode : HeldRunningMode
    {
        public ManualRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Manual, switchStatus) { }
    }

    public class RemoteControlRunningMode : HeldRunningMode
    {
        public RemoteControlRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.RemoteControl, switchStatus) { }
    }

    /// <summary>The liquid controller opens and closes the valve itself while reciprocating.</summary>
    public class ReciprocationControlMode : HeldRunningMode
    {
        public ReciprocationControlMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.ReciprocationControl, switchStatus) { }
    }

    /// <summary>CPS of a gas board: the separator's outlet is opened and closed by the user.</summary>
    public class GasLiquidSeparatorRunningMode : HeldRunningMode
    {
        public GasLiquidSeparatorRunningMode() : base(ExtendInterfaceRunningMode.GasLiquidSeparator, SwitchStatus.Off) { }
    }

    /// <summary>
    /// CPS of a liquid board: the return-to-zero valve may open while zero calibrating when the
    /// pressure is below the opened limit and, with a rate limit set, changes slower than it.
    /// </summary>
    public class ZeroReturnerRunningMode : BaseRunningMode
    {
        public ZeroReturnerRunningMode(ZeroReturnerOption option) : base(ExtendInterfaceRunningMode.ZeroReturner)
        {
            Option = option;
        }

        public ZeroReturnerOption Option { get; }

        public override bool IsActive(BaseController controller)
        {
            double p = ToGauge_kPa(controller, controller.PressurekPa);
            if (double.IsNaN(p) || p >= Option.OpenedLimitPressurekPa) return false;
            return Option.PressureChangeRateLimit_kPaPerSecond <= 0
                || Math.Abs(controller.Statistics.ChangeRate) <= Option.PressureChangeRateLimit_kPaPerSecond;
        }
    }

    /// <summary>On while the controller is in any of the selected states.</summary>
    public class StatusRunningMode : BaseRunningMode
    {
        public StatusRunningMode(SwitchStatus switchStatus) : base(ExtendInterfaceRunningMode.Status)
        {
            SwitchStatus = switchStatus;
        }

        public SwitchStatus SwitchStatus { get; }
        public bool IsControllingStatusSelected { get; set; }
        public bool IsMeasuringStatusSelected { get; set; }
        public bool IsVentingStatusSelected { get; set; }
        public bool IsStabledStatusSelected { get; set; }
        public bool IsUnStabledStatusSelected { get; set; }
        public bool IsOverrangedStatusSelected { get; set; }
        public bool IsVaccumSupplyPressureOverrangeSelected { get; set; }
        public bool IsPositiveSupplyPressureOverrangeSelected { get; set; }

        public override bool IsActive(BaseController c)
        {
            return (IsControllingStatusSelected && c.IsControlling)
                || (IsMeasuringStatusSelected && c.IsMeasuring)
                || (IsVentingStatusSelected && c.IsVenting)
                || (IsStabledStatusSelected && c.IsControlling && c.IsControlStable)
                || (IsUnStabledStatusSelected && c.IsControlling && !c.IsControlStable)
                || (IsOverrangedStatusSelected && c.IsOverRange)
                || (IsVaccumSupplyPressureOverrangeSelected && c.IsVaccumSupplyPressureOverRange)
                || (IsPositiveSupplyPressureOverrangeSelected && c.IsPositiveSupplyPressureOverRange);
        }
    }

    /// <summary>
    /// A switch without dead band on a process variable: pressed above the threshold (or below it).
    /// Pressure and target are taken as gauge + 100 kPa on a gauge controller, as the threshold is given.
    /// </summary>
    public class SwitchWithoutDeadbandRunningMode : BaseRunningMode
    {
        public SwitchWithoutDeadbandRunningMode(SwitchStatus switchStatus, ExtendInterfaceRefProcessVariable refProcessVariable, double threshold_kPa,
            bool isGreaterThanThresholdMeansPressed, bool isOutPuttingNormalPressureOption, bool isOutPuttingPositivePressureOption)
            : base(ExtendInterfaceRunningMode.SwitchWithouDeadband)
        {
            SwitchStatus = switchStatus;
            RefProcessVariable = refProcessVariable;
            Threshold_kPa = threshold_kPa;
            IsGreaterThanThresholdMeansPressed = isGreaterThanThresholdMeansPressed;
            IsOutPuttingNormalPressureOption = isOutPuttingNormalPressureOption;
            IsOutPuttingPositivePressureOption = isOutPuttingPositivePressureOption;
        }

        public SwitchStatus SwitchStatus { get; }
        public ExtendInterfaceRefProcessVariable RefProcessVariable { get; }
        public double Threshold_kPa { get; }
        public bool IsGreaterThanThresholdMeansPressed { get; }
        /// <summary>Also on while venting to normal pressure.</summary>
        public bool IsOutPuttingNormalPressureOption { get; }
        /// <summary>Also on while controlling to a positive gauge target.</summary>
        public bool IsOutPuttingPositivePressureOption { get; }

        public override bool IsActive(BaseController c)
        {
            double offset = c.IsAbsolute ? 0 : 100;
            double value = RefProcessVariable switch
            {
                ExtendInterfaceRefProcessVariable.Target => c.TargetPresssure_kPa + offset,
                ExtendInterfaceRefProcessVariable.Supply => c.Board.BoardLiveData.Supply_kPa,
                ExtendInterfaceRefProcessVariable.VSupply => c.Board.BoardLiveData.VSupply_kPa,
                _ => c.PressurekPa + offset,
            };
            bool pressed = IsGreaterThanThresholdMeansPressed ? value > Threshold_kPa : value < Threshold_kPa;
            return pressed
                || (IsOutPuttingNormalPressureOption && c.IsVenting)
                || (IsOutPuttingPositivePressureOption && c.IsControlling && ToGauge_kPa(c, c.TargetPresssure_kPa) > 0);
        }
    }

    /// <summary>Positive supply: on while controlling to a target above the atmosphere.</summary>
    public class PositiveSupplyRunningMode : BaseRunningMode
    {
        public PositiveSupplyRunningMode() : base(ExtendInterfaceRunningMode.PositiveSupply) { }

        public override bool IsActive(BaseController c) => c.IsControlling && ToGauge_kPa(c, c.TargetPresssure_kPa) > 0;
    }
}
