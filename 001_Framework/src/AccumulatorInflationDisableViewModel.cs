/*
 * Shows the last stored accumulator check result (value, unit, date and time) and runs a new check
 * on demand. Start marks the check as in progress, replaces the token source, resets progress and
 * starts a polling loop. The loop waits 1000 ms, then every 500 ms reads the result on the UI
 * thread. It copies progress while the check runs, and when the check finishes it reloads the
 * stored result and ends. A live-data handler closes the window with false when the front door is
 * reported closed. GoBack aborts a running check on its first press and closes the window only
 * when no check is running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace Framework
{
    public class AccumulatorInflationDisableViewModel : WindowViewModelMainBase
    {

        /// <summary>
        /// Shared by Start, the polling loop, the live-data handler and GoBack; Start replaces it
        /// so that a previous cancel does not end the new run.
        /// </summary>
        CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();

        private double _AccumulatorValue = 0;
        public double AccumulatorValue
        {
            get { return _AccumulatorValue; }
            set { SetProperty(ref _AccumulatorValue, value); }
        }

        private string _PUnitText = string.Empty;
        public string PUnitText
        {
            get { return _PUnitText; }
            set { SetProperty(ref _PUnitText, value); }
        }

        /// <summary>
        /// Placeholder text kept until UpdateShowData assigns the stored check date.
        /// </summary>
        private string _UpdateDate = "----/--/--";
        public string UpdateDate
        {
            get { return _UpdateDate; }
            set { SetProperty(ref _UpdateDate, value); }
        }

        private string _UpdateTime = "--:--:--";
        public string UpdateTime
        {
            get { return _UpdateTime; }
            set { SetProperty(ref _UpdateTime, value); }
        }

        /// <summary>
        /// True from Start until the check finishes or GoBack aborts it; GoBack uses it to decide
        /// between aborting and closing.
        /// </summary>
        private bool _IsInProgress = false;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        public ICommand StartCommand { get; private set; }

        private ControllerRunningStatus _ControlStatus;

        public ControllerRunningStatus ControlStatus
        {
            get { return _ControlStatus; }
            set { SetProperty(ref _ControlStatus, value); }
        }

        /// <summary>
        /// Progress reported by the controller while the check is unfinished; reset to 0 at Start
        /// and when a run is aborted.
        /// </summary>
        private int _ControlExecutinngProgress;

        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { SetProperty(ref _ControlExecutinngProgress, value); }
        }

        bool isFirst = true;

        #region 构造函数+
        /// <summary>
        /// Loads the stored result before subscribing, so the last check is shown as soon as the
        /// window opens.
        /// </summary>
        public AccumulatorInflationDisableViewModel()
        {
            StartCommand = new RelayCommand(Start);

            ControlExecutinngProgress = 0;
            UpdateShowData();

            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        //非法闯入监控
        private void ReceiveLiveData(LiveData liveData)
        {
            if (!liveData.FrontDoorIsOpened)
            {
                // All three actions run on the UI thread, so the cancel and the close request do
                // not race with the polling loop's own Invoke.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    _DetectionCancelTokenSource.Cancel();
                    this.RaiseCloseRequest(false);
                });  
            }
        }
        #endregion


        private void Start()
        {
            IsInProgress = true;
            _DetectionCancelTokenSource = new CancellationTokenSource();
            ControlExecutinngProgress = 0;
            AccumulatorDetection();
        }

        /// <summary>
        /// Unsubscribes and resets progress only; it does not touch the token source or
        /// IsInProgress.
        /// </summary>
        private void StopTest()
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
        }

        /// <summary>
        /// Reads the stored result from SystemAPI rather than from a check result. It runs at
        /// construction and after every finished check, so the display always shows what the
        /// controller has saved.
        /// </summary>
        private void UpdateShowData()
        {
            NngAccumulatoInfo accumulatoInfoOld = SystemAPI.GetAccumulatoInfo();
            AccumulatorValue = accumulatoInfoOld.AccumulatoValue;
            PUnitText = accumulatoInfoOld.PUnitText;
            UpdateDate = accumulatoInfoOld.CheckDate;
            UpdateTime = accumulatoInfoOld.CheckTime;

        }

        //蓄能器检测
        private void AccumulatorDetection()
        {
            SystemAPI.CheckAccumulato();
            Task.Run(() =>
            {
                Thread.Sleep(1000);
                while (true)
                {
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;
                    Thread.Sleep(500);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var res = SystemAPI.GetCheckAccumulatoResult();
                        if (res.IsFinish)
                        {
                            // The shown values come from the reloaded stored info, not from res.
                            UpdateShowData();

                            // Success and failure end the same way here: the flag is cleared and
                            // the loop stops; any difference shows only through the reloaded data.
                            if (res.IsSuccess)
                            {
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                            }
                            else
                            {
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                            }
                        }
                        else
                        {
                            ControlExecutinngProgress = res.Progress;
                        }
                    });
                }
            });
        }



        public override void GoBack()
        {
            // While a check runs, the first press cancels the loop, resets progress, vents and
            // clears the flag, but keeps the window open; a later press takes the else branch and
            // closes it.
            if (IsInProgress)
            {
                _DetectionCancelTokenSource.Cancel();
                ControlExecutinngProgress = 0;
                ControllerAPI.SetVent();
                IsInProgress = false;
            }
            else
            {
                _DetectionCancelTokenSource.Cancel();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }
        }
    }
}
