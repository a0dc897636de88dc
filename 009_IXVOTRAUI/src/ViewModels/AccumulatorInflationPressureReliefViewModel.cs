/*
 * Drives the pressure relief step that comes before accumulator inflation. Constructing it puts
 * the controller into exhaust at once and subscribes to live data. A progress report of exactly
 * 100 clears IsPressureRelief so the user can go on with NextStep. Anything above 100 stops the
 * exhaust, shows a failure dialog and closes with false. NextStep opens the inflation window and
 * closes this one with true only if that window returns true.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationPressureReliefViewModel : WindowViewModelBase
    {
        #region 命令       
        public ICommand NextStepCommand { get; private set; }
        #endregion

        #region IsPressureRelief
        private bool _IsPressureRelief;
        public bool IsPressureRelief
        {
            get { return _IsPressureRelief; }
            set { SetProperty(ref _IsPressureRelief, value); }
        }
        #endregion

        #region ControlStatus
        private ControllerRunningStatus _ControlStatus;
        public ControllerRunningStatus ControlStatus
        {
            get { return _ControlStatus; }
            set { SetProperty(ref _ControlStatus, value); }
        }
        #endregion

        #region ControlExecutinngProgress
        private int _ControlExecutinngProgress;
        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { SetProperty(ref _ControlExecutinngProgress, value); }
        }
        #endregion

        /// <summary>
        /// Lets the completion branch run only once; the first report at 100 or more clears it, and
        /// later live data then only updates status and progress.
        /// </summary>
        bool isFirst = true;

        public AccumulatorInflationPressureReliefViewModel()
        {
            NextStepCommand = new RelayCommand(NextStep);
            ControlExecutinngProgress = 0;
            Start();
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            ControlStatus = liveData.ControlStatus;
            // Progress is copied only during exhaust; in any other status the last value is kept.
            if (ControlStatus == ControllerRunningStatus.Exhaust)
                ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            if (isFirst
                && ControlStatus == ControllerRunningStatus.Exhaust
                && ControlExecutinngProgress >= 100)
            {
                //跨线程访问
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Checked again on the UI thread; exactly 100 ends relief without closing the
                    // window.
                    if (ControlExecutinngProgress == 100)
                    {
                        isFirst = false;
                        IsPressureRelief = false;
                    }
                    else if (ControlExecutinngProgress > 100)
                    {
                        LanguageResource res = LanguageHelper.LanguageResource;

                        // StopTest switches back to measure and detaches the handler before the
                        // failure dialog opens, so no further reports are processed.
                        StopTest();
                        isFirst = false;
                        InformationDialog informationDialog = new InformationDialog(res["Tip"], res["Failed"], false);
                        informationDialog.ShowDialog();
                        RaiseCloseRequest(new bool?(false));
                    }
                }));
            }
        }

        private void Start()
        {
            IsPressureRelief = true;
            //控制类型：3泄荷 
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void StopTest()
        {
            ControllerAPI.SetMeasure();
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;

            //0无控制 
            ControlExecutinngProgress = 0;
        }

        private void NextStep()
        {
            AccumulatorInflationWindow window = new AccumulatorInflationWindow();
            // A true result returns the controller to measure and closes with true; any other
            // result leaves this window open.
            bool result = (bool)window.ShowDialog();
            if (result)
            {
                ControllerAPI.SetMeasure();
                RaiseCloseRequest(new bool?(true));
            }
        }

        public override void WindowClose()
        {
            // Stopping first returns the controller to measure and detaches the handler before the
            // close request is raised.
            StopTest();
            RaiseCloseRequest(new bool?(false));
        }
    }
}
