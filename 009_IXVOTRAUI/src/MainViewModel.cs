/*
 * Links the main window to the controller through the static NngClient APIs. It mirrors each
 * live-data push into a bound LiveData object, plus the colours, icons and extra-info rows shown
 * with it. It opens and closes remote-driven windows for relief or calibration, diagnostics and
 * module changes. Each of these has a flag gate, so repeated start events open only one window
 * until a stop event arrives. Button commands read current values from the controller and open a
 * keyboard or dialog. They then send the change and show a failure dialog when the API reports an
 * error.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.Helper;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using IXVOTRA.UI.Views.Diglog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI
{
    /// <inheritdoc cref="WindowViewModelBase" />
    internal class MainViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts at -1, so the count from the first live update always differs from it and is
        /// stored.
        /// </summary>
        private int _AutoZeroExecutedCount = -1;
        /// <summary>
        /// ReceiveLiveData never replaces this object. It copies fields into it one by one, so
        /// bindings to LiveData keep pointing at the same instance across updates.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        /// <summary>
        /// Filled in place by NngClientHelper.GetExtendInfoList on every live update, on the UI
        /// dispatcher.
        /// </summary>
        private ObservableCollection<ExtendInfo> _ExtendInfoList = new ObservableCollection<ExtendInfo>();
        /// <summary>
        /// True by default. Each live update sets it false only when the value has exactly 7
        /// digits, and true for any other digit count.
        /// </summary>
        private bool _IsZoomValue = true;

        public LiveData LiveData
        {
            get
            {
                return _LiveData;
            }

            set
            {
                SetProperty(ref _LiveData, value);
            }
        }

        public ObservableCollection<ExtendInfo> ExtendInfoList
        {
            get
            {
                return _ExtendInfoList;
            }

            set
            {
                SetProperty(ref _ExtendInfoList, value);
            }
        }

        public bool IsZoomValue
        {
            get
            {
                return _IsZoomValue;
            }

            set
            {
                SetProperty(ref _IsZoomValue, value);
            }
        }

        public ICommand EditSetPointCommand { get; set; }

        public ICommand SelectUnitCommand { get; set; }

        public ICommand EditValueCommand { get; set; }

        public ICommand VentCommand { get; set; }

        public ICommand MeasureCommand { get; set; }

        public ICommand ControlCommand { get; set; }

        public ICommand ZeroCommand { get; set; }

        public ICommand EditExtendInfoCommand { get; set; }

        public ICommand ControlSettingCommand { get; set; }

        public ICommand MeasureSettingCommand { get; set; }

        public ICommand SetMoveToThePreviousCommand { get; set; }

        public ICommand SetMoveToTheNextCommand { get; set; }

        public ICommand SetStepValueCommand { get; set; }

        private MainWindow mainWindow;

        private IXVOTRA.UI.Views.MaintenancePressureReliefRemoteWindow maintenancePressureReliefRemoteWindow;

        /// <summary>
        /// Set true when the relief or calibration window is opened, so the stop event knows there
        /// is something to close.
        /// </summary>
        private bool _IsPressureReliefOpened = false;
        /// <summary>
        /// Gates the start event. Only the first start after construction or after a stop opens a
        /// window. In the shown code this flag and _IsPressureReliefOpened are always flipped
        /// together to opposite values.
        /// </summary>
        private bool _IsPressureReliefFirstOpened = true;

        private IXVOTRA.UI.Views.DiagnoseStartWindow diagnoseStartWindow;

        /// <summary>
        /// Set true when the diagnostic window is opened. The close event does nothing unless it is
        /// set.
        /// </summary>
        private bool _IsProcessDiagnosticOpened = false;
        /// <summary>
        /// Lets only one diagnostic window open per open/close cycle. It is always set opposite to
        /// _IsProcessDiagnosticOpened.
        /// </summary>
        private bool _IsProcessDiagnosticFirstOpened = true;

        private IXVOTRA.UI.Views.ModuleChangingDialog moduleChangingDialog;
        /// <summary>
        /// True means the module-changing dialog may still be shown. It is cleared when the dialog
        /// opens and set back once the change ends, so repeated updates during one change show the
        /// dialog once.
        /// </summary>
        private bool isModuleChangingProcess = true;

        /// <summary>
        /// Wires every command to its private handler. It then subscribes to static API events, so
        /// live data and remote process events reach this view model for as long as those
        /// subscriptions stand.
        /// </summary>
        public MainViewModel(MainWindow window)
        {
            mainWindow = window;
            EditSetPointCommand = new RelayCommand(EditSetPoint);
            SelectUnitCommand = new RelayCommand(SelectUnit);
            EditValueCommand = new RelayCommand(EditValue);
            VentCommand = new RelayCommand(Vent);
            MeasureCommand = new RelayCommand(Measure);
            ControlCommand = new RelayCommand(Control);
            ZeroCommand = new RelayCommand(Zero);
            EditExtendInfoCommand = new RelayCommand(EditExtendInfo);
            ControlSettingCommand = new RelayCommand(ControlSetting);
            MeasureSettingCommand = new RelayCommand(MeasureSetting);
            SetMoveToThePreviousCommand = new RelayCommand(SetMoveToThePrevious);
            SetMoveToTheNextCommand = new RelayCommand(SetMoveToTheNext);
            SetStepValueCommand = new RelayCommand(SetStepValue);

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IXVOTRA.NngClient.API.SystemAPI.ProcessDiagnosticUIOpenEvent += SystemAPI_ProcessDiagnosticUIOpenEvent;
            IXVOTRA.NngClient.API.SystemAPI.ProcessDiagnosticUICloseEvent += SystemAPI_ProcessDiagnosticUICloseEvent;
            IXVOTRA.NngClient.API.SystemAPI.SCPIProcessUIStartEvent += SystemAPI_SCPIProcessUIStartEvent;
            IXVOTRA.NngClient.API.SystemAPI.SCPIProcessUIStopEvent += SystemAPI_SCPIProcessUIStopEvent;
        }

        /// <summary>
        /// Opens the remote relief or calibration window for the announced process and role. The
        /// flags are changed before the work is queued, so a second start event that arrives before
        /// the window appears is already ignored.
        /// </summary>
        private void SystemAPI_SCPIProcessUIStartEvent(ProcessItem arg1, IXVOTRA.Common.Enum.NngCalibrationRole arg2)
        {
            if (_IsPressureReliefFirstOpened)
            {
                _IsPressureReliefOpened = true;
                _IsPressureReliefFirstOpened = false;
                // Task.Run plus Dispatcher.Invoke means this event handler returns at once. Window
                // creation and Show still happen on the UI thread, as WPF windows require.
                Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var languageResource = LanguageHelper.LanguageResource;
                        maintenancePressureReliefRemoteWindow = new Views.MaintenancePressureReliefRemoteWindow(arg1, arg2);
                        var title = string.Empty;
                        // Picks the localized title by process. Any other ProcessItem value leaves
                        // the title an empty string.
                        switch (arg1)
                        {
                            case ProcessItem.CalibrationAuto:
                                title = languageResource["ValvesSelfCalibration"];
                                break;
                            case ProcessItem.CalibrationSourceModule:
                                title = languageResource["LiquidSourceModuleCalibration"];
                                break;
                            case ProcessItem.Exhaust:
                                title = languageResource["SystemPressureRelief"];
                                break;
                            default:
                                break;
                        }
                        (maintenancePressureReliefRemoteWindow._ViewModel as ViewModels.MaintenancePressureReliefRemoteViewModel).Title = title;
                        maintenancePressureReliefRemoteWindow.Show();
                    });
                });
            }
        }

        /// <summary>
        /// Closes the remote window only if a start event opened one. It then resets both flags so
        /// the next start event can open a new window.
        /// </summary>
        private void SystemAPI_SCPIProcessUIStopEvent(ProcessItem arg1, IXVOTRA.Common.Enum.NngCalibrationRole arg2)
        {
            if (_IsPressureReliefOpened)
            {
                if (maintenancePressureReliefRemoteWindow != null)
                {
                    // Invoke is synchronous here, so this handler waits until the window has
                    // closed on the UI thread before resetting the flags.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        maintenancePressureReliefRemoteWindow.Close();
                    });
                }
                _IsPressureReliefOpened = false;
                _IsPressureReliefFirstOpened = true;
            }
        }

        /// <summary>
        /// The byte from the controller is cast to ControllerProcessTestType. The matching language
        /// key is then passed to a new DiagnoseStartWindow, but only for the first open event of a
        /// cycle.
        /// </summary>
        private void SystemAPI_ProcessDiagnosticUIOpenEvent(byte obj)
        {
            if (_IsProcessDiagnosticFirstOpened)
            {
                _IsProcessDiagnosticOpened = true;
                _IsProcessDiagnosticFirstOpened = false;
                var controllerProcessTestType = (ControllerProcessTestType)obj;
                var strDiagnoseType = string.Empty;
                // Some named cases set no key, for example Pressurization_100 and the
                // BoosterCylinder 10MPa, 70MPa and 50mm tests. Unknow and any unnamed value also
                // set no key. All of these still open the window, with an empty string as its
                // type.
                switch (controllerProcessTestType)
                {
                    case ControllerProcessTestType.Pressurization_100:
                        break;
                    case ControllerProcessTestType.LowLeakAndEmpty_101:
                        strDiagnoseType = "LowPressureModulePressureLeakAndDrainTest";
                        break;
                    case ControllerProcessTestType.HighLeakAndEmpty_102:
                        strDiagnoseType = "HighPressureModulePressureLeakAndDrainTest";
                        break;
                    case ControllerProcessTestType.LiquidPumpEfficiency_103:
                        strDiagnoseType = "LiquidPumpEfficiencyTest";
                        break;
                    case ControllerProcessTestType.LiquidPumpAdjustSpeed_104:
                        strDiagnoseType = "SpeedRegulationTestOfLiquidPumpMotor";
                        break;
                    case ControllerProcessTestType.AccumulatorChargingPressure_105:
                        strDiagnoseType = "AccumulatorChargingPressureTest";
                        break;
                    case ControllerProcessTestType.GridRulerMeasurement_106:
                        strDiagnoseType = "CapacitanceDeletionRulerMeasurement";
                        break;
                    case ControllerProcessTestType.BoosterCylinder10MPa_111:
                        break;
                    case ControllerProcessTestType.BoosterCylinder70MPa_112:
                        break;
                    case ControllerProcessTestType.BoosterCylinder50mm_113:
                        break;
                    case ControllerProcessTestType.BoosterCylinderPistonRunningIn_114:
                        strDiagnoseType = "RunningInOfBoosterCylinderPiston";
                        break;
                    case ControllerProcessTestType.BoosterCylinderMotorSpeed_115:
                        strDiagnoseType = "BoosterCylinderMotorSpeedTest";
                        break;
                    case ControllerProcessTestType.PressureControl_130:
                        strDiagnoseType = "PressureControl";
                        break;
                    case ControllerProcessTestType.SensorZeroPointDetection_150:
                        strDiagnoseType = "SensorZeroDetection";
                        break;
                    case ControllerProcessTestType.ComponentInitialTest_120:
                        strDiagnoseType = "InitialInspectionOfComponents";
                        break;
                    case ControllerProcessTestType.LiquidSelfDiagnosis_121:
                        strDiagnoseType = "HydraulicPlateSelfDiagnosis";
                        break;
                    case ControllerProcessTestType.PumpTest_200:
                        strDiagnoseType = "PumpTest";
                        break;
                    case ControllerProcessTestType.Unknow:
                        break;
                    default:
                        break;
                }

                // As with the relief window, window creation is queued so the event caller is not
                // blocked, while the UI work still runs on the dispatcher.
                Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        diagnoseStartWindow = new Views.DiagnoseStartWindow(strDiagnoseType);
                        diagnoseStartWindow.Show();
                    });
                });
            }
        }

        /// <summary>
        /// Closes the diagnostic window opened by the open event and resets the gate flags. When no
        /// window was opened, nothing happens.
        /// </summary>
        private void SystemAPI_ProcessDiagnosticUICloseEvent()
        {
            if (_IsProcessDiagnosticOpened)
            {
                if (diagnoseStartWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (diagnoseStartWindow._ViewModel != null)
                        {
                            // Detaches the window's view model from the static
                            // ProcessDiagnosticUIStartOrStopEvent before closing. Otherwise the
                            // static event would keep calling into, and referencing, a closed
                            // window's view model.
                            IXVOTRA.NngClient.API.SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= (diagnoseStartWindow._ViewModel as DiagnoseStartViewModel).SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                        }
                        diagnoseStartWindow.Close();
                    });
                }
                _IsProcessDiagnosticOpened = false;
                _IsProcessDiagnosticFirstOpened = true;
            }
        }

        /// <summary>
        /// 主页面刷新
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            // Copies the plain display fields straight across. The fields below are derived from
            // flags, theme and enums before they are assigned.
            LiveData.RangeText = liveData.RangeText;
            LiveData.SetPoint = liveData.TargetValue;
            LiveData.SetPointText = liveData.TargetValueText;
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            LiveData.ValueText = liveData.ValueText;
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.ManualStepMode = liveData.ManualStepMode;
            LiveData.ManualStepValueText = liveData.ManualStepValueText;
            // Example: Digits 7 gives IsZoomValue false. Digits 6 or 8 gives true.
            if (liveData.Digits == 7)
            {
                IsZoomValue = false;
            }
            else
            {
                IsZoomValue = true;
            }
            // Value colour precedence is over-range first, then stable, then the theme default. An
            // over-range reading gets the over-range colour even when it is also stable. A reading
            // that is neither gets the dark-theme or light-theme text colour.
            if (liveData.IsOverRange)
            {
                LiveData.ValueTextColor = "#FF0000";
            }
            else
            {
                if (liveData.IsStabled)
                {
                    LiveData.ValueTextColor = "#02803C";
                }
                else
                {
                    if (UserConfig.Instance.Theme == ThemeType.Dark)
                        LiveData.ValueTextColor = "#CCCCCC";
                    else
                        LiveData.ValueTextColor = "#111111";
                }
            }
            // A custom unit is shown in the same colour used for a stable value. Other units use a
            // theme-dependent colour.
            if (liveData.IsCustomUnit)
            {
                LiveData.UnitTextColor = "#02803C";
            }
            else
            {
                if (UserConfig.Instance.Theme == ThemeType.Dark)
                    LiveData.UnitTextColor = "#BBBBBB";
                else
                    LiveData.UnitTextColor = "#333333";
            }
            if (_AutoZeroExecutedCount != liveData.AutoZeroExecutedCount)
            {
                _AutoZeroExecutedCount = liveData.AutoZeroExecutedCount;
            }
            // ExtendInfoList is an ObservableCollection bound to WPF controls, so its contents
            // must change on the UI thread. Invoke waits for the rebuild before the rest of the
            // update continues.
            Application.Current.Dispatcher.Invoke(() =>
            {
                IXVOTRA.UI.Helper.NngClientHelper.GetExtendInfoList(ExtendInfoList, liveData.StatisticsInfo, liveData.RealTimeInfo);
            });
            LiveData.ControllerMode = liveData.ControllerMode;
            // Maps the working pattern to a drawing-image resource key. A pattern not listed here
            // leaves the icon from the previous update in place.
            switch (LiveData.ControllerMode)
            {
                case IXVOTRA.Common.Enum.ControlWorkingPattern.Fast:
                    LiveData.ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    break;
                case IXVOTRA.Common.Enum.ControlWorkingPattern.Standard:
                    LiveData.ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    break;
                case IXVOTRA.Common.Enum.ControlWorkingPattern.Custom:
                    LiveData.ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    break;
            }

            LiveData.SetPointLimitsEnable = liveData.SetPointLimitsEnable;
            LiveData.AutoZeroEnable = liveData.AutoZeroEnable;
            LiveData.ZeroEnable = liveData.ZeroEnable;
            LiveData.HeightCorrectionEnable = liveData.HeightCorrectionEnable;
            LiveData.TareEnable = liveData.TareEnable;
            LiveData.FilterEnable = liveData.FilterEnable;

            // Only Manual and Auto change the range-mode icon. Any other mode keeps whatever icon
            // was set before.
            if (liveData.RangeSelectionMode == IXVOTRA.Common.Enum.RangeSelectionMode.Manual)
            {
                LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (liveData.RangeSelectionMode == IXVOTRA.Common.Enum.RangeSelectionMode.Auto)
            {
                LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }

            // The module type is switched on as an int, and each branch picks a Black icon for
            // non-dark themes and a White icon for the dark theme. -1 and 1 share one icon, as do
            // 4 and 5, and 6 and 7. Any other value, such as 0, leaves the range icon unchanged.
            switch ((int)liveData.ControllerPMType)
            {
                case -1:
                case 1:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "intModule_Black_Range_DrawingImage"
                        : "intModule_White_Range_DrawingImage";
                    break;
                // Type 2 depends on the board. Liquid gets the pmh icon and Gas gets the int icon.
                // Any other board type leaves the icon unchanged.
                case 2:
                    if (liveData.BoardType == IXVOTRA.Common.Enum.ControllerBoardType.Liquid)
                    {
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "pmhModule_Black_Range_DrawingImage"
                        : "pmhModule_White_Range_DrawingImage";
                    }
                    else if (liveData.BoardType == IXVOTRA.Common.Enum.ControllerBoardType.Gas)
                        LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "intModule_Black_Range_DrawingImage"
                        : "intModule_White_Range_DrawingImage";
                    break;
                case 3:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "pmlModule_Black_Range_DrawingImage"
                        : "pmlModule_White_Range_DrawingImage";
                    break;
                case 4:
                case 5:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "extModule_Black_Range_DrawingImage"
                        : "extModule_White_Range_DrawingImage";
                    break;
                case 6:
                case 7:
                    LiveData.RangeSelectIconSource = UserConfig.Instance.Theme != ThemeType.Dark
                        ? "atmModule_Black_Range_DrawingImage"
                        : "atmModule_White_Range_DrawingImage";
                    break;
                default:
                    break;
            }

            // Example trace: status CtrlModuleChanging at progress 40 shows the dialog, and at 70
            // nothing new happens. At progress 100 the else branch closes the dialog and calls
            // SetMeasure. Any other status also closes a dialog left open.
            if (liveData.ControlStatus == ControllerRunningStatus.CtrlModuleChanging && liveData.ControlExecutinngProgress < 100)
            {
                // The gate flag keeps later updates of the same change from creating more dialogs.
                if (isModuleChangingProcess)
                {
                    isModuleChangingProcess = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog = new ModuleChangingDialog();
                        moduleChangingDialog.Show();
                    });
                }
            }
            else
            {
                // Runs on every update that is not an in-progress module change. The null check
                // makes it act only when a dialog is actually open.
                if (moduleChangingDialog != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog.Close();
                        // After the dialog closes, its owner window is activated so focus returns
                        // to the window behind it. The field is cleared so later updates skip this
                        // block.
                        var window = Window.GetWindow(moduleChangingDialog).Owner;
                        if (window != null)
                        {
                            window.Activate();
                        }
                        moduleChangingDialog = null;
                    });
                }

                // Reached only when the status is still CtrlModuleChanging with progress at or
                // above 100. It switches the controller to measure mode, and repeats this on each
                // such update.
                if (liveData.ControlStatus == ControllerRunningStatus.CtrlModuleChanging)
                {
                    NngClient.API.ControllerAPI.SetMeasure();
                }
                // Re-arms the dialog so the next module change shows it again.
                isModuleChangingProcess = true;
            }
        }

        public override void SystemSettings()
        {
            var systemSettingWindow = new Views.SystemSettingWindow();
            systemSettingWindow.ShowDialog();
        }

        /// <summary>
        /// 控制中心
        /// </summary>
        public override void ControlCenter()
        {
            // The key tone plays only when the user setting enables button tones, before the modal
            // window opens.
            if(UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
            var controlCenterWindow = new Views.ControlCenterWindow();
            controlCenterWindow.ShowDialog();
        }

        /// <summary>
        /// 应用设置
        /// </summary>
        public override void AppSettings()
        {
            var appWindow = new ApplicationWindow();
            appWindow.ShowDialog();
        }

        /// <summary>
        /// Reads the current target's range, unit and text, then lets the user type a new set point
        /// within Lrv to Urv. The parsed number is sent back with the same unit id and pressure
        /// type taken from that target info. A failure shows a message chosen by the result code.
        /// </summary>
        private void EditSetPoint()
        {
            var languageResource = LanguageHelper.LanguageResource;
            var targetInfo = NngClient.API.ControllerAPI.GetTargetInfo();
            // The leading space separates the unit from the number where the keyboard displays the
            // range.
            var strUnit = " " + targetInfo.UnitText;
            var keyboardWindow = new SetpointKeyboard(languageResource["SetPoint"], new ValueRangeType(targetInfo.Lrv, targetInfo.Urv, strUnit, true, true), targetInfo.TargetValueText);
            var result = keyboardWindow.ShowDialog();
            if (result.Value)
            {
                // Runs only when the keyboard dialog returned true, meaning the user confirmed a
                // value.
                var nngResultModel = NngClient.API.ControllerAPI.SetTarget(double.Parse(keyboardWindow.ReturnValue), targetInfo.UnitId, targetInfo.PType);
                if (!nngResultModel.IsSuccess)
                {
                    var errorInfoDialog = new ErrorInfoDialog(languageResource["SetPoint"],
                        NngMutualInfoHelper.GetSystemErrorMessage(nngResultModel.Code));
                    errorInfoDialog.ShowDialog();
                }
            }
        }

        private void SelectUnit()
        {
            var selectUnitWindow = new Views.SelectUnitWindow();
            var result = selectUnitWindow.ShowDialog();
            if (result.Value)
            {
                // The chosen unit id is read from the dialog's view model after it closes. The
                // result is only a bool, so a failure shows a generic setting-failed message.
                var isSet = NngClient.API.Module.ModuleAPI.SetCurrentRangeUnit((selectUnitWindow.DataContext as ViewModels.SelectUnitViewModel).SelectUnitID);
                if (!isSet)
                {
                    var languageResource = LanguageHelper.LanguageResource;
                    var theFailDialog = new InformationDialog(languageResource["Setting"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }));
                    theFailDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Editing the value and editing the set point share the same flow.
        /// </summary>
        private void EditValue() 
        {
            EditSetPoint();
        }

        /// <summary>
        /// SetVent reports only success or failure, so the failure dialog joins the localized
        /// Evacuate and Failed words rather than showing an error code.
        /// </summary>
        private void Vent()
        {
            var isVented = NngClient.API.ControllerAPI.SetVent();
            if (!isVented)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var ventFailDialog = new InformationDialog(languageResource["Evacuate"], CombineMultiLanguage(new List<string>() { languageResource["Evacuate"], languageResource["Failed"] }));
                ventFailDialog.ShowDialog();
            }
        }

        private void Measure()
        {
            var isMeasure = NngClient.API.ControllerAPI.SetMeasure();
            if (!isMeasure)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var measureFailDialog = new InformationDialog(languageResource["Measure"], CombineMultiLanguage(new List<string>() { languageResource["Measure"], languageResource["Failed"] }));
                measureFailDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Unlike Vent and Measure, SetControl returns a result code, and the error dialog shows
        /// the system message for that code.
        /// </summary>
        private void Control()
        {
            var nngResult = NngClient.API.ControllerAPI.SetControl();
            if (!nngResult.IsSuccess)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var controlFailDialog = new ErrorInfoDialog(languageResource["Control"],
                        NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code));
                controlFailDialog.ShowDialog();
            }
        }

        private void Zero()
        {
            // Does nothing unless the latest live update allowed zeroing.
            if (!LiveData.ZeroEnable) return;
            var safePress = string.Empty;
            var safeUnit = string.Empty;
            // Asks whether the system must be vented before zeroing. When it must, the safe
            // pressure and unit come back through the out parameters and no zeroing dialog is
            // shown.
            var isGetVented = NngClient.API.ControllerAPI.GetVentBeforeZero(out safePress, out safeUnit);
            if (isGetVented)
            {
                var languageResource = LanguageHelper.LanguageResource;
                // Example: safePress "10" and safeUnit "kPa" insert "(10 kPa)" as the single
                // format argument of the tip text.
                string message = string.Format(languageResource["ZeroHighPressureTip"], "(" + safePress + " " + safeUnit + ")");
                var zeroDialog = new InformationDialog(languageResource["Tip"], message);
                zeroDialog.ShowDialog();
            }
            else
            {
                var zeroDialog = new ZeroDialog();
                var result = zeroDialog.ShowDialog();
                // A dialog result of false, or no result at all, counts as a failed zero and shows
                // the failure message.
                if (!result.HasValue || !result.Value)
                {
                    var languageResource = LanguageHelper.LanguageResource;
                    var zeroFailDialog = new InformationDialog(languageResource["ZeroClearing"], CombineMultiLanguage(new List<string>() { languageResource["ZeroClearing"], languageResource["Failed"] }));
                    zeroFailDialog.ShowDialog();
                }
            }
        }

        private void EditExtendInfo()
        {
            var selectExtendInfoWindow = new SelectExtendInfoWindow();
            selectExtendInfoWindow.ShowDialog();
        }

        private void ControlSetting()
        {
            var setPointParamsPreviewWindow = new ParamsPreviewWindow();
            setPointParamsPreviewWindow.ShowDialog();
        }

        private void MeasureSetting()
        {
            var manualRange = new MeasureSettingWindow();
            manualRange.ShowDialog();
        }

        /// <summary>
        /// Steps the controller to the previous point. A failed result shows the system message for
        /// its code under the Tip title.
        /// </summary>
        private void SetMoveToThePrevious()
        {
            var nngResult = NngClient.API.ControllerAPI.SetMoveToThePrevious();
            if (!nngResult.IsSuccess)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var message = NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code);
                var errorInfoDialog = new ErrorInfoDialog(languageResource["Tip"], message);
                errorInfoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Mirror of SetMoveToThePrevious for the next point, with the same error handling.
        /// </summary>
        private void SetMoveToTheNext()
        {
            var nngResult = NngClient.API.ControllerAPI.SetMoveToTheNext();
            if (!nngResult.IsSuccess)
            {
                var languageResource = LanguageHelper.LanguageResource;
                var message = NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code);
                var errorInfoDialog = new ErrorInfoDialog(languageResource["Tip"], message);
                errorInfoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// The keyboard is bounded by the controller's manual step range, shows no unit, and starts
        /// from the step text of the last live update.
        /// </summary>
        private void SetStepValue()
        {
            var languageResource = LanguageHelper.LanguageResource;
            var manualStepRange = NngClient.API.ControllerAPI.GetManualStepRange();
            var keyboardWindow = new DigitalKeyboard(languageResource["StepValue"], new ValueRangeType(manualStepRange.LRV, manualStepRange.URV, string.Empty, true, true), LiveData.ManualStepValueText);
            var result = keyboardWindow.ShowDialog();
            if (result.Value)
            {
                // The step is sent in the unit id of the last live update, not one read fresh from
                // the controller.
                var isSet = NngClient.API.ControllerAPI.SetValueModeStepValue(double.Parse(keyboardWindow.ReturnValue), LiveData.UnitID);
                if (!isSet)
                {
                    var theFailDialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }));
                    theFailDialog.ShowDialog();
                }
            }
        }
    }

    /// <summary>
    /// Sort SortList Items
    /// </summary>
    public class ExtendInfoCompare : IComparer<ExtendInfo>
    {
        /// <summary>
        /// Orders items by SortIndex ascending. Equal indices compare as 0, so their relative order
        /// depends on the sort that uses this comparer.
        /// </summary>
        public int Compare(ExtendInfo info1, ExtendInfo info2)
        {
            return info1.SortIndex.CompareTo(info2.SortIndex);
        }
    }
}
