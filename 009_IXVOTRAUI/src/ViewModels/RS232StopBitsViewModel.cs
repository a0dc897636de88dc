/*
 * Backs the stop-bits picker, which opens on the caller's current StopBits name. A choice through
 * SetStopBitsCommand is stored in StopbitsStr, and then the window closes with a true result.
 * RS232ViewModel.SetStopBits reads it back and turns names like "OnePointFive" into "1.5".
 */
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using Xmas12.Business;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using MaterialDesignThemes.Wpf;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232StopBitsViewModel : WindowViewModelBase
    {

        public RS232StopBitsViewModel(string stopBits)
        {
            this.SetStopBitsCommand = new RelayCommand<string>(this.SetStopBits);
            this.StopbitsStr = stopBits;
        }

        /// <summary>
        /// Overwritten by the constructor argument.
        /// </summary>
        private string _StopbitsStr = "One";
        public string StopbitsStr
        {
            get => _StopbitsStr;
            set => SetProperty(ref _StopbitsStr, value);
        }

        public IRelayCommand SetStopBitsCommand { get; private set; }

        public void SetStopBits(string stopbitsStr)
        {
            this.StopbitsStr = stopbitsStr;
            GoBack();
        }

        public override void GoBack()
        {
            base.RaiseCloseRequest(true);
        }
    }
}
