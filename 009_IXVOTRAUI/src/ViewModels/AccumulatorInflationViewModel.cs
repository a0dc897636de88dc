/*
 * Runs a step-by-step accumulator inflation wizard in which the view passes the name of the step
 * it is showing to NextStep or LastStep. Those methods parse the name and set CurrentStep. Leaving
 * Step3 enters Detecting, creates a fresh cancellation source and starts a background poll that
 * reads the check result on the UI thread. A finished result publishes the pressure and unit, then
 * moves to Step4 or Warning and cancels the poll. WindowClose also cancels the poll, and the
 * window's close result is true only once Step4 has been reached.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationViewModel : WindowViewModelBase
    {
        #region 枚举
        /// <summary>
        /// 充气步骤
        /// </summary>
        public enum InflationStep
        {
            /// <summary>
            /// 无
            /// </summary>
            None,
            /// <summary>
            /// 步骤1：拆卸蓄能器
            /// </summary>
            Step1,

            /// <summary>
            /// 步骤2:蓄能器接充气工装到低压模块p口
            /// </summary>
            Step2,

            /// <summary>
            /// 步骤3:低压模块m口接气压表主机并打开相应阀门
            /// </summary>
            Step3,

            /// <summary>
            /// 步骤4:检测成功
            /// </summary>
            Step4,

            /// <summary>
            /// 步骤5:检测中
            /// </summary>
            Detecting,
            /// <summary>
            /// 步骤6:检测不通过直接回到步骤1
            /// </summary>
            Warning
        }
        #endregion

        /// <summary>
        /// Shared by NextStep, which replaces it before each detection run, by the polling loop,
        /// which reads and cancels it, and by WindowClose.
        /// </summary>
        private CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();

        #region 命令
        /// <summary>
        /// The parameter is the name of an InflationStep member; Enum.Parse throws
        /// ArgumentException for a string that names no member.
        /// </summary>
        public RelayCommand<string> NextStepCommand { get; private set; }

        public RelayCommand<string> LastStepCommand { get; private set; }
        #endregion

        #region 属性
        /// <summary>
        /// 充气步骤
        /// </summary>
        public InflationStep CurrentStep
        {
            get => _CurrentStep;
            set => SetProperty(ref _CurrentStep, value);
        }
        /// <summary>
        /// Starts at Step1, so the wizard opens on the first step.
        /// </summary>
        private InflationStep _CurrentStep = InflationStep.Step1;

        /// <summary>
        /// 蓄能器压力
        /// </summary>
        public double AccumulatorPressure
        {
            get => _AccumulatorPressure;
            set => SetProperty(ref _AccumulatorPressure, value);
        }
        /// <summary>
        /// Set only when a detection result reports finished, so it stays 0 until the first
        /// completed check.
        /// </summary>
        private double _AccumulatorPressure = 0;

        /// <summary>
        /// 压力单位
        /// </summary>
        public string PressureUnit
        {
            get => _PressureUnit;
            set => SetProperty(ref _PressureUnit, value);
        }
        private string _PressureUnit = string.Empty;
        #endregion

        public AccumulatorInflationViewModel()
        {
            NextStepCommand = new RelayCommand<string>(NextStep);
            LastStepCommand = new RelayCommand<string>(LastStep);
        }

        /// <summary>
        /// 检测
        /// </summary>
        private void AccumulatorDetection()
        {
            // The check is requested before polling starts, so every result read belongs to this
            // request.
            SystemAPI.CheckAccumulato();

            Task.Run(() =>
            {
                // The first read happens after about 1.5 s: a 1 s initial wait, then the 500 ms
                // wait inside the loop.
                Thread.Sleep(1000);
                while (true)
                {
                    // Cancellation set inside the dispatcher callback ends the loop at this check
                    // on the next pass, with no further read.
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;

                    Thread.Sleep(500);

                    // Invoke blocks the worker until the callback finishes, so a Cancel made
                    // inside it is visible before the next check.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        var result = SystemAPI.GetCheckAccumulatoResult();

                        // An unfinished result changes nothing, and the loop keeps polling with no
                        // timeout.
                        if (result.IsFinish)
                        {
                            AccumulatorPressure = result.AccumulatoValue;
                            PressureUnit = result.UnitText;
                            // Both outcomes stop polling; Warning leads back to Step1 through
                            // NextStep.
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

        #region 方法
        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="strStep"></param>
        private void NextStep(string strStep)
        {
            // For example, "Step3" parses to Step3, which moves to Detecting and starts a check.
            InflationStep step = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (step)
            {
                case InflationStep.Step1:
                    // ControllerAPI.OpenVinLAndVoutL is called only on the Step1 to Step2
                    // transition.
                    ControllerAPI.OpenVinLAndVoutL();
                    CurrentStep = InflationStep.Step2;
                    break;
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step3;
                    break;
                case InflationStep.Step3:
                    CurrentStep = InflationStep.Detecting;
                    // A cancelled source stays cancelled, so reusing the previous one would make
                    // the new loop exit at its first check.
                    _DetectionCancelTokenSource = new CancellationTokenSource();
                    AccumulatorDetection();
                    break;
                case InflationStep.Warning:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step4:
                    // Next on the success step closes the window with a true result instead of
                    // changing the step.
                    RaiseCloseRequest(true);
                    break;
                // None and Detecting have no next step, so passing them sets None.
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }


        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="strStep"></param>
        private void LastStep(string strStep)
        {
            InflationStep step = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (step)
            {
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step3:
                    CurrentStep = InflationStep.Step2;
                    break;
                // Only Step2 and Step3 step back; any other name, including Step1, sets None.
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }
        #endregion

        public override void WindowClose()
        {
            // Stops a running poll; cancelling a source that is already cancelled has no further
            // effect.
            _DetectionCancelTokenSource.Cancel();
            RaiseCloseRequest(CurrentStep == InflationStep.Step4);
        }
    }
}
