/*
 * Backs the parity picker, which opens on the caller's current parity name. A choice through
 * SetParityCommand is stored in ParityStr, and then the window closes with a true result.
 * RS232ViewModel.SetParity then reads ParityStr as an enum name such as "Odd" and maps it to
 * display text.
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
    public class RS232ParityViewModel : WindowViewModelBase
    {

        public RS232ParityViewModel(string parity)
        {
            this.SetParityCommand = new RelayCommand<string>(this.SetParity);
            this.ParityStr = parity;
        }

        private string _ParityStr = "None";
        public string ParityStr
        {
            get => _ParityStr;
            set => SetProperty(ref _ParityStr, value);
        }

        public IRelayCommand SetParityCommand { get; private set; }

        public void SetParity(string paritysStr)
        {
            this.ParityStr = paritysStr;
            GoBack();
        }

        public override void GoBack()
        {
            base.RaiseCloseRequest(true);
        }
    }
}
