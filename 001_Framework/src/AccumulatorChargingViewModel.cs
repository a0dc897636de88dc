/*
 * Runs a step-by-step accumulator charging procedure as a state machine: the view passes the name
 * of the current step to NextStepCommand or LastStepCommand, and the matching handler sets the
 * following CurrentStep. Step1 opens the valves through ControllerAPI, and Step3 starts a
 * background loop that polls the controller's accumulator check until it ends in Step4 or Warning.
 * A live-data subscription watches the front door and closes the window with false when the door
 * is reported closed. The detection loop, the live-data handler and NextStep all share one
 * cancellation token source.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Framework
{
    public class AccumulatorChargingViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Detecting has no case in NextStep or LastStep, so passing it to either command falls
        /// through to the default branch and sets None.
        /// </summary>
        public enum InflationStep
        {
            None,
            Step1, //打开左电磁阀
            Step2, //关闭左电磁阀
            Step3, //左电磁阀检测
            Step4, //充气完成
            Detecting,
            Warning //左电磁阀检测未通过
        }

        bool _IsFrontDoorOpened = false;
        /// <summary>
        /// Replaced in NextStep before each detection run, so a cancel left over from an earlier
        /// run or from a door event does not stop the new loop at once.
        /// </summary>
        CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();

        private InflationStep _CurrentStep = InflationStep.Step1;
        public InflationStep CurrentStep
        {
            get { return _CurrentStep; }
            set { SetProperty(ref _CurrentStep, value); }
        }

        private double _AccumulatorPressure = 0;
        public double AccumulatorPressure
        {
            get { return _AccumulatorPressure; }
            set { SetProperty(ref _AccumulatorPressure, value); }
        }
        private string _PressureUnit = string.Empty;
        public string PressureUnit
        {
            get { return _PressureUnit; }
            set { SetProperty(ref _PressureUnit, value); }
        }

        public RelayCommand<string> NextStepCommand { get; private set; }

        public RelayCommand<string> LastStepCommand { get; private set; }
        public AccumulatorChargingViewModel()
        {
            NextStepCommand = new RelayCommand<string>(NextStep);
            LastStepCommand = new RelayCommand<string>(LastStep);
            // The handler is removed again on each exit path: door closed, Step4 finished, or
            // GoBack confirmed.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }
        private void ReceiveLiveData(LiveData liveData)
        {
            _IsFrontDoorOpened = liveData.FrontDoorIsOpened;

            if (!_IsFrontDoorOpened)
            {
                // Cancels before closing so the polling loop returns at its next check instead of
                // polling after the window is gone.
                _DetectionCancelTokenSource.Cancel();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                this.RaiseCloseRequest(false);
            }
        }

        private void AccumulatorDetection()
        {
            SystemAPI.CheckAccumulato();
            Task.Run(() =>
            {
                // The first result is read about 1.5 s after the check starts (1000 ms wait plus
                // one 500 ms sleep), then every 500 ms.
                Thread.Sleep(1000);
                while (true)
                {
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;
                    Thread.Sleep(500);
                    // Invoke blocks this worker until the UI thread has run the query and any
                    // Cancel, so the cancellation check at the top of the next iteration already
                    // sees it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var result = SystemAPI.GetCheckAccumulatoResult();
                        if (result.IsFinish)
                        {
                            AccumulatorPressure = result.AccumulatoValue;
                            PressureUnit = result.UnitText;

                            if (result.IsSuccess)
                            {
                                CurrentStep = InflationStep.Step4;
                                _DetectionCancelTokenSource.Cancel();
                            }
                            else
                            {
                                CurrentStep = InflationStep.Warning;
                                _DetectionCancelTokenSource.Cancel();
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// strStep must be an InflationStep name, or Enum.Parse throws. For example, "Step1" opens
        /// the valves and moves to Step2, and "Step3" starts detection.
        /// </summary>
        private void NextStep(string strStep)
        {
            var result = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (result)
            {
                case InflationStep.Step1:
                    ControllerAPI.OpenVinLAndVoutL();
                    CurrentStep = InflationStep.Step2;
                    break;
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step3;
                    break;
                case InflationStep.Step3:
                    // Detecting is shown while the loop runs, and the loop replaces it with Step4
                    // or Warning when the check finishes.
                    CurrentStep = InflationStep.Detecting;
                    _DetectionCancelTokenSource= new CancellationTokenSource();
                    AccumulatorDetection();
                    break;
                // A failed check restarts the procedure from Step1.
                case InflationStep.Warning:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step4:
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    this.RaiseCloseRequest(true);
                    break;
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }

        /// <summary>
        /// Steps back once only from Step2 or Step3; any other name, including Step1, sets None.
        /// </summary>
        private void LastStep(string strStep)
        {
            var result = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (result)
            {
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step3:
                    CurrentStep = InflationStep.Step2;
                    break;
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }

        public override void GoBack()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            QuestionDialog exitDialog = new QuestionDialog(languageResource["Tip"], languageResource["DoYouWantToExit"], "", "");
            // Declining the dialog leaves everything as it is. Confirming vents, unsubscribes, and
            // closes with false through the base GoBack.
            if (exitDialog.ShowDialog().Value)
            {
                ControllerAPI.SetVent();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }
        }
    }
}
