/*
 * Connects the gas control board to the shared controller layer. Initialize subscribes to board
 * events and then initializes the board; only if that succeeds does it record the atmospheric
 * reference item, hook front-door handling, start the board daemon and start diagnosis. From then
 * on, board events keep the controllable function item list, the stability window and the internal
 * module filters in step with the selected item, and live data feeds the statistics.
 * SetControlOption pushes board settings only when the pressure or volume type changed, then
 * re-issues control or vent when the current running mode depends on what changed.
 */
using System;
using System.Linq;
using IXVOTRA.BLL.Controller.Gas.Board;
using System.Threading;
using Xmas12.Business.PressureModule;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;
using Xmas12.Core;
using Xmas12.Business.Pressure;
using Xmas12.Business;
using Xmas12.Business.Config;
using Xmas12.Business.ProcessFunctions;
using Xmas12.Log;
using Xmas12.DotNetEx;
using IXVOTRA.BLL.ExtInterface;

namespace IXVOTRA.BLL.Controller.Gas
{
    public class GasController : BaseController
    {
        /// <summary>
        /// The same singleton is returned by both GasBoard and Board, so calls made by the base
        /// class through Board reach the gas board.
        /// </summary>
        public GasControlBoard GasBoard => GasControlBoard.Instance;
        public override ControlBoard Board => GasBoard;
        public GasController(XVersion firmwareVersion, XVersion hardwareVersion) : base(firmwareVersion, hardwareVersion)
        {
        }
        public override bool Initialize(Action<PressureModule, ControlBoard>? pressureModuleConfigLoadingHandle)
        {
            Board.PressureModuleConfigLoadingHandle = pressureModuleConfigLoadingHandle;
            // Removing each handler before adding it means a repeated Initialize call never
            // attaches it twice; a double subscription would add every function item to the
            // controllable list twice.
            Board.OnControlableModulesChanged -= Board_OnControlableModulesChanged;
            Board.OnControlableModulesChanged += Board_OnControlableModulesChanged;

            Board.OnControllingFunctionItemChanged -= Board_OnControllingFunctionItemChanged;
            Board.OnControllingFunctionItemChanged += Board_OnControllingFunctionItemChanged;
            // This is a plain assignment, not an event subscription, so any earlier live-data
            // handler is replaced.
            Board.OnLivedataUpdating = Board_OnLiveDataUpdating;

            if (!Board.Initialize())
            {
                LogHelper.Error("Gas Board intialized failed!!!");
                return false;
            }
            else
            {
                // Read only after the board initialized, since the reference module's selected
                // item comes from the board.
                ATMRefFuncItem = GasBoard.ATMRefModule.Channel.SelectedPressureFunctionalItem;
                FrontDoorManager.Instance.OnFrontDoorOpeningTaskMethod = OnFrontDoorOpening;
                GasBoard.StartDaemon();

                GasDiagnosis.Initialize(this);
                return true;
            }
        }

        private void Board_OnControllingFunctionItemChanged(ControlBoard sender, PressureFunctionalItem theNewFuncItem)
        {
            SetControlFunctionItemStabilty();
        }

        private void SetControlFunctionItemStabilty()
        {
            // The full-scale span of the selected item is converted to kPa, and the stability
            // option turns it into a one-sided band in kPa. That band is used both for the board's
            // stability check and for the module filters below.
            double fsSideInFSKPa = PressureUnit.ConverttoKPa(SelectedControllingFuncItem.Range.Span, SelectedControllingFuncItem.PUnit);
            double singleSide_kPa = this.ControlOption.StabilityOption.GetStabilityValuekPaInSingleSide(fsSideInFSKPa);
            this.Board.SetControlStabilityConfig(singleSide_kPa, ControlOption.StabilityOption.StabilityTimeSeconds);

            //Set filter value for internal pressure module
            if (GasBoard.IPMH.IsOnline)
            {
                // Offline internal modules are skipped and keep their previous filter limit until
                // this method runs again.
                UpdatePMFilterMaxDelta(GasBoard.IPMH, singleSide_kPa);
            }
            if (GasBoard.IPML.IsOnline)
            {
                UpdatePMFilterMaxDelta(GasBoard.IPML, singleSide_kPa);
            }
        }

        private void UpdatePMFilterMaxDelta(TelveriaPressureModule pm, double singleSide_kPa)
        {
            // Only items whose filter is enabled are changed. MaxDelta takes the same one-sided
            // stability band, and the unit is forced to kPa because that value is in kPa.
            foreach (IFunctionalItem fi in pm.Channel.FunctionalItems)
            {
                FilterConfig filterConfig = fi.FuncMgr.configHelper.GetFilterConfig();
                if (filterConfig.Enable)
                {
                    filterConfig.MaxDelta = singleSide_kPa;
                    filterConfig.MaxDeltaUnit = PressureUnit.kPa;
                    fi.FuncMgr.configHelper.SetFilterConfig(filterConfig);
                }
            }
        }

        private void Board_OnControlableModulesChanged(ControlBoard sender, TelveriaPressureModule pm, bool isAdd)
        {
            if (isAdd)
            {
                if (GasBoard.IPMH == pm)
                {
                    // Non-auto-range items get logical ids 21, 22, … on the high module and 31,
                    // 32, … on the low module. Numbering restarts at each add event, and
                    // auto-range items never become controllable.
                    int logicalId = 1;
                    foreach (PressureFunctionalItem pfuncItem in pm.Channel.PressureFunctionalItems)
                    {
                        if (pfuncItem is PressureFunctionalItem_AutoRange) continue;

                        pfuncItem.LogicalId = 20 + logicalId++;
                        _ControlableFuncItems.Add(pfuncItem);
                    }

                    // New modules take the auto-range setting from the current option, the same
                    // setting SetControlOption applies later.
                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                }
                if (GasBoard.IPML == pm)
                {
                    int logicalId = 1;
                    foreach (PressureFunctionalItem pfuncItem in pm.Channel.PressureFunctionalItems)
                    {
                        if (pfuncItem is PressureFunctionalItem_AutoRange) continue;

                        pfuncItem.LogicalId = 30 + logicalId++;
                        _ControlableFuncItems.Add(pfuncItem);
                    }

                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                }
            }
            else
            {
                //Remove controllable items
                foreach (PressureFunctionalItem pfuncItem in pm.Channel.PressureFunctionalItems.Where(o => !(o is PressureFunctionalItem_AutoRange))) _ControlableFuncItems.Remove(pfuncItem);

                // If a non-internal module that supplied the selected controlling item goes away,
                // selection falls back to the first pressure item of the high internal module, but
                // only while that module is online.
                if (!pm.IsInnerModule && SelectedControllingFuncItem.Channel.Module.Id == pm.Id && GasBoard.IPMH.IsOnline)
                {
                    SetSelectedPressureFunctionItem(GasBoard.IPMH.Channel.PressureFunctionalItems[0]);
                }
            }
        }

        /// <summary>
        /// Only the board is uninitialized; the event handlers attached in Initialize stay
        /// subscribed.
        /// </summary>
        public override bool UnInitialize()
        {
            return Board.UnInitialize();
        }

        private void Board_OnLiveDataUpdating(ControlBoard board)
        {
            // The selected item is read once, so the value update and the tare update both use the
            // same item even if the selection changes during the call.
            var sfi = SelectedControllingFuncItem;

            //PV Update
            var pv = sfi.VarMgr.Ref.PV as TPressureVar;
            // When the reference variable is not a TPressureVar, the cast gives null and no
            // statistics sample is taken.
            if (pv != null)
            {
                Statistics.Execute(pv.Value_kPa);
            }

            //Tare Update
            var tare = sfi.FuncMgr.GetProcessFunction<Tare>();
            if (tare != null)
            {
                Statistics.SetTare(tare);
            }
        }

        public override bool SetControlOption(ControlOption option)
        {
            //Compare whether pressure type or volume type has been changed
            bool isPressureOrVolumeTypeChanged = false;
            // The fixed volume is a floating value, so it is compared with IsEqual rather than
            // exact equality.
            if (option.PressureType != this.ControlOption.PressureType || option.VolumeType != this.ControlOption.VolumeType || !option.VolumeML_Fixed.IsEqual(this.ControlOption.VolumeML_Fixed))
            {
                isPressureOrVolumeTypeChanged = true;
            }

            //Update Configure settings for gas board
            bool result = true;
            // If the board rejects the new settings, the method returns false and nothing else is
            // applied, including the stored ControlOption.
            if (isPressureOrVolumeTypeChanged && !GasBoard.SetControlSettingParameters(new GasControlSettingParameters(option)))
            {
                result = false;
            }

            if (result)
            {
                //Get pressure type change data
                bool isPressureTypeChanged = false;
                // The target is re-expressed with a fixed 100 kPa offset, converted into the
                // current unit. In kPa, switching to absolute turns a gauge target of 20 into 120;
                // switching to gauge turns 120 into 20.
                double pressure_InPercentControlling = TargetPressure;
                // With an unchanged pressure type the current target is passed through as is.
                if (option.PressureType != this.ControlOption.PressureType)
                {
                    isPressureTypeChanged = true;

                    if (option.PressureType == PressureType.Absolute)
                        pressure_InPercentControlling = TargetPressure + PressureUnit.ConvertFromKPa(100f, PressureUnit);
                    else
                        pressure_InPercentControlling = TargetPressure - PressureUnit.ConvertFromKPa(100f, PressureUnit);
                }

                //Get control slew rate type change data
                bool isControlSlewRateChanged = option.ControlSlewRateOption != this.ControlOption.ControlSlewRateOption;
                //Get vent slew rate type change data
                bool isVentSlewRateChanged = option.VentSlewRateOption != this.ControlOption.VentSlewRateOption;


                // Must come after the change flags, which compare against the old option, and
                // before the stability update, which reads the new stability settings.
                this.ControlOption = option;

                SetControlFunctionItemStabilty();
                Board.SetAutoZeroEnable(ControlOption.IsAutoZero);

                //In controller base layer: this.ControlOption will check whether existed trigger condition is available
                if (isPressureTypeChanged)
                {
                    //Reset switch action for switching to pressure control
                    Board.SwitchAction.Reset();
                    // The switch action is reset before listeners hear about the new pressure
                    // type.
                    OnPressureTypeChanged(option.PressureType);
                }

                // A running control is re-issued with the converted target when the pressure type
                // or control slew rate changed. A running vent is re-issued when the pressure type
                // or vent slew rate changed. Any other status is left alone.
                switch (Board.Status)
                {
                    case ControllerRunningStatus.Control:
                        if (isPressureTypeChanged || isControlSlewRateChanged)
                        {
                            SetControl(PressureType, pressure_InPercentControlling, PressureUnit);
                        }
                        break;
                    case ControllerRunningStatus.Vent:
                        if (isPressureTypeChanged || isVentSlewRateChanged) this.SetVent();
                        break;
                    default:
                        break;
                }

                // Auto-range is applied to each online internal module on every call, whether or
                // not the mode changed.
                if (GasBoard.IPMH.IsOnline) GasBoard.IPMH.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);
                if (GasBoard.IPML.IsOnline) GasBoard.IPML.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.Auto);

                if (Board.RangeSelectionMode != ControlOption.RangeSelectionMode)
                {
                    Board.RangeSelectionMode = ControlOption.RangeSelectionMode;
                    // The module command is sent only when the stored range mode differs from the
                    // option. It carries the auto flag and the controlling module's communication
                    // address less 129.
                    GasControlBoard.Commands.SetControlPressureModule(Board.RangeSelectionMode == RangeSelectionMode.Auto, (byte)(Board.ControllingModule.PMCommParams.Address - 129));//Call command to GasBoard
                }
            }

            return result;
        }

        /// <summary>
        /// Runs as the front-door opening task and vents through internal vent settings built from
        /// the current option. Any wait that fails or is interrupted by the context's closed events
        /// ends the method early and skips the remaining steps.
        /// </summary>
        private void OnFrontDoorOpening(FrontDoorManager.FrontDoorRunningContext frontDoorContext)
        {
            VentSettings ventSettings = VentSettings.CreateVentSettingsForInternalVent(ControlOption);
            // With a non-high module controlling, a single vent is started, progress is set to 10,
            // and the wait allows up to 10 seconds.
            if (!Board.IsHighControllingModule)
            {
                Board.SetVent(ventSettings);
                frontDoorContext.SetProgress(10);
                if (!frontDoorContext.Manager.WaitVentToFinished(10 * 1000, 80, frontDoorContext.ClosedEvents))
                {
                    return;
                }
            }
            else
            {
                // With the high module controlling, the board vents once, then switches control to
                // the low module and vents again.
                Board.SetVent(ventSettings);
                frontDoorContext.SetProgress(10);
                if (!frontDoorContext.Manager.WaitVentToFinished(10 * 1000, 40, frontDoorContext.ClosedEvents))
                {
                    return;
                }

                //Set to LPM
                if (GasControlBoard.Commands.SetControlPressureModule(Board.RangeSelectionMode == RangeSelectionMode.Auto, 1))//Set controlling low pressure module
                {
                    // A 500 ms pause separates the switch command from the second vent. If the
                    // switch command fails, the second vent is not started.
                    Thread.Sleep(500);
                    Board.SetVent(ventSettings);
                    if (!frontDoorContext.Manager.WaitVentToFinished(10 * 1000, 40, frontDoorContext.ClosedEvents))
                    {
                        return;
                    }
                }
            }
        }
    }
}
