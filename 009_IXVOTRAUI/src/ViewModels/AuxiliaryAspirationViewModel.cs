/*
 * Runs an auxiliary liquid suction procedure with progress and a stop that the user must confirm.
 * Start marks the view busy, resets progress, creates a fresh cancellation source and calls
 * DetectionProcess. DetectionProcess sends the command, then polls the result on the UI thread
 * from a background task. Unfinished results update the progress. A finished result clears
 * IsInProgress and cancels polling, and a successful one also shows a completion dialog. Stop,
 * GoBack and GoHomepage ask for confirmation while the procedure runs, and they call
 * ControllerAPI.SetMeasure.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AuxiliaryAspirationViewModel : WindowViewModelMainBase
    {
        #region 命令
        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }
        #endregion

        #region 属性
        /// <summary>
        /// True from Start until the procedure finishes or the user confirms a stop; the navigation
        /// overrides check it to decide whether to ask first.
        /// </summary>
        private bool _IsInProgress;
        /// <summary>
        /// 正在执行中
        /// </summary>
        public bool IsInProgress
        {
            get => _IsInProgress;
            set => SetProperty(ref _IsInProgress, value);
        }

        /// <summary>
        /// 控制板执行进度
        /// </summary>
        public int ControlExecutinngProgress
        {
            get => _ControlExecutinngProgress;
            set => SetProperty(ref _ControlExecutinngProgress, value);
        }
        #endregion

        private CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Holds the last result.Progress read while unfinished; Start resets it to 0.
        /// </summary>
        private int _ControlExecutinngProgress = 0;

        public AuxiliaryAspirationViewModel()
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
        }

        #region 方法
        /// <summary>
        /// 开始
        /// </summary>
        private void Start()
        {
            IsInProgress = true;

            ControlExecutinngProgress = 0;

            // A fresh source is needed because the previous run cancelled its own, and a cancelled
            // source would end the new loop at once.
            _DetectionCancelTokenSource = new CancellationTokenSource();
            DetectionProcess();
        }

        /// <summary>
        /// 结束
        /// </summary>
        private void Stop()
        {
            StopTest();
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        private bool StopTest()
        {
            var strResource = LanguageHelper.LanguageResource;
            // The value is true only when the user confirms; otherwise nothing changes and the
            // procedure keeps running.
            bool result = new QuestionDialog(strResource["AuxiliaryAspiration"], strResource["AuxiliaryAspirationStopTip"]).ShowDialog()!.Value;
            if (result)
            {
                _DetectionCancelTokenSource.Cancel();
                IsInProgress = false;

                // Called only after polling is cancelled and the busy flag is cleared.
                ControllerAPI.SetMeasure();
            }

            return result;
        }

        /// <summary>
        /// 检测过程
        /// </summary>
        private void DetectionProcess()
        {
            SystemAPI.AuxiliaryLiquidSuction();

            Task.Run(() =>
            {
                // The first read comes about 1.1 s after the command: a 1 s wait, then 100 ms per
                // pass.
                Thread.Sleep(1000);
                while (true)
                {
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;

                    Thread.Sleep(100);

                    // Invoke blocks the worker, and the success dialog is modal inside the
                    // callback, so polling pauses until the user dismisses it.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        var result = SystemAPI.GetAuxiliaryLiquidSuctionResut();

                        if (result.IsFinish)
                        {
                            if (result.IsSuccess)
                            {
                                var strResource = LanguageHelper.LanguageResource;
                                new InformationDialog(strResource["AuxiliaryAspiration"], strResource["AuxiliaryAspirationFinishTip"], true).ShowDialog();
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                            }
                            else
                            {
                                // Failure ends the run silently: it only clears the busy flag and
                                // stops polling.
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                            }
                        }
                        else
                        {
                            // Progress is updated only while unfinished, so the final value is the
                            // last one reported before completion.
                            ControlExecutinngProgress = result.Progress;
                        }

                    });
                }
            });
        }
        #endregion

        #region 页面翻转
        public override void GoBack()
        {
            // While running, navigation happens only if the user confirms the stop; on that path
            // SetMeasure runs once in StopTest and again here.
            if (IsInProgress)
            {
                if (StopTest())
                {
                    ControllerAPI.SetMeasure();
                    base.GoBack();
                }
            }
            else
            {
                ControllerAPI.SetMeasure();
                base.GoBack();
            }
        }

        public override void GoHomepage()
        {
            // Same as GoBack: a declined stop leaves the page and the procedure as they are.
            if (IsInProgress)
            {
                if (StopTest())
                {
                    ControllerAPI.SetMeasure();
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.SetMeasure();
                base.GoHomepage();
            }
        }
        #endregion
    }
}
