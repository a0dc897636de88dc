/*
 * Runs the valve self-calibration (auto-tune) screen. The constructor shows the last auto-tune
 * date, reads pump support and the air supply range, switches the controller into self-calibration
 * and subscribes to live data. Start asks the service to begin auto-tuning. ReceiveLiveData
 * watches each frame for the valve-calibration status reaching progress 100 or more, then ends the
 * run, records the date on success and reports the outcome once. Leaving stops an active run after
 * confirmation, exits self-calibration and unsubscribes. These steps belong together, or the
 * handler keeps running after the page is gone.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Framework;

namespace IXVOTRA.UI.ViewModels
{
    public class GasAutoCalibrationViewModel : WindowViewModelMainBase
    {
        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }
        
        public ICommand RestoreFactoryCommand { get; private set; }

        public string DateTipText
        {
            get { return _DateTipText; }
            set { SetProperty(ref _DateTipText, value); }
        }

        public string DateText
        {
            get { return _DateText; }
            set { SetProperty(ref _DateText, value); }
        }

        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        public GasCircuitInfo GasCircuitInfo
        {
            get { return _GasCircuitInfo; }
            set { SetProperty(ref _GasCircuitInfo, value); }
        }

        public bool IsPumpAssemblySupport
        {
            get { return _IsPumpAssemblySupport; }
            set { SetProperty(ref _IsPumpAssemblySupport, value); }
        }

        public bool IsShowAirSupplyTip
        {
            get { return _IsShowAirSupplyTip; }
            set { SetProperty(ref _IsShowAirSupplyTip, value); }
        }

        public string AirSupplyTipText
        {
            get { return _AirSupplyTipText; }
            set { SetProperty(ref _AirSupplyTipText, value); }
        }

        /// <summary>
        /// Initial text only; the constructor always replaces it with the stored date or dashes.
        /// </summary>
        string _DateText = "2022/11/05";
        private string _DateTipText;
        private bool _IsInProgress;
        private LiveData _LiveData = new LiveData();
        private GasCircuitInfo _GasCircuitInfo = new GasCircuitInfo();
        private bool _IsPumpAssemblySupport;
        private bool _IsShowAirSupplyTip;
        private string _AirSupplyTipText = string.Empty;
        /// <summary>
        /// Role passed to every auto-tune and date call; set once in the constructor.
        /// </summary>
        NngCalibrationRole _Role;

        public GasAutoCalibrationViewModel(NngCalibrationRole role)
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            RestoreFactoryCommand = new RelayCommand(RestoreFatory);
            _Role = role;

            LanguageResource lr = LanguageHelper.LanguageResource;
            DateTipText = CombineMultiLanguage(new List<string> { lr["LastSelfCalibrationDate"], lr["Colon"] });
            var date = ServiceAPI.GetAutoTuningTime(_Role);
            // A null date shows as "----/--/--"; otherwise it is formatted as yyyy/MM/dd.
            DateText = date == null ? "----/--/--" : (date as DateTime?).Value.ToString("yyyy/MM/dd");

            IsPumpAssemblySupport = ControllerAPI.GetLiveData().IsPumpAssemblySupport;
            var range = ServiceAPI.GetAutoTuneSupplyRange();
            // A null or empty range hides the tip; otherwise the range fills the first placeholder
            // of the localized template.
            if (string.IsNullOrEmpty(range))
            {
                IsShowAirSupplyTip = false;
            }
            else
            {
                AirSupplyTipText = string.Format(lr["AutoCalibrationAirSupplyTip"], range);
                IsShowAirSupplyTip = true;
            }

            // Entering self-calibration and subscribing come last, after every display field is
            // set.
            ControllerAPI.EntrySelfCalibration();
            ControllerAPI.LiveDataReceived += this.ReceiveLiveData;
        }

        /// <summary>
        /// Makes the finish dialog appear once per run. It is cleared when a finish is handled and
        /// set again by Start, so later frames that still report progress of 100 or more are
        /// ignored.
        /// </summary>
        bool isFirstFihish = true;
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Fields are copied into the existing LiveData instance, so the object bound to the
            // view stays the same and the LiveData setter is not raised.
            this.LiveData.ValueText = liveData.ValueText;
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;

            this.LiveData.ControlStatus = liveData.ControlStatus;
            this.LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            // Progress of exactly 100 means success and anything above means failure. With 100,
            // the current time is stored as the auto-tune date and SelfCalibrationEnd is shown.
            // With 101, SelfCalibrationError is shown and the date is left unchanged.
            if (isFirstFihish && this.LiveData.ControlStatus == ControllerRunningStatus.CtrlValveCalibration && this.LiveData.ControlExecutinngProgress >= 100)
            {
                // Marshalled to the UI thread because it creates a dialog and sets bound
                // properties, whichever thread raises LiveDataReceived; Invoke waits until the
                // delegate, including ShowDialog, returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var lan = LanguageHelper.LanguageResource;
                    string title = lan["ValvesSelfCalibration"];
                    string message = string.Empty;
                    bool isSuccess = true;
                    if (this.LiveData.ControlExecutinngProgress == 100)
                    {
                        message = lan["SelfCalibrationEnd"];
                        isSuccess = true;
                        ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
                    }
                    else if (this.LiveData.ControlExecutinngProgress > 100)
                    {
                        message = lan["SelfCalibrationError"];
                        isSuccess = false;
                    }

                    // The run is stopped before the date is reread, so the label shows the date
                    // just stored on success.
                    StopCalibration();
                    var Date = ServiceAPI.GetAutoTuningTime(_Role);
                    DateText = Date == null ? "----/--/--" : (Date as DateTime?).Value.ToString("yyyy/MM/dd");

                    var informationDialog = new InformationDialog(title, message, isSuccess);
                    isFirstFihish = false;
                    informationDialog.ShowDialog();
                });
            }



            // Gas circuit readings change only when the frame carries them; otherwise the last
            // values stay on screen.
            if (liveData.GasControlInfo != null)
            {
                this.ReceiveGasCircuitInfo(liveData.GasControlInfo);
            }
        }

        private void ReceiveGasCircuitInfo(GasControlInfo info)
        {
            this.GasCircuitInfo.S1Text = info.S1Text;

            this.GasCircuitInfo.S2Text = info.S2Text;

            this.GasCircuitInfo.VInText = info.VInText;

            this.GasCircuitInfo.VOutText = info.VOutText;
        }

        /// <summary>
        /// Without a pump assembly the user must accept a warning before auto-tuning starts; with
        /// one it starts at once. Either way isFirstFihish is reset so this run's finish gets
        /// reported.
        /// </summary>
        private void Start()
        {
            LanguageResource lr = LanguageHelper.LanguageResource;
            if (!this.IsPumpAssemblySupport)
            {
                string title = lr["ValvesSelfCalibration"];
                WarningInfoDialog dialog = new WarningInfoDialog(title, lr["SelfCalibrationStartTip_Gas"], true);

                bool? result = dialog.ShowDialog();
                if ((bool)result)
                {
                    IsInProgress = true;
                    isFirstFihish = true;
                    ServiceAPI.StartAutoTune(_Role);
                }
            }
            else
            {
                IsInProgress = true;
                isFirstFihish = true;
                ServiceAPI.StartAutoTune(_Role);
            }
        }

        private void Stop()
        {
            this.StopCalibration();
        }

        /// <summary>
        /// isSetDate defaults to false, so calls without it record no date; the finish handler
        /// stores the date itself, and only on success.
        /// </summary>
        private void StopCalibration(bool isSetDate = false)
        {
            this.IsInProgress = false;
            ServiceAPI.StopAutoTune(_Role);
            if (isSetDate) ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
            //刷新界面
            ControllerAPI.SetMeasure();
        }

        /// <summary>
        /// While a run is active, leaving needs confirmation, and declining keeps the page open
        /// with the run going. Every path that leaves first exits self-calibration and
        /// unsubscribes.
        /// </summary>
        public override void GoBack()
        {
            if (this.IsInProgress)
            {
                var lr = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(lr["Tip"], lr["StopOrNot"], "", "");
                bool? result = dialog.ShowDialog();
                if ((bool)result)
                {
                    StopCalibration();
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                    base.GoBack();
                }
            }
            else
            {
                ControllerAPI.ExitSelfCalibration();
                ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                base.GoBack();
            }
        }

        /// <summary>
        /// Same rules as GoBack, ending at the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (this.IsInProgress)
            {
                var lr = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(lr["Tip"], lr["StopOrNot"], "", "");
                bool? result = dialog.ShowDialog();
                if ((bool)result)
                {
                    StopCalibration();
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.ExitSelfCalibration();
                ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                base.GoHomepage();
            }
        }

        /// <summary>
        /// Asks the service to restore the factory auto-tune data and reports the returned result;
        /// the date shown on this page is not reread.
        /// </summary>
        private void RestoreFatory()
        {
            var lr = LanguageHelper.LanguageResource;
            var result = ServiceAPI.RestoreAutoTune();
            if (!result)
            {
                ErrorInfoDialog dialog = new ErrorInfoDialog(lr["RestoreFactory"], lr["RestoreIsFailed"]);
                dialog.ShowDialog();
            }
            else
            {
                InformationDialog dialog = new InformationDialog(lr["RestoreFactory"], lr["RestoreIsDone"], true);
                dialog.ShowDialog();
            }
        }
    }
}
