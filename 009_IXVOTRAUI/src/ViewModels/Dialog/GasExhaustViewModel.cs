/*
 * Watches live controller data during a gas exhaust and closes the dialog with a result. The
 * constructor starts a task that waits 500 ms, records the start tick and subscribes the handler.
 * Each live sample is then checked in order: a Confirm request, a 40 s timeout, a status other
 * than Exhaust, and progress reaching 100 (success) or passing it. Every close path unsubscribes
 * before raising the close request.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class GasExhaustViewModel : WindowViewModelMainBase
    {
        public ICommand ConfirmCommand { get; private set; }

        private CancellationTokenSource _CancelTokenSource = new();
        private long runningTime = 0;

        public GasExhaustViewModel()
        {
            #region 命令
            ConfirmCommand = new RelayCommand(Confirm);
            #endregion
            Task.Run(() =>
            {
                Thread.Sleep(500);
                runningTime = Environment.TickCount64;
                // Removing before adding keeps exactly one subscription if this runs again.
                ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
                ControllerAPI.LiveDataReceived += ControllerAPI_LiveDataReceived;

            });
        }


        private void ControllerAPI_LiveDataReceived(NngClient.Model.LiveData liveData)
        {

            if (_CancelTokenSource.IsCancellationRequested)
            {
                CloseDialog(false);
                return;
            }
            // 40 000 ms are counted from the tick taken after the 500 ms delay; on timeout the
            // controller is put back to measuring before the dialog closes.
            if (Environment.TickCount64 - runningTime > 1000 * 40)
            {
                ControllerAPI.SetMeasure();
                CloseDialog(false);
                return;
            }

            if (liveData.ControlStatus != IXVOTRA.Common.Enum.ControllerRunningStatus.Exhaust)
            {
                CloseDialog(false);
                return;
            }

            if (liveData.ControlExecutinngProgress == 100)
            {
                CloseDialog(true);
            }

            if (liveData.ControlExecutinngProgress > 100)
            {
                CloseDialog(false);
            }
        }
        private void CloseDialog(bool result)
        {
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            RaiseCloseRequest(result);
        }

        private void Confirm()
        {
            // This only flags the request; the dialog closes with false when the next live sample
            // arrives.
            _CancelTokenSource.Cancel();
        }



    }
}
