/*
 * Runs a manual zero. It vents the controller, then polls every 500 ms on a background task until
 * one of three things happens: Confirm is pressed (closes with true), 60 s pass (closes with
 * false), or the controller reports the manual zero condition met. In the last case the zero
 * command's nullable result becomes the dialog result.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class ZeroDilaogViewModel : WindowViewModelMainBase
    {

        public ICommand ConfirmCommand { get; private set; }
        private CancellationTokenSource _CancelTokenSource = new();

        public ZeroDilaogViewModel()
        {
            #region 命令
            ConfirmCommand = new RelayCommand(Confirm);
            #endregion
            ZeroClearProcess();
        }

        private void ZeroClearProcess()
        {
            // Venting is requested before polling starts; its result is not checked.
            ControllerAPI.SetVent();

            Task.Run(() =>
            {
                DateTime begin = DateTime.Now;
                while (true)
                {
                    Thread.Sleep(500);

                    if (_CancelTokenSource.IsCancellationRequested)
                    {
                        RaiseCloseRequest(true);
                        return;
                    }
                    // Elapsed time is measured from the task start, so with 500 ms sleeps the
                    // condition is polled about 120 times before the timeout.
                    TimeSpan timespan = DateTime.Now - begin;
                    if (timespan.TotalMilliseconds >= 60000)
                    {
                        RaiseCloseRequest(false);
                        return;
                    }

                    if (ControllerAPI.GetIsManaualZeroConditionMatched())
                    {
                        // 满足手动清零条件，执行清零
                        bool? ret = ControllerAPI.SetZero();
                        RaiseCloseRequest(ret);
                        return;
                    }
                }
            });
        }

        private void Confirm()
        {
            _CancelTokenSource.Cancel();
        }
    }
}
