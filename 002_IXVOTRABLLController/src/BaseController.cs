/*
 * Common base for pressure controllers. It exposes a control board's state as pressure readings,
 * targets and status, and turns user requests into board commands. A derived class supplies the
 * Board, and nearly every member reads through it, while the board's selected controlling function
 * item decides unit, digits and the current value. SetControl, SetVent, SetMeasure and the
 * IOutputable members all end in Board calls built from the shared ControlOption. The
 * setpoint-range calculation combines the item's range, the board's supply ability, atmosphere,
 * height and tare correction, and optional setpoint limits.
 */
using System.ComponentModel;
using static Xmas12.Core.UnitComponent;
using Xmas12.Business.Output;
using Xmas12.DotNetEx;
using Xmas12.Comm;
using IXVOTRA.BLL.Controller.Calculator;
using Xmas12.Business.Pressure;
using Xmas12.Business;
using Xmas12.Business.PressureModule;
using Xmas12.Core;
using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller.Board;
using Xmas12.Log;
using Xmas12.Business.ProcessFunctions;
using IXVOTRA.Common;
using static IXVOTRA.BLL.Controller.Calculator.SetpointRangeCalculator;

namespace IXVOTRA.BLL.Controller {

    public abstract class BaseController : IOutputable {
        /// <summary>
        /// Derived classes fill this list; outside code sees only the read-only view.
        /// </summary>
        protected readonly List<PressureFunctionalItem> _ControlableFuncItems = new();
        public IReadOnlyList<PressureFunctionalItem> ControlableFuncItems => _ControlableFuncItems; //output

        public TPressureRange SelectedRange => SelectedControllingFuncItem.PRange;
        /// <summary>
        /// Every member tied to the selected item reads the board's current controlling function
        /// item, so all of them follow the board when it switches item.
        /// </summary>
        public PressureFunctionalItem SelectedControllingFuncItem => Board.ControllingFunctionItem;
        public TPressureRange AutoRange { get; protected set; } = TPressureRange.Empty;

        public abstract ControlBoard Board { get; }

        public abstract bool Initialize(Action<PressureModule, ControlBoard> pressureModuleConfigLoadingHandle);
        public abstract bool UnInitialize();
        public abstract bool SetControlOption(ControlOption ctrlOption);

        PressureFunctionalItem _ATMRefFuncItem = PressureFunctionalItem.Empty;
        public PressureFunctionalItem ATMRefFuncItem {
            get => _ATMRefFuncItem;
            protected set => _ATMRefFuncItem = value;
        }
        /// <summary>
        /// Created on the first read of Statistics, with kPa as its unit.
        /// </summary>
        public Lazy<Statistics> _LazyStatistics = new Lazy<Statistics>(() => new Statistics(PressureUnit.kPa));

        /// <summary>
        /// Board is read here, before the derived constructor body runs, so a derived Board getter
        /// must already return a usable board at this point. ControlOption is built from the
        /// feature set just assigned, which is why these two calls come in this order.
        /// </summary>
        protected BaseController(XVersion firmwareVersion, XVersion hardwareVersion) {
            Board.SetFeature(firmwareVersion, hardwareVersion);
            ControlOption = new ControlOption(Board.Feature);
        }

        public XVersion FirmwareVersion => Board.FirmwareVersion;
        public XVersion HardwareVersion => Board.HardwareVersion;
        public string ProductID {
            get {
                // The substring tests run in order. MPC-HPL is checked before MPC-HP because any
                // category containing MPC-HPL also contains MPC-HP and would otherwise map to
                // P25e. When nothing matches, the result is P25x.
                if (FirmwareVersion.Category.Contains("APC-HPL") || FirmwareVersion.Category.Contains("MPC-HPL")) return "P25a";
                else if (FirmwareVersion.Category.Contains("MPC-DP")) return "P25b";
                else if (FirmwareVersion.Category.Contains("MPC-LP")) return "P25c";
                else if (FirmwareVersion.Category.Contains("MPC-MP")) return "P25d";
                else if (FirmwareVersion.Category.Contains("MPC-HP")) return "P25e";
                else return "P25x";
            }
            // Assignments are ignored; the value always comes from the firmware category.
            private set { }
        }
        #region PressureExpressions

        public double TargetPresssure_kPa {
            get {
                return Board.TargetParams.NominalTargetPressure_kPa;
            }
        }
        public double TargetPressure {
            get {
                // The board keeps the target in kPa, and this shows it in the selected item's
                // unit.
                return PressureUnit.ConvertFromKPa(TargetPresssure_kPa, PressureUnit);
            }
        }
        public string TargetPressureText => TargetPressure.ToString(Decimals, true);

        /// <summary>
        /// With no selected item, the fallbacks are 6 digits, 7 max digits, 3 decimals and NaN for
        /// the pressure.
        /// </summary>
        public int Digits => SelectedControllingFuncItem == null ? 6 : SelectedControllingFuncItem.Digits;
        public int MaxDigits => SelectedControllingFuncItem == null ? 7 : SelectedControllingFuncItem.VarMgr.Ref.PV.MaxDigits;
        public int Decimals => SelectedControllingFuncItem == null ? 3 : SelectedControllingFuncItem.Decimals;
        public double Pressure => SelectedControllingFuncItem == null ? double.NaN : SelectedControllingFuncItem.VarMgr.Ref.PV.Value;
        /// <summary>
        /// The result is also NaN when the reference variable is not a pressure variable.
        /// </summary>
        public double PressurekPa => SelectedControllingFuncItem?.VarMgr.Ref.PV is TPressureVar pVar ? pVar.Value_kPa : double.NaN;
        public string PressureText => Pressure.ToString(Digits, Decimals, 7);

        public PressureUnit PressureUnit => SelectedControllingFuncItem != null ? SelectedControllingFuncItem.PUnit : PressureUnit.kPa;
        /// <summary>
        /// Adds .a when the control option is absolute but the unit is a gauge-type unit, so a
        /// gauge-type unit named X is shown as X.a.
        /// </summary>
        public string PressureUnitName => ControlOption.PressureType == PressureType.Absolute && PressureUnit.PUnitType == PressureUnitType.Gauge ? $"{PressureUnit.Name}.a" : PressureUnit.Name;

        public PressureType PressureType => Board.PressureType;
        public bool IsAbsolute => PressureType == PressureType.Absolute;

        #endregion

        #region TransferLogic?

        public ControllerRunningStatus Status => Board.Status;
        public bool IsControlling => Status == ControllerRunningStatus.Control;
        public bool IsVenting => Status == ControllerRunningStatus.Vent;
        public bool IsMeasuring => Status == ControllerRunningStatus.Measure;


        public int
            ControlExecutingProgress {
            get => Board.ControlExecutingProgress;
        }
        /// <summary>
        /// Stable counts either a stable controlled target or a stable vent.
        /// </summary>
        public bool IsControlStable => Board.IsControllingStabled || Board.IsVentingStabled;
        public bool IsOverRange => SelectedControllingFuncItem != null && SelectedControllingFuncItem.IsOverRange;
        public bool IsPositiveSupplyPressureOverRange => Board.IsPositiveSupplyPressureOverRange;
        public bool IsVaccumSupplyPressureOverRange => Board.IsVaccumSupplyPressureOverRange;

        #endregion

        #region Feature

        public ControlBoardFeature Feature => Board.Feature;

        #endregion

        #region SettingsExpression

        public ControlOption ControlOption { get; protected set; }
        #endregion

        #region Events
        public event Action<PressureType> PressureTypeChanged;
        /// <summary>
        /// Derived classes call this to notify subscribers; with no subscribers it does nothing.
        /// </summary>
        protected virtual void OnPressureTypeChanged(PressureType newPressureType) {
            PressureTypeChanged?.Invoke(newPressureType);
        }

        #endregion
        #region Methods

       


        /// <summary>
        /// A null or empty category gives false. Only categories starting with CDP are restricted:
        /// among them, majors 1, 4 and 6 give false. CDP with major 2, or any other category, gives
        /// true.
        /// </summary>
        public static bool IsPressureModuleControlableByVersion(XVersion firmVersion) {
            string category = firmVersion.Category;
            if (string.IsNullOrEmpty(category)) return false;
            bool alike = true;
            if(category.StartsWith("CDP"))
            switch(firmVersion.Major) {
                    case 1:
                    case 4:
                    case 6:
                        alike = false;
                        break;

                

                }

            return alike;
        }




        bool IOutputable.IsAutoSource => true; //output

        double IOutputable.Value => Pressure; //output
        string IOutputable.ValueText => PressureText; //output
        Unit IOutputable.Unit => PressureUnit;//output
        string IOutputable.UnitText => PressureUnitName; //output

        double IOutputable.TargetValue => TargetPressure; //output
        string IOutputable.TargetValueText => TargetPressureText; //output
        bool IOutputable.IsTargetStabled => IsControlStable; //output
        /// <summary>
        /// Stopping an output switches the board to measure, and resetting it vents.
        /// </summary>
        bool IOutputable.StopOutput() => SetMeasure();//output
        bool IOutputable.ResetOutput() => SetVent();//output

        /// <summary>
        /// Only pressure units can start control; any other unit returns false. The target is taken
        /// in the controller's current pressure type.
        /// </summary>
        bool IOutputable.StartOuput(Unit targetUnit, double targetValue) {//output
            if (targetUnit is PressureUnit pUnit) return XResult.IsSuccess(SetControl(PressureType, targetValue, pUnit));
            return false;
        }
        /// <summary>
        /// Before starting, the output option's one-sided stability band and its stability time are
        /// written into the stability option taken from ControlOption. Control then starts the same
        /// way as in StartOuput.
        /// </summary>
        bool IOutputable.StartOutput(Unit targetUnit, double targetValue, OutputOption option) {
            if (targetUnit is PressureUnit pUnit) {
                ControlStabilityOption stablilityOption = this.ControlOption.StabilityOption;
                stablilityOption.StablilityValuekPaInSingleSide = option.Stability;
                stablilityOption.StabilityTimeSeconds = option.StabilityTimeSeconds;
                return XResult.IsSuccess(SetControl(PressureType, targetValue, pUnit));
            }
            return false;
        }
        /// <summary>
        /// Restarts control toward the target the board already holds, in the unit the board stored
        /// with it.
        /// </summary>
        public virtual XResult SetControl() {
            return SetControl(PressureType, Board.TargetParams.NominalTargetPressure, Board.TargetParams.NominalTargetPressureUnit);
        }
        public virtual XResult SetControl(PressureType pType, double targetPressure, PressureUnit pUnit) {
            return SetControl(pType, targetPressure, pUnit, true);
        }

        /// <summary>
        /// A request fails without touching the board when one of the request and the board uses
        /// the absolute type and the other does not. Two non-absolute types pass this check.
        /// </summary>
        protected XResult SetControl(PressureType pType, double targetPressure, PressureUnit pUnit, bool isStartControl) {
            if ((PressureType == PressureType.Absolute && pType != PressureType.Absolute)
                || (PressureType != PressureType.Absolute && pType == PressureType.Absolute)){
                return XResult.Failed_By_Execute;
            }

                // The nominal target keeps the value and unit the caller gave. The internal target
                // sent to the board is in kPa.
                TargetSettings targetSettings = new TargetSettings();
            targetSettings.NominalTargetPressure = targetPressure;
            targetSettings.NominalTargetPressureUnit = pUnit;
            targetSettings.IsStartControl = isStartControl;
            targetSettings.ZeroPointCtrlStrategy = ControlOption.ZeroPointCtrlStrategy;
            targetSettings.ControlSlewRate = ControlOption.ControlSlewRateOption;
            double _targetPressure_kPa = PressureUnit.ConverttoKPa(targetPressure, pUnit);
            if (SelectedControllingFuncItem is not null) {
                // With a controlling item, the kPa target goes through the reverse height-and-tare
                // correction, using liquid mode and the board's absolute atmosphere. This is the
                // counterpart of the forward correction used in the setpoint-range calculation.
                var cal_kPa = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl, pType, SelectedControllingFuncItem, _targetPressure_kPa, Board.GetAtmosphere_kPa_Abs());
                targetSettings.InternalTargetPressure_kPa = cal_kPa;
            }
            else {
                // Without a controlling item, no correction is applied.
                targetSettings.InternalTargetPressure_kPa = _targetPressure_kPa;
            }

            // Vent settings are sent with every control request and are built from the same
            // ControlOption.
            VentSettings ventSettings = new VentSettings(ControlOption);
            return Board.SetControl(targetSettings, ventSettings);
        }

        public virtual bool SetMeasure() {
            return Board.SetMeasure();
        }
        public virtual bool SetVent() {
            VentSettings ventSettings = new VentSettings(ControlOption);
            return Board.SetVent(ventSettings);
        }
        public virtual bool SetExhaust() {
            return Board.SetExhaust();
        }
        public virtual bool SetSelectedPressureFunctionItem(PressureFunctionalItem? pressureFuncItem) {
            // Switching items uses internal-vent settings. The item, which may be null, is passed
            // together with a flag telling whether range selection is automatic.
            VentSettings ventSettings = VentSettings.CreateVentSettingsForInternalVent(ControlOption);
            return Board.SetControllingModuleRange(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto, pressureFuncItem, ventSettings);
        }
        /// <summary>
        /// Fails when the controlling module is offline or the unit does not suit the item's range.
        /// Otherwise only the unit changes, and the item's pressure type and digits are kept.
        /// </summary>
        public virtual bool SetPressureUnit(PressureUnit targetUnit) {
            PressureModule controllingModule = Board.ControllingModule;
            if (!controllingModule.IsOnline) {
                return false;
            }
            else if (!SelectedControllingFuncItem.PRange.IsQualifiedPressureUnit(targetUnit)) {
                return false;
            }

            return SelectedControllingFuncItem.SetParameters(SelectedControllingFuncItem.PType, targetUnit, SelectedControllingFuncItem.Digits);
        }
        /// <summary>
        /// Zeroing is refused in absolute mode and whenever the item's zero limit is not met. An
        /// item whose inner range is absolute is zeroed by enabling the absolute zero command; any
        /// other item by zeroing the board at 0.
        /// </summary>
        public virtual bool Zero() {
            if (PressureType == PressureType.Absolute) return false;
            if (SelectedControllingFuncItem.IsZeroLimitedMatched) {
                if(SelectedControllingFuncItem.InnerRange.IsAbsolute) {
                    return Board.ControlCommands.SetZeroEnableForAbs(true);
                }
                else
                    return Board.Zero(0);
            }
            
            else return false;
        }
        public bool IsManaualZeroConditionMatched() {
            return Board.IsManaualZeroConditionMatched();
        }

        #endregion

        #region Calculator

        public SetpointRangeInfo CalculateSetpointRangeForSelectedControllingFuncItem() {
            return CalculateSetpointRangeForFunctionItem(SelectedControllingFuncItem);
        }
        public SetpointRangeInfo CalculateSetpointRangeForFunctionItem(PressureFunctionalItem pFuncItem) {
            // Auto mode is taken from ControlOption.RangeSelectionMode.
            return CalculateSetpointRangeForFunctionItem(pFuncItem, ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
        }
        /// <summary>
        /// Builds the range a user may set in three steps. First, a base range comes from supply
        /// ability, pressure type, unit, atmosphere and setpoint limits. Next, its unlimited bounds
        /// are corrected for height and tare and rounded. Last, enabled setpoint limits are clamped
        /// in.
        /// </summary>
        public SetpointRangeInfo CalculateSetpointRangeForFunctionItem(PressureFunctionalItem pFuncItem, bool isAuto) {
            SetpointRangeInfo info = new();
            var pType = PressureType;
            var pUnit = PressureUnit;

            PressureSupplyAbilityCalculator supplyAbilityCalculator = new(Board.IsLiquidControl, Feature.PressureSupplyAbility_Lower_kPa_Abs, Feature.PressureSupplyAbility_Upper_kPa_Abs);
            double atmValue =  Board.GetAtmosphere_kPa_Abs();
            if (isAuto) {
                TPressureRange? autoRange = null;
                PressureChannel? channel = pFuncItem.Channel as PressureChannel;
                // When the item's channel is not a pressure channel, autoRange stays null and the
                // item's own range is used below instead.
                if (channel is not null) {
                    if (Board.IsLiquidControl) {
                        autoRange = channel.UnionRange;
                    }
                    else {
                        // In gas control with exactly two internal modules, both online, the auto
                        // range spans both modules' union ranges in the current unit. For example,
                        // module ranges -100..100 and 0..1000 give -100..1000. In every other case
                        // the channel's union range is used.
                        if (Board.InternalModules.Count == 2 && Board.InternalModules[0].IsOnline && Board.InternalModules[1].IsOnline) {
                            double module2LRV = Unit.Convert(((PressureModule)Board.InternalModules[0]).Channel.UnionRange.LRV, ((PressureModule)Board.InternalModules[0]).Channel.UnionRange.PUnit, PressureUnit);
                            double module2URV = Unit.Convert(((PressureModule)Board.InternalModules[0]).Channel.UnionRange.URV, ((PressureModule)Board.InternalModules[0]).Channel.UnionRange.PUnit, PressureUnit);
                            double module1LRV = Unit.Convert(((PressureModule)Board.InternalModules[1]).Channel.UnionRange.LRV, ((PressureModule)Board.InternalModules[1]).Channel.UnionRange.PUnit, PressureUnit);
                            double module1URV = Unit.Convert(((PressureModule)Board.InternalModules[1]).Channel.UnionRange.URV, ((PressureModule)Board.InternalModules[1]).Channel.UnionRange.PUnit, PressureUnit);

                            double lrv = module1LRV.IsLess(module2LRV) ? module1LRV : module2LRV;
                            double urv = module2URV.IsGreater(module1URV) ? module2URV : module1URV;

                            autoRange = new TPressureRange("", PressureType, PressureUnit,lrv, urv, Digits);
                            
                        }
                        else autoRange = channel.UnionRange;
                    }
                }

                info = SetpointRangeCalculator.CalculateSetpointRange(supplyAbilityCalculator, channel is null ? pFuncItem.PRange : autoRange, pType, pUnit, atmValue, ControlOption.SetpointLimits);
            }
            else {
                info = SetpointRangeCalculator.CalculateSetpointRange(supplyAbilityCalculator, pFuncItem.PRange, pType, pUnit, atmValue, ControlOption.SetpointLimits);
            }

            // The unlimited bounds are forward-corrected for height and tare in kPa, then
            // converted back to the range unit and rounded to its decimals.
            var lrv_cal_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl, pType, pFuncItem, PressureUnit.ConverttoKPa(info.LrvWithoutSetpointLimit, info.PUnit), atmValue);
            var urv_cal_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(Board.IsLiquidControl, pType, pFuncItem, PressureUnit.ConverttoKPa(info.UrvWithouSetpointLimit, info.PUnit), atmValue);

            info.LrvWithoutSetpointLimit = Math.Round(PressureUnit.ConvertFromKPa(lrv_cal_kPa, info.PUnit), info.Decimals);
            info.UrvWithouSetpointLimit = Math.Round(PressureUnit.ConvertFromKPa(urv_cal_kPa, info.PUnit), info.Decimals);

            // Lrv and Urv start as the corrected unlimited bounds, and only enabled setpoint
            // limits narrow them.
            info.Lrv = info.LrvWithoutSetpointLimit;
            info.Urv = info.UrvWithouSetpointLimit;
            SetpointLimits? setpointLimits = ControlOption.SetpointLimits;
            if (setpointLimits is not null && setpointLimits.Enabled) {
                var (setpointLowerLimit_gauge, setpointUpperLimit_gauge, setpointLowerLimit_absolute, setpointUpperLimit_absolute) = setpointLimits.GetSetpointLimits(PressureType, PressureUnit, info.Decimals);
                
                // Only the gauge limit pair is applied, and only when it overlaps the range; the
                // result is then the intersection. For example, range -100..1000 with limits
                // 0..500 gives 0..500. Limits 2000..3000 do not overlap, so the range stays
                // -100..1000.
                if(setpointLowerLimit_gauge.IsLess(info.Urv) && setpointUpperLimit_gauge.IsGreater(info.Lrv)) {
                    info.Lrv = Math.Max(setpointLowerLimit_gauge, info.Lrv);
                    info.Urv = Math.Min(setpointUpperLimit_gauge, info.Urv);
                }

            }
            return info;
        }

        #endregion

        #region Statistics

        /// <summary>
        /// The base version reports 100 at once and ignores min, max and the timeout. Derived
        /// controllers may override it.
        /// </summary>
        public virtual void StartPowerOnDiagnosis(Func<int, int> setProgress, int min, int max, int timeoutMilliseconds) {
            setProgress.Invoke(100);
        }
        public Statistics Statistics => _LazyStatistics.Value;
        #endregion
    }
}
