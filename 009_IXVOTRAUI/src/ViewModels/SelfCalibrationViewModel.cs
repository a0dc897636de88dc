/*
 * Runs one calibration page, either valve self-calibration or liquid source module calibration
 * depending on the constructor flag, and follows the run through controller live data. The
 * constructor reads the last calibration date, puts the controller into self-calibration mode and
 * subscribes ReceiveLiveData. Start asks for confirmation, sets IsInProgress and starts the
 * matching routine. Each live-data frame is copied into the bound models and passed to
 * JudgeRunningStatus. That method uses IsInProgress and realStart to decide when the run has
 * finished, failed or been left, then stops it and reports. GoBack and GoHomepage detach the
 * handler, and stop the run and exit calibration mode only after the user agrees to stop a running
 * calibration.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngComm.BusinessModel.Module;

namespace IXVOTRA.UI.ViewModels
{
    public class SelfCalibrationViewModel : WindowViewModelBase
    {
        #region Button
        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand RestoreFactoryCommand { get; private set; }
        #endregion

        /// <summary>
        /// Role passed to every date, start, stop and restore call, so all of them use the same
        /// role; in saved records any role other than User sets IsMfr.
        /// </summary>
        NngCalibrationRole _Role;
        
        #region Public Property
        /// <summary>
        /// True selects valve self-calibration and false selects liquid source module calibration;
        /// it decides titles, messages, the status JudgeRunningStatus waits for, and which API
        /// starts, stops and dates the run.
        /// </summary>
        private bool _IsSelfCalibration = false;
        public bool IsSelfCalibration
        {
            get { return _IsSelfCalibration; }
            set { SetProperty(ref _IsSelfCalibration, value); }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _DateTipText;

        public string DateTipText
        {
            get { return _DateTipText; }
            set { SetProperty(ref _DateTipText, value); }
        }

        private string _DateText = "2022/11/05";
        public string DateText
        {
            get { return _DateText; }
            set { SetProperty(ref _DateText, value); }
        }

        /// <summary>
        /// Set by Start after confirmation and cleared by StopCalibration; JudgeRunningStatus
        /// ignores live data while it is false, and the navigation overrides ask before leaving
        /// while it is true.
        /// </summary>
        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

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

        private bool _IsUserRole;

        public bool IsUserRole
        {
            get { return _IsUserRole; }
            set { SetProperty(ref _IsUserRole, value); }
        }
        #endregion

        /// <summary>
        /// Set the first time a frame reports the expected calibration status after Start. Until
        /// then, a frame with another status is not taken as the end of the run, so frames that
        /// arrive before the controller reports calibration do not stop it.
        /// </summary>
        bool realStart = false;

        public SelfCalibrationViewModel(bool isSelfCalibration, NngCalibrationRole role)
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            RestoreFactoryCommand = new RelayCommand(RestoreFatory);

            IsSelfCalibration = isSelfCalibration;
            _Role = role;
            IsUserRole = role == NngCalibrationRole.User;
            var resource = LanguageHelper.LanguageResource;
            if (isSelfCalibration)
            {
                Title = resource["ValvesSelfCalibration"];                
                DateTipText = CombineMultiLanguage(new List<string>() { resource["LastSelfCalibrationDate"], resource["Colon"] });
                DateTime? dataTime = ServiceAPI.GetAutoTuningTime(_Role);
                // A null date shows the placeholder "----/--/--"; otherwise it is formatted with
                // the yyyy/MM/dd pattern, the same rule used after a run ends.
                DateText = dataTime == null ? "----/--/--" : (dataTime.Value.ToString("yyyy/MM/dd"));
            }
            else
            {
                Title = resource["LiquidSourceModuleCalibration"];                
                DateTipText = CombineMultiLanguage(new List<string>() { resource["LastCalibrationDate"], resource["Colon"] });

                var date = ControllerAPI.GetLiquidSourceModuleCalibrationDate(_Role);
                DateText = date == null ? "----/--/--" : (date.Value.ToString("yyyy/MM/dd"));
            }

            // The controller enters calibration mode and the handler is attached on every
            // construction; only the navigation path that stops a running calibration also calls
            // ExitSelfCalibration.
            ControllerAPI.EntrySelfCalibration();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// Copies the fields into the existing LiveData instance instead of replacing it, so the
        /// object stays the same and only its values change. The expected status is
        /// CtrlValveCalibration for self-calibration and SupplyPressureModuleCalibration otherwise.
        /// Circuit values are copied only when the frame carries them; frames without them leave
        /// the last values shown.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.LiveData.ValueText = liveData.ValueText;
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;
            this.LiveData.ControlStatus = liveData.ControlStatus;
            this.LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;
            this.JudgeRunningStatus(_IsSelfCalibration ?
                ControllerRunningStatus.CtrlValveCalibration : ControllerRunningStatus.SupplyPressureModuleCalibration);

            if (liveData.LiquidCircuitInfo != null)
            {
                this.ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
            }
        }

        /// <summary>
        /// Runs only while IsInProgress. When the status matches, progress 100 means success and
        /// stores the current date through the role-specific API, any value above 100 means an
        /// error, and a value below 100 changes nothing yet. For example, 100 shows the end message
        /// and 101 shows the error message. Either outcome stops the run, reads the stored date
        /// back, shows a success or failure dialog and clears realStart. A frame with another
        /// status, arriving after realStart was set, stops the run without a dialog.
        /// </summary>
        private void JudgeRunningStatus(ControllerRunningStatus controllerRunningStatus)
        {
            if (IsInProgress)
            {
                if (this.LiveData.ControlStatus == controllerRunningStatus)
                {
                    if (!realStart) realStart = true;
                    if (this.LiveData.ControlExecutinngProgress < 100)
                    {
                    }
                    else
                    {
                        // Dispatcher.Invoke runs the block on the UI thread and blocks the calling
                        // thread until it returns, including the whole time the modal dialog is
                        // open.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var resource = LanguageHelper.LanguageResource;
                            var title = _IsSelfCalibration ?
                            resource["ValvesSelfCalibration"] : resource["LiquidSourceModuleCalibration"];
                            string content = string.Empty;
                            bool isSuccess = true;
                            if (this.LiveData.ControlExecutinngProgress == 100)
                            {
                                content = _IsSelfCalibration ? resource["SelfCalibrationEnd"] : resource["LiquidSourceModuleCalibrationEnd"];
                                isSuccess = true;
                                if (_IsSelfCalibration)
                                {
                                    ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
                                }
                                else
                                {
                                    ControllerAPI.SetLiquidSourceModuleCalibrationDate(_Role, DateTime.Now);
                                }
                            }
                            else if (this.LiveData.ControlExecutinngProgress > 100)
                            {
                                content = _IsSelfCalibration ? resource["SelfCalibrationError"] : resource["LiquidSourceModuleCalibrationError"];
                                isSuccess = false;
                            }
                            // Clears IsInProgress before the dialog opens, so frames handled in
                            // the meantime fail the check at the top of this method.
                            StopCalibration(false);
                            // The date is read back from storage rather than taken from
                            // DateTime.Now, so DateText shows the stored value; after an error it
                            // shows the previous date or the placeholder.
                            var dataTime = _IsSelfCalibration ? ServiceAPI.GetAutoTuningTime(_Role) : ControllerAPI.GetLiquidSourceModuleCalibrationDate(_Role);
                            DateText = dataTime == null ? "----/--/--" : (dataTime.Value.ToString("yyyy/MM/dd"));
                            var information = new InformationDialog(title, content, isSuccess);
                            information.ShowDialog();
                            realStart = false;
                        });
                    }
                }
                else
                {
                    if (realStart)
                    {
                        StopCalibration(false);
                        realStart = false;
                    }
                }
            }
        }

        /// <summary>
        /// Save calibration record
        /// </summary>
        /// <param name="date">calibration date</param>
        /// <returns>True if the record was saved</returns>
        private bool SaveCalibrationRecord(string date)
        {
            // The record's ID is the name of the record type enum value, and its Name is the host
            // serial number, or "MPC" when that serial number is empty.
            var model = new NngCalibrationRecord();
        
            //System S/N
            NngProductInfo sysInfo = SystemAPI.GetProductInfo();
            string serialNumber = sysInfo.Host.SN.Length==0? "MPC": sysInfo.Host.SN;
            model.RecordType.Value = this._IsSelfCalibration? CalibrationRecordType.SelfCalibration : CalibrationRecordType.Module;
            model.RecordType.IsMfr = this._Role != NngCalibrationRole.User;
            model.CalibrationDate = date;
            model.ID = model.RecordType.Value.ToString();
            model.Name = serialNumber;
            return ModuleAPI.SaveCalibrationRecord(model);
        }

        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            this.LiquidCircuitInfo.VinH = info.VinHText;
            this.LiquidCircuitInfo.VoutH = info.VoutHText;
            this.LiquidCircuitInfo.VinL = info.VinLText;
            this.LiquidCircuitInfo.VoutL = info.VoutLText;
            this.LiquidCircuitInfo.Pctl = info.PctlText;
            this.LiquidCircuitInfo.PMH = info.PMHText;
            this.LiquidCircuitInfo.PML = info.PMLText;
            this.LiquidCircuitInfo.Pin = info.PinText;
        }


        /// <summary>
        /// Only a confirmed dialog starts anything. IsInProgress is set before the routine starts,
        /// so the first matching frame is already evaluated. The record is dated from SystemAPI's
        /// clock as yyyy-MM-dd.
        /// </summary>
        private void Start()
        {
            var resource = LanguageHelper.LanguageResource;
            var title = _IsSelfCalibration ?
            resource["ValvesSelfCalibration"] : resource["LiquidSourceModuleCalibration"];
            WarningInfoDialog information = new WarningInfoDialog(title, resource["SelfCalibrationStartTip"], true);
            if (information.ShowDialog().Value)
            {
                IsInProgress = true;
                if (_IsSelfCalibration)
                    ServiceAPI.StartAutoTune(_Role);
                else
                    ControllerAPI.StartLiquidSourceModuleCalibration(_Role);
                SaveCalibrationRecord(SystemAPI.GetDateTime().DateTimeNow.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Stops without writing a date and resets realStart, so the next Start waits again for the
        /// expected status before a status change can end the run.
        /// </summary>
        private void Stop()
        {
            StopCalibration(false);
            realStart = false;
        }

        /// <summary>
        /// Acts only in self-calibration mode; in liquid source mode the command does nothing. The
        /// result of RestoreAutoTune decides between the error dialog and the success dialog.
        /// </summary>
        private void RestoreFatory()
        {
            if (IsSelfCalibration)
            {
                var resource = LanguageHelper.LanguageResource;
                var title = resource["RestoreFactory"];
                var content = resource["RestoreIsDone"];
                if (!ServiceAPI.RestoreAutoTune())
                {
                    ErrorInfoDialog errorInfo = new ErrorInfoDialog(title, resource["RestoreIsFailed"]);
                    errorInfo.ShowDialog();
                    return;
                }
                else
                {
                    InformationDialog information = new InformationDialog(title, content, true);
                    information.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Stop the running calibration.
        /// </summary>
        /// <param name="isSetDate">If set the last calibration date</param>
        private void StopCalibration(bool isSetDate = false)
        {

            // Cleared before the stop request, so frames handled afterwards are ignored by
            // JudgeRunningStatus.
            IsInProgress = false;           
            if (_IsSelfCalibration)
            {
                ServiceAPI.StopAutoTune(_Role);
                if (isSetDate)
                    ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
            }
            else
            {
                ControllerAPI.StopLiquidSourceModuleCalibration(_Role);
                if (isSetDate)
                    ControllerAPI.SetLiquidSourceModuleCalibrationDate(_Role, DateTime.Now);
            }
        }

        /// <summary>
        /// While a calibration runs, asks whether to stop. Declining keeps the page open and the
        /// run going. Agreeing stops the run, exits self-calibration mode, detaches the handler and
        /// navigates back. When nothing is running, it only detaches the handler before navigating.
        /// </summary>
        public override void GoBack()
        {
            if (IsInProgress)
            {
                var resource = LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(resource["Tip"], resource["StopOrNot"], "", "");
                if ((bool)question.ShowDialog())
                {
                    StopCalibration(false);
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoBack();
                }
                else
                {
                    return;
                }
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }


        }

        /// <summary>
        /// Same confirm, stop and exit sequence as GoBack, ending in base.GoHomepage instead.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                var resource = LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(resource["Tip"], resource["StopOrNot"], "", "");
                if ((bool)question.ShowDialog())
                {
                    StopCalibration(false);
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoHomepage();
                }
                else
                {
                    return;
                }
            }
            else
            {
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoHomepage();
            }



        }


    }

}
