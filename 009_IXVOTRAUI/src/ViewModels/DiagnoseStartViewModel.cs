/*
 * Runs one controller process diagnostic chosen by a string key, shows its live progress and
 * liquid-circuit readings, and reports the outcome in a dialog. The constructor maps the key to a
 * ControllerProcessTestType and a localized title, then subscribes to the controller's live-data
 * event and to a system start/stop event. A run begins from Start after the user confirms, or from
 * the system event without a prompt. While the run is active, each live-data frame updates
 * LiveData and LiquidCircuitInfo, and a progress of 100 or more during ProcessTest ends it with a
 * result dialog on the UI thread. GoBack and GoHomepage stop the test and detach both handlers.
 */
using System;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.MasterStyle;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    public class DiagnoseStartViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts true and is cleared only by the system start/stop event, never set back here, so
        /// after that event no result dialog is shown for any later run of this instance.
        /// </summary>
        private bool isShowSuccess = true;

        public DiagnoseStartViewModel(string param)
        {
            this.StartCommand = new RelayCommand(Start);
            this.StopCommand = new RelayCommand(Stop);
            _DiagnoseTypeText = param;
            InitData(param);
            // This handler and the system event handler below must be detached when leaving the
            // page, which GoBack and GoHomepage do.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;

            // Starts the displayed progress at zero before the first live-data frame arrives.
            this.LiveData.ControlExecutinngProgress=0;

            SystemAPI.ProcessDiagnosticUIStartOrStopEvent += SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
        }
        /// <summary>
        /// Toggles the test with no confirmation dialog: a running test is stopped, otherwise a run
        /// is started for the same test type that Start would use.
        /// </summary>
        public void SystemAPI_ProcessDiagnosticUIStartOrStopEvent()
        {
            isShowSuccess = false;
            // Removing and then adding ensures the handler is attached even if navigation had
            // detached it, and a single existing subscription does not become two.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            if (IsInProgress)
            {
                StopTest();
            }
            else
            {
                // IsValidateProgress must be true, or ReceiveLiveData never checks for completion
                // and no result is reported.
                IsValidateProgress = true;
                IsInProgress = true;
                ControllerAPI.EntryProcessDiagnostic();
                ControllerAPI.SetProcessDiagnosticItem((byte)_DiagnoseType);
            }
        }
        /// <summary>
        /// Maps the key to a test type and a localized title, for example "PumpTest" gives
        /// PumpTest_200. An unlisted key leaves the type Unknow and uses the key itself as the
        /// title resource.
        /// </summary>
        private void InitData(string diagnoseType)
        {
            var lanSource = LanguageHelper.LanguageResource;
            switch (diagnoseType)
            {
                case "BoosterCylinderMotorSpeedTest":
                    Title = lanSource["BoosterCylinderMotorSpeedTest"];
                    _DiagnoseType = ControllerProcessTestType.BoosterCylinderMotorSpeed_115;
                    break;
                case "InitialInspectionOfComponents":
                    Title = lanSource["InitialInspectionOfComponents"];
                    _DiagnoseType = ControllerProcessTestType.ComponentInitialTest_120;
                    break;
                case "LiquidPumpEfficiencyTest":
                    Title = lanSource["LiquidPumpEfficiencyTest"];
                    _DiagnoseType = ControllerProcessTestType.LiquidPumpEfficiency_103;
                    break;
                case "CapacitanceDeletionRulerMeasurement":
                    Title = lanSource["CapacitanceDeletionRulerMeasurement"];
                    _DiagnoseType = ControllerProcessTestType.GridRulerMeasurement_106;
                    break;
                case "PumpTest":
                    Title = lanSource["PumpTest"];
                    _DiagnoseType = ControllerProcessTestType.PumpTest_200;
                    break;
                case "HydraulicPlateSelfDiagnosis":
                    Title = lanSource["HydraulicPlateSelfDiagnosis"];
                    _DiagnoseType = ControllerProcessTestType.LiquidSelfDiagnosis_121;
                    break;
                case "SpeedRegulationTestOfLiquidPumpMotor":
                    Title = lanSource["SpeedRegulationTestOfLiquidPumpMotor"];
                    _DiagnoseType = ControllerProcessTestType.LiquidPumpAdjustSpeed_104;
                    break;
                case "LowPressureModulePressureLeakAndDrainTest":
                    Title = lanSource["LowPressureModulePressureLeakAndDrainTest"];
                    _DiagnoseType = ControllerProcessTestType.LowLeakAndEmpty_101;
                    break;
                case "RunningInOfBoosterCylinderPiston":
                    Title = lanSource["RunningInOfBoosterCylinderPiston"];
                    _DiagnoseType = ControllerProcessTestType.BoosterCylinderPistonRunningIn_114;
                    break;
                case "HighPressureModulePressureLeakAndDrainTest":
                    Title = lanSource["HighPressureModulePressureLeakAndDrainTest"];
                    _DiagnoseType = ControllerProcessTestType.HighLeakAndEmpty_102;
                    break;
                case "AccumulatorChargingPressureTest":
                    Title = lanSource["AccumulatorChargingPressureTest"];
                    _DiagnoseType = ControllerProcessTestType.AccumulatorChargingPressure_105;
                    break;
                case "PressureControl":
                    Title = lanSource["PressureControl"];
                    _DiagnoseType = ControllerProcessTestType.PressureControl_130;
                    break;
                case "SensorZeroDetection":
                    Title = lanSource["SensorZeroDetection"];
                    _DiagnoseType = ControllerProcessTestType.SensorZeroPointDetection_150;
                    break;
                default:
                    _DiagnoseType = ControllerProcessTestType.Unknow;
                    Title = lanSource[diagnoseType];
                    break;
            }
        }

        /// <summary>
        /// Runs for every controller frame, whether or not a test is active.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.LiveData.UnitID=liveData.UnitID;
            this.LiveData.UnitText=liveData.UnitText;
            this.LiveData.ControlStatus= liveData.ControlStatus;
            // Progress is copied only while the controller reports ProcessTest, so frames with
            // other statuses keep the last progress value.
            if (this.LiveData.ControlStatus == ControllerRunningStatus.ProcessTest)
                this.LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            if (IsValidateProgress)
            {
                // Exactly 100 means success and anything above 100 means failure. For example, 100
                // shows the success tip, while 101 shows the controller's diagnostic message
                // marked as failed.
                if (this.LiveData.ControlStatus == ControllerRunningStatus.ProcessTest && this.LiveData.ControlExecutinngProgress >= 100)
                {
                    // Dialogs and bound properties must be touched on the UI thread. Invoke is
                    // synchronous and ShowDialog is modal, so the thread raising the event waits
                    // until the user closes the dialog.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        var lanSource = LanguageHelper.LanguageResource;
                        string title = lanSource[_DiagnoseTypeText];
                        string message = string.Empty;
                        bool isSuccess = true;
                        if (this.LiveData.ControlExecutinngProgress == 100)
                        {
                            ControllerAPI.GetNngProcessDiagnosticMessages((byte)_DiagnoseType);
                            message = lanSource["DiagnoseSuccessTip"];
                            // Only the accumulator charging test appends its measured accumulator
                            // value, taken from the frame's RealTimeInfo. If no Accumulator entry
                            // is present, the message stays just the success tip.
                            if (_DiagnoseType == ControllerProcessTestType.AccumulatorChargingPressure_105)
                            {
                                var d = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == Common.Enum.ExtendInfoType.Accumulator);
                                if (d != null)
                                {
                                    message += "\r\n" + lanSource["RunningInfo_Ac"] + lanSource["Colon"] + " " + d.ValueText + d.UnitText;
                                }
                            }
                            isSuccess = true;
                        }
                        else if (this.LiveData.ControlExecutinngProgress > 100)
                        {
                            message = ControllerAPI.GetNngProcessDiagnosticMessages((byte)_DiagnoseType).DiagnosticMessage;
                            isSuccess = false;
                        }
                        IsInProgress = false;
                        if (isShowSuccess)
                        {
                            InformationDialog informationDialog = new InformationDialog(title, message, isSuccess);
                            informationDialog.ShowDialog();
                        }

                        // Clearing the flag stops later frames that still report 100 or more from
                        // reporting the same result again, until Start or the system event starts
                        // a new run.
                        IsValidateProgress = false;
                    });
                }
            }
            // Circuit readings are applied only when the frame carries them, so otherwise the last
            // shown values remain.
            if (liveData.LiquidCircuitInfo != null)
            {
                ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
            }
        }

        /// <summary>
        /// Copies the controller's text forms of each reading into the bound model. Viso is kept as
        /// a bool and is also shown as "on" or "off".
        /// </summary>
        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            this.LiquidCircuitInfo.PistonOut = info.PistonOutText;
            this.LiquidCircuitInfo.PistonPos = info.PistonPosText;
            this.LiquidCircuitInfo.PistonRpm = info.PistonRpm;
            this.LiquidCircuitInfo.PumpOut = info.PumpOutText;             
            this.LiquidCircuitInfo.PumpRpm = info.PumpRpm;
            this.LiquidCircuitInfo.PumpCurrent = info.PumpCurrentText;
            this.LiquidCircuitInfo.Viso = info.Viso;
            this.LiquidCircuitInfo.VisoText = info.Viso ? "on" : "off";
            this.LiquidCircuitInfo.VinH = info.VinHText;
            this.LiquidCircuitInfo.VoutH = info.VoutHText;
            this.LiquidCircuitInfo.VinL = info.VinLText;
            this.LiquidCircuitInfo.VoutL = info.VoutLText;
            this.LiquidCircuitInfo.Pctl = info.PctlText;
            this.LiquidCircuitInfo.PMH = info.PMHText;
            this.LiquidCircuitInfo.PML = info.PMLText;
            this.LiquidCircuitInfo.Pin = info.PinText;
        }



        #region 

        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// SetMeasure is sent before the confirmation and regardless of the answer. Only after the
        /// user confirms does the controller enter diagnostic mode and receive the test type as a
        /// byte.
        /// </summary>
        private void Start()
        {
            var lanSource = LanguageHelper.LanguageResource;
            ControllerAPI.SetMeasure();
            WarningInfoDialog informationDialog = new WarningInfoDialog(lanSource[_DiagnoseTypeText], lanSource["SelfCalibrationStartTip"], true);
            if (informationDialog.ShowDialog().Value)
            {
                ControllerAPI.EntryProcessDiagnostic();
                ControllerAPI.SetProcessDiagnosticItem((byte)_DiagnoseType);
                IsValidateProgress = true;
                IsInProgress = true;
            }
        }

        private void Stop()
        {
            StopTest();
        }

        #endregion

        #region Command

        /// <summary>
        /// Gates completion handling in ReceiveLiveData. It is set when a run begins and cleared
        /// after the result has been handled.
        /// </summary>
        private bool IsValidateProgress= false;

        #endregion

        #region Property

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        /// <summary>
        /// Decides whether the system event stops or starts a test, and whether navigating away
        /// asks the user first.
        /// </summary>
        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        /// <summary>
        /// The key passed to the constructor. It also serves as the resource key for the result and
        /// confirmation dialog titles.
        /// </summary>
        private string _DiagnoseTypeText = string.Empty;

        private ControllerProcessTestType _DiagnoseType = ControllerProcessTestType.Unknow;

        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        private LiquidCircuitInfo _LiquidCircuitInfo = new LiquidCircuitInfo();
        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return _LiquidCircuitInfo; }
            set { SetProperty(ref _LiquidCircuitInfo, value); }
        }
        #endregion
        /// <summary>
        /// Clears the in-progress flag first, then returns the controller to measuring and leaves
        /// diagnostic mode.
        /// </summary>
        private void StopTest()
        {
            IsInProgress = false;
            ControllerAPI.SetMeasure();
            ControllerAPI.ExitProcessDiagnostic();
        }

        /// <summary>
        /// While a test runs, the user must confirm leaving. Declining keeps the page and the test
        /// running with both handlers attached. When no test runs, StopTest is still sent so the
        /// controller leaves diagnostic mode in any case.
        /// </summary>
        public override void GoBack()
        {
            if (IsInProgress)
            {
                var lanSource = LanguageHelper.LanguageResource;
                var twoQuestionDialog = new QuestionDialog(lanSource["DiagnoseTest"], lanSource["DiagnoseReturnTip"], "", "");
                if (twoQuestionDialog.ShowDialog().Value)
                {
                    StopTest();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                    base.GoBack();
                }
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                StopTest();
                base.GoBack();
            }
        }

        /// <summary>
        /// Follows the same confirm, stop and detach steps as GoBack, but navigates to the home
        /// page instead of the previous one.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                var lanSource = LanguageHelper.LanguageResource;
                var twoQuestionDialog = new QuestionDialog(lanSource["DiagnoseTest"], lanSource["DiagnoseReturnTip"], "", "");
                if (twoQuestionDialog.ShowDialog().Value)
                {
                    StopTest();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                StopTest();
                base.GoHomepage();
            }
        }
    }
}
