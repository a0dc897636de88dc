/*
 * Runs a system pressure relief (exhaust) and shows its progress together with live liquid or gas
 * circuit readings. Start switches the controller to exhaust and subscribes to live data. Each
 * report updates unit, status and the circuit panel chosen by IsLiquidControl, and progress is
 * tracked while exhausting. At 100 percent or more the test is stopped and a success or failure
 * dialog is shown on the UI thread. Stop returns the controller to measure, while a confirmed
 * GoBack vents it instead.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenancePressureReliefViewModel : WindowViewModelBase
    {
        public ICommand StartCommand { get; private set; }
        public ICommand StopCommand { get; private set; }

        #region TipText
        private string _TipText = string.Empty;
        public string TipText
        {
            get { return _TipText; }
            set { SetProperty(ref _TipText, value); }
        }
        #endregion

        #region IsInProgress
        private bool _IsInProgress = false;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }
        #endregion

        #region LiveData
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }
        #endregion

        #region IsLiquidControl
        private bool _IsLiquidControl;
        public bool IsLiquidControl
        {
            get { return _IsLiquidControl; }
            set { SetProperty(ref _IsLiquidControl, value); }
        }
        #endregion

        #region LiquidCircuitInfo
        private LiquidCircuitInfo _LiquidCircuitInfo = new LiquidCircuitInfo();
        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return _LiquidCircuitInfo; }
            set { SetProperty(ref _LiquidCircuitInfo, value); }
        }
        #endregion

        #region GasCircuitInfo
        private GasCircuitInfo _GasCircuitInfo = new GasCircuitInfo();
        public GasCircuitInfo GasCircuitInfo
        {
            get { return _GasCircuitInfo; }
            set { SetProperty(ref _GasCircuitInfo, value); }
        }
        #endregion
        public MaintenancePressureReliefViewModel()
        {
            this.StartCommand = new RelayCommand(Start);
            this.StopCommand = new RelayCommand(Stop);

            LiveData.ControlExecutinngProgress = 0;           
            // Read once at construction; a later change on the controller does not switch which
            // circuit panel is filled.
            IsLiquidControl = ControllerAPI.IsLiquidControl;
        }

        /// <summary>
        /// Runs for every live data report while subscribed; unit and status are copied first so
        /// the checks below read the new status.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;
            this.LiveData.ControlStatus = liveData.ControlStatus;
            // Only the panel matching the control mode is updated, and a report without that
            // circuit's info leaves the panel's previous values.
            if (IsLiquidControl)
            {
                if (liveData.LiquidCircuitInfo != null)
                {
                    ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
                }
            }
            else
            {
                if (liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData.GasControlInfo);
                }
            }

            //控制类型：3泄荷    当前状态：7执行时期（读取进度，与进度条绑定）
            if (LiveData.ControlStatus == ControllerRunningStatus.Exhaust)
                LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            //控制类型：3泄荷    当前状态：7执行时期    进度大于等于100%
            if (LiveData.ControlStatus == ControllerRunningStatus.Exhaust
                && LiveData.ControlExecutinngProgress >= 100)
            {
                //跨线程访问
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Invoke is synchronous, so the live data handler waits here until the result
                    // dialog is closed.
                    LanguageResource res = LanguageHelper.LanguageResource;

                    string title = res["SystemPressureRelief"];
                    string content = string.Empty;
                    bool success = true;

                    // Exactly 100 is success; above 100 is reported with the over-range error
                    // message and success set to false.
                    if (LiveData.ControlExecutinngProgress == 100)
                    {
                        content = res["DiagnoseSuccessTip"];
                        success = true;
                    }
                    else if (LiveData.ControlExecutinngProgress > 100)
                    {
                        content = res["ErrorMessage_1001"];//严重超量程
                        success = false;
                    }

                    // StopTest runs before the dialog, returning the controller to measure and
                    // detaching the handler so no further reports reach this code.
                    StopTest();
                    InformationDialog informationDialog = new InformationDialog(title, content, success);
                    informationDialog.ShowDialog();
                }));
            }
        }

        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            // Only the text forms of each circuit value are copied into the bound model.
            this.LiquidCircuitInfo.VinH = info.VinHText;
            this.LiquidCircuitInfo.VoutH = info.VoutHText;

            this.LiquidCircuitInfo.VinL = info.VinLText;
            this.LiquidCircuitInfo.VoutL = info.VoutLText;

            this.LiquidCircuitInfo.Pctl = info.PctlText;

            this.LiquidCircuitInfo.PMH = info.PMHText;
            this.LiquidCircuitInfo.PML = info.PMLText;

            this.LiquidCircuitInfo.Pin = info.PinText;
        }

        private void ReceiveGasCircuitInfo(GasControlInfo info)
        {
            // Copies the four text readings used by the gas circuit panel.
            this.GasCircuitInfo.S1Text = info.S1Text;
            this.GasCircuitInfo.S2Text = info.S2Text;

            this.GasCircuitInfo.VInText = info.VInText;
            this.GasCircuitInfo.VOutText = info.VOutText;
        }

        private void Start()
        {
            //控制类型：3泄荷 
            ControllerAPI.SetExhaust();
            // Exhaust is requested before the handler is attached; IsInProgress makes GoBack ask
            // for confirmation.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IsInProgress = true;
            TipText = LanguageHelper.LanguageResource["MaintenancePressureReliefDoingTip"];
        }

        private void Stop()
        {
            // The Stop command ends relief by returning to measure, not by venting.
            StopTest();
        }


        /// <summary>
        /// isBack false returns the controller to measure and true vents it; both paths clear the
        /// running state, detach the handler and reset progress to 0.
        /// </summary>
        private void StopTest(bool isBack = false)
        {
            if (!isBack)
                ControllerAPI.SetMeasure();
            else
                ControllerAPI.SetVent();

            IsInProgress = false;
            TipText = string.Empty;
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;

            //0无控制 
            LiveData.ControlExecutinngProgress = 0;
        }

        public override void GoBack()
        {
            // While relief runs, leaving needs confirmation; on yes the controller is vented, and
            // on no the page stays and relief continues.
            if (IsInProgress)
            {
                LanguageResource res = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(res["MaintenancePressureRelief"], res["MaintenancePressureReliefReturnTip"]);
                if (dialog.ShowDialog().Value)
                {
                    StopTest(true);
                    base.GoBack();
                }
            }
            else
            {
                base.GoBack();
            }
        }
    }
}
