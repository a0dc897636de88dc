/*
 * Backs the data-bits picker. The constructor shows the caller's current value as text. A choice
 * sent through SetDataBitsCommand is stored in DataBitsStr, and then the window closes with a true
 * result. RS232ViewModel.SetDataBits checks that result, reads DataBitsStr back from the
 * DataContext and parses it.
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
    public class RS232DataBitsViewModel : WindowViewModelBase
    {

        public RS232DataBitsViewModel(string dataBits)
        {
            this.SetDataBitsCommand = new RelayCommand<string>(this.SetDataBits);
            this.DataBitsStr = dataBits;
        }

        /// <summary>
        /// Replaced by the constructor argument.
        /// </summary>
        private string _DataBitsStr = "8";
        public string DataBitsStr
        {
            get => _DataBitsStr;
            set => SetProperty(ref _DataBitsStr, value);
        }

        public IRelayCommand SetDataBitsCommand { get; private set; }

        public void SetDataBits(string dataBitsStr)
        {
            this.DataBitsStr = dataBitsStr;
            GoBack();
        }

        public override void GoBack()
        {
            base.RaiseCloseRequest(true);
        }
    }
}
