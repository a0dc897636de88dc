/*
 * Shows and edits the settings of one expansion interface: it loads an NngExtendInterfaceOption
 * into bindable selections, lets the operator change them through on-screen keyboards and check
 * boxes, and writes them back in Save. The constructor wires the commands and fills the six status
 * check boxes in a fixed order. It then calls GetInterfaceSettingOption, which maps the option's
 * running mode, active state, reference variable and mode-specific values onto the properties.
 * Changing the mode or active state, or editing the set or reset point, recomputes CurrentStatus
 * through RefreshSketchMap, and Zoom hands that value to an enlarged sketch window. Save maps the
 * selections back onto the option and writes only the fields of the selected mode.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using System;
using System.Collections.Generic;
using Xmas12.Core.Switch;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views.Backup;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Backup
{
    /// <summary>
    /// GetInterfaceSettingOption reads every loaded value from _NngExtendInterfaceOption, and Save
    /// writes the edited values into that same field.
    /// </summary>
    public class InterfaceSettingViewModel : WindowViewModelBase
    {
        NngExtendInterfaceOption _NngExtendInterfaceOption;
        int _PUnitId = 0;
        string _Title;
        /// <summary>
        /// Each list feeds a selector, and the matching Select field holds the chosen entry.
        /// GetInterfaceSettingOption and Save compare that entry by equality against the static
        /// members of its type, such as ExpansionInterfaceMode.SwitchMode.
        /// </summary>
        List<ExpansionInterfaceMode> _ExpansionInterfaceModeList;
        ExpansionInterfaceMode _SelectExpansionInterfaceMode;
        List<ActiveState> _ActiveStateList;
        ActiveState _SelectActiveState;
        List<ReferenceValue> _ReferenceValueList;
        ReferenceValue _SelectReferenceValue;

        public string Title
        {
            get { return _Title; }
            set
            {
                SetProperty(ref _Title, value);
            }
        }
        public List<ExpansionInterfaceMode> ExpansionInterfaceModeList
        {
            get { return _ExpansionInterfaceModeList; }
            set
            {
                SetProperty(ref _ExpansionInterfaceModeList, value);
            }
        }
        /// <summary>
        /// SetProperty stores the new mode first, so RefreshSketchMap reads the new value and the
        /// sketch status follows the selector.
        /// </summary>
        public ExpansionInterfaceMode SelectExpansionInterfaceMode
        {
            get { return _SelectExpansionInterfaceMode; }
            set
            {
                SetProperty(ref _SelectExpansionInterfaceMode, value);
                RefreshSketchMap();
            }
        }
        public List<ActiveState> ActiveStateList
        {
            get { return _ActiveStateList; }
            set
            {
                SetProperty(ref _ActiveStateList, value);
            }
        }
        /// <summary>
        /// Like the mode, a new active state is stored first and then recomputes CurrentStatus.
        /// </summary>
        public ActiveState SelectActiveState
        {
            get { return _SelectActiveState; }
            set
            {
                SetProperty(ref _SelectActiveState, value);
                RefreshSketchMap();
            }
        }
        public List<ReferenceValue> ReferenceValueList
        {
            get { return _ReferenceValueList; }
            set
            {
                SetProperty(ref _ReferenceValueList, value);
            }
        }
        /// <summary>
        /// Unlike mode and active state, choosing a reference value leaves CurrentStatus untouched.
        /// </summary>
        public ReferenceValue SelectReferenceValue
        {
            get { return _SelectReferenceValue; }
            set
            {
                SetProperty(ref _SelectReferenceValue, value);
            }
        }

        /// <summary>
        /// Pressure unit text taken from the option. It is appended after a space to each
        /// keyboard's range and used as the WindowRange symbol.
        /// </summary>
        string _PUnitText = string.Empty;
        public string PUnitText
        {
            get { return _PUnitText; }
            set
            {
                SetProperty(ref _PUnitText, value);
            }
        }
        /// <summary>
        /// These starting values stay until switch-mode values are loaded. With them SetPoint is
        /// greater than ResetPoint (12.345 &gt; 9.876). The setter does not refresh the sketch; the
        /// edit commands call RefreshSketchMap themselves.
        /// </summary>
        double _SetPoint = 12.345;
        public double SetPoint
        {
            get { return _SetPoint; }
            set
            {
                SetProperty(ref _SetPoint, value);
            }
        }
        double _ResetPoint = 9.876;
        public double ResetPoint
        {
            get { return _ResetPoint; }
            set
            {
                SetProperty(ref _ResetPoint, value);
            }
        }
        /// <summary>
        /// Hysteresis for window mode, loaded from and saved to WindowMode_Hysteresis only.
        /// </summary>
        double _LagValue = 4;
        public double LagValue
        {
            get { return _LagValue; }
            set
            {
                SetProperty(ref _LagValue, value);
            }
        }
        /// <summary>
        /// GetInterfaceSettingOption and EditWindowRange change the bounds in place, so the
        /// instance bound to the view stays the same and this setter is not involved in those
        /// edits.
        /// </summary>
        KeyboardUnitRange _WindowRange = new KeyboardUnitRange();
        public KeyboardUnitRange WindowRange
        {
            get { return _WindowRange; }
            set
            {
                SetProperty(ref _WindowRange, value);
            }
        }
        /// <summary>
        /// Six check boxes filled by the constructor. Each entry's position in the list equals its
        /// SortIndex, which SelectItem relies on. Each Tag is an ExtendInterfaceSystemStatus member
        /// name, which Save parses back.
        /// </summary>
        ObservableCollection<ExtendInfo> _AdditionalStatusList = new ObservableCollection<ExtendInfo>();
        public ObservableCollection<ExtendInfo> AdditionalStatusList
        {
            get { return _AdditionalStatusList; }
            set
            {
                SetProperty(ref _AdditionalStatusList, value);
            }
        }
        /// <summary>
        /// Sketch selector computed by RefreshSketchMap: 1 to 4 in switch mode, 1 or 2 in window
        /// mode. It starts at 0 and keeps its last value while another mode is selected.
        /// </summary>
        int _CurrentStatus = 0;
        public int CurrentStatus
        {
            get { return _CurrentStatus; }
            set
            {
                SetProperty(ref _CurrentStatus, value);
            }
        }
        /// <summary>
        /// The constructor sets this to false for the VENT interface, locking the active-state
        /// selector there.
        /// </summary>
        bool _ActiveStateIsEnabled = true;
        public bool ActiveStateIsEnabled
        {
            get { return _ActiveStateIsEnabled; }
            set
            {
                SetProperty(ref _ActiveStateIsEnabled, value);
            }
        }



        /// <summary>
        /// Each command is assigned once in the constructor and bound by the view.
        /// </summary>
        public ICommand SelectItemCommand { get; private set; }
        public ICommand EditSetPointCommand { get; private set; }
        public ICommand EditResetPointCommand { get; private set; }
        public ICommand EditLagValueCommand { get; private set; }
        public ICommand EditWindowRangeCommand { get; private set; }
        public ICommand ZoomCommand { get; private set; }


        /// <summary>
        /// The commands are created before any property is set. The status list must be filled
        /// before GetInterfaceSettingOption runs, because that method marks entries by fixed index.
        /// </summary>
        public InterfaceSettingViewModel(ExtendInterfaceType type)
        {
            SelectItemCommand = new RelayCommand<ExtendInfo>(SelectItem);
            EditSetPointCommand = new RelayCommand(EditSetPoint);
            EditResetPointCommand = new RelayCommand(EditResetPoint);
            EditLagValueCommand = new RelayCommand(EditLagValue);
            EditWindowRangeCommand = new RelayCommand(EditWindowRange);
            ZoomCommand = new RelayCommand(Zoom);

            // VENT is titled "CPS"; every other type uses its enum name.
            Title = type == ExtendInterfaceType.VENT ? "CPS" : type.ToString();

            ActiveStateIsEnabled = type == ExtendInterfaceType.VENT ? false : true;

            // The order of these additions fixes the indices used elsewhere: 0 Pumping, 1 Vent, 2
            // Purge, 3 Faults, 4 IdleReady, 5 Start.
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 0, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Pumping.ToString() });
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 1, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Vent.ToString() });
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 2, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Purge.ToString() });
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 3, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Faults.ToString() });
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 4, IsChecked = false, Tag = ExtendInterfaceSystemStatus.IdleReady.ToString() });
            AdditionalStatusList.Add(new ExtendInfo() { SortIndex = 5, IsChecked = false, Tag = ExtendInterfaceSystemStatus.Start.ToString() });

            GetInterfaceSettingOption(type);
        }
        /// <summary>
        /// Copies the stored option into the bindable properties. Only the block for the loaded
        /// mode runs, so fields of the other modes keep their defaults. A running mode, state or
        /// reference variable outside the listed cases leaves that selector unchanged.
        /// </summary>
        private void GetInterfaceSettingOption(ExtendInterfaceType type)
        {
            _PUnitId = _NngExtendInterfaceOption.PUnitId;
            PUnitText = _NngExtendInterfaceOption.PUnitText;
            
            // VENT takes its mode list from GetVentTypeList; every other type takes it from
            // GetTypeList.
            ExpansionInterfaceModeList = type == ExtendInterfaceType.VENT ? ExpansionInterfaceMode.GetVentTypeList() : ExpansionInterfaceMode.GetTypeList();
            // Assigning the mode through the property already triggers RefreshSketchMap, before
            // the active state has been loaded.
            switch (_NngExtendInterfaceOption.RunningMode)
            {
                case ExtendInterfaceRunningMode.Switch:
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.SwitchMode;
                    break;
                case ExtendInterfaceRunningMode.Window:
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.WindowMode;
                    break;
                case ExtendInterfaceRunningMode.Status:
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.StatusMode;
                    break;
                case ExtendInterfaceRunningMode.Manual:
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.ManualMode;
                    break;
                case ExtendInterfaceRunningMode.Zero:
                    SelectExpansionInterfaceMode = ExpansionInterfaceMode.ZeroMode;
                    break;
            }
           
            ActiveStateList = ActiveState.GetTypeList();
            // Off maps to Open and On maps to Close; Save applies the reverse mapping.
            switch (_NngExtendInterfaceOption.ActiveState)
            {
                case SwitchStatus.Off:
                    SelectActiveState = ActiveState.Open;
                    break;
                case SwitchStatus.On:
                    SelectActiveState = ActiveState.Close;
                    break;
            }

            // The reference value and the check boxes are read only from the fields of the loaded
            // mode. Switch mode and window mode each keep their own copy of both.
            ReferenceValueList = ReferenceValue.GetTypeList();
            if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.SwitchMode)
            {
                switch (_NngExtendInterfaceOption.SwitchMode_RefProcessVariable)
                {
                    case ExtendInterfaceRefProcessVariable.RealTimePressure:
                        SelectReferenceValue = ReferenceValue.RealTimePressure;
                        break;
                    case ExtendInterfaceRefProcessVariable.VacuumSource:
                        SelectReferenceValue = ReferenceValue.VacuumSource;
                        break;
                    case ExtendInterfaceRefProcessVariable.PositivePressureSource:
                        SelectReferenceValue = ReferenceValue.PositivePressureSource;
                        break;
                }

                // Each stored status checks its fixed slot, and a duplicate just checks the same
                // box again. Nothing is unchecked here, so every other box keeps the constructor's
                // false.
                foreach (var status in _NngExtendInterfaceOption.SwitchMode_SystemStatusOption)
                {
                    switch (status)
                    {
                        case ExtendInterfaceSystemStatus.Vent:
                            AdditionalStatusList[1].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Pumping:
                            AdditionalStatusList[0].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Purge:
                            AdditionalStatusList[2].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Faults:
                            AdditionalStatusList[3].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.IdleReady:
                            AdditionalStatusList[4].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Start:
                            AdditionalStatusList[5].IsChecked = true;
                            break;
                    }
                }

                // These setters do not call RefreshSketchMap, so CurrentStatus is not recomputed
                // from the loaded set and reset points at this step.
                SetPoint = _NngExtendInterfaceOption.SwitchMode_Setpoint;
                ResetPoint = _NngExtendInterfaceOption.SwitchMode_Resetpoint;
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.WindowMode)
            {
                switch (_NngExtendInterfaceOption.WindowMode_RefProcessVariable)
                {
                    case ExtendInterfaceRefProcessVariable.RealTimePressure:
                        SelectReferenceValue = ReferenceValue.RealTimePressure;
                        break;
                    case ExtendInterfaceRefProcessVariable.VacuumSource:
                        SelectReferenceValue = ReferenceValue.VacuumSource;
                        break;
                    case ExtendInterfaceRefProcessVariable.PositivePressureSource:
                        SelectReferenceValue = ReferenceValue.PositivePressureSource;
                        break;
                }

                foreach (var status in _NngExtendInterfaceOption.WindowMode_SystemStatusOption)
                {
                    switch (status)
                    {
                        case ExtendInterfaceSystemStatus.Vent:
                            AdditionalStatusList[1].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Pumping:
                            AdditionalStatusList[0].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Purge:
                            AdditionalStatusList[2].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Faults:
                            AdditionalStatusList[3].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.IdleReady:
                            AdditionalStatusList[4].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Start:
                            AdditionalStatusList[5].IsChecked = true;
                            break;
                    }
                }

                // The bounds are written into the existing WindowRange and its unit symbol is
                // taken from PUnitText. RefreshDesc is not called here.
                LagValue = _NngExtendInterfaceOption.WindowMode_Hysteresis;
                WindowRange.Lower = _NngExtendInterfaceOption.WindowMode_Lower;
                WindowRange.Upper = _NngExtendInterfaceOption.WindowMode_Upper;
                WindowRange.Symbol = PUnitText;
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.StatusMode)
            {
                // Status mode loads only status options, with no reference value or numbers.
                foreach (var status in _NngExtendInterfaceOption.StatusMode_SystemStatusOption)
                {
                    switch (status)
                    {
                        case ExtendInterfaceSystemStatus.Vent:
                            AdditionalStatusList[1].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Pumping:
                            AdditionalStatusList[0].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Purge:
                            AdditionalStatusList[2].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Faults:
                            AdditionalStatusList[3].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.IdleReady:
                            AdditionalStatusList[4].IsChecked = true;
                            break;
                        case ExtendInterfaceSystemStatus.Start:
                            AdditionalStatusList[5].IsChecked = true;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Flips the entry at the clicked item's SortIndex, which matches the item's own position
        /// because the constructor assigns the indices in order. For example, clicking the Faults
        /// item (SortIndex 3) toggles AdditionalStatusList[3].
        /// </summary>
        private void SelectItem(ExtendInfo extendInfo)
        {
            AdditionalStatusList[extendInfo.SortIndex].IsChecked = !AdditionalStatusList[extendInfo.SortIndex].IsChecked;
        }
        /// <summary>
        /// Opens the numeric keyboard limited to 0 to 1000, shows the unit suffix and prefills the
        /// current value. On confirm, double.Parse reads the text and throws if it is not a number
        /// in the current culture.
        /// </summary>
        private void EditSetPoint()
        {
            var _multilingual = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(_multilingual["SetPoint"], new ValueRangeType(0, 1000, " " + PUnitText, true, true), SetPoint.ToString());
            if (digitalKeyboard.ShowDialog().Value)
            {
                SetPoint = double.Parse(digitalKeyboard.ReturnValue);

                // An equal set and reset point is still stored: the operator only gets a tip and
                // the sketch keeps its previous status. Otherwise the status follows the new
                // order. For example, SetPoint 5 with ResetPoint 9.876 and Close gives 3.
                if (SetPoint == ResetPoint)
                {
                    var tipDialog = new WarningInfoDialog(_multilingual["Tip"], _multilingual["AfterSetOrResetPointTip"]);
                    tipDialog.ShowDialog();
                }
                else
                {
                    RefreshSketchMap();
                }
            }
        }
        /// <summary>
        /// Works like EditSetPoint but for the reset point, with the same equality check against
        /// SetPoint.
        /// </summary>
        private void EditResetPoint()
        {
            var _multilingual = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(_multilingual["ResetPoint"], new ValueRangeType(0, 1000, " " + PUnitText, true, true), ResetPoint.ToString());
            if (digitalKeyboard.ShowDialog().Value)
            {
                ResetPoint = double.Parse(digitalKeyboard.ReturnValue);

                if (SetPoint == ResetPoint)
                {
                    var tipDialog = new WarningInfoDialog(_multilingual["Tip"], _multilingual["AfterSetOrResetPointTip"]);
                    tipDialog.ShowDialog();
                }
                else
                {
                    RefreshSketchMap();
                }
            }
        }
        /// <summary>
        /// Sets the window-mode hysteresis. The sketch is not refreshed, because RefreshSketchMap's
        /// window-mode branch does not read any numeric value.
        /// </summary>
        private void EditLagValue()
        {
            var _multilingual = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(_multilingual["Lag"], new ValueRangeType(0, 1000, " " + PUnitText, true, true), LagValue.ToString());
            if (digitalKeyboard.ShowDialog().Value)
            {
                LagValue = double.Parse(digitalKeyboard.ReturnValue);
            }
        }
        /// <summary>
        /// Opens the keyboard in range form with both bounds of WindowRange and the same 0 to 1000
        /// limits.
        /// </summary>
        private void EditWindowRange()
        {
            var _multilingual = LanguageHelper.LanguageResource;
            var digitalKeyboard = new DigitalKeyboard(_multilingual["SetpointLimit"], WindowRange, new ValueRangeType(0, 1000, " " + PUnitText, true, true));
            if (digitalKeyboard.ShowDialog().Value)
            {
                // The bounds are copied into the existing object rather than replacing it, so no
                // WindowRange change notification is raised. RefreshDesc runs after both bounds
                // are set.
                WindowRange.Lower = digitalKeyboard.RangeUnitKeyBoardReturnValue.Lower;
                WindowRange.Upper = digitalKeyboard.RangeUnitKeyBoardReturnValue.Upper;
                WindowRange.RefreshDesc();
            }
        }
        /// <summary>
        /// Shows an enlarged sketch in switch or window mode only, passing the mode, a localized
        /// hint title and the current CurrentStatus. Other modes open nothing.
        /// </summary>
        private void Zoom()
        {
            var _multilingual = LanguageHelper.LanguageResource;
            if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.SwitchMode)
            {
                // The window's view model is cast to SketchMapViewModel and filled before
                // ShowDialog, so the sketch opens already in the current state.
                var sketchMapWindow = new SketchMapWindow();
                (sketchMapWindow._ViewModel as SketchMapViewModel).Title = _multilingual["SwitchModeHint"];
                (sketchMapWindow._ViewModel as SketchMapViewModel).ExpansionInterfaceMode = ExpansionInterfaceMode.SwitchMode;
                (sketchMapWindow._ViewModel as SketchMapViewModel).CurrentStatus = CurrentStatus;
                sketchMapWindow.ShowDialog();
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.WindowMode)
            {
                var sketchMapWindow = new SketchMapWindow();
                (sketchMapWindow._ViewModel as SketchMapViewModel).Title = _multilingual["WindowModeHint"];
                (sketchMapWindow._ViewModel as SketchMapViewModel).ExpansionInterfaceMode = ExpansionInterfaceMode.WindowMode;
                (sketchMapWindow._ViewModel as SketchMapViewModel).CurrentStatus = CurrentStatus;
                sketchMapWindow.ShowDialog();
            }
        }
        /// <summary>
        /// Writes the active state, then the running mode, then only the selected mode's fields.
        /// Stored values belonging to the other modes are left as they were.
        /// </summary>
        public override void Save()
        {
            NngExtendInterfaceOption nngExtendInterfaceOption = _NngExtendInterfaceOption;

            // Close becomes On and Open becomes Off, the reverse of the mapping used when loading.
            if (SelectActiveState == ActiveState.Close) nngExtendInterfaceOption.ActiveState = SwitchStatus.On;
            else if (SelectActiveState == ActiveState.Open) nngExtendInterfaceOption.ActiveState = SwitchStatus.Off;

            if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.SwitchMode)
            {
                nngExtendInterfaceOption.RunningMode = ExtendInterfaceRunningMode.Switch;

                if (SelectReferenceValue == ReferenceValue.RealTimePressure) nngExtendInterfaceOption.SwitchMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.RealTimePressure;
                else if (SelectReferenceValue == ReferenceValue.VacuumSource) nngExtendInterfaceOption.SwitchMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.VacuumSource;
                else if (SelectReferenceValue == ReferenceValue.PositivePressureSource) nngExtendInterfaceOption.SwitchMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.PositivePressureSource;

                // The list is cleared and rebuilt from check boxes 0 to 2 only (Pumping, Vent,
                // Purge). Each Tag is parsed back to the enum, so a Tag that is not a member name
                // would make Enum.Parse throw.
                nngExtendInterfaceOption.SwitchMode_SystemStatusOption.Clear();
                for (int i = 0; i < 3; i++)
                {
                    if (AdditionalStatusList[i].IsChecked)
                    {
                        ExtendInterfaceSystemStatus extendInterfaceSystemStatus = (ExtendInterfaceSystemStatus)Enum.Parse(typeof(ExtendInterfaceSystemStatus), AdditionalStatusList[i].Tag);
                        nngExtendInterfaceOption.SwitchMode_SystemStatusOption.Add(extendInterfaceSystemStatus);
                    }
                }

                // The set and reset point are stored as they stand, including an equal pair that
                // the edit commands only warned about.
                _NngExtendInterfaceOption.SwitchMode_Setpoint = SetPoint;
                _NngExtendInterfaceOption.SwitchMode_Resetpoint = ResetPoint;
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.WindowMode)
            {
                nngExtendInterfaceOption.RunningMode = ExtendInterfaceRunningMode.Window;

                if (SelectReferenceValue == ReferenceValue.RealTimePressure) nngExtendInterfaceOption.WindowMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.RealTimePressure;
                else if (SelectReferenceValue == ReferenceValue.VacuumSource) nngExtendInterfaceOption.WindowMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.VacuumSource;
                else if (SelectReferenceValue == ReferenceValue.PositivePressureSource) nngExtendInterfaceOption.WindowMode_RefProcessVariable = ExtendInterfaceRefProcessVariable.PositivePressureSource;

                // Window mode is rebuilt from the same three check boxes, 0 to 2, into its own
                // status list.
                nngExtendInterfaceOption.WindowMode_SystemStatusOption.Clear();
                for (int i = 0; i < 3; i++)
                {
                    if (AdditionalStatusList[i].IsChecked)
                    {
                        ExtendInterfaceSystemStatus extendInterfaceSystemStatus = (ExtendInterfaceSystemStatus)Enum.Parse(typeof(ExtendInterfaceSystemStatus), AdditionalStatusList[i].Tag);
                        nngExtendInterfaceOption.WindowMode_SystemStatusOption.Add(extendInterfaceSystemStatus);
                    }
                }

                // The hysteresis and both window bounds are written; the unit symbol on
                // WindowRange is not saved.
                _NngExtendInterfaceOption.WindowMode_Hysteresis = LagValue;
                _NngExtendInterfaceOption.WindowMode_Lower = WindowRange.Lower;
                _NngExtendInterfaceOption.WindowMode_Upper = WindowRange.Upper;
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.StatusMode)
            {
                nngExtendInterfaceOption.RunningMode = ExtendInterfaceRunningMode.Status;

                // Status mode keeps every checked box across all six entries, in list order.
                nngExtendInterfaceOption.StatusMode_SystemStatusOption.Clear();
                foreach (var item in AdditionalStatusList)
                {
                    if (item.IsChecked)
                    {
                        ExtendInterfaceSystemStatus extendInterfaceSystemStatus = (ExtendInterfaceSystemStatus)Enum.Parse(typeof(ExtendInterfaceSystemStatus), item.Tag);
                        nngExtendInterfaceOption.StatusMode_SystemStatusOption.Add(extendInterfaceSystemStatus);
                    }
                }
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.ManualMode)
            {
                // Manual and Zero modes store only the running mode.
                nngExtendInterfaceOption.RunningMode = ExtendInterfaceRunningMode.Manual;
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.ZeroMode)
            {
                nngExtendInterfaceOption.RunningMode = ExtendInterfaceRunningMode.Zero;
            }

            var isSaveScuessful = false;
            // A false flag shows the localized save-failed dialog and keeps the window open. Only
            // a true flag closes it through RaiseCloseRequest(true).
            if (!isSaveScuessful)
            {
                var _multilingual = LanguageHelper.LanguageResource;
                var informationDialog = new InformationDialog(_multilingual["Save"], CombineMultiLanguage(new List<string> { _multilingual["Save"], _multilingual["Failed"] }), false);
                informationDialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
        /// <summary>
        /// Derives CurrentStatus from the mode and active state, plus in switch mode the order of
        /// the set and reset points. In switch mode, Close gives 1 when SetPoint &gt; ResetPoint
        /// and 3 otherwise; Open gives 2 or 4. For example, 12.345 and 9.876 with Open give 2.
        /// Equal points fall to 3 or 4 because the test is strict. In window mode, Close gives 2
        /// and Open gives 1. Other modes leave the value unchanged.
        /// </summary>
        private void RefreshSketchMap()
        {
            if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.SwitchMode)
            {
                if (SelectActiveState == ActiveState.Close)
                {
                    CurrentStatus = SetPoint > ResetPoint ? 1 : 3;
                }
                else if (SelectActiveState == ActiveState.Open)
                {
                    CurrentStatus = SetPoint > ResetPoint ? 2 : 4;
                }
            }
            else if (SelectExpansionInterfaceMode == ExpansionInterfaceMode.WindowMode)
            {
                if (SelectActiveState == ActiveState.Close)
                {
                    CurrentStatus = 2;
                }
                else if (SelectActiveState == ActiveState.Open)
                {
                    CurrentStatus = 1;
                }
            }
        }
    }
}
